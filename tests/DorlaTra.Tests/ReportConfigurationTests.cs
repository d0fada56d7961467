/*
 * Checks how a report configuration words its send time and enabled days, and when it counts as
 * due. Each case builds its configuration with a helper that starts with every day off.
 */
using System;
using Xunit;

namespace DorlaTra.Tests
{
	public class ReportConfigurationTests
	{
		private static ReportConfiguration Report(params DayOfWeek[] days)
		{
			ReportConfiguration report = new ReportConfiguration();
			report.ReportTime = new DateTime(2026, 1, 5, 9, 0, 0);
			// Every flag is cleared first, so only the days passed in end up enabled; an empty
			// list leaves none.
			report.EnableSunday = report.EnableMonday = report.EnableTuesday = report.EnableWednesday = false;
			report.EnableThursday = report.EnableFriday = report.EnableSaturday = false;
			foreach (DayOfWeek day in days)
			{
				switch (day)
				{
					case DayOfWeek.Sunday: report.EnableSunday = true; break;
					case DayOfWeek.Monday: report.EnableMonday = true; break;
					case DayOfWeek.Tuesday: report.EnableTuesday = true; break;
					case DayOfWeek.Wednesday: report.EnableWednesday = true; break;
					case DayOfWeek.Thursday: report.EnableThursday = true; break;
					case DayOfWeek.Friday: report.EnableFriday = true; break;
					case DayOfWeek.Saturday: report.EnableSaturday = true; break;
				}
			}
			return report;
		}

		[Fact]
		public void ReportTimeNamesTheDaysItIsSentOn()
		{
			// The expected time comes from ToShortTimeString, so the check holds under any
			// culture's time format.
			string time = new DateTime(2026, 1, 5, 9, 0, 0).ToShortTimeString();
			Assert.Equal(time + " every day", Report(DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday).FormatReportTime());
			Assert.Equal(time + " on weekdays", Report(DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday).FormatReportTime());
			Assert.Equal(time + " on weekends", Report(DayOfWeek.Sunday, DayOfWeek.Saturday).FormatReportTime());
			// Three scattered days are written with full names, while the four-day case below uses
			// abbreviations.
			Assert.Equal(time + " on Monday, Wednesday, Friday", Report(DayOfWeek.Monday, DayOfWeek.Wednesday, DayOfWeek.Friday).FormatReportTime());
			Assert.Equal(time + " on Sun., Mon., Tue., Wed.", Report(DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday).FormatReportTime());
			// With no day enabled, or with ReportTime at DateTime.MinValue even though Monday is
			// on, the text is None.
			Assert.Equal("None", Report().FormatReportTime());

			ReportConfiguration noTime = Report(DayOfWeek.Monday);
			noTime.ReportTime = DateTime.MinValue;
			Assert.Equal("None", noTime.FormatReportTime());
		}

		/// <summary>
		/// Today's time (midnight, so always past) triggers once when today is enabled and the
		/// report was not sent (or, never sent, not changed) since.
		/// </summary>
		[Fact]
		public void ReportIsDueOnceItsTimeHasPassedOnAnEnabledDay()
		{
			ReportConfiguration due = Report(DateTime.Today.DayOfWeek);
			// ReportTime lies three days back, but only its time of day, midnight, applies, so the
			// expected trigger is today.
			due.ReportTime = DateTime.Today.AddDays(-3);
			due.LastSentDate = DateTime.Today.AddDays(-1);
			Assert.True(due.ReportNeedsSent);
			// Reading the property a second time still reports due, so reading alone does not mark
			// the report sent.
			Assert.True(due.ReportNeedsSent);
			Assert.Equal(new DateTime[] { DateTime.Today }, due.TriggerTimesList.ToArray());

			ReportConfiguration sentToday = Report(DateTime.Today.DayOfWeek);
			sentToday.ReportTime = DateTime.Today;
			// It was sent after today's midnight trigger, so nothing is due.
			sentToday.LastSentDate = DateTime.Now;
			Assert.False(sentToday.ReportNeedsSent);

			// Tomorrow and the day after are enabled, but today is not.
			ReportConfiguration otherDays = Report(DateTime.Today.AddDays(1).DayOfWeek, DateTime.Today.AddDays(2).DayOfWeek);
			otherDays.ReportTime = DateTime.Today;
			Assert.False(otherDays.ReportNeedsSent);

			ReportConfiguration neverSent = Report(DateTime.Today.DayOfWeek);
			neverSent.ReportTime = DateTime.Today;
			// With LastSentDate unset, a change made after today's trigger holds the report back,
			// while one made the day before lets it fire.
			neverSent.LastUpdateDate = DateTime.Now;
			Assert.False(neverSent.ReportNeedsSent);
			neverSent.LastUpdateDate = DateTime.Today.AddDays(-1);
			Assert.True(neverSent.ReportNeedsSent);
		}
	}
}
