/*
 * Browser screen for the URL given in the "link" extra, which LinksFragment, InfoActivity and
 * NewsFragment use to open pages. Navigations from the loaded page stay in this same view, and the
 * action bar's home view closes the activity.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using Android.OS;
using Android.Widget;
using Android.Views;

namespace GarroTra.Android
{
	[Activity (Label = "WebviewActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/CycleTheme")]
	public class WebviewActivity : Activity
	{

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
			{
				Helpers.SetTransparencyStatusBar (this);
			}

			SetContentView(Resource.Layout.Webview);

			// Passed to LoadUrl unchanged; null when the starter left out the extra.
			string link = Intent.GetStringExtra("link");

			#region ActionBar STUB
			ActionBar.DisplayOptions = ActionBarDisplayOptions.ShowCustom;
			ActionBar.SetCustomView(Resource.Layout.ActionBarCustomView);
			ActionBar.SetDisplayHomeAsUpEnabled(false);
			ActionBar.SetDisplayShowHomeEnabled(false);
			ActionBar.SetDisplayShowTitleEnabled(false);

			View backButton = ActionBar.CustomView.FindViewById(Resource.Id.ActionBar_HomeView);
			#endregion

			//Button configuration
			backButton.Click += new EventHandler (CloseView);

			var webView = FindViewById<WebView>(Resource.Id.webViewCustom);

			//Chrome client is to display chrome view issues with hyperlinks and other embedded url/html
			webView.SetWebChromeClient(new WebChromeClient());
			webView.SetWebViewClient (new CycleWebViewClient ());

			//Other webview settings to enable javascript and proper size of window
			webView.Settings.JavaScriptEnabled = true;
			// Together with the wide viewport setting below, wide pages are laid out at their own
			// width and then zoomed out to fit the screen.
			webView.Settings.LoadWithOverviewMode = true;
			webView.Settings.UseWideViewPort = true;
			// Pages shown here cannot read local files.
			webView.Settings.AllowFileAccess = false;

			//Scroll styles
			webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			webView.ScrollbarFadingEnabled = false;

			//URL
			webView.LoadUrl(link);
		}

		//BACK button
		private void CloseView(object sender, EventArgs e)
		{
			this.Finish ();
		}

		private class CycleWebViewClient : WebViewClient
		{
			/// <summary>
			/// Loading the url here and returning true keeps each navigation in this WebView,
			/// whereas the link clients of the other screens open a new WebviewActivity for every
			/// link.
			/// </summary>
			public override bool ShouldOverrideUrlLoading (WebView view, string url)
			{
				view.LoadUrl (url);
				return true;
			}
		}
	}
}
