using System.Runtime.InteropServices;
using System;



namespace DorlaTra.Modbus
{
    /// <summary>
    /// Base for master protocols that wrap one native protocol handle. Every public call passes
    /// mbusHdl to libmbusmaster.dll, so a subclass constructor must assign that handle before any
    /// I/O is done.
    /// </summary>
    public abstract class MbusMasterFunctions
    {
        /// <summary>
        /// Cached state of the float word order. The native library exposes no getter for it, so
        /// the swappedFloats property reads this field instead of querying the DLL.
        /// </summary>
        private bool fSwapFloats;
        /// <summary>
        /// Cached state of the integer byte order, returned by bigEndianInts. It is only updated
        /// through setBigEndianInts. Calling configureBigEndianInts or configureLittleEndianInts
        /// directly leaves it unchanged.
        /// </summary>
        private bool fSwapInts;
        /// <summary>
        /// Native protocol instance, owned by this object and released in the finalizer. It stays
        /// IntPtr.Zero until a derived constructor fills it, and the finalizer tests for exactly
        /// that value.
        /// </summary>
        protected IntPtr mbusHdl;

        /// <summary>
        /// Releases the native instance. Only the finalizer calls it, so there is no explicit
        /// dispose path.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        static extern void mbusMaster_destroyProtocol(IntPtr mbusHdl);
        /// <summary>
        /// LoadLibrary entry on Windows CE, where it lives in coredll.dll. On desktop Windows this
        /// import cannot resolve, so any call to it is wrapped in try/catch.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibraryCE(String dllName);
        /// <summary>
        /// LoadLibrary entry on desktop Windows, in kernel32.dll. On Windows CE this import fails,
        /// which is why the constructor tries both and catches the failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibraryWin32(String dllName);

