using System;
using System.Collections.Generic;

namespace DorlaTra
{
	/// <summary>
	/// A thread-safe queue of items ordered by the time each one comes due; items due at the same
	/// time leave in the order they were added.
	/// </summary>
	public class ScheduledQueue<T> where T : class
	{
		private List<KeyValuePair<DateTime, T>> entries = new List<KeyValuePair<DateTime, T>>();

		/// <summary>
		/// Adds an item that is due now.
		/// </summary>
		public void Enqueue(T item)
		{
			Enqueue(DateTime.Now, item);
		}

		/// <summary>
		/// Adds an item that comes due at the given time.
		/// </summary>
		public void Enqueue(DateTime scheduledTime, T item)
		{
			lock (entries)
			{
				int i = entries.Count;
				while (i > 0 && DateTime.Compare(entries[i - 1].Key, scheduledTime) > 0)
					i--;
				entries.Insert(i, new KeyValuePair<DateTime, T>(scheduledTime, item));
			}
		}

		/// <summary>
		/// Takes the earliest item whose time has come, or returns null when none is due.
		/// </summary>
		public T Dequeue()
		{
			lock (entries)
			{
				if (entries.Count == 0 || DateTime.Compare(entries[0].Key, DateTime.Now) > 0)
					return null;

				T item = entries[0].Value;
				entries.RemoveAt(0);
				return item;
			}
		}

		/// <summary>
		/// Takes every entry of the item off the queue.
		/// </summary>
		public void Remove(T item)
		{
			lock (entries)
			{
				for (int i = entries.Count - 1; i >= 0; i--)
				{
					if (object.ReferenceEquals(entries[i].Value, item))
						entries.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// The time the earliest item comes due, or DateTime.MinValue when the queue is empty.
		/// </summary>
		public DateTime NextScheduledTime
		{
			get
			{
				lock (entries)
				{
					return (entries.Count > 0) ? entries[0].Key : DateTime.MinValue;
				}
			}
		}
	}
}
