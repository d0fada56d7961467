using System;

namespace DorlaTra
{
    /// <summary>
    /// One row of the smart oil activity report: when the filter ran and the oil levels at its start.
    /// </summary>
    public class SmartOilRecord
    {
        public DateTime FilterOnDate = DateTime.MinValue;
        public DateTime FilterOffDate = DateTime.MinValue;
        public float FreshOilLevel = 0f;
        public float UsedOilLevel = 0f;
    }
}
