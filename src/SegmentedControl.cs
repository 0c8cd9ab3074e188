using Android.Content;
using Android.Util;
using Android.Widget;

namespace GarroTra.Android
{
	/// <summary>
	/// The A/B/C switch of the route variants in Routes_Layout.
	/// </summary>
	public class SegmentedControl : RadioGroup
	{
		public SegmentedControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
