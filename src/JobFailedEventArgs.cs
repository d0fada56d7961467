/*
 * Carries a failed queue job, its error message and the exception, all set once in the
 * constructor; unlike the sibling event classes, it does not derive from EventArgs.
 */
using System;

namespace DorlaTra
{
	public class JobFailedEventArgs
	{
		private QueueJob job = null;
		private String errorMessage = null;
		private Exception exception = null;
		
		public JobFailedEventArgs(QueueJob job, String errorMessage, Exception exception)
		{
			this.job = job;
			this.errorMessage = errorMessage;
			this.exception = exception;
		}
		
		public QueueJob Job { get { return job; } }
		public String ErrorMessage { get { return errorMessage; } }
		public Exception Exception { get { return exception; } }
	}
}
