using System;
using System.Linq;

using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;

using System.Net;
using System.IO;
using Android.App;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

using Fragment = Android.Support.V4.App.Fragment;


namespace GarroTra.Android
{
	public class NewsFragment : Fragment
	{
        /// <summary>
        /// Listview to show all the news
        /// </summary>
		private ListView list;
        /// <summary>
        /// Deserialized News information from Json feed
        /// </summary>
		private List<Feed> Feeds;
        /// <summary>
        /// Progress bar indicator
        /// </summary>
		private ProgressBar progress;
        /// <summary>
        /// View for Fragment
        /// </summary>
		private View view;

        /// Constructor
		public NewsFragment()
		{
			RetainInstance=true;
		}

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.NewsView, null);

            progress = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);

            list = view.FindViewById<ListView>(Resource.Id.list_news);
            list.ItemClick += OpenItem;

            //BackgroundWorker
            Task.Run(() => LoadNews());

            return view;
        }

        /// <summary>
        /// Opens the item of the news clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The event onClick</param>
        private void OpenItem (object sender, AdapterView.ItemClickEventArgs e)
		{
			// Feeds is filled by the background load; with an empty feed there are no rows to
			// click.
			Feed feed = Feeds.ElementAt (e.Position);

			// Only absolute http or https addresses are opened, so local or custom schemes from
			// the feed are ignored.
			if (feed != null && IsWebUrl(feed.Url))
			{
				var intent = new Intent (Activity, typeof(WebviewActivity));
				intent.PutExtra ("link", feed.Url);
				Activity.StartActivity (intent);
			}
		}

        /// <summary>
        /// Checks that the given address is an absolute http or https URL.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return !String.IsNullOrEmpty(url)
                && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Loads the news, displays feed and progress bar (spinner)
        /// </summary>
		private void LoadNews()
		{
			Feeds = GetNews ("http://feed.example/news/json");

			// Views may be touched only on the UI thread; Activity is null if the fragment was
			// detached before the load ended, and then the list is left as it is.
			Activity?.RunOnUiThread (() => {
				progress.Visibility = ViewStates.Gone;
				// Each row shows the Feed's ToString text.
				list.Adapter = new ArrayAdapter<Feed> (view.Context, Resource.Layout.ListViewItemNews, Feeds.ToArray ());
			});
		}

        /// <summary>
        /// Gets the news.
        /// </summary>
        /// <returns>A list containing all the news</returns>
        /// <param name="url">URL.</param>
		private List<Feed> GetNews(string url)
		{
			// Any failure leaves this empty list, so the screen shows no news rather than
			// crashing.
			List<Feed> feeds = new List<Feed>();
			try {
				var request = WebRequest.Create(url);
				request.ContentType = "application/json";
				request.Method = "GET";

				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
				{
					// A non-OK status is only logged; the body is still read and parsed.
					if (response.StatusCode != HttpStatusCode.OK)
						Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusCode);

					using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					{
						var content = reader.ReadToEnd();

						if (string.IsNullOrWhiteSpace(content)) {
							Console.Out.WriteLine("Response contained empty body...");
						}
						else {
							// The raw body is parsed as it is, escaped characters included.
							feeds = JsonConvert.DeserializeObject<List<Feed>>(content);

						}
					}
				}
			}
			catch(Exception) {}

			return feeds;
		}

	}
}
