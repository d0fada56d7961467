/*
 * Renders one tracked device's values over a date range into a new 24-bit bitmap and works out the
 * date axis behind it. DrawChart asks CalculateHorizontalAxisInfo for a step, from one second up
 * to twelve months, that splits the range into about thirty marks. It then maps times to x through
 * that axis's origin and extent, and values to y through minValue and maxValue. Painting is
 * layered: background, grid, shaded data line, alarm threshold lines, the light-blue date strip
 * with its labels, then value labels at the right.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DorlaTra
{
	/// <summary>
	/// Abstract with only static members, so its methods are called through the class name.
	/// </summary>
	public abstract class ChartRenderer
	{
		/* Constants */
		private const int MAX_HORIZONTAL_MARKERS = 30;
		private const int MAX_VERTICAL_MARKERS = 8;
		/// <summary>
		/// Height in pixels of the date strip at the bottom, so the plot baseline is the bitmap
		/// height minus this value; TOP_CHART_MARGIN is the empty band kept above the highest
		/// value.
		/// </summary>
		private const int HORIZONTAL_AXIS_HEIGHT = 28;
		private const int TOP_CHART_MARGIN = 10;
		private const int RIGHT_AXIS_INDENT = 0;
		private const int RIGHT_AXIS_MARGIN = 1;

		/// <summary>
		/// minValue and maxValue bound the vertical scale: data is clamped into it, and alarm
		/// thresholds outside it are not drawn. A null device yields only the grid and axes.
		/// </summary>
		public static Bitmap DrawChart(int width, int height, TrackedDevice device, DateTime startDate, DateTime endDate, double minValue, double maxValue)
		{
			/* Variables */
			Bitmap bitmap = null;
			Graphics g = null;
			Font fnt = null;
			Pen gridPen = null;
			Pen chartPen = null;
			Pen pointPen = null;
			Pen shadowPen = null;
			Pen alarmLinePen = null;
			Brush shadowBrush = null;
			// With a factor of 1 the bitmap has exactly the requested width and height.
			int resolutionFactor = 1;
			int resizedWidth = width * resolutionFactor;
			int resizedHeight = height * resolutionFactor;
			
			try
			{
				/* Create graphics object */
				bitmap = new Bitmap(resizedWidth, resizedHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				g = Graphics.FromImage(bitmap);

				/* Create drawing objects */
				fnt = new Font("Microsoft Sans Serif", 7);
				gridPen = new Pen(Color.DarkGray);
				chartPen = new Pen(Color.Blue);
				pointPen = new Pen(Color.FromArgb(160, 0, 0, 139));
				shadowPen = new Pen(Color.FromArgb(32, 0, 0, 0));
				shadowBrush = new SolidBrush(Color.FromArgb(16, 0, 0, 255));
				alarmLinePen = new Pen(Color.FromArgb(160, 255, 0, 0));

				/* Paint background */
				Rectangle backgroundRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				g.FillRectangle(Brushes.White, backgroundRect);

				/* Calculate horizontal axis */
				List<DateTime> horizMarkerList = new List<DateTime>();
				List<String> horizMarkerLabels = new List<String>();
				AxisInfo horizMarkerInfo = CalculateHorizontalAxisInfo(startDate, endDate);
				// Pixels per value unit over the plot band between the top margin and the date
				// strip. Example: height 200 and range 0 to 81 give (200-28-10)/81 = 2 pixels per
				// unit. A range under 0.1 gives 0, which flattens every point onto the baseline.
				double pixelsPerMarkY = (maxValue - minValue) < 0.1 ? 0 : ((double)bitmap.Height - HORIZONTAL_AXIS_HEIGHT - TOP_CHART_MARGIN) / (maxValue - minValue);
				// Pixels per second from DateOrigin to DateExtent, spread over width-1 so the
				// extent lands on the last pixel column. Example: width 721 over a 24-hour axis
				// gives 720/86400, one pixel per 120 seconds.
				double pixelsPerMarkX = (horizMarkerInfo.DateExtent.Subtract(horizMarkerInfo.DateOrigin).TotalSeconds) < 0.1 ? 0 : ((double)bitmap.Width - 1) / horizMarkerInfo.DateExtent.Subtract(horizMarkerInfo.DateOrigin).TotalSeconds;
				DateTime firstMark = horizMarkerInfo.DateOrigin;

				/* Draw vertical lines */
				int lastMarkPos = 0;
				int x;
				// Runs Marks+1 times so a line is also drawn at DateExtent; lastMarkPos ends as
				// that last line's x and then serves as the right edge for grid lines, alarm
				// lines, the date strip and label fitting.
				for (int i = 0; i <= horizMarkerInfo.Marks; ++i) {
					x = Convert.ToInt32(Math.Floor(firstMark.Subtract(horizMarkerInfo.DateOrigin).TotalSeconds * pixelsPerMarkX));
					g.DrawLine(shadowPen, x, TOP_CHART_MARGIN, x, bitmap.Height - HORIZONTAL_AXIS_HEIGHT);
					lastMarkPos = Convert.ToInt32(Math.Floor(firstMark.Subtract(horizMarkerInfo.DateOrigin).TotalSeconds * pixelsPerMarkX));
					// Each axis branch sets either TimeInterval or MonthInterval, so adding both
					// steps by whichever one the chosen scale uses.
					firstMark = firstMark.Add(horizMarkerInfo.TimeInterval).AddMonths(horizMarkerInfo.MonthInterval);
				}

				/* Draw horizontal lines */
				int y;
				double markVal;
				// Six lines at 0/5 through 5/5 of the range; e.g. 0 to 50 gives lines at 0, 10,
				// 20, 30, 40 and 50.
				for (int i = 0; i <= 5; ++i) {
					markVal = minValue + ((maxValue - minValue) / 5 * i);
					y = bitmap.Height - HORIZONTAL_AXIS_HEIGHT - Convert.ToInt32(Math.Floor((markVal - minValue) * pixelsPerMarkY));
					g.DrawLine(shadowPen, 0, y, lastMarkPos, y);
				}
				
				/* Draw chart data */
				if (device != null) {
                    List<LogRecord> device_log = null;
                    // The chart type picks which record list is plotted; any other type leaves the
                    // list null and nothing is plotted.
                    switch (device.ChartType)
                    {
                        case ChartTypeEnum.RATE_CHART:
                            device_log = device.LoggedData.GetAllLogRecords();
                            break;
                        case ChartTypeEnum.ACCUM_TIME_CHART:
                            device_log = device.LoggedData.GetAllAccumulatedTimeRecords();
                            break;
                    }
					Point thisPoint = Point.Empty;
                    if (device_log != null)
                    {
                        foreach (LogRecord record in device_log)
                        {
                            // Only records with startDate <= EventTime <= endDate are drawn, both
                            // ends inclusive.
                            if (DateTime.Compare(startDate, record.EventTime) <= 0 &&
                                DateTime.Compare(endDate, record.EventTime) >= 0)
                            {
                                float thisVal = record.Value;
                                // Clamping keeps out-of-range values on the top or bottom edge of
                                // the plot band instead of outside it.
                                if (thisVal > (float)maxValue) thisVal = (float)maxValue;
                                if (thisVal < (float)minValue) thisVal = (float)minValue;
                                x = Convert.ToInt32(Math.Floor(record.EventTime.Subtract(horizMarkerInfo.DateOrigin).TotalSeconds * pixelsPerMarkX));
                                int yOffset = Convert.ToInt32(Math.Floor((thisVal - (float)minValue) * pixelsPerMarkY));
                                Point nextPoint = new Point(x, bitmap.Height - HORIZONTAL_AXIS_HEIGHT - yOffset);
                                // The first record in range has no previous point, so its segment
                                // collapses onto its own point and only its marker shows.
                                if (Point.Empty.Equals(thisPoint)) thisPoint = nextPoint;
                                // Fills the trapezoid between the segment and the baseline,
                                // building the translucent shaded area under the line one step at
                                // a time.
                                g.FillPolygon(shadowBrush, new Point[] { thisPoint, nextPoint, new Point(nextPoint.X, bitmap.Height - HORIZONTAL_AXIS_HEIGHT), new Point(thisPoint.X, bitmap.Height - HORIZONTAL_AXIS_HEIGHT) });
                                g.DrawLine(chartPen, thisPoint.X, thisPoint.Y, nextPoint.X, nextPoint.Y);
                                // Markers shrink when 30 seconds cover at most one pixel. Example:
                                // the 720/86400 scale gives 0.25, so small markers; a one-hour
                                // range starting on a ten-minute boundary at width 721 gives 6, so
                                // larger ones.
                                if ((pixelsPerMarkX * 30) <= 1)
                                {
                                    g.DrawEllipse(pointPen, thisPoint.X - 0.25f, thisPoint.Y - 0.5f, 0.5f, 1.0f);
                                    g.DrawEllipse(pointPen, nextPoint.X - 0.25f, nextPoint.Y - 0.5f, 0.5f, 1.0f);
                                }
                                else
                                {
                                    g.DrawEllipse(pointPen, thisPoint.X - 0.5f, thisPoint.Y - 0.75f, 1.0f, 1.5f);
                                    g.DrawEllipse(pointPen, nextPoint.X - 0.5f, nextPoint.Y - 0.75f, 1.0f, 1.5f);
                                }
                                // Carrying the point forward joins each record to the previous one
                                // drawn, so records outside the range are skipped without breaking
                                // the line.
                                thisPoint = nextPoint;
                            }
                        }
					}
                }

				/* Draw alarm line if any */
				if (device != null) {
					foreach (AlarmConfiguration alarm in device.Alarms) {
						// Only enabled RATE_IS_ABOVE or RATE_IS_BELOW alarms draw a line, and only
						// when the threshold lies within minValue..maxValue; unlike data values it
						// is not clamped.
						if ((alarm.EnableAlarm) && ((alarm.AlarmType == AlarmTypeEnum.RATE_IS_ABOVE) || (alarm.AlarmType == AlarmTypeEnum.RATE_IS_BELOW))) {
							float thisVal = alarm.ThresholdValue;
							if ((thisVal <= (float)maxValue) && (thisVal >= (float)minValue)) {
								int yOffset = Convert.ToInt32(Math.Floor((thisVal - (float)minValue) * pixelsPerMarkY));
								y = bitmap.Height - HORIZONTAL_AXIS_HEIGHT - yOffset;
								g.DrawLine(alarmLinePen, 0, y, lastMarkPos, y);
							}
						}
					}
				}

				/* Paint axis */
				backgroundRect = new Rectangle(0, bitmap.Height - HORIZONTAL_AXIS_HEIGHT, lastMarkPos + 1, HORIZONTAL_AXIS_HEIGHT);
				g.FillRectangle(Brushes.LightBlue, backgroundRect);

				/* Draw axis dates */
				firstMark = horizMarkerInfo.DateOrigin;
				int lastMarkX = -1;
				// Runs Marks times, one fewer than the grid loop, so the DateExtent mark gets no
				// label or tick.
				for (int i = 0; i < horizMarkerInfo.Marks; ++i) {
					x = Convert.ToInt32(Math.Floor(firstMark.Subtract(horizMarkerInfo.DateOrigin).TotalSeconds * pixelsPerMarkX));
					// Every MajorFrequency-th mark, starting with the first, uses the longer
					// format. Example: Marks 24 gives MajorFrequency 6, so marks 0, 6, 12 and 18
					// are major.
					String format = (i % horizMarkerInfo.MajorFrequency == 0) ? horizMarkerInfo.MajorFormat : horizMarkerInfo.MinorFormat;
					SizeF dateSize = g.MeasureString(firstMark.ToString(format, new System.Globalization.CultureInfo("en-US")), fnt);
					// A label that would run past the right edge is split at its last space into
					// two lines and measured again, e.g. MMM dd h:00 becomes MMM dd above h:00.
					if (x + dateSize.Width > lastMarkPos && format.LastIndexOf(' ') > 0)
					{
						format = format.Substring(0, format.LastIndexOf(' ')) + "\r\n" + format.Substring(format.LastIndexOf(' ') + 1);
						dateSize = g.MeasureString(firstMark.ToString(format, new System.Globalization.CultureInfo("en-US")), fnt);
					}
					// A label is drawn only if it starts right of where the last drawn label ended
					// and still fits before lastMarkPos; skipped labels keep their tick. lastMarkX
					// records the end pixel of the last label drawn.
					if (lastMarkX < x && x + dateSize.Width <= lastMarkPos) {
						g.DrawString(firstMark.ToString(format, new System.Globalization.CultureInfo("en-US")), fnt, Brushes.Black, x, bitmap.Height - HORIZONTAL_AXIS_HEIGHT + 2);
						lastMarkX = x + Convert.ToInt32(Math.Ceiling((double)dateSize.Width));
					}
					// Five-pixel tick rising from the top of the date strip.
					g.DrawLine(gridPen, x, bitmap.Height - HORIZONTAL_AXIS_HEIGHT - 5, x, bitmap.Height - HORIZONTAL_AXIS_HEIGHT);
					firstMark = firstMark.Add(horizMarkerInfo.TimeInterval).AddMonths(horizMarkerInfo.MonthInterval);
				}

				/* Calculate vertical axis */
				SizeF totalSize = g.MeasureString(maxValue.ToString("#0"), fnt);

				/* Draw axis measurements */
				for (int i = 1; i < 6; ++i) {
					String format = "#0";
					markVal = minValue + ((maxValue - minValue) / 5 * i);
					// The loop starts at 1, so minValue gets no label; each label's top edge sits
					// on its grid line, and values print rounded to whole numbers by the #0
					// format.
					g.DrawString(markVal.ToString(format, new System.Globalization.CultureInfo("en-US")), fnt, Brushes.Black, (float)bitmap.Width - totalSize.Width - RIGHT_AXIS_INDENT - RIGHT_AXIS_MARGIN, bitmap.Height - HORIZONTAL_AXIS_HEIGHT - Convert.ToInt32(Math.Floor((markVal - minValue) * pixelsPerMarkY)));
				}

			}
			finally {
				/* Clean-up */
				if (g != null) g.Dispose();
				// Graphics, font, pens and brush are released whether or not drawing throws; the
				// bitmap is kept because it is the return value, and the caller must dispose it.
				if (fnt != null) fnt.Dispose();
				if (gridPen != null) gridPen.Dispose();
				if (chartPen != null) chartPen.Dispose();
				if (pointPen != null) pointPen.Dispose();
				if (shadowPen != null) shadowPen.Dispose();
				if (shadowBrush != null) shadowBrush.Dispose();
				if (alarmLinePen != null) alarmLinePen.Dispose();
			}

			return bitmap;
		}

		/// <summary>
		/// Chooses the first step in the ladder 1 s, 10 s, 1 min, 10 min, 1 h, 3 h, 1 day, 7 days,
		/// then 1, 3 or 12 months, for which the range holds at most MAX_HORIZONTAL_MARKERS steps.
		/// It rounds startDate down to DateOrigin, sets Marks to the steps needed to reach endDate,
		/// and sets DateExtent to DateOrigin plus Marks steps. Because of the rounding, Marks can
		/// exceed the maximum.
		/// </summary>
		public static AxisInfo CalculateHorizontalAxisInfo(DateTime startDate, DateTime endDate)
		{
			AxisInfo result = new AxisInfo();
			
			/* If dates are not formed correctly, set dates to one day at midnight */
			if ((startDate.Equals(DateTime.MinValue)) || (endDate.Equals(DateTime.MinValue)) || (!(DateTime.Compare(startDate, endDate) < 0))) {
				if (startDate.Equals(DateTime.MinValue)) startDate = DateTime.Today;
				endDate = startDate.AddDays(1).AddSeconds(-1);
				if (!(DateTime.Compare(startDate, endDate) < 0)) endDate = startDate.AddDays(1);
			}

			/* Calculate applicable time interval */
			TimeSpan dateInterval = endDate.Subtract(startDate);
			if (dateInterval.TotalSeconds <= MAX_HORIZONTAL_MARKERS) {
				result.TimeInterval = TimeSpan.FromSeconds(1);
				// Example: start 10:00:05.300 and end 10:00:20 give origin 10:00:05, Marks 15 and
				// extent 10:00:20.
				result.DateOrigin = startDate.AddMilliseconds(-startDate.Millisecond);
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalSeconds));
				result.DateExtent = result.DateOrigin.AddSeconds(result.Marks);
				result.MajorFormat = "mm:ss"; result.MinorFormat = "ss";
			} else
			if ((dateInterval.TotalSeconds / 10) <= MAX_HORIZONTAL_MARKERS) {
				result.TimeInterval = TimeSpan.FromSeconds(10);
				result.DateOrigin = startDate.AddMilliseconds(-startDate.Millisecond).AddSeconds(-startDate.Second);
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalSeconds / 10));
				result.DateExtent = result.DateOrigin.AddSeconds(result.Marks * 10);
				result.MajorFormat = "mm:ss"; result.MinorFormat = "ss";
			} else
			if ((dateInterval.TotalMinutes) <= MAX_HORIZONTAL_MARKERS) {
				result.TimeInterval = TimeSpan.FromMinutes(1);
				// The one-minute step still rounds the origin down to a ten-minute boundary.
				// Example: 10:07:30 to 10:32:30 gives origin 10:00 and Marks ceil(32.5) = 33.
				result.DateOrigin = startDate.AddMilliseconds(-startDate.Millisecond).AddSeconds(-startDate.Second).AddMinutes(-(startDate.Minute % 10));
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalMinutes));
				result.DateExtent = result.DateOrigin.AddMinutes(result.Marks);
				result.MajorFormat = "h:mm"; result.MinorFormat = "mm";
			} else
			if ((dateInterval.TotalMinutes / 10) <= MAX_HORIZONTAL_MARKERS) {
				result.TimeInterval = TimeSpan.FromMinutes(10);
				result.DateOrigin = startDate.AddMilliseconds(-startDate.Millisecond).AddSeconds(-startDate.Second).AddMinutes(-(startDate.Minute % 10));
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalMinutes / 10));
				result.DateExtent = result.DateOrigin.AddMinutes(result.Marks * 10);
				result.MajorFormat = "h:mm"; result.MinorFormat = "mm";
			} else
			if ((dateInterval.TotalHours) <= MAX_HORIZONTAL_MARKERS) {
				result.TimeInterval = TimeSpan.FromHours(1);
				result.DateOrigin = startDate.AddMilliseconds(-startDate.Millisecond).AddSeconds(-startDate.Second).AddMinutes(-startDate.Minute);
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalHours));
				result.DateExtent = result.DateOrigin.AddHours(result.Marks);
				result.MajorFormat = "MM/dd h:00"; result.MinorFormat = "h:00";
			} else
			if ((dateInterval.TotalHours / 3) <= MAX_HORIZONTAL_MARKERS) {
				// Three-hour steps start at the top of startDate's hour, not on a multiple of
				// three hours.
				result.TimeInterval = TimeSpan.FromHours(3);
				result.DateOrigin = startDate.AddMilliseconds(-startDate.Millisecond).AddSeconds(-startDate.Second).AddMinutes(-startDate.Minute);
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalHours / 3));
				result.DateExtent = result.DateOrigin.AddHours(result.Marks * 3);
				result.MajorFormat = "MMM dd h:00"; result.MinorFormat = "h:00";
			} else
			if ((dateInterval.TotalDays) <= MAX_HORIZONTAL_MARKERS) {
				result.TimeInterval = TimeSpan.FromDays(1);
				result.DateOrigin = startDate.Date;
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalDays));
				result.DateExtent = result.DateOrigin.AddDays(result.Marks);
				result.MajorFormat = "MMM dd"; result.MinorFormat = "dd";
			} else
			if ((dateInterval.TotalDays / 7) <= MAX_HORIZONTAL_MARKERS) {
				result.TimeInterval = TimeSpan.FromDays(7);
				// Weeks start at startDate's midnight, not on a fixed weekday.
				result.DateOrigin = startDate.Date;
				result.Marks = Convert.ToInt32(Math.Ceiling(endDate.Subtract(result.DateOrigin).TotalDays / 7));
				result.DateExtent = result.DateOrigin.AddDays(result.Marks * 7);
				result.MajorFormat = "MMM dd"; result.MinorFormat = "dd";
			} else
			if ((dateInterval.TotalDays / 30) <= MAX_HORIZONTAL_MARKERS) {
				// Month scales leave TimeInterval alone and count Marks up until DateOrigin plus
				// Marks months reaches endDate, since months differ in length. The origin is
				// startDate's midnight, not the first of the month. Example: a 300-day range stops
				// at 10 months.
				result.MonthInterval = 1;
				result.DateOrigin = startDate.Date;
				while (DateTime.Compare(result.DateOrigin.AddMonths(result.Marks), endDate) < 0) ++result.Marks;
				result.DateExtent = result.DateOrigin.AddMonths(result.Marks);
				result.MajorFormat = "MMM yy"; result.MinorFormat = "MMM";
			} else
			if ((dateInterval.TotalDays / 90) <= MAX_HORIZONTAL_MARKERS) {
				result.MonthInterval = 3;
				result.DateOrigin = startDate.Date;
				while (DateTime.Compare(result.DateOrigin.AddMonths(result.Marks * 3), endDate) < 0) ++result.Marks;
				result.DateExtent = result.DateOrigin.AddMonths(result.Marks * 3);
				result.MajorFormat = "MMM yy"; result.MinorFormat = "MMM";
			} else {
				result.MonthInterval = 12;
				result.DateOrigin = startDate.Date;
				while (DateTime.Compare(result.DateOrigin.AddMonths(result.Marks * 12), endDate) < 0) ++result.Marks;
				result.DateExtent = result.DateOrigin.AddMonths(result.Marks * 12);
				result.MajorFormat = "yyyy"; result.MinorFormat = "yy";
			}
			// Gives about four major labels per axis. Example: Marks 33 gives ceil(8.25) = 9, so
			// marks 0, 9, 18 and 27 are major.
			result.MajorFrequency = Convert.ToInt32(Math.Ceiling(result.Marks / 4.0));

			return result;
		}

	}
}
