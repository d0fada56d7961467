/*
 * Runs each engine case in a fresh AppDomain with a small job type that counts its runs. The first
 * case checks that a job falling due during a stop waits for the next start. The second checks
 * that a job scheduled far ahead raises no MonitoringError.
 */
using System;
using System.Threading;
using Xunit;

namespace DorlaTra.Tests
{
	/// <summary>
	/// The engine is a singleton, so each case runs in a fresh AppDomain.
	/// </summary>
	public class MonitoringEngineTests
	{
		private class Job : QueueJob
		{
			public Action Action;
			public int Runs = 0;

			public override void Process(ref double millisecondsRetry)
			{
				Runs++;
				if (Action != null) Action();
				millisecondsRetry = -1;
			}
		}

		[Fact]
		public void AJobTakenAsTheEngineStopsRunsAfterItStartsAgain()
		{
			FreshDomain.Run(StopWhileDraining);
		}

		private static void StopWhileDraining()
		{
			MonitoringEngine engine = MonitoringEngine.Engine;
			Job later = new Job();
			Thread stopper = new Thread(engine.StopMonitoring);
			ManualResetEvent stopStarted = new ManualResetEvent(false);
			Job stopping = new Job();
			// Starting the stop from inside a running job makes StopMonitoring wait 700 ms for
			// that job, so later, due at 300 ms, comes due while the stop is still under way.
			stopping.Action = delegate { stopper.Start(); stopStarted.Set(); Thread.Sleep(700); };
			engine.ScheduleJob(stopping);
			engine.ScheduleJob(DateTime.Now.AddMilliseconds(300), later);		// due while the stop waits for the first job
			Assert.True(stopStarted.WaitOne(5000));
			stopper.Join();
			Assert.Equal(0, later.Runs);

			// Scheduling a fresh job starts the engine again, and later must then run exactly
			// once.
			engine.ScheduleJob(new Job());
			DateTime end = DateTime.Now.AddSeconds(5);
			while (later.Runs == 0 && DateTime.Now < end)
				Thread.Sleep(20);
			Assert.Equal(1, later.Runs);
		}

		[Fact]
		public void AJobMonthsAheadLeavesTheWorkersWaitingWithoutErrors()
		{
			FreshDomain.Run(ScheduleFarAhead);
		}

		private static void ScheduleFarAhead()
		{
			int errors = 0;
			MonitoringEngine.Engine.MonitoringError += delegate { errors++; };
			// 60 days is 5,184,000,000 ms, beyond the 2,147,483,647 that an int millisecond count
			// can hold.
			MonitoringEngine.Engine.ScheduleJob(DateTime.Now.AddDays(60), new Job());
			Thread.Sleep(500);
			Assert.Equal(0, errors);
		}
	}
}
