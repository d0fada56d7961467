using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using DorlaTra.Telnet;

namespace DorlaTra
{
    /// <summary>
    /// This class is used as a static class to provide and manage access to the
    /// static variables that are shared by all TrackedDevice instances.  It also
    /// handles the discovery of devices on the local network.
    /// </summary>
    public abstract class DeviceManager
    {
        /// <summary>
        /// Destination port for discovery broadcasts; replies arrive on the socket's own local
        /// port.
        /// </summary>
        private const int discoveryPort = 2362;
        /// <summary>
        /// lockObj is taken again by GetDeviceByMACAddress and the DiscoverySocket property while
        /// already held. C# lock is reentrant on the same thread, so this does not deadlock.
        /// </summary>
        private static object lockObj = new object();	// Lock to control access to static vars below.
        private static Socket discoverySocket = null;	// The socket used for discovery.
        /// <summary>
        /// Every GUID in deviceMacCrossref must also be a key in devices, since
        /// GetDeviceByMACAddress indexes devices with it directly.
        /// </summary>
        private static Dictionary<Guid, TrackedDevice> devices = new Dictionary<Guid,TrackedDevice>();		// Known devices.
        private static Dictionary<Guid, TelnetWrapper> telnetSessions = new Dictionary<Guid,TelnetWrapper>();	// Active telnet sessions.
        private static Dictionary<String, Guid> deviceMacCrossref = new Dictionary<String,Guid>();		// Cross reference MAC Addresses to device GUIDs.

