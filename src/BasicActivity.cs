/*
 * Sets up a sliding side menu and fills it with a fixed list of five sections. BasicActivity puts
 * a MenuListFragment in the frame behind the main content and sets how the menu slides. When a row
 * is clicked, MenuListFragment builds that row's fragment and passes it, with the row's text, to
 * the host activity. It can also ask the host to hide the menu, but only when the host is a
 * MainActivity.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;

using SlidingMenuSharp;
using SlidingMenuSharp.App;
using Java.Lang;
using Android.Graphics;

namespace GarroTra.Android
{
	public class BasicActivity : SlidingFragmentActivity
	{		
		/// <summary>
		/// String resource id applied as the window title when the activity is created.
		/// </summary>
		private readonly int titleRes;
		protected ListFragment Frag;

		public BasicActivity(int titleRes)
		{
			this.titleRes = titleRes;
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetTitle (titleRes);

			// set the Behind View
			SetBehindContentView (Resource.Layout.Menu_Layout);
			// A null bundle means a fresh start, so the menu fragment is created and added. After
			// recreation the fragment manager has already restored it, so it is looked up instead
			// of being added a second time.
			if (bundle == null) {
				var t = this.SupportFragmentManager.BeginTransaction ();
				Frag = new MenuListFragment ();
				t.Replace (Resource.Id.menu_frame, Frag);
				t.Commit ();
			} else {
				Frag = (ListFragment)this.SupportFragmentManager.FindFragmentById (Resource.Id.menu_frame);
			}

			SlidingMenu.ShadowWidthRes = Resource.Dimension.shadow_width;
			SlidingMenu.BehindOffsetRes = Resource.Dimension.slidingmenu_offset;
			SlidingMenu.ShadowDrawableRes = Resource.Drawable.menu_gradient;
			SlidingMenu.FadeDegree = 0.25f;
			SlidingMenu.TouchModeAbove = TouchMode.Margin;
			SlidingMenu.TouchmodeMarginThreshold = 15;
		}		
	}

	public class MenuListFragment : ListFragment
	{
		/// <summary>
		/// Row last opened. It starts at 1, the Home row, so tapping Home before any other row only
		/// closes the menu.
		/// </summary>
		public int prevPosition = 1;

		/// <summary>
		/// Derives from Java.Lang.Object so that the item the list view hands back can be cast back
		/// to MenuItem when a row is clicked.
		/// </summary>
		private class MenuItem : Java.Lang.Object
		{			
			public string Tag {get;set;}			
			public int IconRes {get;set;}
		}			
		
		private class MenuAdapter : ArrayAdapter<MenuItem>
		{
			/// <summary>
			/// Layout id 0 is passed because GetView inflates its own row layout.
			/// </summary>
			public MenuAdapter(Context context) : base (context, 0) { }
			
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				// A row is inflated only when the list has no recycled view to reuse.
				if (convertView == null) {
					convertView = LayoutInflater.From (Context).Inflate (Resource.Layout.List_Item_Layout, null);
				}
				ImageView icon = convertView.FindViewById<ImageView> (Resource.Id.icon);
				icon.SetImageResource (GetItem (position).IconRes);
				TextView name = convertView.FindViewById<TextView> (Resource.Id.menu_tags);
				name.Text = GetItem (position).Tag;
				return convertView;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate (Resource.Layout.List, null);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
			var adapter = new MenuAdapter(Activity);

			adapter.Add(new MenuItem{Tag="Home", IconRes=Resource.Drawable.home});
			adapter.Add(new MenuItem{Tag="Road Safety", IconRes=Resource.Drawable.safety});
			adapter.Add(new MenuItem{Tag="The Routes", IconRes=Resource.Drawable.ic_routes});
			adapter.Add(new MenuItem{Tag="News and Events", IconRes=Resource.Drawable.events});
			adapter.Add(new MenuItem{Tag="Links", IconRes=Resource.Drawable.links});

			var header = Activity.LayoutInflater.Inflate(Resource.Layout.row_footer, null);
			// The header takes list position 0, so the five items sit at positions 1 to 5, and
			// OnListItemClick relies on that.
			ListView.AddHeaderView (header);

			ListAdapter = adapter;
		}

		public override void OnListItemClick (ListView listView, View view, int position, long id)
		{
			// Position 0 is the header row. Tapping it, or the row already open, only closes the
			// menu.
			if (prevPosition == position || position == 0) {				
				HideMenu ();				
				return;
			}

			Fragment fragment = null;

			switch (position) {
			case 1 :
				fragment = new HomeFragment ();
				break;
			case 2 :
				fragment = new SafetyFragment();
				break;
			case 3 :
				fragment = new RoutesFragment ();
				break;
			case 4 :
				fragment = new NewsFragment ();
				break;
			case 5 :
				fragment = new LinksFragment ();				
				break;
			}
					
			if (fragment != null) {
				prevPosition = position;

				string title = (listView.GetItemAtPosition(position) as MenuItem).Tag;
				SwitchFragment (fragment, title);
			}
		}
			
		void SwitchFragment(Fragment fragment, string title)
		{
			if (Activity == null) {
				return;
			}	

			var mainActivity = Activity as MainActivity;

			if (mainActivity != null) {
				mainActivity.SwitchContent(fragment, title);
			}		
		}

		private void HideMenu()
		{
			if (Activity == null) {
				return;
			}	

			var mainActivity = Activity as MainActivity;

			if (mainActivity != null) {
				mainActivity.HideMenu();
			}
		}
	}
}
