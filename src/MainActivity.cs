/*
 * Hosts two panes: a content fragment in front and a MenuListFragment behind it in the sliding
 * menu. The content starts as HomeFragment unless a fragment was saved under "_content".
 * SwitchContent replaces it, records it in content so OnSaveInstanceState can save it, sets the
 * header title and slides back to the content. Tapping the action bar title toggles the menu.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SlidingMenuSharp;

using Android.Support.V4.App;

using Fragment = Android.Support.V4.App.Fragment;


namespace GarroTra.Android
{
	[Activity (Label = "Home",
		ScreenOrientation = ScreenOrientation.Portrait, Theme="@style/CycleStatusBarOffsetTheme")]
    public class MainActivity : BasicActivity
    {
		#region ActionBar custom View Stubs
		private TextView headerTitle;

		#endregion

		#region Instance Variables
		/// <summary>
		/// The fragment in content_frame; it has to match the last committed one, because it is
		/// what gets saved.
		/// </summary>
		private Fragment content;

		/// <summary>
		/// HomeFragment's link handler reads this to set the highlighted menu row after switching
		/// pages.
		/// </summary>
		public MenuListFragment menuFragment {get; set;}

		#endregion

		#region Constructor

		public MainActivity() : base (Resource.String.home_title)
		{
		}

		#endregion

		#region INHERITED METHODS

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
			{
				Helpers.SetTransparencyStatusBar (this);
			}

			#region ActionBar STUB
			ActionBar.DisplayOptions = ActionBarDisplayOptions.ShowCustom;
			ActionBar.SetCustomView(Resource.Layout.ActionBarCustomView);
			ActionBar.SetDisplayHomeAsUpEnabled(false);
			ActionBar.SetDisplayShowHomeEnabled(false);
			ActionBar.SetDisplayShowTitleEnabled(false);

			View titleVw = ActionBar.CustomView.FindViewById(Resource.Id.ActionBar_HomeView);
			titleVw.Click += new EventHandler (TitleClick);

			headerTitle = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.ActionBarCustom_Title);
			#endregion

			//Retrieving for orientation changing.
			if (savedInstanceState != null) 
            {
				// Brings back the fragment the manager restored, so the same page returns instead
				// of a fresh HomeFragment.
				content = SupportFragmentManager.GetFragment(savedInstanceState, "_content");
			}

			if (content == null)
            {
				content = new HomeFragment();
			}

		
			//Set the view - the RightView
			SetContentView (Resource.Layout.rightview_frame);

			//Add the content fragment:
			SupportFragmentManager.BeginTransaction ().Replace (Resource.Id.content_frame, content).Commit ();

			//set the LeftView
			menuFragment = new MenuListFragment ();
			// Supplies the sliding menu's behind view, where menuFragment is placed next.
			SetBehindContentView (Resource.Layout.leftview_frame);

			SupportFragmentManager.BeginTransaction ().Replace (Resource.Id.menu_frame, menuFragment).Commit ();

		}

		/// <summary>
		/// Saves the shown page under "_content", where OnCreate reads it back.
		/// </summary>
		protected override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			SupportFragmentManager.PutFragment (outState, "_content", content);
		}

        #endregion

		#region Helper methods

		private void TitleClick(object sender, EventArgs e)
		{
			SlidingMenu.Toggle ();
		}

        /// <summary>
        /// Header text and fragment change together; content is set before the commit so a later
        /// save stores the new page, not the old one.
        /// </summary>
        public void SwitchContent(Fragment fragment, string title) 
        {
			headerTitle.Text = title;
            content = fragment;
            SupportFragmentManager.BeginTransaction().Replace (Resource.Id.content_frame, fragment).Commit ();
            SlidingMenu.ShowContent (true);
        }

        #endregion

        /// <summary>
        /// Closes the menu and leaves the shown page as it is.
        /// </summary>
        public void HideMenu()
        {
            SlidingMenu.ShowContent(true);
        }
	}
}
