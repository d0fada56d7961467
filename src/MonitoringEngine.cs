/*
 * Runs queued jobs on five background worker threads owned by the single static Engine instance.
 * Scheduling puts a job in a shared ScheduledQueue and sets an auto-reset event that wakes one
 * worker; otherwise workers sleep until the next scheduled time or shutdown. A woken worker takes
 * jobs until the queue returns null, requeuing each by the retry delay that Process leaves, or
 * raising JobCompleted or JobFailed. StopMonitoring sets the shutdown event, joins each thread for
 * up to two seconds and aborts the rest.
 */
using System;
using System.Threading;

namespace DorlaTra
{
	public class MonitoringEngine
	{
		public event MonitoringErrorEventHandler MonitoringError;
		public event JobCompletedEventHandler JobCompleted;
		public event JobFailedEventHandler JobFailed;

		private const int WORKER_THREAD_COUNT = 5;
		public static MonitoringEngine Engine = new MonitoringEngine();
		private ScheduledQueue<QueueJob> pendingJobs = new ScheduledQueue<QueueJob>();
		private Thread[] workerThreads = null;
		private EventWaitHandle queueJobAdded = new EventWaitHandle(false, EventResetMode.AutoReset);
		/// <summary>
		/// Manual-reset and created anew for each thread set, so once set it stays signalled for
		/// every worker of that set.
		/// </summary>
		private EventWaitHandle shutdown = null;

		private MonitoringEngine()
		{
		}

		public void StartMonitoring()
		{
			// Checked again inside the lock, so of two callers racing here only one builds a
			// thread set.
			if (workerThreads != null) return;
			lock (this)
			{
				if (workerThreads != null) return;

				shutdown = new EventWaitHandle(false, EventResetMode.ManualReset);

				workerThreads = new Thread[WORKER_THREAD_COUNT];
				for (int i = 0; i < WORKER_THREAD_COUNT; i++)
				{
					workerThreads[i] = new Thread(new ParameterizedThreadStart(ProcessJobs));
					workerThreads[i].IsBackground = true;
					workerThreads[i].Priority = ThreadPriority.Normal;
					workerThreads[i].Start(shutdown);
				}
			}
		}

		public void StopMonitoring()
		{
			Thread[] activeThreadList = null;
			lock (this)
			{
				// The array and event are taken and cleared under the lock, so a later
				// StartMonitoring can build a fresh set while the old threads wind down.
				activeThreadList = workerThreads;

				if (shutdown != null) shutdown.Set();

				workerThreads = null;
				shutdown = null;
			}

			if (activeThreadList != null && activeThreadList.Length > 0)
			{
				for (int i = 0; i < activeThreadList.Length; i++)
				{
					Thread activeThread = activeThreadList[i];
					if (activeThread != null && activeThread.IsAlive)
					{
						// Threads that end within two seconds are cleared from the list, so only
						// the rest reach Abort below.
						if (activeThread.Join(2000))
						{
							activeThreadList[i] = null;
						}
					}
				}
			}

			if (activeThreadList != null && activeThreadList.Length > 0)
			{
				for (int i = 0; i < activeThreadList.Length; i++)
				{
					Thread activeThread = activeThreadList[i];
					if (activeThread != null && activeThread.IsAlive)
					{
						activeThread.Abort();
					}
				}
			}
		}

		public void ScheduleJob(QueueJob job)
		{
			if (workerThreads == null) StartMonitoring();

			job.Enabled = true;
			pendingJobs.Enqueue(job);
			queueJobAdded.Set();
		}

		public void ScheduleJob(DateTime scheduledTime, QueueJob job)
		{
			if (workerThreads == null) StartMonitoring();

			job.Enabled = true;
			pendingJobs.Enqueue(scheduledTime, job);
			queueJobAdded.Set();
		}

		public void RemoveJob(QueueJob job)
		{
			// Clearing Enabled also keeps a job that is running at this moment from being requeued
			// once its Process returns.
			job.Enabled = false;
			pendingJobs.Remove(job);
		}

		private void ProcessJobs(Object stopEventWaitHandleObj)
		{
			bool stopMonitoring = false;

			EventWaitHandle stopEventWaitHandle = (EventWaitHandle)stopEventWaitHandleObj;
			WaitHandle[] eventList = new WaitHandle[2];
			eventList[0] = stopEventWaitHandle;
			eventList[1] = queueJobAdded;

			while (!stopMonitoring)
			{
				try
				{
					// With nothing scheduled, NextScheduledTime is MinValue, and the worker
					// rechecks every 250 ms.
					int waitTime = 250;
					DateTime nextScheduledTime = pendingJobs.NextScheduledTime;
					DateTime now = DateTime.Now;
					if (!DateTime.MinValue.Equals(nextScheduledTime))
					{
						if (DateTime.Compare(now, nextScheduledTime) < 0)
						{
							TimeSpan diff = nextScheduledTime.Subtract(now);
							// Rounded up so a worker does not wake a fraction of a millisecond
							// early and find nothing due; 1.2 ms waits 2 ms.
							// WaitAny takes at most Int32.MaxValue ms (about 24.8 days).
							waitTime = Convert.ToInt32(Math.Min(Math.Ceiling(diff.TotalMilliseconds), Int32.MaxValue));
						}
						else
						{
							waitTime = 0;
						}
					}

					// A timeout and index 1, the job-added event, both fall to the default branch;
					// only index 0, the shutdown event, ends the loop.
					switch (WaitHandle.WaitAny(eventList, waitTime, false))
					{
						case WaitHandle.WaitTimeout:
						default:
							QueueJob nextJob = pendingJobs.Dequeue();
							while (!stopEventWaitHandle.WaitOne(0, false) && nextJob != null)
							{
								try
								{
									double millisecondsRetry = nextJob.DefaultRetryMilliseconds;

									nextJob.Process(ref millisecondsRetry);

									// A negative retry or a disabled job finishes the job;
									// otherwise a retry of 5000 requeues it five seconds after
									// Process returns.
									if (millisecondsRetry >= 0 && nextJob.Enabled)
									{
										pendingJobs.Enqueue(DateTime.Now.AddMilliseconds(millisecondsRetry), nextJob);
									}
									else
									{
										nextJob.Enabled = false;
										if (JobCompleted != null) JobCompleted(this, new JobCompletedEventArgs(nextJob));
									}
								}
								catch (Exception ex)
								{
									// A job that throws is reported and is not requeued.
									if (JobFailed != null) JobFailed(this, new JobFailedEventArgs(nextJob, ex.Message, ex));
								}

								nextJob = pendingJobs.Dequeue();
							}

							// Stop came with a job just taken: it goes back, due, for the next start.
							if (nextJob != null) pendingJobs.Enqueue(nextJob);
							break;
						case 0:
							stopMonitoring = true;
							break;
					}
				}
				catch (Exception ex)
				{
					// Failures outside Process, in the wait or the queue, are reported, and the
					// worker keeps looping.
					if (MonitoringError != null) MonitoringError(this, new MonitoringErrorEventArgs(ex));
				}
			}
		}
	}
}
