// Stand-in for the phone: starts the app's activities, runs its UI queue and the device console's typed commands, and prints the screen.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Stubs
{
	public class Device
	{
		readonly List<Activity> stack = new();
		readonly ConcurrentQueue<Action> queue = new();
		readonly int uiThread = Environment.CurrentManagedThreadId;
		internal readonly Assembly App;
		internal readonly Resources Resources;
		internal readonly AssetManager Assets = new();

		public Device(Assembly app)
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			App = app;
			Resources = new(app);
			Application.Context = new Context { Device = this };
		}

		Activity Top => stack.LastOrDefault();

		public string Launch()
		{
			var main = App.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Post(() => Start(new Intent(null, main), null));
			return Run("wait 0");
		}

		public string Run(string command)
		{
			var w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int N(int i) => int.Parse(w[i]);
			switch (w.FirstOrDefault())
			{
				case "tap": Tap(w[1]); break;
				case "item": Visible<ListView>(w[1]).Tap(N(2)); break;
				case "link": Visible<WebView>().Tap(N(1)); break;
				case "marker": Visible<MapView>().Map.Tap(N(1)); break;
				case "back": if (Top.Popup != null) Top.Popup = null; else Top.OnBackPressed(); break;
				case "wait": for (var end = DateTime.Now.AddMilliseconds(N(1)); DateTime.Now < end; Thread.Sleep(10)) Pump(); break;
				case "recreate": Recreate(); break;
				case "end": Visible<VideoView>().End(); break;
				default: return "commands: tap ID, item ID N, link N, marker N, back, wait MS, recreate, end\n";
			}
			Pump();
			return Screen();
		}

		string Screen()
		{
			if (Top == null) return "no activity\n";
			var s = new StringBuilder(View.Join(Top.GetType().Name, Top.Title) + "\n");
			foreach (var (name, root) in Top.Screen.Append(($"popup {Top.Popup?.Width}x{Top.Popup?.Height}", Top.Popup?.ContentView)).Where(r => r.Item2 != null))
				Print(s.AppendLine(name + ":"), root, 1);
			return s.ToString();
		}

		static void Print(StringBuilder s, View v, int depth)
		{
			if (v.Visibility != ViewStates.Visible) return;
			var indent = new string(' ', 2 * depth);
			var text = $"{v.IdName} {v.Describe()}".Trim();
			if (text != "") s.AppendLine(indent + text.Replace("\n", "\n  " + indent));
			foreach (var c in v.Children) Print(s, c, text == "" ? depth : depth + 1);
		}

		static IEnumerable<View> Shown(View v) => v.Visibility != ViewStates.Visible ? [] : v.Children.SelectMany(Shown).Prepend(v);

		IEnumerable<View> Roots => Top.Screen.Select(r => r.Item2).Prepend(Top.Popup?.ContentView).Where(r => r != null).SelectMany(Shown);

		T Visible<T>(string id = null) where T : View => Roots.OfType<T>().FirstOrDefault(v => id == null || v.IdName == id) ?? throw new InvalidOperationException($"no visible {id ?? typeof(T).Name}");

		void Tap(string id)
		{
			if (Top.Popup != null && !Shown(Top.Popup.ContentView).Any(v => v.IdName == id)) Top.Popup = null;
			else Visible<View>(id).PerformClick();
		}

		internal void Post(Action action) => queue.Enqueue(action);

		internal void RunOnUi(Action action) { if (Environment.CurrentManagedThreadId == uiThread) action(); else Post(action); }

		void Pump() { while (queue.TryDequeue(out var action)) action(); }

		Activity Create(Type type, Intent intent, Bundle state)
		{
			// The theme is only looked up, so a missing style throws, and none of it is applied;
			// Android styles the activity with it.
			if (type.GetCustomAttribute<ActivityAttribute>()?.Theme is { } theme) Resources.Value("style", theme.Split('/')[1]);
			var a = (Activity)Activator.CreateInstance(type);
			a.Device = this;
			a.Intent = intent;
			stack.Add(a);
			a.Create(state);
			a.Resume();
			return a;
		}

		internal void Start(Intent intent, Activity from)
		{
			Top?.Pause();
			Create(intent.Type, intent, null);
			if (from?.GetType().GetCustomAttribute<ActivityAttribute>().NoHistory == true) Finish(from);
		}

		internal void Finish(Activity a)
		{
			if (a.Finished) return;
			var top = a == Top;
			a.Pause();
			a.Destroy();
			stack.Remove(a);
			if (top) Top?.Resume();
		}

		void Recreate()
		{
			var old = Top;
			var state = new Bundle();
			old.Save(state);
			old.Pause();
			old.Destroy();
			stack.Remove(old);
			// Only what OnSaveInstanceState put into the bundle reaches the new instance; Android
			// also restores the fragments the old one held.
			Create(old.GetType(), old.Intent, state);
		}
	}
}
