using System.Collections.Generic;

using Android.App;
using Android.Graphics;
using Android.Views;

namespace GarroTra.Android
{
	/// <summary>
	/// Shared helpers: the status bar, pictures from the assets and the addresses of the videos that
	/// the pins' CMT text names.
	/// </summary>
	public class Helpers
	{
		/// <summary>
		/// Summary videos, keyed by the name that a pin's CMT gives ("old_" for old flyovers).
		/// </summary>
		public Dictionary<string, string> VideosUrl { get; } = new Dictionary<string, string> {
			{ "bridlington", "http://video.example/bridlington.mp4" },
			{ "sutton", "http://video.example/sutton.mp4" },
			{ "york", "http://video.example/york.mp4" },
			{ "old_bridlington", "http://video.example/old_bridlington.mp4" },
		};

		/// <summary>
		/// Full flyover videos, keyed by the summary's name plus " full".
		/// </summary>
		public Dictionary<string, string> VideosFullUrl { get; } = new Dictionary<string, string> {
			{ "bridlington full", "http://video.example/bridlington_full.mp4" },
			{ "old_bridlington full", "http://video.example/old_bridlington_full.mp4" },
		};

		/// <summary>
		/// Makes the status bar translucent so the content shows beneath it.
		/// </summary>
		public static void SetTransparencyStatusBar(Activity activity)
		{
			activity.Window.AddFlags(WindowManagerFlags.TranslucentStatus);
		}

		/// <summary>
		/// Decodes a picture from the assets, scaled down by the sample size.
		/// </summary>
		public static Bitmap LoadBitmap(string assetName, int sampleSize)
		{
			var options = new BitmapFactory.Options { InSampleSize = sampleSize };
			using (var stream = Application.Context.Assets.Open(assetName))
			{
				return BitmapFactory.DecodeStream(stream, null, options);
			}
		}
	}
}
