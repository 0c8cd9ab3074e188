/*
 * Shows the bundled road safety page in a web view with JavaScript on, against a solid background
 * colour. The fragment instance is kept across configuration changes.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;

namespace GarroTra.Android
{
	public class SafetyFragment : Fragment
	{
		public SafetyFragment () 
		{
			RetainInstance = true;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View parent = inflater.Inflate (Resource.Layout.Safety_Layout, null);

			var browser = parent.FindViewById<WebView> (Resource.Id.safety_browser);

			browser.SetBackgroundColor (Color.Rgb (0, 188, 212));
			browser.LoadUrl ("file:///android_asset/Templates/road-safety.html");
			browser.Settings.JavaScriptEnabled = true;

			// The scrollbar overlays the page's edge and stays visible instead of fading.
			browser.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			browser.ScrollbarFadingEnabled = false;

			return parent;
		}
	}
}
