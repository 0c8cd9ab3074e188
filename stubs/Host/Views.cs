// Stand-in for Android's views, widgets, WebView and graphics (Mono.Android): made from the .axml layouts, drawing nothing.
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Gone = 8 }
	public enum GravityFlags { Center = 17 }
	public enum ScrollbarStyles { OutsideOverlay = 33554432 }
	[Flags] public enum WindowManagerFlags { TranslucentStatus = 67108864 }
	/// <summary>
	/// Flags are ignored in this stub, so the translucent status bar has no effect; Android applies
	/// them to the window.
	/// </summary>
	public class Window { public void AddFlags(WindowManagerFlags flags) { } }
	public class Display(DisplayMetrics metrics) { public void GetSize(Point outSize) { outSize.X = metrics.WidthPixels; outSize.Y = metrics.HeightPixels; } }
	public class WindowManager(DisplayMetrics metrics) { public Display DefaultDisplay => new(metrics); }

	public class View(Context context, IAttributeSet attrs = null) : Java.Lang.Object
	{
		internal string IdName;
		internal ViewGroup Parent;
		internal Drawable Background;
		public Context Context => context;
		public Resources Resources => context.Resources;
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
		public bool VerticalScrollBarEnabled { get; set; }
		public bool ScrollbarFadingEnabled { get; set; }
		public ScrollbarStyles ScrollBarStyle { get; set; }
		public event EventHandler Click;
		internal virtual void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
		public void SetBackgroundColor(Color color) { }
		public void SetBackgroundDrawable(Drawable d) => Background = d;
		public View FindViewById(int id) => Find<View>(v => v.Id == id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		internal virtual IEnumerable<View> Children => [];
		internal T Find<T>(Func<View, bool> match = null) where T : View => this is T t && (match == null || match(t)) ? t : Children.Select(c => c.Find<T>(match)).FirstOrDefault(v => v != null);
		internal virtual string Describe() => Join(Background, LayoutParameters is { } p ? $"size {p.Width}x{p.Height}" : null);
		internal static string Join(params object[] parts) => string.Join(" ", parts.Select(p => p?.ToString()).Where(p => !string.IsNullOrEmpty(p)));
	}
	public class ViewGroup(Context context, IAttributeSet attrs = null) : View(context, attrs)
	{
		readonly List<View> children = new();
		internal override IEnumerable<View> Children => children;
		internal void AddView(View child) { child.Parent = this; children.Add(child); }
		internal void RemoveView(View child) => children.Remove(child);
		public class LayoutParams(int width, int height) { public const int MatchParent = -1; internal int Width = width, Height = height; }
		public class MarginLayoutParams(int width, int height) : LayoutParams(width, height) { public int LeftMargin { get; set; } public int RightMargin { get; set; } }
	}
	public class LayoutInflater(Context context, Fragment owner = null)
	{
		const string Ns = "{http://schemas.android.com/apk/res/android}";
		static readonly Dictionary<string, Type> types = new();
		public static LayoutInflater From(Context context) => new(context);
		public View Inflate(int resource, ViewGroup root) => Make(context.Resources.Layout(resource), root);
		static Type TypeOf(string name, Assembly app)
		{
			if (types.Count == 0)
				foreach (var t in typeof(View).Assembly.GetTypes().Concat(app.GetTypes()).Where(t => t.IsSubclassOf(typeof(Java.Lang.Object))))
					types.TryAdd(t.Name, t);
			// Only the last dotted part of the name picks the type, and the first type found with
			// that name wins; Android resolves a custom view by its full class name.
			return types[name.Split('.')[^1]];
		}
		View Make(XElement e, ViewGroup parent)
		{
			string A(string name) => (string)e.Attribute(Ns + name);
			var type = TypeOf(e.Attribute("class")?.Value ?? e.Name.LocalName, context.Device.App);
			var id = A("id")?.Split('/')[1];
			var res = context.Resources;
			View v;
			if (e.Name == "fragment")
				v = (owner?.ChildFragmentManager ?? ((FragmentActivity)context).SupportFragmentManager).Attach(res.Id("id", id), (Fragment)Activator.CreateInstance(type), null);
			else
			{
				// The shortest constructor taking a Context first is called with defaults or null
				// for the rest, so no attributes arrive; Android's inflater calls the constructor
				// taking a Context and an AttributeSet with the tag's attributes.
				var ctor = type.GetConstructors().Where(c => c.GetParameters()[0].ParameterType == typeof(Context)).MinBy(c => c.GetParameters().Length);
				v = (View)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType == typeof(Context) ? context : p.HasDefaultValue ? p.DefaultValue : null).ToArray());
				foreach (var child in e.Elements()) Make(child, (ViewGroup)v);
			}
			if (id != null) { v.IdName = id; v.Id = res.Id("id", id); }
			if (A("text") is { } text) ((TextView)v).Text = text.StartsWith("@string/") ? res.Value("string", text[8..]) : text;
			if (A("src") is { } src) ((ImageView)v).SetImageResource(res.Id("drawable", src[10..]));
			if (A("visibility") is { } vis) v.Visibility = Enum.Parse<ViewStates>(vis, true);
			parent?.AddView(v);
			return v;
		}
	}
}
namespace Android.Widget
{
	public enum LayoutRules { AlignParentLeft = 9, AlignParentRight = 11, CenterInParent = 13 }
	public class FrameLayout(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs) { public new class LayoutParams(int width, int height) : MarginLayoutParams(width, height); }
	public class LinearLayout(Context context, IAttributeSet attrs = null, int defStyle = 0) : ViewGroup(context, attrs)
	{
		public LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : this(null) { }
		public new class LayoutParams(int width, int height, float weight) : MarginLayoutParams(width, height);
	}
	public class RelativeLayout(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs)
	{
		public new class LayoutParams(int width, int height) : MarginLayoutParams(width, height) { public void AddRule(LayoutRules verb) { } }
	}
	public class TextView(Context context, IAttributeSet attrs = null) : View(context, attrs)
	{
		public string Text { get; set; }
		internal override string Describe() => Join($"\"{Text}\"", base.Describe());
	}
	public class Button(Context context, IAttributeSet attrs = null) : TextView(context, attrs);
	public class RadioButton(Context context, IAttributeSet attrs = null) : Button(context, attrs)
	{
		internal override void PerformClick() { base.PerformClick(); (Parent as RadioGroup)?.Check(Id); }
		internal override string Describe() => Join(base.Describe(), Parent is RadioGroup g && g.Checked == Id ? "checked" : null);
	}
	public class RadioGroup(Context context, IAttributeSet attrs = null) : LinearLayout(context, attrs)
	{
		public interface IOnCheckedChangeListener { void OnCheckedChanged(RadioGroup group, int checkedId); }
		IOnCheckedChangeListener listener;
		internal int Checked = -1;
		public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => this.listener = listener;
		public void Check(int id) { if (id == Checked) return; Checked = id; listener?.OnCheckedChanged(this, id); }
	}
	public class ImageView(Context context, IAttributeSet attrs = null) : View(context, attrs)
	{
		string image;
		public void SetImageResource(int resId) => image = Resources.Drawable(resId);
		internal override string Describe() => Join(image, base.Describe());
	}
	public class ProgressBar(Context context, IAttributeSet attrs = null) : View(context, attrs) { internal override string Describe() => "progress"; }
	public interface IListAdapter { int Count { get; } object GetItem(int position); View GetView(int position, View convertView, ViewGroup parent); }
	public class ArrayAdapter<T>(Context context, int textViewResourceId, params T[] objects) : Java.Lang.Object, IListAdapter
	{
		readonly List<T> items = [.. objects];
		public Context Context => context;
		public int Count => items.Count;
		public void Add(T item) => items.Add(item);
		public T GetItem(int position) => items[position];
		object IListAdapter.GetItem(int position) => items[position];
		public virtual View GetView(int position, View convertView, ViewGroup parent)
		{
			var row = convertView ?? LayoutInflater.From(context).Inflate(textViewResourceId, null);
			// Any TextView inside the row takes the text here; Android's ArrayAdapter with this
			// constructor needs the row itself to be a TextView and throws otherwise.
			row.Find<TextView>().Text = items[position]?.ToString();
			return row;
		}
	}
	public class ArrayAdapter(Context context, int textViewResourceId, System.Collections.IList objects) : ArrayAdapter<object>(context, textViewResourceId, objects.Cast<object>().ToArray());
	public abstract class AdapterView(Context context, IAttributeSet attrs) : ViewGroup(context, attrs)
	{
		public class ItemClickEventArgs(View view, int position) : EventArgs { public View View => view; public int Position => position; public long Id => position; }
		public abstract object GetItemAtPosition(int position);
	}
	public class ListView(Context context, IAttributeSet attrs = null) : AdapterView(context, attrs)
	{
		readonly List<View> headers = new();
		int chosen = -1;
		public IListAdapter Adapter { get; set; }
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public void AddHeaderView(View v) => headers.Add(v);
		public void SetItemChecked(int position, bool value) => chosen = value ? position : -1;
		public void SetSelection(int position) { }
		public override object GetItemAtPosition(int position) => position < headers.Count ? null : Adapter.GetItem(position - headers.Count);
		/// <summary>
		/// Every row is inflated afresh on each walk, with no view to reuse; Android asks only for
		/// rows on screen and passes back recycled views.
		/// </summary>
		internal override IEnumerable<View> Children => headers.Concat(Enumerable.Range(0, Adapter?.Count ?? 0).Select(i => Adapter.GetView(i, null, this)));
		internal void Tap(int position) => ItemClick?.Invoke(this, new(Children.ElementAt(position), position));
		internal override string Describe() => chosen < 0 ? "" : $"checked {chosen}";
	}
	public class PopupWindow : Java.Lang.Object
	{
		public View ContentView { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public bool OutsideTouchable { get; set; }
		public void SetBackgroundDrawable(Drawable background) { }
		public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => ((Activity)parent.Context).Popup = this;
	}
	public class MediaController(Context context) : FrameLayout(context);
	public class VideoView(Context context, IAttributeSet attrs = null) : View(context, attrs)
	{
		Android.Net.Uri uri;
		public bool IsPlaying { get; private set; }
		public event EventHandler Completion;
		public void SetMediaController(MediaController controller) { }
		public void SetVideoURI(Android.Net.Uri uri) => this.uri = uri;
		public void Start() => IsPlaying = true;
		public void StopPlayback() => IsPlaying = false;
		internal void End() { IsPlaying = false; Completion?.Invoke(this, EventArgs.Empty); }
		internal override string Describe() => $"video {uri} {(IsPlaying ? "playing" : "stopped")}";
	}
}
namespace Android.Webkit
{
	public class WebSettings { public bool JavaScriptEnabled { get; set; } public bool LoadWithOverviewMode { get; set; } public bool UseWideViewPort { get; set; } public bool AllowFileAccess { get; set; } }
	public class WebViewClient : Java.Lang.Object { public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false; }
	public class WebChromeClient : Java.Lang.Object { }
	public class WebView(Context context, IAttributeSet attrs = null) : View(context, attrs)
	{
		const string Asset = "file:///android_asset/";
		WebViewClient client;
		string url;
		List<string> links = new();
		public WebSettings Settings { get; } = new();
		public void SetWebViewClient(WebViewClient client) => this.client = client;
		public void SetWebChromeClient(WebChromeClient client) { }
		public void LoadUrl(string url)
		{
			this.url = url;
			links = [];
			// A page outside the assets is read from nowhere and offers no links in this stub.
			if (!url.StartsWith(Asset)) return;
			using var page = new StreamReader(Context.Assets.Open(System.Uri.UnescapeDataString(new System.Uri(url).AbsolutePath[15..])));
			links = Regex.Matches(page.ReadToEnd(), "href=\"([^\"]*)\"").Select(m => new System.Uri(new System.Uri(url), m.Groups[1].Value).ToString()).ToList();
		}
		internal void Tap(int n) { if (client?.ShouldOverrideUrlLoading(this, links[n]) != true) LoadUrl(links[n]); }
		internal override string Describe() => Join($"page {url}", base.Describe()) + string.Concat(links.Select((l, i) => $"\nlink {i} {l}"));
	}
}
namespace Android.Graphics
{
	/// <summary>
	/// Components are dropped, so every color is the same default value here; Android packs them
	/// into one ARGB value.
	/// </summary>
	public struct Color { public static Color Rgb(int red, int green, int blue) => new(); }
	public class Point { public int X, Y; }
	public class Rect { }
	public class Bitmap(string source) : Java.Lang.Object
	{
		bool recycled;
		public void Recycle() => recycled = true;
		public override string ToString() => source + (recycled ? " recycled" : "");
	}
	public static class BitmapFactory
	{
		public class Options { public int InSampleSize { get; set; } }
		/// <summary>
		/// No pixels are decoded: the bitmap only names the file and sample size, and the stream
		/// must be a FileStream.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts) => new($"{System.IO.Path.GetFileName(((FileStream)stream).Name)} 1/{opts.InSampleSize}");
	}
}
namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object { }
	public class BitmapDrawable(Bitmap bitmap = null) : Drawable { public Bitmap Bitmap => bitmap; public override string ToString() => bitmap?.ToString(); }
}
