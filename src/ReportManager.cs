using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace DorlaTra
{
    /// <summary>
    /// Event handler for whenever any info about a report getting sent or added or updated.
    /// This event can be used to update the settings configuration files gloabally.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ReportUpdatedEventHandler(object sender, ReportUpdatedEventArgs e);

    /// <summary>
    /// Class that keeps the global list of report configurations.
    /// </summary>
    public abstract class ReportManager
    {
        /// <summary>
        /// Every read and write of the reports dictionary takes this lock. The ReportUpdated event
        /// is always raised after the lock is released, so handlers do not run while holding it.
        /// </summary>
        static object lockObj = new object();
        static Dictionary<Guid, ReportConfiguration>  reports = new Dictionary<Guid, ReportConfiguration>();

        /// <summary>
        /// Event handler to call whenever any info about a report gets sent or updated.
        /// </summary>
        public static event ReportUpdatedEventHandler ReportUpdated;

        /// <summary>
        /// Get a specific report configuration from the reports dictionary.
        /// If the reports list doesn't include the reportGuid, this method will return null.
        /// </summary>
        /// <param name="reportGuid"></param>
        /// <returns></returns>
        public static ReportConfiguration GetReport(Guid reportGuid)
        {
            ReportConfiguration rpt = null;
            lock (lockObj)
            {
                if (reports.ContainsKey(reportGuid))
                    rpt = reports[reportGuid];
            }
            // Returns null when no report has this guid; callers must check.
            return rpt;
        }

        /// <summary>
        /// Get the list of report configurations sorted by when they should be triggered.
        /// </summary>
        /// <returns></returns>
        public static List<ReportConfiguration> GetReportList()
        {
            // Returns a copy, so callers can enumerate it without holding the lock while other
            // threads add or remove reports.
            List<ReportConfiguration> reportList = new List<ReportConfiguration>();
            lock (lockObj)
            {
                reportList.AddRange(reports.Values);
                // Uses ReportConfiguration.CompareTo, which orders reports by ReportTime.
                reportList.Sort();
            }
            return reportList;
        }

        /// <summary>
        /// Add a report to the list.
        /// If there is already a report using the guid for the new report, the new report will overwrite the existing one.
        /// When report information is changed, call this method to overwrite the original.
        /// </summary>
        /// <param name="report"></param>
        public static void AddReport(ReportConfiguration report)
        {
            lock (lockObj)
            {
                // Remove then Add replaces an existing entry. Calling Dictionary.Add alone with a
                // guid already present would throw ArgumentException.
                if (reports.ContainsKey(report.ReportGuid))
                    reports.Remove(report.ReportGuid);

                reports.Add(report.ReportGuid, report);
            }

            // DorlaTra uses this event to save once for all of the report information (for the reports that the client is watching).
            if (report != null && ReportUpdated != null)
                ReportUpdated(null, new ReportUpdatedEventArgs(report));
        }

        /// <summary>
        /// Remove a report from the list.
        /// </summary>
        /// <param name="reportGuid"></param>
        public static void RemoveReport(Guid reportGuid)
        {
            ReportConfiguration rpt = null;
            lock (lockObj)
            {
                if (reports.ContainsKey(reportGuid))
                {
                    // The report is kept before removal so the event can still carry it. An
                    // unknown guid raises no event.
                    rpt = reports[reportGuid];
                    reports.Remove(reportGuid);
                }
            }

            // DorlaTra uses this event to save once for all of the report information (for the reports that the client is watching).
            if (rpt != null && ReportUpdated != null)
                ReportUpdated(null, new ReportUpdatedEventArgs(rpt));
        }

        /// <summary>
        /// Notify the save events connected to this event that a report has been updated and that they should save.
        /// </summary>
        /// <param name="reportGuid"></param>
        public static void NotifyReportUpdated(Guid reportGuid)
        {
            // Raises the event only for a guid currently in the list. Unknown guids do nothing.
            ReportConfiguration rpt = null;
            lock (lockObj)
            {
                if (reports.ContainsKey(reportGuid))
                {
                    rpt = reports[reportGuid];
                }
            }

            // DorlaTra uses this event to save once for all of the report information (for the reports that the client is watching).
            if (rpt != null && ReportUpdated != null)
                ReportUpdated(null, new ReportUpdatedEventArgs(rpt));
        }
    }
}
