using System;
using Xunit;

namespace DorlaTra.Tests
{
	public class ChartRendererTests
	{
		/// <summary>
		/// Each range picks the finest step with at most 30 ticks; the origin is rounded down to
		/// the step and the extent is the first tick at or after the end.
		/// </summary>
		[Theory]
		[InlineData("2026-03-02 10:00:05.250", "2026-03-02 10:00:25", 1, 0, "2026-03-02 10:00:05", 20)]
		[InlineData("2026-03-02 10:00:05", "2026-03-02 10:04:00", 10, 0, "2026-03-02 10:00:00", 24)]
		[InlineData("2026-03-02 10:07:30", "2026-03-02 10:27:00", 60, 0, "2026-03-02 10:00:00", 27)]
		[InlineData("2026-03-02 10:07:30", "2026-03-02 12:00:00", 600, 0, "2026-03-02 10:00:00", 12)]
		[InlineData("2026-03-02 10:20:00", "2026-03-03 08:00:00", 3600, 0, "2026-03-02 10:00:00", 22)]
		[InlineData("2026-03-02 10:20:00", "2026-03-05 08:00:00", 10800, 0, "2026-03-02 10:00:00", 24)]
		[InlineData("2026-03-02 10:20:00", "2026-03-20 08:00:00", 86400, 0, "2026-03-02 00:00:00", 19)]
		[InlineData("2026-03-02 10:20:00", "2026-05-20 08:00:00", 604800, 0, "2026-03-02 00:00:00", 12)]
		[InlineData("2026-03-02 10:20:00", "2027-01-20 08:00:00", 0, 1, "2026-03-02 00:00:00", 11)]
		[InlineData("2020-03-02 10:20:00", "2026-01-20 08:00:00", 0, 3, "2020-03-02 00:00:00", 24)]
		[InlineData("1990-03-02 10:20:00", "2026-01-20 08:00:00", 0, 12, "1990-03-02 00:00:00", 36)]
		public void PicksTheStepOriginAndTicksForTheRange(string start, string end, int stepSeconds, int stepMonths, string origin, int marks)
		{
			AxisInfo axis = ChartRenderer.CalculateHorizontalAxisInfo(DateTime.Parse(start), DateTime.Parse(end));

			Assert.Equal(TimeSpan.FromSeconds(stepSeconds), axis.TimeInterval);
			Assert.Equal(stepMonths, axis.MonthInterval);
			Assert.Equal(DateTime.Parse(origin), axis.DateOrigin);
			Assert.Equal(marks, axis.Marks);
			Assert.Equal(axis.DateOrigin.AddSeconds(stepSeconds * marks).AddMonths(stepMonths * marks), axis.DateExtent);
			Assert.Equal((int)Math.Ceiling(marks / 4.0), axis.MajorFrequency);
		}

		[Fact]
		public void MissingOrReversedDatesShowOneDayFromTheStart()
		{
			AxisInfo noDates = ChartRenderer.CalculateHorizontalAxisInfo(DateTime.MinValue, DateTime.MinValue);
			Assert.Equal(DateTime.Today, noDates.DateOrigin);
			Assert.Equal(TimeSpan.FromHours(1), noDates.TimeInterval);
			Assert.Equal(24, noDates.Marks);

			DateTime start = new DateTime(2026, 3, 2, 10, 20, 0);
			AxisInfo reversed = ChartRenderer.CalculateHorizontalAxisInfo(start, start.AddHours(-5));
			Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0), reversed.DateOrigin);
			Assert.Equal(new DateTime(2026, 3, 3, 11, 0, 0), reversed.DateExtent);
		}
	}
}
