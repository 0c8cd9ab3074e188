using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using Android.OS;
using Android.Widget;
using Android.Views;

using Android.Net;

namespace GarroTra.Android
{
	/// <summary>
	/// Video plays in landscape only.
	/// </summary>
	[Activity (Label = "Home",
		ScreenOrientation = ScreenOrientation.Landscape, Theme = "@style/CycleTheme")]
	public class VideoActivity : Activity
	{
		private VideoView videoView;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
			{
				Helpers.SetTransparencyStatusBar (this);
			}

			SetContentView(Resource.Layout.Video);


			string link = Intent.GetStringExtra("link");

			#region ActionBar STUB
			ActionBar.DisplayOptions = ActionBarDisplayOptions.ShowCustom;
			ActionBar.SetCustomView(Resource.Layout.ActionBarCustomView);
			ActionBar.SetDisplayHomeAsUpEnabled(false);
			ActionBar.SetDisplayShowHomeEnabled(false);
			ActionBar.SetDisplayShowTitleEnabled(false);

			View backButton = ActionBar.CustomView.FindViewById(Resource.Id.ActionBar_BackView);
			videoView = FindViewById<VideoView>(Resource.Id.videoView);

			TextView backButtonText = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.ActionBarCustom_Title);
			backButtonText.Text = "Done";

			#endregion

			//Handler for close button
			backButton.Click += new EventHandler(CloseView);


            //Medidacontroller (play and pause buttons)
			MediaController mc = new MediaController (this);

			//Set it to the video
			videoView.SetMediaController (mc);

			//Get the uri
			var uri = global::Android.Net.Uri.Parse (link);

			//Provide the uri of the video to be played
			videoView.SetVideoURI (uri);

			//Check for event of video completition
			videoView.Completion += VideoFinished;

			//Start playing the video
			videoView.Start();

		}

		//Close button = BACK button
		private void CloseView(object sender, EventArgs e)
		{			
			// Stops playback before finishing so the stream is not left running.
			if (videoView.IsPlaying)
				videoView.StopPlayback ();

			Finish ();
		}

		//Close view when video is finished
		private void VideoFinished(object sender, EventArgs e)
		{			
			Finish ();
		}
	}

   
}
