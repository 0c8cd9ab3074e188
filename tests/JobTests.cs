/*
 * These tests drive the app through a Device that takes text commands ("tap", "link", "item",
 * "marker", "back", "wait", "recreate", "end") and returns a text dump of the screen, and they
 * assert on substrings of that dump. The helpers build on each other: Until polls the device, Home
 * launches the app and waits for the routes to load before opening the main screen, Menu picks a
 * drawer row, and Feed starts the stub news server and routes web requests through it. Parallel
 * runs are turned off because the tests share TourDeYorkshipViewModel.Instance and
 * WebRequest.DefaultWebProxy, which are static.
 */
using System.Net;
using System.Net.Sockets;
using Android.Gms.Maps.Model;
using GarroTra.Android;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarroTra.Tests
{
	/// <summary>
	/// Each job run on the device as a user would, through the console's commands.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// xUnit builds a new JobTests for each test, so each test gets its own device.
		/// </summary>
		readonly Device phone = new(typeof(Resource).Assembly);

		/// <summary>
		/// Runs at most 101 "wait 50" commands and returns the last screen even if done never held,
		/// so it never fails by itself; callers assert on what it returns.
		/// </summary>
		string Until(Func<string, bool> done)
		{
			var screen = phone.Run("wait 50");
			for (var i = 0; i < 100 && !done(screen); i++) screen = phone.Run("wait 50");
			return screen;
		}

		string Home()
		{
			var before = TourDeYorkshipViewModel.Instance.Routes;
			phone.Launch();
			Until(s => s.StartsWith("WelcomeActivity"));
			Until(s => TourDeYorkshipViewModel.Instance.Routes != before);
			return phone.Run("tap openButton");
		}

		/// <summary>
		/// Rows as used below: 0 is the "Menu" header, 1 Home, 2 Road Safety, 3 the routes, 4 News
		/// and 5 Links.
		/// </summary>
		string Menu(int row)
		{
			phone.Run("tap ActionBar_HomeView");
			return phone.Run($"item list {row}");
		}

		/// <summary>
		/// Callers must Stop the returned listener; port 0 lets the system choose a free port.
		/// </summary>
		static TcpListener Feed()
		{
			var file = Path.GetTempFileName();
			// The first title holds escaped quotes and the second item is a mailto link, so the
			// news tests can check unescaping and the skipping of non-web items.
			File.WriteAllText(file, "[{\"title\":\"The \\\"Grand\\\" start\",\"url\":\"https://www.example.org/route\"},{\"title\":\"Fan zone\",\"url\":\"mailto:fans@example.org\"}]");
			var feed = NewsFeed.FeedServer.Start(0, file);
			// Every request goes to the stub through this proxy whatever host it names, and the
			// stub answers only the /news/json path.
			WebRequest.DefaultWebProxy = new WebProxy("http://" + feed.LocalEndpoint);
			return feed;
		}

		[Fact]
		public void SplashShowsItsPictureThenWelcomeAndLeavesNoHistory()
		{
			Assert.Contains("splash_image splashImage.png 1/2", phone.Launch());
			Assert.StartsWith("WelcomeActivity", Until(s => s.StartsWith("WelcomeActivity")));
			// Back from Welcome leaves no activity, so neither Splash nor Welcome stays in the
			// history.
			Assert.Equal("no activity\n", phone.Run("back"));
		}

		[Fact]
		public void WelcomeLoadsTheRoutesAndOpensTheMainScreen()
		{
			var before = TourDeYorkshipViewModel.Instance.Routes;
			phone.Launch();
			var welcome = Until(s => s.StartsWith("WelcomeActivity"));
			Assert.Contains("welcomeBrowser page file:///android_asset/Templates/welcome.html", welcome);
			Assert.Contains("openButton \"Open the guide\"", welcome);
			Until(s => TourDeYorkshipViewModel.Instance.Routes != before);
			var routes = TourDeYorkshipViewModel.Instance.Routes;
			Assert.NotSame(before, routes);
			Assert.Equal(new[] { "Stage 1", "Stage 2", "Stage 3", "Women's Race", "2015 Stage 1" }, routes.Keys);
			// The counts give Stage 2 three variants (A, B, C) and Women's Race two.
			Assert.Equal(new[] { 1, 3, 1, 2, 1 }, routes.Values.Select(r => r.Count));
			var main = phone.Run("tap openButton");
			Assert.StartsWith("MainActivity", main);
			Assert.Contains("ActionBarCustom_Title \"Home\"", main);
			Assert.Contains("webView1 page file:///android_asset/Templates/home.html", main);
			Assert.DoesNotContain("menu:", main);
			Assert.Equal("no activity\n", phone.Run("back"));
		}

		[Fact]
		public void LoadGPXFilesReadsWaypointsAndTrackPoints()
		{
			TourDeYorkshipViewModel.Instance.LoadGPXFiles();
			var routes = TourDeYorkshipViewModel.Instance.Routes;
			var stage1 = routes["Stage 1"][0];
			Assert.Equal(("Stage 1: Bridlington - Scarborough", "Stage1", 1), (stage1.Name, stage1.Stage.Name, stage1.Stage.Number));
			// The third waypoint has no comment, which reads as "".
			Assert.Equal(new[] { (54.08, -0.19, "bridlington.flyover"), (54.2, -0.3, "Climb.Sutton"), (54.28, -0.4, "") }, stage1.GPXWaypoints.Select(p => (p.Lat, p.Lon, p.CMT)));
			Assert.Equal(new[] { (54.08, -0.19), (54.2, -0.3), (54.28, -0.4) }, stage1.GPXTrack.GPXPointTrack.Select(p => (p.Lat, p.Lon)));
			Assert.Equal(new[] { "Stage 2A: Selby - Leeds", "Stage 2B: Selby - Harrogate", "Stage 2C: Selby - Ripon" }, routes["Stage 2"].Select(r => r.Name));
		}

		[Fact]
		public void MenuSwitchesThePageAndTheTitle()
		{
			Home();
			var menu = phone.Run("tap ActionBar_HomeView");
			Assert.Contains("list\n      \"Menu\"\n      icon home\n      menu_tags \"Home\"\n      icon safety", menu);
			Assert.Contains("icon links\n      menu_tags \"Links\"", menu);
			var links = phone.Run("item list 5");
			Assert.Contains("ActionBarCustom_Title \"Links\"", links);
			Assert.Contains("webView_links page file:///android_asset/Templates/links.html", links);
			Assert.DoesNotContain("menu:", links);
			phone.Run("tap ActionBar_HomeView");
			// A second tap on the home view closes the menu that the first tap opened.
			Assert.DoesNotContain("menu:", phone.Run("tap ActionBar_HomeView"));
		}

		[Fact]
		public void MenuHeaderAndShownPageOnlyCloseTheMenu()
		{
			Home();
			Assert.DoesNotContain("menu:", Menu(0));
			// Choosing Home while Home is shown keeps the same page.
			Assert.Contains("webView1 page", Menu(1));
			// Opens the routes at Stage 3, so Menu(3) must close the menu without resetting the
			// chosen stage.
			phone.Run("link 2");
			var routes = Menu(3);
			Assert.DoesNotContain("menu:", routes);
			Assert.Contains("stage_text \"Stage 3: Otley - York\"", routes);
			Assert.Contains("safety_browser page", Menu(2));
		}

		[Fact]
		public void ShownPageSurvivesRecreate()
		{
			Home();
			Menu(5);
			Assert.Contains("webView_links page file:///android_asset/Templates/links.html", phone.Run("recreate"));
		}

		[Fact]
		public void StageButtonOpensTheRoutesAtThatEntry()
		{
			Home();
			var routes = phone.Run("link 2");
			Assert.Contains("ActionBarCustom_Title \"The Routes\"", routes);
			Assert.Contains("stage_text \"Stage 3: Otley - York\"", routes);
		}

		[Fact]
		public void RoadSafetyShowsItsPage()
		{
			Home();
			var safety = Menu(2);
			Assert.Contains("ActionBarCustom_Title \"Road Safety\"", safety);
			Assert.Contains("safety_browser page file:///android_asset/Templates/road-safety.html", safety);
		}

		[Fact]
		public void LinksOpenTheInAppBrowser()
		{
			Home();
			Menu(5);
			var browser = phone.Run("link 0");
			Assert.StartsWith("WebviewActivity", browser);
			Assert.Contains("webViewCustom page http://www.example.org/race", browser);
		}

		[Fact]
		public void BrowserFollowsLinksInPlaceAndCloses()
		{
			Home();
			Menu(5);
			// The local more.html opens inside the browser, and its own link is then followed in
			// the same view.
			Assert.Contains("webViewCustom page file:///android_asset/Templates/more.html\n    link 0 http://www.example.com/club", phone.Run("link 1"));
			Assert.Contains("webViewCustom page http://www.example.com/club", phone.Run("link 0"));
			Assert.StartsWith("MainActivity", phone.Run("tap ActionBar_HomeView"));
			phone.Run("link 1");
			Assert.StartsWith("MainActivity", phone.Run("back"));
		}

		[Fact]
		public void RoutesDrawsTheChosenEntryOnTheMap()
		{
			Home();
			var stage1 = phone.Run("link 0");
			// The expected zoom comes from the same method, so this checks the camera setup rather
			// than the formula; the centre 54.18,-0.295 is the midpoint of 54.08..54.28 and
			// -0.4..-0.19.
			var zoom = new RoutesFragment().CalculateZoom(new LatLngBounds(new LatLng(54.08, -0.4), new LatLng(54.28, -0.19)), 1080, 1920);
			Assert.Contains($"polyline 3 points\n      camera 54.18,-0.295 zoom {zoom:0.###}", stage1);
			// "checked 0" shows that Stage 1, the entry the link opened, is selected in the
			// drop-down.
			Assert.Contains("routes_list checked 0\n        \"Stage 1\"\n        \"Stage 2\"", phone.Run("tap drop_down"));
			var old = phone.Run("item routes_list 4");
			Assert.Contains("stage_text \"2015 Stage 1: Bridlington - Scarborough\"", old);
			Assert.Contains("marker 1 \"1\" pin_blue 54.2,-0.3", old);
			Assert.DoesNotContain("routes_list", old);
		}

		[Fact]
		public void MarkersAreColouredAndNumberedByKind()
		{
			Home();
			var stage1 = phone.Run("link 0");
			// Orange and blue pins are numbered separately: marker 0 is orange "1", and markers 1
			// and 2 are blue "1" and "2".
			Assert.Contains("marker 0 \"1\" pin_orange 54.08,-0.19", stage1);
			Assert.Contains("marker 1 \"1\" pin_blue 54.2,-0.3", stage1);
			Assert.Contains("marker 2 \"2\" pin_blue 54.28,-0.4", stage1);
			phone.Run("tap drop_down");
			// Entry 2 is Stage 3, whose first marker is light blue.
			Assert.Contains("marker 0 \"1\" pin_lightblue 53.96,-1.08", phone.Run("item routes_list 2"));
		}

		[Fact]
		public void SegmentsSwitchTheVariant()
		{
			Home();
			var a = phone.Run("link 1");
			Assert.Contains("A \"A\" checked", a);
			Assert.Contains("marker 1 \"2\" pin_blue 53.8,-1.55", a);
			Assert.DoesNotContain("stage_text", a);
			Assert.Contains("marker 1 \"2\" pin_blue 53.99,-1.54", phone.Run("tap B"));
			Assert.Contains("marker 1 \"2\" pin_blue 54.14,-1.52", phone.Run("tap C"));
			phone.Run("tap drop_down");
			// Going back to Stage 2 keeps C, the variant chosen before leaving it.
			Assert.Contains("C \"C\" checked", phone.Run("item routes_list 1"));
			phone.Run("tap drop_down");
			phone.Run("item routes_list 3");
			phone.Run("tap C");
			Assert.Contains("Pins/Womens/html/pin4_2.html", phone.Run("marker 1"));
			phone.Run("back");
			phone.Run("tap drop_down");
			// Entry 0, Stage 1, has a single route, so the segment control is gone and the stage
			// text returns.
			var single = phone.Run("item routes_list 0");
			Assert.DoesNotContain("segment_control_layout", single);
			Assert.Contains("stage_text", single);
		}

		[Fact]
		public void KeyIsHiddenForEntriesOneAndThreeAndShowsTheLegend()
		{
			Home();
			// link 3 opens Women's Race, entry 3.
			Assert.DoesNotContain("key \"Key\"", phone.Run("link 3"));
			// The loop ends on entry 4, whose key is shown, so the legend can be tapped next.
			foreach (var (entry, shown) in new[] { (1, false), (2, true), (3, false), (4, true) })
			{
				phone.Run("tap drop_down");
				Assert.Equal(shown, phone.Run($"item routes_list {entry}").Contains("key \"Key\""));
			}
			var legend = phone.Run("tap key");
			Assert.Contains("popup 540x450:\n  pin_orange\n  \"Flyover\"", legend);
			// A tap outside the popup closes it, and so does back.
			Assert.DoesNotContain("popup", phone.Run("tap stage_text"));
			phone.Run("tap key");
			Assert.DoesNotContain("popup", phone.Run("back"));
		}

		[Fact]
		public void MarkerOpensThePinPage()
		{
			Home();
			phone.Run("link 0");
			var info = phone.Run("marker 0");
			Assert.StartsWith("InfoActivity", info);
			Assert.Contains("ActionBarCustom_Title \"Routes\"", info);
			Assert.Contains("webview page file:///android_asset/Sections/Stage1/html/section1_1.html", info);
			Assert.Contains("webViewCustom page http://www.example.org/bridlington", phone.Run("link 0"));
			phone.Run("back");
			// Back returns from the browser to the info page, and the home view returns from there
			// to the map.
			Assert.Contains("map map", phone.Run("tap ActionBar_HomeView"));
		}

		[Fact]
		public void InfoChoosesPicturesAndVideosByPin()
		{
			Home();
			phone.Run("link 0");
			var flyover = phone.Run("marker 0");
			Assert.Contains("imageView_Left section1_1.jpg 1/4", flyover);
			Assert.Contains("imageView_Right section1_1.jpg 1/4", flyover);
			Assert.Contains("video http://video.example/bridlington_full.mp4", phone.Run("tap imageView_Right"));
			phone.Run("back");
			// Two backs: one from the video to the info page and one from there to the routes.
			phone.Run("back");
			var pin = phone.Run("marker 1");
			Assert.Contains("frameLayoutSingle size 432x293\n      imageView_Single pin1_1.jpg 1/4", pin);
			Assert.DoesNotContain("imageView_Left", pin);
			phone.Run("back");
			var plain = phone.Run("marker 2");
			Assert.DoesNotContain("gridView_Flyover_videos", plain);
			// -1 is Android's MATCH_PARENT, so a pin with no pictures or videos gets a full-size
			// page.
			Assert.Contains("webview page file:///android_asset/Pins/Stage1/html/pin1_2.html size -1x-1", plain);
			phone.Run("back");
			phone.Run("tap drop_down");
			phone.Run("item routes_list 4");
			// The 2015 entry takes its pictures and videos from files with the old_ prefix.
			Assert.Contains("imageView_Left old_section1_1.jpg 1/4", phone.Run("marker 0"));
			Assert.Contains("video http://video.example/old_bridlington.mp4", phone.Run("tap imageView_Left"));
			phone.Run("back");
			phone.Run("back");
			Assert.Contains("imageView_Single old_pin1_1.jpg 1/4", phone.Run("marker 1"));
		}

		[Fact]
		public void PictureOpensTheVideoUntilDoneOrItsEnd()
		{
			Home();
			phone.Run("link 0");
			phone.Run("marker 1");
			var video = phone.Run("tap imageView_Single");
			Assert.Contains("ActionBarCustom_Title \"Done\"", video);
			Assert.Contains("videoView video http://video.example/sutton.mp4 playing", video);
			Assert.StartsWith("InfoActivity", phone.Run("tap ActionBar_BackView"));
			phone.Run("tap imageView_Single");
			// The activity also closes when the video reaches its end.
			Assert.StartsWith("InfoActivity", phone.Run("end"));
		}

		[Fact]
		public void NewsListsTheFeedAndOpensAnItem()
		{
			var feed = Feed();
			Home();
			Assert.Contains("ProgressBar progress", Menu(4));
			// The list appears once the progress indicator is gone.
			var news = Until(s => !s.Contains("progress"));
			Assert.DoesNotContain("progress", news);
			// The title is shown with its escaped quotes turned into plain quotes.
			Assert.Contains("list_news\n      \"The \"Grand\" start\"\n      \"Fan zone\"", news);
			Assert.Contains("webViewCustom page https://www.example.org/route", phone.Run("item list_news 0"));
			feed.Stop();
		}

		[Fact]
		public void NewsIgnoresNonWebItemsAndIsEmptyWithoutAFeed()
		{
			var feed = Feed();
			Home();
			Menu(4);
			Until(s => !s.Contains("progress"));
			// Tapping the mailto item opens nothing and the main screen stays.
			Assert.StartsWith("MainActivity", phone.Run("item list_news 1"));
			feed.Stop();
			// Switching to Home first means Menu(4) loads News again instead of only closing the
			// menu, as it does for the shown page.
			Menu(1);
			Menu(4);
			var news = Until(s => !s.Contains("progress"));
			Assert.DoesNotContain("progress", news);
			// With no server the load still ends, leaving an empty list.
			Assert.Contains("list_news\n", news);
			Assert.DoesNotContain("Grand", news);
		}

		[Fact]
		public void CalculateZoomFitsTheBoundsAndCrossesTheAntimeridian()
		{
			var routes = new RoutesFragment();
			var quarter = routes.CalculateZoom(new LatLngBounds(new LatLng(0, 0), new LatLng(1, 90)), 1080, 1920);
			// 90° of longitude is a quarter of the world, so the expected value is
			// log2(1080/256/0.25)/1.8*1.6 = log2(16.875)/1.8*1.6, about 3.62; the 1° latitude span
			// does not limit it.
			Assert.Equal(Math.Log2(1080 / 256.0 / 0.25) / 1.8 * 1.6, quarter, 4);
			// 135° to -135° crosses the antimeridian and still spans 90°, so the zoom is the same.
			Assert.Equal(quarter, routes.CalculateZoom(new LatLngBounds(new LatLng(0, 135), new LatLng(1, -135)), 1080, 1920), 4);
			// Bounds of zero size give the top value, 21*1.6 = 33.6.
			Assert.Equal(21 * 1.6, routes.CalculateZoom(new LatLngBounds(new LatLng(0, 0), new LatLng(0, 0)), 1080, 1920), 4);
		}
	}
}
