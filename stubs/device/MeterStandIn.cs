/*
 * Simulates a meter. The constructor sizes the holding registers and coils from the command list
 * of DorlaTraSettings and writes start-up values. Start binds a UDP discovery socket and a TCP
 * listener on the meter's address and serves each connection on its own background thread, and
 * Stop closes them all. Register state is shared under lockObj, and the input registers are
 * rebuilt on each read from the product type, version, rate and totals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DorlaTra.Stubs
{
	/// <summary>
	/// Stand-in for a flow meter, which is a device that can't be had here. On its own 127.x
	/// address it answers the discovery request (UDP 2362), and either Modbus RTU over TCP (2101)
	/// on the register map of DorlaTraSettings.xml or the text protocol (2001). Holding registers
	/// keep what is written; the totals grow with the rate (per minute) over time.
	/// </summary>
	public class MeterStandIn
	{
		public const int DISCOVERY_PORT = 2362;
		public const int TEXT_PORT = 2001;
		public const int MODBUS_PORT = 2101;

		private IPAddress address;
		private byte[] macAddress;
		private string name;
		private ProductTypeEnum productType;
		private int softwareVersion;
		private bool modbus;
		private int modbusAddress = 1;

		private object lockObj = new object();
		private float rate;
		private double total = 0;
		private double grandTotal = 0;
		private DateTime totalsTime = DateTime.Now;
		private ushort[] holdingRegisters;
		private int inputCount = 0;
		private bool[] coils;

		private Socket discoverySocket = null;
		private TcpListener listener = null;
		private List<Socket> connections = new List<Socket>();

		/// <param name="version">Major and minor software version, such as 2.1</param>
		public MeterStandIn(IPAddress address, byte[] macAddress, string name, ProductTypeEnum productType, double version, bool modbus, float rate)
		{
			this.address = address;
			this.macAddress = macAddress;
			this.name = name;
			this.productType = productType;
			this.softwareVersion = ((int)Math.Floor(version) << 8) | (int)Math.Round((version - Math.Floor(version)) * 100);
			this.modbus = modbus;
			this.rate = rate;

			int holdingCount = 0, coilCount = 0;
			foreach (CommandType command in DorlaTraSettings.Settings.CommandTypes)
			{
				int end = command.AddressOffset + ((command.RegisterType == RegisterTypeEnum.FLOAT) ? 2 : 1);
				if (command.OpCode == OpCodeEnum.WRITE_COIL)
					coilCount = Math.Max(coilCount, end);
				else if (command.OpCode == OpCodeEnum.READ_INPUT)
					inputCount = Math.Max(inputCount, end);
				else
					holdingCount = Math.Max(holdingCount, end);
			}
			holdingRegisters = new ushort[holdingCount];
			coils = new bool[coilCount];

			// What a meter leaves the factory with
			Write(CommandTypeEnum.SET_SAMPLE_PERIOD, 1);
			Write(CommandTypeEnum.SET_DECIMAL_POSITION, 1);
			Write(CommandTypeEnum.SET_TOTAL_DISPLAY_FORMAT, (int)TotalFormatEnum.ONES);
			Write(CommandTypeEnum.SET_PASSWORD, 1234);
			Write(CommandTypeEnum.SET_NUM_CALIB_POINTS, 2);
			Write(CommandTypeEnum.SET_LINEAR_INPUT_1, 4);
			Write(CommandTypeEnum.SET_LINEAR_INPUT_2, 20);
			Write(CommandTypeEnum.SET_LINEAR_DISPLAY_2, 100);
			Write(CommandTypeEnum.SET_DISPLAYED_VALUE_20mA, 100);
		}

		/// <summary>
		/// The rate the meter measures; may be changed while it runs.
		/// </summary>
		public float Rate
		{
			get { lock (lockObj) { return rate; } }
			set
			{
				lock (lockObj)
				{
					UpdateTotals();
					rate = value;
				}
			}
		}

		public int ModbusAddress
		{
			get { return modbusAddress; }
			set { modbusAddress = value; }
		}

		public IPAddress Address
		{
			get { return address; }
		}

		public void Start()
		{
			discoverySocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			discoverySocket.Bind(new IPEndPoint(address, DISCOVERY_PORT));
			listener = new TcpListener(address, modbus ? MODBUS_PORT : TEXT_PORT);
			listener.Start();

			StartThread(new ThreadStart(AnswerDiscovery));
			StartThread(new ThreadStart(AcceptConnections));
		}

		public void Stop()
		{
			listener.Stop();
			discoverySocket.Close();
			lock (connections)
			{
				foreach (Socket s in connections)
					s.Close();
				connections.Clear();
			}
		}

		#region Registers

		/// <summary>
		/// Reads the register (or coil) that a command of the data file names, as the meter holds it.
		/// </summary>
		public float Read(CommandTypeEnum commandTypeId)
		{
			CommandType command = DorlaTraSettings.Settings.GetCommandType(commandTypeId);
			lock (lockObj)
			{
				if (command.OpCode == OpCodeEnum.WRITE_COIL)
					return coils[command.AddressOffset] ? 1 : 0;
				if (command.OpCode == OpCodeEnum.READ_INPUT)
					return ToValue(command, InputRegisters(), command.AddressOffset);
				return ToValue(command, holdingRegisters, command.AddressOffset);
			}
		}

		/// <summary>
		/// Sets the holding register (or coil) that a command of the data file names.
		/// </summary>
		public void Write(CommandTypeEnum commandTypeId, float value)
		{
			CommandType command = DorlaTraSettings.Settings.GetCommandType(commandTypeId);
			lock (lockObj)
			{
				if (command.OpCode == OpCodeEnum.WRITE_COIL)
					coils[command.AddressOffset] = (value != 0);
				else
					Store(holdingRegisters, command, value);
			}
		}

		private static void Store(ushort[] registers, CommandType command, float value)
		{
			if (command.RegisterType == RegisterTypeEnum.FLOAT)
			{
				uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
				registers[command.AddressOffset] = (ushort)(bits >> 16);
				registers[command.AddressOffset + 1] = (ushort)bits;
			}
			else
				registers[command.AddressOffset] = (ushort)(short)value;
		}

		private static float ToValue(CommandType command, ushort[] registers, int offset)
		{
			if (command.RegisterType == RegisterTypeEnum.FLOAT)
				return BitConverter.ToSingle(BitConverter.GetBytes(((uint)registers[offset] << 16) | registers[offset + 1]), 0);
			return (short)registers[offset];
		}

		private void UpdateTotals()
		{
			DateTime now = DateTime.Now;
			double added = rate * now.Subtract(totalsTime).TotalMinutes;
			total += added;
			grandTotal += added;
			totalsTime = now;
		}

		/// <summary>
		/// The input registers as they read now; called under the lock.
		/// </summary>
		private ushort[] InputRegisters()
		{
			UpdateTotals();
			ushort[] registers = new ushort[inputCount];
			SetInput(registers, CommandTypeEnum.DISCOVER_PRODUCT_TYPE, (int)productType);
			SetInput(registers, CommandTypeEnum.DISCOVER_SOFTWARE_VERSION, softwareVersion);
			SetInput(registers, CommandTypeEnum.GET_VALUE, rate);
			SetInput(registers, CommandTypeEnum.GET_TOTAL, (float)total);
			SetInput(registers, CommandTypeEnum.GET_GRAND_TOTAL, (float)grandTotal);
			return registers;
		}

		private static void SetInput(ushort[] registers, CommandTypeEnum commandTypeId, float value)
		{
			Store(registers, DorlaTraSettings.Settings.GetCommandType(commandTypeId), value);
		}

		#endregion

		#region Discovery

		private void AnswerDiscovery()
		{
			byte[] buffer = new byte[1024];
			while (true)
			{
				EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
				int length;
				try
				{
					length = discoverySocket.ReceiveFrom(buffer, ref sender);
				}
				catch (Exception)
				{
					return;		// Stopped
				}

				// "DIGI", type 0x0001, length 6, then this meter's MAC or the broadcast MAC
				if (length < 14 || Encoding.ASCII.GetString(buffer, 0, 4) != "DIGI" || buffer[4] != 0 || buffer[5] != 1)
					continue;
				bool broadcast = true, mine = true;
				for (int i = 0; i < 6; i++)
				{
					broadcast &= (buffer[8 + i] == 0xFF);
					mine &= (buffer[8 + i] == macAddress[i]);
				}
				if (!broadcast && !mine)
					continue;

				MemoryStream fields = new MemoryStream();
				AddField(fields, Constants.FIELD_MAC_ADDRESS, macAddress);
				AddField(fields, Constants.FIELD_IP_ADDRESS, address.GetAddressBytes());
				AddField(fields, Constants.FIELD_NETMASK, new byte[] { 255, 0, 0, 0 });
				AddField(fields, Constants.FIELD_DEFAULT_GATEWAY, new byte[] { 127, 0, 0, 1 });
				AddField(fields, Constants.FIELD_DEVICE_NAME, Encoding.ASCII.GetBytes(name));
				AddField(fields, Constants.FIELD_DHCP_ENABLED, new byte[] { 1 });

				MemoryStream reply = new MemoryStream();
				reply.Write(Encoding.ASCII.GetBytes("DIGI"), 0, 4);
				reply.Write(new byte[] { 0, 2, (byte)(fields.Length >> 8), (byte)fields.Length }, 0, 4);
				fields.WriteTo(reply);
				try
				{
					discoverySocket.SendTo(reply.ToArray(), sender);
				}
				catch (Exception)
				{
					return;
				}
			}
		}

		private static void AddField(MemoryStream fields, byte type, byte[] value)
		{
			fields.WriteByte(type);
			fields.WriteByte((byte)value.Length);
			fields.Write(value, 0, value.Length);
		}

		#endregion

		#region Connections

		private void StartThread(ThreadStart start)
		{
			Thread thread = new Thread(start);
			thread.IsBackground = true;
			thread.Start();
		}

		private void AcceptConnections()
		{
			while (true)
			{
				Socket connection;
				try
				{
					connection = listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;		// Stopped
				}
				lock (connections)
					connections.Add(connection);
				StartThread(delegate { Serve(connection); });
			}
		}

		private void Serve(Socket connection)
		{
			try
			{
				NetworkStream stream = new NetworkStream(connection);
				if (modbus)
					ServeModbus(stream);
				else
					ServeText(stream);
			}
			catch (Exception)
			{
				// The master went away or the meter stopped
			}
			finally
			{
				connection.Close();
				lock (connections)
					connections.Remove(connection);
			}
		}

		/// <summary>
		/// Answers Modbus RTU requests (functions 3, 4, 5 and 16) until the connection closes;
		/// the serial port of a meter carries the same frames.
		/// </summary>
		public void ServeModbus(Stream stream)
		{
			while (true)
			{
				byte[] head = ReadBytes(stream, 2);
				int rest;
				switch (head[1])
				{
					case 3:
					case 4:
					case 5:
						rest = 6;
						break;
					case 16:
						byte[] fixedPart = ReadBytes(stream, 5);
						byte[] frame16 = Join(head, fixedPart, ReadBytes(stream, fixedPart[4] + 2));
						Answer(stream, frame16);
						continue;
					default:
						rest = 2;
						break;
				}
				Answer(stream, Join(head, ReadBytes(stream, rest), new byte[0]));
			}
		}

		private void Answer(Stream stream, byte[] frame)
		{
			int length = frame.Length;
			ushort crc = Crc16(frame, length - 2);
			// A Modbus serial slave also carries out write requests sent to broadcast address 0,
			// without replying; this stub ignores any frame not sent to its own ModbusAddress, so
			// broadcasts have no effect here.
			if (frame[length - 2] != (byte)crc || frame[length - 1] != (byte)(crc >> 8) || frame[0] != modbusAddress)
				return;		// Not for this meter, or garbled: a slave stays silent

			byte function = frame[1];
			int start = (frame[2] << 8) | frame[3];
			int value = (frame[4] << 8) | frame[5];
			MemoryStream reply = new MemoryStream();
			reply.WriteByte(frame[0]);
			byte exception = 0;
			lock (lockObj)
			{
				switch (function)
				{
					case 3:
					case 4:
						ushort[] registers = (function == 3) ? holdingRegisters : InputRegisters();
						// The Modbus standard answers a quantity outside 1 to 125 with exception
						// 3, and only a range past the last register with exception 2; this stub
						// answers 2 for both.
						if (value < 1 || value > 125 || start + value > registers.Length)
						{
							exception = 2;
							break;
						}
						reply.WriteByte(function);
						reply.WriteByte((byte)(value * 2));
						for (int i = 0; i < value; i++)
						{
							reply.WriteByte((byte)(registers[start + i] >> 8));
							reply.WriteByte((byte)registers[start + i]);
						}
						break;
					case 5:
						if (start >= coils.Length)
							exception = 2;
						else if (value != 0xFF00 && value != 0)
							exception = 3;
						else
						{
							coils[start] = (value == 0xFF00);
							reply.Write(frame, 1, 5);
						}
						break;
					case 16:
						// The standard limits a write of multiple registers to 1 to 123 registers
						// and answers a wrong quantity or byte count with exception 3; this stub
						// checks only the byte count and the register count and answers 2.
						if (value < 1 || frame[6] != value * 2 || start + value > holdingRegisters.Length)
						{
							exception = 2;
							break;
						}
						for (int i = 0; i < value; i++)
							holdingRegisters[start + i] = (ushort)((frame[7 + i * 2] << 8) | frame[8 + i * 2]);
						reply.Write(frame, 1, 5);
						break;
					default:
						exception = 1;
						break;
				}
			}
			if (exception != 0)
			{
				reply.SetLength(1);
				reply.WriteByte((byte)(function | 0x80));
				reply.WriteByte(exception);
			}
			crc = Crc16(reply.ToArray(), (int)reply.Length);
			reply.WriteByte((byte)crc);
			reply.WriteByte((byte)(crc >> 8));
			stream.Write(reply.ToArray(), 0, (int)reply.Length);
		}

		/// <summary>
		/// Answers STX "M0001" CRLF with the rate and STX "M0002" CRLF with the total, which a
		/// DigaCom has not (it answers an error code).
		/// </summary>
		private void ServeText(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			while (true)
			{
				int b = stream.ReadByte();
				if (b < 0)
					return;
				if (b != '\n')
				{
					if (b != '\r')
						line.Append((char)b);
					continue;
				}

				string command = line.ToString().TrimStart('\u0002');
				line.Length = 0;
				string reply;
				lock (lockObj)
				{
					UpdateTotals();
					if (command == "M0001")
						reply = "\u0002M0001F" + rate.ToString("0.00", CultureInfo.InvariantCulture);
					else if (command == "M0002" && productType != ProductTypeEnum.DIGACOM)
						reply = "\u0002M0002F" + total.ToString("0.00", CultureInfo.InvariantCulture);
					else
						reply = "\u0002E01";
				}
				byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		private static byte[] ReadBytes(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int done = 0;
			while (done < count)
			{
				int n = stream.Read(buffer, done, count - done);
				if (n <= 0)
					throw new EndOfStreamException();
				done += n;
			}
			return buffer;
		}

		private static byte[] Join(byte[] a, byte[] b, byte[] c)
		{
			byte[] all = new byte[a.Length + b.Length + c.Length];
			a.CopyTo(all, 0);
			b.CopyTo(all, a.Length);
			c.CopyTo(all, a.Length + b.Length);
			return all;
		}

		private static ushort Crc16(byte[] data, int length)
		{
			ushort crc = 0xFFFF;
			for (int i = 0; i < length; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
					crc = ((crc & 1) != 0) ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
			}
			return crc;
		}

		#endregion

		/// <summary>
		/// MeterStandIn address mac name product version modbus|text rate
		/// e.g. MeterStandIn 127.0.0.1 00-11-22-33-44-55 Tank DIGACOM_T 2.1 modbus 25
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length != 7)
			{
				Console.Error.WriteLine("usage: MeterStandIn address mac name product version modbus|text rate");
				return 2;
			}
			MeterStandIn meter = new MeterStandIn(IPAddress.Parse(args[0]), TrackedDevice.ParseMACAddress(args[1]), args[2],
				(ProductTypeEnum)Enum.Parse(typeof(ProductTypeEnum), args[3]), double.Parse(args[4], CultureInfo.InvariantCulture),
				args[5] == "modbus", float.Parse(args[6], CultureInfo.InvariantCulture));
			meter.Start();
			Console.WriteLine("Meter " + args[2] + " on " + args[0] + "; Ctrl+C stops it.");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
