// Stand-in for the support library's fragments, SlidingMenuSharp and Google Play services maps: they keep state and draw nothing.
using Android.Content;
using Android.Content.Res;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	public class Fragment : Java.Lang.Object
	{
		FragmentManager child;
		internal bool Resumed;
		public FragmentActivity Activity { get; internal set; }
		public View View { get; internal set; }
		public bool RetainInstance { get; set; }
		public Resources Resources => Activity.Resources;
		public FragmentManager ChildFragmentManager => child ??= new(this);
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDetach() { }
	}
	public class ListFragment : Fragment
	{
		public ListView ListView => View.Find<ListView>();
		public IListAdapter ListAdapter { get => ListView.Adapter; set => ListView.Adapter = value; }
		/// <summary>
		/// Item clicks reach OnListItemClick here only if an override of OnActivityCreated calls
		/// the base; Android wires them when the list view is set up.
		/// </summary>
		public override void OnActivityCreated(Bundle savedInstanceState) { var list = ListView; list.ItemClick += (s, e) => OnListItemClick(list, e.View, e.Position, e.Id); }
		public virtual void OnListItemClick(ListView l, View v, int position, long id) { }
	}
	public class FragmentActivity : Android.App.Activity
	{
		public FragmentActivity() => SupportFragmentManager = new(this);
		public FragmentManager SupportFragmentManager { get; }
		internal override void Resume() { base.Resume(); SupportFragmentManager.All(f => SupportFragmentManager.SetResumed(f, true)); }
		internal override void Pause() { base.Pause(); SupportFragmentManager.All(f => SupportFragmentManager.SetResumed(f, false)); }
		/// <summary>
		/// Every fragment is detached on destroy, RetainInstance or not; Android keeps a retained
		/// fragment for the recreated activity.
		/// </summary>
		internal override void Destroy() { base.Destroy(); SupportFragmentManager.All(SupportFragmentManager.Detach); SupportFragmentManager.IsDestroyed = true; }
	}
	public class FragmentManager(Java.Lang.Object host)
	{
		readonly List<(int Id, Fragment F)> added = new();
		public bool IsDestroyed { get; internal set; }
		FragmentActivity Activity => host as FragmentActivity ?? ((Fragment)host).Activity;
		public FragmentTransaction BeginTransaction() => new(this);
		public Fragment FindFragmentById(int id) => added.LastOrDefault(a => a.Id == id).F;
		public void PutFragment(Bundle bundle, string key, Fragment fragment) => bundle.Values[key] = fragment;
		public Fragment GetFragment(Bundle bundle, string key) => bundle.Values.GetValueOrDefault(key) as Fragment;
		internal void All(Action<Fragment> action) => added.Select(a => a.F).ToList().ForEach(action);
		internal void SetResumed(Fragment f, bool resumed)
		{
			if (f.Resumed == resumed) return;
			f.Resumed = resumed;
			if (resumed) f.OnResume(); else f.OnPause();
		}
		internal View Attach(int id, Fragment f, ViewGroup container)
		{
			added.Add((id, f));
			f.Activity = Activity;
			// OnCreateView and OnActivityCreated always get a null bundle here; Android passes the
			// state saved for the fragment.
			f.View = f.OnCreateView(new LayoutInflater(Activity, f), container, null);
			container?.AddView(f.View);
			f.OnActivityCreated(null);
			// Only fragments of the activity's own manager are resumed and paused here; Android
			// moves child fragments along with their parent.
			if (host == Activity && Activity.Resumed) SetResumed(f, true);
			return f.View;
		}
		internal void Detach(Fragment f)
		{
			SetResumed(f, false);
			added.RemoveAll(a => a.F == f);
			f.View?.Parent?.RemoveView(f.View);
			f.OnDetach();
			f.Activity = null;
		}
		internal void Replace(int id, Fragment f)
		{
			added.Where(a => a.Id == id).ToList().ForEach(a => Detach(a.F));
			Attach(id, f, (ViewGroup)(host is Fragment parent ? parent.View.FindViewById(id) : Activity.FindViewById(id)));
		}
	}
	public class FragmentTransaction(FragmentManager manager)
	{
		readonly List<Action> ops = new();
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { ops.Add(() => manager.Replace(containerViewId, fragment)); return this; }
		public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.Detach(fragment)); return this; }
		/// <summary>
		/// The operations run at once and 0 is always returned; Android runs a commit later on the
		/// main thread and returns a back stack id, or a negative number when the transaction is
		/// not added to the back stack.
		/// </summary>
		public int Commit() { ops.ForEach(op => op()); return 0; }
	}
}
namespace SlidingMenuSharp
{
	public enum TouchMode { Margin }
	public class SlidingMenu(Context context)
	{
		internal bool IsMenuShowing;
		public int ShadowWidthRes { set => context.Resources.DimensionPixelSize(value); }
		public int BehindOffsetRes { set => context.Resources.DimensionPixelSize(value); }
		public int ShadowDrawableRes { set => context.Resources.Drawable(value); }
		public float FadeDegree { get; set; }
		public TouchMode TouchModeAbove { get; set; }
		public int TouchmodeMarginThreshold { get; set; }
		public void Toggle() => IsMenuShowing = !IsMenuShowing;
		public void ShowContent(bool animate = true) => IsMenuShowing = false;
	}
}
namespace SlidingMenuSharp.App
{
	public class SlidingFragmentActivity : FragmentActivity
	{
		View behind;
		public SlidingFragmentActivity() => SlidingMenu = new(this);
		public SlidingMenu SlidingMenu { get; }
		public void SetBehindContentView(int layoutResID) => behind = LayoutInflater.Inflate(layoutResID, null);
		public override void OnBackPressed() { if (SlidingMenu.IsMenuShowing) SlidingMenu.ShowContent(); else base.OnBackPressed(); }
		internal override IEnumerable<View> Roots => base.Roots.Append(behind);
		internal override IEnumerable<(string, View)> Screen => base.Screen.Take(1).Append(("menu", SlidingMenu.IsMenuShowing ? behind : null)).Concat(base.Screen.Skip(1));
	}
}
namespace Android.Gms.Maps.Model
{
	public class LatLng(double latitude, double longitude) : Java.Lang.Object
	{
		public double Latitude => latitude;
		public double Longitude => longitude;
		public override string ToString() => $"{latitude:0.######},{longitude:0.######}";
	}
	public class LatLngBounds(LatLng southwest, LatLng northeast) : Java.Lang.Object
	{
		public LatLng Southwest => southwest;
		public LatLng Northeast => northeast;
		public LatLng Center
		{
			get
			{
				var lon = (southwest.Longitude + northeast.Longitude + (southwest.Longitude > northeast.Longitude ? 360 : 0)) / 2;
				return new((southwest.Latitude + northeast.Latitude) / 2, lon > 180 ? lon - 360 : lon);
			}
		}
		public class Builder : Java.Lang.Object
		{
			readonly List<LatLng> points = new();
			public Builder Include(LatLng point) { points.Add(point); return this; }
			/// <summary>
			/// Longitudes take a plain minimum and maximum here; the Maps builder may wrap the
			/// bounds across the 180th meridian when that gives a narrower box.
			/// </summary>
			public LatLngBounds Build() => points.Count == 0 ? throw new InvalidOperationException("no included points")
				: new(new(points.Min(p => p.Latitude), points.Min(p => p.Longitude)), new(points.Max(p => p.Latitude), points.Max(p => p.Longitude)));
		}
	}
	public class BitmapDescriptor(string name) : Java.Lang.Object { public override string ToString() => name; }
	public static class BitmapDescriptorFactory { public static BitmapDescriptor FromResource(int resourceId) => new(Android.App.Application.Context.Resources.Drawable(resourceId)); }
	public class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position;
		public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
	}
	public class Marker(LatLng position) : Java.Lang.Object
	{
		BitmapDescriptor icon;
		public LatLng Position => position;
		public string Title { get; set; }
		public void SetIcon(BitmapDescriptor icon) => this.icon = icon;
		public override string ToString() => $"\"{Title}\" {icon} {position}";
	}
	public class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> Points = new();
		public PolylineOptions InvokeWidth(float width) => this;
		public PolylineOptions Add(params LatLng[] points) { Points.AddRange(points); return this; }
	}
}
namespace Android.Gms.Maps
{
	public class CameraUpdate(LatLng target, float zoom) : Java.Lang.Object { public override string ToString() => $"camera {target} zoom {zoom:0.###}"; }
	public static class CameraUpdateFactory { public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new(latLng, zoom); }
	public class UiSettings { public bool ZoomControlsEnabled { get; set; } public bool ScrollGesturesEnabled { get; set; } }
	public class GoogleMap : Java.Lang.Object
	{
		readonly List<Marker> markers = new();
		readonly List<PolylineOptions> lines = new();
		CameraUpdate camera;
		public bool MyLocationEnabled { get; set; }
		public UiSettings UiSettings { get; } = new();
		public event EventHandler<MarkerClickEventArgs> MarkerClick;
		public class MarkerClickEventArgs(Marker marker) : EventArgs { public Marker Marker => marker; }
		public void Clear() { markers.Clear(); lines.Clear(); }
		public Marker AddMarker(MarkerOptions options) { markers.Add(new(options.Position)); return markers[^1]; }
		public void AddPolyline(PolylineOptions options) => lines.Add(options);
		public void MoveCamera(CameraUpdate update) => camera = update;
		internal void Tap(int n) => MarkerClick?.Invoke(this, new(markers[n]));
		public override string ToString() => string.Join("\n", markers.Select((m, i) => $"marker {i} {m}").Concat(lines.Select(l => $"polyline {l.Points.Count} points")).Append(camera?.ToString()));
	}
	public class SupportMapFragment : Fragment
	{
		public GoogleMap Map { get; } = new();
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(Activity, Map);
	}
	class MapView(Context context, GoogleMap map) : View(context)
	{
		internal GoogleMap Map => map;
		internal override string Describe() => "map\n" + map;
	}
}
