using Dorrevia.Toolbox.BusinessLogic.EC;
using openPOWERLINK_V2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dorrevia.Toolbox.DDEI;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.IO;
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.BusinessLogic.FirmwareDownload;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// This class is a singleton class that implements the communication with the device, as it handles one communication port and brings it's functionalities to the application.
    /// </summary>
    public sealed class BusManager : MarshalByRefObject, IDisposable
    {
        private BusManagerWorker m_currentBusWorker;
        private object m_syncLock = new object();

        private static AppDomain m_defaultAppDomain;

        /// <summary>
        /// Contains the configuration of the supported buses.
        /// </summary>
        public readonly BusConfiguration BusConfig;

        /// <summary>
        /// Returns the first appdomain, if existing, or the active appdomain otherwise.
        /// </summary>
        public static AppDomain DefaultAppDomain
        {
            // The stored domain is returned only if it really is the process default domain.
            // Otherwise the current domain is used if it is the default, and otherwise the result
            // is null.
            get
            {
                if (m_defaultAppDomain != null && m_defaultAppDomain.IsDefaultAppDomain())
                {
                    return m_defaultAppDomain;
                }
                // If the executing domain is the default domain, use it.
                if (AppDomain.CurrentDomain.IsDefaultAppDomain())
                {
                    return AppDomain.CurrentDomain;
                }
                return null;
            }
            // The setter is a no-op when running in the default domain, when given null, or once a
            // default domain is already stored. As a result, the first valid foreign default
            // domain wins.
            set
            {
                // If the current domain is the default domain, use it.
                if (AppDomain.CurrentDomain.IsDefaultAppDomain())
                {
                    return;
                }
                // Do not set the default domain again
                if (value == null)
                {
                    return;
                }
                if (m_defaultAppDomain != null && m_defaultAppDomain.IsDefaultAppDomain())
                {
                    return;
                }
                // Store a copy of the domain reference
                m_defaultAppDomain = value;
            }
        }

        /// <summary>
        /// A flag that indicates if the PDO Mappings need to be restored or not at an online attempt.
        /// </summary>
        public bool PDOMappingRestoreNeeded { get; set; }

        private enumBusType m_currentBusType;
        /// <summary>
        /// Gets or sets the current bus type of the device.
        /// </summary>
        public enumBusType CurrentBusType
        {
            get { return m_currentBusType; }
            // The bus type is only committed when the matching worker is available. However,
            // m_currentBusWorker may already have been replaced even when m_currentBusType stays
            // unchanged, for example in the DDCom branch, which never sets successfullyConnected.
            set
            {
                lock (m_syncLock)
                {
                    bool successfullyConnected = false;

                    switch (value)
                    {
                        case enumBusType.EplBus:
                            // POWERLINK needs both the packet capture driver on disk and a worker
                            // instance created by the constructor.
                            if (BusManagerWorker.EplBusManagerWorker.CheckForWPcap())
                            {
                                if (BusManagerWorker.EplBusManagerWorker.IsEplLoaded)
                                {
                                    m_currentBusWorker = BusManagerWorker.EplBusManagerWorker.Instance;
                                    successfullyConnected = true;
                                }
                                else
                                {
                                    successfullyConnected = false;
                                }
                            }
                            break;
                        case enumBusType.EtherCATBus:
                            try
                            {
                                m_currentBusWorker = BusManagerWorker.EtherCatBusManagerWorker.Instance;
                                successfullyConnected = true;
                            }
                            catch (Exception)
                            {
                                successfullyConnected = false;
                            }
                            break;
                        case enumBusType.CanBus:
                            if (CanBusManagerWorker.Instance != null)
                            {
                                m_currentBusWorker = CanBusManagerWorker.Instance;
                                successfullyConnected = true;
                            }
                            break;
                        case enumBusType.ProfiNetBus:
                            try
                            {
                                m_currentBusWorker = BusManagerWorker.ProfinetBusManagerWorker.Instance;
                                successfullyConnected = true;
                            }
                            catch (Exception)
                            {
                                successfullyConnected = false;
                            }
                            break;
                        // DDCom switches the worker but leaves successfullyConnected false, so
                        // CurrentBusType keeps its previous value.
                        case enumBusType.DDComBus:
                            m_currentBusWorker = DDComAbstractionManagerWorker.Instance;
                            break;
                        // An unsupported bus type leaves no worker. Callers that dereference
                        // m_currentBusWorker without a null check will then throw.
                        default:
                            m_currentBusWorker = null;
                            break;
                    }

                    if (successfullyConnected)
                    {
                        m_currentBusType = value;
                    }
                }
            }
        }

        /// <summary>
        /// This event will be triggered, if a network connection has been established.
        /// </summary>
        public event NetworkConnectedEventHandler Connected;
        /// <summary>
        /// Describes a method that is called when a new network is connected.
        /// </summary>
        /// <param name="sender">An object from which this call originates.</param>
        /// <param name="e">arguments associated with this method.</param>
        public delegate void NetworkConnectedEventHandler(object sender, BusEventArgs e);
        /// <summary>
        /// This event will be triggered, if a network connection has been dropped.
        /// </summary>
        public event NetworkDisconnectedEventHandler Disconnected;
        /// <summary>
        /// Describes a method that is called when the current network is disconnected.
        /// </summary>
        /// <param name="sender">An object from which this call originates.</param>
        /// <param name="e">arguments associated with this method.</param>
        public delegate void NetworkDisconnectedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// This event will be raised, if the state of the bus changes (e.g. stopped -> pre OP, pre OP -> OP).
        /// </summary>
        public event BusStateChangedEventHandler BusStateChanged;
        /// <summary>
        /// Describes a method that is called when the state of the communication bus changes.
        /// </summary>
        /// <param name="sender">An object from which this call originates.</param>
        /// <param name="e">arguments associated with this method.</param>
        public delegate void BusStateChangedEventHandler(object sender, BusStateEventArgs e);

        private volatile string m_currentNetName;
        /// <summary>
        /// Stores the currently connected network name.
        /// </summary>
        public string CurrentNetName
        {
            get { return m_currentNetName; }
        }

        private INetworkDescriptor m_currentNetwork;

        /// <summary>
        /// Gets or sets the currently connected network.
        /// </summary>
        public INetworkDescriptor CurrentNetwork
        {
            get { return m_currentNetwork; }
            set { m_currentNetwork = value; }
        }

        private volatile byte m_currentHardware;
        /// <summary>
        /// Stores the currently connected hardware.
        /// </summary>
        public byte CurrentHardware
        {
            get { return m_currentHardware; }
        }

        private volatile string m_currentHardwareName;

        /// <summary>
        /// Gets the current hardware name.
        /// </summary>
        public string CurrentHardwareName
        {
            get { return m_currentHardwareName; }
        }

        private volatile enumBaudrate m_currentBaudRate;
        /// <summary>
        /// Stores the currently used baud rate. ("NONE" if no baud rate is active).
        /// </summary>
        public enumBaudrate CurrentBaudRate
        {
            get { return m_currentBaudRate; }
        }

        private List<INetworkDescriptor> m_networkDescriptors;
        /// <summary>
        /// Receives the networks.
        /// </summary>
        public List<INetworkDescriptor> Networks
        {
            // Every read queries the worker again and caches the result in m_networkDescriptors.
            // With no worker, an empty list is returned instead of null.
            get
            {
                lock (m_syncLock)
                {
                    if (m_currentBusWorker != null)
                    {
                        m_networkDescriptors = m_currentBusWorker.GetNetworkDescriptors();
                        return m_networkDescriptors;
                    }
                    else
                    {
                        return new List<INetworkDescriptor>();
                    }
                }
            }
            set
            {
                m_networkDescriptors = value;
            }
        }

        private volatile OnlineState m_onlineState;

        /// <summary>
        /// Returns the current connection state.
        /// </summary>
        public OnlineState OnlineState
        {
            get { return m_onlineState; }
        }

        #region Firmware Download

        private volatile uint m_currentBusState;
        /// <summary>
        /// Raises BusStateChanged only on an actual change, and does so inside the lock. Handlers
        /// therefore run while m_syncLock is held and must not block on the BusManager.
        /// </summary>
        internal uint CurrentBusState
        {
            set
            {
                lock (m_syncLock)
                {
                    if (m_currentBusState != value)
                    {
                        m_currentBusState = value;
                        if (BusStateChanged != null)
                        {
                            BusStateChanged(this, new BusStateEventArgs(value));
                        }
                    }
                }
            }
        }

        #endregion //Firmware Download

        #region Guide value

        /// <summary>
        /// This event will be raised, if the guide value provider reports a new position.
        /// </summary>
        public event GuideValueProviders.PositionUpdatedEventHandler GuideValuePositionUpdated;

        /// <summary>
        /// This event will be raised, if the guide value provider reports a new velocity.
        /// </summary>
        public event GuideValueProviders.VelocityUpdatedEventHandler GuideValueVelocityUpdated;

        /// <summary>
        /// Returns early while not online. The work is then moved to the thread pool so that the
        /// provider's callback thread is never blocked by fieldbus sends.
        /// </summary>
        private void GuideValue_PositionUpdated(object sender, double positionDeg, uint positionRaw)
        {
            if (OnlineState != OnlineState.online)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                Message msg;
                // The online state is checked again inside the work item, because the bus may go
                // offline between queueing and execution.
                if (GuideValueTransmission && OnlineState == OnlineState.online && m_currentBusWorker.CreatePdoMessage(guideValPos, positionRaw, out msg))
                {
                    foreach (Device device in DeviceManager.Instance.OnlineDevices)
                    {
                        SendMessage(device.ID, msg);
                    }
                }

                // Subscriber exceptions are swallowed so that one failing listener cannot break
                // the worker thread.
                if (GuideValuePositionUpdated != null)
                {
                    try
                    {
                        GuideValuePositionUpdated(this, positionDeg, positionRaw);
                    }
                    catch { }
                }
            });
        }

        private void GuideValue_VelocityUpdated(object sender, float velocityRps)
        {
            if (OnlineState != OnlineState.online)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                Message msg;
                // Same pattern as for position. The velocity is forwarded with the guideValVel
                // multiplexer to every online device.
                if (GuideValueTransmission && OnlineState == OnlineState.online && m_currentBusWorker.CreatePdoMessage(guideValVel, velocityRps, out msg))
                {
                    foreach (Device device in DeviceManager.Instance.OnlineDevices)
                    {
                        SendMessage(device.ID, msg);
                    }
                }

                if (GuideValueVelocityUpdated != null)
                {
                    try
                    {
                        GuideValueVelocityUpdated(this, velocityRps);
                    }
                    catch { }
                }
            });
        }

        /// <summary>
        /// Gets or sets the guide value provider of the current bus worker.
        /// </summary>
        public GuideValueProviders.IGuideValueProvider GuideValueProvider
        {
            get { return m_currentBusWorker.GuideValueProvider; }
            set
            {
                // Only providers that support the current bus type are accepted; anything else is
                // silently ignored. Handlers are unregistered from the old provider before the
                // swap, so events are not delivered twice.
                if (value != null && value.SupportsBusType(m_currentBusType))
                {
                    m_currentBusWorker.GuideValueProvider.UnregisterPositionEventHandler(new GuideValueProviders.PositionUpdatedEventHandler(GuideValue_PositionUpdated));
                    m_currentBusWorker.GuideValueProvider.UnregisterVelocityEventHandler(new GuideValueProviders.VelocityUpdatedEventHandler(GuideValue_VelocityUpdated));
                    m_currentBusWorker.GuideValueProvider = value;
                    m_currentBusWorker.GuideValueProvider.RegisterPositionEventHandler(new GuideValueProviders.PositionUpdatedEventHandler(GuideValue_PositionUpdated));
                    m_currentBusWorker.GuideValueProvider.RegisterVelocityEventHandler(new GuideValueProviders.VelocityUpdatedEventHandler(GuideValue_VelocityUpdated));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether guide values are transmitted to the online devices.
        /// </summary>
        internal bool GuideValueTransmission { get; set; }

        #endregion //Guide value

        /// <summary>
        /// Constructor
        /// </summary>
        private BusManager()
        {
            BusConfig = new BusConfiguration();
            try
            {
                DDComAbstractionManagerWorker.Instance = new DDComAbstractionManagerWorker();
            }
            catch  { StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Could not load the DDCom abstraction bus interface drivers."); }
            // Execute first to prioritize the loading of WinPCAP
            try
            {
                BusManagerWorker.EplBusManagerWorker.Instance = new BusManagerWorker.EplBusManagerWorker();
                
            }
            catch (Exception ex)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Could not load the POWERLINK bus interface drivers.");
                // The short sleeps keep the three output lines from interleaving or collapsing in
                // the output window.
                Thread.Sleep(5);
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Error message: {0}", ex.Message);
                Thread.Sleep(5);
                StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.MediumLevel, "Please make sure that WinPCAP is installed on the system.");
            }

            try
            {
                // EtherCAT is only supported when a default AppDomain can be found, because its
                // interface object is created inside that domain.
                AppDomain defaultAppDomain = DefaultAppDomain;
                if (defaultAppDomain == null)
                {
                    throw new Exception("The system environment in which the VLT® Servo Toolbox is run does not support EtherCAT.");
                }
                
                BusManagerWorker.EtherCatBusManagerWorker.Instance = new BusManagerWorker.EtherCatBusManagerWorker(defaultAppDomain);
                // BusConfig is given the same interface object that the worker uses, so
                // configuration reads and SDO reads go to the same instance.
                BusConfig.EtherCatConfig.EtherCatInterface = BusManagerWorker.EtherCatBusManagerWorker.Instance.DDEtherCatInterface;
            }
            catch (Exception ex)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Could not load the EtherCAT bus interface drivers.");
                Thread.Sleep(5);
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Error message: {0}", ex.Message);
                Thread.Sleep(5);
                StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.MediumLevel, "Please make sure that WinPCAP is installed on the system.");
            }

            try
            {
                BusManagerWorker.ProfinetBusManagerWorker.Instance = new BusManagerWorker.ProfinetBusManagerWorker();
            }
            catch (Exception ex)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Could not load the PROFINET bus interface drivers.");
                Thread.Sleep(5);
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Error message: {0}", ex.Message);
                Thread.Sleep(5);
                StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.MediumLevel, "Please make sure that WinPCAP is installed on the system.");
            }

            try
            {
                CanBusManagerWorker.Instance = new CanBusManagerWorker();
            }
            catch (Exception ex)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Could not load the CAN bus interface drivers.");
                Thread.Sleep(5);
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.MediumLevel, "Error message: {0}", ex.Message);
            }

            bool connectionState = false;

            try
            {
                // DefaultFieldbus packs two settings into one int. The low 15 bits hold the
                // enumBusType value and bit 15 holds the POWERLINK X20 flag. For example, a stored
                // 0x8002 gives bus type 2 with X20 on, and 0x0002 gives bus type 2 with X20 off.
                // Dispose writes the same layout back.
                enumBusType busType = (enumBusType)(Toolbox.Properties.Settings.Default.DefaultFieldbus & 0x7fff);

                if (busType == enumBusType.None)
                {
                    connectionState = false;
                }
                else
                {
                    CurrentBusType = busType;
                    if (busType == enumBusType.EplBus)
                    {
                        // Only POWERLINK uses bit 15, so for every other bus type it is ignored.
                        BusConfig.PowerlinkConfig.CommunicationOverX20 = ((Toolbox.Properties.Settings.Default.DefaultFieldbus >> 15) & 0x1) == 1;
                    }
                    connectionState = true;
                }
            }
            catch
            {
                connectionState = false;
            }

            // Any failure or an Unknown setting falls back to POWERLINK. The CurrentBusType setter
            // may still refuse the change if WinPcap/Npcap is missing or the POWERLINK worker
            // failed to load.
            if (!connectionState)
            {
                //Default to POWERLINK
                CurrentBusType = enumBusType.EplBus;
            }
        }

        /// <summary>
        /// Disposes the bus manager.
        /// </summary>
        public void Dispose()
        {
            // Disconnect first so that devices are taken offline and the worker is shut down
            // before the settings are stored.
            DisconnectFromNet();

            // Stores the bus type in the low bits and, for POWERLINK over X20, ORs in 0x8000. This
            // mirrors the decoding in the constructor.
            Toolbox.Properties.Settings.Default.DefaultFieldbus = (int)CurrentBusType;
            if (CurrentBusType == enumBusType.EplBus)
            {
                if (Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                {
                    Toolbox.Properties.Settings.Default.DefaultFieldbus = Toolbox.Properties.Settings.Default.DefaultFieldbus | 0x8000;
                }
            }
        }

        /// <summary>
        /// Lazy, thread-safe singleton holder. The explicit static constructor stops the type from
        /// being marked beforefieldinit, so the BusManager is built on the first read of Instance
        /// and not earlier. The constructor loads every bus driver, so the timing of that first
        /// read matters.
        /// </summary>
        private class NestedSingleton
        {
            static NestedSingleton() { }
            internal static readonly BusManager instance = new BusManager();
        }

        /// <summary>
        /// Returns an instance of this singleton class.
        /// </summary>
        /// <returns> Instance of this class. </returns>
        public static BusManager Instance
        {
            get
            {
                return NestedSingleton.instance;
            }
        }

        /// <summary>
        /// Connects to the network with the <c>BusConfiguration.HardwareName</c>, <c>BusConfiguration.HardWare</c> (if available) and <c>BusConfiguration.Baudrate</c> (only used at ACOPOSmicro serial devices).
        /// </summary>
        /// <returns> Indicator if the device has been successfully connected to the network </returns>
        public bool ConnectToNet(INetworkDescriptor netDesc)
        {
            bool returnValue = false;

            lock (m_syncLock)
            {
                // A connect while a disconnect is in progress is refused rather than queued.
                if (m_onlineState == OnlineState.goingOffline)
                {
                    returnValue = false;
                    return returnValue;
                }
            }

            // Reconnecting to the same hardware and name is treated as success without touching
            // the bus. A different target forces a full disconnect first.
            if (OnlineState == OnlineState.online || OnlineState == OnlineState.goingOnline)
            {
                if (m_currentHardware == netDesc.HardWare && m_currentNetName == netDesc.NetName)
                {
                    returnValue = true;
                    return returnValue;
                }
                else
                {
                    DisconnectFromNet();
                }
            }

            lock (m_syncLock)
            {
                m_onlineState = OnlineState.goingOnline;
                // The worker connect runs inside m_syncLock, so other locked members such as
                // Networks and CurrentBusType wait until it finishes.
                returnValue = m_currentBusWorker.ConnectToNetwork(netDesc);

                if (returnValue)
                {
                    m_currentNetwork = netDesc;
                    m_currentNetName = netDesc.NetName;
                    m_currentHardware = netDesc.HardWare;
                    m_currentHardwareName = netDesc.HardWareName;

                    // The baud rate is given in kbit/s, for example 500 maps to Baud500K. Any
                    // other value maps to NONE, which only counts as a failure on buses that
                    // support baud rates. None of the workers shown do.
                    switch (netDesc.BaudRate)
                    {
                        case 50: m_currentBaudRate = enumBaudrate.Baud50K; break;
                        case 125: m_currentBaudRate = enumBaudrate.Baud125K; break;
                        case 250: m_currentBaudRate = enumBaudrate.Baud250K; break;
                        case 500: m_currentBaudRate = enumBaudrate.Baud500K; break;
                        case 1000: m_currentBaudRate = enumBaudrate.Baud1M; break;
                        default:
                            {
                                m_currentBaudRate = enumBaudrate.NONE;
                                if (m_currentBusWorker.SupportsBaudRates)
                                {
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "The baud rate of the network could not be resolved");
                                }
                                break;
                            }
                    }

                    // When the baud rate is unresolved on a baud-rate bus, the worker stays
                    // connected but the state remains goingOnline.
                    if (m_currentBusWorker.SupportsBaudRates && m_currentBaudRate == enumBaudrate.NONE)
                    {
                        returnValue = false;
                    }
                    else
                    {
                        m_onlineState = OnlineState.online;

                        if (Connected != null)
                            Connected(this, new BusEventArgs(netDesc, m_currentBusType));
                    }
                }
                else
                {
                    // On failure all cached connection data is cleared, so that a later
                    // same-target check cannot match stale values.
                    m_onlineState = OnlineState.offline;

                    m_currentNetName = string.Empty;
                    m_currentHardware = 0;
                    m_currentHardwareName = String.Empty;
                    m_currentBaudRate = enumBaudrate.NONE;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Disconnects the bus communication component from the current network.
        /// </summary>
        public void DisconnectFromNet()
        {
            lock (m_syncLock)
            {
                // Idempotent: a second call while going offline or already offline returns
                // immediately, so the Disconnected event is raised only once per connect.
                if (m_onlineState == OnlineState.goingOffline || m_onlineState == OnlineState.offline)
                {
                    return;
                }
                else
                {
                    m_onlineState = OnlineState.goingOffline;
                }
            }

            // Devices are taken offline outside the lock. TryGoOffline may call back into the
            // BusManager, for example through SendMessage.
            foreach (Device d in DeviceManager.Instance.Devices)
            {
                DeviceManager.Instance.TryGoOffline(d);
            }

            lock (m_syncLock)
            {
                try
                {
                    if (m_currentBusWorker != null)
                    {
                        // Disposing the worker shuts down its stack, but the worker object is kept
                        // and reused on the next connect.
                        m_currentBusWorker.Dispose();
                    }

                    m_currentNetName = String.Empty;
                    m_currentHardware = 0;
                    m_currentBaudRate = enumBaudrate.NONE;
                }
                catch { }
                finally
                {
                    // The state always ends offline, even if the worker's Dispose throws.
                    m_onlineState = OnlineState.offline;
                }
            }

            if (Disconnected != null)
            {
                Disconnected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Evaluates the device type of the connected device.
        /// </summary>
        /// <param name="deviceNode"> The node id of the device. </param>
        /// <returns> Indicator which device type has been identified.</returns>
        public void GetDeviceType(ushort deviceNode, out FirmwareVersion firmwareVer)
        {
            m_currentBusWorker.GetDeviceType(deviceNode,
                                               out firmwareVer);
        }

        /// <summary>
        /// Object dictionary multiplexers used for the guide value position and velocity PDOs.
        /// </summary>
        private static ODMultiplexer guideValPos = new ODMultiplexer(0x2060);
        private static ODMultiplexer guideValVel = new ODMultiplexer(0x2064);

        /// <summary>
        /// Searches for all POWERLINK devices in the connected network.
        /// To receive the status updates while searching for connected devices, use <see cref="SearchForConnectedDevices(uint, uint, AsyncCallback, bool)"/>
        /// </summary>
        /// <returns> A List of all detected devices on the network.</returns>
        public List<Device> SearchForConnectedDevices(bool promptDownloadFromDevice)
        {
            // Returns null rather than an empty list when not online, so callers must check for
            // null.
            if (m_onlineState != OnlineState.online)
            {
                return null;
            }

            lock (m_syncLock)
            {
                return m_currentBusWorker.SearchForConnectedDevices(promptDownloadFromDevice);
            }
        }

        /// <summary>
        /// Searches for all POWERLINK devices in the connected network.
        /// To receive the status updates while searching for connected devices, use <see cref="SearchForConnectedDevices(uint, uint, AsyncCallback, bool)"/>
        /// </summary>
        /// /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
        /// <returns> A List of all detected devices on the network.</returns>
        public List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback updateCallback, bool promptDownloadFromDevice)
        {
            if (m_onlineState != OnlineState.online)
            {
                return null;
            }
            // Unlike the overload above, this search does not take m_syncLock. This lets a long
            // scan run while other callers use the bus.
            return m_currentBusWorker.SearchForConnectedDevices(rangeFromId, rangeToId, updateCallback, promptDownloadFromDevice);
        }

        /// <summary>
        /// Searches for all POWERLINK devices in the connected network.
        /// To receive the status updates while searching for connected devices, use <see cref="SearchForConnectedDevices(uint, uint, AsyncCallback, bool)"/>
        /// </summary>
        /// <param name="rangeFromId">The first node Id to search for in the network.</param>
        /// <param name="rangeToId">The last node Id to search for in the network.</param>
        /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery or always (NO_CHANGE) download fimrware from device even if there is an already active firmware type with the same nae or not</param>
        /// <returns> A List of all detected devices on the network.</returns>
        public List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, bool promptDownloadFromDevice)
        {
            return SearchForConnectedDevices(rangeFromId, rangeToId, result =>
            {
                // The callback result is expected to be a DeviceConnectionStatusResult, which is
                // what InvokeUpdate produces.
                StandardOutput.WriteLine(LoggingLevel.Verbose, "Device search, {0}% complete", (result as DeviceConnectionStatusResult).State.Progress);
                return;
            }, promptDownloadFromDevice);
        }

        /// <summary>
        /// Resets a remote node via NMT command.
        /// </summary>
        /// <param name="nodeId"> the address of the node to reset. </param>
        public void ResetRemoteNode(byte nodeId)
        {
            if (m_currentBusWorker != null)
            {
                m_currentBusWorker.ResetRemoteNode(nodeId);
            }
        }

        /// <summary>
        /// Resets a remote node's software via NMT command.
        /// </summary>
        /// <param name="nodeId"> the address of the node to reset. </param>
        public void ResetSoftware(byte nodeId)
        {
            if (m_currentBusWorker != null)
            {
                m_currentBusWorker.ResetSoftware(nodeId);
            }
        }

        /// <summary>
        /// Starts a remote node or all remote nodes via NMT.
        /// </summary>
        /// <param name="nodeId"> the address of the node to start. </param>
        public void StartRemoteNode(byte nodeId)
        {
            if (m_currentBusWorker != null)
            {
                m_currentBusWorker.StartRemoteNode(nodeId);
            }
        }

        /// <summary>
        /// Sets a remote node or all remote nodes to the PreOperational state via NMT command.
        /// </summary>
        /// <param name="nodeId"> the address of the node to set to pre operational state. </param>
        public void EnterPreOperational(byte nodeId)
        {
            if (m_currentBusWorker != null)
            {
                m_currentBusWorker.EnterPreOperational(nodeId);
            }
        }

        /// <summary>
        /// Stops a remote node or all remote nodes via NMT.
        /// </summary>
        /// <param name="nodeId"> the address of the node to stop. </param>
        public void StopRemoteNode(byte nodeId)
        {
            if (m_currentBusWorker != null)
            {
                m_currentBusWorker.StopRemoteNode(nodeId);
            }
        }

        /// <summary>
        /// Resets a remote node's communication settings.
        /// </summary>
        /// <param name="nodeId"> the address of the node to reset. </param>
        public void ResetCommunication(byte nodeId)
        {
            if (m_currentBusWorker != null)
            {
                m_currentBusWorker.ResetCommunication(nodeId);
            }
        }

        /// <summary>
        /// Resets POWERLINK at all nodes.
        /// </summary>
        public void ResetHardware()
        {
            if (m_currentBusWorker != null)
            {
                m_currentBusWorker.ResetHardware();
            }
        }

        /// <summary>
        /// Determines if NMT state of the device supports firmware download.
        /// </summary>
        /// <param name="errorMessage">error message describing why current bus state does not support firmware download</param>
        /// <returns></returns>
        public bool StateSupportsFirmwareDownload(out string errorMessage)
        {
            if (m_currentBusWorker == null)
            {
                errorMessage = "Bus connection error.";
                return false;
            }
            else if (m_onlineState != OnlineState.online)
            {
                errorMessage = "Not connected.";
                return false;
            }
            else
            {
                return m_currentBusWorker.CurrentStateSupportsFirmwareDownload(out errorMessage);
            }
        }

        /// <summary>
        /// Sends fieldbus commands that are part of the firmware download procedure.
        /// </summary>
        /// <param name="commandCode">the firwmare command</param>
        /// <param name="cmdInfo">source index</param>
        /// <param name="ptr">source sub index</param>
        /// <returns></returns>
        internal bool SendDownloadCmd(FirmwareCommandCode commandCode, ushort cmdInfo, uint ptr)
        {
            if (m_currentBusWorker != null)
                return m_currentBusWorker.SendDownloadCmd(commandCode, cmdInfo, ptr);
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sends firmware file data via fieldbus.
        /// </summary>
        /// <param name="data">the firmware file data</param>
        /// <param name="len">data length</param>
        /// <returns></returns>
        internal bool SendDataMessage(byte[] data, byte len)
        {
            if (m_currentBusWorker != null)
                return m_currentBusWorker.SendDataMessage(data, len);
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sends a message to specified node.
        /// </summary>
        /// <param name="nodeId">the node address</param>
        /// <param name="msg">the message</param>
        /// <returns></returns>
        internal bool SendMessage(byte nodeId, Message msg)
        {
            if (m_currentBusWorker != null)
                return m_currentBusWorker.SendMessage(nodeId, msg);
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Create a bus for communication with a specific device.
        /// </summary>
        /// <param name="nodeId"> The device's node address. </param>
        /// <param name="baudRate"> The communication baud rate.</param>
        /// <returns></returns>
        internal DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate)
        {
            return CreateDeviceBus(nodeId, baudRate, null, null);
        }

        /// <summary>
        ///  Create a bus for communication with a specific device.
        /// </summary>
        /// <param name="nodeId"> The device's node address. </param>
        /// <param name="baudRate"> The communication baud rate.</param>
        /// <param name="contextSensitiveMap"> A <see cref="CsOdMap"/> containing definitions of context sensitive objects in a device.</param>
        /// <param name="tag"> A user variable associated with the bus entry. </param>
        /// <returns></returns>
        internal DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitiveMap, object tag)
        {
            if (m_currentBusWorker != null)
            {
                return m_currentBusWorker.CreateDeviceBus(nodeId, baudRate, contextSensitiveMap, tag);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Create a bus for communication with a specific device on a specific bus.
        /// </summary>
        /// <param name="nodeId"> The device's node address. </param>
        /// <param name="baudRate"> The communication baud rate.</param>
        /// <param name="contextSensitiveMap"> A <see cref="CsOdMap"/> containing definitions of context sensitive objects in a device.</param>
        /// <param name="tag"> A user variable associated with the bus entry. </param>
        /// <returns></returns>
        internal DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, enumBusType busType, ContextSensitivePdo.CsOdMap contextSensitiveMap, object tag)
        {
            //If the device bus belongs to the current bus type, delegate the process to the corresponding bus manager class through recursion
            if (busType == CurrentBusType)
            {
                return CreateDeviceBus(nodeId, baudRate, contextSensitiveMap, tag);
            }

            //Otherwise, create the device bus.
            DeviceBus db;
            switch (busType)
            {
                case enumBusType.EplBus:

                    try
                    {
                        db = BusManagerWorker.EplBusManagerWorker.Instance.CreateDeviceBus(nodeId, baudRate, contextSensitiveMap, tag);
                    }
                    catch
                    {
                        db = null;
                    }
                    break;
                case enumBusType.EtherCATBus:
                    try
                    {
                        db = BusManagerWorker.EtherCatBusManagerWorker.Instance.CreateDeviceBus(nodeId, baudRate, contextSensitiveMap, tag);
                    }
                    catch
                    {
                        db = null;
                    }
                    break;
                case enumBusType.ProfiNetBus:
                    try
                    {
                        db = BusManagerWorker.ProfinetBusManagerWorker.Instance.CreateDeviceBus(nodeId, baudRate, contextSensitiveMap, tag);
                    }
                    catch
                    {
                        db = null;
                    }
                    break;
                default:
                    // An unknown bus type returns null without trying any worker.
                    return null;
            }

            return db;
        }

        /// <summary>
        ///  Goes online with a batch of devices.
        /// </summary>
        /// <param name="devices"> The batch of devices to go online with. </param>
        /// <param name="failedDevices"> A list of devices that could not go online. </param>
        /// <param name="state"> The connection state.</param>
        internal void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state)
        {
            // The pre-initialised list is overwritten by the worker's out parameter. It only
            // matters if the worker throws before assigning it.
            failedDevices = new List<Device>();
            m_currentBusWorker.GoOnlineBatch(devices, out failedDevices, state);
        }

        #region Manager worker Classes

        /// <summary>
        /// Base class of the bus manager workers that handle a specific fieldbus.
        /// </summary>
        public abstract class BusManagerWorker : MarshalByRefObject, IDisposable
        {
            
            /// <summary>
            /// Gets or sets the message polling handler.
            /// </summary>
            public DeviceManager.IMessagePollingHandler MessagePollingHandler { get; protected set; }

            /// <summary>
            /// Returns <c>true</c> if the bus manager supports baud rate changing.
            /// </summary>
            public abstract bool SupportsBaudRates { get; }

            /// <summary>
            /// Gets or sets the encoder simulator to be run during online communication with the device.
            /// </summary>
            public abstract GuideValueProviders.IGuideValueProvider GuideValueProvider { get; set; }

            /// <summary>
            /// Returns the current active windows network interface.
            /// </summary>
            public abstract NetworkInterface ActiveWindowsNetInterface { get; }

            /// <summary>
            /// Constructor
            /// </summary>
            public BusManagerWorker()
            {
                // These are static system events. Every worker instance subscribes and never
                // unsubscribes, so each of them reacts to adapter changes for as long as the
                // process runs.
                NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
                NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
            }

            void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
            {
                HandleNetworkEvent();
            }

            void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
            {
                HandleNetworkEvent();
            }

            /// <summary>
            /// Implements the handling of disabled or deactivated network interfaces / unplugged cables.
            /// </summary>
            protected void HandleNetworkEvent()
            {
                // Only reacts while online. A missing interface or an interface that is no longer
                // Up forces a full disconnect.
                if (BusManager.Instance.OnlineState == OnlineState.online)
                {
                    if (ActiveWindowsNetInterface == null)
                    {
                        StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "The current network interface is not available anymore.");
                        BusManager.Instance.DisconnectFromNet();
                    }
                    else if (ActiveWindowsNetInterface.OperationalStatus != OperationalStatus.Up)
                    {
                        StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "The current network interface was deactivated or physically disconnected.");
                        StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.Verbose, "Network interface state of {0}: {1}.", ActiveWindowsNetInterface.Description, ActiveWindowsNetInterface.OperationalStatus);
                        BusManager.Instance.DisconnectFromNet();
                    }
                }
            }

            /// <summary>
            /// Implements a search operation of all devices in the network. The progress of the operation can be seen <c>AsyncCallback</c> delegate given.
            /// </summary>
            /// <param name="rangeFromId"> The node id from to search.</param>
            /// <param name="rangeToId"> The node id to search.</param>
            /// <param name="statusUpdate"> The <c>AsyncCallback</c> delegate to report the search progress.</param>
            /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
            /// <returns> List of found devices </returns>
            public abstract List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback statusUpdate, bool promptDownloadFromDevice);

            /// <summary>
            /// Implements a search operation of all devices in the network. The progress of the operation can be seen <c>AsyncCallback</c> delegate given.
            /// </summary>
            /// <param name="rangeFromId"> The node id from to search.</param>
            /// <param name="rangeToId"> The node id to search.</param>
            /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
            /// <returns> List of found devices </returns>
            public List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, bool promptDownloadFromDevice)
            {
                return SearchForConnectedDevices(rangeFromId, rangeToId,
                                                    result => { },
                                                    promptDownloadFromDevice);
            }

            /// <summary>
            /// Scans for firmware information on a node.
            /// </summary>
            /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
            /// <returns> List of found devices </returns>
            public List<Device> SearchForConnectedDevices(bool promptDownloadFromDevice)
            {
                return SearchForConnectedDevices(result => { }, promptDownloadFromDevice);
            }

            /// <summary>
            /// Implements a search operation of all devices in the network. The progress of the operation can be seen <c>AsyncCallback</c> delegate given.
            /// </summary>
            /// <param name="statusUpdate"> The <c>AsyncCallback</c> delegate to report the search progress.</param>
            /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
            /// <returns> List of found devices </returns>
            public abstract List<Device> SearchForConnectedDevices(AsyncCallback statusUpdate, bool promptDownloadFromDevice);

            /// <summary>
            /// Evaluates the device type from the connected device.
            /// </summary>
            /// <param name="deviceNode"> The node id of the device. </param>
            /// <returns> An evaluated device type of the specific node. <c>enumDeviceType</c></returns>
            public abstract void GetDeviceType(ushort deviceNode,
                                               out FirmwareVersion firmwareVer
                                               );


            /// <summary>
            /// Finds all supported networks from the device itself.
            /// </summary>
            /// <returns> A list of all supported networks. <c>List</c> </returns>
            public abstract List<INetworkDescriptor> GetNetworkDescriptors();

            /// <summary>
            /// Connects to a network described by the passed network descriptor.
            /// </summary>
            /// <param name="network"> The network descriptor of the network to connect to.</param>
            /// <returns> A flag if he connecting was successfull or not.</returns>
            public abstract bool ConnectToNetwork(INetworkDescriptor network);


            /// <summary>
            /// Starts a remote device or all nodes of the network.
            /// </summary>
            /// <param name="nodeId"> The device node id to start.</param>
            public abstract void StartRemoteNode(byte nodeId);

            /// <summary>
            /// Sets devices into the Pre Operational state.
            /// </summary>
            /// <param name="nodeId"> The device node id to enter into the Pre Operational state.</param>
            public abstract void EnterPreOperational(byte nodeId);

            /// <summary>
            /// Resets a remote device.
            /// </summary>
            /// <param name="nodeId"> The device node id to reset.</param>
            public abstract void ResetRemoteNode(byte nodeId);

            /// <summary>
            /// Resets a remote device software.
            /// </summary>
            /// <param name="nodeId"> The device node id to reset.</param>
            public abstract void ResetSoftware(byte nodeId);

            /// <summary>
            /// Stops a remote device or all nodes of the network.
            /// </summary>
            /// <param name="nodeId"> The device node id to stop.</param>
            public abstract void StopRemoteNode(byte nodeId);

            /// <summary>
            /// Resets the communication.
            /// </summary>
            /// <param name="nodeId"> The device node id to reset.</param>
            public abstract void ResetCommunication(byte nodeId);

            /// <summary>
            /// Resets the hardware.
            /// </summary>
            public abstract void ResetHardware();

            /// <summary>
            /// Adds a device to the device list of the communication object and searches for available Objectioctionaries.
            /// </summary>
            /// <returns></returns>
            public abstract DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitivePdoMap, object tag);

            /// <summary>
            /// Sends fieldbus commands that are part of the firmware download procedure.
            /// </summary>
            /// <param name="commandCode">the firwmare command</param>
            /// <param name="cmdInfo">source index</param>
            /// <param name="ptr">source sub index</param>
            /// <returns></returns>
            public abstract bool SendDownloadCmd(FirmwareCommandCode commandCode, ushort cmdInfo, uint ptr);
            /// <summary>
            /// Sends firmware file data via fieldbus.
            /// </summary>
            /// <param name="data">the firmware file data</param>
            /// <param name="len">data length</param>
            /// <returns></returns>
            public abstract bool SendDataMessage(byte[] data, byte len);
            /// <summary>
            /// Creates bus specific process data object.
            /// </summary>
            /// <param name="mux">multiplexor value of output process data object</param>
            /// <param name="value">the value to pass via the multiplexor PDO object</param>
            /// <param name="msg">the created message</param>
            /// <returns></returns>
            public abstract bool CreatePdoMessage(ODMultiplexer mux, object value, out Message msg);
            /// <summary>
            /// Sends a message to specified node.
            /// </summary>
            /// <param name="nodeId">the node address</param>
            /// <param name="msg">the message</param>
            /// <returns></returns>
            public abstract bool SendMessage(byte nodeId, Message message);

            /// <summary>
            /// Fieldbus dependent implementation for disposing the communicaiton interface.
            /// </summary>
            public abstract void Dispose();

            internal abstract void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state);

            /// <summary>
            /// Determines if NMT state of the device supports firmware download.
            /// </summary>
            /// <param name="errorMessage">error message describing why current bus state does not support firmware download</param>
            /// <returns></returns>
            public abstract bool CurrentStateSupportsFirmwareDownload(out string errorMessage);

            /// <summary>
            /// Posts the device search progress as an asynchronous pattern.
            /// </summary>
            /// <param name="update"> Callback to execute.</param>
            /// <param name="state"> State of the status update.</param>
            protected static void InvokeUpdate(AsyncCallback update, DeviceConnectionState state)
            {
                // Progress callbacks run on the thread pool, so their order relative to each other
                // and to the search is not guaranteed. The same DeviceConnectionState object is
                // passed each time, so a callback sees its current values, not a snapshot.
                ThreadPool.QueueUserWorkItem((s) =>
                {
                    update(new DeviceConnectionStatusResult(s as DeviceConnectionState));
                    return;
                }, state);
            }

            /// <summary>
            /// Manages the processes running on the main domain and linked to the EtherCAT bus communication.
            /// </summary>
            public class EtherCatBusManagerWorker : BusManagerWorker
            {
                #region Singleton Pattern

                /// <summary>
                /// Instance of the EtherCAT bus manager worker class.
                /// </summary>
                public static BusManagerWorker.EtherCatBusManagerWorker Instance;

                #endregion //Singleton Pattern

                #region Multiple appdomain communication
                // To create a new instance of DDEI in the default appDomain
                // the BusManager.AppDomainWrapper class is used for interprocess communication
                # endregion //Multiple appdomain communication

                /// <summary>
                /// Gets or sets the encoder simulator to be run during online communication with the device.
                /// </summary>
                public override GuideValueProviders.IGuideValueProvider GuideValueProvider { get; set; }

                /// <summary>
                /// Returns the Windows network interface with which the network interface of the current EtherCAT network descriptor refers to.
                /// </summary>
                public override NetworkInterface ActiveWindowsNetInterface
                {
                    get { return GetWindowsNetIf(DDEtherCatInterface.NetworkInterface); }
                }

                private AppDomainWrapper m_appDomainWrapper;

                /// <summary>
                /// Contains the communication object for the EtherCAT network access.
                /// </summary>
                public Dorrevia.Toolbox.DDEI.DDEI DDEtherCatInterface
                {
                    get { return m_appDomainWrapper.DDEtherCatInterface; }
                }

                #region Constructors

                private Dictionary<byte, EtherCatBus> m_createdBuses;
                private DateTime m_lastNmtStateUpdateTime = DateTime.MinValue;

                /// <summary>
                /// Parameterized constructor.
                /// </summary>
                /// <param name="appDomain"> The application domain to work with. </param>
                public EtherCatBusManagerWorker(AppDomain appDomain)
                {
                    m_createdBuses = new Dictionary<byte, EtherCatBus>();

                    // The assembly is loaded into the target domain before the wrapper is created
                    // there. If the name-based load fails, the fallback loads Toolbox.dll from the
                    // working directory.
                    appDomain.Load(this.GetType().Assembly.GetName());

                    String appDomainWrapperClass = typeof(AppDomainWrapper).FullName;
                    try
                    {
                        String assemblyName = this.GetType().Assembly.FullName;
                        m_appDomainWrapper = (AppDomainWrapper)appDomain.CreateInstanceAndUnwrap(assemblyName, appDomainWrapperClass);
                    }
                    catch (FileNotFoundException)
                    {
                        m_appDomainWrapper = (AppDomainWrapper)appDomain.CreateInstanceFromAndUnwrap("Toolbox.dll", appDomainWrapperClass);
                    }
                    GuideValueProvider = GuideValueProviders.EncoderSimulatorIsd510.Instance;

                    // The Sync handler runs on every cycle of the EtherCAT interface.
                    DDEtherCatInterface.Sync += new DDEISyncEventHandler(Instance_Sync);
                }

                void Instance_Sync()
                {
                    if (!DDEtherCatInterface.SuspendCyclicCommunication)
                    {
                        TimeSpan nmtStateUpdateTimespan = System.DateTime.Now.Subtract(m_lastNmtStateUpdateTime);
                        // Throttles NMT state polling to at most about one call every 10 ms,
                        // however fast Sync fires.
                        if (nmtStateUpdateTimespan.TotalMilliseconds > 10)
                        {
                            DDEtherCatInterface.UpdateAllNmtStates();
                            m_lastNmtStateUpdateTime = DateTime.Now;
                        }
                    }
                }
                #endregion //Constructors

                #region BusManagerWorker

                /// <summary>
                /// Returns <c>true</c> if the bus manager supports baud rate changing.
                /// </summary>
                public override bool SupportsBaudRates
                {
                    get { return false; }
                }

                #region Search Updates

                /// <summary>
                /// Searches for all EtherCAT devices in the connected network.
                /// </summary>
                /// <param name="rangeFromId">The first node Id to search for in the network.</param>
                /// <param name="rangeToId">The last node Id to search for in the network.</param>
                /// <param name="statusUpdate">The status update on finding devices.</param>
                /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
                /// <returns> A List of all detected devices on the network.</returns>
                public override List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback statusUpdate, bool promptDownloadFromDevice)
                {
                    //Ensure, that the application folder is loaded, as the device factory methods needs it to construct the devices according to the configuration files.
                    if (String.IsNullOrEmpty(MainForm.ApplicationFolder))
                        MainForm.LoadApplicationFolder(String.Empty);

                    DeviceConnectionState state = new DeviceConnectionState() { Progress = 0, State = enumDeviceConnectionState.Running };

                    DeviceManager.Instance.ReadApplicationAndSoftwareTypes();

                    List<DDEISlave> ddeiFoundDeviceList = DDEtherCatInterface.SearchForAvailableDevices();

                    List<Device> result = new List<Device>();
                    state.Progress = 80;
                    InvokeUpdate(statusUpdate, state);

                    // Only slaves whose SlaveIndex lies in [rangeFromId, rangeToId] are kept. The
                    // index is narrowed to a byte for the device ID.
                    foreach (DDEISlave deviceInfo in ddeiFoundDeviceList)
                    {
                        if (deviceInfo.SlaveIndex >= rangeFromId && deviceInfo.SlaveIndex <= rangeToId)
                        {
                            FirmwareVersion firmwareVersion;
                            GetDeviceType((ushort)deviceInfo.SlaveIndex, out firmwareVersion);

                            Device device = null;

                            if (firmwareVersion.DeviceType != enumDeviceType.Unknown)
                            {
                                device = Device.CreateDevice(BusManager.Instance.CurrentBaudRate, firmwareVersion, (byte)deviceInfo.SlaveIndex, "firmware_" + firmwareVersion.DeviceType.ToString().ToLower(), Path.Combine(MainForm.ApplicationFolder, "Config"), promptDownloadFromDevice);
                            }
                            else
                            {
                                device = new UnknownDevice((byte)deviceInfo.SlaveIndex, firmwareVersion);
                            }

                            result.Add(device);
                        }
                    }

                    state.Progress = 80;
                    state.State = enumDeviceConnectionState.Success;
                    InvokeUpdate(statusUpdate, state);

                    return result;
                }

                /// <summary>
                /// Scans for firmware information on a node.
                /// </summary>
                /// <param name="statusUpdate">The status update on finding devices.</param>
                /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
                /// <returns> A List of all detected devices on the network.</returns>
                public override List<Device> SearchForConnectedDevices(AsyncCallback statusUpdate, bool promptDownloadFromDevice)
                {
                    // The default range 1..239 matches the POWERLINK search range.
                    return SearchForConnectedDevices(1, 239, statusUpdate, promptDownloadFromDevice);
                }
                #endregion //Search Updates

                /// <summary>
                /// Evaluates the device type from the connected device.
                /// </summary>
                /// <param name="deviceNode"> The node id of the device. </param>
                /// <returns> An evaluated device type of the specific node. <c>enumDeviceType</c></returns>
                public override void GetDeviceType(ushort deviceNode,
                                                   out FirmwareVersion firmwareVer
                                                   )
                {
                    // dataSize is passed by ref and may be changed by each read. Later reads,
                    // including the ident string, reuse whatever value the previous read left.
                    UInt32 dataSize = 2;
                    Byte[] readData = new Byte[dataSize];
                    UInt16 applicationTypeCode = 0;

                    UInt16 softwareVersionMajor;
                    UInt16 softwareVersionMinor;
                    UInt16 softwareVersionPatch;
                    String softwareVersionIdent;

                    Boolean result = true;

                    //Read application type code
                    try
                    {
                        // Reads object 0x4000, sub-indices 1 to 5 in order: application type code,
                        // major, minor, patch and ident. A result greater than 0 means success.
                        Int32 ddeiResult = BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.ReadSdo(deviceNode, 0x4000, 0x01, ref dataSize, out readData, out UInt32 abortCode);

                        if (ddeiResult > 0)
                        {
                            applicationTypeCode = BitConverter.ToUInt16(readData, 0);
                            result = (ddeiResult > 0);
                        }
                        else
                        {
                            applicationTypeCode = 0;
                            result = false;
                        }
                    }
                    catch (Exception)
                    {
                        applicationTypeCode = 0;
                        result = false;
                    }

                    //Read software version major
                    try
                    {
                        Int32 ddeiResult = DDEtherCatInterface.ReadSdo(deviceNode, 0x4000, 0x02, ref dataSize, out readData, out UInt32 abortCode);

                        if (ddeiResult > 0)
                        {
                            softwareVersionMajor = BitConverter.ToUInt16(readData, 0);
                            result = (ddeiResult > 0);
                        }
                        else
                        {
                            softwareVersionMajor = 1;
                            result = false;
                        }
                    }
                    catch (Exception)
                    {
                        softwareVersionMajor = 0;
                        result = false;
                    }

                    byte addition = 0;
                    // A major version of 0x1F or application type 0x420 marks the alternate
                    // layout. The major is forced to 2 and the minor and patch are read one
                    // sub-index later (4 and 5). Sub-index 5 then holds the patch, so the ident
                    // read is skipped.
                    if (softwareVersionMajor == 0x1f || applicationTypeCode == 0x420)
                    {
                        softwareVersionMajor = 0x2;
                        addition = 0x1;
                    }

                    //Read software version minor
                    try
                    {
                        Int32 ddeiResult = DDEtherCatInterface.ReadSdo(deviceNode, 0x4000, (byte)(0x3 + addition), ref dataSize, out readData, out UInt32 abortCode);

                        if (ddeiResult > 0)
                        {
                            softwareVersionMinor = BitConverter.ToUInt16(readData, 0);
                            result = (ddeiResult > 0);
                        }
                        else
                        {
                            softwareVersionMinor = 0;
                            result = false;
                        }
                    }
                    catch (Exception)
                    {
                        softwareVersionMinor = 0;
                        result = false;
                    }

                    //Read software version patch
                    try
                    {
                        Int32 ddeiResult = DDEtherCatInterface.ReadSdo(deviceNode, 0x4000, (byte)(0x4 + addition), ref dataSize, out readData, out UInt32 abortCode);

                        if (ddeiResult > 0)
                        {
                            softwareVersionPatch = BitConverter.ToUInt16(readData, 0);
                            result = (ddeiResult > 0);
                        }
                        else
                        {
                            softwareVersionPatch = 0;
                            result = false;
                        }
                    }
                    catch (Exception)
                    {
                        softwareVersionPatch = 0;
                        result = false;
                    }

                    if (addition == 0)
                    {
                        //Read application type ident
                        try
                        {
                            Int32 ddeiResult = DDEtherCatInterface.ReadSdo(deviceNode, 0x4000, 0x05, ref dataSize, out readData, out UInt32 abortCode);

                            if (ddeiResult > 0)
                            {
                                softwareVersionIdent = Encoding.UTF8.GetString(readData, 0, (int)dataSize);

                                result = (ddeiResult > 0);
                            }
                            else
                            {
                                softwareVersionIdent = string.Empty;
                                result = false;
                            }
                        }
                        catch (Exception)
                        {
                            softwareVersionIdent = string.Empty;
                            result = false;
                        }
                    }
                    else
                    {
                        softwareVersionIdent = string.Empty;
                    }

                    // IsFullValid ends up reflecting only the last read that ran. An earlier
                    // failure followed by a later success still gives true.
                    firmwareVer = new FirmwareVersion(softwareVersionMajor, softwareVersionMinor, softwareVersionPatch, softwareVersionIdent) { ApplicationTypeCode = applicationTypeCode, IsFullValid = result };
                }

                #endregion //BusManagerWorker

                #region DDEISupport

                /// <summary>
                /// Finds all supported networks from the device itself.
                /// </summary>
                /// <returns> A list of all supported networks. <c>List</c> </returns>
                public override List<INetworkDescriptor> GetNetworkDescriptors()
                {
                    List<INetworkDescriptor> networkList = new List<INetworkDescriptor>();
                    try
                    {
                        foreach (DDEINetworkInterface ddeiNetworkInterface in DDEtherCatInterface.GetAvailableNetworks())
                        {
                            NetworkInterface windowsNetIf = GetWindowsNetIf(ddeiNetworkInterface);
                            if(windowsNetIf != null)
                            {
                                networkList.Add(new EtherCatNetworkDescriptor(ddeiNetworkInterface, windowsNetIf));
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        StandardOutput.WriteLine(LoggingLevel.Verbose, "Error getting network descriptors: {0}", e.Message);
                    }
                    
                    return networkList;
                }
                
                /// <summary>
                /// Returns the active windows network interface with which the network identifier of the EtherCAT network descriptor refers to.
                /// </summary>
                /// <param name="ni"> The DDEI network interface to find the active windows network interface of. </param>
                /// <returns> The active windows network interface of the EtherCAT network descriptor. </returns>
                public static NetworkInterface GetWindowsNetIf(DDEINetworkInterface ni)
                {
                    String networkId = ni.Name;
                    // Adapter names carry a GUID after a prefix, and the part from "{" on is
                    // matched against the Windows NetworkInterface.Id. For example, "prefix{ABC}"
                    // becomes "{ABC}". A name without "{", or one that starts with it, gives null.
                    if (networkId.IndexOf("{") > 0)
                    {
                        networkId = networkId.Substring(networkId.IndexOf("{"));
                        var results = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.Id.Equals(networkId) || ("{" + n.Id + "}").Equals(networkId));
                        // Exactly one match is required, so zero or duplicate matches give null.
                        if (results.Count() == 1)
                        {
                            //Check, if the not-null interface is returned.
                            return results.ElementAt(0);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                #endregion //DDEISupport

                #region DDEI - Toolbox command interface

                /// <summary>
                /// Connects to a network.
                /// </summary>
                /// <param name="network">The network descriptor of the network. </param>
                /// <returns> A flag if he connecting was successfull or not.</returns>
                public override bool ConnectToNetwork(INetworkDescriptor network)
                {
                    int resultState = -1;

                    if (network as EtherCatNetworkDescriptor != null)
                    {
                        uint ncc = BusManager.Instance.BusConfig.EtherCatConfig.NMT_CycleLen_U32;
                        
                        // PDO processing is suspended before Initialize when cyclic communication
                        // is active, so no process data is exchanged during re-initialisation.
                        if (BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.CyclicCommunication)
                        {
                            BusManager.Instance.BusConfig.EtherCatConfig.SuspendPdoProcessing = true;
                        }

                        resultState = DDEtherCatInterface.Initialize(((EtherCatNetworkDescriptor)network).DDEIInterface, ncc);
                    }
                    
                    // The DDEI Initialize result must be positive. A descriptor that is not an
                    // EtherCatNetworkDescriptor leaves -1 and fails.
                    return resultState > 0;
                }

                /// <summary>
                /// Starts a remote device or all nodes of the network.
                /// </summary>
                /// <param name="nodeId"> The device node id to start.</param>
                public override void StartRemoteNode(byte nodeId)
                {
                    DDEtherCatInterface.EnterNmtState(nodeId, NmtState.Operational);
                }

                /// <summary>
                /// Sets devices into the Pre Operational state.
                /// </summary>
                /// <param name="nodeId"> The device node id to enter into the Pre Operational state.</param>
                public override void EnterPreOperational(byte nodeId)
                {
                    DDEtherCatInterface.EnterNmtState(nodeId, NmtState.PreOperational);
                }

                /// <summary>
                /// Sets devices into the Safe Operational state.
                /// </summary>
                /// <param name="nodeId"> The device node id to enter into the Safe Operational state.</param>
                public void EnterSafeOperational(byte nodeId)
                {
                    DDEtherCatInterface.EnterNmtState(nodeId, NmtState.SafeOperational);
                }

                /// <summary>
                /// Resets a remote device.
                /// </summary>
                /// <param name="nodeId"> The device node id to reset.</param>
                public override void ResetRemoteNode(byte nodeId)
                {
                    // One budget of about 1500 polls at 1 ms each is shared by the whole chain
                    // INIT → PREOP → SAFEOP → OP. A slow first step leaves less time for the later
                    // ones. Each step is only attempted if time remains after the previous one.
                    int timeout = 1500;
                    DDEtherCatInterface.EnterNmtState(nodeId, NmtState.Initialisation);
                    
                    while (DDEtherCatInterface.GetNmtState(nodeId) != NmtState.Initialisation && timeout >= 0)
                    {
                        System.Threading.Thread.Sleep(1);
                        timeout--;
                    }

                    if (timeout > 0)
                    {
                        DDEtherCatInterface.EnterNmtState(nodeId, NmtState.PreOperational);

                        while (DDEtherCatInterface.GetNmtState(nodeId) != NmtState.PreOperational && timeout >= 0)
                        {
                            System.Threading.Thread.Sleep(1);
                            timeout--;
                        }

                        if (timeout > 0)
                        {

                            DDEtherCatInterface.EnterNmtState(nodeId, NmtState.SafeOperational);

                            while (DDEtherCatInterface.GetNmtState(nodeId) != NmtState.SafeOperational && timeout >= 0)
                            {
                                System.Threading.Thread.Sleep(1);
                                timeout--;
                            }

                            if (timeout > 0)
                            {
                                DDEtherCatInterface.EnterNmtState(nodeId, NmtState.Operational);

                                while (DDEtherCatInterface.GetNmtState(nodeId) != NmtState.Operational && timeout >= 0)
                                {
                                    System.Threading.Thread.Sleep(1);
                                    timeout--;
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Resets a remote device software.
                /// </summary>
                /// <param name="nodeId"> The device node id to reset.</param>
                public override void ResetSoftware(byte nodeId)
                {
                }

                /// <summary>
                /// Resets the hardware.
                /// </summary>
                public override void ResetHardware()
                {
                }

                /// <summary>
                /// Stops a remote device or all nodes of the network.
                /// </summary>
                /// <param name="nodeId"> The device node id to stop.</param>
                public override void StopRemoteNode(byte nodeId)
                {
                    // For EtherCAT, "stop" means dropping to Safe-Operational rather than Init, so
                    // mailbox access stays available.
                    EnterSafeOperational(nodeId);
                }

                /// <summary>
                /// Resets the communication.
                /// </summary>
                /// <param name="nodeId"> The device node id to reset.</param>
                public override void ResetCommunication(byte nodeId)
                {
                }

                #endregion //DDEI  - Toolbox command interface

                #region Override functions

                /// <summary>
                /// Implementation for allowing to call the command outside of this class without changing the access for the BusManagerWorker abstract function.
                /// </summary>
                /// <param name="nodeId"> The device node id to start.</param>
                /// <param name="deviceType"> The device type to use for getting the EtherCAT Vendor Specific Information.</param>
                /// <returns>Flag indicating success.</returns>
                public override DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitivePdoMap, object tag)
                {
                    if (BusManagerWorker.EplBusManagerWorker.CheckForWPcap())
                    {
                        EtherCatBus etherCatBus;

                        // Buses are cached per node ID and reference-counted. A second request for
                        // the same node returns the same object with its count increased.
                        if (m_createdBuses.TryGetValue(nodeId, out etherCatBus))
                        {
                            etherCatBus.referenceCount++;
                        }
                        else
                        {
                            etherCatBus = new EtherCatBus(nodeId, baudRate, contextSensitivePdoMap);
                            m_createdBuses.Add(nodeId, etherCatBus);
                        }

                        return etherCatBus;
                    }

                    return null;
                }

                /// <summary>
                /// Makes sure all buses no longer in use are removed from the created buses collection.
                /// </summary>
                public void Clean()
                {
                    // Iterates over a copy of the keys, because the dictionary is changed inside
                    // the loop.
                    List<byte> keys = new List<byte>(m_createdBuses.Keys);

                    foreach (byte key in keys)
                    {
                        if (m_createdBuses.ContainsKey(key))
                        {
                            if (m_createdBuses[key].Disposed)
                            {
                                m_createdBuses.Remove(key);
                            }
                            else
                            {
                                EtherCatBus bus = m_createdBuses[key];

                                // A bus whose DeviceId no longer matches its key is moved to its
                                // new ID, unless another bus already holds that ID. In that case
                                // it is only removed.
                                if (bus.DeviceId != key)
                                {
                                    m_createdBuses.Remove(key);

                                    if (!m_createdBuses.ContainsKey(bus.DeviceId))
                                    {
                                        m_createdBuses.Add(bus.DeviceId, bus);
                                    }
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Sends fieldbus commands that are part of the firmware download procedure.
                /// </summary>
                /// <param name="commandCode">the firwmare command</param>
                /// <param name="cmdInfo">source index</param>
                /// <param name="ptr">source sub index</param>
                /// <returns></returns>
                public override bool SendDownloadCmd(Dorrevia.Toolbox.BusinessLogic.FirmwareDownload.FirmwareCommandCode commandCode, ushort cmdInfo, uint ptr)
                {
                    return false;
                }

                /// <summary>
                /// Sends firmware file data via fieldbus.
                /// </summary>
                /// <param name="data">the firmware file data</param>
                /// <param name="len">data length</param>
                /// <returns></returns>
                public override bool SendDataMessage(byte[] data, byte len)
                {
                    return false;
                }

                /// <summary>
                /// Sends a message to specified node.
                /// </summary>
                /// <param name="nodeId">the node address</param>
                /// <param name="msg">the message</param>
                /// <returns></returns>
                public override bool SendMessage(byte nodeId, Message message)
                {
                    // Only EtherCAT PDO payloads are accepted. Any other message type is rejected.
                    EcPdoOutValues pdoOutValues = message.data as EcPdoOutValues;

                    if (pdoOutValues == null)
                    {
                        return false;
                    }

                    EtherCatBus bus;
                    if (m_createdBuses.TryGetValue(nodeId, out bus))
                    {
                        // An active context-sensitive map may rewrite the PDO values. A null
                        // translation aborts the send.
                        if (bus.ContextSensitiveMap != null && bus.ContextSensitiveMap.IsActive)
                        {
                            pdoOutValues = (EcPdoOutValues)bus.ContextSensitiveMap.Translate(pdoOutValues);
                            if (pdoOutValues == null)
                            {
                                return false;
                            }
                        }
                        return bus.SetPdoValues(pdoOutValues);
                    }
                    return false;
                }

                /// <summary>
                /// Creates bus specific process data object.
                /// </summary>
                /// <param name="mux">multiplexor value of output process data object</param>
                /// <param name="value">the value to pass via the multiplexor PDO object</param>
                /// <param name="msg">the created message</param>
                /// <returns></returns>
                public override bool CreatePdoMessage(ODMultiplexer mux, object value, out Message msg)
                {
                    msg = new Message();

                    EcPdoOutValues pdoValues = new EcPdoOutValues(false);
                    pdoValues.SetValue(mux, value);
                    msg.data = pdoValues;

                    return true;
                }

                internal override void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state)
                {
                    failedDevices = new List<Device>();

                    foreach (Device d in devices)
                    {
                        if (!d.GoOnline())
                        {
                            failedDevices.Add(d);
                        }
                        else
                        {
                            d.InitializedOnline = true;
                        }
                    }
                }

                /// <summary>
                /// Determines if NMT state of the device supports firmware download.
                /// </summary>
                /// <param name="errorMessage">error message describing why current bus state does not support firmware download</param>
                /// <returns></returns>
                public override bool CurrentStateSupportsFirmwareDownload(out string errorMessage)
                {
                    errorMessage = string.Empty;
                    return true;
                }

                #endregion // Override functions

                /// <summary>
                /// Disposes the bus manager worker class.
                /// </summary>
                public override void Dispose()
                {
                    int i = 0;
                    int res = -1;
                    BusManager.Instance.BusConfig.EtherCatConfig.SuspendPdoProcessing = true;
                    // Shutdown is retried up to five times until it returns 0.
                    while (i < 5 && res != 0)
                    {
                        res = DDEtherCatInterface.Shutdown();
                        i++;
                    }
                }

                /// <summary>
                /// Provides a wrapper class to work with the appDomain and to use a DDEI communication object.
                /// </summary>
                private class AppDomainWrapper : MarshalByRefObject
                {
                    /// <summary>
                    /// Contains the DDEI link.
                    /// </summary>
                    public Dorrevia.Toolbox.DDEI.DDEI DDEtherCatInterface
                    {
                        // Created inside the default AppDomain, so this returns that domain's DDEI
                        // singleton, which is reached across domains by reference.
                        get { return Dorrevia.Toolbox.DDEI.DDEI.Instance; }
                    }
                    #region Constructors

                    /// <summary>
                    /// Creates the application domain wrapper class instance.
                    /// </summary>
                    public AppDomainWrapper()
                    {
                    }

                    #endregion //Constructors
                }
            }

            /// <summary>
            /// Private bus manager to handle the POWERLINK bus.
            /// </summary>
            internal sealed class EplBusManagerWorker : BusManagerWorker
            {
                #region Singleton Pattern

                /// <summary>
                /// Instance of the POWERLINK bus manager worker class.
                /// </summary>
                public static BusManagerWorker.EplBusManagerWorker Instance;

                #endregion //Singleton Pattern

                private const uint NMT_NodeAssignment_AU32 = 0x1F81;

                #region DDEI

                /// <summary>
                /// The object dictionary initialization routine imported from the POWERLINK API library.
                /// </summary>
                /// <param name="memptr">The memory address of the object dictionary initialization information data structure to pass on.</param>
                /// <param name="pdo_access_cb">The callback function to handle process data object accesses.</param>
                /// <param name="api_access_cb">The callback function to handle general POWERLINK API access requests from the object dictionary.</param>
                /// <returns></returns>
                [System.Runtime.InteropServices.DllImport("openPOWERLINK_V2.dll")]
                public static extern int ObjectDictionaryInit(IntPtr memptr, IntPtr pdo_access_cb, IntPtr api_access_cb);

                #endregion

                /// <summary>
                /// Returns <c>true</c> if the bus manager supports baud rate changing.
                /// </summary>
                public override bool SupportsBaudRates
                {
                    get { return false; }
                }

                /// <summary>
                /// Gets or sets the encoder simulator to be run during online communication with the device.
                /// </summary>
                public override GuideValueProviders.IGuideValueProvider GuideValueProvider { get; set; }

                /// <summary>
                /// Returns the current active windows network interface.
                /// </summary>
                public override NetworkInterface ActiveWindowsNetInterface
                {
                    get { return GetWindowsNetIf(EplApiStack.Instance.Network_Interface); }
                }

                /// <summary>
                /// The number of retries for SDO accesses.
                /// </summary>
                public byte SdoRetryCount = 3;

                #region Constructors

                /// <summary>
                /// Parameterized constructor.
                /// </summary>
                public EplBusManagerWorker()
                {
                    EplApiStack.Instance.NMT_StateChanged += Instance_NMT_StateChanged;
                    EplApiStack.Instance.CriticalError += Instance_CriticalError;
                    EplApiStack.Instance.Warning += Instance_Warning;

                    GuideValueProvider = GuideValueProviders.EncoderSimulatorIsd510.Instance;
                }

                private void Instance_Warning(EPL_InternalError internalError)
                {
                    // ErrnoResultMaxSdoSeq occurs when too many SDO sequence connections are open.
                    // The EplApi calls report it by return value later, so it is not logged here.
                    if (internalError.EplError == EplKernel.ErrnoResultMaxSdoSeq)
                    {
                        //not a real warning as it is called when maximum SDO sequence layer connections are exceeded
                        //it contains sitation will be handled by appropriate return value by EplApi functions after some time
                        return;
                    }

                    StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.MediumLevel, "Warning by the POWERLINK stack. Source: {0}; Error: {1}", internalError.EventSource.ToString(), internalError.EplError.ToString());
                }

                private void Instance_CriticalError(EPL_InternalError internalError)
                {
                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Critical error in the POWERLINK stack. Source: {0}; Error: {1}", internalError.EventSource.ToString(), internalError.EplError.ToString());
                    // A critical stack error forces a full disconnect.
                    BusManager.Instance.DisconnectFromNet();
                }

                private void Instance_NMT_StateChanged(EPL_NMT_StateChange stateChange)
                {
                    switch (stateChange.NewNmtState)
                    {
                        case EplNmtState.kEplNmtGsInitialising:
                        case EplNmtState.NMT_GS_OFF:
                        case EplNmtState.kEplNmtCsNotActive:
                        case EplNmtState.NMT_CS_EPLMODE:
                        case EplNmtState.kEplNmtCsBasicEthernet:
                        case EplNmtState.kEplNmtMsNotActive:
                        case EplNmtState.kEplNmtMsPreOperational1:
                        case EplNmtState.kEplNmtMsReadyToOperate:
                        case EplNmtState.kEplNmtMsBasicEthernet:
                            break;
                        // On every communication reset, each known device is assigned as an
                        // existing, non-mandatory CN, and the local cycle length and timeouts are
                        // written again. The stack does not keep these values across the reset.
                        case EplNmtState.NMT_GS_RESET_COMMUNICATION:
                            // A copy of the unsynchronised device list is iterated, so that
                            // changes made by other threads do not break the loop.
                            foreach (Device dev in new List<Device>(DeviceManager.Instance.DevicesThreadUnsafe))
                            {
                                SetNodeAssignment(dev.ID, nodeExists: true, isCn: true, isMandatory: false, asyncOnly: false);
                            }
                            BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(0x1006, 0, BitConverter.GetBytes(BusManager.Instance.BusConfig.PowerlinkConfig.NMT_CycleLen_U32));
                            BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(0x1300, 0, BitConverter.GetBytes(5000u));
                            // 5,000,000 ns = 5 ms of tolerated SoC loss.
                            BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(0x1C14, 0, BitConverter.GetBytes(5000000u));//set loss of soc tolerance to 5000 us = 5ms
                            // Clears sub-indices 1 to 9 of object 0x1F89 to zero.
                            for (byte i = 1; i <= 9; i++)
                            {
                                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(0x1F89, i, new Byte[4]);
                            }
                            break;
                        default:
                            break;
                    }
                }

                #endregion //Constructors

                #region BusManagerWorker

                internal override void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state)
                {
                    List<Device> failed = new List<Device>();
                    List<Device> succeeded = new List<Device>();

                    // In cyclic mode, devices can only join during a communication reset. The
                    // handler brings them online when NMT_GS_RESET_COMMUNICATION is reached, and
                    // the batch counts as complete on NMT_MS_OPERATIONAL.
                    if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                    {
                        bool resetComplete = false;
                        NMT_StateChange_EventHandler resetHandler = delegate(EPL_NMT_StateChange stateChange)
                        {
                            StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.Verbose, "NMT Change: Old State {0} - New State {1} - Event {2}", stateChange.OldNmtState, stateChange.NewNmtState, stateChange.NmtEvent);
                            switch (stateChange.NewNmtState)
                            {
                                case EplNmtState.NMT_GS_RESET_COMMUNICATION:
                                    StandardOutput.WriteLine(LoggingLevel.HighLevel, "EPL Communication Reset");
                                    try
                                    {
                                        // Devices that were already online must also re-establish
                                        // their connection after the reset. Any that fail are
                                        // reported too.
                                        foreach (Device d in DeviceManager.Instance.DevicesThreadUnsafe)
                                        {
                                            if (d.State == OnlineState.online && !d.GoOnline(true))
                                            {
                                                failed.Add(d);
                                            }
                                        }

                                        foreach (Device d in devices)
                                        {
                                            ((OpenPowerLinkBus)d.Bus).PDOMappingRestored = !(BusManager.Instance.PDOMappingRestoreNeeded);

                                            if (d.GoOnline(true))
                                            {
                                                succeeded.Add(d);
                                                d.InitializedOnline = true;
                                            }
                                            else
                                            {
                                                failed.Add(d);
                                            }
                                        }
                                    }
                                    catch { }
                                    break;

                                case EplNmtState.kEplNmtMsOperational:
                                    resetComplete = true;
                                    break;
                                default:
                                    break;
                            }
                            return;
                        };
                        EplApiStack.Instance.NMT_StateChanged += resetHandler;

                        EplApiStack.Instance.ResetHardware();

                        // Waits up to 3500 ms in 100 ms steps for the operational state. On
                        // timeout, the whole batch is added to the failed list.
                        for (int i = 3500; !resetComplete && i > 0; i -= 100)
                        {
                            if (state.Cancel)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }
                        if (!resetComplete)
                        {
                            failed.AddRange(devices);
                        }

                        // The handler is removed on every path, so later resets do not run this
                        // batch again.
                        EplApiStack.Instance.NMT_StateChanged -= resetHandler;
                    }
                    else
                    {
                        foreach (Device d in devices)
                        {
                            if (!DeviceManager.Instance.TryGoOnline(d, false))
                            {
                                failed.Add(d);
                            }
                        }
                    }

                    object lockObj = new object();

                    // Counts down as each per-device check finishes. The caller polls this counter
                    // every 25 ms below.
                    int waitCount = succeeded.Count;

                    foreach (Device d in succeeded)
                    {
                        // Copies the loop variables into locals so that each queued closure keeps
                        // its own device and state.
                        Device dev = d;
                        DeviceConnectionState conState = state;
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            Device device = o as Device;
                            bool isErrorFound = false;
                            if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                            {
                                // A budget of 40000 "ms" units, consumed by the sleep length of
                                // each pass: 5 ms while waiting for the threshold or mapping, and
                                // 20 ms in other states.
                                int i = 40000;

                                while (i >= 0)
                                {
                                    if (BusManager.Instance.OnlineState == OnlineState.offline ||
                                         BusManager.Instance.OnlineState == OnlineState.goingOffline ||
                                         conState.Cancel)
                                    {
                                        // Going offline or a cancel stops waiting with i = 0,
                                        // which counts as a failure.
                                        i = 0;
                                        break;
                                    }

                                    if (device.NmtState == enumNMTState.NMT_CS_READY_TO_OPERATE || device.NmtState == enumNMTState.Operational)
                                    {
                                        if (((OpenPowerLinkBus)dev.Bus).ThresholdSet)
                                        {
                                            // i = 1 marks success. It distinguishes a matched exit
                                            // from a timed-out one in the i <= 0 test below.
                                            i = 1;
                                            break;
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(5);
                                            i = i - 5;
                                        }
                                    }
                                    else if (device.NmtState == enumNMTState.NMT_CS_PRE_OPERATIONAL2)
                                    {
                                        // Pre-Operational 2 counts as done only while a mapping
                                        // restore is in progress and has completed for this
                                        // device.
                                        if (BusManager.Instance.PDOMappingRestoreNeeded && ((OpenPowerLinkBus)device.Bus).PDOMappingRestored)
                                        {
                                            i = 1;
                                            break;
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(5);
                                            i -= 5;
                                        }
                                    }
                                    else
                                    {
                                        System.Threading.Thread.Sleep(20);
                                        i -= 20;
                                    }
                                }

                                if (i <= 0)
                                {
                                    lock (lockObj)
                                    {
                                        failed.Add(device);
                                    }
                                    isErrorFound = true;
                                }
                                else
                                {
                                    isErrorFound = false;
                                }
                            }

                            // Firmware is not checked during a mapping restore, because a software
                            // reset and a second pass follow.
                            if (!isErrorFound && !BusManager.Instance.PDOMappingRestoreNeeded)
                            {
                                if (!device.CheckForFirmwareVersion())
                                {
                                    lock (lockObj)
                                    {
                                        failed.Add(device);
                                    }
                                }
                            }
                            Interlocked.Decrement(ref waitCount);
                        }, dev);
                    }


                    while (waitCount > 0)
                    {
                        Thread.Sleep(25);
                    }

                    // After a mapping restore, devices that did not come online are taken offline.
                    // All nodes get RESET_SOFTWARE (255), the bus is reconnected, and the batch is
                    // run again with the flag cleared, so the recursion happens only once.
                    if (BusManager.Instance.PDOMappingRestoreNeeded)
                    {

                        BusManager.Instance.PDOMappingRestoreNeeded = false;

                        foreach (Device d in devices)
                        {
                            if(DeviceManager.Instance.DeviceOnlineState(d) != OnlineState.online)
                            {
                                d.GoOffline();
                            }
                        }

                        StandardOutput.WriteLine(LoggingLevel.Verbose, "Sending RESET_SOFTWARE command");
                        ResetSoftware(255);

                        int timeout = 5000;
                        bool reconnected = false;
                        NMT_StateChange_EventHandler resetHandler = delegate(EPL_NMT_StateChange stateChange)
                        {
                            StandardOutput.WriteLine(LoggingLevel.Verbose, "Toolbox NMT state after reconnecting: {0}", stateChange.NewNmtState.ToString());
                            if (stateChange.NewNmtState == EplNmtState.kEplNmtMsOperational)
                            {
                                reconnected = true;
                            }
                            return;
                        };
                        EplApiStack.Instance.NMT_StateChanged += resetHandler;

                        // While the bus still reports online, the loop waits up to 5000 ms. Once
                        // it drops, it waits 2 s, reconnects, and waits up to 10 s for the
                        // operational state.
                        while (timeout >= 0)
                        {
                            if (BusManager.Instance.OnlineState == OnlineState.online)
                            {
                                Thread.Sleep(100);
                                timeout -= 100;
                                continue;
                            }
                            else
                            {
                                Thread.Sleep(2000);
                                BusManager.Instance.ConnectToNet(BusManager.Instance.CurrentNetwork);
                                int tmpTimeout = 10000;
                                while (tmpTimeout >= 0)
                                {
                                    if (reconnected)
                                    {
                                        break;
                                    }
                                    tmpTimeout -= 100;
                                    Thread.Sleep(100);
                                }
                                break;
                            }
                        }


                        EplApiStack.Instance.NMT_StateChanged -= resetHandler;

                        GoOnlineBatch(devices, out failedDevices, state);
                    }
                    else
                    {

                        // Failed devices that are not online are cleaned up before the list is
                        // returned to the caller.
                        foreach (Device d in failed)
                        {
                            if (DeviceManager.Instance.DeviceOnlineState(d) != OnlineState.online)
                            {
                                d.GoOffline();
                            }
                        }
                        failedDevices = new List<Device>(failed);
                    }
                    return;
                }

                private EplKernel SetNodeAssignment(uint nodeID, bool nodeExists, bool isCn, bool isMandatory, bool asyncOnly)
                {
                    // Example: exists = true and isCn = true set bits 0 and 1. ValueBytes then
                    // gives {0x03, 0, 0, 0}, so the value 3 is written to 0x1F81 at sub-index
                    // nodeID.
                    NodeAssignment na = new NodeAssignment
                    {
                        NodeExists = nodeExists,
                        NodeIsCn = isCn,
                        IsMandatory = isMandatory,
                        AsyncOnly = asyncOnly
                    };

                    Byte[] values = na.ValueBytes;

                    return BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(0x1F81, (byte)nodeID, values);
                }

                /// <summary>
                /// Scans for firmware information on a node.
                /// </summary>
                /// <param name="statusUpdate">The status update on finding devices.</param>
                /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
                /// <returns> A List of all detected devices on the network.</returns>
                public override List<Device> SearchForConnectedDevices(AsyncCallback statusUpdate, bool promptDownloadFromDevice)
                {
                    return SearchForConnectedDevices(1, 239, statusUpdate, promptDownloadFromDevice);
                }

                private List<Device> SearchForAcyclicConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback statusUpdate, bool promptDownloadFromDevice)
                {
                    List<Device> foundDevices = new List<Device>();

                    EplNetworkTopology.instance.DetermineNetworkTopology(statusUpdate);

                    List<EplNode> nodeList = new List<EplNode>(EplNetworkTopology.instance.GetListOfAllNodes());
                    DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
                    
                    List<EplNode> uniqueNodes = new List<EplNode>();
                    // Duplicate node IDs only produce a warning. All nodes, including duplicates,
                    // are still turned into devices below, and the firmware download prompt is
                    // turned off.
                    bool sameIdFound = false;
                    foreach (var node in nodeList)
                    {
                        if (uniqueNodes.Any(d => d.devInfo.nodeId == node.devInfo.nodeId))
                        {
                            sameIdFound = true;
                        }
                        else
                        {
                            uniqueNodes.Add(node);
                        }
                     }
                    if (sameIdFound)
                    {
                        String message = "More devices with the same ID have been detected.\n\n" +
                            "Please, be aware that you may not be able to go online with one or more devices.\n\n" +
                            "To solve, go to [Tools] - [Multiple device functionalities] - [ID assignment]";
                        String title = "Search devices";
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBox.Show(message, title, buttons, MessageBoxIcon.Warning);
                        promptDownloadFromDevice = false;
                    }
                    
                    foreach (EplNode epl_node in nodeList)
                    {
                        if (epl_node.devInfo.nodeId >= rangeFromId && epl_node.devInfo.nodeId <= rangeToId)
                        {
                            FirmwareVersion firmwareVersion;
                            // An application type of 0 means the topology scan carried no version,
                            // so it is read over SDO with 3 tries and 500 ms timeouts.
                            if (epl_node.applicationType == 0x0000)
                            {
                                GetDeviceType2((ushort)epl_node.devInfo.nodeId, 3, 500, 500, out firmwareVersion);
                            }
                            else
                            {
                                firmwareVersion = new FirmwareVersion(epl_node.majorFwVer, epl_node.minorFwVer, 0)
                                {
                                    ApplicationTypeCode = epl_node.applicationType,
                                    IsMajorValid = true
                                };
                            }

                            Device device = null;
                            bool isObsolete = true;
                            // Only devices identified as POWERLINK devices are created as such.
                            // Everything else, or any failure to set the absolute index, falls
                            // back to an UnknownDevice with application type 0x0FF0.
                            if (firmwareVersion.DeviceType != enumDeviceType.Unknown && ApplicationTypes.FieldBusType(firmwareVersion.ApplicationTypeCode) == enumBusType.EplBus)
                            {
                                device = Device.CreateDevice(BusManager.Instance.CurrentBaudRate, firmwareVersion, (byte)epl_node.devInfo.nodeId, "firmware_" + firmwareVersion.DeviceType.ToString().ToLower(), Path.Combine(MainForm.ApplicationFolder, "Config"), promptDownloadFromDevice);

                                if (device.DeviceType != enumDeviceType.Unknown)
                                {
                                    //for the device afterwards we need the absolute index rather than the node id, as we use it at PDO to address the device
                                    try
                                    {
                                        ((OpenPowerLinkBus)device.Bus).EplAbsoluteIndex = (uint)epl_node.absoluteIndex;
                                        isObsolete = false;
                                    }
                                    catch
                                    { }
                                }
                            }
                            
                            if (isObsolete)
                            {
                                firmwareVersion = new FirmwareVersion() { ApplicationTypeCode = 0x0FF0, IsMajorValid = true };
                                device = new UnknownDevice((byte)epl_node.devInfo.nodeId, firmwareVersion);
                            }

                            foundDevices.Add(device);
                        }
                    }
                    
                    return foundDevices;
                }

                /// <summary>
                /// Searches for all POWERLINK devices in the connected network.
                /// </summary>
                /// <param name="rangeFromId">The first node Id to search for in the network.</param>
                /// <param name="rangeToId">The last node Id to search for in the network.</param>
                /// <param name="statusUpdate">The status update on finding devices.</param>
                /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
                /// <returns> A List of all detected devices on the network.</returns>
                public override List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback statusUpdate, bool promptDownloadFromDevice)
                {
                    DeviceConnectionState state = new DeviceConnectionState() { Progress = 0, State = enumDeviceConnectionState.Running };

                    List<Device> foundDevices = new List<Device>();
                    List<uint> existingDeviceIds = new List<uint>();

                    // The X20 and cyclic modes use the per-node scan in SearchForNodes. Plain
                    // acyclic mode uses the topology-based search instead.
                    if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 || BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                    {
                        List<KeyValuePair<DeviceInfo, FirmwareVersion>> foundInFirstScan = new List<KeyValuePair<DeviceInfo, FirmwareVersion>>(SearchForNodes((byte)rangeFromId, (byte)rangeToId, state, statusUpdate));

                        foreach (KeyValuePair<DeviceInfo, FirmwareVersion> node in foundInFirstScan)
                        {
                            FirmwareVersion firmwareVersion = null;
                            // A null version from the scan is resolved with a full GetDeviceType
                            // read.
                            if (node.Value == null)
                            {
                                GetDeviceType((ushort)node.Key.nodeId, out firmwareVersion);
                            }
                            else
                            {
                                firmwareVersion = node.Value;
                            }
                            // The major version is marked valid even when GetDeviceType2 returned
                            // its fallback version.
                            firmwareVersion.IsMajorValid = true;
                            bool isSameDevice = false;
                            // Each repeated ID shows another warning box, and the prompt is turned
                            // off for all devices that follow.
                            if (existingDeviceIds.Any(d => d == node.Key.nodeId))
                           {
                                isSameDevice = true;
                           }
                            else
                            {
                                existingDeviceIds.Add(node.Key.nodeId);
                            }
                            if (isSameDevice)
                            {
                                String message = "More devices with the same ID have been detected.\n\n" +
                                "Please, be aware that you may not be able to go online with one or more devices.\n\n" +
                                "To solve, go to [Tools] - [Multiple device functionalities] - [ID assignment]";
                                String title = "Search devices";
                                MessageBoxButtons buttons = MessageBoxButtons.OK;
                                MessageBox.Show(message, title, buttons, MessageBoxIcon.Warning);
                                promptDownloadFromDevice = false;
                            }
                            
                            Device device = null;

                            if (firmwareVersion.DeviceType != enumDeviceType.Unknown)
                            {
                                device = Device.CreateDevice(BusManager.Instance.CurrentBaudRate, firmwareVersion, (byte)node.Key.nodeId, "firmware_" + firmwareVersion.DeviceType.ToString().ToLower(), Path.Combine(MainForm.ApplicationFolder, "Config"), promptDownloadFromDevice);
                            }
                            else
                            {
                                device = new UnknownDevice((byte)node.Key.nodeId, firmwareVersion);
                            }

                            foundDevices.Add(device);
                        }
                    }
                    else
                    {
                        return SearchForAcyclicConnectedDevices(rangeFromId, rangeToId, statusUpdate, promptDownloadFromDevice);
                    }

                    state.Progress = 100;
                    state.State = enumDeviceConnectionState.Success;
                    InvokeUpdate(statusUpdate, state);

                    return foundDevices;
                }

                private Device AddGenericDevice(byte id, bool visible)
                {
                    // Generic placeholder devices are used only to probe IDs during the cyclic
                    // scan. The visible parameter is ignored, and the device is always hidden.
                    ushort appTypeCode = 3856;
                    FirmwareVersion firmwareVersion = new FirmwareVersion() { ApplicationTypeCode = appTypeCode };
                    string firmwareFilename = "firmware_generic";

                    Device dev = Device.CreateDevice(enumBaudrate.NONE, firmwareVersion, (byte)id, firmwareFilename, Path.Combine(MainForm.ApplicationFolder, "Config"), false);

                    if (dev != null)
                    {
                        dev.Visible = false;
                    }

                    return dev;
                }

                private IEnumerable<KeyValuePair<DeviceInfo, FirmwareVersion>> SearchForNodes(byte fromId, byte toId, DeviceConnectionState state, AsyncCallback statusUpdate)
                {
                    // Clamps the range to 1..239 and makes sure toId >= fromId. For example, (0,
                    // 250) becomes (1, 239).
                    if (fromId == 0)
                    { fromId = 1; }
                    if (fromId >= 240)
                    { fromId = 239; }
                    if (toId >= 240)
                    { toId = 239; }
                    if (toId < fromId)
                    { toId = fromId; }
                    state.Progress = 0;
                    state.State = enumDeviceConnectionState.Running;

                    InvokeUpdate(statusUpdate, state);

                    if (BusManager.Instance.OnlineState != OnlineState.online)
                    {
                        state.Progress = 100;
                        state.State = enumDeviceConnectionState.Error;
                        InvokeUpdate(statusUpdate, state);
                    }
                    else if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                    {
                        fromId = (byte)Math.Max(1uL, fromId);
                        toId = (byte)Math.Min(239uL, toId);

                        float progressPerDevice;
                        if (fromId == toId)
                        {
                            progressPerDevice = 100;
                        }
                        else
                        {
                            // Example: 1..239 gives 100 / 238 ≈ 0.42 % per node. Because the
                            // divisor is (to - from) and not the node count, the total can reach
                            // just over 100.
                            progressPerDevice = 100f / (toId - fromId);
                        }
                        float currentUpdate = 0;

                        for (ushort i = fromId; i <= toId; i++)
                        {
                            // 25 ms between nodes spaces out the SDO requests.
                            Thread.Sleep(25);
                            if (state.Cancel)
                            {
                                state.Progress = 100;
                                InvokeUpdate(statusUpdate, state);
                                yield break;
                            }

                            FirmwareVersion firmwareVer;
                            GetDeviceType2(i, 3, BusManager.Instance.BusConfig.PowerlinkConfig.SdoInitTimeoutX20, BusManager.Instance.BusConfig.PowerlinkConfig.SdoTransferTimeoutX20, out firmwareVer);

                            currentUpdate += progressPerDevice;
                            state.Progress = (int)currentUpdate;
                            InvokeUpdate(statusUpdate, state);

                            // A version of 0x0FF0, set when the reads fail, means no device
                            // answered at this ID.
                            if (firmwareVer != null && firmwareVer.ApplicationTypeCode != 0x0FF0)
                            {
                                state.AddSuccessfulId((byte)i);
                                yield return new KeyValuePair<DeviceInfo, FirmwareVersion>(new DeviceInfo {nodeId = i}, firmwareVer);
                            }
                        }
                        state.Progress = 100;
                        state.State = enumDeviceConnectionState.Success;
                        InvokeUpdate(statusUpdate, state);
                    }
                    else
                    {
                        if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                        {
                            int stepSize = 10;

                            // Example: 1..239 in steps of 10 gives 100 / 23.8 ≈ 4.2 % per block.
                            // Half of that, 2 after truncation, is added before the block and
                            // again after it.
                            float progressPerIteration = ((float)100 / (float)((float)(toId - fromId) / (float)stepSize));
                            int progressUpdateHalf = (int)((float)progressPerIteration / 2.0F);

                            // The byte counter stays below 256 for ranges up to 239, because the
                            // largest start is 231 and 231 + 10 = 241.
                            for (byte idStart = fromId; idStart <= toId; idStart += (byte)stepSize)
                            {
                                // The block end is exclusive. For example, start 231 with toId 239
                                // gives end 240.
                                byte idEnd = (byte)Math.Min(idStart + stepSize, toId + 1);

                                state.Progress = Math.Min(100, state.Progress + progressUpdateHalf);
                                InvokeUpdate(statusUpdate, state);

                                if (state.Cancel == true)
                                {
                                    state.Progress = 100;
                                    InvokeUpdate(statusUpdate, state);
                                    break;
                                }
                                List<Device> addedDevices = new List<Device>(stepSize);

                                for (byte id = idStart; id < idEnd; id++)
                                {
                                    // IDs that already belong to a known device are not probed
                                    // again.
                                    if (!DeviceManager.Instance.Devices.Any(dev => dev.ID == id))
                                    {
                                        Device newDevice = AddGenericDevice(id, false);

                                        if (newDevice != null)
                                        {
                                            addedDevices.Add(newDevice);
                                            DeviceManager.Instance.Add(newDevice);
                                        }
                                    }
                                }

                                List<Device> failedDevices;
                                // Each block goes online as a batch. In cyclic mode, this triggers
                                // a communication reset for every block.
                                DeviceManager.Instance.TryGoOnline(addedDevices, out failedDevices, state);

                                foreach (Device dev in failedDevices)
                                {
                                    addedDevices.Remove(dev);
                                    DeviceManager.Instance.Remove(dev);
                                }

                                foreach (Device dev in addedDevices)
                                {
                                    FirmwareVersion firmwareVersion;
                                    if (dev.FirmwareVersion == null)
                                    {
                                        GetDeviceType(dev.ID, out firmwareVersion);
                                    }
                                    else if (dev.FirmwareVersion.ApplicationTypeCode == 0x0F10 && dev.NmtState != enumNMTState.Undefined)
                                    {
                                        GetDeviceType(dev.ID, out firmwareVersion);
                                    }
                                    else
                                    {
                                        firmwareVersion = dev.FirmwareVersion;
                                    }

                                    state.AddSuccessfulId(dev.ID);
                                    InvokeUpdate(statusUpdate, state);

                                    yield return new KeyValuePair<DeviceInfo, FirmwareVersion>(new DeviceInfo { nodeId = dev.ID }, firmwareVersion);
                                }
                                // Placeholder devices are always removed again. Only their IDs and
                                // versions leave this method.
                                DeviceManager.Instance.Remove(addedDevices);

                                state.Progress = Math.Min(100, state.Progress + progressUpdateHalf);
                                InvokeUpdate(statusUpdate, state);
                            }
                        }
                    }
                }

                private void GetDeviceType2(ushort deviceNode, int retryCount, int initTimeout, int readTimeout, out FirmwareVersion firmwareVer)
                {
                    byte[] appTypeRaw;
                    bool appTypeReceived;
                    bool appTypeError;

                    byte[] softwareVersionMajorRaw;
                    bool versionMajorReceived;
                    bool versionMajorError;

                    byte[] softwareVersionMinorRaw;
                    bool versionMinorReceived;
                    bool versionMinorError;

                    byte[] softwareVersionPatchRaw;
                    bool versionPatchReceived;
                    bool versionPatchError;

                    byte[] softwareVersionIdentRaw;
                    bool versionIdentReceived;
                    bool versionIdentError;

                    // Serialised on the global EPL lock, so only one version scan runs at a time.
                    lock (EPL.EPL.EplSyncLock)
                    {
                        EplApiStack api = EplApiStack.Instance;

                        ushort applicationTypeCode = 0;
                        ushort softwareVersionMajor = 0;
                        ushort softwareVersionMinor = 0;
                        ushort softwareVersionPatch = 0;
                        string softwareVersionIdent = string.Empty;

                        appTypeReceived = false;
                        appTypeError = false;
                        versionMajorReceived = false;
                        versionMajorError = false;
                        versionMinorReceived = false;
                        versionMinorError = false;
                        versionPatchReceived = false;
                        versionPatchError = false;
                        versionIdentReceived = false;
                        versionIdentError = false;
                        appTypeRaw = null;
                        softwareVersionMajorRaw = null;
                        softwareVersionMinorRaw = null;
                        softwareVersionPatchRaw = null;
                        softwareVersionIdentRaw = null;

                        Sdo_EventHandler sdoInitHandler = delegate(EPL_Sdo sdo)
                        {
                            // SDO completions for other nodes, for the local node address, or for
                            // other objects are only logged. Sub-indices 1 to 5 of 0x4000 set the
                            // received or error flag of their field.
                            if (sdo.NodeId != deviceNode || sdo.NodeId == BitConverter.GetBytes(EplApiStack.Instance.NodeIpAddress)[0] || sdo.TargetIndex != 0x4000)
                            {
                                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.Verbose, "SDO Finished, ComConState {0} - Node ID {1}  - Obj Index {2:X}", sdo.SdoComConState, sdo.NodeId, sdo.TargetIndex);
                                return;
                            }

                            StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.Verbose, "SDO Finished, ComConState {0} - Node ID {1} - Obj Index {2:X}, Subindex {3}", sdo.SdoComConState, sdo.NodeId, sdo.TargetIndex, sdo.TargetSubIndex);

                            if (sdo.TargetSubIndex == 1)
                            {
                                if (sdo.SdoComConState == EplSdoComConState.Finished)
                                {
                                    appTypeRaw = sdo.ReadData;
                                    appTypeReceived = true;
                                }
                                else
                                {
                                    appTypeError = true;
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.Verbose, "SDO Finished, ComConState {0} - Node ID {1} - appTypeError!", sdo.SdoComConState, sdo.NodeId);
                                }
                            }
                            else if (sdo.TargetSubIndex == 2)
                            {
                                if (sdo.SdoComConState == EplSdoComConState.Finished)
                                {
                                    softwareVersionMajorRaw = sdo.ReadData;
                                    versionMajorReceived = true;
                                }
                                else
                                {
                                    versionMajorError = true;
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.Verbose, "SDO Finished, ComConState {0} - Node ID {1} - versionMajorError!", sdo.SdoComConState, sdo.NodeId);
                                }
                            }
                            else if (sdo.TargetSubIndex == 3)
                            {
                                if (sdo.SdoComConState == EplSdoComConState.Finished)
                                {
                                    softwareVersionMinorRaw = sdo.ReadData;
                                    versionMinorReceived = true;
                                }
                                else
                                {
                                    versionMinorError = true;
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.Verbose, "SDO Finished, ComConState {0} - Node ID {1} - versionMinorError!", sdo.SdoComConState, sdo.NodeId);
                                }
                            }
                            else if (sdo.TargetSubIndex == 4)
                            {
                                if (sdo.SdoComConState == EplSdoComConState.Finished)
                                {
                                    softwareVersionPatchRaw = sdo.ReadData;
                                    versionPatchReceived = true;
                                }
                                else
                                {
                                    versionPatchError = true;
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.Verbose, "SDO Finished, ComConState {0} - Node ID {1} - versionPatchError!", sdo.SdoComConState, sdo.NodeId);
                                }
                            }
                            else if (sdo.TargetSubIndex == 5)
                            {
                                if (sdo.SdoComConState == EplSdoComConState.Finished)
                                {
                                    softwareVersionIdentRaw = sdo.ReadData;
                                    versionIdentReceived = true;
                                }
                                else
                                {
                                    versionIdentError = true;
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.Verbose, "SDO Finished, ComConState {0} - Node ID {1} - versionIdentError!", sdo.SdoComConState, sdo.NodeId);
                                }
                            }
                            else
                            {
                                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.Verbose, "SDO Finished, ComConState {0}  - Node ID {1} - Subindex {2}", sdo.SdoComConState, sdo.NodeId, sdo.TargetSubIndex);
                            }
                        };

                        EplKernel ret = EplKernel.ErrnoResultError;
                        EplSdoType defaultSdoChannel = EplSdoType.Udp;

                        // Pattern for each field: retry ReadObject every 10 ms until it returns
                        // ErrnoReadWait (pending) or initTimeout runs out. Then wait up to
                        // readTimeout for the handler to report. The SDO channel is always freed
                        // and the handler detached in finally.
                        for (int retryIndex = 0; retryIndex < retryCount; retryIndex++)
                        {
                            ret = EplKernel.ErrnoResultError;
                            EPL_SdoComConHdl sdoComCon = new EPL_SdoComConHdl();
                            try
                            {
                                appTypeReceived = false;
                                appTypeError = false;

                                api.SDO_Finished += sdoInitHandler;
                                for (int i = initTimeout; ret != EplKernel.ErrnoReadWait && i > 0; i -= 10)
                                {
                                    ret = api.ReadObject(ref sdoComCon, deviceNode, 0x4000, 0x01, 2, out appTypeRaw, defaultSdoChannel);
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x01, ret);
                                    Thread.Sleep(10);
                                }
                                StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.Verbose, "Status ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x01, ret);

                                if (ret != EplKernel.ErrnoReadWait)
                                {
                                    Thread.Sleep(25);
                                    continue;
                                }

                                for (int i = readTimeout; !(appTypeReceived || appTypeError) && i > 0; i -= 10)
                                {
                                    Thread.Sleep(10);
                                }

                                if (appTypeReceived)
                                {
                                    applicationTypeCode = BitConverter.ToUInt16(appTypeRaw, 0);
                                    break;
                                }
                                else if (appTypeError && BusManager.Instance.CurrentBusType == enumBusType.ProfiNetBus)
                                {
                                    firmwareVer = new FirmwareVersion(1)
                                    {
                                        ApplicationTypeCode = 0x0F40
                                    };
                                    return;
                                }
                                else
                                {
                                    Thread.Sleep(400);
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot identify device - " + ex.Message);
                                continue;
                            }
                            finally
                            {
                                try
                                {
                                    EplKernel resultFree = EplApiStack.Instance.FreeSdoChannel(sdoComCon);
                                    if (resultFree != EplKernel.Success)
                                    {
                                        StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot release SDO Channel. Returned message: {0}", resultFree);
                                    }
                                    api.SDO_Finished -= sdoInitHandler;
                                }
                                catch { }
                            }
                        }

                        // Each later field is read only if the previous field arrived: type, then
                        // major, then minor, then patch.
                        if (appTypeReceived)
                        {
                            for (int retryIndex = 0; retryIndex < retryCount; retryIndex++)
                            {
                                ret = EplKernel.ErrnoResultError;
                                EPL_SdoComConHdl sdoComCon = new EPL_SdoComConHdl();
                                try
                                {
                                    versionMajorReceived = false;
                                    versionMajorError = false;

                                    api.SDO_Finished += sdoInitHandler;

                                    for (int i = initTimeout; ret != EplKernel.ErrnoReadWait && i > 0; i -= 10)
                                    {
                                        ret = api.ReadObject(ref sdoComCon, deviceNode, 0x4000, 0x02, 2, out softwareVersionMajorRaw, defaultSdoChannel);
                                        StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x02, ret);
                                        Thread.Sleep(10);
                                    }
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "Status ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x02, ret);

                                    if (ret != EplKernel.ErrnoReadWait)
                                    {
                                        Thread.Sleep(25);
                                        continue;
                                    }

                                    for (int i = readTimeout; !(versionMajorReceived || versionMajorError) && i > 0; i -= 10)
                                    {
                                        Thread.Sleep(10);
                                    }

                                    if (versionMajorReceived)
                                    {
                                        softwareVersionMajor = BitConverter.ToUInt16(softwareVersionMajorRaw, 0);
                                        // A major of 0x1F or application type 0x410 or 0x420 is
                                        // reported as major 2.
                                        if (softwareVersionMajor == 0x1f || applicationTypeCode == 0x410 || applicationTypeCode == 0x420)
                                        {
                                            softwareVersionMajor = 0x2;
                                        }
                                    }
                                    else
                                    {
                                        Thread.Sleep(400);
                                        continue;
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot identify device - " + ex.Message);
                                    break;
                                }
                                finally
                                {
                                    try
                                    {
                                        EplKernel resultFree = EplApiStack.Instance.FreeSdoChannel(sdoComCon);
                                        if (resultFree != EplKernel.Success)
                                        {
                                            StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot release SDO Channel 2. Returned message: {0}", resultFree);
                                        }
                                        api.SDO_Finished -= sdoInitHandler;
                                    }
                                    catch { }
                                }
                                Thread.Sleep(25);
                            }
                        }

                        if (versionMajorReceived)
                        {
                            for (int retryIndex = 0; retryIndex < retryCount; retryIndex++)
                            {
                                ret = EplKernel.ErrnoResultError;
                                EPL_SdoComConHdl sdoComCon = new EPL_SdoComConHdl();
                                try
                                {
                                    versionMinorReceived = false;
                                    versionMinorError = false;

                                    api.SDO_Finished += sdoInitHandler;

                                    for (int i = initTimeout; ret != EplKernel.ErrnoReadWait && i > 0; i -= 10)
                                    {
                                        ret = api.ReadObject(ref sdoComCon, deviceNode, 0x4000, 0x03, 2, out softwareVersionMinorRaw, defaultSdoChannel);
                                        StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x03, ret);
                                        Thread.Sleep(10);
                                    }
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "Status ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x03, ret);

                                    if (ret != EplKernel.ErrnoReadWait)
                                    {
                                        Thread.Sleep(25);
                                        continue;
                                    }

                                    for (int i = readTimeout; !(versionMinorReceived || versionMinorError) && i > 0; i -= 10)
                                    {
                                        Thread.Sleep(10);
                                    }

                                    if (versionMinorReceived)
                                    {
                                        softwareVersionMinor = BitConverter.ToUInt16(softwareVersionMinorRaw, 0);
                                        DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
                                    }
                                    else
                                    {
                                        Thread.Sleep(400);
                                        continue;
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot identify device - " + ex.Message);
                                    break;
                                }
                                finally
                                {
                                    try
                                    {
                                        EplKernel resultFree = EplApiStack.Instance.FreeSdoChannel(sdoComCon);
                                        if (resultFree != EplKernel.Success)
                                        {
                                            StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot release SDO Channel 2. Returned message: {0}", resultFree);
                                        }
                                        api.SDO_Finished -= sdoInitHandler;
                                    }
                                    catch { }
                                }
                                Thread.Sleep(25);
                            }
                        }

                        if (versionMinorReceived)
                        {
                            for (int retryIndex = 0; retryIndex < retryCount; retryIndex++)
                            {
                                ret = EplKernel.ErrnoResultError;
                                EPL_SdoComConHdl sdoComCon = new EPL_SdoComConHdl();
                                try
                                {
                                    versionPatchReceived = false;
                                    versionPatchError = false;

                                    api.SDO_Finished += sdoInitHandler;

                                    for (int i = initTimeout; ret != EplKernel.ErrnoReadWait && i > 0; i -= 10)
                                    {
                                        ret = api.ReadObject(ref sdoComCon, deviceNode, 0x4000, 0x04, 2, out softwareVersionPatchRaw, defaultSdoChannel);
                                        StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x04, ret);
                                        Thread.Sleep(10);
                                    }
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "Status ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x04, ret);

                                    if (ret != EplKernel.ErrnoReadWait)
                                    {
                                        Thread.Sleep(25);
                                        continue;
                                    }

                                    for (int i = readTimeout; !(versionPatchReceived || versionPatchError) && i > 0; i -= 10)
                                    {
                                        Thread.Sleep(10);
                                    }

                                    if (versionPatchReceived)
                                    {
                                        softwareVersionPatch = BitConverter.ToUInt16(softwareVersionPatchRaw, 0);
                                    }
                                    else
                                    {
                                        Thread.Sleep(400);
                                        continue;
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot identify device - " + ex.Message);
                                    break;
                                }
                                finally
                                {
                                    try
                                    {
                                        EplKernel resultFree = EplApiStack.Instance.FreeSdoChannel(sdoComCon);
                                        if (resultFree != EplKernel.Success)
                                        {
                                            StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot release SDO Channel 2. Returned message: {0}", resultFree);
                                        }
                                        api.SDO_Finished -= sdoInitHandler;
                                    }
                                    catch { }
                                }
                                Thread.Sleep(25);
                            }
                        }

                        if (versionIdentReceived)
                        {
                            for (int retryIndex = 0; retryIndex < retryCount; retryIndex++)
                            {
                                ret = EplKernel.ErrnoResultError;
                                EPL_SdoComConHdl sdoComCon = new EPL_SdoComConHdl();
                                try
                                {
                                    versionIdentReceived = false;
                                    versionIdentError = false;

                                    api.SDO_Finished += sdoInitHandler;

                                    for (int i = initTimeout; ret != EplKernel.ErrnoReadWait && i > 0; i -= 10)
                                    {
                                        ret = api.ReadObject(ref sdoComCon, deviceNode, 0x4000, 0x05, 2, out softwareVersionIdentRaw, defaultSdoChannel);
                                        StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x05, ret);
                                        Thread.Sleep(10);
                                    }
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.LowLevel, "Status ReadObject Index {0:X} SubIndex {1} returns {2}", 0x4000, 0x05, ret);

                                    if (ret != EplKernel.ErrnoReadWait)
                                    {
                                        Thread.Sleep(25);
                                        continue;
                                    }

                                    for (int i = readTimeout; !(versionIdentReceived || versionIdentError) && i > 0; i -= 10)
                                    {
                                        Thread.Sleep(10);
                                    }

                                    if (versionIdentReceived)
                                    {
                                        softwareVersionIdent = BitConverter.ToString(softwareVersionIdentRaw, 0);
                                    }
                                    else
                                    {
                                        Thread.Sleep(400);
                                        continue;
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot identify device - " + ex.Message);
                                    break;
                                }
                                finally
                                {
                                    try
                                    {
                                        EplKernel resultFree = EplApiStack.Instance.FreeSdoChannel(sdoComCon);
                                        if (resultFree != EplKernel.Success)
                                        {
                                            StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Cannot release SDO Channel 2. Returned message: {0}", resultFree);
                                        }
                                        api.SDO_Finished -= sdoInitHandler;
                                    }
                                    catch { }
                                }
                                Thread.Sleep(25);
                            }
                        }

                        // Major and minor are required. Otherwise the result has type 0x0FF0,
                        // which callers treat as "no device".
                        if (versionMajorReceived && versionMinorReceived)
                        {
                            firmwareVer = new FirmwareVersion(softwareVersionMajor, softwareVersionMinor, softwareVersionPatch, softwareVersionIdent)
                            {
                                ApplicationTypeCode = applicationTypeCode,
                            };
                        }
                        else
                        {
                            firmwareVer = new FirmwareVersion() { ApplicationTypeCode = 0x0FF0 };
                        }
                    }
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Scans for firmware information on a node.
                /// </summary>
                /// <param name="deviceNode">The node id to scan.</param>
                /// <returns> An evaluated device type of the specific node. <c>enumDeviceType</c></returns>
                public override void GetDeviceType(ushort deviceNode,
                                                   out FirmwareVersion firmwareVer
                                                   )
                {
                    // Default identification uses 3 tries and 3000 ms for each of the init and
                    // read timeouts.
                    GetDeviceType2(deviceNode, 3, 3000, 3000, out firmwareVer);
                }
                #endregion //BusManagerWorker

                #region DDEISupport

                /// <summary>
                /// Finds all supported networks from the device itself.
                /// </summary>
                /// <returns> A list of all supported networks. <c>List</c> </returns>
                public override List<INetworkDescriptor> GetNetworkDescriptors()
                {
                    List<INetworkDescriptor> networkList = new List<INetworkDescriptor>();
                    try
                    {
                        foreach (openPOWERLINK_V2.NetworkInterface ni in openPOWERLINK_V2.NetworkInterface.GetAvailableInterfaces())
                        {
                            System.Net.NetworkInformation.NetworkInterface windowsNetIf = GetWindowsNetIf(ni);
                            if (windowsNetIf != null)
                            {
                                networkList.Add(new EplNetworkDescriptor(ni, windowsNetIf));
                            }
                        }
                    }
                    catch
                    {
                    }

                    return networkList;
                }

                /// <summary>
                /// Returns the active windows network interface with which the network identifier of the POWERLINK network descriptor refers to.
                /// </summary>
                /// <param name="networkInterface"> The POWERLINK network interface to find the active windows network interface of. </param>
                /// <returns> The active windows network interface of the POWERLINK network descriptor. </returns>
                private static System.Net.NetworkInformation.NetworkInterface GetWindowsNetIf(openPOWERLINK_V2.NetworkInterface networkInterface)
                {
                    String networkId = networkInterface.Name;
                    if (networkId.IndexOf("{") > 0)
                    {
                        networkId = networkId.Substring(networkId.IndexOf("{"));
                        var results = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Where(n => n.Id.Equals(networkId) || ("{" + n.Id + "}").Equals(networkId));
                        if (results.Count() == 1)
                        {
                            //Check, if the not-null interface is returned.
                            return results.ElementAt(0);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                #endregion //DDEISupport

                #region POWERLINK - Toolbox command interface

                /// <summary>
                /// Runs the console program and returns its output.
                /// </summary>
                /// <param name="args">The arguments to pass, e.g. "/C route PRINT" - Shows the routing contents - must stay with syntax "/C <name> <args>"</param>
                /// <returns></returns>
                private static string RunCommand(string args)
                {
                    Process process = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.RedirectStandardOutput = true;
                    startInfo.UseShellExecute = false;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.FileName = "cmd.exe";
                    startInfo.Arguments = args;
                    startInfo.CreateNoWindow = true;
                    process.StartInfo = startInfo;
                    // Without cmd.exe (Mono off Windows) there is no route table to print.
                    try
                    {
                        process.Start();
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        return string.Empty;
                    }
                    // Blocks until the process closes its output. This is used for "route print",
                    // which needs no elevation.
                    return process.StandardOutput.ReadToEnd().Trim();
                }

                /// <summary>
                /// Runs the console program with elevation privileges and returns its output.
                /// </summary>
                /// <param name="args">The arguments to pass, e.g. "/C route PRINT" - Shows the routing contents - must stay with syntax "/C <name> <args>"</param>
                /// <returns></returns>
                private static string RunCommandWithElevation(string args)
                {
                    // "runas" requires UseShellExecute, which defaults to true on .NET Framework,
                    // so output cannot be captured. "OK!" only means the process started, not that
                    // the command succeeded. A declined UAC prompt throws and returns "Error".
                    try
                    {
                        Process process = new Process();
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.Verb = "runas";
                        startInfo.FileName = "cmd.exe";
                        startInfo.Arguments = args;
                        startInfo.CreateNoWindow = true;
                        process.StartInfo = startInfo;
                        process.Start();

                        return "OK!";
                    }
                    catch (Exception) { return "Error"; }

                }

                internal static bool IsIpAddressAsExpected(string netInterfaceName, string ipAddress, string netMask)
                {
                    String nowIpAddress;
                    String nowNetMask;

                    GetIP(out nowIpAddress, out nowNetMask);

                    // The interface name is not used. The comparison is against the first unicast
                    // address of the current network's adapter.
                    return nowIpAddress == ipAddress && netMask == nowNetMask;
                }

                internal static bool IsRoutingActive(String destination, String netInterface)
                {
                    string consoleOutput = RunCommand("/C route print");
                    String[] consoleOutputLines;
                    if (string.IsNullOrEmpty(consoleOutput))
                    {
                        return false;
                    }
                    string seperator = "===========================================================================";
                    //A little bit of error resistance if the Windows route print response is different than expected
                    try
                    {
                        // Skips past three separator lines of "route print", landing inside the
                        // IPv4 route table. If a separator is missing, Substring throws and the
                        // method returns false.
                        for (int i = 0; i < 3; i++)//One around IPv4 routing table, the next that starts Network destination line
                        {
                            int seperatorAt = consoleOutput.IndexOf(seperator);
                            consoleOutput = consoleOutput.Substring(seperatorAt + seperator.Length);
                        }
                        //First two lines are the table header
                    }
                    catch { return false; }
                    consoleOutputLines = consoleOutput.Split(new String[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                    // Starts at 2 to skip the two header lines and stops at the next separator.
                    // Only rows with exactly five columns are compared.
                    for (int i = 2; i < consoleOutputLines.Length && !consoleOutputLines[i].StartsWith("="); i++)
                    {
                        String[] lineElements = consoleOutputLines[i].Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        if (lineElements.Length == 5)
                        {
                            String destinationWinRoute = lineElements[0];
                            String netmaskWinRoute = lineElements[1];
                            String gatewayWinRoute = lineElements[2];
                            String interfaceWinRoute = lineElements[3];
                            String metricWinRoute = lineElements[4];

                            // The third column, the gateway, is compared with netInterface. The
                            // route matches when both the destination and the gateway match.
                            if (destinationWinRoute.Trim().Equals(destination.Trim()) && gatewayWinRoute.Trim().Equals(netInterface.Trim()))
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }

                /// <summary>
                /// Add route based on...
                /// </summary>
                /// <param name="destination">the destination ip that it is present after the software</param>
                /// <param name="netInterface">the network interface through the route will go</param>
                /// <param name="output">empty</param>
                /// <returns></returns>
                internal static bool AddRoute(String destination, String netInterface, out String output)
                {
                    System.Net.IPAddress parsedAddress;
                    // Both arguments must parse as IP addresses before they are put into the shell
                    // command line.
                    if (!System.Net.IPAddress.TryParse(destination, out parsedAddress) || !System.Net.IPAddress.TryParse(netInterface, out parsedAddress))
                    {
                        output = string.Empty;
                        return false;
                    }

                    RunCommandWithElevation("/C route ADD " + destination + " MASK 255.255.255.0 " + netInterface);
                    bool routeAdded = IsRoutingActive(destination, netInterface);
                    int i = 0;
                    // The elevated command runs asynchronously, so the route table is polled up to
                    // five more times, one second apart.
                    while (routeAdded != true && i < 5)
                    {
                        routeAdded = IsRoutingActive(destination, netInterface);
                        i++;
                        Thread.Sleep(1000);
                    }
                    output = string.Empty;
                    return routeAdded;
                }

                internal static bool DeleteRoute(String destination, out String output)
                {
                    System.Net.IPAddress parsedAddress;
                    if (!System.Net.IPAddress.TryParse(destination, out parsedAddress))
                    {
                        output = string.Empty;
                        return false;
                    }

                    // Reports success as soon as the command has been started, without checking
                    // the route table.
                    RunCommandWithElevation("/C route DELETE " + destination);
                    output = string.Empty;
                    return true;
                }

                /// <summary>
                /// Get IP address and NetMask for the current network interface
                /// </summary>
                /// <param name="ipAdresses">Local ethernet interace IP address</param>
                /// <param name="netMask">Local ethernet interace Net Mask</param>
                public static void GetIP(out String ipAdresses, out String netMask)
                {
                    // Requires CurrentNetwork to be an EplNetworkDescriptor. The first unicast
                    // address is used, whatever its address family.
                    var properties = GetWindowsNetIf(((EplNetworkDescriptor)BusManager.Instance.CurrentNetwork).NetworkInterface).GetIPProperties();

                    ipAdresses = String.Empty;
                    netMask = String.Empty;

                    if (properties.UnicastAddresses.Count > 0)
                    {
                        ipAdresses = properties.UnicastAddresses[0].Address.ToString();
                        netMask = properties.UnicastAddresses[0].IPv4Mask.ToString();
                    }
                }

                /// <summary>
                /// Configures the IP address of a network interface. Requires elevation privileges.
                /// </summary>
                /// <param name="netInterfaceName">the name of the network interface to configure</param>
                /// <param name="new_ip_address">the IP address to assign</param>
                /// <param name="subnet_mask">the subnet mask to assign</param>
                /// <returns>suceeded or not</returns>
                public static bool ChangeIP(string netInterfaceName, string new_ip_address, string subnet_mask)
                {
                    System.Net.IPAddress parsedAddress;
                    // The interface name is rejected if it contains quotes or cmd metacharacters,
                    // because it is put into a quoted cmd.exe argument.
                    if (string.IsNullOrEmpty(netInterfaceName) || netInterfaceName.IndexOfAny(new char[] { '"', '&', '|', '<', '>', '^', '%' }) >= 0
                        || !System.Net.IPAddress.TryParse(new_ip_address, out parsedAddress) || !System.Net.IPAddress.TryParse(subnet_mask, out parsedAddress))
                    {
                        return false;
                    }

                    string powerShellResult = RunCommandWithElevation(string.Format("/C netsh interface ipv4 set address name=\"{0}\" static {1} {2}", netInterfaceName, new_ip_address, subnet_mask));
                    // Allows one second for Windows to apply the address before it is read back.
                    System.Threading.Tasks.Task.Delay(1000).Wait();//wait until new ip is assigned
                    return IsIpAddressAsExpected(netInterfaceName, new_ip_address, subnet_mask);

                }

                /// <summary>
                /// Implements an abstract function to connect to a network.
                /// </summary>
                /// <param name="network">The network descriptor of the network. </param>
                /// <returns> A flag if he connecting was successful or not.</returns>
                public override bool ConnectToNetwork(INetworkDescriptor network)
                {
                    if (network == null)
                    {
                        return false;
                    }

                    if (!(network is EplNetworkDescriptor))
                    {
                        return false;
                    }

                    openPOWERLINK_V2.NetworkInterface ni = ((EplNetworkDescriptor)network).NetworkInterface;
                    System.Net.NetworkInformation.NetworkInterface wNi = ((EplNetworkDescriptor)network).WindowsNetworkInterface;

                    if (ni == null)
                    {
                        return false;
                    }

                    EplApiStack stackInstance = EplApiStack.Instance;
                    stackInstance.Network_Interface = ni;
                    stackInstance.ObjectDictionaryInit = ObjectDictionaryInit;
                    // The PC joins as node 240 with a /24 mask by default. The mask may be
                    // overwritten below.
                    stackInstance.Node_ID = 240;
                    stackInstance.SubnetMask = 0xFFFFFF00;
                    stackInstance.AsyncSlotTimeout = 30000000;

                    if (wNi != null)
                    {
                        System.Net.NetworkInformation.IPInterfaceProperties prop = wNi.GetIPProperties();
                        // An adapter without unicast addresses has no active link, so connecting
                        // is refused.
                        if (prop.UnicastAddresses.Count == 0)//if the link is not connected or active
                        {
                            return false;
                        }
                        byte[] ipAddressBytes = null;
                        byte[] ipPLCAddressBytes = new byte[4];
                        byte[] ipPCAddressBytes = null;
                        byte[] subnetMaskBytes = new byte[] { 0xff, 0xff, 0xff, 0x00 };

                        if (BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                        {
                            bool routingExist = false;
                            string output = string.Empty;
                            string routingDestination = string.Empty;
                            string subnetMaskText = string.Empty;
                            string directGatwayPart = string.Empty;
                            string subnetMaskOf2ndGateway = string.Empty;
                            string routingDestinationPLC = string.Empty;
                            string destinationPCAddress = string.Empty;
                            string directIpRouteAddress = string.Empty;
                            string subnetMaskTextValue = string.Empty;

                            // With a NAT address configured, the PLC route target is the NAT
                            // address and the gateway is the PLC address. The ".x" suffix is
                            // removed from each to compare the network parts. Without NAT, the PC
                            // address and mask from the configuration are used.
                            ipAddressBytes = BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT;
                            if (ipAddressBytes != null)
                            {
                                routingDestinationPLC = string.Join(".", ipAddressBytes.Select(val => val.ToString()).ToArray());
                                destinationPCAddress = string.Join(".", BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressPLC.Select(val => val.ToString()).ToArray());
                                try
                                {
                                    routingDestination = routingDestinationPLC.Remove(routingDestinationPLC.LastIndexOf('.'));
                                    subnetMaskText = destinationPCAddress.Remove(destinationPCAddress.LastIndexOf('.'));
                                }
                                catch
                                { }
                            }
                            else
                            {
                                directIpRouteAddress = string.Join(".", BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressPC.Select(val => val.ToString()).ToArray());
                                subnetMaskTextValue = string.Join(".", BusManager.Instance.BusConfig.PowerlinkConfig.SubnetMask.Select(val => val.ToString()).ToArray());
                            }

                            string directIpRouteGatwayAddress = null;
                            // Picks the local address that will act as the route source. With one
                            // address it is used directly. With several, the one in the same /24
                            // as the gateway network part is chosen, or else the last one.
                            if (prop.UnicastAddresses.Count == 1)
                            {
                                directIpRouteGatwayAddress = prop.UnicastAddresses[0].Address.ToString();
                                directGatwayPart = directIpRouteGatwayAddress.Remove(directIpRouteGatwayAddress.LastIndexOf('.'));
                                subnetMaskOf2ndGateway = prop.UnicastAddresses[0].IPv4Mask.ToString();
                            }
                            else
                            {
                                for (int i = 0; i < prop.UnicastAddresses.Count; i++)
                                {
                                    string ipRouteGatwayAddressLookingFor = prop.UnicastAddresses[i].Address.ToString();
                                    try
                                    {
                                        string gatwayPartLookingFor = ipRouteGatwayAddressLookingFor.Remove(ipRouteGatwayAddressLookingFor.LastIndexOf('.'));
                                        if (gatwayPartLookingFor.Equals(subnetMaskText))
                                        {
                                            directIpRouteGatwayAddress = ipRouteGatwayAddressLookingFor;
                                            directGatwayPart = gatwayPartLookingFor;
                                            break;
                                        }
                                    }
                                    catch (Exception) { }

                                }
                                if (string.IsNullOrEmpty(directIpRouteGatwayAddress))
                                {
                                    directIpRouteGatwayAddress = prop.UnicastAddresses[prop.UnicastAddresses.Count - 1].Address.ToString();
                                }
                            }
                            // No route is added if the route is already covered: the local address
                            // equals the gateway, the local network equals both the NAT and the
                            // gateway networks, the configured PC address and mask are already
                            // set, or "route print" shows the route.
                            if (directIpRouteGatwayAddress.Equals(destinationPCAddress))//same ip like the routingDestination
                            {
                                routingExist = true;
                            }
                            else if (routingDestination.Equals(directGatwayPart) && subnetMaskText.Equals(directGatwayPart))//same ip gateway part as the PC routingDestination and last compared routingDestination
                            {
                                routingExist = true;
                            }
                            else if ((subnetMaskOf2ndGateway == subnetMaskTextValue) && (directIpRouteAddress == directIpRouteGatwayAddress))
                            {
                                routingExist = true;
                            }
                            else if (routingDestinationPLC != string.Empty)
                            {
                                routingExist = IsRoutingActive(routingDestinationPLC, destinationPCAddress);//same ip gateway part as the PC routingDestination, but NOT last routingDestination
                            }
                            if (routingExist)
                            {
                                if ((routingDestinationPLC != string.Empty) && (destinationPCAddress != string.Empty))
                                    StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.HighLevel, "The route to {0} through {1} is already configured.", routingDestinationPLC, destinationPCAddress);
                            }
                            else
                            {
                                if (routingDestinationPLC != string.Empty)
                                {
                                    // A route is replaced by deleting it and then adding it again
                                    // through the PLC address.
                                    routingExist = DeleteRoute(routingDestinationPLC, out output);
                                    if (routingExist == false)
                                        StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "The routing settings on the operating system could not be configured. Returned message: {0}", output);
                                    else
                                    {
                                        routingExist = AddRoute(routingDestinationPLC, destinationPCAddress, out output);
                                        if (routingExist == false)
                                            StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "The routing settings on the operating system could not be configured. Returned message: {0}", output);
                                        else
                                        {
                                            StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.HighLevel, "The route to {0} through {1} was added successfully", routingDestinationPLC, destinationPCAddress);
                                        }
                                    }
                                }
                            }
                            if (routingDestinationPLC != string.Empty)
                            {
                                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT.CopyTo(ipPLCAddressBytes, 0);
                                ipPLCAddressBytes[3] = 0;
                            }
                            if (subnetMaskTextValue != string.Empty)
                            {
                                BusManager.Instance.BusConfig.PowerlinkConfig.SubnetMask.CopyTo(subnetMaskBytes, 0);
                            }
                            if (directIpRouteAddress != string.Empty)
                            {
                                ipAddressBytes = new byte[4];
                                ipPCAddressBytes = new byte[4];
                                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressPC.CopyTo(ipAddressBytes, 0);
                                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressPC.CopyTo(ipPCAddressBytes, 0);
                                // Without NAT, a NAT address is derived from the PC address with
                                // its last octet zeroed and stored in the configuration, and it
                                // also becomes the device subnet.
                                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT = new byte[4];
                                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressPC.CopyTo(BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT, 0); ;
                                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT[3] = 0;
                                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT.CopyTo(ipPLCAddressBytes, 0);
                            }
                        }
                        else
                        {
                            if (prop.UnicastAddresses.Count == 0)
                            {
                                return false;
                            }
                            ipAddressBytes = null;
                            // Outside X20 mode, the first IPv4 address of the adapter is the node
                            // address. An adapter with only IPv6 addresses is refused.
                            foreach (System.Net.NetworkInformation.UnicastIPAddressInformation addr in prop.UnicastAddresses)
                            {
                                if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    ipAddressBytes = addr.Address.GetAddressBytes();
                                    break;
                                }
                            }
                            if (ipAddressBytes == null)
                            {
                                return false;
                            }
                        }
                        ipAddressBytes = ipAddressBytes.AsEnumerable().Reverse().ToArray();
                        uint nodeIPAddress = BitConverter.ToUInt32(ipAddressBytes, 0);
                        ipPLCAddressBytes = ipPLCAddressBytes.AsEnumerable().Reverse().ToArray();
                        uint devIPSubnet = BitConverter.ToUInt32(ipPLCAddressBytes, 0);
                        subnetMaskBytes = subnetMaskBytes.AsEnumerable().Reverse().ToArray();
                        uint subNetMask = BitConverter.ToUInt32(subnetMaskBytes, 0);
                        stackInstance.NodeIpAddress = nodeIPAddress;
                        stackInstance.DeviceIpSubnet = devIPSubnet;
                        stackInstance.SubnetMask = subNetMask;
                    }
                    else
                    {
                        // Without a Windows adapter, there is no address to use, so connecting
                        // fails.
                        return false;
                    }

                    if (stackInstance.CyclicCommunication)
                    {
                        stackInstance.SetupImage = true;
                    }

                    object initResult = false;
                    // Initialize runs on the thread pool, and the caller waits at most about 1 s.
                    // A slower initialisation is reported as a failure, even though it may still
                    // complete afterwards.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            stackInstance.Initialize();
                            initResult = true;
                        }
                        catch (Exception ex)
                        {
                            StandardOutput.WriteLine(LoggingLevel.HighLevel, ex.Message);
                        }
                        return;
                    }, initResult);

                    // The lambda assigns the captured local, so the poll sees initResult change
                    // when Initialize returns without throwing.
                    for (int i = 1000; (bool)initResult == false && i >= 0; i -= 10)
                    {
                        Thread.Sleep(10);
                    }

                    return (bool)initResult;
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Starts a remote device or all nodes of the network.
                /// </summary>
                /// <param name="nodeId">The device node id to start.</param>
                public override void StartRemoteNode(byte nodeId)
                {
                    EplApiStack.Instance.StartRemoteNode(nodeId);
                }

                /// <summary>
                /// Sets devices into the Pre Operational state.
                /// </summary>
                /// <param name="nodeId"> The device node id to enter into the Pre Operational state.</param>
                public override void EnterPreOperational(byte nodeId)
                {
                    // The node ID is not used. The local node enters Pre-Operational 2.
                    EplApiStack.Instance.ExecNmtCommand(EplNmtEvent.EnterPreOperational2);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets a remote device via NMT command.
                /// </summary>
                /// <param name="nodeId">The device node id to reset.</param>
                public override void ResetRemoteNode(byte nodeId)
                {
                    // Node 0 is mapped to 0xFF, which addresses all nodes.
                    if (nodeId == 0)
                    { nodeId = 0xFF; }
                    EplApiStack.Instance.ResetRemoteNode(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets a remote device's software via NMT command.
                /// </summary>
                /// <param name="nodeId">The device node id to reset.</param>
                public override void ResetSoftware(byte nodeId)
                {
                    if (nodeId == 0)
                    { nodeId = 0xFF; }
                    EplApiStack.Instance.ResetSoftware(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Stops a remote device's communication via NMT command.
                /// </summary>
                /// <param name="nodeId">The device node id to reset its communication.</param>
                public override void StopRemoteNode(byte nodeId)
                {
                    EplApiStack.Instance.StopRemoteNode(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets a remote device's communication settings.
                /// </summary>
                /// <param name="nodeId">The device node id to reset communication settings.</param>
                public override void ResetCommunication(byte nodeId)
                {
                    EplApiStack.Instance.ResetCommunication(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets POWERLINK at all nodes.
                /// </summary>
                public override void ResetHardware()
                {
                    EplApiStack.Instance.ResetHardware();
                }
                #endregion //POWERLINK  - Toolbox command interface

                #region Override functions

                /// <summary>
                /// Sends fieldbus commands that are part of the firmware download procedure.
                /// </summary>
                /// <param name="commandCode">the firwmare command</param>
                /// <param name="cmdInfo">source index</param>
                /// <param name="ptr">source sub index</param>
                /// <returns></returns>
                public override bool SendDownloadCmd(FirmwareCommandCode commandCode, ushort cmdInfo, uint ptr)
                {
                    return false;
                }
                /// <summary>
                /// Sends firmware file data via fieldbus.
                /// </summary>
                /// <param name="data">the firmware file data</param>
                /// <param name="len">data length</param>
                /// <returns></returns>
                public override bool SendDataMessage(byte[] data, byte len)
                {
                    return false;
                }
                /// <summary>
                /// Creates bus specific process data object.
                /// </summary>
                /// <param name="mux">multiplexor value of output process data object</param>
                /// <param name="value">the value to pass via the multiplexor PDO object</param>
                /// <param name="msg">the created message</param>
                /// <returns></returns>
                public override bool CreatePdoMessage(ODMultiplexer mux, object value, out Message msg)
                {
                    msg = new Message();
                    EplPdoOutValues pdoValues = new EplPdoOutValues();
                    pdoValues.SetValue(mux, value);
                    msg.data = pdoValues;

                    return true;
                }
                /// <summary>
                /// Sends a message to specified node.
                /// </summary>
                /// <param name="nodeId">the node address</param>
                /// <param name="msg">the message</param>
                /// <returns></returns>
                public override bool SendMessage(byte nodeId, Message message)
                {
                    EplDeviceHandler handler = EplDeviceHandler.GetHandler(nodeId);

                    if (handler != null)
                    {
                        handler.SetPdoValue(message);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Implementation for allowing to call the command outside of this class without changing the access for the BusManagerWorker abstract function.
                /// </summary>
                /// <param name="nodeId">The device node id to start.</param>
                /// <param name="deviceType">The device type to handle the start command.</param>
                /// <returns>Flag indicating success.</returns>
                public override DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitivePdoMap, object tag)
                {
                    if (CheckForWPcap())
                    {
                        EplSdoType sdoType = EplSdoType.Udp;

                        if (tag != null)
                        {
                            if (tag is int)
                            {
                                // An int tag of 173 selects the ASnd SDO channel. Any other tag,
                                // or none, uses UDP.
                                if ((int)tag == 173)
                                {
                                    sdoType = EplSdoType.Asnd;
                                }
                            }
                        }
                        
                        // A new POWERLINK bus is created on every call. Unlike EtherCAT and
                        // PROFINET, nothing is cached per node.
                        return new OpenPowerLinkBus(nodeId, baudRate, contextSensitivePdoMap, sdoType);
                    }

                    return null;
                }

                /// <summary>
                /// Determines if NMT state of the device supports firmware download.
                /// </summary>
                /// <param name="errorMessage">error message describing why current bus state does not support firmware download</param>
                /// <returns></returns>
                public override bool CurrentStateSupportsFirmwareDownload(out string errorMessage)
                {
                    // Firmware download is refused while cyclic communication is active.
                    if (BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                    {
                        errorMessage = "Not supported in cyclic Ethernet POWERLINK mode.";
                        return false;
                    }

                    errorMessage = string.Empty;
                    return true;
                }

                #endregion // Override functions

                /// <summary>
                /// Disposes the bus manager worker class.
                /// </summary>
                public override void Dispose()
                {
                    // Shutdown is retried up to five times at 10 ms intervals, stopping at the
                    // first call that does not throw.
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            EplApiStack.Instance.Shutdown();
                            break;
                        }
                        catch
                        {
                            Thread.Sleep(10);
                        }
                    }
                }

                #region POWERLINK helpers
                internal static bool CheckForWPcap()
                {
                    // Search for WPcap.dll from System32 and from System32/Npcap (Npcap backwards compatibility mode)
                    // Off Windows there is no System32 and no WinPcap: the stack's own packet access counts,
                    // that is whether it offers any network adapter.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        return openPOWERLINK_V2.NetworkInterface.GetAvailableInterfaces().Count > 0;
                    }
                    string system32Path = Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                    string system32NpcapPath = system32Path + Path.DirectorySeparatorChar + "Npcap";

                    // Accepts wpcap.dll either in System32 (WinPcap or Npcap compatibility mode)
                    // or in System32\Npcap (Npcap native mode).
                    if (!(File.Exists(Path.Combine(system32Path, "WPCAP.dll")) || File.Exists(Path.Combine(system32NpcapPath, "WPCAP.dll"))))
                    {
                        StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Neither WinPCAP or Npcap driver was found on your system. Ethernet POWERLINK communication is not available.");
                        return false;
                    }
                    return true;
                }

                internal static bool IsEplLoaded
                {
                    get { return Instance != null; }
                }

                private class NodeAssignment
                {
                    public byte[] ValueBytes
                    {
                        // BitArray packs bool index 0 into the least significant bit of byte 0.
                        // For example, bits 0 and 1 give {0x03, 0, 0, 0}.
                        get { byte[] result = new byte[4]; BitArray ba = new BitArray(m_bitArray); ba.CopyTo(result, 0); return result; }
                        set
                        {
                            // Values that are not exactly four bytes are ignored.
                            if (value.Length != 4)
                            {
                                return;
                            }
                            BitArray ba = new BitArray(value);
                            ba.CopyTo(m_bitArray, 0);
                        }
                    }

                    public uint Value
                    {
                        get { return BitConverter.ToUInt32(ValueBytes, 0); }
                        set { ValueBytes = BitConverter.GetBytes(value); }
                    }

                    //uint 32 bits
                    bool[] m_bitArray = new bool[32];

                    public bool NodeExists
                    {
                        get { return m_bitArray[0]; }
                        set { m_bitArray[0] = value; }
                    }

                    public bool NodeIsCn
                    {
                        get { return m_bitArray[1]; }
                        set { m_bitArray[1] = value; }
                    }

                    public bool AutoConfigureAndStart
                    {
                        get { return m_bitArray[2]; }
                        set { m_bitArray[2] = value; }
                    }

                    public bool IsMandatory
                    {
                        get { return m_bitArray[3]; }
                        set { m_bitArray[3] = value; }
                    }
                    public bool ResetForbidden
                    {
                        get { return m_bitArray[4]; }
                        set { m_bitArray[4] = value; }
                    }
                    public bool SwVersionVerificationRequired
                    {
                        get { return m_bitArray[5]; }
                        set { m_bitArray[5] = value; }
                    }
                    public bool AllowAutoSoftwareUpdate
                    {
                        get { return m_bitArray[6]; }
                        set { m_bitArray[6] = value; }
                    }

                    /// <summary>
                    /// Bit 7 has no property here, and AsyncOnly is bit 8.
                    /// </summary>
                    public bool AsyncOnly
                    {
                        get { return m_bitArray[8]; }
                        set { m_bitArray[8] = value; }
                    }
                    public bool MultiplexedCn
                    {
                        get { return m_bitArray[9]; }
                        set { m_bitArray[9] = value; }
                    }
                    public bool IsRouterType1
                    {
                        get { return m_bitArray[10]; }
                        set { m_bitArray[10] = value; }
                    }
                    public bool IsRouterType2
                    {
                        get { return m_bitArray[11]; }
                        set { m_bitArray[11] = value; }
                    }
                }
                #endregion //POWERLINK helpers
            }

            /// <summary>
            /// Implements the BusManagerWorker class for PROFINET, delegating the communication to the POWERLINK bus manager worker.
            /// </summary>
            internal class ProfinetBusManagerWorker : BusManagerWorker
            {
                #region Singleton Pattern

                /// <summary>
                /// Instance of the PROFINET bus manager worker class.
                /// </summary>
                public static BusManagerWorker.ProfinetBusManagerWorker Instance;

                #endregion

                /// <summary>
                /// Gets or sets the encoder simulator to be run during online communication with the device.
                /// </summary>
                public override GuideValueProviders.IGuideValueProvider GuideValueProvider { get; set; }

                /// <summary>
                /// Returns the current active windows network interface.
                /// </summary>
                public override NetworkInterface ActiveWindowsNetInterface
                {
                    // PROFINET shares the POWERLINK stack and adapter, so most members delegate to
                    // the POWERLINK worker. That worker must exist, or these calls throw.
                    get { return BusManagerWorker.EplBusManagerWorker.Instance.ActiveWindowsNetInterface; }
                }

                #region Constructors

                /// <summary>
                /// Contains the buses created by the bus manager.
                /// </summary>
                private Dictionary<byte, ProfinetBus> m_createdBuses;

                /// <summary>
                /// Constructor
                /// </summary>
                public ProfinetBusManagerWorker()
                {
                    m_createdBuses = new Dictionary<byte, ProfinetBus>();
                    GuideValueProvider = GuideValueProviders.EncoderSimulatorIsd510.Instance;
                }

                #endregion //Constructors

                #region BusManagerWorker

                /// <summary>
                /// Returns <c>true</c> if the bus manager supports baud rate changing.
                /// </summary>
                public override bool SupportsBaudRates
                {
                    get { return false; }
                }

                /// <summary>
                /// Scans for firmware information on a node.
                /// </summary>
                /// <param name="statusUpdate">The status update on finding devices.</param>
                /// <param name="promptDownloadFromDevice">specifies whether user should be 
                /// prompted during discovery to download firmware if firmware type with 
                /// same name is already being added (NO_CHANGE if not)</param>
                /// <returns> A List of all detected devices on the network.</returns>
                public override List<Device> SearchForConnectedDevices(AsyncCallback statusUpdate, bool promptDownloadFromDevice)
                {
                    return BusManagerWorker.EplBusManagerWorker.Instance.SearchForConnectedDevices(statusUpdate, promptDownloadFromDevice);
                }

                /// <summary>
                /// Searches for all network devices in the connected network range.
                /// </summary>
                /// <param name="rangeFromId">The first node Id to search for in the network.</param>
                /// <param name="rangeToId">The last node Id to search for in the network.</param>
                /// <param name="statusUpdate">The status update on finding devices.</param>
                /// <param name="promptDownloadFromDevice">specifies whether user should be 
                /// prompted during discovery to download firmware if firmware type with 
                /// same name is already being added (NO_CHANGE if not)</param>
                /// <returns> A List of all detected devices on the network.</returns>
                public override List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback statusUpdate, bool promptDownloadFromDevice)
                {
                    return BusManagerWorker.EplBusManagerWorker.Instance.SearchForConnectedDevices(rangeFromId, rangeToId, statusUpdate, promptDownloadFromDevice);
                }

                /// <summary>
                /// Evaluates the device type from the connected device.
                /// </summary>
                /// <param name="deviceNode"> The node id of the device.</param>
                /// <param name="firmwareVer">The device firmware version. </param>
                /// <returns> An evaluated device type of the specific node. <c>enumDeviceType</c></returns>
                public override void GetDeviceType(ushort deviceNode,
                                                   out FirmwareVersion firmwareVer
                                                   )
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.GetDeviceType(deviceNode, out firmwareVer);
                }

                /// <summary>
                /// Finds all supported networks from the device itself.
                /// </summary>
                /// <returns> A list of all supported networks. <c>List</c> </returns>
                public override List<INetworkDescriptor> GetNetworkDescriptors()
                {
                    return BusManagerWorker.EplBusManagerWorker.Instance.GetNetworkDescriptors();
                }

                /// <summary>
                /// Connects to a network.
                /// </summary>
                /// <param name="network">The network descriptor of the network. </param>
                /// <returns> A flag if he connecting was successfull or not.</returns>
                public override bool ConnectToNetwork(INetworkDescriptor network)
                {
                    return BusManagerWorker.EplBusManagerWorker.Instance.ConnectToNetwork(network);
                }

                /// <summary>
                /// Implementation for allowing to call the command outside of this class without changing the access for the BusManagerWorker abstract function.
                /// </summary>
                /// <param name="nodeId">The device node id to start.</param>
                /// <param name="deviceType">The device type to handle the start command.</param>
                /// <returns>Flag indicating success.</returns>
                public override DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitivePdoMap, object tag)
                {
                    if (BusManagerWorker.EplBusManagerWorker.CheckForWPcap())
                    {
                        // PROFINET buses are cached per node ID, without a reference count.
                        if (!m_createdBuses.TryGetValue(nodeId, out ProfinetBus profinetBus))
                        {
                            profinetBus = new ProfinetBus(nodeId, contextSensitivePdoMap);
                            m_createdBuses.Add(nodeId, profinetBus);
                        }

                        return profinetBus;
                    }

                    return null;
                }


                /// <summary>
                /// Creates bus specific process data object.
                /// </summary>
                /// <param name="mux">multiplexor value of output process data object</param>
                /// <param name="value">the value to pass via the multiplexor PDO object</param>
                /// <param name="msg">the created message</param>
                /// <returns></returns>
                public override bool CreatePdoMessage(ODMultiplexer mux, object value, out Message msg)
                {

                    msg = new Message();
                    return false;
                }

                #endregion //BusManagerWorker

                /// <summary>
                /// Disposes the bus manager worker class.
                /// </summary>
                public override void Dispose()
                {
                    // Disposing PROFINET shuts down the shared POWERLINK stack.
                    BusManagerWorker.EplBusManagerWorker.Instance.Dispose();
                }

                internal override void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state)
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.GoOnlineBatch(devices, out failedDevices, state);
                }

                /// <summary>
                /// Determines if NMT state of the device supports firmware download.
                /// </summary>
                /// <param name="errorMessage">error message describing why current bus state does not support firmware download</param>
                /// <returns></returns>
                public override bool CurrentStateSupportsFirmwareDownload(out string errorMessage)
                {
                    return BusManagerWorker.EplBusManagerWorker.Instance.CurrentStateSupportsFirmwareDownload(out errorMessage);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Starts a remote device or all nodes of the network.
                /// </summary>
                /// <param name="nodeId">The device node id to start.</param>
                public override void StartRemoteNode(byte nodeId)
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.StartRemoteNode(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Stops a remote device's communication via NMT command.
                /// </summary>
                /// <param name="nodeId">The device node id to reset its communication.</param>
                public override void StopRemoteNode(byte nodeId)
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.StopRemoteNode(nodeId);
                }

                /// <summary>
                /// Sets devices into the Pre Operational state.
                /// </summary>
                /// <param name="nodeId"> The device node id to enter into the Pre Operational state.</param>
                public override void EnterPreOperational(byte nodeId)
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.EnterPreOperational(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets a remote device's communication settings.
                /// </summary>
                /// <param name="nodeId">The device node id to reset communication settings.</param>
                public override void ResetCommunication(byte nodeId)
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.ResetCommunication(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets a remote device's software via NMT command.
                /// </summary>
                /// <param name="nodeId">The device node id to reset.</param>
                public override void ResetSoftware(byte nodeId)
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.ResetSoftware(nodeId);
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets POWERLINK at all nodes.
                /// </summary>
                public override void ResetHardware()
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.ResetHardware();
                }

                /// <summary>
                /// Implementd by the POWERLINK bus manager worker. Resets a remote device via NMT command.
                /// </summary>
                /// <param name="nodeId">The device node id to reset.</param>
                public override void ResetRemoteNode(byte nodeId)
                {
                    BusManagerWorker.EplBusManagerWorker.Instance.ResetRemoteNode(nodeId);
                }

                /// <summary>
                /// Sends firmware file data via fieldbus.
                /// </summary>
                /// <param name="data">the firmware file data</param>
                /// <param name="len">data length</param>
                /// <returns></returns>
                public override bool SendDataMessage(byte[] data, byte len)
                {
                    return BusManagerWorker.EplBusManagerWorker.Instance.SendDataMessage(data, len);
                }
                /// <summary>
                /// Sends fieldbus commands that are part of the firmware download procedure.
                /// </summary>
                /// <param name="commandCode">the firwmare command</param>
                /// <param name="cmdInfo">source index</param>
                /// <param name="ptr">source sub index</param>
                /// <returns></returns>
                public override bool SendDownloadCmd(FirmwareCommandCode commandCode, ushort cmdInfo, uint ptr)
                {
                    return false;
                }
                /// <summary>
                /// Sends a message to specified node.
                /// </summary>
                /// <param name="nodeId">the node address</param>
                /// <param name="msg">the message</param>
                /// <returns></returns>
                public override bool SendMessage(byte nodeId, Message message)
                {
                    return BusManagerWorker.EplBusManagerWorker.Instance.SendMessage(nodeId, message);
                }
            }
        }

        #endregion //Manager worker Classes


        /// <summary>
        /// Worker for CANopen on a CAN adapter: the CANopen master connection (CanOpenInterface), the
        /// receiver of the frames the devices send (CanOpenAsync), SDO identification of the nodes and the
        /// NMT commands.
        /// </summary>
        internal sealed class CanBusManagerWorker : BusManagerWorker
        {
            #region Singleton Pattern

            public static BusManager.CanBusManagerWorker Instance;

            #endregion

            private readonly CANopen.CCANopen m_canOpenInterface = new CANopen.CCANopen();

            public CanBusManagerWorker()
            {
                GuideValueProvider = GuideValueProviders.EncoderSimulatorIsd410.Instance;
            }

            /// <summary>
            /// The CANopen master connection all CAN buses share.
            /// </summary>
            public CANopen.CCANopen CanOpenInterface
            {
                get { return m_canOpenInterface; }
            }

            /// <summary>
            /// Hands the frames the devices send (PDOs, heartbeats, emergencies) to the listeners of their identifier.
            /// </summary>
            public CANopen.CAsyncMsgDispatcher CanOpenAsync
            {
                get { return m_canOpenInterface.Dispatcher; }
            }

            public override bool SupportsBaudRates
            {
                get { return true; }
            }

            public override GuideValueProviders.IGuideValueProvider GuideValueProvider { get; set; }

            /// <summary>
            /// A CAN adapter is no network interface of the operating system.
            /// </summary>
            public override NetworkInterface ActiveWindowsNetInterface
            {
                get { return null; }
            }

            #region BusManagerWorker

            public override List<Device> SearchForConnectedDevices(AsyncCallback statusUpdate, bool promptDownloadFromDevice)
            {
                // CANopen node IDs run from 1 to 127.
                return SearchForConnectedDevices(1, 127, statusUpdate, promptDownloadFromDevice);
            }

            public override List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback statusUpdate, bool promptDownloadFromDevice)
            {
                if (String.IsNullOrEmpty(MainForm.ApplicationFolder))
                    MainForm.LoadApplicationFolder(String.Empty);

                DeviceConnectionState state = new DeviceConnectionState() { Progress = 0, State = enumDeviceConnectionState.Running };
                DeviceManager.Instance.ReadApplicationAndSoftwareTypes();

                List<Device> result = new List<Device>();
                uint fromId = Math.Max(1u, rangeFromId);
                uint toId = Math.Min(127u, rangeToId);
                for (uint id = fromId; id <= toId && !state.Cancel; id++)
                {
                    FirmwareVersion firmwareVersion;
                    GetDeviceType((ushort)id, out firmwareVersion);
                    state.Progress = (int)(100 * (id - fromId + 1) / (toId - fromId + 1));
                    // A node that does not answer the application type read is not there.
                    if (firmwareVersion.ApplicationTypeCode == 0)
                    {
                        continue;
                    }
                    state.AddSuccessfulId((byte)id);
                    InvokeUpdate(statusUpdate, state);

                    Device device;
                    if (firmwareVersion.DeviceType != enumDeviceType.Unknown)
                    {
                        device = Device.CreateDevice(BusManager.Instance.CurrentBaudRate, firmwareVersion, (byte)id, "firmware_" + firmwareVersion.DeviceType.ToString().ToLower(), Path.Combine(MainForm.ApplicationFolder, "Config"), promptDownloadFromDevice);
                    }
                    else
                    {
                        device = new UnknownDevice((byte)id, firmwareVersion);
                    }
                    result.Add(device);
                }

                state.Progress = 100;
                state.State = enumDeviceConnectionState.Success;
                InvokeUpdate(statusUpdate, state);
                return result;
            }

            /// <summary>
            /// Reads the identification 0x4000 (application type, version major, minor, patch, ident) over SDO.
            /// </summary>
            public override void GetDeviceType(ushort deviceNode, out FirmwareVersion firmwareVer)
            {
                CANopen.CSDO sdo = new CANopen.CSDO(deviceNode, m_canOpenInterface);
                ushort applicationTypeCode;
                ushort major;
                ushort minor;
                ushort patch;
                bool result = sdo.Read(out applicationTypeCode, 0x4000, 0x01) == CiA301CommunicationErrorCode.Success;
                result &= sdo.Read(out major, 0x4000, 0x02) == CiA301CommunicationErrorCode.Success;

                // Same alternate layout as on the other buses: minor and patch one sub-index later, no ident.
                byte addition = 0;
                if (major == 0x1f || applicationTypeCode == 0x420)
                {
                    major = 0x2;
                    addition = 0x1;
                }
                result &= sdo.Read(out minor, 0x4000, (byte)(0x3 + addition)) == CiA301CommunicationErrorCode.Success;
                result &= sdo.Read(out patch, 0x4000, (byte)(0x4 + addition)) == CiA301CommunicationErrorCode.Success;

                string ident = string.Empty;
                if (addition == 0)
                {
                    byte[] identData;
                    uint identSize;
                    if (sdo.Read(out identData, out identSize, 0x4000, 0x05) == CiA301CommunicationErrorCode.Success)
                    {
                        ident = Encoding.UTF8.GetString(identData, 0, (int)identSize);
                    }
                    else
                    {
                        result = false;
                    }
                }

                firmwareVer = new FirmwareVersion(major, minor, patch, ident) { ApplicationTypeCode = applicationTypeCode, IsFullValid = result };
            }

            public override List<INetworkDescriptor> GetNetworkDescriptors()
            {
                return CANopen.CCANBus.GetNets().Select(net => (INetworkDescriptor)new CanNetworkDescriptor(net)).ToList();
            }

            public override bool ConnectToNetwork(INetworkDescriptor network)
            {
                CanNetworkDescriptor canNetwork = network as CanNetworkDescriptor;
                if (canNetwork == null)
                {
                    return false;
                }
                return m_canOpenInterface.Init(canNetwork.NetName, Application.ProductName, canNetwork.BaudRate, canNetwork.HardWare, true, CANopen.EnumMessageRange.All);
            }

            /// <summary>
            /// Sends an NMT command (CAN-ID 0, command specifier and node ID; node 0 addresses all nodes).
            /// </summary>
            private void SendNmt(byte commandSpecifier, byte nodeId)
            {
                CanApi2.TCANMsg msg = new CanApi2.TCANMsg() { ID = 0x000, Len = 2, Data = new byte[] { commandSpecifier, nodeId, 0, 0, 0, 0, 0, 0 } };
                m_canOpenInterface.sendMessage(msg);
            }

            public override void StartRemoteNode(byte nodeId)
            {
                SendNmt(0x01, nodeId);
            }

            public override void StopRemoteNode(byte nodeId)
            {
                SendNmt(0x02, nodeId);
            }

            public override void EnterPreOperational(byte nodeId)
            {
                SendNmt(0x80, nodeId);
            }

            public override void ResetRemoteNode(byte nodeId)
            {
                SendNmt(0x81, nodeId);
            }

            public override void ResetSoftware(byte nodeId)
            {
                SendNmt(0x81, nodeId);
            }

            public override void ResetCommunication(byte nodeId)
            {
                SendNmt(0x82, nodeId);
            }

            public override void ResetHardware()
            {
                SendNmt(0x81, 0);
            }

            #endregion //BusManagerWorker

            #region Override functions

            public override DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitivePdoMap, object tag)
            {
                return new CanBus(m_canOpenInterface, nodeId, baudRate);
            }

            public override bool SendDownloadCmd(FirmwareCommandCode commandCode, ushort cmdInfo, uint ptr)
            {
                return m_canOpenInterface.SendDownloadCmd(commandCode, cmdInfo, ptr);
            }

            public override bool SendDataMessage(byte[] data, byte len)
            {
                return m_canOpenInterface.SendDataMessage(data, len);
            }

            /// <summary>
            /// Guide values on CAN are sent by the CAN encoder simulation itself, not as messages of this worker.
            /// </summary>
            public override bool CreatePdoMessage(ODMultiplexer mux, object value, out Message msg)
            {
                msg = new Message();
                return false;
            }

            public override bool SendMessage(byte nodeId, Message message)
            {
                if (!(message.data is CanApi2.TCANMsg))
                {
                    return false;
                }
                return m_canOpenInterface.sendMessage((CanApi2.TCANMsg)message.data) == 0;
            }

            internal override void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state)
            {
                failedDevices = new List<Device>();
                foreach (Device d in devices)
                {
                    if (!d.GoOnline())
                    {
                        failedDevices.Add(d);
                    }
                    else
                    {
                        d.InitializedOnline = true;
                    }
                }
            }

            public override bool CurrentStateSupportsFirmwareDownload(out string errorMessage)
            {
                // No file transfer on CAN (FileService.Put has no CAN path).
                errorMessage = "Firmware update is not available on CAN.";
                return false;
            }

            #endregion //Override functions

            public override void Dispose()
            {
                m_canOpenInterface.Close();
            }
        }

        /// <summary>
        /// Placeholder worker for the DDCom abstraction. Every operation is a no-op, returns null
        /// or empty results, or fails, so the DDCom bus type never connects through this manager.
        /// </summary>
        private sealed class DDComAbstractionManagerWorker : BusManagerWorker
        {
            #region Singleton Pattern

            /// <summary>
            /// Instance of the DDCom abstraction bus manager worker class.
            /// </summary>
            public static BusManager.DDComAbstractionManagerWorker Instance;

            #endregion

            /// <summary>
            /// Returns <c>true</c> if the bus manager supports baud rate changing.
            /// </summary>
            public override bool SupportsBaudRates
            {
                get { return false; }
            }

            /// <summary>
            /// Gets or sets the encoder simulator to be run during online communication with the device.
            /// </summary>
            public override GuideValueProviders.IGuideValueProvider GuideValueProvider
            {
                get
                {
                    return null;
                }
                set
                {
                }
            }

            /// <summary>
            /// Returns the current active windows network interface.
            /// </summary>
            public override NetworkInterface ActiveWindowsNetInterface
            {
                get { return null; }
            }

            #region Constructors

            /// <summary>
            /// Parameterized constructor.
            /// </summary>
            public DDComAbstractionManagerWorker()
            {
            }

            #endregion //Constructors

            #region BusManagerWorker
            /// <summary>
            /// Scans for firmware information on a node.
            /// </summary>
            /// <param name="statusUpdate">The status update on finding devices.</param>
            /// <param name="promptDownloadFromDevice">specifies whether user should be prompted during discovery to download firmware if firmware type with same name is already being added (NO_CHANGE if not)</param>
            /// <returns> A List of all detected devices on the network.</returns>
            public override List<Device> SearchForConnectedDevices(AsyncCallback statusUpdate, bool promptDownloadFromDevice)
            {
                return null;
            }

            public override List<Device> SearchForConnectedDevices(uint rangeFromId, uint rangeToId, AsyncCallback statusUpdate, bool promptDownloadFromDevice)
            {
                return null;
            }

            public override void GetDeviceType(ushort deviceNode,
                                               out FirmwareVersion firmwareVer
                                               )
            {
                firmwareVer = null;
            }

            internal override void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state)
            {
                failedDevices = new List<Device>();
            }

            public override List<INetworkDescriptor> GetNetworkDescriptors()
            {
                return new List<INetworkDescriptor>();
            }

            public override bool ConnectToNetwork(INetworkDescriptor network)
            {
                return false;
            }

            public override void StartRemoteNode(byte nodeId)
            {
            }

            public override void EnterPreOperational(byte nodeId)
            {
            }

            public override void ResetRemoteNode(byte nodeId)
            {
            }

            public override void ResetSoftware(byte nodeId)
            {
            }

            public override void StopRemoteNode(byte nodeId)
            {
            }

            public override void ResetCommunication(byte nodeId)
            {
            }

            public override void ResetHardware()
            {
            }
#endregion //BusManagerWorker
            #region Override functions

            /// <summary>
            /// Sends fieldbus commands that are part of the firmware download procedure.
            /// </summary>
            /// <param name="commandCode">the firwmare command</param>
            /// <param name="cmdInfo">source index</param>
            /// <param name="ptr">source sub index</param>
            /// <returns></returns>
            public override bool SendDownloadCmd(FirmwareCommandCode commandCode, ushort cmdInfo, uint ptr)
            {
                return false;
            }
            /// <summary>
            /// Sends firmware file data via fieldbus.
            /// </summary>
            /// <param name="data">the firmware file data</param>
            /// <param name="len">data length</param>
            /// <returns></returns>
            public override bool SendDataMessage(byte[] data, byte len)
            {
                return false;
            }
            /// <summary>
            /// Creates bus specific process data object.
            /// </summary>
            /// <param name="mux">multiplexor value of output process data object</param>
            /// <param name="value">the value to pass via the multiplexor PDO object</param>
            /// <param name="msg">the created message</param>
            /// <returns></returns>
            public override bool CreatePdoMessage(ODMultiplexer mux, object value, out Message msg)
            {
                msg = new Message();

                return false;
            }

            /// <summary>
            /// Sends a message to specified node.
            /// </summary>
            /// <param name="nodeId">the node address</param>
            /// <param name="msg">the message</param>
            /// <returns></returns>
            public override bool SendMessage(byte nodeId, Message message)
            {
                return false;
            }

            /// <summary>
            /// Implementation for allowing to call the command outside of this class without changing the access for the BusManagerWorker abstract function.
            /// </summary>
            /// <param name="nodeId">The device node id to start.</param>
            /// <param name="deviceType">The device type to handle the start command.</param>
            /// <returns>Flag indicating success.</returns>
            public override DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitivePdoMap, object tag)
            {
                return null;
            }
            /// <summary>
            /// Determines if NMT state of the device supports firmware download.
            /// </summary>
            /// <param name="errorMessage">error message describing why current bus state does not support firmware download</param>
            /// <returns></returns>
            public override bool CurrentStateSupportsFirmwareDownload(out string errorMessage)
            {
                errorMessage = String.Empty;
                return false;
            }
            #endregion //Override functions

            /// <summary>
            /// Disposes the bus manager worker class.
            /// </summary>
            public override void Dispose()
            {

            }
        }
    }
}
