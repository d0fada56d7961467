/*
 * Stores timestamped float readings for one device and derives from them a running total of
 * seconds spent with the reading inside an inclusive min/max band, with the total restarting daily
 * at a configurable time of day. Raw readings stay in logRecords in arrival order. The accumulated
 * series is a cache built lazily from a sorted copy and set to null whenever a threshold, the
 * reset time, an out-of-order reading or a deletion could change it. A reading that arrives later
 * than the last one processed is instead appended to the existing cache. All state is guarded by
 * locking logRecords itself.
 */
using System;
using System.Collections.Generic;

namespace DorlaTra
{
    /// <summary>
    /// Comparison uses EventTime only, so records with equal times have no defined relative order
    /// after List.Sort.
    /// </summary>
    public class LogRecord : IComparable<LogRecord>
    {
        public DateTime EventTime = DateTime.MinValue;
        public float Value = 0f;

        public int CompareTo(LogRecord other)
        {
            return DateTime.Compare(this.EventTime, other.EventTime);
        }
    }

    public class DeviceLoggedData
    {
        /// <summary>
        /// Raw readings in the order they were added, not sorted; this list is also the lock object
        /// for every field of the class.
        /// </summary>
        private List<LogRecord> logRecords = new List<LogRecord>();
        /// <summary>
        /// Null means the accumulated series must be rebuilt before it is read.
        /// </summary>
        private List<LogRecord> accumulatedLogRecords = null;
        private DateTime firstLogEventTime = DateTime.MinValue;
        private DateTime lastLogEventTime = DateTime.MinValue;

        private float accumulatedMinThresholdValue = 0f;
        private float accumulatedMaxThresholdValue = 0f;
        private DateTime accumulatedResetTime = DateTime.MinValue;
        /// <summary>
        /// Cursor of the accumulation pass: the next daily reset, the time up to which seconds have
        /// been credited, and the total since the last reset; each rebuild clears all three to
        /// MinValue or zero.
        /// </summary>
        private DateTime nextResetTime = DateTime.MinValue;
        private DateTime lastEventTime = DateTime.MinValue;
        private float curAccumulatedSeconds = 0f;

        public DateTime FirstLogEventTime
        {
            get
            {
                lock (logRecords)
                {
                    return this.firstLogEventTime;
                }
            }
        }

        public DateTime LastLogEventTime
        {
            get
            {
                lock (logRecords)
                {
                    return lastLogEventTime;
                }
            }
        }

        public float AccumulatedMinThresholdValue
        {
            get
            {
                lock (logRecords)
                {
                    return accumulatedMinThresholdValue;
                }
            }
            set
            {
                lock (logRecords)
                {
                    accumulatedMinThresholdValue = value;
                    accumulatedLogRecords = null;
                }
            }
        }

        public float AccumulatedMaxThresholdValue
        {
            get
            {
                lock (logRecords)
                {
                    return accumulatedMaxThresholdValue;
                }
            }
            set
            {
                lock (logRecords)
                {
                    accumulatedMaxThresholdValue = value;
                    accumulatedLogRecords = null;
                }
            }
        }

        public DateTime AccumulatedResetTime
        {
            get
            {
                lock (logRecords)
                {
                    return accumulatedResetTime;
                }
            }
            set
            {
                lock (logRecords)
                {
                    accumulatedResetTime = value;
                    accumulatedLogRecords = null;
                }
            }
        }

