/*
 * Shows a splash image for about a second and then starts WelcomeActivity. NoHistory keeps the
 * splash off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using System.Timers;

namespace GarroTra.Android
{
	[Activity(Label = "GarroTra", MainLauncher = true, NoHistory = true, Theme = "@style/CycleSplashTheme", ScreenOrientation = ScreenOrientation.Portrait)]			
	public class SplashScreen : Activity
	{
		System.Timers.Timer timer;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView (Resource.Layout.Splash_Layout);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) {
				Helpers.SetTransparencyStatusBar(this);
			}

			var imageView = FindViewById<ImageView> (Resource.Id.splash_image);
			BitmapDrawable drawable = new BitmapDrawable(Helpers.LoadBitmap("splashImage.png", 2));
			imageView.SetBackgroundDrawable (drawable);


			timer = new System.Timers.Timer();
			timer.Interval = 1000; 
			// With AutoReset off, the timer fires once, 1000 ms after Start.
			timer.AutoReset = false; 
			timer.Elapsed += OpenWelcome;
			timer.Start();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Leaving the splash before the second is up stops the welcome screen from opening.
			timer.Stop();
		}

		/// <summary>
		/// Elapsed is raised on a thread-pool thread, not the UI thread, and StartActivity is
		/// called from there.
		/// </summary>
		private void OpenWelcome(object sender, ElapsedEventArgs e)
		{			
			StartActivity(typeof(WelcomeActivity));
		}
	}
}
