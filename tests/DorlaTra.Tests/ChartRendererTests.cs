using System;
using System.Drawing;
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

		/// <summary>
		/// A rate chart plots the readings; an accumulated-time chart plots the seconds spent
		/// within the thresholds, here 60 more each minute.
		/// </summary>
		[Fact]
		public void ChartPlotsTheReadingsOrTheAccumulatedTime()
		{
			DateTime start = new DateTime(2026, 3, 2, 10, 0, 0);
			TrackedDevice device = new TrackedDevice();
			for (int i = 0; i <= 10; i++)
				device.LoggedData.AddLogRecord(start.AddMinutes(i), 50);
			device.LoggedData.AccumulatedMinThresholdValue = 10;
			device.LoggedData.AccumulatedMaxThresholdValue = 100;

			// 172 pixels tall with a 28 pixel axis and a 10 pixel margin: 134 for the values
			Bitmap rate = ChartRenderer.DrawChart(200, 172, device, start, start.AddMinutes(10), 0, 600);
			device.ChartType = ChartTypeEnum.ACCUM_TIME_CHART;
			Bitmap accumulated = ChartRenderer.DrawChart(200, 172, device, start, start.AddMinutes(10), 0, 600);

			Assert.Equal(172 - 28 - (int)Math.Floor(50 * 134 / 600.0), LineRow(rate, 100));
			Assert.InRange(LineRow(accumulated, 100), 172 - 28 - 68, 172 - 28 - 66);
			Assert.Equal(-1, LineRow(ChartRenderer.DrawChart(200, 172, new TrackedDevice(), start, start.AddMinutes(10), 0, 600), 100));
		}

		/// <summary>
		/// The row where the chart line (blue) crosses the column, or -1.
		/// </summary>
		private static int LineRow(Bitmap chart, int x)
		{
			for (int y = 0; y < chart.Height; y++)
			{
				Color c = chart.GetPixel(x, y);
				if (c.B > 200 && c.R < 80 && c.G < 80)
					return y;
			}
			return -1;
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
