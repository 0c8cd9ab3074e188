using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Graphics;

using Fragment = Android.Support.V4.App.Fragment;


namespace GarroTra.Android
{
	public class HomeFragment : Fragment 
	{
		WebView localWebView;

		public HomeFragment()
		{
			// The fragment instance survives activity re-creation, so MainActivity can restore it.
			RetainInstance=true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View rootView = inflater.Inflate (Resource.Layout.HomeView, null);

			localWebView = rootView.FindViewById<WebView> (Resource.Id.webView1);

			localWebView.SetBackgroundColor (Color.Rgb (0, 188, 212));

			//Chrome client is to display chrome view issues with hyperlinks and other embedded url/html
			localWebView.SetWebChromeClient(new WebChromeClient());
			localWebView.SetWebViewClient (new CycleWebViewClient ());
			localWebView.Settings.JavaScriptEnabled = true;
			localWebView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			localWebView.ScrollbarFadingEnabled = false;
			localWebView.LoadUrl ("file:///android_asset/Templates/home.html");

			return rootView;
		}


		private class CycleWebViewClient : WebViewClient 
		{
			/// <summary>
			/// Links on the home page are stage buttons; instead of navigating, they open the
			/// chosen route.
			/// </summary>
			public override bool ShouldOverrideUrlLoading (WebView view, string url)
			{
				//Get back the main activity to switch views
				var activity = (MainActivity)view.Context;
				if (activity != null)
				{
					// Only the last character of the URL is read as the stage number, so stages 0
					// to 9 work; a non-digit yields 0 from TryParse.
					var name = url.Substring (url.Length - 1, 1);
					int stageWanted;
					int.TryParse (name, out stageWanted);
					
					//Create a fragment for the stage
					var routeFr = new RoutesFragment ();
					//Add stage number which is the same as the route number
					routeFr.CurrentRoute = stageWanted;
					//Switch Views to chosen route
					activity.SwitchContent (routeFr, "The Routes");
					//Highlight the option that has been chosen in the left menu: The Routes is row 3,
					//after the header.
					activity.menuFragment.prevPosition = 3;
				}
				// Every link is consumed, so the home page never navigates away.
				return true;
			}
		}
	}
}
