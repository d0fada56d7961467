using System;
using System.Net.Sockets;

namespace DorlaTra.Telnet
{
  // State object for receiving data from remote device.
  // Mostly a helper class for the telnet object (callback design).
  public class State
  {
    // Size of receive buffer.
    public const int BufferSize = 256;

    // Receive buffer.
    public byte[] Buffer = new byte[BufferSize];

    // Client  socket.
    public Socket WorkSocket = null;

    // Caller-supplied context object.
    public Object Context = null;
  }
}
