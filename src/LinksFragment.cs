/*
 * Shows the bundled links page in a retained fragment and sends every page navigation to a new
 * WebviewActivity instead of following it in this view.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Graphics;


namespace GarroTra.Android
{
	public class LinksFragment : global::Android.Support.V4.App.Fragment
	{
		public LinksFragment()
		{
			//http://developer.xamarin.com/api/member/Android.Support.V4.App.Fragment.RetainInstance/
			//Specifies whether a fragment instance is retained across Activity re-creation (such as from a configuration change).
			RetainInstance=true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			// Inflated with no parent, so the layout is not attached to container here; the
			// fragment manager adds the returned view itself.
			View rootView = inflater.Inflate (Resource.Layout.LinksView, null);

			WebView localWebView = rootView.FindViewById<WebView> (Resource.Id.webView_links);

			localWebView.SetBackgroundColor (Color.Rgb (0, 188, 212));
			// The client is set before LoadUrl so that links tapped once the page has loaded are
			// caught.
			localWebView.SetWebViewClient (new CycleWebViewClient ());
			localWebView.LoadUrl ("file:///android_asset/Templates/links.html");
			localWebView.Settings.JavaScriptEnabled = true;
			localWebView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			localWebView.ScrollbarFadingEnabled = false;

			return rootView;
		}

		private class CycleWebViewClient : WebViewClient
		{
			/// <summary>
			/// Returning true cancels the load in this view; the tapped url travels only as the
			/// "link" extra.
			/// </summary>
			public override bool ShouldOverrideUrlLoading (WebView view, string url)
			{
				var intent = new Intent (view.Context, typeof(WebviewActivity));
				intent.PutExtra ("link", url);
				view.Context.StartActivity (intent);
				return true;
			}
		}

	}
}
