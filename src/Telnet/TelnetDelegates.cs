/*
 * Delegate types for telnet data-available and disconnect events.
 */
using System;

namespace DorlaTra.Telnet {

    public delegate void DataAvailableEventHandler(object sender, DataAvailableEventArgs e);

    public delegate void DisconnectedEventHandler(object sender, EventArgs e);
}
