/*
 * Carries one batch of received data to event handlers: the raw bytes, their text form, and a
 * caller-supplied context object, each read-only after construction.
 */
using System;

namespace DorlaTra.Telnet
{
    public class DataAvailableEventArgs : System.EventArgs
    {
        private byte[] rawData;
        private string data;
        private object context;

        public byte[] RawData { get { return rawData; } }
        public string Data { get { return data; } }
        public object Context { get { return context; } }

        public DataAvailableEventArgs(byte[] rawData, string output, object context)
        {
            this.rawData = rawData;
            this.data = output;
            this.context = context;
        }
    }
}