        [DllImport("libmbusmaster.dll")]
        unsafe static extern void mbusMaster_closeProtocol(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern void mbusMaster_configureBigEndianInts(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern void mbusMaster_configureIeeeFloats(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern void mbusMaster_configureLittleEndianInts(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern void mbusMaster_configureSwappedFloats(IntPtr mbusHdl);
        /// <summary>
        /// The coil values are passed as an int array with one element per coil, holding 0 or 1.
        /// refCnt is the number of coils, not the number of bytes.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_forceMultipleCoils(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArr, int refCnt);
        /// <summary>
        /// Returns a pointer to a native string. getPackageVersion reads it as UTF-16, so the DLL
        /// must supply a wide string.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        unsafe static extern IntPtr mbusMaster_getPackageVersion();
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_getPollDelay(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_getRetryCnt(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_getSuccessCounter(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_getTimeout(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_getTotalCounter(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_isOpen(IntPtr mbusHdl);
        /// <summary>
        /// The masks are signed 16-bit values. A mask with the top bit set has to be given as a
        /// negative short, for example 0xFF00 is -256.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_maskWriteRegister(IntPtr mbusHdl, int slaveAddr, int reg, short andMask, short orMask); 
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readCoils(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        /// <summary>
        /// statusByte is passed by reference, so the native call writes the status straight into
        /// the caller's variable.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readExceptionStatus(IntPtr mbusHdl, int slaveAddr, ref byte statusByte);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readInputDiscretes(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readInputFloats(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] float[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readInputLongInts(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readInputMod10000(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readInputRegisters(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In,Out] Int16[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readMultipleFloats(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] float[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readMultipleLongInts(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readMultipleMod10000(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readMultipleRegisters(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] short[] refArrPtr, int refCnt);
        /// <summary>
        /// readArr is marked Out only and writeArr In only. Contents written into readArr
        /// beforehand are not marshalled to native code, and writeArr is not copied back.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_readWriteRegisters(IntPtr mbusHdl, int slaveAddr, int readRef,
            [Out] short[] readArr, int readCnt, int writeRef, [In] short[] writeArr, int writeCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern void mbusMaster_resetSuccessCounter(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern void mbusMaster_resetTotalCounter(IntPtr mbusHdl);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_setPollDelay(IntPtr mbusHdl, int pollDelay);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_setRetryCnt(IntPtr mbusHdl, int retryCnt);
        /// <summary>
        /// This is the only import declared public, so callers can reach the native setter directly
        /// with any handle, bypassing the wrapper.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        unsafe static public extern int mbusMaster_setTimeout(IntPtr mbusHdl, int timeOut);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_writeCoil(IntPtr mbusHdl, int slaveAddr, int bit, int bitVal);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_writeMultipleFloats(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] float[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_writeMultipleLongInts(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_writeMultipleMod10000(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] int[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_writeMultipleRegisters(IntPtr mbusHdl, int slaveAddr, int startRef,
            [In, Out] Int16[] refArrPtr, int refCnt);
        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_writeSingleRegister(IntPtr mbusHdl, int slaveAddr, int reg, short regVal);

        /// <summary>
        /// Protected because only a concrete protocol class can create the native handle. This
        /// constructor only checks that the DLL can be loaded. It then applies the default settings
        /// through the properties.
        /// </summary>
        protected MbusMasterFunctions()
        {
            IntPtr h;
            // The desktop loader is tried first. If coredll.dll entry points are missing (desktop)
            // or kernel32 is missing (CE), the resulting exception is caught and treated as a
            // failed load.
            try
            {
                h = LoadLibraryWin32("libmbusmaster.dll");
            }
            catch (Exception e)
            {
                h = IntPtr.Zero;
            }
            // The CE loader runs only when the desktop attempt gave no handle. On desktop, the
            // successful handle therefore skips the coredll call entirely.
            try
            {
                if (IntPtr.Zero.Equals(h))
                    h = LoadLibraryCE("libmbusmaster.dll");
            }
            catch (Exception e)
            {
                h = IntPtr.Zero;
            }
            // Failing fast here gives a readable message. Without it, the first DllImport call
            // would throw a DllNotFoundException later. The library handle is never freed; it only
            // serves as a presence check.
            if (IntPtr.Zero.Equals(h))
                throw new Exception("Native DLL libmbusmaster.dll is missing!\r\nPlease deploy the DLL file into the same directory as mbusmaster.net.dll.");
            // These property setters call into the native library with whatever mbusHdl holds at
            // this point. The base constructor runs before the derived one assigns the handle.
            timeout = 1000; // setting a default value, may be changed by user
            retryCnt = 0;
            pollDelay = 0;
            // This goes through setSwappedFloats, so fSwapFloats becomes false and
            // configureIeeeFloats is called.
            swappedFloats = false;
            // This goes through setBigEndianInts, so fSwapInts becomes false and
            // configureLittleEndianInts is called.
            bigEndianInts = false;
        }


        /// <summary>
        /// The only place the native instance is destroyed. It runs on the finalizer thread at an
        /// unspecified time after the object becomes unreachable, so closeProtocol should be called
        /// first to release the port promptly.
        /// </summary>
        ~MbusMasterFunctions()
        {
            // A zero handle means the derived constructor never obtained one, for example after
            // the OutOfMemoryException in MbusRtuMasterProtocol. Destroy is skipped in that case.
            if (!mbusHdl.Equals(IntPtr.Zero))
            {
                mbusMaster_destroyProtocol(mbusHdl);
            }
        }
        /// <summary>
        /// Execute protocol specific close function. Usually this is used to close a socket or port.
        /// </summary>
        public void closeProtocol()
        {
            mbusMaster_closeProtocol(mbusHdl);
        }

        /// <summary>
        /// Read 16 bit signed integers in big endian byte order (this is the native byte order of Modbus)
        /// </summary>
        public void configureBigEndianInts()
        {
            mbusMaster_configureBigEndianInts(mbusHdl);
        }

        /// <summary>
        /// Read IEEE standard floating point numbers (this is the native floating point type of the CLR)
        /// </summary>
        public void configureIeeeFloats()
        {
            mbusMaster_configureIeeeFloats(mbusHdl);
        }

        /// <summary>
        /// Read 32 bit signed integers in little endian byte order (e.g. DirectLOGIC PLCs)
        /// </summary>
        public void configureLittleEndianInts()
        {
            mbusMaster_configureLittleEndianInts(mbusHdl);
        }

        /// <summary>
        /// Read word swapped floating point numbers (e.g. DirectLOGIC PLCs)
        /// </summary>
        public void configureSwappedFloats()
        {
            mbusMaster_configureSwappedFloats(mbusHdl);
        }

        /// <summary>
        /// Write multiple coils from a bool array. For single bit access, also writeCoil() can be used.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="bitArr">Bit data</param>
        /// <returns>Number of coils that were written to the Modbus server.</returns>
        public int forceMultipleCoils(int slaveAddr, int startRef, bool[] bitArr)
        {
            // The native side expects ints rather than bools, so each coil is copied as 1 or 0.
            // The coil count equals the array length, so an empty array writes zero coils.
            int[] refArr = new int[bitArr.Length];
            for (int i = 0; i < refArr.Length; i++)
            {
                if (bitArr[i])
                    refArr[i] = 1;
                else
                    refArr[i] = 0;
            }
            return mbusMaster_forceMultipleCoils(mbusHdl, slaveAddr, startRef, refArr, bitArr.Length);
        }

        /// <summary>
        /// Write multiple coils from a bool array. For single bit access, also writeCoil() can be used. This method allows
        /// to specify the number of coils to write.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="bitArr">Bit data</param>
        /// <param name="numCoils">Number of coils to write</param>
        /// <returns>Number of coils that were written to the Modbus server</returns>
        public int forceMultipleCoils(int slaveAddr, int startRef, bool[] bitArr, int numCoils)
        {
            // The temporary array is sized to the full input, but only the first i entries are
            // filled and sent.
            int[] refArr = new int[bitArr.Length];
            // The count is clamped to the array length so native code never reads past refArr. For
            // example, numCoils 20 with 8 bools sends 8. A negative numCoils is passed through
            // unchanged.
            int i = numCoils;
            if (i > bitArr.Length)
                i = bitArr.Length;
            for (int j = 0; j < i; j++)
            {
                if (bitArr[j])
                    refArr[j] = 1;
                else
                    refArr[j] = 0;
            }
            return mbusMaster_forceMultipleCoils(mbusHdl, slaveAddr, startRef, refArr, i);
        }

        /// <summary>
        /// Internal version number of libmbusmaster.dll. This can be used to determine compatibility issues.
        /// </summary>
        /// <returns>System.String for version number.</returns>
        static public string getPackageVersion()
        {
            // Static because the version is a library-wide value that needs no protocol handle.
            return Marshal.PtrToStringUni(mbusMaster_getPackageVersion());
        }

        /// <summary>
        /// Query the current value for poll delay. This is usually only used for debug purposes.
        /// </summary>
        /// <returns>Poll delay in milliseconds</returns>
        public int getPollDelay()
        {
            return mbusMaster_getPollDelay(mbusHdl);
        }

        /// <summary>
        /// Query the current retry count
        /// </summary>
        /// <returns>Number of automatic retries in case of a network timeout</returns>
        public int getRetryCnt()
        {
            return mbusMaster_getRetryCnt(mbusHdl);
        }

        /// <summary>
        /// The Master object maintains a counter of successful requests. Big numbers indicate good quality connections while
        ///	small numbers mean the opposite. This information may be shown to the user via a graph bar or some kind of user interface.
        /// </summary>
        /// <returns>Count</returns>
        public int getSuccessCounter()
        {
            return mbusMaster_getSuccessCounter(mbusHdl);
        }

        /// <summary>
        /// Network timeout. This determines when the Master object gives up when a requested slave device cannot be reached or doesn't
        /// answer in a timely fashion.
        /// </summary>
        /// <returns>Timeout in milliseconds</returns>
        public int getTimeout()
        {
            return mbusMaster_getTimeout(mbusHdl);
        }

        /// <summary>
        /// The Master object maintains a counter of total access attempts. Big numbers indicate many access and probably good
        /// reliability if compared to the success counter. Small numbers indicate few accesses (all fault-free).
        /// </summary>
        /// <returns>Number of accesses</returns>
        public int getTotalCounter()
        {
            return mbusMaster_getTotalCounter(mbusHdl);
        }

        /// <summary>
        /// Query open state of protocol
        /// </summary>
        /// <returns>true when transport is open or false</returns>
        public bool isOpen()
        {
            // Only the exact value 1 counts as open. Any other native result, including error
            // codes, maps to false.
            return (1 == mbusMaster_isOpen(mbusHdl));
        }

        /// <summary>
        /// Implements the Modbus/TCP Mask Write Register protocol service. The purpose of the service is to allow safe modifications 
        /// of registers using multiple network nodes. 
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="regAddr">Target address on Modbus server</param>
        /// <param name="andMask">Bits cleared in the destination are also cleared in the result</param>
        /// <param name="orMask">Bits set in the destination are also set in the result</param>
        /// <returns>-1 on failure, 0 on success</returns>
        public int maskWriteRegister(int slaveAddr, int regAddr, Int16 andMask, Int16 orMask)
        {
            // Thin pass-through. The result is the native return code, documented as -1 or 0.
            return mbusMaster_maskWriteRegister(mbusHdl, slaveAddr, regAddr, andMask, orMask);
        }

        /// <summary>
        /// Reads coils into a bool array.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="bitArr">Bit data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readCoils(int slaveAddr, int startRef, bool[] bitArr)
        {
            // Reads go into an int buffer first and are then converted into the caller's array.
            int[] refArr = new int[bitArr.Length];
            int res = mbusMaster_readCoils(mbusHdl, slaveAddr, startRef, refArr, bitArr.Length);
            // The bool array is only overwritten when the read succeeded, so on failure it keeps
            // its values.
            for (int i = 0; res == BusProtocolErrors.FTALK_SUCCESS && i < bitArr.Length; i++)
            {
                // Only the value 1 maps to true. Any other value the native side leaves in the
                // buffer reads as false.
                bitArr[i] = (refArr[i] == 1);
            }
            return res;
        }

        /// <summary>
        /// Reads coils into a bool array. This method allows to specify the number of coils to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="bitArr">Bit data</param>
        /// <param name="numCoils">Number of coils to read into the array</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readCoils(int slaveAddr, int startRef, bool[] bitArr, int numCoils)
        {
            // The same clamp as in forceMultipleCoils. numCoils larger than the array is cut to
            // bitArr.Length, and elements past the count keep their previous values.
            int[] refArr = new int[bitArr.Length];
            int i = numCoils;
            if (i > bitArr.Length)
                i = bitArr.Length;
            int res = mbusMaster_readCoils(mbusHdl, slaveAddr, startRef, refArr, i);
            // Only the first i elements are converted, so the tail of bitArr is untouched. On
            // failure none are.
            for (int j = 0; res == BusProtocolErrors.FTALK_SUCCESS && j < i; j++)
            {
                bitArr[j] = (refArr[j] == 1);
            }
            return res;
        }

        /// <summary>
        /// Read eight status bits according to Modbus serial line specifications. Not available in Modbus / TCP.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="statusByte">Refer to the Modbus serial line specifications.</param>
        /// <returns>On failure -1. On success 0.</returns>
        public int readExceptionStatus(int slaveAddr, ref byte statusByte)
        {
            // The byte is written directly into the caller's variable by reference, with no
            // intermediate copy in this wrapper.
            return mbusMaster_readExceptionStatus(mbusHdl, slaveAddr, ref statusByte);
        }

        /// <summary>
        /// Read discrete input status bits into a bool array
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="bitArr">Bit data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputDiscretes(int slaveAddr, int startRef, bool[] bitArr)
        {
            // Same buffering as readCoils. After a successful call, every element is set from
            // refArr.
            int[] refArr = new int[bitArr.Length];
            int res = mbusMaster_readInputDiscretes(mbusHdl, slaveAddr, startRef, refArr, bitArr.Length);
            for (int i = 0; res == BusProtocolErrors.FTALK_SUCCESS && i < bitArr.Length; i++)
            {
                bitArr[i] = (refArr[i] == 1);
            }
            return res;
        }

        /// <summary>
        /// Read discrete input status bits into a bool array. This method allows to specify the number of discrete inputs to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="bitArr">Bit data</param>
        /// <param name="numDiscretes">Number of discrete inputs to read into the array</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputDiscretes(int slaveAddr, int startRef, bool[] bitArr, int numDiscretes)
        {
            // Same clamp as readCoils. numDiscretes above the array length is cut to the length.
            int[] refArr = new int[bitArr.Length];
            int i = numDiscretes;
            if (i > bitArr.Length)
                i = bitArr.Length;
            int res = mbusMaster_readInputDiscretes(mbusHdl, slaveAddr, startRef, refArr, i);
            // Only the first i elements are rewritten, and only on success. Each becomes true
            // only when the native value is 1.
            for (int j = 0; res == BusProtocolErrors.FTALK_SUCCESS && j < i; j++)
            {
                bitArr[j] = (refArr[j] == 1);
            }
            return res;
        }

        /// <summary>
        /// Read input registers into floating point types. By default the system native (IEEE) floating point format is used
        /// for conversion. But some peers may use proprietary formats which can also be converted when configureIeeeFloats() or 
        /// configureSwappedFloats() are called.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="float32Arr">Float data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputFloats(int slaveAddr, int startRef, float[] float32Arr)
        {
            // The float array is passed directly and filled in place by marshalling, so its length
            // is used as the count.
            return mbusMaster_readInputFloats(mbusHdl, slaveAddr, startRef, float32Arr, float32Arr.Length);
        }

        /// <summary>
        /// Read input registers into floating point types. By default the system native (IEEE) floating point format is used
        /// for conversion. But some peers may use proprietary formats which can also be converted when configureIeeeFloats() or 
        /// configureSwappedFloats() are called. This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="float32Arr">Float data</param>
        /// <param name="numRegs">Number of input registers to access (32 bit float = 2 input registers) per float variable.</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputFloats(int slaveAddr, int startRef, float[] float32Arr, int numRegs)
        {
            // The count is clamped to the array length in floats. The value passed is an element
            // count, not a register count, even though the parameter is named numRegs.
            if (numRegs > float32Arr.Length)
                return mbusMaster_readInputFloats(mbusHdl, slaveAddr, startRef, float32Arr, float32Arr.Length);
            return mbusMaster_readInputFloats(mbusHdl, slaveAddr, startRef, float32Arr, numRegs);
        }

        /// <summary>
        /// Read input registers into 32 bit signed integer types. By default the system native (Intel) integer format is used
        /// for conversion. But some peers may use different formats which can also be converted when configureBigEndianInts() or 
        /// configureLittleEndiaanInts() are called.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputLongInts(int slaveAddr, int startRef, int[] int32Arr)
        {
            return mbusMaster_readInputLongInts(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
        }


        /// <summary>
        /// Read input registers into 32 bit signed integer types. By default the system native (Intel) integer format is used
        /// for conversion. But some peers may use different formats which can also be converted when configureBigEndianInts() or 
        /// configureLittleEndiaanInts() are called. This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <param name="numRegs">Number of input registers to access (32 bit integer = 2 input registers) per integer variable.</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputLongInts(int slaveAddr, int startRef, int[] int32Arr, int numRegs)
        {
            // Clamped to the number of ints the array holds. The native count refers to 32-bit
            // values, each spanning two registers.
            if (numRegs > int32Arr.Length)
                return mbusMaster_readInputLongInts(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
            return mbusMaster_readInputLongInts(mbusHdl, slaveAddr, startRef, int32Arr, numRegs);
        }

        /// <summary>
        /// Modbus Plus numbers come in a fixed point format with four fraction digits. The Modbus Plus error code 
        /// for invalid numbers is also converted to NaN. To circumvent special shifting and conversion operations 
        /// on the application level of a program using this library, unscaled and signed 32 bit integers are 
        /// transferred between the master and slave. If 4 fraction digits are not enough for this special purpose, 
        /// the Modbus traffic will still be transmitted correctly if the number of input registers to read is adjusted 
        /// accordingly.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputMod10000(int slaveAddr, int startRef, int[] int32Arr)
        {
            // Results arrive as unscaled signed 32-bit integers. A reading of 1.2345 in
            // four-fraction-digit format appears here as 12345.
            return mbusMaster_readInputMod10000(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
        }

        /// <summary>
        /// Modbus Plus numbers come in a fixed point format with four fraction digits. The Modbus Plus error code 
        /// for invalid numbers is also converted to NaN. To circumvent special shifting and conversion operations 
        /// on the application level of a program using this library, unscaled and signed 32 bit integers are 
        /// transferred between the master and slave. If 4 fraction digits are not enough for this special purpose, 
        /// the Modbus traffic will still be transmitted correctly if the number of input registers to read is adjusted 
        /// accordingly.
        /// 
        /// This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <param name="numRegs">Number of input registers to access (32 bit integer = 2 input registers) per Mod10000 variable.</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputMod10000(int slaveAddr, int startRef, int[] int32Arr, int numRegs)
        {
            // Clamped to the array length, which keeps native writes inside int32Arr. Smaller
            // values read only a prefix of the array.
            if (numRegs > int32Arr.Length)
                return mbusMaster_readInputMod10000(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
            return mbusMaster_readInputMod10000(mbusHdl, slaveAddr, startRef, int32Arr, numRegs);
        }

        /// <summary>
        /// Read input registers from the Modbus server into 16 bit integer register data.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="regArr">Register data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputRegisters(int slaveAddr, int startRef, Int16[] regArr)
        {
            // For 16-bit registers the element count and register count are the same, so Length is
            // the register count.
            return mbusMaster_readInputRegisters(mbusHdl, slaveAddr, startRef, regArr, regArr.Length);
        }

        /// <summary>
        /// Read input registers from the Modbus server into 16 bit integer register data.
        /// 
        /// This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="regArr">Register data</param>
        /// <param name="numRegs">Number of registers to read (max is array dimension)</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readInputRegisters(int slaveAddr, int startRef, Int16[] regArr, int numRegs)
        {
            // numRegs above the array length reads regArr.Length registers. Anything smaller reads
            // only that many, leaving the rest of regArr as it was.
            if (numRegs > regArr.Length)
                return mbusMaster_readInputRegisters(mbusHdl, slaveAddr, startRef, regArr, regArr.Length);
            return mbusMaster_readInputRegisters(mbusHdl, slaveAddr, startRef, regArr, numRegs);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for reading from floating point types. By default the system native (IEEE) 
        /// floating point format is used for conversion. But some peers may use proprietary formats which can also be converted 
        /// when configureIeeeFloats() or configureSwappedFloats() are called.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="float32Arr">Floating point data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleFloats(int slaveAddr, int startRef, float[] float32Arr)
        {
            // One float per array element. For example, 4 floats cover 8 consecutive holding
            // registers starting at startRef.
            return mbusMaster_readMultipleFloats(mbusHdl, slaveAddr, startRef, float32Arr, float32Arr.Length);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for reading from floating point types. By default the system native (IEEE) 
        /// floating point format is used for conversion. But some peers may use proprietary formats which can also be converted 
        /// when configureIeeeFloats() or configureSwappedFloats() are called. This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="float32Arr">Floating point data</param>
        /// <param name="numRegs">Number of registers to access (32 bit float = 2 registers) per float variable.</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleFloats(int slaveAddr, int startRef, float[] float32Arr, int numRegs)
        {
            // Clamped to the number of floats in the array, not to registers.
            if (numRegs > float32Arr.Length)
                return mbusMaster_readMultipleFloats(mbusHdl, slaveAddr, startRef, float32Arr, float32Arr.Length);
            return mbusMaster_readMultipleFloats(mbusHdl, slaveAddr, startRef, float32Arr, numRegs);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for reading from 32 bit integer types. By default the system native (Intel) 
        /// integer format is used for conversion. But some peers may use proprietary formats which can also be converted when 
        /// configureBigEndianInts() or configureLittleEndiaanInts() are called.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleLongInts(int slaveAddr, int startRef, int[] int32Arr)
        {
            // One int per element, each built from two registers in the configured byte order.
            return mbusMaster_readMultipleLongInts(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for reading from 32 bit integer types. If more than one 32 bit integer
        /// is read, the user should take care of byte ordering in the Modbus server (native) param and in the byte order 
        /// that is to be used by this object. By default the system native (Intel) integer format is used for conversion. 
        /// But some peers may use proprietary formats which can also be converted when configureBigEndianInts() or 
        /// configureLittleEndiaanInts() are called.
        /// 
        /// This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <param name="numRegs">Number of registers to access (32 bit integer = 2 registers) per integer variable.</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleLongInts(int slaveAddr, int startRef, int[] int32Arr, int numRegs)
        {
            // Clamped to the array length in ints so native code never writes past int32Arr.
            if (numRegs > int32Arr.Length)
                return mbusMaster_readMultipleLongInts(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
            return mbusMaster_readMultipleLongInts(mbusHdl, slaveAddr, startRef, int32Arr, numRegs);
        }

        /// <summary>
        /// Modbus Plus numbers come in a fixed point format with four fraction digits. The Modbus Plus error code 
        /// for invalid numbers is also converted to NaN. To circumvent special shifting and conversion operations 
        /// on the application level of a program using this library, unscaled and signed 32 bit integers are 
        /// transferred between the master and slave. If 4 fraction digits are not enough for this special purpose, 
        /// the Modbus traffic will still be transmitted correctly if the number of registers to read is adjusted 
        /// accordingly.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleMod10000(int slaveAddr, int startRef, int[] int32Arr)
        {
            // Unscaled fixed-point values. The caller divides by 10000 to get the real number, so
            // 12345 means 1.2345.
            return mbusMaster_readMultipleMod10000(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
        }

        /// <summary>
        /// Modbus Plus numbers come in a fixed point format with four fraction digits. The Modbus Plus error code 
        /// for invalid numbers is also converted to NaN. To circumvent special shifting and conversion operations 
        /// on the application level of a program using this library, unscaled and signed 32 bit integers are 
        /// transferred between the master and slave. If 4 fraction digits are not enough for this special purpose, 
        /// the Modbus traffic will still be transmitted correctly if the number of registers to read is adjusted 
        /// accordingly.
        /// 
        /// This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="int32Arr">Integer data</param>
        /// <param name="numRegs">Number of registers to access (32 bit Mod10000 = 2 registers) per Mod10000 variable.</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleMod10000(int slaveAddr, int startRef, int[] int32Arr, int numRegs)
        {
            // Clamped to the array length, so an oversized count reads exactly int32Arr.Length
            // values.
            if (numRegs > int32Arr.Length)
                return mbusMaster_readMultipleMod10000(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
            return mbusMaster_readMultipleMod10000(mbusHdl, slaveAddr, startRef, int32Arr, numRegs);
        }

        /// <summary>
        /// Implements the function that reads holding registers from a Modbus server into 16 bit integer register data.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="regArr">Register data</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleRegisters(int slaveAddr, int startRef, Int16[] regArr)
        {
            // Reads as many holding registers as regArr holds. An empty array sends a count of
            // zero.
            return mbusMaster_readMultipleRegisters(mbusHdl, slaveAddr, startRef, regArr, regArr.Length);
        }

        /// <summary>
        /// Implements the function that reads holding registers from a Modbus server into 16 bit integer register data.
        /// 
        /// This method allows to specify the number of registers to read.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Source address on Modbus server</param>
        /// <param name="regArr">Register data</param>
        /// <param name="numRegs">Number of registers to read (max is array dimension)</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readMultipleRegisters(int slaveAddr, int startRef, Int16[] regArr, int numRegs)
        {
            // The clamp keeps the native fill inside regArr.
            if (numRegs > regArr.Length)
                return mbusMaster_readMultipleRegisters(mbusHdl, slaveAddr, startRef, regArr, regArr.Length);
            return mbusMaster_readMultipleRegisters(mbusHdl, slaveAddr, startRef, regArr, numRegs);
        }

        /// <summary>
        /// This implements the Modbus function code 0x17 "Read/Write 4X Registers". This function code encompasses the Write 
        /// and the Read access in one transaction. Any combination of up to 121 4X registers can be written and read with this 
        /// function code. The length of the Read transfer can be different from the Write transfer. All bytes in a word are 
        /// transferred in little endian order that is the default in this library.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="readRef">Source address on Modbus server</param>
        /// <param name="readArr">Returned data</param>
        /// <param name="writeRef">Target address on Modbus server</param>
        /// <param name="writeArr">Data to write</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readWriteRegisters(int slaveAddr, int readRef, Int16[] readArr, int writeRef, Int16[] writeArr)
        {
            // Both counts come from the array lengths, so the arrays must be sized exactly to the
            // intended read and write lengths.
            return mbusMaster_readWriteRegisters(mbusHdl, slaveAddr, readRef, readArr, readArr.Length, writeRef, writeArr, writeArr.Length);
        }

        /// <summary>
        /// This implements the Modbus function code 0x17 "Read/Write 4X Registers". This function code encompasses the Write 
        /// and the Read access in one transaction. Any combination of up to 121 4X registers can be written and read with this 
        /// function code. The length of the Read transfer can be different from the Write transfer. All bytes in a word are 
        /// transferred in little endian order that is the default in this library.
        /// 
        /// This method allows to specify the number of registers to read and write.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="readRef">Source address on Modbus server</param>
        /// <param name="readArr">Returned data</param>
        /// <param name="readCnt">Number of registers to read (max is array dimension)</param>
        /// <param name="writeRef">Target address on Modbus server</param>
        /// <param name="writeArr">Data to write</param>
        /// <param name="writeCnt">Number of registers to write (max is array dimension)</param>
        /// <returns>On failure -1 is returned and the elements of the array remain unchanged. On success the requested number of 
        /// array elements is filled with values read from the server.</returns>
        public int readWriteRegisters(int slaveAddr, int readRef, Int16[] readArr, int readCnt, int writeRef, Int16[] writeArr, int writeCnt)
        {
            // The read and write counts are clamped independently. Each may be smaller than its
            // array, for example readCnt 4 of 10 and writeCnt 2 of 2.
            int rCnt;
            int wCnt;
            if (readCnt > readArr.Length)
                rCnt = readArr.Length;
            else
                rCnt = readCnt;
            if (writeCnt > writeArr.Length)
                wCnt = writeArr.Length;
            else
                wCnt = writeCnt;
            // Negative counts are not clamped and are passed through as given.
            return mbusMaster_readWriteRegisters(mbusHdl, slaveAddr, readRef, readArr, rCnt, writeRef, writeArr, wCnt);
        }

        /// <summary>
        /// Reset the success counter for protocol specific activity analysis.
        /// </summary>
        public void resetSuccessCounter()
        {
            mbusMaster_resetSuccessCounter(mbusHdl);
        }

        /// <summary>
        /// Reset the total counter for protocol specific activity analysis.
        /// </summary>
        public void resetTotalCounter()
        {
            mbusMaster_resetTotalCounter(mbusHdl);
        }

        /// <summary>
        /// Keeps the cached flag and the native configuration in step. The flag is set first, so
        /// the getter reflects the request even though the native calls return nothing to check.
        /// </summary>
        private void setBigEndianInts(bool val)	// Only public as property
        {
            fSwapInts = val;
            // false selects little endian ints, not the library's default.
            if (val)
                configureBigEndianInts();
            else
                configureLittleEndianInts();
        }

        /// <summary>
        /// Set new value for poll delay.
        /// </summary>
        /// <param name="pollDelay">New value for poll delay</param>
        /// <returns>The original return value is rarely used. In fact the function is always successfull. Errors may
        /// only occur when the library is mixed with an older program.</returns>
        public int setPollDelay(int pollDelay)
        {
            // The native result is discarded and 0 is always returned. Callers cannot detect a
            // failed setPollDelay through this value.
            int lres = 0;
            mbusMaster_setPollDelay(mbusHdl, pollDelay);
            return lres;
        }

        /// <summary>
        /// Set new value for retry count.
        /// </summary>
        /// <param name="retryCnt">New value for retry count</param>
        /// <returns>0 on success, else -1</returns>
        public int setRetryCnt(int retryCnt)
        {
            // Unlike setPollDelay, the native result is passed back unchanged.
            return mbusMaster_setRetryCnt(mbusHdl, retryCnt);
        }

        /// <summary>
        /// Companion to setBigEndianInts. The cache is updated before the native call, and false
        /// selects IEEE floats.
        /// </summary>
        private void setSwappedFloats(bool value)   // only public as property
        {
            fSwapFloats = value;
            if (value)
                configureSwappedFloats();
            else
                configureIeeeFloats();
        }

        /// <summary>
        /// Set new value for network timeout.
        /// </summary>
        /// <param name="timeOut">New value for timeout</param>
        /// <returns>0 on success, else -1</returns>
        public int setTimeout(int timeOut)
        {
            // The native result is returned as is. The timeout getter reads back from the DLL
            // rather than from a cached field.
            return mbusMaster_setTimeout(mbusHdl, timeOut);
        }

        /// <summary>
        /// This implements the Modbus function code 05 "Force Single Coil".
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="bitAddr">Target address on Modbus server</param>
        /// <param name="bitVal">The content of the addressed bit will be set to this value</param>
        /// <returns>On failure -1 is returned and the bit will remain in its original state. On success the
        /// requested bit will be set to the desired value.</returns>
        public int writeCoil(int slaveAddr, int bitAddr, bool bitVal)
        {
            // The native call takes the coil state as an int, so the bool is mapped to 1 or 0.
            int val;
            if (bitVal)
                val = 1;
            else
                val = 0;
            return mbusMaster_writeCoil(mbusHdl, slaveAddr, bitAddr, val);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for writing to floating point types. By default the system native 
        /// (IEEE) floating point format is used for conversion. But some peers may use proprietary formats which can 
        /// also be converted when configureIeeeFloats() or configureSwappedFloats() are called.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="float32Arr">Floating point data to write</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleFloats(int slaveAddr, int startRef, float[] float32Arr)
        {
            // Writes every element in the array. Each float takes two registers in the configured
            // word order.
            return mbusMaster_writeMultipleFloats(mbusHdl, slaveAddr, startRef, float32Arr, float32Arr.Length);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for writing to floating point types. By default the system native 
        /// (IEEE) floating point format is used for conversion. But some peers may use proprietary formats which can 
        /// also be converted when configureIeeeFloats() or configureSwappedFloats() are called. This method allows to specify the 
        /// number of registers to write.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="float32Arr">Floating point data to write</param>
        /// <param name="numRegs">Number of registers to access (32 bit float = 2 registers) per float variable.</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleFloats(int slaveAddr, int startRef, float[] float32Arr, int numRegs)
        {
            // Clamped to the array length, so an oversized numRegs cannot make native code read
            // past float32Arr.
            if (numRegs > float32Arr.Length)
                return mbusMaster_writeMultipleFloats(mbusHdl, slaveAddr, startRef, float32Arr, float32Arr.Length);
            return mbusMaster_writeMultipleFloats(mbusHdl, slaveAddr, startRef, float32Arr, numRegs);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for writing to 32 bit integer types. By default the system native (Intel) 
        /// integer format is used for conversion. But some peers may use proprietary formats which can also be converted when 
        /// configureBigEndianInts() or configureLittleEndiaanInts() are called.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="int32Arr">Integer data to write</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleLongInts(int slaveAddr, int startRef, int[] int32Arr)
        {
            // Writes all ints in the array, each as two registers.
            return mbusMaster_writeMultipleLongInts(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
        }

        /// <summary>
        /// Modbus / TCP defines protocol functions for writing to 32 bit integer types. By default the system native (Intel) 
        /// integer format is used for conversion. But some peers may use proprietary formats which can also be converted when 
        /// configureBigEndianInts() or configureLittleEndiaanInts() are called. This method allows to specify the number of 
        /// registers to write.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="int32Arr">Integer data to write</param>
        /// <param name="numRegs">Number of registers to access (32 bit integer = 2 registers) per integer variable.</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleLongInts(int slaveAddr, int startRef, int[] int32Arr, int numRegs)
        {
            // Clamped to the element count of int32Arr.
            if (numRegs > int32Arr.Length)
                return mbusMaster_writeMultipleLongInts(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
            return mbusMaster_writeMultipleLongInts(mbusHdl, slaveAddr, startRef, int32Arr, numRegs);
        }

        /// <summary>
        /// Modbus Plus numbers come in a fixed point format with four fraction digits. The Modbus Plus error code 
        /// for invalid numbers is also converted to NaN. To circumvent special shifting and conversion operations 
        /// on the application level of a program using this library, unscaled and signed 32 bit integers are 
        /// transferred between the master and slave. If 4 fraction digits are not enough for this special purpose, 
        /// the Modbus traffic will still be transmitted correctly if the number of registers to read is adjusted 
        /// accordingly.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="int32Arr">Integer data to write</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleMod10000(int slaveAddr, int startRef, int[] int32Arr)
        {
            // Values are sent unscaled. To write 1.2345, pass 12345.
            return mbusMaster_writeMultipleMod10000(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
        }

        /// <summary>
        /// Modbus Plus numbers come in a fixed point format with four fraction digits. The Modbus Plus error code 
        /// for invalid numbers is also converted to NaN. To circumvent special shifting and conversion operations 
        /// on the application level of a program using this library, unscaled and signed 32 bit integers are 
        /// transferred between the master and slave. If 4 fraction digits are not enough for this special purpose, 
        /// the Modbus traffic will still be transmitted correctly if the number of registers to read is adjusted 
        /// accordingly.
        /// 
        /// This method allows to specify the number of registers to write.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="int32Arr">Integer data to write</param>
        /// <param name="numRegs">Number of registers to access (32 bit Mod10000 = 2 registers) per Mod10000 variable.</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleMod10000(int slaveAddr, int startRef, int[] int32Arr, int numRegs)
        {
            // Clamped to the array length, so only a prefix is written when numRegs is smaller.
            if (numRegs > int32Arr.Length)
                return mbusMaster_writeMultipleMod10000(mbusHdl, slaveAddr, startRef, int32Arr, int32Arr.Length);
            return mbusMaster_writeMultipleMod10000(mbusHdl, slaveAddr, startRef, int32Arr, numRegs);
        }

        /// <summary>
        /// Implements the Modbus function code 16 (0x10) "Preset Holding Registers (4X)". 
        /// </summary>
        /// <param name="slaveAddr">Salve / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="regArr">The 16 bit word data that are to be written to the device.</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleRegisters(int slaveAddr, int startRef, Int16[] regArr)
        {
            // Register count equals regArr.Length. An empty array is sent with a count of zero.
            return mbusMaster_writeMultipleRegisters(mbusHdl, slaveAddr, startRef, regArr, regArr.Length);
        }

        /// <summary>
        /// Implements the Modbus function code 16 (0x10) "Preset Holding Registers (4X)". This method allows to specify the 
        /// number of registers to write.
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="startRef">Target address on Modbus server</param>
        /// <param name="regArr">The 16 bit word data that are to be written to the device.</param>
        /// <param name="numRegs">Number of registers to write.</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeMultipleRegisters(int slaveAddr, int startRef, Int16[] regArr, int numRegs)
        {
            // numRegs above the array length writes the whole array.
            if (numRegs > regArr.Length)
                return mbusMaster_writeMultipleRegisters(mbusHdl, slaveAddr, startRef, regArr, regArr.Length);
            return mbusMaster_writeMultipleRegisters(mbusHdl, slaveAddr, startRef, regArr, numRegs);
        }

        /// <summary>
        /// This implements the function "Preset Single Register".
        /// </summary>
        /// <param name="slaveAddr">Slave / Unit ID</param>
        /// <param name="regAddr">Target address on Modbus server</param>
        /// <param name="regVal">The register word content that is to be written to the device</param>
        /// <returns>The return value indicates success or failure of the request.</returns>
        public int writeSingleRegister(int slaveAddr, int regAddr, Int16 regVal)
        {
            // The register value is signed, so 0x8000 and above must be given as negative shorts,
            // for example 0xFFFF is -1.
            return mbusMaster_writeSingleRegister(mbusHdl, slaveAddr, regAddr, regVal);
        }

        ///<summary>Read 16 bit signed integers in big endian byte order (this is the native byte order of Modbus).
        /// Deprecated, use configureBigEndianInts() instead.
        /// </summary>
        public bool bigEndianInts
        {
            set
            {
                setBigEndianInts(value);
            }
            get
            {
                return fSwapInts;
            }
        }

        ///<summary>Set/Query poll delay. Usually only needed for debug purposes of messages sent on the network.
        /// Deprecated, use setPollDelay() and getPollDelay() instead.
        /// </summary>
        public int pollDelay
        {
            set
            {
                setPollDelay(value);
            }
            get
            {
                return getPollDelay();
            }
        }

        ///<summary>Set/Query retry count. If connection cannot be established the number adjusts the automatic retry count.
        /// Zero means no retry.
        /// Deprecated, use setRetryCnt() and getRetryCnt() instead.
        /// </summary>
        public int retryCnt
        {
            set
            {
                setRetryCnt(value);
            }
            get
            {
                return getRetryCnt();
            }
        }

        ///<summary>Read word swapped floating point numbers (e.g. DirectLOGIC PLCs).
        /// Deprecated, use configureSwappedFloats() instead.
        /// </summary>
        public bool swappedFloats
        {
            set
            {
                setSwappedFloats(value);
            }
            get
            {
                return fSwapFloats;
            }
        }

        ///<summary>Set/Query network operation timeout. Value is given in milliseconds.
        /// Deprecated, use setTimeout()/getTimeout() instead.
        /// </summary>
        public int timeout
        {
            set
            {
                setTimeout(value);
            }
            get
            {
                return getTimeout();
            }
        }
    }
}
