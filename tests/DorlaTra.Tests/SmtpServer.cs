using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DorlaTra.Tests
{
	/// <summary>
	/// Debian's aiosmtpd on 127.0.0.1, keeping each message it receives in a Maildir folder.
	/// </summary>
	public class SmtpServer : IDisposable
	{
		private Process server;
		private string mailDir;
		public readonly int Port;

		public SmtpServer()
		{
			Port = FreePort();

			mailDir = Path.Combine(Path.GetTempPath(), "dorlatra-mail-" + Guid.NewGuid().ToString("N"));
			server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + mailDir) { UseShellExecute = false });
			for (int i = 0; ; i++)
			{
				try
				{
					new TcpClient("127.0.0.1", Port).Close();
					break;
				}
				catch (SocketException)
				{
					if (i > 100)
						throw;
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// A port on 127.0.0.1 where nothing listens.
		/// </summary>
		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>
		/// Takes the messages received so far, each as its raw text.
		/// </summary>
		public List<string> TakeMessages()
		{
			List<string> messages = new List<string>();
			string newDir = Path.Combine(mailDir, "new");
			if (Directory.Exists(newDir))
			{
				string[] files = Directory.GetFiles(newDir);
				Array.Sort(files);
				foreach (string file in files)
				{
					messages.Add(File.ReadAllText(file));
					File.Delete(file);
				}
			}
			return messages;
		}

		/// <summary>
		/// A configuration that sends to this server.
		/// </summary>
		public EmailConfiguration Configuration(EmailThrottleEnum throttle)
		{
			EmailConfiguration configuration = new EmailConfiguration();
			configuration.Host = "127.0.0.1";
			configuration.Port = Port;
			configuration.FromAddress = "dorlatra@example.com";
			configuration.ThrottleSetting = throttle;
			configuration.Verified = true;
			return configuration;
		}

		public void Dispose()
		{
			server.Kill();
			server.WaitForExit();
		}
	}
}
