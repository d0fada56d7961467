/*
 * Checks the time-ordered queue. Due items leave earliest first, items not yet due stay queued,
 * and Remove takes out every entry for an item.
 */
using System;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorlaTra.Tests
{
	public class ScheduledQueueTests
	{
		[Fact]
		public void DueItemsLeaveInTimeOrderAndLaterOnesWait()
		{
			ScheduledQueue<string> queue = new ScheduledQueue<string>();
			DateTime now = DateTime.Now;
			queue.Enqueue(now.AddMilliseconds(-10), "second");
			queue.Enqueue(now.AddMilliseconds(-20), "first");
			// This has the same time as second, and the test expects it to leave after second, in
			// the order it was enqueued.
			queue.Enqueue(now.AddMilliseconds(-10), "third");
			queue.Enqueue(now.AddHours(1), "later");

			Assert.Equal(now.AddMilliseconds(-20), queue.NextScheduledTime);
			Assert.Equal("first", queue.Dequeue());
			Assert.Equal("second", queue.Dequeue());
			Assert.Equal("third", queue.Dequeue());
			// Later is not due yet, so Dequeue returns null while NextScheduledTime still reports
			// it.
			Assert.Null(queue.Dequeue());
			Assert.Equal(now.AddHours(1), queue.NextScheduledTime);
		}

		[Fact]
		public void RemovedItemNeverComesDueAndEmptyQueueHasNoNextTime()
		{
			ScheduledQueue<string> queue = new ScheduledQueue<string>();
			Assert.Equal(DateTime.MinValue, queue.NextScheduledTime);

			queue.Enqueue("job");
			queue.Enqueue(DateTime.Now.AddMilliseconds(50), "job");
			queue.Remove("job");

			// The sleep passes the 50 ms due time, so the null shows the removal worked and not
			// merely that the entry was not yet due.
			Thread.Sleep(100);
			Assert.Null(queue.Dequeue());
			Assert.Equal(DateTime.MinValue, queue.NextScheduledTime);
		}
	}
}
