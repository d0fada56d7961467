using System;
using System.Runtime.InteropServices;

namespace DorlaTra.Modbus {
	/*! \brief	class MbusTcpMasterProtocol

		Modbus TCP master protocol implementation.
	 */
	/*-------------------------------------------------------------------------*/
	public class MbusTcpMasterProtocol : MbusMasterFunctions {
		/*  fHostName							Hostname of Modbus TCP slave		*/
		protected string fHostName;
		/*-------------------------------------------------------------------------*
			externals
		 *-------------------------------------------------------------------------*/

		/*---- create master tcp protocol object ----------------------------------*/
		[DllImport("libmbusmaster.dll")]
		private static extern IntPtr mbusMaster_createTcpProtocol ();

		/*---- get current tcp port number ----------------------------------------*/
		[DllImport("libmbusmaster.dll")]
		private static extern short mbusMaster_getTcpPort (IntPtr mbusHdl);

		/*---- open master tcp protocol -------------------------------------------*/
		[DllImport("libmbusmaster.dll", CharSet=CharSet.Unicode)]
		private static extern int mbusMaster_openTcpProtocol (IntPtr mbusHdl, string hostName);

		/*---- set tcp port number ------------------------------------------------*/
		[DllImport("libmbusmaster.dll")]
		private static extern int mbusMaster_setTcpPort (IntPtr mbusHdl, short portNo);

		/*-------------------------------------------------------------------------*/
		/*! \brief	constructor of class MbusTcpMasterProtocol

			Class constructor creates a master protocol object for
			Master TCP protocol.
		    \param		none
		    \retval		none
		 */
		/*-------------------------------------------------------------------------*/
		public MbusTcpMasterProtocol ()
		 : base()
		{
			//* create protocol object
			mbusHdl = mbusMaster_createTcpProtocol ();
			// Defaults to the local host and port 502 until openProtocol is given a host.
			fHostName = "127.0.0.1";
			// The port is sent to the native object before the handle is checked, so on a failed
			// create this call still runs with a zero handle.
			setPort (502);
			// A zero handle means the native library could not create the protocol object; every
			// later call needs a valid handle.
			if (mbusHdl.Equals (IntPtr.Zero)) {
				throw new OutOfMemoryException ("Instanciation of protocol object failed");
			}
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	constructor of class MbusTcpMasterProtocol

			Class constructor creates a master protocol object for
			Master TCP protocol.
		    \param		hostName	Hostname of Modbus TCP slave
			\param		portNo		Tcp Port number
		    \retval		none
		 */
		/*-------------------------------------------------------------------------*/
		public MbusTcpMasterProtocol (string hostName, short portNo):
		 base()
		{
			//* create protocol object
			mbusHdl = mbusMaster_createTcpProtocol ();
			// Only stored here; the host reaches the native object when openProtocol is called.
			fHostName = hostName;
			// The port, unlike the host, goes to the native object straight away and its return
			// code is ignored.
			setPort (portNo);
			if (mbusHdl.Equals (IntPtr.Zero)) {
				throw new OutOfMemoryException ("Instanciation of protocol object failed");
			}
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	get tcp port number

			Returns the TCP port number. 
		 
		    \param		none

		    \retval		Tcp port number

		 */
		 /*-------------------------------------------------------------------------*/
		public short getPort ()
		{
			// Reads the port back from the native object rather than a field, so it reflects what
			// the library actually holds.
			return (mbusMaster_getTcpPort (mbusHdl));
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	open master protocol

			Opens connection to Modbus TCP slave, using the current host name.

		    \param		none
		    \retval		OK all things worked fine
		    \retval			!= OK something failed, this may be caused 
						if communication line is not available, 
						or wrongly selected
		 */
		 /*-------------------------------------------------------------------------*/
		public int openProtocol ()
		{
		   	// Uses whatever fHostName holds, including a value set through the hostName property
		   	// after construction.
		   	return (mbusMaster_openTcpProtocol (mbusHdl, fHostName));
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	open master protocol

			Opens connection to Modbus TCP slave.

			\param		hostName	Hostname of Modbus TCP slave

			\retval		OK all things worked fine
		    \retval			!= OK something failed, this may be caused 
						if communication line is not available, 
						or wrongly selected
		 */
		 /*-------------------------------------------------------------------------*/
		public int openProtocol (string hostName)
		{
		   	// The host is kept even if opening fails, so a later openProtocol() retries the same
		   	// host.
		   	fHostName = hostName;
		   	return (mbusMaster_openTcpProtocol (mbusHdl, fHostName));
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	open master protocol

			Opens connection to Modbus TCP slave.

			\param		hostName	Hostname of Modbus TCP slave
			\param		portNo		Tcp Port number

			\retval		OK all things worked fine
		    \retval			!= OK something failed, this may be caused 
						if communication line is not available, 
						or wrongly selected
		 */
		 /*-------------------------------------------------------------------------*/
		public int openProtocol (string hostName, short portNo)
		{
			fHostName = hostName;
		   	// The port result is not checked; only the open result is returned.
		   	setPort (portNo);
		   	return (mbusMaster_openTcpProtocol (mbusHdl, fHostName));
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	set tcp port number

			Set the tcp port number. 
			This function redirects the protocol to the new port.

		    \param		portNo		Tcp port, to which the protocol object connects

		    \retval		ERROR_OK	all things worked fine
			\retval		!= ERROR_OK	something failed

		 */
		 /*-------------------------------------------------------------------------*/
		public int setPort (short portNo)
		{
			// Zero-based status code from the native call is passed straight back to the caller.
			return ( mbusMaster_setTcpPort (mbusHdl, portNo));
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	property hostName

			Read or write the Modbus TCP slaves host name. Set operations affect only
			fields and not the actual protocol object. Set the TCP port with the
			'setPort (short portNo)' method
		 */
		 /*-------------------------------------------------------------------------*/
		public string hostName
		{
		   	get {
		      	return (fHostName);
		   	}
		   	// Changes only the field; it takes effect on the next openProtocol call, not on an
		   	// open connection.
		   	set {
		     	fHostName = value;
		   	}
		}

		/*-------------------------------------------------------------------------*/
		/*! \brief	 property port

			Read actual port number of protocol object.
			Set port number of protocol object.
		 */
		 /*-------------------------------------------------------------------------*/
		public short port
		{
		    get {
		      	return (getPort ());
		    }
		    // Unlike hostName, setting the port updates the native object immediately, and the
		    // status code is discarded.
		    set {
		      	setPort (value);
		    }
		}
	}	
}