        public int LogRecordCount
        {
            get
            {
                int count = 0;
                lock (logRecords)
                {
                    count = logRecords.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// This method creates a list of all of the log records in time ascending order.
        /// </summary>
        /// <returns>A list of log records.</returns>
        public List<LogRecord> GetAllLogRecords()
        {
            List<LogRecord> returnList = new List<LogRecord>();
            lock (logRecords)
            {
                returnList.AddRange(logRecords);
                // The copy is sorted so callers never disturb the internal order, though the
                // LogRecord objects themselves are shared.
                returnList.Sort();
            }
            return returnList;
        }

        private void RebuildAccumulatedLogRecords()
        {
            // Callers already hold the lock on logRecords. Replaying every reading in time order
            // from a cleared cursor gives the same series that incremental appends give for sorted
            // input.
            List<LogRecord> rawRecords = new List<LogRecord>();
            rawRecords.AddRange(logRecords);
            rawRecords.Sort();

            nextResetTime = DateTime.MinValue;
            lastEventTime = DateTime.MinValue;
            curAccumulatedSeconds = 0f;
            accumulatedLogRecords = new List<LogRecord>();

            foreach (LogRecord record in rawRecords)
            {
                AddAccumulatedLogRecord(record);
            }
        }

        private void AddAccumulatedLogRecord(LogRecord curRecord)
        {
            // MinValue marks the first record since a rebuild. The first reset is the reset
            // time-of-day on the day after that record's date, so with a 06:00 reset a first
            // record at 05:00 gets its first reset at 06:00 the next day.
            if (nextResetTime.Equals(DateTime.MinValue))
            {
                nextResetTime = curRecord.EventTime.Date.AddDays(+1).Add(accumulatedResetTime.TimeOfDay);
                lastEventTime = curRecord.EventTime;
            }

            // This is a loop so that a gap spanning several days emits a boundary pair for each
            // reset crossed.
            while (curRecord.EventTime.CompareTo(nextResetTime) >= 0)
            {
                if (Math.Floor(lastEventTime.Subtract(nextResetTime).TotalSeconds) != 0)
                {
                    LogRecord preRec = new LogRecord();
                    // The closing total excludes the time between lastEventTime and the reset.
                    preRec.Value = curAccumulatedSeconds;
                    preRec.EventTime = nextResetTime.AddSeconds(-1);
                    accumulatedLogRecords.Add(preRec);
                }
                curAccumulatedSeconds = 0f;

                // The zero-valued opening record is omitted when the current reading falls less
                // than a second after the reset, since that reading's own record follows
                // immediately.
                if (Math.Floor(curRecord.EventTime.Subtract(nextResetTime).TotalSeconds) != 0)
                {
                    LogRecord postRec = new LogRecord();
                    postRec.Value = curAccumulatedSeconds;
                    postRec.EventTime = nextResetTime;
                    accumulatedLogRecords.Add(postRec);
                }
                // Crediting restarts at the reset. Example with a 06:00 reset: in-range readings
                // at 10:00 and 12:00 give totals 0 and 7200. An in-range reading at 07:00 next day
                // then emits 7200 at 05:59:59, 0 at 06:00 and 3600 at 07:00.
                lastEventTime = nextResetTime;
                nextResetTime = nextResetTime.Date.AddDays(+1).Add(accumulatedResetTime.TimeOfDay);
            }

            // The reading's own value decides whether the interval ending at it counts. Bounds are
            // inclusive, so with both thresholds at their default of 0 only readings of exactly 0
            // count.
            if (curRecord.Value >= accumulatedMinThresholdValue && curRecord.Value <= accumulatedMaxThresholdValue)
            {
                double eventSeconds = curRecord.EventTime.Subtract(lastEventTime).TotalSeconds;
                curAccumulatedSeconds = curAccumulatedSeconds + (float)eventSeconds;
            }
            lastEventTime = curRecord.EventTime;

            // Every reading yields one accumulated record holding the total as of its time.
            LogRecord recAdd = new LogRecord();
            recAdd.Value = curAccumulatedSeconds;
            recAdd.EventTime = curRecord.EventTime;
            accumulatedLogRecords.Add(recAdd);
        }

        /// <summary>
        /// This method estimates the accumulated time seconds at a time after the last reported log event.
        /// </summary>
        /// <param name="eventTime">The time of the estimated value to be calculated.</param>
        /// <param name="rateValue">The rate value to estimate the accumulated seconds out to.</param>
        /// <returns>The accumulated seconds as of the time provided.</returns>
        public float EstimateAccumulatedSeconds(DateTime eventTime, float rateValue)
        {
            float estimateAccumulatedSeconds = 0f;
            lock (logRecords)
            {
                // The rebuild also restores the cursor fields the estimate reads.
                if (accumulatedLogRecords == null)
                    RebuildAccumulatedLogRecords();

                // With no readings processed the result stays 0. Otherwise the whole span from the
                // last credited time to eventTime is added to the current total, with no reset
                // applied in between. A rateValue outside the band returns 0, not the current
                // total.
                if (!lastEventTime.Equals(DateTime.MinValue))
                {
                    // Only do an estimate if we are inside the min/max threshold range.
                    if (rateValue >= accumulatedMinThresholdValue && rateValue <= accumulatedMaxThresholdValue)
                    {
                        double eventSeconds = eventTime.Subtract(lastEventTime).TotalSeconds;
                        estimateAccumulatedSeconds = curAccumulatedSeconds + (float)eventSeconds;
                    }
                }
            }
            return estimateAccumulatedSeconds;
        }

        /// <summary>
        /// This method retrieves a list of all of the accumulated values ordered in time ascending order.
        /// </summary>
        /// <returns>A list of accumulated time log records.</returns>
        public List<LogRecord> GetAllAccumulatedTimeRecords()
        {
            List<LogRecord> returnList = new List<LogRecord>();
            lock (logRecords)
            {
                if (accumulatedLogRecords == null)
                    RebuildAccumulatedLogRecords();
                returnList.AddRange(accumulatedLogRecords);
                returnList.Sort();
            }
            return returnList;
        }

        /// <summary>
        /// This method adds a single log record to the list of log records.
        /// </summary>
        /// <param name="eventTime">The time of the log record.</param>
        /// <param name="value">The value of the log record.</param>
        public void AddLogRecord(DateTime eventTime, float value)
        {
            // Create the new record.
            LogRecord record = new LogRecord();
            record.EventTime = eventTime;
            record.Value = value;

            // Add the new record...
            lock (logRecords)
            {
                logRecords.Add(record);

                // Keep track of the earliest and latest records in the collection.
                if (firstLogEventTime.Equals(DateTime.MinValue) || DateTime.Compare(firstLogEventTime, record.EventTime) > 0)
                    firstLogEventTime = record.EventTime;
                if (lastLogEventTime.Equals(DateTime.MinValue) || DateTime.Compare(lastLogEventTime, record.EventTime) < 0)
                    lastLogEventTime = record.EventTime;

                // See if we should update the corresponding accumulated log records.
                if ((accumulatedLogRecords != null) &&
                    (!lastEventTime.Equals(DateTime.MinValue)) &&
                    (DateTime.Compare(eventTime, lastEventTime) > 0))
                {
                    AddAccumulatedLogRecord(record);
                }
                else
                {
                    accumulatedLogRecords = null;
                }
            }
        }

        /// <summary>
        /// This method deletes log records that are older than the specified age.
        /// </summary>
        /// <param name="numMonthsBeforeDelete">The number of months of data to keep.</param>
        public void DeleteOldLogRecords(int numMonthsBeforeDelete)
        {
            // Zero keeps everything. A negative count moves the cutoff into the future, so every
            // record dated before that future time is removed.
            if (numMonthsBeforeDelete == 0) return;

            lock (logRecords)
            {
                // Find the cutoff date.
                DateTime oldestDate = DateTime.Now.AddMonths(-numMonthsBeforeDelete);

                // Update the list.
                logRecords.Sort();
                // Sorting first puts the oldest record at index 0, so removal stops at the first
                // record inside the window.
                while (logRecords.Count > 0 && logRecords[0].EventTime < oldestDate)
                {
                    logRecords.RemoveAt(0);
                    // First and last times are recomputed from the sorted ends. An emptied list
                    // leaves them at MinValue, the marker AddLogRecord treats as having no
                    // records.
                    firstLogEventTime = DateTime.MinValue;
                    lastLogEventTime = DateTime.MinValue;
                    if (logRecords.Count > 0)
                    {
                        firstLogEventTime = logRecords[0].EventTime;
                        lastLogEventTime = logRecords[logRecords.Count - 1].EventTime;
                    }
                    accumulatedLogRecords = null;
                }
            }
        }
    }
}
