using System;

namespace DorlaTra
{
	/// <summary>
	/// The time axis of a chart: where it starts and ends, the step between its ticks (a time span
	/// or a number of months) and the label formats.
	/// </summary>
	public class AxisInfo
	{
		public DateTime DateOrigin = DateTime.MinValue;
		public DateTime DateExtent = DateTime.MinValue;
		public TimeSpan TimeInterval = TimeSpan.Zero;
		public int MonthInterval = 0;
		public int Marks = 0;
		public int MajorFrequency = 0;
		public String MajorFormat = null;
		public String MinorFormat = null;
	}
}
