/*
 * Shows one route at a time on a Google map. The user can change the route from a drop-down list,
 * switch between its variants with a segmented control, open a key popup and tap markers for
 * detail pages. Position n in the list matches the nth entry of
 * TourDeYorkshipViewModel.Instance.Routes.Values, a list of Route variants whose first one is
 * drawn by default. StartDrawRoute picks the entry and sets up the controls, and DrawRoute places
 * the markers, the track line and the camera. MarkerClick turns a marker's title into an asset
 * page link for InfoActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Serialization;

namespace GarroTra.Android
{
	public class RoutesFragment : Fragment, RadioGroup.IOnCheckedChangeListener
	{
		SupportMapFragment mapFrag;
		TextView text;
		LinearLayout layout;
		LinearLayout listlayout;
		ListView list;
		int section_num;
		int pin_num;
		Route route;
		SegmentedControl segmentText;
		int currentRoute;

		LinearLayout drop;

		GoogleMap map;

		Button key;

		public RoutesFragment ()
		{
			// The instance survives configuration changes, so CurrentRoute keeps its value while
			// OnCreateView rebuilds the views.
			RetainInstance = true;
		}

		public int CurrentRoute { get; set; }

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View parent = inflater.Inflate (Resource.Layout.Routes_Layout, null);

			// This drop-down belongs to the activity's action bar, not to this fragment's layout.
			// It is visible only between OnResume and OnPause.
			drop = this.Activity.ActionBar.CustomView.FindViewById<LinearLayout> (Resource.Id.drop_down);
			listlayout = parent.FindViewById<LinearLayout> (Resource.Id.list_layout);
			text = parent.FindViewById<TextView> (Resource.Id.stage_text);
			layout = parent.FindViewById<LinearLayout> (Resource.Id.segment_control_layout);
			list = parent.FindViewById<ListView> (Resource.Id.routes_list);
			segmentText = parent.FindViewById<SegmentedControl> (Resource.Id.segmentText);
			segmentText.SetOnCheckedChangeListener (this);
			list.Adapter = new ArrayAdapter (parent.Context, Resource.Layout.Array_Adapter, TourDeYorkshipViewModel.Instance.Routes.Keys.ToList ());
			key = parent.FindViewById<Button> (Resource.Id.key);

			List<Route> routesAtPosition = TourDeYorkshipViewModel.Instance.Routes.Values.ElementAt (CurrentRoute);
			route = routesAtPosition [0];
			text.Text = route.Name;

			currentRoute = CurrentRoute;
			// The key button is hidden for entries 1 and 3 and shown for every other entry.
			// RouteItemClick applies the same rule.
			key.Visibility = (CurrentRoute == 1 || CurrentRoute == 3) ? ViewStates.Gone : ViewStates.Visible;

			mapFrag = (SupportMapFragment)this.ChildFragmentManager
				.FindFragmentById (Resource.Id.map);
			// The map is set up only if the child fragment manager finds the map fragment.
			// Otherwise map stays null and DrawRoute draws nothing.
			if (mapFrag != null) {				
				map = mapFrag.Map;
				map.MyLocationEnabled = true;
				map.UiSettings.ZoomControlsEnabled = false;
				map.UiSettings.ScrollGesturesEnabled = true;
				mapFrag.View.VerticalScrollBarEnabled = true;
			}
			list.SetItemChecked (currentRoute, true);
			list.SetSelection (currentRoute);

			StartDrawRoute ();

			return parent;
		}

		public override void OnResume()
		{
			base.OnResume();

			if (map != null) {
				map.MarkerClick += MarkerClick;
			}

			drop.Visibility = ViewStates.Visible;
			// Each handler added here is removed in OnPause, so repeated resumes do not stack
			// duplicate subscriptions.
			drop.Click += OpenRoutesList;
			key.Click += ShowKey;
			list.ItemClick += RouteItemClick;
		}

		public override void OnPause()
		{
			base.OnPause();
			drop.Visibility = ViewStates.Gone;
			drop.Click -= OpenRoutesList;
			list.ItemClick -= RouteItemClick;
			key.Click -= ShowKey;
			if (map != null) {
				map.MarkerClick -= MarkerClick;
			}
		}

		public override void OnDetach()
		{
			base.OnDetach();

			if (ChildFragmentManager != null && !ChildFragmentManager.IsDestroyed && mapFrag != null) {
				ChildFragmentManager.BeginTransaction().Remove (mapFrag).Commit ();
			}			
		}

		private void RouteItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			listlayout.Visibility = ViewStates.Gone;

			key.Visibility = (e.Position == 1 || e.Position == 3) ? ViewStates.Gone : ViewStates.Visible;

			if (currentRoute != e.Position) {
				// Both the property and the field are updated, so a rebuilt view reopens on this
				// route.
				CurrentRoute = currentRoute = e.Position;
				StartDrawRoute ();
			}
		}

		private void StartDrawRoute() 
		{
			List<Route> routesAtPosition = TourDeYorkshipViewModel.Instance.Routes.Values.ElementAt (currentRoute);

			route = routesAtPosition [0];

			// With several variants, the segmented control is shown and reset to segment A in
			// place of the name text. With one variant, its name is shown.
			if (routesAtPosition.Count > 1) {
				layout.Visibility = ViewStates.Visible;
				segmentText.Check (Resource.Id.A);
				text.Visibility = ViewStates.Gone;
			} else {
				layout.Visibility = ViewStates.Gone;
				text.Visibility = ViewStates.Visible;
				text.Text = route.Name;
			}

			DrawRoute (route);
		}

		private void OpenRoutesList(object sender, EventArgs e)
		{	
			if (listlayout.Visibility != ViewStates.Visible) {
				listlayout.Visibility = ViewStates.Visible;
			} else {
				listlayout.Visibility = ViewStates.Gone;
			}
		}

		private void ShowKey(object sender, EventArgs e)
		{
			var pop = new PopupWindow ();

			pop.ContentView = Activity.LayoutInflater.Inflate (Resource.Layout.Popup_Layout, null);

			DisplayMetrics dm = Resources.DisplayMetrics;
			// The popup is 180 by 150 density-independent pixels. On a screen with density 2 that
			// is 360 by 300 pixels.
			int w = (int)(dm.Density * 180);
			int h = (int)(dm.Density * 150);

			pop.Height = h;
			pop.Width = w;
			// An empty drawable gives the popup a background, so together with OutsideTouchable a
			// touch outside it dismisses it.
			pop.SetBackgroundDrawable (new global::Android.Graphics.Drawables.BitmapDrawable());
			pop.OutsideTouchable = true;

			pop.ShowAtLocation (View, GravityFlags.Center, 0, 0);
		}

		/// <summary>
		/// Fits the bounds to a size in pixels using 256-pixel Web Mercator tiles. For each axis it
		/// takes log2 of pixels per world fraction and divides by 1.8, then keeps the smaller
		/// result, caps it at 21 and scales by 1.6. For example, a 0.9 degree longitude span on
		/// 1080 pixels is a fraction of 0.0025. That gives log2(1687.5) ≈ 10.72, then 10.72 / 1.8 ≈
		/// 5.96, and 5.96 × 1.6 ≈ 9.5 if the latitude zoom is larger.
		/// </summary>
		public float CalculateZoom(LatLngBounds bounds, double width, double height)
		{
			int MapTileSize = 256;
			int MaxZoom = 21;

			double longDiff = bounds.Northeast.Longitude - bounds.Southwest.Longitude;
			// A negative span means the bounds cross the 180° meridian. For example, northeast at
			// -170 and southwest at 170 give -340 + 360 = 20 degrees.
			if (longDiff < 0) {
				longDiff += 360.0;
			}

			double angleFromEquator2Pole = 360.0;
			double longFromPoleNormalize = longDiff / angleFromEquator2Pole;

			double latFromEquator2Pole = (latRad (bounds.Northeast.Latitude) - latRad (bounds.Southwest.Latitude)) / Math.PI;

			double latZoom = Zoom (height, MapTileSize, latFromEquator2Pole);
			double lngZoom = Zoom (width, MapTileSize, longFromPoleNormalize);

			// The cap of 21 is applied before the 1.6 scaling. Bounds made of a single point have
			// zero spans and infinite zoom on both axes, so the result ends at 21 × 1.6 = 33.6.
			double minMapZoom = Math.Min (Math.Min (latZoom, lngZoom), MaxZoom);

			return (float)(minMapZoom * 1.6);
		}

		/// <summary>
		/// Computes the Mercator y of a latitude, ln((1+sin)/(1-sin))/2, clamps it to ±π and halves
		/// it. The difference of two such values over π is the vertical fraction of the world.
		/// </summary>
		private static double latRad(double lat) {
			double sin = Math.Sin (lat * Math.PI / 180);
			double radX2 = Math.Log((1 + sin) / (1 - sin)) / 2;
			return Math.Max(Math.Min(radX2, Math.PI), -Math.PI) / 2;
		}

		/// <summary>
		/// Dividing by LN2 turns the natural log into log2 before the 1.8 divisor is applied.
		/// </summary>
		private static double Zoom(double mapPx, double worldPx, double fraction)
		{
			double LN2 = 0.693147180559945309417;
			return Math.Log(mapPx / worldPx / fraction) / LN2 / 1.8;
		}

		void DrawRoute (Route route)
		{
			LatLngBounds.Builder builder = new LatLngBounds.Builder ();
			// Both counters restart on each drawing, so marker numbering starts at 1 for every
			// route.
			section_num = 0;
			pin_num = 0;
			if (map != null) {
				if (mapFrag != null) {
					map.Clear ();
					foreach (var point in route.GPXWaypoints) {
						MarkerOptions markerOverlay = new MarkerOptions ();

						LatLng pos = new LatLng (point.Lat, point.Lon);
						markerOverlay.SetPosition (pos);

						var marker = map.AddMarker (markerOverlay);

						// A route with a single waypoint gets a light blue pin. Otherwise,
						// waypoints whose comment contains "flyover" get orange pins numbered in
						// their own series, and the rest get blue pins numbered by pin_num.
						// MarkerClick builds page links from these titles.
						if (route.GPXWaypoints.Count == 1) {
							marker.SetIcon (BitmapDescriptorFactory.FromResource (Resource.Drawable.pin_lightblue));
							pin_num = pin_num + 1;
							marker.Title = pin_num.ToString ();

						} else if (point.CMT.Contains ("flyover")) {
							marker.SetIcon (BitmapDescriptorFactory.FromResource (Resource.Drawable.pin_orange));
							section_num = section_num + 1;
							marker.Title = section_num.ToString ();
						} else {
							marker.SetIcon (BitmapDescriptorFactory.FromResource (Resource.Drawable.pin_blue));
							pin_num = pin_num + 1;
							marker.Title = pin_num.ToString ();
						}
					}
					PolylineOptions polylineOptions = new PolylineOptions ();
					polylineOptions.InvokeWidth (4.0f);

					// Only track points, not waypoints, set the bounds the camera is fitted to.
					for (int i = 0; i < route.GPXTrack.GPXPointTrack.Count; i++) {
						polylineOptions.Add (new LatLng (route.GPXTrack.GPXPointTrack [i].Lat, route.GPXTrack.GPXPointTrack [i].Lon));
						builder.Include (new LatLng (route.GPXTrack.GPXPointTrack [i].Lat, route.GPXTrack.GPXPointTrack [i].Lon));
					}
					map.AddPolyline (polylineOptions);

					LatLngBounds bounds = builder.Build ();
					// The zoom is worked out from the full display size rather than the map view's
					// size.
					var display = this.mapFrag.Activity.WindowManager.DefaultDisplay;
					var displaySize = new global::Android.Graphics.Point ();
					display.GetSize (displaySize);

					float zoom = CalculateZoom (bounds, displaySize.X, displaySize.Y);

					CameraUpdate cu = CameraUpdateFactory.NewLatLngZoom (bounds.Center, zoom);
					map.MoveCamera (cu);				
				}
			}
		}
							
		public void OnCheckedChanged (RadioGroup group, int checkedId)
		{			
			// Only an entry with more than one variant switches the route. A segment beyond the
			// list's count yields null, and then the route shown stays as it is.
			List<Route> routesAtPosition = TourDeYorkshipViewModel.Instance.Routes.Values.ElementAt (currentRoute);

			// Any checked id other than A, B or C keeps position 0, the first variant.
			int position = 0;

			if (routesAtPosition.Count > 1) {
				if (checkedId == Resource.Id.A) {
					position = 0;
				} else if (checkedId == Resource.Id.B) {						
					position = 1;
				} else if (checkedId == Resource.Id.C) {
					position = 2;
				}	

				Route segmentRoute = routesAtPosition.ElementAtOrDefault (position);					

				if (segmentRoute != null) {					
					route = segmentRoute;
					DrawRoute (route);
				}
			}
		}
			
		void MarkerClick (object sender, GoogleMap.MarkerClickEventArgs e)
		{
			// The waypoint is found by exact equality between the marker's coordinates and its
			// own.
			WPTPoint point = route.GPXWaypoints.FirstOrDefault (p => p.Lat == e.Marker.Position.Latitude && p.Lon == e.Marker.Position.Longitude);

			string pointCMT = string.Empty;
			string webViewLink = string.Empty;
			bool isFlyover = false;

			if (!String.IsNullOrEmpty (point.CMT)) {
				pointCMT = point.CMT;
			}

			// A waypoint with no comment, or with a comment not containing "flyover", opens a pin
			// page, and a flyover waypoint opens a section page. For example, stage number 2 and
			// marker title 3 give pin2_3.html.
			if (String.IsNullOrEmpty (point.CMT)) {	
				webViewLink = String.Format ("file:///android_asset/Pins/{0}/html/pin{1}_{2}.html", route.Stage.Name, route.Stage.Number, e.Marker.Title);
			} else {
				if (point.CMT.Contains ("flyover")) {
					webViewLink = String.Format ("file:///android_asset/Sections/{0}/html/section{1}_{2}.html", route.Stage.Name, route.Stage.Number, e.Marker.Title);
				} else {
					webViewLink = String.Format ("file:///android_asset/Pins/{0}/html/pin{1}_{2}.html", route.Stage.Name, route.Stage.Number, e.Marker.Title);
				}

				isFlyover = point.CMT.Contains ("flyover");
			}
			
			var intent = new Intent (Activity, typeof(InfoActivity));

			intent.PutExtra ("stageName", route.Stage.Name);
			intent.PutExtra ("stageNumber", route.Stage.Number.ToString());
			intent.PutExtra ("pinNumber", e.Marker.Title);
			intent.PutExtra ("pointCMT", pointCMT);

			intent.PutExtra ("link", webViewLink);
			// Every extra is sent as a string, so isFlyover arrives as "True" or "False".
			intent.PutExtra ("isFlyover", isFlyover.ToString ());

			Activity.StartActivity (intent);				
		}
	}
}
