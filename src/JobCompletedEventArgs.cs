/*
 * Carries a finished QueueJob as event data; the job is set once in the constructor and is
 * read-only afterwards.
 */
namespace DorlaTra
{
    public class JobCompletedEventArgs
    {
        QueueJob job = null;

        public JobCompletedEventArgs(QueueJob job)
        {
            this.job = job;
        }

        public QueueJob Job
        {
            get { return job; }
        }
    }
}