        //
        // Events/Delegates
        //
        private static DeviceDiscoveredEventHandler deviceDiscoveredHandler = null;	// To allow for more efficient locking.
        /// <summary>
        /// Lock-free subscribe: delegates are immutable, so a new combined delegate is built and
        /// swapped in only if the field still holds the one it was built from. Otherwise the loop
        /// retries with the fresh value.
        /// </summary>
        public static event DeviceDiscoveredEventHandler DeviceDiscovered
        {
            add { // A thread-safe add to the multicast delegate.
			DeviceDiscoveredEventHandler prevHandler, newHandler;
			do {
                prevHandler = deviceDiscoveredHandler;
				newHandler = (DeviceDiscoveredEventHandler) Delegate.Combine(prevHandler, value);
				} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceDiscoveredHandler, newHandler, prevHandler));
            }
            remove { // A thread-safe remove from the multicast delegate.
			DeviceDiscoveredEventHandler prevHandler, newHandler;
			do {
                prevHandler = deviceDiscoveredHandler;
                newHandler = (DeviceDiscoveredEventHandler)Delegate.Remove(prevHandler, value);
                } while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceDiscoveredHandler, newHandler, prevHandler));
			}
        }
        private static DeviceUpdatedEventHandler deviceUpdatedHandler = null;	// To allow for more efficient locking.
        /// <summary>
        /// Same compare-and-swap pattern as DeviceDiscovered.
        /// </summary>
        public static event DeviceUpdatedEventHandler DeviceUpdated
        {
            add { // A thread-safe add to the multicast delegate.
				DeviceUpdatedEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceUpdatedHandler;
					newHandler = (DeviceUpdatedEventHandler) Delegate.Combine(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceUpdatedHandler, newHandler, prevHandler));
            }
            remove { // A thread-safe remove from the multicast delegate.
				DeviceUpdatedEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceUpdatedHandler;
					newHandler = (DeviceUpdatedEventHandler) Delegate.Remove(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceUpdatedHandler, newHandler, prevHandler));
			}
        }
        private static DeviceErrorEventHandler deviceErrorHandler = null;	// To allow for more efficient locking.
        /// <summary>
        /// Same compare-and-swap pattern as DeviceDiscovered.
        /// </summary>
        public static event DeviceErrorEventHandler DeviceError
        {
            add { // A thread-safe add to the multicast delegate.
				DeviceErrorEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceErrorHandler;
					newHandler = (DeviceErrorEventHandler) Delegate.Combine(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceErrorHandler, newHandler, prevHandler));
            }
            remove { // A thread-safe remove from the multicast delegate.
				DeviceErrorEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceErrorHandler;
					newHandler = (DeviceErrorEventHandler) Delegate.Remove(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceErrorHandler, newHandler, prevHandler));
			}
        }
        private static DeviceRemovedEventHandler deviceRemovedHandler = null;	// To allow for more efficient locking.
        /// <summary>
        /// Same compare-and-swap pattern as DeviceDiscovered.
        /// </summary>
        public static event DeviceRemovedEventHandler DeviceRemoved
        {
            add { // A thread-safe add to the multicast delegate.
				DeviceRemovedEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceRemovedHandler;
					newHandler = (DeviceRemovedEventHandler) Delegate.Combine(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceRemovedHandler, newHandler, prevHandler));
            }
            remove { // A thread-safe remove from the multicast delegate.
				DeviceRemovedEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceRemovedHandler;
					newHandler = (DeviceRemovedEventHandler) Delegate.Remove(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceRemovedHandler, newHandler, prevHandler));
			}
        }
        private static DeviceAlarmChangedEventHandler deviceAlarmChangedHandler = null;	// To allow for more efficient locking.
        /// <summary>
        /// Same compare-and-swap pattern as DeviceDiscovered.
        /// </summary>
        public static event DeviceAlarmChangedEventHandler DeviceAlarmChanged
        {
            add { // A thread-safe add to the multicast delegate.
				DeviceAlarmChangedEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceAlarmChangedHandler;
					newHandler = (DeviceAlarmChangedEventHandler) Delegate.Combine(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceAlarmChangedHandler, newHandler, prevHandler));
            }
            remove { // A thread-safe remove from the multicast delegate.
				DeviceAlarmChangedEventHandler prevHandler, newHandler;
				do {
					prevHandler = deviceAlarmChangedHandler;
					newHandler = (DeviceAlarmChangedEventHandler) Delegate.Remove(prevHandler, value);
					} while (prevHandler != System.Threading.Interlocked.CompareExchange(ref deviceAlarmChangedHandler, newHandler, prevHandler));
			}
        }

        /// <summary>
        /// Method to return the instance of TrackedDevice for the specified GUID.
        /// </summary>
        /// <param name="deviceGuid">The GUID of the device to retrieve.</param>
        /// <returns>A pointer to a TrackedDevice object, or null if not found.</returns>
        public static TrackedDevice GetDevice(Guid deviceGuid)
        {
            TrackedDevice device = null;
            lock (lockObj)
            {
                if (devices.ContainsKey(deviceGuid))
                    device = devices[deviceGuid];
            }

            return device;
        }

        /// <summary>
        /// Method to return the instance of TrackedDevice for the specified MAC address.
        /// </summary>
        /// <param name="macAddress">The MAC address of the device to retrieve.</param>
        /// <returns>A pointer to a TrackedDevice object, or null if not found.</returns>
        public static TrackedDevice GetDeviceByMACAddress(String macAddress)
        {
            TrackedDevice device = null;
            lock (lockObj)
            {
                // A null MAC returns null here rather than reaching Dictionary, which throws on a
                // null key.
                if (macAddress != null && deviceMacCrossref.ContainsKey(macAddress))
                {
                    // Throws KeyNotFoundException if a cross-reference points at a GUID no longer
                    // in devices.
                    device = devices[deviceMacCrossref[macAddress]];
                }
            }

            return device;
        }

        /// <summary>
        /// This method creates a list of all the devices being tracked, with the
        /// unique identifier for each device.
        /// </summary>
        /// <returns>List of unique identifiers for devices that are being tracked.</returns>
        public static List<Guid> GetDeviceList()
        {
            List<Guid> result = new List<Guid>();
            lock (lockObj)
            {
                // A snapshot; later additions or removals are not reflected.
                result.AddRange(devices.Keys);
            }

            return result;
        }

        #region Event Notification Handlers
        /// <summary>
        /// Method to allow the DeviceCommand code to notify listeners that a particular
        /// device has been updated.
        /// </summary>
        /// <param name="deviceGuid">The GUID for the device.</param>
        public static void NotifyDeviceUpdated(Guid deviceGuid)
        {
            TrackedDevice device = null;
            lock (lockObj)
            {
                if (devices.ContainsKey(deviceGuid))
                {
                    device = devices[deviceGuid];
                }
            }
            // Handlers run outside lockObj with a null sender; nothing is raised for an unknown
            // GUID.
            if (device != null && deviceUpdatedHandler != null)
                deviceUpdatedHandler(null, new DeviceUpdatedEventArgs(device));
        }

        /// <summary>
        /// Similar to the NotifyDeciveUpdated method, this method notifies
        /// things that care that there has been an error with a particular device.
        /// </summary>
        /// <param name="deviceGuid">The GUID for the device.</param>
        /// <param name="message">Error description (if any).</param>
        /// <param name="exception">The exception behind the error (if any).</param>
        public static void NotifyDeviceError(Guid deviceGuid, String message, Exception exception)
        {
            TrackedDevice device = null;
            lock (lockObj)
            {
                if (devices.ContainsKey(deviceGuid))
                {
                    device = devices[deviceGuid];
                }
            }
            if (device != null && deviceErrorHandler != null)
                deviceErrorHandler(null, new DeviceErrorEventArgs(device, message, exception));
        }

        /// <summary>
        /// This method notifies things that care that the alarm state has changed
        /// for a particular device.
        /// </summary>
        /// <param name="deviceGuid">The GUID of the device.</param>
        /// <param name="alarm">Device alarm information.</param>
        public static void NotifyDeviceAlarmChanged(Guid deviceGuid, AlarmConfiguration alarm)
        {
            TrackedDevice device = null;
            lock (lockObj)
            {
                if (devices.ContainsKey(deviceGuid))
                {
                    device = devices[deviceGuid];
                }
            }
            // A null alarm raises nothing.
            if (device != null && alarm != null && deviceAlarmChangedHandler != null)
                deviceAlarmChangedHandler(null, new DeviceAlarmChangedEventArgs(device, alarm));
        }
        #endregion

        #region Device Discovery Features
        /// <summary>
        /// This method will ensure that the socket has been initialized, and if it has not
        /// then the socket will be initialized.
        /// </summary>
        private static Socket DiscoverySocket
        {
            get
            {
                // Created once, on first use, under lockObj. The first call also starts the
                // receive loop, so replies are only read once something has touched this property.
                lock (lockObj)
                {
                    if (discoverySocket == null)
                    {
                        // Port 0 lets the operating system pick a free local port.
                        IPEndPoint localEP = new IPEndPoint(IPAddress.Any, 0);
                        discoverySocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                        discoverySocket.Bind(localEP);

                        // Register the receive packet delegate, and initiate a receive operation
                        // so that we can read UDP packets off of the network.
                        SocketAsyncEventArgs e = new SocketAsyncEventArgs();
                        e.Completed += new EventHandler<SocketAsyncEventArgs>(OnDiscoveryResponse);
                        // One 1024-byte buffer is reused for every receive on this socket.
                        e.SetBuffer(new byte[1024], 0, 1024);
                        // This reads the property again; discoverySocket is already set and the
                        // lock is reentrant, so it returns the socket just made.
                        DiscoverySocket.ReceiveAsync(e);
                    }
                }

                return discoverySocket;
            }
        }

        /// <summary>
        /// This method will send a discovery broadcast the broadcast IP and port defined
        /// by this class.  The specified macAddressRaw optionally can be a MAC Address for
        /// a device, such that if another device originally replied and was configured with
        /// a new IP Address, that IP address may no longer respond to the supplied UDP 
        /// datagram - only the device with the supplied MAC Address will reply, even if
        /// it now has an entirely different IP address.
        /// </summary>
        public static void SendDiscoveryBroadcast(byte[] macAddressRaw)
        {
            // Layout: four fixed bytes, a two-byte type, a two-byte big-endian payload length of
            // 6, then the 6-byte MAC. Replies are told apart by byte 5 being 0x02.
            byte[] packet = {
					(byte)'D', (byte)'I', (byte)'G', (byte)'I',
					0x00, 0x01, 0x00, 0x06, // 0x01=Discovery Packer, 0x06-byte payload with MAC Address....
					
					// 6-byte device MAC Address, or broadcast address.
					0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
				};

            // Update the packet with a specified MAC address.
            for (int i = 0; macAddressRaw != null && i < 6 && i < macAddressRaw.Length; i++)
            {
                // The MAC fills bytes 8 to 13. A null array leaves all six as 0xFF, a shorter one
                // overwrites only its leading bytes, and bytes past the sixth are ignored.
                packet[i + 8] = macAddressRaw[i];
            }

            // Send the packet.
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(Properties.Settings.Default.DiscoveryAddress), discoveryPort);
            try
            {
                // The first send creates the socket and starts listening, so replies to it are
                // caught.
                DiscoverySocket.SendTo(packet, remoteEP);
            }
            catch (SocketException)
            {
                // Ignore... this may happen if the server is off.
            }
        }

        /// <summary>
        /// This method reads the response packets for discovery.  If the discovery is
        /// already known, then it is updated, if it is new, then a new device is created.
        /// </summary>
        private static void OnDiscoveryResponse(object sender, SocketAsyncEventArgs e)
        {
            // Runs on a socket completion thread, or directly from the finally block when a
            // receive completes synchronously. Every path ends by re-arming the receive.
            try
            {
                if (e.SocketError == SocketError.Success)
                {
                    bool addToList = false;

                    // Parse the data gram into a packet structure.
                    byte[] buffer = e.Buffer;
                    int bytesRead = e.BytesTransferred;
                    // Anything shorter than the 8-byte header or not of the reply type is dropped
                    // silently.
                    if (buffer != null && bytesRead >= 8 && buffer[5] == 0x02)
                    {
                        // Big-endian payload length. For example, bytes 0x00, 0x2A give 42, so the
                        // datagram must be exactly 50 bytes or it is ignored.
                        int length = (buffer[6] << 8) + buffer[7];
                        if (bytesRead == length + 8)
                        {
                            byte[] macAddressRaw = null;
                            String macAddress = null;
                            IPAddress deviceIp = null;
                            IPAddress netMask = null;
                            IPAddress defaultGateway = null;
                            String deviceName = null;
                            String firmwareVersion = null;
                            // DHCP is reported as enabled when the reply carries no such field.
                            bool dhcp = true;
                            // Fields are type, length, then that many bytes; a field at offset 8
                            // with length 6 puts the next one at 16. A later field of the same
                            // type overwrites an earlier one, and unknown types are stepped over.
                            for (int i = 8; i + 1 < bytesRead; i += 2 + buffer[i + 1])
                            {
                                byte type = buffer[i];
                                byte tlen = buffer[i + 1];
                                // The field's last byte, at i + 1 + tlen, must lie inside the
                                // datagram; a truncated field is not read.
                                if ((i + 1 + tlen) < bytesRead)
                                {
                                    switch (type)
                                    {
                                        case Constants.FIELD_MAC_ADDRESS:
                                            // A field shorter than its expected length is ignored
                                            // and the value keeps its default. A longer one is
                                            // read from its leading bytes only.
                                            if (tlen >= Constants.FIELDLEN_MAC_ADDRESS)
                                            {
                                                macAddressRaw = new byte[6] { buffer[i + 2], buffer[i + 3], buffer[i + 4], buffer[i + 5], buffer[i + 6], buffer[i + 7] };
                                                macAddress = TrackedDevice.FormatMACAddress(macAddressRaw);
                                            }
                                            break;

                                        case Constants.FIELD_IP_ADDRESS:
                                            if (tlen >= Constants.FIELDLEN_IP_ADDRESS)
                                                deviceIp = new IPAddress(new byte[4] { buffer[i + 2], buffer[i + 3], buffer[i + 4], buffer[i + 5] });
                                            break;

                                        case Constants.FIELD_NETMASK:
                                            if (tlen >= Constants.FIELDLEN_NETMASK)
                                                netMask = new IPAddress(new byte[4] { buffer[i + 2], buffer[i + 3], buffer[i + 4], buffer[i + 5] });
                                            break;

                                        case Constants.FIELD_FIRMWARE_VERSION:
                                            // Text fields take all tlen bytes as ASCII, with no
                                            // minimum length.
                                            firmwareVersion = Encoding.ASCII.GetString(buffer, i + 2, tlen);
                                            break;

                                        case Constants.FIELD_DEFAULT_GATEWAY:
                                            if (tlen >= Constants.FIELDLEN_DEFAULT_GATEWAY)
                                                defaultGateway = new IPAddress(new byte[4] { buffer[i + 2], buffer[i + 3], buffer[i + 4], buffer[i + 5] });
                                            break;

                                        case Constants.FIELD_DEVICE_NAME:
                                            deviceName = Encoding.ASCII.GetString(buffer, i + 2, tlen);
                                            break;

                                        case Constants.FIELD_CONFIG_ERROR: // Don't care.
                                            break;

                                        case Constants.FIELD_DHCP_ENABLED:
                                            if (tlen >= Constants.FIELDLEN_DHCP_ENABLED)
                                                dhcp = (buffer[i + 2] != 0);
                                            break;
                                    }
                                }
                            }

                            TrackedDevice device = null;
                            lock (lockObj)
                            {
                                // With no MAC field macAddress is null, so the lookup finds
                                // nothing. Every such reply creates a new device with no
                                // cross-reference entry.
                                device = GetDeviceByMACAddress(macAddress);
                            }
                            if (device != null)
                            {
                                // Update the device with new information...
                                device.UpdateFromDiscovery(macAddressRaw, deviceIp, netMask, defaultGateway, deviceName, firmwareVersion, dhcp);
                                // addToList tells listeners whether the device is new (true) or an
                                // update of one already tracked (false).
                                addToList = false;
                            }
                            else
                            {
                                // Create the new device.
                                String newDeviceName = "Device " + (devices.Count + 1).ToString(new System.Globalization.CultureInfo("en-US"));
                                // The default name uses one more than the current device count,
                                // formatted with the en-US culture; with 3 devices known the new
                                // one is "Device 4". After a removal the count drops, so a name
                                // can repeat.
                                device = new TrackedDevice();
                                device.DeviceGuid = Guid.NewGuid();
                                device.DeviceName = newDeviceName;
                                device.MACAddressRaw = macAddressRaw;
                                device.IPAddress = deviceIp;
                                lock (lockObj)
                                {
                                    // Dictionary.Add throws on a MAC already present; that
                                    // exception reaches the catch below and is reported as a
                                    // device error.
                                    devices.Add(device.DeviceGuid, device);
                                    if (macAddress != null)
                                        deviceMacCrossref.Add(macAddress, device.DeviceGuid);
                                }
                                addToList = true;
                            }

                            // Notify listeners (a copy, so an unsubscribe on another thread can't empty it)...
                            DeviceDiscoveredEventHandler discoveredHandler = deviceDiscoveredHandler;
                            if (discoveredHandler != null)
                            {
                                discoveredHandler(null, new DeviceDiscoveredEventArgs(device, addToList));
                            }
                        }
                    }
                }
                else
                {
                    // Delegate the error handling to the delegates for errors.
                    DeviceErrorEventHandler errorHandler = deviceErrorHandler;
                    if (errorHandler != null)
                    {
                        // Discovery errors carry a null device.
                        errorHandler(null, new DeviceErrorEventArgs(null, e.SocketError.ToString(), null));
                    }
                }
            }
            catch (Exception ex)
            {
                // Delegate the error handling to the delegates for errors.
                DeviceErrorEventHandler errorHandler = deviceErrorHandler;
                if (errorHandler != null)
                {
                    // Only the exception message is passed on; the exception itself is not.
                    errorHandler(null, new DeviceErrorEventArgs(null, ex.Message, null));
                }
            }
            finally
            {
                // Start a new receive operation to read more data, after an error too.  A receive
                // that completes at once raises no Completed event, so it is read here.
                if (!DiscoverySocket.ReceiveAsync(e))
                    OnDiscoveryResponse(sender, e);
            }
        }
        #endregion		// Device Discovery Features

        /// <summary>
        /// This method is used by the component initialization to load a "known" device
        /// into the device collection so it will automatically open and connect to the
        /// device when the software is started.
        /// </summary>
        public static void LoadKnownDevice(TrackedDevice knownDevice)
        {
            // Throws ApplicationException when the GUID or MAC is already tracked, leaving both
            // maps unchanged. knownDevice must not be null.
            lock (lockObj)
            {
                if (devices.ContainsKey(knownDevice.DeviceGuid) || (knownDevice.MACAddress != null && GetDeviceByMACAddress(knownDevice.MACAddress) != null))
                {
                    throw new ApplicationException("Duplicate device found.");
                }
                devices.Add(knownDevice.DeviceGuid, knownDevice);
                if (knownDevice.MACAddress != null)
                    deviceMacCrossref.Add(knownDevice.MACAddress, knownDevice.DeviceGuid);
                // Listeners run while lockObj is held; here the event always reports the device as
                // new.
                if (deviceDiscoveredHandler != null)
                {
                    deviceDiscoveredHandler(null, new DeviceDiscoveredEventArgs(knownDevice, true));
                }
            }
        }

        /// <summary>
        /// This method removes an existing device from the list of devices.
        /// </summary>
        /// <param name="device">The device to be removed.</param>
        public static void RemoveDevice(TrackedDevice device)
        {
            // The GUID entry and the MAC entry are removed independently, so either can go even if
            // the other was missing.
            lock (lockObj)
            {
                TrackedDevice removeDevice = GetDevice(device.DeviceGuid);
                // A null MAC finds nothing, leaving deviceMacCrossref unchanged.
                TrackedDevice removeDeviceByMAC = GetDeviceByMACAddress(device.MACAddress);
                if (removeDevice != null)
                    devices.Remove(removeDevice.DeviceGuid);
                if (removeDeviceByMAC != null)
                    deviceMacCrossref.Remove(removeDeviceByMAC.MACAddress);
                // DeviceRemoved is raised under lockObj with the device passed in, whether or not
                // anything was found.
                if (deviceRemovedHandler != null)
                {
                    deviceRemovedHandler(null, new DeviceRemovedEventArgs(device));
                }
            }
        }
    }
}
