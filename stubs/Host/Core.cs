// Stand-in for the Android runtime (Mono.Android): the core types that src/ calls, run by Stubs.Device, not a phone.
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Java.Lang { public class Object : IDisposable { public void Dispose() { } } }
namespace Android.Runtime { public enum JniHandleOwnership { DoNotTransfer } }
namespace Android.Util
{
	public interface IAttributeSet { }
	/// <summary>
	/// Fixed at 1080 by 1920 pixels and density 3 in this stub, where Android reports the screen of
	/// the device the app runs on.
	/// </summary>
	public class DisplayMetrics { public int WidthPixels = 1080, HeightPixels = 1920; public float Density = 3; }
}
namespace Android.OS
{
	public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21 }
	/// <summary>
	/// Always Lollipop in this stub, where Android gives the running device's API level.
	/// </summary>
	public static class Build { public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.Lollipop; } }
	public class Bundle : Java.Lang.Object { internal Dictionary<string, object> Values = new(); }
}
namespace Android.Net
{
	public class Uri(string text) : Java.Lang.Object { public static Uri Parse(string uriString) => new(uriString); public override string ToString() => text; }
}
namespace Android.Content.PM { public enum ScreenOrientation { Portrait, Landscape } }
namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		internal Stubs.Device Device;
		public Resources Resources => Device.Resources;
		public AssetManager Assets => Device.Assets;
		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
		public void StartActivity(Intent intent) => Device.Post(() => Device.Start(intent, this as Android.App.Activity));
	}
	public class Intent(Context packageContext, Type type) : Java.Lang.Object
	{
		internal Type Type => type;
		readonly Dictionary<string, string> extras = new();
		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public string GetStringExtra(string name) => extras.GetValueOrDefault(name);
	}
}
namespace Android.Content.Res
{
	public class Resources
	{
		readonly string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
		readonly Dictionary<int, (string Kind, string Name)> names = new();
		readonly Dictionary<string, string> values = new();
		public DisplayMetrics DisplayMetrics { get; } = new();
		internal Resources(Assembly app)
		{
			foreach (var kind in app.GetTypes().First(t => t.Name == "Resource").GetNestedTypes())
				foreach (var f in kind.GetFields()) names[(int)f.GetValue(null)] = (kind.Name.ToLower(), f.Name);
			foreach (var file in Directory.GetFiles(Path.Combine(dir, "values")))
				foreach (var e in XDocument.Load(file).Root.Elements()) values[e.Name.LocalName + "/" + e.Attribute("name").Value] = e.Value;
		}
		internal string Name(int id, string kind) => names.TryGetValue(id, out var n) && n.Kind == kind ? n.Name : throw new KeyNotFoundException($"no {kind} resource {id}");
		internal int Id(string kind, string name) => names.FirstOrDefault(n => n.Value == (kind, name)).Key;
		internal string Value(string kind, string name) => values.TryGetValue(kind + "/" + name, out var v) ? v : throw new KeyNotFoundException($"no {kind} {name}");
		internal string GetString(int id) => Value("string", Name(id, "string"));
		internal int DimensionPixelSize(int id)
		{
			var v = Value("dimen", Name(id, "dimension"));
			// This stub cuts off the fraction and scales only dp by the density, taking any other
			// two-letter unit such as sp as pixels; Android rounds, keeps a nonzero size at least
			// one pixel and converts sp, pt, in and mm too.
			return (int)(float.Parse(v[..^2]) * (v.EndsWith("dp") ? DisplayMetrics.Density : 1));
		}
		internal string Drawable(int id)
		{
			var name = Name(id, "drawable");
			return Directory.GetFiles(Path.Combine(dir, "drawable"), name + ".*").Length > 0 ? name : throw new FileNotFoundException("no drawable file " + name);
		}
		internal XElement Layout(int id) => XDocument.Load(Path.Combine(dir, "layout", Name(id, "layout") + ".axml")).Root;
	}
	public class AssetManager
	{
		readonly string dir = Path.Combine(AppContext.BaseDirectory, "Assets");
		public Stream Open(string fileName) => File.OpenRead(Path.Combine(dir, fileName));
		public string[] List(string path) => Directory.GetFileSystemEntries(Path.Combine(dir, path)).Select(Path.GetFileName).Order(StringComparer.Ordinal).ToArray();
	}
}
namespace Android.App
{
	public enum ActionBarDisplayOptions { ShowCustom = 16 }
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute { public string Label, Theme; public bool MainLauncher, NoHistory; public ScreenOrientation ScreenOrientation; }
	public class Application { public static Context Context { get; internal set; } }
	public class ActionBar(Activity activity)
	{
		public ActionBarDisplayOptions DisplayOptions { get; set; }
		public View CustomView { get; private set; }
		public void SetCustomView(int resId) => CustomView = activity.LayoutInflater.Inflate(resId, null);
		/// <summary>
		/// These three do nothing in this stub, where Android shows or hides the up arrow, the home
		/// icon and the title.
		/// </summary>
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetDisplayShowHomeEnabled(bool showHome) { }
		public void SetDisplayShowTitleEnabled(bool showTitle) { }
	}
	public class Activity : Context
	{
		internal View Content;
		internal PopupWindow Popup;
		internal bool Resumed, Finished;
		internal string Title;
		public Activity() { ActionBar = new(this); LayoutInflater = new(this); Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label; }
		public Intent Intent { get; internal set; }
		public ActionBar ActionBar { get; }
		public LayoutInflater LayoutInflater { get; }
		public Window Window { get; } = new();
		public WindowManager WindowManager => new(Resources.DisplayMetrics);
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnDestroy() { }
		public virtual void OnBackPressed() => Finish();
		public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);
		public void SetTitle(int titleId) => Title = Resources.GetString(titleId);
		public View FindViewById(int id) => Roots.Select(r => r?.FindViewById(id)).FirstOrDefault(v => v != null);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		public void Finish() => Device.Post(() => Device.Finish(this));
		public void RunOnUiThread(Action action) => Device.RunOnUi(action);
		internal virtual IEnumerable<View> Roots => [Content];
		internal virtual IEnumerable<(string, View)> Screen => [("action bar", ActionBar.CustomView), ("content", Content)];
		internal void Create(Bundle state) => OnCreate(state);
		internal void Save(Bundle state) => OnSaveInstanceState(state);
		internal virtual void Resume() => Resumed = true;
		internal virtual void Pause() => Resumed = false;
		internal virtual void Destroy() { Finished = true; OnDestroy(); }
	}
}
