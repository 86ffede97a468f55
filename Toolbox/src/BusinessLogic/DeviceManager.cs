using System;
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.OutputWindow;
using WeifenLuo.WinFormsUI.Docking;
using System.Xml.Linq;
using System.Collections;
using System.IO;
using System.Threading;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Old and new NMT state plus an error flag, all fixed at construction.
    /// </summary>
    public class NmtStateChangedEventArgs : EventArgs
    {
        public enumNMTState OldState { get; private set; }
        public enumNMTState NewState { get; private set; }
        public bool Error { get; private set; }

        public NmtStateChangedEventArgs(enumNMTState oldState, enumNMTState newState, bool errorState)
        {
            OldState = oldState;
            NewState = newState;
            Error = errorState;
        }
    }

    public class EmergencyReceivedEventArgs : EventArgs
    {
        public uint ErrorCode { get; private set; }

        public string ErrorMessage { get; private set; }

        public EmergencyReceivedEventArgs(uint errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Process-wide registry of devices grouped by type, plus the set of IDs currently online;
    /// access goes through Instance.
    /// </summary>
    public sealed class DeviceManager : MarshalByRefObject, IDisposable
    {
        #region members

        /// <summary>
        /// Lock object used to protect concurrent access to this class.
        /// To be used when collection is enumerated to avoid modification
        /// during enumeration
        /// </summary>
        private object m_syncLock = new object();

        /// <summary>
        /// List of devices managed by the device environment
        /// </summary>
        private Dictionary<enumDeviceType, List<Device>> m_devices;

        /// <summary>
        /// List of devices that are online
        /// </summary>
        private HashSet<ushort> m_onlineDeviceIds;

        /// <summary>
        /// defines the arguments pasted while a new device is added to the network
        /// </summary>
        public class DeviceEventArgs : EventArgs
        {
            private Device m_device;

            public DeviceEventArgs(Device dev)
            {
                m_device = dev;
            }
            public Device device { get { return m_device; } }
        }

        public delegate void DeviceAddedEventHandler(object sender, DeviceEventArgs e);
        public event DeviceAddedEventHandler DeviceAdded;

        public delegate void DeviceRemovedEventHandler(object sender, DeviceEventArgs e);
        public event DeviceRemovedEventHandler DeviceRemoved;

        public delegate void DeviceOnlineStateChangedEventHandler(object sender, DeviceEventArgs e);
        public event DeviceOnlineStateChangedEventHandler DeviceOnlineStateChanged;

        public event Device.NmtStateChangedEventhandler DeviceNmtStateChanged;

        #endregion

        #region initialization code

        /// <summary>
        /// Constructor. Called only the first time the Static object is referenced
        /// </summary>
        private DeviceManager()
        {
            m_devices = new Dictionary<enumDeviceType, List<Device>>();
            m_onlineDeviceIds = new HashSet<ushort>();
        }

        /// <summary>
        /// The static constructor keeps the type from being marked beforefieldinit, so the instance
        /// is created on first access to Instance and the runtime guarantees it is created only
        /// once.
        /// </summary>
        private class NestedSingleton
        {
            //Explicit static constructor to tell the C# compiler the creation of instance should be left off until it is actually referenced. 
            static NestedSingleton() { }

            private NestedSingleton() { }

            internal static readonly DeviceManager instance = new DeviceManager();
        }

        /// <summary>
        /// Ensures a singleton instance of the class using
        /// the Nested class approach
        /// </summary>
        public static DeviceManager Instance
        {
            get
            {
                //Runs the constructor the first time
                //this method is called 
                return NestedSingleton.instance;
            }
        }
        #endregion

        /// <summary>
        /// Enumerate all devices in the collection
        /// </summary>
        public IEnumerable<Device> Devices
        {
            // Iterator body, so the lock is taken on the first MoveNext and held until enumeration
            // ends or the enumerator is disposed; a caller that stops early without disposing
            // keeps the lock.
            get
            {
                lock (m_syncLock)
                {
                    foreach (KeyValuePair<enumDeviceType, List<Device>> subList in m_devices)
                    {
                        foreach (Device dev in subList.Value)
                        {
                            yield return dev;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove all devices
        /// </summary>
        public void CleanUp()
        {
            //Copy the list to make sure we dont enumerate it while it is modified
            var dev = new List<Device>(Devices);

            //Remove all the devices
            Remove(dev);
        }

        /// <summary>
        /// Indicates the existence of Devices
        /// </summary>
        public bool HasDevices
        {
            get
            {
                // Disposing the enumerator releases the lock that Devices takes on the first
                // MoveNext.
                using (var devEnum = Devices.GetEnumerator())
                {
                    return devEnum.MoveNext();
                }
            }
        }

        /// <summary>
        /// Enumerate all devices in the collection in a thread unsafe way for usage in update window
        /// </summary>
        public IEnumerable<Device> DevicesThreadUnsafe
        {
            // No lock: a concurrent Add or Remove can throw InvalidOperationException during
            // enumeration.
            get
            {
                foreach (KeyValuePair<enumDeviceType, List<Device>> subList in m_devices)
                {
                    foreach (Device dev in subList.Value)
                    {
                        yield return dev;
                    }
                }
            }
        }

        /// <summary>
        /// Enumerate all online devices in the collection
        /// </summary>
        public IEnumerable<Device> OnlineDevices
        {
            get
            {
                // Devices holds the lock during enumeration and DeviceOnlineState takes it again;
                // this works because Monitor locks are reentrant on the same thread.
                foreach (Device dev in Devices)
                {
                    if (DeviceOnlineState(dev) == OnlineState.online)
                    {
                        yield return dev;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve collection of devices of the specified type
        /// </summary>
        /// <param name="deviceType">type of devices to get</param>
        /// <returns>a device collection</returns>
        public IEnumerable<Device> DevicesOfType(enumDeviceType deviceType)
        {
            // The lock covers only the lookup; the live internal list is returned and is then
            // enumerated without the lock.
            lock (m_syncLock)
            {
                //if there are devices of this type, return them
                if (m_devices.ContainsKey(deviceType))
                {
                    return m_devices[deviceType];
                }
                else
                {
                    // Unknown types yield an empty array instead of null.
                    return new Device[] { };
                }
            }
        }

        /// <summary>
        /// sort a list of devices by type. This method is thread safe
        /// </summary>
        /// <param name="deviceCollection"></param>
        public Dictionary<enumDeviceType, List<Device>> SortByType(IEnumerable<Device> deviceCollection)
        {
            var sortedDevices = new Dictionary<enumDeviceType, List<Device>>();

            // Locks on the passed collection itself, which only excludes callers that lock the
            // same object.
            lock (deviceCollection)
            {
                foreach (Device dev in deviceCollection)
                {
                    //if first device of this kind, add list for subtype
                    if (!sortedDevices.ContainsKey(dev.DeviceType))
                    {
                        sortedDevices.Add(dev.DeviceType, new List<Device>());
                    }

                    //add the device to the corresponding list
                    sortedDevices[dev.DeviceType].Add(dev);
                }
            }

            return sortedDevices;
        }

        /// <summary>
        /// device types for which at least one instance exists
        /// </summary>
        public IEnumerable<enumDeviceType> DeviceTypes
        {
            get
            {
                lock (m_syncLock)
                {
                    // Returns the live key collection, so enumerating it after the lock is
                    // released can race with Add or Remove.
                    return m_devices.Keys;
                }
            }
        }

        public IEnumerable<FirmwareVersion> AvailableFirmwareDefinitions(enumDeviceType deviceType, IEnumerable<ushort> applicationTypeCodes)
        {
            // Unknown types have no firmware file, so they short-circuit to an empty result.
            if (deviceType == enumDeviceType.Unknown)
            {
                return new FirmwareVersion[] { };
            }

            try
            {
                //First read a string from the redirected XML-config-file
                string fileName = "firmware_" + deviceType.ToString().ToLower() + ".dat";
                // Example: type Foo maps to <ApplicationFolder>/Config/firmware_foo.dat.
                string filename = Path.Combine(Path.Combine(MainForm.ApplicationFolder, "Config"), fileName);
                // Line endings are normalized to LF before the XML parse.
                string tbcConfigFileContent = Device.DcdTbc(filename).Trim().Replace("\r\n", "\n");

                //Then parse it
                var firmwareVersionDefinitions = XElement.Parse(tbcConfigFileContent);

                //Version and CRC information to be loaded from the file
                var fwVersions = new List<FirmwareVersion>();

                //Application ID information as present in the file
                var availableApplicationIDs = new List<ushort>();

                //Use Minor version number to have the correct download
                ushort minorFwVersion = (ushort)System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Minor;

                // A version matching several application type codes is added once per matching
                // code, so duplicates are possible.
                foreach (var appTypeCode in applicationTypeCodes)
                {
                    // Matches by substring on a hex code padded to three digits; for example code
                    // 0x1A becomes "0x01A". The query is lazy and is evaluated twice, once by
                    // Count() and once by AddRange.
                    var filters = from item in firmwareVersionDefinitions.Elements("Version")
                                  where item.Attribute("ApplicationTypes").Value.Contains("0x" + appTypeCode.ToString("X3"))
                                  select new FirmwareVersion( Convert.ToUInt16(item.Attribute("Nr").Value), 
                                                              minorFwVersion, 
                                                              0 );

                    if (filters.Count() > 0)
                    {
                        fwVersions.AddRange(filters);
                    }
                }

                return fwVersions;
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, a missing attribute or malformed XML,
                // yields an empty list instead of an exception.
                return new FirmwareVersion[] { };
            }
        }


        public void ReadApplicationAndSoftwareTypes()
        {
            // Without an application folder or a product code file there is nothing to load, and
            // the method returns silently.
            if (string.IsNullOrEmpty(MainForm.ApplicationFolder))
            {
                return;
            }

            string fileFolder = Path.Combine(MainForm.ApplicationFolder, "Config");
            string deviceConfigFile = "ProductCodes.dat";

            //Try to create/read the code and reference data
            string resourceFile = Path.Combine(fileFolder, deviceConfigFile);
            if (!File.Exists(resourceFile))
            {
                return;
            }

            try
            {
                string tbcConfigFileContent = string.Empty;
                try
                {
                    tbcConfigFileContent = Device.DcdTbc(resourceFile).Trim();
                }
                catch (Exception)
                {
                    StandardOutput.WriteLine(OutputWindow.OutputType.Error,LoggingLevel.HighLevel, "dcbTbc");
                    // Rethrown so the outer handler logs the detailed message as well and skips
                    // parsing.
                    throw;
                }
                var deviceDefinitions = XElement.Parse(tbcConfigFileContent);


                foreach (var deviceType in (from entry in deviceDefinitions.Elements()
                                            where entry.Name.ToString().Equals("ApplicationTypes")
                                            select entry).Elements())
                {
                    // A DeviceType attribute that matches no enum name, compared
                    // case-insensitively, leaves the type as Unknown.
                    enumDeviceType type = enumDeviceType.Unknown;

                    foreach (var enumType in Enum.GetValues(typeof(enumDeviceType)))
                    {
                        if (enumType.ToString().ToLower().Equals(deviceType.Attribute("DeviceType").Value.ToLower()))
                            type = (enumDeviceType)enumType;
                    }

                    //Add to the Device manager
                    ApplicationTypes.AddApplicationType(Convert.ToUInt16(deviceType.Value, 16),
                                                        deviceType.Attribute("Description").Value,
                                                        deviceType.Attribute("ShortName").Value,
                                                        type);
                }

                foreach (var family in (from entry in deviceDefinitions.Elements()
                                        where entry.Name.ToString().Equals("ProductFamilies")
                                        select entry).Elements())
                {
                    ApplicationTypes.AddProductFamilyName(Convert.ToUInt16(family.Value, 16), family.Attribute("Description").Value);
                }
            }
            catch (Exception e)
            {
                // A failure partway through keeps the entries already registered; loading is not
                // atomic.
                StandardOutput.WriteLine(OutputWindow.OutputType.Error,
                                LoggingLevel.HighLevel, 
                                "Error reading the application and software types. Error message: {0}", e.Message);
            }
        }

        #region Add, Remove and Comsumption

        /// <summary>
        /// Add a device to the collection
        /// </summary>
        /// <param name="dev">device to add</param>
        public void Add(Device dev)
        {
            // A null device is logged and ignored instead of throwing, unlike Remove.
            if (dev == null)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Error adding an uninitialized device to the device environment.");
                return;
            }

            lock (m_syncLock)
            {
                //if first device of this kind, add list for type
                if (!m_devices.ContainsKey(dev.DeviceType))
                {
                    m_devices.Add(dev.DeviceType, new List<Device>());
                }

                //just in case (should never be true)
                if (!m_devices[dev.DeviceType].Contains(dev))
                {
                    //add and trigger
                    m_devices[dev.DeviceType].Add(dev);
                    // DeviceAdded is raised while the lock is held, so handlers must not wait on
                    // another thread that needs this lock.
                    if (DeviceAdded != null)
                        DeviceAdded(this, new DeviceEventArgs(dev));

                    //NmtState watch
                    dev.NmtStateChangedSync += new Device.NmtStateChangedEventhandler(OnNmtStateChanged);
                }
            }
        }

        /// <summary>
        /// Add a list of devices to the collection
        /// </summary>
        /// <param name="devs">devices to add</param>
        public void Add(List<Device> devs)
        {
            if (devs == null)
                return;

            foreach (Device dev in devs)
            {
                Add(dev);
            }
        }

        /// <summary>
        /// Remove a device from the collection
        /// </summary>
        /// <param name="dev">device to remove</param>
        public void Remove(Device dev)
        {
            if (dev == null)
            {
                throw new NullReferenceException();
            }

            // The offline attempt must come before disposal; its result is ignored, so removal
            // proceeds even if the device stays connected.
            TryGoOffline(dev);

            // This access to the online set happens under the lock.
            lock (m_syncLock)
            {
                if (m_onlineDeviceIds.Contains(dev.ID))
                {
                    m_onlineDeviceIds.Remove(dev.ID);
                }
            }

            lock(m_syncLock)
            {
                if (m_devices.ContainsKey(dev.DeviceType) && m_devices[dev.DeviceType].Contains(dev))
                {
                    //Ensure we clean up unmanaged resources
                    dev.Dispose();

                    m_devices[dev.DeviceType].Remove(dev);
                    //if last device of this kind, remove list for type
                    if (m_devices[dev.DeviceType].Count == 0)
                    {
                        m_devices.Remove(dev.DeviceType);
                    }

                    ExtensionEnvironment.Instance.CloseAllExtensions(dev.ToolboxId);

                    //trigger
                    if (DeviceRemoved != null)
                        DeviceRemoved(this, new DeviceEventArgs(dev));

                    // Unhooking with a new delegate instance works because delegate removal
                    // compares target and method, not reference.
                    dev.NmtStateChangedSync -= new Device.NmtStateChangedEventhandler(OnNmtStateChanged);
                }
                //Make certain the device is a candidate for GC
                dev = null;

                // A full GC plus finalizer wait on every single removal, while holding the lock;
                // removing many devices repeats this each time.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }            
        }

        /// <summary>
        /// Forwards to DeviceNmtStateChanged on a thread-pool thread, so subscribers run
        /// asynchronously and in no guaranteed order.
        /// </summary>
        private void OnNmtStateChanged(object sender, NmtStateChangedEventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
            {
                if (DeviceNmtStateChanged != null)
                {
                    DeviceNmtStateChanged(sender, e);
                }
            }));
        }

        /// <summary>
        /// Remove a list of devices from the collection
        /// </summary>
        /// <param name="devs">devices to remove</param>
        public void Remove(List<Device> devs)
        {
            foreach (Device dev in devs)
            {
                // A null entry throws partway through, leaving earlier entries already removed.
                if (dev == null)
                    throw new NullReferenceException();

                Remove(dev);
            }
        }

        #endregion

        #region Online and offline

        /// <summary>
        /// Puts the device into firmware download state
        /// </summary>
        /// <returns>false if the device could not enter the firmware download state</returns>
        internal bool TryEnterFirmwareDownloadState (Device device)
        {
            // The online-state event fires even when entering the download state throws or returns
            // false.
            try
            {
                lock (m_syncLock)
                {
                    return device.EnterFirmwareDownloadState();
                }
            }
            finally
            {
                //trigger
                if (DeviceOnlineStateChanged != null)
                    DeviceOnlineStateChanged.Invoke(this, new DeviceEventArgs(device));
            }

        }

        /// <summary>
        /// When the download was not successful, the result of going offline replaces the result of
        /// exiting the download state.
        /// </summary>
        internal bool TryExitFirmwareDownloadState (Device device, bool success)
        {
            lock (m_syncLock)
            {
                var retVal = device.ExitFirmwareDownloadState();

                if (!success)
                {
                    //Set all to initial state
                    retVal = TryGoOffline(device);
                }

                //trigger
                if (DeviceOnlineStateChanged != null)
                    DeviceOnlineStateChanged(this, new DeviceEventArgs(device));

                return retVal;
            }
        }

        /// <summary>
        /// Connects to the device
        /// </summary>
        /// <param name="device">Device to go online</param>
        /// <returns>false if the device could not go online</returns>
        public bool TryGoOnline(Device device, bool multiDevBatch)
        {
            // Needs the bus to be online first. The ID is reserved before connecting, so a
            // concurrent second attempt for the same ID is rejected, and the reservation is
            // released on failure.
            lock (m_syncLock)
            {
                //Go online if only the network is connected
                if (BusManager.Instance.OnlineState == OnlineState.online)
                {
                    StandardOutput.WriteLine(LoggingLevel.HighLevel, "{0} trying to go online", device.ToString());

                    if (m_onlineDeviceIds.Contains(device.ID))
                    {
                        StandardOutput.WriteLine(LoggingLevel.HighLevel, "{0} already online", device.ToString());
                        return false;
                    }

                    //Add the device
                    m_onlineDeviceIds.Add(device.ID);

                    if (device.GoOnline(multiDevBatch))
                    {
                        // device.ID is passed but the format string has no placeholder for it.
                        StandardOutput.WriteLine(LoggingLevel.HighLevel, "{0} is online", device.ToString(), device.ID);
                    }
                    else
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0} could not go online", device.ToString());
                        m_onlineDeviceIds.Remove(device.ID);
                        return false;
                    }

                    //trigger
                    if (DeviceOnlineStateChanged != null)
                        DeviceOnlineStateChanged(this, new DeviceEventArgs(device));

                    return true;
                }
                else
                {
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0} could not go online. Connect to a network first!", device.ToString());
                    return false;
                }
            }
        }

        public void TryGoOnline(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState connectionState)
        {
            // The batch connect runs outside the lock. Devices that did not fail and are not
            // already tracked are marked online; devices already tracked get no event.
            BusManager.Instance.GoOnlineBatch(devices, out failedDevices, connectionState);

            lock (m_syncLock)
            {
                foreach (Device device in devices)
                {
                    //Connect to the device asynchronously
                    if (failedDevices.Contains(device) == false && m_onlineDeviceIds.Contains(device.ID) == false)
                    {
                        //Add the device
                        m_onlineDeviceIds.Add(device.ID);
                        StandardOutput.WriteLine(LoggingLevel.HighLevel, "{0}, is online", device.ToString());

                        //trigger
                        if (DeviceOnlineStateChanged != null)
                            DeviceOnlineStateChanged(this, new DeviceEventArgs(device));
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects from a device
        /// </summary>
        /// <returns>false if the device could not go offline</returns>
        public bool TryGoOffline(Device device)
        {
            lock (m_syncLock)
            {
                // Only tracked devices are disconnected. An untracked Unknown device counts as
                // offline, and any other untracked device returns false, with an error logged only
                // when the device itself reports online.
                if (m_onlineDeviceIds.Contains(device.ID))
                {
                    if (device.GoOffline())
                    {
                        // A failed GoOffline keeps the ID tracked, so a retry remains possible.
                        m_onlineDeviceIds.Remove((ushort)device.ID);
                        StandardOutput.WriteLine(LoggingLevel.HighLevel, "{0}, is offline", device);

                        //trigger
                        if (DeviceOnlineStateChanged != null)
                            DeviceOnlineStateChanged(this, new DeviceEventArgs(device));

                        return true;
                    }
                    else
                        return false;

                }
                else
                {
                    if (device.DeviceType == enumDeviceType.Unknown)
                    {
                        //this is never meant to go online, so not requiered to be offline
                        return true;
                    }
                    else if (device.State == OnlineState.online)
                    {
                        //real issue
                        StandardOutput.WriteLine(OutputType.Error,LoggingLevel.HighLevel, "Inconsistent online state for device {0}.", device.ToString());
                        return false;
                    }
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns the online state of the specified device
        /// </summary>
        public OnlineState DeviceOnlineState(Device device)
        {
            lock (m_syncLock)
            {
                // A disposed device always reports offline, regardless of the online set.
                if (device.Disposed)
                    return OnlineState.offline;

                if (m_onlineDeviceIds.Contains(device.ID))
                {
                    return device.State;
                }
                else if (device.State == OnlineState.goingOffline || device.State == OnlineState.undefined)
                {
                    return device.State;
                }
                else
                {
                    return OnlineState.offline;
                }
            }
        }

        /// <summary>
        /// Returns the NMT state of the specified device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public enumNMTState DeviceNmtState(Device device)
        {
            // Devices without NMT report Undefined; devices that are not fully online report
            // Stopped.
            if (!device.HasNmtState)
            {
                return enumNMTState.Undefined;
            }

            lock (m_syncLock)
            {
                if (m_onlineDeviceIds.Contains(device.ID) && device.State == OnlineState.online)
                {
                    return device.NmtState;
                }
                else
                {
                    return enumNMTState.Stopped;
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Remove takes the same lock again, which Monitor allows; the list copy avoids
            // changing the collection while enumerating it.
            lock (m_syncLock)
            {
                foreach (Device dev in new List<Device>(Devices))
                {
                    Remove(dev);
                }

                m_onlineDeviceIds.Clear();
                m_devices.Clear();
            }
        }

        #endregion

        #region BusManager

        public interface IMessagePollingHandler
        {
            enumBusType BusType { get; }

            int MessagePollingInterval { get; set; }

            bool MessagePollingEnabled { get; set; }
        }

        #endregion //BusManager
    }
}
