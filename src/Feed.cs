namespace GarroTra.Android
{
	/// <summary>
	/// One item of the news feed; the list row shows its title.
	/// </summary>
	public class Feed
	{
		public string Title { get; set; }
		public string Url { get; set; }

		public override string ToString()
		{
			return Title;
		}
	}
}
