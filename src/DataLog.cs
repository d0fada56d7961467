/*
 * Keeps the program's lasting state (email settings, tracked devices and report configurations) in
 * one binary file that is loaded once and rewritten from time to time. Initialize runs LoadDataLog
 * under a static lock. Loading pushes each record into the email, device and report managers, and
 * the DataLog instance itself holds no data. Save collects the current state from those managers,
 * writes it in the newest format to a temporary file, deletes the old log and moves the temporary
 * file into its place. AutoSave calls Save at most once per five-minute window. Initialize must
 * run first, because Save builds its paths from the log location that loading sets.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DorlaTra {
    public class DataLog {

        /// <summary>
        /// Deserialize reads this number from the first element of the saved array to pick the
        /// matching reader; Serialize only ever writes V3.
        /// </summary>
        private enum FILE_FORMAT_VERSION
        {
            V1 = 1,
            V2 = 2,
            V3 = 3
        }


        /// <summary>
        /// Guards dataLogInstance and lastSaveAttempt, and covers a whole Save run so that two
        /// saves cannot interleave on the temporary file.
        /// </summary>
        private static object lockObj = new object();
        private static DataLog dataLogInstance = null;

        /// <summary>
        /// Starts when the class is first used, so the first AutoSave that writes comes five
        /// minutes after that.
        /// </summary>
        private static DateTime lastSaveAttempt = DateTime.Now;
        /// <summary>
        /// Set by LoadDataLog; Save and DiscardCurrentLog build the temporary and error file paths
        /// from its directory.
        /// </summary>
        private static FileInfo logFileInfo = null;

        /// <summary>
        /// Loads only while no instance exists, so repeated calls are cheap. If the user declines
        /// the reset after a load error, LoadDataLog returns null, the instance stays null, and a
        /// later call tries the load again.
        /// </summary>
        public static void Initialize() {
            lock (lockObj) {
                if (dataLogInstance == null) {
                    dataLogInstance = LoadDataLog();
                }
            }
        }

        /// <summary>
        /// Instances come only from Deserialize and LoadDataLog; the object carries no fields of
        /// its own.
        /// </summary>
        private DataLog()
        {
        }

        /// <summary>
        /// Builds the four-element array [version, email record, device records, report records]
        /// and writes it with BinaryFormatter as one object graph; this layout must match the V3
        /// case in Deserialize.
        /// </summary>
        private void Serialize(FileStream fs)
        {
            // Serialize the devices
            List<object[]> deviceBytes = new List<object[]>();
            TrackedDevice device;
            // Devices whose lookup returns null are skipped, so the file can hold fewer devices
            // than the list names.
            foreach (Guid guid in DeviceManager.GetDeviceList())
            {
                device = DeviceManager.GetDevice(guid);
                if (device != null)
                {
                    deviceBytes.Add(device.Serialize_V3());
                }
            }

            // Serialize the reports
            List<object[]> reportBytes = new List<object[]>();
            foreach (ReportConfiguration report in ReportManager.GetReportList())
            {
                reportBytes.Add(report.Serialize_V3());
            }

            // Package up the pieces into an array
            object[] objs = new object[4];
            // Stored as a plain int; Deserialize unboxes it straight to the enum, which the
            // runtime allows because int is the enum's underlying type.
            objs[0] = (int)FILE_FORMAT_VERSION.V3; // Version
            objs[1] = EmailConfiguration.Current.Serialize_V3(); // Email
            // ToArray yields an object[][] here, which is the type the V3 reader casts objs[2]
            // back to.
            objs[2] = deviceBytes.ToArray();
            objs[3] = reportBytes.ToArray();

            // Serialize the array into the file stream
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            bf.Serialize(fs, objs);  
        }


        /// <summary>
        /// Reads one object graph and feeds every record to the managers, then returns an empty
        /// instance. An unknown version, a cast that does not match the layout, or a formatter
        /// error throws, and LoadDataLog catches it.
        /// </summary>
        private static DataLog Deserialize(FileStream fs)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            // Deserialize the file stream
            object deserializedObject = bf.Deserialize(fs);

            // It may be an array, or it may be an array inside an array - support both
            object[] objs = null;
            // A top-level byte array holds a serialized array nested inside it, so it is
            // deserialized a second time from memory with the same formatter.
            if (deserializedObject.GetType() == typeof(Byte[]))
            {
                using (MemoryStream ms = new MemoryStream((Byte[])deserializedObject))
                {
                    objs = (object[])bf.Deserialize(ms);
                }
            }
            else
            {
                objs = (object[])deserializedObject;
            }

            // Inspect current version and deserialize in a compatible manner
            FILE_FORMAT_VERSION version = (FILE_FORMAT_VERSION)objs[0];
            switch (version)
            {
                // The V1 layout has only device byte arrays in objs[1], with no email or report
                // entries; its devices use the V2 device reader.
                case FILE_FORMAT_VERSION.V1:
                    byte[][] deviceBytes = null;
                    byte[][] reportBytes = null;
                    deviceBytes = (byte[][])objs[1];
                    if (deviceBytes != null)
                    {
                        TrackedDevice device;
                        foreach (byte[] b in deviceBytes)
                        {
                            device = TrackedDevice.Deserialize_V2(b);
                            DeviceManager.LoadKnownDevice(device);
                        }
                    }
                    break;
                // The V2 layout puts email bytes in objs[1], device bytes in objs[2] and,
                // optionally, report bytes in objs[3].
                case FILE_FORMAT_VERSION.V2:
                    EmailConfiguration.Current = EmailConfiguration.Deserialize_V2((byte[])objs[1]);
                    deviceBytes = (byte[][])objs[2];
                    if (deviceBytes != null)
                    {
                        TrackedDevice device;
                        foreach (byte[] b in deviceBytes)
                        {
                            device = TrackedDevice.Deserialize_V2(b);
                            DeviceManager.LoadKnownDevice(device);
                        }
                    }
                    // The length check lets a three-element V2 array load: it sets the email and
                    // devices and skips reports altogether.
                    if (objs.Length >= 4)
                    {
                        if (objs[3] != null)
                        {
                            reportBytes = (byte[][])objs[3];
                            foreach (byte[] b in reportBytes)
                            {
                                ReportConfiguration report = ReportConfiguration.Deserialize_V2(b);
                                ReportManager.AddReport(report);
                            }
                        }
                    }
                    break;
                // The V3 layout matches what Serialize writes; each record is an object[] rather
                // than a byte[].
                case FILE_FORMAT_VERSION.V3:
                    EmailConfiguration.Current = EmailConfiguration.Deserialize_V3((Object[])objs[1]);
                    // A null device array skips the devices, but reports in objs[3] are still
                    // read.
                    object[][] contentArray = (object[][])objs[2];
                    if (contentArray != null)
                    {
                        TrackedDevice device;
                        foreach (object[] content in contentArray)
                        {
                            device = TrackedDevice.Deserialize_V3(content);
                            DeviceManager.LoadKnownDevice(device);
                        }
                    }
                    if (objs.Length >= 4)
                    {
                        if (objs[3] != null)
                        {
                            contentArray = (object[][])objs[3];
                            foreach (object[] content in contentArray)
                            {
                                ReportConfiguration report = ReportConfiguration.Deserialize_V3(content);
                                ReportManager.AddReport(report);
                            }
                        }
                    }
                    break;
                default:
                    throw new ApplicationException("Unsupported data log file format version - " + version.ToString() + ".");
            }

            // The loaded data now lives in the managers; the returned object only marks that
            // loading has happened.
            return new DataLog();
        }


        /// <summary>
        /// Picks the log path: first beside the executable, otherwise nested folders under the
        /// Personal special folder, created if missing. An existing file is opened with retries and
        /// deserialized. Any failure asks the user whether to set the bad file aside and start
        /// empty, and a "No" answer returns null. If no file exists, a new empty instance is
        /// returned.
        /// </summary>
        private static DataLog LoadDataLog()
        {
            DataLog instance = null;
            // MainModule.FileName is the running executable's full path; only its directory is
            // used below.
            FileInfo appInfo = new FileInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            logFileInfo = new FileInfo(appInfo.Directory.FullName + @"\datalog.dat");

            // Use the documents folder if no datalog sits beside the application
            if (!logFileInfo.Exists)
            {
                // Create the "SelmeNix" folder
                DirectoryInfo rootOptionsDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\SelmeNix");
                // The folders are created even on a first run with no log, so that Save can later
                // write its temporary file there.
                if (!rootOptionsDir.Exists) rootOptionsDir.Create();

                // Create the "DorlaTra" folder
                rootOptionsDir = new DirectoryInfo(rootOptionsDir.FullName + @"\DorlaTra");
                if (!rootOptionsDir.Exists) rootOptionsDir.Create();

                // Point the FileInfo object at the log in the "SelmeNix" folder
                logFileInfo = new FileInfo(rootOptionsDir.FullName + @"\datalog.dat");
            }


            // Rechecked after the fallback: on a first run neither location has a file, and the
            // code goes straight to an empty instance.
            if (logFileInfo.Exists)
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                FileStream fs = null;
                try
                {
                    try
                    {
                        int count = 0;
                        bool isSuccess = false;
                        // Only an IOException is retried. The count is checked before it is
                        // incremented, so failures at counts 0 to 4 each sleep 250 ms and a sixth
                        // failure rethrows: six open attempts and about 1.25 s of waiting. Other
                        // exceptions go straight to the outer catch.
                        while (!isSuccess)
                        {
                            try
                            {
                                fs = new FileStream(logFileInfo.FullName, FileMode.Open, FileAccess.Read);
                                isSuccess = true;
                            }
                            catch (IOException e)
                            {
                                if (count >= 5)
                                    throw e;
                                System.Threading.Thread.Sleep(250);
                            }
                            count++;
                        }

                        instance = Deserialize(fs);
                    }
                    finally
                    {
                        // The stream is closed even when Deserialize throws, so the file is no
                        // longer held open when DiscardCurrentLog moves it.
                        if (fs != null)
                            fs.Close();
                    }
                }
                catch (Exception e)
                {
                    // Reached by any failure to open or read the log, including the
                    // unsupported-version exception from Deserialize.
                    System.Windows.Forms.DialogResult response = System.Windows.Forms.MessageBox.Show(
                        "Error loading data log - " + e.Message + " Click 'Yes' to reset the data log discarding any prior logs.", 
                        "DorlaTra Error", 
                        System.Windows.Forms.MessageBoxButtons.YesNo);
                    // "Yes" moves the bad file to an .err name and starts empty. "No" leaves
                    // instance null, so dataLogInstance stays null and Save writes nothing, which
                    // keeps the unreadable file where it is.
                    if (response == System.Windows.Forms.DialogResult.Yes)
                    {
                        DataLog.DiscardCurrentLog();
                        instance = new DataLog();
                    }
                }
            }
            else
            {
                instance = new DataLog();
            }

            return instance;
        }


        /// <summary>
        /// Saves the datalog every 5 minutes
        /// </summary>
        public static void AutoSave() {
            // The decision is made under the lock and Save takes the same lock itself, so only one
            // of several concurrent callers gets save set in each window.
            bool save = false;
            lock (lockObj) {
                // Saves only when the last attempt is older than now minus five minutes. Example:
                // last attempt at minute 0; at minute 4 the threshold is minute -1, so nothing
                // happens; at minute 6 it is minute 1, so a save runs.
                if (lastSaveAttempt.CompareTo(DateTime.Now.Subtract(TimeSpan.FromMinutes(5))) < 0) {
                    // Updated before saving, so if Save throws, the next try still waits a full
                    // five minutes.
                    lastSaveAttempt = DateTime.Now;
                    save = true;
                }
            }

            if (save)
              Save();
        }


        /// <summary>
        /// The new state is fully written to the temporary file before the old log is deleted. If
        /// serialization throws, the stream is closed, the old log stays in place and the exception
        /// reaches the caller.
        /// </summary>
        public static void Save() {
            // The temporary file sits in the log's own directory, so the later MoveTo is a rename
            // within the same folder.
            string newName = logFileInfo.Directory.FullName + @"\datalog.tmp";
            FileInfo newInfo = new FileInfo(newName);
            FileStream fs;

            lock (lockObj) {

                // No instance means loading never finished or the reset was declined, so there is
                // nothing to write.
                if (dataLogInstance == null)
                    return;
                
                // Remove the new file if it exists
                if (newInfo.Exists) newInfo.Delete();

                // Create a new file with the new data
                fs = new FileStream(newInfo.FullName, FileMode.Create, FileAccess.Write);
                try {
                    dataLogInstance.Serialize(fs);
                } finally {
                    // Closed even on failure, because MoveTo below cannot move a file that is
                    // still open for writing.
                    fs.Close();
                }

                // Remove the old log file
                logFileInfo.Refresh();
                // Refresh is needed because FileInfo caches Exists and the log may have been
                // created or moved since. The delete must happen first because MoveTo fails when
                // the target name exists.
                if (logFileInfo.Exists) logFileInfo.Delete();

                // Rename the new file to the old file name (its state was read before it was written)
                newInfo.Refresh();
                newInfo.MoveTo(logFileInfo.FullName);

                // Also pushes back the next AutoSave, so a manual save restarts the five-minute
                // window.
                lastSaveAttempt = DateTime.Now;
            }
        }


        /// <summary>
        /// Discards any data from a current log file which was previously saved.  
        /// This will attempt to rename the existing log file with the extension 
        /// .err if this file name is available. If not available, this method will 
        /// append a number to the name and attempt to apply another rename.
        /// </summary>
        private static void DiscardCurrentLog()
        {
            // Suffix number added after the .err extension when earlier error files exist.
            // Example: if datalog.err and datalog.err1 exist, the log becomes datalog.err2.
            int idx = 0;
            string errFileName = logFileInfo.Directory.FullName + @"\datalog.err";
            FileInfo errFileInfo = new FileInfo(errFileName);

            if (logFileInfo.Exists)
            {
                while (errFileInfo.Exists)
                {
                    idx++;
                    errFileName = logFileInfo.Directory.FullName + @"\datalog.err" + idx.ToString();
                    errFileInfo = new FileInfo(errFileName);
                }
                // File.Move leaves logFileInfo on the log's own name, where later saves go
                File.Move(logFileInfo.FullName, errFileInfo.FullName);
            }
        }
    }

}
