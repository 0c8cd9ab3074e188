/*
 * Shows the welcome page and opens MainActivity from its button, while route GPX files load in the
 * background. NoHistory keeps this screen off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace GarroTra.Android
{
	[Activity(Theme = "@style/CycleThemeNoBar", NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]			
	public class WelcomeActivity : Activity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) {
				Helpers.SetTransparencyStatusBar(this);
			}

			SetContentView (Resource.Layout.Welcome_Layout);

			LoadGPXFilesAsync ();

			var welcomeBrowser = FindViewById<WebView>(Resource.Id.welcomeBrowser);
			welcomeBrowser.SetBackgroundColor (Color.Rgb (40, 178, 178));

			var openButton = FindViewById<Button> (Resource.Id.openButton);

			openButton.Click += OpenHomePage;

			welcomeBrowser.LoadUrl("file:///android_asset/Templates/welcome.html");	
		}
			
		private void LoadGPXFilesAsync()
		{
			// The task is not awaited, so the page appears at once and the button can be pressed
			// before loading ends.
			Task.Run (() => {
				TourDeYorkshipViewModel.Instance.LoadGPXFiles();
			});
		}

		void OpenHomePage(object sender, EventArgs e)
		{			
			StartActivity(typeof(MainActivity));
		}	
	}
}
