using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DorlaTra.Telnet
{
    /// <summary>
    /// A TCP connection to a device's text (telnet) port: sends commands and hands replies to the
    /// caller's handler as they arrive.
    /// </summary>
    public class TelnetWrapper
    {
        // Telnet command bytes that may lead a reply
        private const byte IAC = 255;
        private const byte SB = 250;
        private const byte SE = 240;
        private const byte WILL = 251;

        private Socket socket = null;

        public void Connect(IPAddress ipAddress, int port)
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                s.Connect(ipAddress, port);
            }
            catch
            {
                s.Close();
                throw;
            }
            socket = s;
        }

        /// <summary>
        /// Receives into buffer[offset..offset+count) and calls the handler once data has come. A
        /// closed connection calls nothing, so the caller's wait runs out.
        /// </summary>
        public void WaitForData(byte[] buffer, int offset, int count, EventHandler<SocketAsyncEventArgs> handler)
        {
            EventHandler<SocketAsyncEventArgs> received = delegate(object sender, SocketAsyncEventArgs args)
            {
                if (args.SocketError != SocketError.Success || args.BytesTransferred > 0)
                    handler(sender, args);
            };
            SocketAsyncEventArgs e = new SocketAsyncEventArgs();
            e.SetBuffer(buffer, offset, count);
            e.Completed += received;
            if (!socket.ReceiveAsync(e))
                received(socket, e);
        }

        /// <summary>
        /// Sends the text as ASCII, with a CRLF after it when appendNewLine is set.
        /// </summary>
        public void Send(string text, bool appendNewLine)
        {
            if (appendNewLine)
                text = text + "\r\n";
            socket.Send(Encoding.ASCII.GetBytes(text));
        }

        public void Close()
        {
            if (socket != null)
            {
                socket.Close();
                socket = null;
            }
        }

        /// <summary>
        /// Returns the index of the first data byte in buffer[0..length), past any telnet
        /// negotiation (IAC sequences) that leads it.
        /// </summary>
        public static int FindDataStart(byte[] buffer, int length)
        {
            int i = 0;
            while (i < length && buffer[i] == IAC)
            {
                if (i + 1 >= length)
                    return length;

                byte command = buffer[i + 1];
                if (command == SB)
                {
                    // Subnegotiation runs up to IAC SE
                    i += 2;
                    while (i + 1 < length && !(buffer[i] == IAC && buffer[i + 1] == SE))
                        i++;
                    i += 2;
                }
                else if (command >= WILL && command != IAC)
                    i += 3;		// WILL, WONT, DO, DONT and their option
                else
                    i += 2;
            }
            return (i < length) ? i : length;
        }
    }
}
