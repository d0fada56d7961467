/*
 * Plain record of one alarm event: its Guid, trigger time and text.
 */
using System;

namespace DorlaTra
{
	public class AlarmLog
	{
		public Guid AlarmGuid = Guid.Empty;
		public DateTime TriggerDate = DateTime.MinValue;
		public String AlarmText = null;

		public AlarmLog() { }
	}
}
