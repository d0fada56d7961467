/*
 * Base for queued work items. A subclass implements Process, which receives a retry delay by
 * reference that it can change. The Enabled, JobComplete and DefaultRetryMilliseconds values are
 * read and written under a lock on the instance, so threads that share a job see consistent
 * values.
 */
namespace DorlaTra
{
    /// <summary>
    /// Base class for queued jobs
    /// </summary>
    public abstract class QueueJob
    {
        private bool enabled = false;

        private bool jobComplete = false;

        /// <summary>
        /// Starts at -1 until a caller sets it.
        /// </summary>
        private double defaultRetryMilliseconds = -1;

        public abstract void Process(ref double millisecondsRetry);

        public bool Enabled
        {
            get
            {
                bool value = false;

                // Locks on the job itself, so any outside code that locks the same instance also
                // blocks these accessors.
                lock (this)
                {
                    value = enabled;
                }

                return value;
            }
            set
            {
                lock (this)
                {
                    enabled = value;
                }
            }
        }

        public bool JobComplete
        {
            get
            {
                bool value = false;

                lock (this)
                {
                    value = jobComplete;
                }

                return value;
            }
            set
            {
                lock (this)
                {
                    jobComplete = value;
                }
            }
        }

        public double DefaultRetryMilliseconds
        {
            get
            {
                double value = -1;

                lock (this)
                {
                    value = defaultRetryMilliseconds;
                }

                return value;
            }
            set
            {
                lock (this)
                {
                    defaultRetryMilliseconds = value;
                }
            }
        }
    }
}
