using System;
using System.Linq;

using Android.App;
using Android.Widget;
using Android.OS;

using Android.Views;
using Android.Webkit;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.PM;

namespace GarroTra.Android
{
	[Activity (Label = "Home", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/CycleTheme")]
	public class InfoActivity : Activity
    {
		#region Properties
		public string Link;
		public string StageName;
		public string StageNumber;
		public string PinNumber;
		public bool IsFlyover;
		public string cmt;
		#endregion

		private WebView webview;

		private ImageView imageSummary;
		private ImageView imageFull;
		private ImageView imageSingle;

		private View layoutSummary;
		private View layoutFull;
		private View layoutSingle;

		private string videoUrlSummary;
		private string videoUrlFull;

		private BitmapDrawable bitmapVideo;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
			{
				Helpers.SetTransparencyStatusBar (this);
			}

			SetContentView (Resource.Layout.Info);

            #region ActionBar STUB
            ActionBar.DisplayOptions = ActionBarDisplayOptions.ShowCustom;
			ActionBar.SetCustomView(Resource.Layout.ActionBarCustomView);
			ActionBar.SetDisplayHomeAsUpEnabled(false);
			ActionBar.SetDisplayShowHomeEnabled(false);
			ActionBar.SetDisplayShowTitleEnabled(false);
		
			View titleVw = ActionBar.CustomView.FindViewById(Resource.Id.ActionBar_HomeView);
			TextView title = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.ActionBarCustom_Title);
			title.Text = "Routes";
			#endregion

			webview = FindViewById<WebView>(Resource.Id.webview);

			//Extract from Intent the data of the Pin
			Link = Intent.GetStringExtra("link");
			StageName = Intent.GetStringExtra("stageName");
			StageNumber = Intent.GetStringExtra("stageNumber");
			PinNumber = Intent.GetStringExtra("pinNumber");
			// Boolean.Parse throws if the "isFlyover" extra is missing or not "true"/"false", so
			// every caller must send it as text.
			IsFlyover = Boolean.Parse(Intent.GetStringExtra("isFlyover"));
			cmt = Intent.GetStringExtra("pointCMT");

			//Set Buttons
			titleVw.Click += new EventHandler(CloseView);

			var helper = new Helpers();

			//Check if the info window row has video associated
			if (!String.IsNullOrEmpty(cmt))
			{
				//The string that contains the video's name
				var list = cmt.Split('.');

				// Picture files of old stages carry an "old_" prefix, chosen from the stage name.
				var oldPrefix = StageName.StartsWith("Old") ? "old_" : string.Empty;

				//The picture pin name
				var pinPicName = "pin" + StageNumber + "_" + PinNumber + ".jpg";
				//The picture flyover name
				var flyoverPicName = "section" + StageNumber + "_" + PinNumber + ".jpg";

                string videoName;
                
                //If pin is not of type FlyOver but has a video contained
                if (!IsFlyover)
                {
                    // For a plain pin the video key is the last dot-separated part of the CMT
                    // text, lower-cased and trimmed.
                    videoName = list[list.Count() - 1].ToLower().Trim();

                    //Check if the video list contains this video.
                    if (helper.VideosUrl.ContainsKey(videoName))
                    {
                        videoUrlSummary = helper.VideosUrl[videoName];

                        layoutSingle = FindViewById(Resource.Id.frameLayoutSingle);

                        //Get the display width
                        int imageWidth = (int)(Resources.DisplayMetrics.WidthPixels * 0.4);

                        //The height of the imageView
                        int imageHeight = imageWidth * 720 / 1280 + 50;

                        //The percentage for each frame relative to width of the screen
                        var param = new RelativeLayout.LayoutParams(imageWidth, imageHeight);
                        param.AddRule(LayoutRules.CenterInParent);

                        //Set the frame layout according to the image size
                        layoutSingle.LayoutParameters = param;
                        layoutSingle.Visibility = ViewStates.Visible;

                        imageSingle = FindViewById<ImageView>(Resource.Id.imageView_Single);
                        
                        //Set image to the image view (Pin)
                        string pinPath = oldPrefix + pinPicName;
                        // Pictures load through Helpers.LoadBitmap with 4 as its second argument;
                        // the same drawable is recycled in CloseView.
                        bitmapVideo = new BitmapDrawable(Helpers.LoadBitmap(pinPath, 4));
                        imageSingle.SetBackgroundDrawable(bitmapVideo);

                        imageSingle.Click += SummaryVideoOpen;
                    }
                }
                //If the Flyover is the current pin, we have two videos in CMT
                else
                {
                    // Old flyover stages prefix the video key with "old_", matching how they are
                    // named in the video lists.
                    if (StageName.StartsWith("Old_Stage"))
                    {
                        videoName = string.Format("old_{0}", list[0].ToLower().Trim());
                    }
                    else
                    {
                        // For a flyover the first dot-separated part names both videos; the full
                        // one is looked up as that name plus " full".
                        videoName = list[0].ToLower().Trim();
                    }
                    
                    //Get the display width
                    int imageWidth = (int)(Resources.DisplayMetrics.WidthPixels * 0.4);

                    //The height of the imageView
                    int imageHeight = imageWidth * 720 / 1280 + 50;

                    //The percentage for each frame relative to width of the screen
                    var param = new RelativeLayout.LayoutParams(imageWidth, imageHeight);
                    param.LeftMargin = 40;
                    param.AddRule(LayoutRules.AlignParentLeft);

                    //Set the picture accordingly depending if it is new or old stage
                    string flyoverPath = oldPrefix + flyoverPicName;
                    // One bitmap backs both the summary and the full preview, so it is recycled
                    // once on close.
                    bitmapVideo = new BitmapDrawable(Helpers.LoadBitmap(flyoverPath, 4));

                    //Check if the list of Videos has the summary video
                    if (helper.VideosUrl.ContainsKey(videoName))
                    {
                        videoUrlSummary = helper.VideosUrl[videoName];
                        
                        layoutSummary = FindViewById(Resource.Id.frameLayoutLeft);
                        //Set video summary's layout
                        layoutSummary.Visibility = ViewStates.Visible;
                        layoutSummary.LayoutParameters = param;

                        imageSummary = FindViewById<ImageView>(Resource.Id.imageView_Left);
                        imageSummary.Click += SummaryVideoOpen;
                        imageSummary.SetBackgroundDrawable(bitmapVideo);
                    }

                    //Right margin buffer for "Full video's layout
                    var param2 = new RelativeLayout.LayoutParams(imageWidth, imageHeight);
                    param2.RightMargin = 40;
                    param2.AddRule(LayoutRules.AlignParentRight);

                    //Check if the list of Videos has the full video
					if (helper.VideosFullUrl.ContainsKey(videoName + " full"))
                    {
						videoUrlFull = helper.VideosFullUrl[videoName + " full"];

                        layoutFull = FindViewById(Resource.Id.frameLayoutRight);
                    
                        //Set video full's layout
                        layoutFull.Visibility = ViewStates.Visible;
                        layoutFull.LayoutParameters = param2;
                        
                        imageFull = FindViewById<ImageView>(Resource.Id.imageView_Right);
                        imageFull.Click += FullVideoClick;
                        imageFull.SetBackgroundDrawable(bitmapVideo);
                    }
                }
			}
            //If pin has no video, then stretch the webview to fill space
            else
            {
                // Without a video the preview row is removed and the page below takes all
                // remaining height.
                var topLayout = FindViewById(Resource.Id.gridView_Flyover_videos);
				topLayout.Visibility = ViewStates.Gone;

                LinearLayout.LayoutParams param3 = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent,
                                                                            ViewGroup.LayoutParams.MatchParent, 1.0f);

                webview.LayoutParameters = param3;
            }

            webview.SetBackgroundColor(Color.Rgb(0, 188, 212));
            webview.LoadUrl(Link);
            // Links tapped inside the pin page open in WebviewActivity rather than replacing this
            // page.
            webview.SetWebViewClient(new CycleWebViewClient ());
            webview.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webview.ScrollbarFadingEnabled = false;
        }

        private void FullVideoClick(object sender, EventArgs e)
        {
			Intent intent = new Intent(this, typeof(VideoActivity));
			intent.PutExtra ("link", videoUrlFull);
			StartActivity(intent);
        }

		private void SummaryVideoOpen(object sender, EventArgs e)
		{
			Intent intent = new Intent(this, typeof(VideoActivity));
			intent.PutExtra ("link", videoUrlSummary);
			StartActivity(intent);
		}

		/// <summary>
		/// The bitmap is released only through the header button; leaving by the system back button
		/// skips this.
		/// </summary>
		private void CloseView(object sender, EventArgs e)
		{
			this.Finish ();

			//Unbind the pictures from drawables.
			if (bitmapVideo != null)
			{
				bitmapVideo.Bitmap.Recycle ();
				bitmapVideo.Dispose();
			}
		}


		private class CycleWebViewClient : WebViewClient
		{
			/// <summary>
			/// Returning true stops this WebView from loading the link itself.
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
