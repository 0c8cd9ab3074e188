using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Android.App;

namespace GarroTra.Android
{
	/// <summary>
	/// The routes of the race, read from the GPX files in Assets/GPX.
	/// </summary>
	public class TourDeYorkshipViewModel
	{
		public static TourDeYorkshipViewModel Instance { get; } = new TourDeYorkshipViewModel();

		/// <summary>
		/// Entries of the routes list in file order; each holds up to three variants (A, B, C).
		/// </summary>
		public Dictionary<string, List<Route>> Routes { get; private set; } = new Dictionary<string, List<Route>>();

		/// <summary>
		/// Reads every GPX file: the metadata name is the list entry, the track's name, number and
		/// type give the route and its stage.
		/// </summary>
		public void LoadGPXFiles()
		{
			var routes = new Dictionary<string, List<Route>>();
			var assets = Application.Context.Assets;

			foreach (var file in assets.List("GPX"))
			{
				XElement gpx;
				using (var stream = assets.Open("GPX/" + file))
				{
					gpx = XDocument.Load(stream).Root;
				}
				XNamespace ns = gpx.Name.Namespace;
				var trk = gpx.Element(ns + "trk");

				var route = new Route {
					Name = (string)trk.Element(ns + "name"),
					Stage = new Stage { Name = (string)trk.Element(ns + "type"), Number = (int)trk.Element(ns + "number") },
					GPXWaypoints = gpx.Elements(ns + "wpt").Select(w => Point(w, (string)w.Element(ns + "cmt"))).ToList(),
					GPXTrack = new GPXTrack { GPXPointTrack = trk.Descendants(ns + "trkpt").Select(p => Point(p, null)).ToList() }
				};

				var key = (string)gpx.Element(ns + "metadata").Element(ns + "name");
				if (!routes.ContainsKey(key))
				{
					routes[key] = new List<Route>();
				}
				routes[key].Add(route);
			}

			Routes = routes;
		}

		private static WPTPoint Point(XElement point, string cmt)
		{
			return new WPTPoint { Lat = (double)point.Attribute("lat"), Lon = (double)point.Attribute("lon"), CMT = cmt ?? string.Empty };
		}
	}

	public class Route
	{
		public string Name { get; set; }
		public Stage Stage { get; set; }
		public List<WPTPoint> GPXWaypoints { get; set; }
		public GPXTrack GPXTrack { get; set; }
	}

	public class Stage
	{
		/// <summary>
		/// Folder of the stage's pages; old stages start with "Old".
		/// </summary>
		public string Name { get; set; }
		public int Number { get; set; }
	}

	public class GPXTrack
	{
		public List<WPTPoint> GPXPointTrack { get; set; }
	}

	/// <summary>
	/// A GPX point; CMT is empty when the point has no comment.
	/// </summary>
	public class WPTPoint
	{
		public double Lat { get; set; }
		public double Lon { get; set; }
		public string CMT { get; set; }
	}
}
