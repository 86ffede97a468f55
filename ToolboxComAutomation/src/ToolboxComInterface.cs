/*
 * Exposes device, bus, parameter, PDO, firmware, scan and trace operations to COM clients as one
 * class, reporting failure through false, null, -1 or empty arrays. Show must run first: it starts
 * the main window on its own STA thread, and the window methods reach it through BeginInvoke.
 * Devices are addressed by byte ID and looked up on each call through DeviceManager.Instance, and
 * bus state comes from BusManager.Instance. Parameter-database numbers are packed as group*100 +
 * subgroup*10 + number and resolved to an index and subindex before the generic ReadValue,
 * WriteValue, WriteAsync and WriteLocal paths run. Native callers register function pointers for
 * firmware, scan and trace progress; each is kept in a dictionary keyed by pointer value and
 * called under that area's lock. Per-device trace state in m_currentTraceConfig is created on
 * demand by many trace methods, but adding signals and running a trace need it to exist already.
 */
namespace Dorrevia.Toolbox.ComAutomation {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Dorrevia.Toolbox.BusinessLogic;
    using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
    using static Dorrevia.Toolbox.BusinessLogic.DeviceReadWriteCodes;
    using Dorrevia.Toolbox.BusinessLogic.DriveControl;
    using Dorrevia.Toolbox.BusinessLogic.EC;
    using Dorrevia.Toolbox.BusinessLogic.EPL;
    using Dorrevia.Toolbox.BusinessLogic.ParamDbView;
    using Dorrevia.Toolbox.Dialogs;
    using Dorrevia.Toolbox.OutputWindow;
    using Dorrevia.Toolbox.Util;
    using Dorrevia.Toolbox.WatchlistWindow;
    using Dorrevia.Toolbox.BusinessLogic.FirmwareDownload;
	using Dorrevia.Toolbox.BusinessLogic.TraceControl;
    using Dorrevia.Toolbox.ExtensionSet500;

    // This class contains all methods that are to be
    // exposed to .NET COM clients.
    [Guid("181CC964-BD1E-4e6c-8468-817CBA1B7F94")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	[ProgId( "Dorrevia.ToolboxAutomation" )]
	public class ToolboxComInterface : MarshalByRefObject {

		#region private member variables and constants
		/// <summary>
		/// Capability identifiers and display names that GetDeviceCapabilities returns in pairs.
		/// The scope uses 1 and the drive operating modes run from 257 to 264; clients see both the
		/// number and the name, so changing a value here changes what they receive.
		/// </summary>
		const uint CAPABILITY_SCOPE_ID = 1;
		const string CAPABILITY_SCOPE_NAME = "Scope";
		const uint CAPABILITY_DRIVE_PROF_POS_ID = 257;
		const string CAPABILITY_DRIVE_PROF_POS_NAME = "Profile Position Mode";
		const uint CAPABILITY_DRIVE_PROF_VEL_ID = 258;
		const string CAPABILITY_DRIVE_PROF_VEL_NAME = "Profile Velocity Mode";
		const uint CAPABILITY_DRIVE_PROF_TORQUE_ID = 259;
		const string CAPABILITY_DRIVE_PROF_TORQUE_NAME = "Profile Torque Mode";
		const uint CAPABILITY_DRIVE_HOMING_ID = 260;
		const string CAPABILITY_DRIVE_HOMING_NAME = "Homing Mode";
        const uint CAPABILITY_DRIVE_INERTIA_ID = 261;
        const string CAPABILITY_DRIVE_INERTIA_NAME = "Inertia Measurement Mode";
        const uint CAPABILITY_DRIVE_CAM_ID = 262;
        const string CAPABILITY_DRIVE_CAM_NAME = "ISD CAM Mode";
		const uint CAPABILITY_DRIVE_CURVE_ID = 263;
		const string CAPABILITY_DRIVE_CURVE_NAME = "ISD Curve Mode";
		const uint CAPABILITY_DRIVE_DS402_STATE_MACHINE_ID = 264;
		const string CAPABILITY_DRIVE_DS402_STATE_MACHINE_NAME = "DS402 State Machine";

		/// <summary>
		/// Used both to reject AddDevice IDs for EPL and EtherCAT application types and to clamp
		/// the range in ScanForDevicesAsync; 239 itself is still accepted.
		/// </summary>
		const byte MAX_ID_LOCALBUS = 239; // Highest device id supported on local bus topologies.

        /// <summary>
        /// Created on the STA thread started by Show and null until then. Window methods called
        /// from COM threads reach it through InvokeRequired and BeginInvoke.
        /// </summary>
        MainForm m_mainForm;

		/// <summary>
		/// Compared against the difference between two readings of m_pdoStopwatch, not against
		/// PdoHandlerResult.timeout.
		/// </summary>
		const long PDO_ACK_TIMEOUT = 3000; // Number of milliseconds to wait before ack will be timed out.
		/// <summary>
		/// One stopwatch shared by every acknowledged PDO write. It is started on first use and
		/// never reset, so each wait measures elapsed time as a difference from its own start
		/// reading.
		/// </summary>
		Stopwatch m_pdoStopwatch = new Stopwatch();

		/// <summary>
		/// Written by the scan worker under m_scanLock and read without the lock through
		/// ScanInProgress; volatile keeps those reads current.
		/// </summary>
		volatile bool m_scanInProgress = false;
		#endregion

		#region SearchAndAdd
		/// <summary>
		/// Guards m_registeredScanFunctions, m_foundDevices and m_scanInProgress, and is held while
		/// the scan callbacks run.
		/// </summary>
		object m_scanLock = new object();
		/// <summary>
		/// Native scan callbacks keyed by their function pointer value, so the same pointer cannot
		/// be registered twice.
		/// </summary>
		Dictionary<long, OnScanStatusChangedDel> m_registeredScanFunctions = new Dictionary<long, OnScanStatusChangedDel>();
		/// <summary>
		/// Results of the last ScanForDevicesAsync run. GetFoundDevices copies them out, disposes
		/// those not owned by DeviceManager and empties the list.
		/// </summary>
		List<Device> m_foundDevices = new List<Device>();
		#endregion

		#region RegisterCallback
		/// <summary>
		/// Guards m_fwCallbackInit and m_registeredFwFunctions; CurrentState_StateChanged holds it
		/// while calling the callbacks.
		/// </summary>
		object m_fwLock = new object();

		/// <summary>
		/// Makes sure the StateChanged handler is attached to FirmwareDownload.CurrentState once,
		/// however many callbacks are registered.
		/// </summary>
		bool m_fwCallbackInit = false;
		Dictionary<long, OnFwStatusChangedDel> m_registeredFwFunctions = new Dictionary<long, OnFwStatusChangedDel>();
		#endregion

		#region Parameter Logging
		/// <summary>
		/// The active logging session. While it is non-null, Logging_StartLogger refuses to start
		/// another until Logging_StopLogger clears it.
		/// </summary>
		private WatchlistLogger m_logger = null;
		#endregion

		#region Trace configurations
		/// <summary>
		/// Hidden from COM because it is only the signature used to wrap native function pointers
		/// with Marshal.GetDelegateForFunctionPointer; the scan and trace delegates below play the
		/// same role.
		/// </summary>
		[ComVisible(false)]
		public delegate void OnFwStatusChangedDel( FirmwareDownloadStateHandle progress );

		[ComVisible(false)]
		public delegate void OnScanStatusChangedDel( ScanStateHandle progress );

		[ComVisible(false)]
		public delegate void OnTraceStatusChangedDel( TraceStateHandle progress );

		/// <summary>
		/// Guards m_registeredTrcFunctions and is held by OnTraceUpdate while it stores trace data
		/// and calls the callbacks.
		/// </summary>
		object	m_trcLock = new object( );
		Dictionary<long, OnTraceStatusChangedDel> m_registeredTrcFunctions = new Dictionary<long, OnTraceStatusChangedDel>();
		/// <summary>
		/// Per-device trace state keyed by device ID. Many trace methods create an entry on demand,
		/// but Trace_AddTraceSignal, the Trace_RunConfiguredTrace variants, Trace_SaveTraceData,
		/// Trace_GetTraceInfo and the name overload of Trace_GetTraceData return false or empty
		/// without one. RemoveDevice deletes the entry.
		/// </summary>
		Dictionary<byte, TraceWrapper> m_currentTraceConfig = new Dictionary<byte, TraceWrapper>();
		#endregion

		#region ToolboxComInterface methods

		/// <summary>
		/// Does no setup. Device and bus calls work through the shared managers, but the window
		/// methods need Show to have run first.
		/// </summary>
		public ToolboxComInterface() {
		}

        /// <summary>
        /// Shows the window in its normal state and in the taskbar.
        /// </summary>
        public void Show() {
            Show(false, true);
        }
        /// <summary>
        /// Starts the main window on a new thread with its own message loop and blocks the caller,
        /// polling every 20 ms, until the form's Shown event fires. When it returns m_mainForm is
        /// set. A second call starts another window thread and replaces m_mainForm.
        /// </summary>
        public void Show(bool runMinimized, bool showInTaskbar)
        {
            // Set by the Shown handler on the window thread and read by the polling loop below.
            bool shown = false;
            EventHandler shownHandler = (sender, e) => { shown = true; };
            // The thread body creates the form itself, so the form and its handle belong to this
            // thread.
            Thread form = new Thread(delegate()
            {
                m_mainForm = new MainForm();

                if (runMinimized)
                {
                    m_mainForm.WindowState = FormWindowState.Minimized;
                }
                m_mainForm.ShowInTaskbar = showInTaskbar;
                m_mainForm.Shown += shownHandler;
                // Runs the message loop on this thread until the form closes.
                Application.Run(m_mainForm);
            });

            // Start the thread
            form.SetApartmentState(ApartmentState.STA); // The thread MUST be in a STA mode.
            form.Start();

            // Wait for the form to be shown. Otherwise we cannot utilize any methods here
            while (!shown) {
                Thread.Sleep(20);
            }

            // Detaches the one-shot handler so the captured flag is not touched again.
            m_mainForm.Shown -= shownHandler;
        }

        /// <summary>
        /// Sets MainForm's static ApplicationFolder through reflection with public and non-public
        /// binding flags; AddDevice later combines it with "Config" to build the configuration path
        /// it passes to Device.CreateDevice.
        /// </summary>
        public void SetApplicationFolder(string folder) {
            typeof(MainForm).GetProperty("ApplicationFolder", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).
                             SetValue(null, folder, null);
        }

        public void SetDefaultAppDomain(AppDomain appDomain) {
            BusManager.DefaultAppDomain = appDomain;
        }

        /// <summary>
        /// Does nothing before Show or after the form is disposed. From another thread the change
        /// is posted with BeginInvoke, so it may not have happened yet when this returns.
        /// </summary>
        public void Minimize() {
            if (m_mainForm == null) return;
            if (m_mainForm.IsDisposed) return;
            if (m_mainForm.InvokeRequired) {
                m_mainForm.BeginInvoke((MethodInvoker) delegate { m_mainForm.WindowState = FormWindowState.Minimized; });
            } else {
                m_mainForm.WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// Same threading rules as Minimize; also puts the window back in the taskbar, which
        /// Show(..., false) may have removed.
        /// </summary>
        public void Maximize()
        {
            if (m_mainForm == null) return;
            if (m_mainForm.IsDisposed) return;
            if (m_mainForm.InvokeRequired) {
                m_mainForm.BeginInvoke((MethodInvoker) delegate
                {
                    m_mainForm.WindowState = FormWindowState.Maximized;
                    m_mainForm.ShowInTaskbar = true;
                });
            } else {
                m_mainForm.WindowState = FormWindowState.Maximized;
                m_mainForm.ShowInTaskbar = true;
            }
        }

		/// <summary>
		/// Returned as object, so COM clients receive a VARIANT.
		/// </summary>
		public object GetToolboxVersion() {
			return MainForm.ToolboxVersion;
		}

		/// <summary>
		/// Unlike Minimize, this method, SuppressSavePrompt and Close use m_mainForm without a null
		/// check, so Show must have run.
		/// </summary>
		public void ActivateOutputWindow() {
			if (m_mainForm.InvokeRequired) {
				m_mainForm.BeginInvoke((MethodInvoker) delegate { m_mainForm.ActivateOutputWindow(); });
			} else {
				m_mainForm.ActivateOutputWindow();
			}
		}

		/// <summary>
		/// Clears the form's changed flag so closing does not stop for a save prompt; the flag is
		/// set directly from the caller's thread.
		/// </summary>
		public void SuppressSavePrompt() {
			m_mainForm.StateChanged = false;
		}

		/// <summary>
		/// Posts Close to the window thread when called from elsewhere, then polls every 5 ms until
		/// the form is disposed, so this returns only after the window is gone.
		/// </summary>
		public void Close() {
			// The form must be closed on its own thread
			if (m_mainForm.InvokeRequired) {
				m_mainForm.BeginInvoke((MethodInvoker)delegate { m_mainForm.Close(); });
			} else {
				m_mainForm.Close();
			}

			// No timeout: the loop ends only once IsDisposed becomes true.
			while (!m_mainForm.IsDisposed) {
				Thread.Sleep(5);
			}
		}
		#endregion

        //-----------------------------------------------------------------------------------------
        // Parameter logging                                  
        //----------------------------------------------------------------------------------------- 

        public bool Logging_AddParameter(byte deviceId, ushort index, byte subindex)
        {
            // Can we identify the device
            Device device = GetDevice(deviceId);
            // False for an unknown device ID or an index and subindex the device's dictionary does
            // not contain; otherwise the result is whatever the main form reports for adding the
            // parameter to the watchlist.
            if (device == null) {
                return false;
            }

            ODMultiplexer mux = new ODMultiplexer(index, subindex);     // Create the multiplexer to identify the parameter
            ODEBasic ode;
            if (!device.TryGetParameter(mux, out ode)) {
                return false;
            }
            
            return this.m_mainForm.AddParameterToWatchlist(device, ode, true);

        }            

        /// <summary>
        /// Streams parameters to a file
        /// </summary>
        /// <param name="filename">The full file name of the file the data is streamed to</param>
        /// <returns>Indicates if it was possible to start the parameter logging</returns>
        public bool Logging_StartLogger(string filename)
        {
            // Only one session at a time: a second start returns false until Logging_StopLogger is
            // called, even if the first logger has already finished.
            if (this.m_logger != null) {
                return false;
            }

            try {
                // Any exception from the form is reported as false and leaves no logger behind.
                this.m_logger = this.m_mainForm.StartLogging(filename);
            }
            catch (Exception) {
                this.m_logger = null;
                return false;
            }
            
            // A null logger from StartLogging is also treated as failure.
            return this.m_logger != null;
        }

        /// <summary>
        /// Stops the active logging session
        /// </summary>
        /// <returns>It is always true. It does not matter if the logger is running or not.</returns>
        public bool Logging_StopLogger()
        {
            // Ends the session only if it is still running, but always releases the reference so a
            // new session can start.
            if (this.m_logger != null) {
                if (this.m_logger.IsRunning) {
                    this.m_logger.EndLogging();
                }
                this.m_logger = null;
            }
            
            return true;
        }


        //----------------------------------------------------------------------------------------- 
        #region OUTPUT WINDOW
        //----------------------------------------------------------------------------------------- 

        public object GetCurrentOutput()
        {
            // Drains the standard output buffer: returns the line count followed by every line,
            // all joined with "|||", then clears the buffer so the next call sees only new lines.
            // Example: lines "a" and "b" give "2|||a|||b". With no lines an empty string is
            // returned and nothing is cleared.
            if (StandardOutput.Lines == null || StandardOutput.Lines.Length == 0) {
                return String.Empty;
            }
            
            string output = StandardOutput.Lines.Length.ToString() + "|||" + String.Join("|||", StandardOutput.Lines);
            StandardOutput.Clear();
            return output;
        }

        public void Output_WriteLine(string message)
        {
            // Messages from COM clients are written at HighLevel.
            StandardOutput.WriteLine(LoggingLevel.HighLevel, message);
        }


        #endregion //Output window methods

        //----------------------------------------------------------------------------------------- 
        #region Firmware/Device Introduction

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)]
        public UInt16[] GetAvailableApplicationTypes()
        {
            // Refreshes the application and software type tables first, then returns every known
            // application type code.
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
            return ApplicationTypes.ApplicationTypeCodes.ToArray();
        }

        /// <summary>
        /// Resolves the name and short name for an application type code; the device type found
        /// along the way is dropped. Returns false for an unknown code.
        /// </summary>
        public bool GetProductInfo(ushort appTypeCode, out string typeName, out string typeShortName)
        {
            enumDeviceType deviceType;
            return ApplicationTypes.TryGetApplicationType(appTypeCode, out typeName, out typeShortName, out deviceType);
        }

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)]
        public UInt16[] GetAvailableFirmwareVersions(UInt16 applicationType)
        {
            string typeName;
            string typeShortName;
            enumDeviceType deviceType;

            // An unknown application type yields an empty array, not an error.
            if (!ApplicationTypes.TryGetApplicationType(applicationType, out typeName, out typeShortName, out deviceType)) {
                return new UInt16[0];
            }

            // Returns only the major number of each matching firmware definition, so two
            // definitions sharing a major number both appear.
            return (from o in DeviceManager.Instance.AvailableFirmwareDefinitions(deviceType, new[] { applicationType }) select o.Major).ToArray();
        }

        #endregion

        #region Device Improvement/Networking

        /// <summary>
        /// Count of IDs already printed by UpdateState; it persists across calls and operations.
        /// </summary>
        private int prevCount;
		/// <summary>
		/// Last operation UpdateState printed for. Starting at none makes the first found ID print
		/// the "Found node IDs" prefix; it moves past communication once the ID assignment heading
		/// has been printed.
		/// </summary>
		private enumDeviceIdOperation prevOper = enumDeviceIdOperation.none;
		/// <summary>
		/// Progress callback for EPL topology detection and ID assignment that prints found node
		/// IDs to the console. Only DeviceConnectionStatusResult instances are read, and prevCount
		/// and prevOper keep each new ID from printing twice. Example: SuccessfulIds growing from
		/// {5} to {5, 6} prints "Found node IDs: 5" and then " 6". Exceptions while printing are
		/// swallowed so they never reach the topology code.
		/// </summary>
		public void UpdateState( IAsyncResult result ) {
			DeviceConnectionState state = null;

			// Access scan result
			DeviceConnectionStatusResult scanResult = result as DeviceConnectionStatusResult;
			if( scanResult == null ) {
				return;
			}

			// Access state
			state = scanResult.State;
			// Reset on every report, so a cancel request set on this state earlier does not
			// persist past the next update.
			state.Cancel = false;


			// Print stat feeback
			try {
				int count = state.SuccessfulIds.Count( );
				if( count == 1 ) {
					if( prevOper == enumDeviceIdOperation.none ) {
						Console.Write( "Found node IDs: " + state.SuccessfulIds.ElementAt( count - 1 ) );
						prevOper = state.Operation;
					}
				} else if( count > 1 && count != prevCount ) {
					Console.Write( " " + state.SuccessfulIds.ElementAt( count - 1 ) );
					prevCount = count;
				}
				// Printed once when the operation moves beyond communication; updating prevOper
				// stops it repeating.
				if( state.Operation > enumDeviceIdOperation.communication && prevOper <= enumDeviceIdOperation.communication ) {
					Console.WriteLine( "\nID assignment ...." );
					prevOper = state.Operation;
				}
			} catch {
			}
		}

        /// <summary>
        /// Detects the EPL network topology, then assigns node IDs in ascending order starting at
        /// startId, with progress going to UpdateState. startId comes back holding whatever
        /// AutoAssignId leaves in it. An exception from either step is reported as false.
        /// </summary>
        public bool AutoSet_EPL_ID(ref byte startId)
        {
            try {
                EplNetworkTopology topology = EplNetworkTopology.instance;
                topology.DetermineNetworkTopology(UpdateState);
                topology.AutoAssignId(UpdateState, ref startId, enumOrder.ASCENDING);
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Adds one device from the bus and brings it online. An ID already in DeviceManager
        /// returns false without touching the bus; success means exactly one device came online.
        /// </summary>
        public bool AddOnlineDevice(byte deviceId, bool downloadObjectDictionary)
        {
            if (DeviceFound(deviceId)) {
                return false;    // already present
            }
            // The cast to IEnumerable<byte> makes the call bind to the private overload rather
            // than the public byte[] one.
            return this.AddOnlineDevices((IEnumerable<byte>)new[]{deviceId}, downloadObjectDictionary) == 1;
        }

        /// <summary>
        /// Null or empty arrays return false before any bus access.
        /// </summary>
        public bool AddOnlineDevices([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I1)]byte[] ids, bool downloadObjectDictionary)
        {
            if (ids == null) {
                return false;
            }

            if (ids.Length == 0) {
                return false;
            }

            // True only when every requested ID came online. The private overload returns -1 when
            // the bus is offline, which never equals a non-empty length; the cast again selects
            // that overload.
            return this.AddOnlineDevices((IEnumerable<byte>)ids, downloadObjectDictionary) == ids.Length;
        }

        /// <summary>
        /// Creates an offline device model from an application type code and major firmware version
        /// and registers it with DeviceManager. The minor version comes from this assembly's
        /// version, not from the device, and the patch is 0.
        /// </summary>
        public bool AddDevice(byte id, ushort majorFirmwareVersion, ushort applicationTypeCode)
        {
            // Create a FirmwareVersion instance used to create the device.
            ushort minor = (ushort) Assembly.GetExecutingAssembly().GetName().Version.Minor;
            
            FirmwareVersion firmwareVer = new FirmwareVersion(majorFirmwareVersion, minor, 0) { ApplicationTypeCode = applicationTypeCode };
            // Product family 15 loads from the generic firmware folder; any other family uses
            // "firmware_" plus the lowercase device type name, so a Drive type gives
            // "firmware_drive".
            string configDirName = ApplicationTypes.ProductFamily(applicationTypeCode) == 15 ? "firmware_generic" : "firmware_" + firmwareVer.DeviceType.ToString().ToLower();
            
            enumBusType bus = ApplicationTypes.FieldBusType(applicationTypeCode);
            // The bus is derived from the application type, not from BusManager's current bus, so
            // the ID limit applies even when another bus is selected.
            bool isLocalBus = bus == enumBusType.EplBus || bus == enumBusType.EtherCATBus;
            if (isLocalBus && id > MAX_ID_LOCALBUS) {
                return false;    // Program supports ids up to 239 on local bus topologies.
            }

            Device dev = Device.CreateDevice(enumBaudrate.Baud500K, firmwareVer, id, configDirName, Path.Combine(MainForm.ApplicationFolder, "Config"), false);

            if (dev == null) {
                // We could not locate the device type in the firmware folder set.
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "A device of type {0} with the firmware version {1} could not be loaded", firmwareVer.DeviceType, majorFirmwareVersion);
                return false;
            }

            // An Unknown device type is rejected, except for application type code 3856, which
            // AddOnlineDevices uses for its probing placeholders.
            if (dev.DeviceType == enumDeviceType.Unknown && applicationTypeCode != 3856) {
                return false;
            }

            // No check for an existing device with the same ID is made here; AddOnlineDevices
            // checks DeviceFound before calling.
            DeviceManager.Instance.Add( dev );
			return true;
		}

		/// <summary>
		/// Removes the device from DeviceManager and drops its trace state; any exception during
		/// removal is reported as false.
		/// </summary>
		public bool RemoveDevice(byte deviceId) {
			if(!DeviceFound(deviceId)) {
				return false;
			}

			try {
				// Remove the device
				DeviceManager.Instance.Remove(GetDevice(deviceId));

                // Clear trace configurations
                if (m_currentTraceConfig.ContainsKey(deviceId)) {
                    m_currentTraceConfig.Remove(deviceId);
                }

				return true;
			} catch(Exception) {
				return false;
			}
		}

		/// <summary>
		/// False for an unknown ID or when TryGoOnline fails.
		/// </summary>
		public bool GoOnline(byte deviceId) {
            Device dev = GetDevice(deviceId);
            return dev != null && DeviceManager.Instance.TryGoOnline(dev, false);
		}

        /// <summary>
        /// Brings several devices online in one TryGoOnline call. IDs without a device are skipped
        /// and do not count as failures, and the array passed by reference is not changed. True
        /// only when the failed list comes back empty; exceptions on this thread give false.
        /// </summary>
        public bool GoOnlineBatch(ref byte[] deviceIds)
        {
            try {
                var devices = new List<Device>();
                foreach (byte id in deviceIds) {
                    Device dev = GetDevice(id);
                    if (dev == null) {
                        continue;
                    }
                    devices.Add(dev);
                }

                List<Device> failed = null;

                bool goOnlineFinished = false;
                // TryGoOnline runs on a pool thread with a new DeviceConnectionState, while this
                // thread polls the captured goOnlineFinished flag every 30 ms; the flag is set
                // only after TryGoOnline returns and has assigned failed.
                ThreadPool.QueueUserWorkItem(o => { var state = new DeviceConnectionState(); DeviceManager.Instance.TryGoOnline(devices, out failed, state); goOnlineFinished = true; });
                while (!goOnlineFinished) {
                    Thread.Sleep(30);
                }

                return failed.Count == 0;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Unknown IDs are ignored and the result of TryGoOffline is not passed back.
        /// </summary>
        public void GoOffline(byte deviceId)
        {
            Device dev = GetDevice(deviceId);
            if (dev == null) {
                return;
            }
            DeviceManager.Instance.TryGoOffline(dev);
        }

		/// <summary>
		/// False for unknown IDs; otherwise true only when DeviceManager reports the device online.
		/// </summary>
		public bool IsOnline(byte deviceId) {
            return DeviceFound(deviceId) && DeviceManager.Instance.DeviceOnlineState(GetDevice(deviceId)) == OnlineState.online;
		}

		public bool DeviceFound(byte deviceId) {
			return (GetDevice(deviceId) != null);
		}

		/// <summary>
		/// Exports one device through Device.ExportDevices to the file named by
		/// filename.ToString(). A null filename throws before the try block; export errors are
		/// reported as false.
		/// </summary>
		public bool ExportDevice(byte deviceId, object filename) {
			var sfilename = filename.ToString();
			var dev = GetDevice(deviceId);
			if (dev != null) {
				try {
					Device.ExportDevices(sfilename, new List<Device>() { dev });
					return true;
				}
				catch (Exception) {

				}
			}

			return false;
		  
		}

		/// <summary>
		/// Copies the device's firmware identity into the out parameters. For an unknown ID every
		/// number is 0, both names are empty and the result is false.
		/// </summary>
		public bool GetDeviceInfo(byte deviceId, out ushort appType, out string applicationTypeName, out string applicationTypeShortName, out ushort majorFirmwareVersion, out ushort minorFirmwareVersion, out ushort patchFirmwareVersion) {
			var dev = GetDevice(deviceId);

			if(dev == null) {
			    appType = 0;
				majorFirmwareVersion = 0;
				minorFirmwareVersion = 0;
				patchFirmwareVersion = 0;
				applicationTypeName = String.Empty;
			    applicationTypeShortName = String.Empty;
				return false;
			}
			appType = dev.FirmwareVersion.ApplicationTypeCode;
			majorFirmwareVersion = dev.FirmwareVersion.Major;
			minorFirmwareVersion = dev.FirmwareVersion.Minor;
			patchFirmwareVersion = dev.FirmwareVersion.Patch;
			applicationTypeName = dev.FirmwareVersion.ApplicationTypeName;
			applicationTypeShortName = dev.FirmwareVersion.ApplicationTypeShortName;
			return true;
			
		}

		/// <summary>
		/// Returns true for any ID, including IDs with no device.
		/// </summary>
		public bool IsFirmwareSupported(byte deviceId) {
            return true;
		}

		/// <summary>
		/// Sets state to "Unavailable", "online" or "offline". The return value is false on every
		/// path, so callers must read state instead.
		/// </summary>
		public bool GetDeviceStateString(byte deviceId, out string state) {
            // Can we identify the device
            Device device = GetDevice(deviceId);
            if (device == null) {
                state = "Unavailable";
                return false;
            }
            //Check if online.
            if (DeviceManager.Instance.DeviceOnlineState(device) == OnlineState.online) {
                state = "online";
            } else {
                state = "offline";
            }
			return false;
		}

		/// <summary>
		/// Takes the device's application type and firmware version and delegates to the overload
		/// below; an unknown ID gives empty arrays and false.
		/// </summary>
		public bool GetDeviceCapabilities(byte deviceId, out UInt32[] identifiers, out string[] names) {
            var dev = GetDevice(deviceId);
            if (dev == null) {
				identifiers = new uint[0]; names = new string[0];
				return false;
            }
            return GetDeviceCapabilities(dev.FirmwareVersion.ApplicationTypeCode, dev.FirmwareVersion.Major, dev.FirmwareVersion.Minor, out identifiers, out names);
		}

		/// <summary>
		/// Builds the capability list from the application type alone; fwMajor and fwMinor are not
		/// read. Drive family 0 gets scope, the three profile modes, homing, curve mode and the
		/// state machine; family 3 gets inertia measurement and CAM mode instead of curve mode;
		/// other drive families get an empty list but still return true. The other known device
		/// types get only the scope, and unknown types return false.
		/// </summary>
		public bool GetDeviceCapabilities(ushort appType, ushort fwMajor, ushort fwMinor, out UInt32[] identifiers, out string[] names) {
			var output = new Dictionary<uint, string>();
		    
			// The finally block fills both out arrays from output on every exit, so identifiers[i]
			// and names[i] always describe the same capability.
			try {

				var deviceType = ApplicationTypes.GetDeviceType(appType);

				switch (deviceType) {
					case enumDeviceType.Drive:

						var productFamily = ApplicationTypes.ProductFamily(appType);

						#region CAN based products

					    if (productFamily == 0) {
                            output.Add(CAPABILITY_SCOPE_ID, CAPABILITY_SCOPE_NAME);
                            
                            output.Add(CAPABILITY_DRIVE_PROF_POS_ID, CAPABILITY_DRIVE_PROF_POS_NAME);
                            output.Add(CAPABILITY_DRIVE_PROF_VEL_ID, CAPABILITY_DRIVE_PROF_VEL_NAME);
                            output.Add(CAPABILITY_DRIVE_PROF_TORQUE_ID, CAPABILITY_DRIVE_PROF_TORQUE_NAME);
                            output.Add(CAPABILITY_DRIVE_HOMING_ID, CAPABILITY_DRIVE_HOMING_NAME);
                            output.Add(CAPABILITY_DRIVE_CURVE_ID, CAPABILITY_DRIVE_CURVE_NAME);
                            output.Add(CAPABILITY_DRIVE_DS402_STATE_MACHINE_ID, CAPABILITY_DRIVE_DS402_STATE_MACHINE_NAME);
                            
                        } else if (productFamily == 3) {
                            output.Add(CAPABILITY_SCOPE_ID, CAPABILITY_SCOPE_NAME);
                            
                            output.Add(CAPABILITY_DRIVE_PROF_POS_ID, CAPABILITY_DRIVE_PROF_POS_NAME);
                            output.Add(CAPABILITY_DRIVE_PROF_VEL_ID, CAPABILITY_DRIVE_PROF_VEL_NAME);
                            output.Add(CAPABILITY_DRIVE_PROF_TORQUE_ID, CAPABILITY_DRIVE_PROF_TORQUE_NAME);
                            output.Add(CAPABILITY_DRIVE_HOMING_ID, CAPABILITY_DRIVE_HOMING_NAME);
                            output.Add(CAPABILITY_DRIVE_INERTIA_ID, CAPABILITY_DRIVE_INERTIA_NAME);
                            output.Add(CAPABILITY_DRIVE_CAM_ID, CAPABILITY_DRIVE_CAM_NAME);
                            output.Add(CAPABILITY_DRIVE_DS402_STATE_MACHINE_ID, CAPABILITY_DRIVE_DS402_STATE_MACHINE_NAME);
                        }
					
						#endregion

						break;

					case enumDeviceType.Sab:

						#region CSA

						output.Add(CAPABILITY_SCOPE_ID, CAPABILITY_SCOPE_NAME);

						#endregion

						break;

                    case enumDeviceType.Psm:

                        #region PSM

                        output.Add(CAPABILITY_SCOPE_ID, CAPABILITY_SCOPE_NAME);

                        #endregion

                        break;

					case enumDeviceType.Dam:

						#region DAM

						output.Add(CAPABILITY_SCOPE_ID, CAPABILITY_SCOPE_NAME);

						#endregion

						break;

					case enumDeviceType.Acm:

						#region ACM

						output.Add(CAPABILITY_SCOPE_ID, CAPABILITY_SCOPE_NAME);

						#endregion

						break;

					// These empty arrays are then overwritten in the finally block by the contents
					// of the still-empty dictionary, so the outcome is the same.
					default:

						identifiers = new uint[0]; names = new string[0];
						return false;
				}

				return true;

			} finally {
				identifiers = output.Keys.ToArray();
				names = output.Values.ToArray();
			}
		}

		/// <summary>
		/// Reads object 0x201F synchronously as a byte block and parses it into parallel arrays of
		/// codes, times and descriptions. Each record is 16 bytes, with the code at offset 0 and
		/// the time at offset 4; the other 8 bytes are not read. A code of 0xFFFFFFFF ends the
		/// list. An unknown ID or a failed read gives empty arrays and false.
		/// </summary>
		public bool GetAlarms(byte deviceId, out UInt32[] alarmCodes, out Int64[] alarmTimes, out string[] alarmDescriptions)
		{
			var device = GetDevice(deviceId);
			if(device == null) {
				alarmCodes = new uint[0]; alarmTimes = new long[0]; alarmDescriptions = new string[0];
				return false;
			}

			byte[] errorData;
			// Any non-zero return from ReadSync counts as a failed read.
			if(device.ReadSync(new ODMultiplexer(0x201F), out errorData) == 0) {
				// Run through the data
				var tmpErrors = new List<ErrorHistoryEntry>();
				// Only whole records are parsed: with 40 bytes, i takes 0 and 16 (the limit is 24)
				// and the last 8 bytes are ignored.
				for(int i = 0; i <= errorData.Length - 16; i += 16) {
					var error = new ErrorHistoryEntry();

					error.errorCode = BitConverter.ToUInt32(errorData, i);
					if(error.errorCode == 0xffffffff) {
						break;
					}
					// The time is read as unsigned 32-bit and widened to long.
					error.timeStamp = BitConverter.ToUInt32(errorData, i + 4);
					// The description lookup uses only the low 16 bits of the code.
					error.alarmDescription = device.GetEmergencyCodeDefinition((ushort)error.errorCode);
					tmpErrors.Add(error);
				}

				int size = tmpErrors.Count;
				alarmCodes = new uint[size];
			    alarmTimes = new long[size];
				alarmDescriptions = new string[size];
				for(int i = 0; i < size; i++) {
					alarmCodes[i] = tmpErrors[i].errorCode;
					alarmTimes[i] = tmpErrors[i].timeStamp;
					alarmDescriptions[i] = tmpErrors[i].alarmDescription;
				}
				return true;
			}
			alarmCodes = new uint[0]; alarmTimes = new long[0]; alarmDescriptions = new string[0];
			return false;
		}

		/// <summary>
		/// Returns three empty arrays and true for any ID.
		/// </summary>
		public bool GetWarnings(byte deviceId, out uint[] warningCodes, out long[] warningTimes, out string[] warningDescriptions) {
            warningCodes = new uint[0];
            warningTimes = new long[0];
            warningDescriptions = new string[0];
            return true;
		}

		#endregion

		#region Derive

		/// <summary>
		/// Requires a known Drive whose bus type matches the bus currently selected in BusManager.
		/// On EPL nothing is written and true is returned; on EtherCAT the default cyclic PDO
		/// mapping for its application type is written by EC_SetDefaultPdos; any other bus gives
		/// false.
		/// </summary>
		public bool Drive_EnablePdos(byte deviceId) {
			var dev = GetDevice(deviceId);
			if(dev == null || dev.DeviceType != enumDeviceType.Drive) {
				return false;
			}

			if(dev.Bus.BusType != BusManager.Instance.CurrentBusType) {
				return false;
			}

			switch(BusManager.Instance.CurrentBusType) {
				case enumBusType.EplBus:
					return true;
				case enumBusType.EtherCATBus:
					return EC_SetDefaultPdos(dev);
				default:
					return false;
			}
		}

		/// <summary>
		/// Stops at the first device that fails, so devices before it keep their new mapping and
		/// later ones are not tried. An empty array returns true.
		/// </summary>
		public bool Drive_EnablePdos([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I1)] byte[] deviceIds) {
			foreach(var dev in deviceIds) {
				if(!Drive_EnablePdos(dev)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sends NMT start and then runs the drive's automatic startup. Only the ID and device type
		/// are checked, so true means the steps were issued.
		/// </summary>
		public bool Drive_AutoStartup(byte deviceId) {
            var dev = GetDevice( deviceId );
            if( dev == null || dev.DeviceType != enumDeviceType.Drive ) {
				return false;
			}
		    NmtStart(deviceId);
		    DriveExtensions.DoAutoStartup(dev as DriveDevice);
		    return true;
		}

		/// <summary>
		/// Asks the drive's DS402 control to move to SwitchOnDisabled and returns its result.
		/// </summary>
		public bool Drive_SwitchOnDisabled(byte deviceId) {
			var dev = GetDevice(deviceId);
			if (dev == null || dev.DeviceType != enumDeviceType.Drive) {
				return false;
			}
			var dc = DriveControlDs402.GetDriveControl(dev as DriveDevice);
			return dc.TransitionToState(DriveStates.SwitchOnDisabled);
		}

		/// <summary>
		/// Switches the mode of operation to CurveModeCSP, passing 3000 as the SetModeSync time
		/// limit, and returns whether the mode took effect.
		/// </summary>
		public bool Drive_EnterCurveMode(byte deviceId)
		{
			var dev = GetDevice(deviceId);
			if (dev == null || dev.DeviceType != enumDeviceType.Drive) {
				return false;
			}
			var dc = DriveControlDs402.GetDriveControl(dev as DriveDevice);
			return dc.SetModeSync(enumModesOfOperation.CurveModeCSP, 3000);
		}

		/// <summary>
		/// COM-side codes: 0 unknown or no drive, 1 rad, 2 rev, 3 deg. The Set method must use
		/// the same numbers.
		/// </summary>
		public byte Drive_GetPositionUnit(byte deviceId) {
			var driveControl = GetDriveControl(deviceId);
			if (driveControl == null) {
				return 0; // unknown
			}

			// The unit is read from this drive's own factor group.
			switch (driveControl.FactorGroup.CurrentPositionUnit)
			{
				case PositionUnits.Radian: return 1; // rad
				case PositionUnits.Revolutions: return 2; // rev
				case PositionUnits.Degree: return 3; // deg
				default: return 0; // unknown
			}
		}

		/// <summary>
		/// Velocity codes differ from the position codes: 1 rps, 2 rad/s, 3 rpm, 4 deg/s, and 0 for
		/// unknown or no drive. Drive_SetVelocityUnit uses the same numbers.
		/// </summary>
		public byte Drive_GetVelocityUnit(byte deviceId) {
			var driveControl = GetDriveControl(deviceId);
			if (driveControl == null) {
				return 0; // unknown
			}

			switch (driveControl.FactorGroup.CurrentVelocityUnit) {
				case VelocityUnits.Rps: return 1; // rps
				case VelocityUnits.RadiansPerSecond: return 2; // rad/s
				case VelocityUnits.Rpm: return 3; // rpm
				case VelocityUnits.DegreesPerSecond: return 4; // deg/s
				default: return 0; // unknown
			}
		}

		/// <summary>
		/// Acceleration codes follow the velocity order: 1 rps/s, 2 rad/s², 3 rpm/s, 4 deg/s², 0
		/// unknown; Drive_SetAccelerationUnit matches them.
		/// </summary>
		public byte Drive_GetAccelerationUnit(byte deviceId) {
			var driveControl = GetDriveControl(deviceId);
			if (driveControl == null) {
				return 0; // unknown
			}

			switch (driveControl.FactorGroup.CurrentAccelerationUnit) {
				case AccelerationUnits.RpsPerSecond: return 1; // rps/s
				case AccelerationUnits.RadiansPerSecondSquared: return 2; // rad/s²
				case AccelerationUnits.RpmPerSecond: return 3; // rpm/s
				case AccelerationUnits.DegreesPerSecondSquared: return 4; // deg/s²
				default: return 0; // unknown
			}
		}

		/// <summary>
		/// Changes the shared FactorGroup.GlobalSettings instance rather than the addressed drive;
		/// deviceId is neither read nor validated. Codes outside 1 to 3 leave the setting unchanged
		/// and return false.
		/// </summary>
		public bool Drive_SetPositionUnit(byte deviceId, byte positionUnit) {
			switch (positionUnit) {
				case 1: FactorGroup.GlobalSettings.Instance.CurrentPositionUnit = PositionUnits.Radian; break;
				case 2: FactorGroup.GlobalSettings.Instance.CurrentPositionUnit = PositionUnits.Revolutions; break;
				case 3: FactorGroup.GlobalSettings.Instance.CurrentPositionUnit = PositionUnits.Degree; break;
				default: return false;
			}
			return true;
		}

		/// <summary>
		/// Same pattern as Drive_SetPositionUnit, accepting codes 1 to 4.
		/// </summary>
		public bool Drive_SetVelocityUnit(byte deviceId, byte velocityUnit) {
			switch (velocityUnit) {
			case 1: FactorGroup.GlobalSettings.Instance.CurrentVelocityUnit = VelocityUnits.Rps; break;
			case 2: FactorGroup.GlobalSettings.Instance.CurrentVelocityUnit = VelocityUnits.RadiansPerSecond; break;
			case 3: FactorGroup.GlobalSettings.Instance.CurrentVelocityUnit = VelocityUnits.Rpm; break;
			case 4: FactorGroup.GlobalSettings.Instance.CurrentVelocityUnit = VelocityUnits.DegreesPerSecond; break;
			default: return false;
			}
			return true;
		}

		/// <summary>
		/// Same pattern as Drive_SetVelocityUnit, for the acceleration setting.
		/// </summary>
		public bool Drive_SetAccelerationUnit(byte deviceId, byte accelerationUnit) {
			switch (accelerationUnit) {
			case 1: FactorGroup.GlobalSettings.Instance.CurrentAccelerationUnit = AccelerationUnits.RpsPerSecond; break;
			case 2: FactorGroup.GlobalSettings.Instance.CurrentAccelerationUnit = AccelerationUnits.RadiansPerSecondSquared; break;
			case 3: FactorGroup.GlobalSettings.Instance.CurrentAccelerationUnit = AccelerationUnits.RpmPerSecond; break;
			case 4: FactorGroup.GlobalSettings.Instance.CurrentAccelerationUnit = AccelerationUnits.DegreesPerSecondSquared; break;
			default: return false;
			}
			return true;
		}

		/// <summary>
		/// Treats positionValue as being in the drive's current position unit and scales it to raw
		/// counts with ScalePosition. Null when the ID is not a drive; the result is returned as
		/// object so COM receives a VARIANT of whatever type ScalePosition returns.
		/// </summary>
		public object Drive_FactorGroupConvertPositionToRaw(byte deviceId, double positionValue) {
			var driveControl = GetDriveControl(deviceId);
			if(driveControl == null) {
				return null;
			}
            // positionValue is the current input value in driveControl.FactorGroup.CurrentPositionUnit
            return driveControl.FactorGroup.ScalePosition(positionValue); // scale to cp
		}

		/// <summary>
		/// For callers that always pass revolutions: the value is first converted from revolutions
		/// to the current unit, then scaled as in Drive_FactorGroupConvertPositionToRaw.
		/// </summary>
		public object Drive_FactorGroupConvertPositionToRaw_REV(byte deviceId, double positionValue) {
			var driveControl = GetDriveControl(deviceId);
			if(driveControl == null) {
				return null;
			}
			double position = driveControl.FactorGroup.ConvertPosition(PositionUnits.Revolutions, driveControl.FactorGroup.CurrentPositionUnit, positionValue);
			return driveControl.FactorGroup.ScalePosition(position);
		}

		/// <summary>
		/// Velocity counterpart of Drive_FactorGroupConvertPositionToRaw, using the current
		/// velocity unit.
		/// </summary>
		public object Drive_FactorGroupConvertVelocityToRaw(byte deviceId, double velocityValue) {
			var driveControl = GetDriveControl(deviceId);
			if(driveControl == null) {
				return null;
			}

			// velocityValue is the current input value in driveControl.FactorGroup.CurrentVelocityUnit
			return driveControl.FactorGroup.ScaleVelocity(velocityValue); // scale to cpps
		}

        /// <summary>
        /// Acceleration counterpart of Drive_FactorGroupConvertPositionToRaw, using the current
        /// acceleration unit.
        /// </summary>
        public object Drive_FactorGroupConvertAccelerationToRaw(byte deviceId, double accelerationValue) {
            var driveControl = GetDriveControl(deviceId);
			if(driveControl == null) {
				return null;
			}

            // accelerationValue is the current input value in driveControl.FactorGroup.CurrentAccelerationUnit
            return driveControl.FactorGroup.ScaleAcceleration(accelerationValue); // scale to acpps
        }

		/// <summary>
		/// Converts a raw position count back to the current position unit. One count is taken as 1
		/// / 10^DecimalPlaces degrees, converted to the current unit and multiplied by the raw
		/// value. Example: DecimalPlaces 3 gives 0.001 degrees per count, so 90000 counts is 90
		/// degrees before unit conversion. A step that converts to 0 returns null.
		/// </summary>
		public object Drive_FactorGroupScalePositionFromRaw(byte deviceId, int positionRaw) {
			var driveControl = GetDriveControl(deviceId);
			if (driveControl == null) {
				return null;
			}

			//NOTE: 'DecimalFactor == Math.Pow(10.0, DecimalPlaces)' on cpps and degrees for now.
			double tmp = 1.0 / ((uint)Math.Pow(10.0, driveControl.FactorGroup.DecimalPlaces));
			tmp = driveControl.FactorGroup.ConvertPosition(PositionUnits.Degree, driveControl.FactorGroup.CurrentPositionUnit, tmp); // if 0, described relation isn't the case
			if (tmp == 0) {
				return null;
			}
			return positionRaw * tmp;
		}

		/// <summary>
		/// Like Drive_FactorGroupScalePositionFromRaw but always answers in revolutions and uses
		/// DecimalFactor directly; a DecimalFactor of 0 returns null before the division. Example:
		/// DecimalFactor 1000 gives 0.001 degrees per count, so 360000 counts is 360 degrees, which
		/// ConvertPosition then expresses in revolutions.
		/// </summary>
		public object Drive_FactorGroupScalePositionFromRaw_REV(byte deviceId, int positionRaw) {
			var driveControl = GetDriveControl(deviceId);
			if (driveControl == null) {
				return null;
			}

			//NOTE: 'DecimalFactor == Math.Pow(10.0, DecimalPlaces)' on cpps and degrees for now.
			if (driveControl.FactorGroup.DecimalFactor == 0) {
				return null;
			}

			double tmp = 1.0 / ((uint)driveControl.FactorGroup.DecimalFactor);
			tmp = driveControl.FactorGroup.ConvertPosition(PositionUnits.Degree, PositionUnits.Revolutions, tmp);
			return positionRaw * tmp;
		}

		/// <summary>
		/// Velocity version of the same scheme: 1 / 10^DecimalPlaces is taken in degrees per second
		/// and converted to the current velocity unit; a step that converts to 0 returns null.
		/// </summary>
		public object Drive_FactorGroupScaleVelocityFromRaw(byte deviceId, int velocityRaw) {
			var driveControl = GetDriveControl(deviceId);
			if (driveControl == null) {
				return null;
			}

			//NOTE: 'DecimalFactor == Math.Pow(10.0, DecimalPlaces)' on cpps and rpm for now.
			double tmp = 1.0 / ((uint)Math.Pow(10.0, driveControl.FactorGroup.DecimalPlaces));
			tmp = driveControl.FactorGroup.ConvertVelocity(VelocityUnits.DegreesPerSecond, driveControl.FactorGroup.CurrentVelocityUnit, tmp); // if 0, described relation isn't the case
			if (tmp == 0) {
				return null;
			}
			return velocityRaw * tmp;
		}

		/// <summary>
		/// Acceleration version: 1 / 10^DecimalPlaces is taken in degrees per second squared and
		/// converted to the current acceleration unit.
		/// </summary>
		public object Drive_FactorGroupScaleAccelerationFromRaw(byte deviceId, int accelerationRaw) {
			var driveControl = GetDriveControl(deviceId);
			if (driveControl == null) {
				return null;
			}

			//NOTE: 'DecimalFactor == Math.Pow(10.0, DecimalPlaces)' on cpps and dps then
			double tmp = 1.0 / ((uint)Math.Pow(10.0, driveControl.FactorGroup.DecimalPlaces));
			tmp = driveControl.FactorGroup.ConvertAcceleration(AccelerationUnits.DegreesPerSecondSquared, driveControl.FactorGroup.CurrentAccelerationUnit, tmp);
			if (tmp == 0) {
				return null;
			}
			return accelerationRaw * tmp;
		}
		#endregion

		#region Set and Get State

		/// <summary>
		/// Returns the trimmed names of BusManager's networks in list order; ConnectToNet compares
		/// against the same trimmed form.
		/// </summary>
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
		public string[] GetAvailableNetworkNames() {
			var networks = BusManager.Instance.Networks;
			var networkNames = new string[networks.Count];
			for (int i = 0; i < networks.Count; i++) {
				networkNames[i] = networks[i].NetName.Trim();
			}
			return networkNames;
		}

		/// <summary>
		/// First tries an exact match, after trimming both sides, against BusManager's network
		/// names. If none matches and the current bus is EPL or EtherCAT, it also accepts the name
		/// or description of an operating system network interface and maps that interface to a
		/// network through its ID. Returns false when nothing matches, otherwise the result of
		/// BusManager.ConnectToNet.
		/// </summary>
		public bool ConnectToNet([MarshalAs(UnmanagedType.BStr)] string netName) {
			var networks = BusManager.Instance.Networks;
			foreach(var network in networks) {
				if(network.NetName.Trim().Equals(netName.Trim())) {
					return BusManager.Instance.ConnectToNet(network);
				}
			}

			if (BusManager.Instance.CurrentBusType == enumBusType.EplBus || BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus) {
				var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
				foreach (var netInterface in networkInterfaces) {
					if (netInterface.Name.Trim().Equals(netName.Trim()) || netInterface.Description.Trim().Equals(netName.Trim())) {
						// A network matches when its PhysicalHardwareName from the first "{"
						// onward, or the whole trimmed name if there is no "{", equals the
						// interface Id. Example: "Adapter {1}" is compared as "{1}".
						var ncAssembly = networks.Where(n =>
						{
							var startIndex = n.PhysicalHardwareName.IndexOf("{");
							var nodeGuid = (startIndex >= 0 ? n.PhysicalHardwareName.Trim().Substring(startIndex) : n.PhysicalHardwareName.Trim());
							return nodeGuid.Equals(netInterface.Id);
						});
						// Exactly one matching network is required; zero or several matches move
						// on to the next interface.
						if (ncAssembly.Count() == 1) {
							return BusManager.Instance.ConnectToNet(ncAssembly.ElementAt(0));
						}
					}
				}
			}
			return false;
		}

		public void DisconnectFromNet() {
			BusManager.Instance.DisconnectFromNet();
		}

		/// <summary>
		/// Reflects the bus connection, not whether any device is online.
		/// </summary>
		public bool IsConnected() {
			return BusManager.Instance.OnlineState == OnlineState.online;
		}

		/// <summary>
		/// Client code 1 selects EPL and 2 EtherCAT; the result, read back from CurrentBusType,
		/// reports whether BusManager accepted the change. Any other code returns false and leaves
		/// the bus unchanged.
		/// </summary>
		public bool SetBusType(byte type) {
			switch(type) {
				case 1:
					BusManager.Instance.CurrentBusType = enumBusType.EplBus;
					return BusManager.Instance.CurrentBusType == enumBusType.EplBus;
				case 2:
					BusManager.Instance.CurrentBusType = enumBusType.EtherCATBus;
					return BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus;
				default:
					return false;
			}
		}

		/// <summary>
		/// Inverse of SetBusType's codes, with 255 for any other bus type.
		/// </summary>
		public byte GetBusType() {
			switch (BusManager.Instance.CurrentBusType)
			{
				case enumBusType.EplBus:
					return (byte)1;
				case enumBusType.EtherCATBus:
					return (byte)2;
				default:
					return (byte)255;
			}
		}

		/// <summary>
		/// The codes SetBusType accepts.
		/// </summary>
		public Byte[] GetAvailableFieldbusTypes() {
            return new byte[] { 1, 2 };
        }

		/// <summary>
		/// Reads and writes the Powerlink configuration flag directly, whatever bus is currently
		/// selected.
		/// </summary>
		public bool EPL_CommunicationOverX20  {
			get {
				return BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20;
			}
			set {
				BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = value;
			}
		}

        public bool EPL_SetIpAddressNAT(string address) {
	        try {
	            var strArray = address.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
	            if (strArray.Length == 4) {
	                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressNAT = strArray.Select(@var => byte.Parse(@var)).ToArray();
                    return true;
                }
                return false;
	        } catch (Exception) {
		        return false;
	        }
        }

	    /// <summary>
	    /// Same parsing and rules as EPL_SetIpAddressNAT, stored as the PLC address.
	    /// </summary>
	    public bool EPL_SetIpAddressPLC(string address) {
			try {
	            var strArray = address.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
	            if (strArray.Length == 4) {
	                BusManager.Instance.BusConfig.PowerlinkConfig.IpAddressPLC = strArray.Select(@var => byte.Parse(@var)).ToArray();
                    return true;
                }
                return false;
	        } catch (Exception) {
		        return false;
	        }
        }

		/// <summary>
		/// Only sets the flag; CyclicCommunication, IsPdoMapped and the EPL branch of
		/// AddOnlineDevices read it.
		/// </summary>
		public void EPL_EnablePowerlinkCycle() {
			BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = true;
		}

				public object EPL_ReadLocalObject(ushort index, byte subindex, int dataLength){
					return BusManager.Instance.BusConfig.PowerlinkConfig.ReadLocalObject(index, subindex,dataLength);
				}

		public void EPL_DisablePowerlinkCycle() {
			BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = false;
		}

		/// <summary>
		/// EtherCAT counterpart of the Powerlink flag; read by CyclicCommunication and IsPdoMapped.
		/// </summary>
		public void EC_EnableEtherCatCycle() {
			BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = true;
		}

		public void EC_DisableEtherCatCycle() {
			BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = false;
		}

		/// <summary>
		/// EC_SetMappings also clears SuspendPdoProcessing when it finishes, so a PDO mapping
		/// change ends a suspension made with EC_SuspendEtherCatCycle.
		/// </summary>
		public void EC_ContinueEtherCatCycle() {
			BusManager.Instance.BusConfig.EtherCatConfig.SuspendPdoProcessing = false;
		}

		public void EC_SuspendEtherCatCycle() {
			BusManager.Instance.BusConfig.EtherCatConfig.SuspendPdoProcessing = true;
		}

		/// <summary>
		/// True only while the bus is online and the cyclic flag of the current bus type's
		/// configuration is set; other bus types give false.
		/// </summary>
		public bool CyclicCommunication {
			get {
				if (BusManager.Instance.OnlineState != OnlineState.online) {
					return false;
				}
				switch (BusManager.Instance.CurrentBusType) {
					case enumBusType.EplBus:
						return BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication;
					case enumBusType.EtherCATBus:
						return BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Drives go through Drive_EnablePdos; the other known module types need no preparation and
		/// report true; unknown types and IDs give false.
		/// </summary>
		public bool EnablePdos(byte deviceId) {
			var dev = GetDevice(deviceId);
			if(dev == null) {
				return false;
			}
			switch(dev.DeviceType) {
				case enumDeviceType.Drive:
					return Drive_EnablePdos(deviceId);

				case enumDeviceType.Sab:
				case enumDeviceType.Acm:
				case enumDeviceType.Psm:
				case enumDeviceType.Dam:
					return true;

				default:
					return false;
			}
		}
		#endregion

		#region File Commands
		
		/// <summary>
		/// Copies a file from the device to a local path through FileService. Empty or null paths,
		/// an unknown ID and devices without file transfer support all return false before any
		/// transfer.
		/// </summary>
		public bool File_Get(byte deviceId, string remoteFilePath, string localFilePath) {
			if (String.IsNullOrEmpty(remoteFilePath) || String.IsNullOrEmpty(localFilePath)) {
				return false;
			}

			// Locate the device
			var dev = GetDevice(deviceId);
			if (dev == null) {
				return false;
			}

			// Check to see if this device supports the file transfer
			if (!FileService.Instance.SupportsFileTransfer(dev)) {
				return false;
			}

			// Upload the parameters
			return FileService.Instance.Get(dev, remoteFilePath, localFilePath);
		}

		/// <summary>
		/// The argument order is local source first, remote destination second; the checks match
		/// File_Get.
		/// </summary>
		public bool File_Put(byte deviceId, string localFilePath, string remoteFilePath) {
			if (String.IsNullOrEmpty(remoteFilePath) || String.IsNullOrEmpty(localFilePath)) {
				return false;
			}

			// Locate the device
			var dev = GetDevice(deviceId);
			if (dev == null) {
				return false;
			}

			// Check to see if this device supports the file transfer
			if (!FileService.Instance.SupportsFileTransfer(dev)) {
				return false;
			}

			// Extract the parameters
			var remoteFile = remoteFilePath.ToString();
			var localFile = localFilePath.ToString();

			// Download the parameters
			return FileService.Instance.Put(dev, localFile, remoteFile);
		}
		#endregion

		#region Firmware Download

        /// <summary>
        /// Parses the firmware file, downloads it to one device and waits for the result; true only
        /// when the download reports Success. Unknown IDs, Unknown device types and files that fail
        /// to parse return false.
        /// </summary>
        public bool FirmwareUpdate(byte deviceId, string firmwareFile) {
            var dev = GetDevice(deviceId);
            if (dev == null || dev.DeviceType == enumDeviceType.Unknown) {
                return false;
            }

            var fwImg = Firmware_ParseImage(firmwareFile);
            if (fwImg == null) {
                return false;
            }

			// Runs on the caller's thread until the download finishes.
			var fwDownload = FirmwareDownload.DownloadFirmware(fwImg, new[] {dev});
			return fwDownload.ResultCode == FirmwareDownloadResult.FirmwareDownloadResultCode.Success;
		}

        /// <summary>
        /// Validates the device and file like FirmwareUpdate, then queues the download on the
        /// thread pool and returns true at once. The outcome is not returned; the callback path set
        /// up by RegisterFirmwareDownloadCallback is the only feedback this class offers.
        /// </summary>
        public bool FirmwareUpdateAsync(byte deviceId, string firmwareFile) {
            // Locate the device
            var dev = GetDevice(deviceId);
            if(dev == null || dev.DeviceType == enumDeviceType.Unknown) {
                return false;
            }

            // Parse the firmware file
            var img = Firmware_ParseImage(firmwareFile);
            if(img == null) {
                return false;
            }

            // Download the firmware file in a seperate thread
            ThreadPool.QueueUserWorkItem(o => FirmwareDownload.DownloadFirmware(img, new[] { dev }));
            return true;
	    }

		/// <summary>
		/// Reads identity and size from a firmware file without touching any device. On failure
		/// every number is 0 and the name is empty; versionBeta carries the image's patch number.
		/// </summary>
		public bool Firmware_GetFileInfo(string firmwareFile, out ushort appTypeCode, out string deviceName, out ushort versionMajor, out ushort versionMinor, out ushort versionBeta, out uint sizeInBytes)
		{
			var img = Firmware_ParseImage(firmwareFile);
			if (img == null) {
				appTypeCode = 0;
				deviceName = String.Empty;
				versionMajor = 0;
				versionMinor = 0;
				versionBeta = 0;
				sizeInBytes = 0;
				return false;
			}

			appTypeCode = img.FirmwareVersion.ApplicationTypeCode;
			deviceName = img.FirmwareVersion.ApplicationTypeName;
			versionMajor = img.FirmwareVersion.Major;
			versionMinor = img.FirmwareVersion.Minor;
			versionBeta = img.FirmwareVersion.Patch;
			sizeInBytes = img.LengthInBytes;

			return true;
		}

		/// <summary>
		/// Registers a native function pointer to be called on each firmware download state change.
		/// The first registration attaches CurrentState_StateChanged to
		/// FirmwareDownload.CurrentState. The pointer value is the dictionary key, so registering
		/// the same pointer again returns false, and this class offers no way to unregister.
		/// </summary>
		public unsafe bool RegisterFirmwareDownloadCallback( void* callback ) {
			// Firmware download state event handler
			lock( m_fwLock ) {
				if( !m_fwCallbackInit ) {
					FirmwareDownload.CurrentState.StateChanged += CurrentState_StateChanged;
					m_fwCallbackInit = true;
				}
			}

			// Extract value for dictionary
			var cbPtr = new IntPtr( callback );
			// IntPtr.Size picks a 32-bit or 64-bit reading of the pointer; both are stored as a
			// long key.
			var funcValue = IntPtr.Size == 4 ? cbPtr.ToInt32( ) : cbPtr.ToInt64( );

			// Check if function is already registered
			lock( m_fwLock ) {
				if( m_registeredFwFunctions.ContainsKey( funcValue ) ) {
					return false;
				}
			}

			// Create the delegate object and add it to the registered functions
			try {
				// The native function must match OnFwStatusChangedDel's signature; a failure to
				// wrap it is reported as false.
				var del = Marshal.GetDelegateForFunctionPointer( cbPtr, typeof( OnFwStatusChangedDel ) ) as OnFwStatusChangedDel;
				if( del != null ) {
					lock( m_fwLock ) {
						m_registeredFwFunctions.Add( funcValue, del );
					}
					return true;
				}
				return false;
			} catch( Exception ) {
				return false;
			}
		}

		/// <summary>
		/// Only existing files ending in ".bin", compared case-insensitively, are parsed, and they
		/// are read as zip archives through FirmwareIO. Any other extension, a missing file or a
		/// failed parse gives null.
		/// </summary>
		private FirmwareImage Firmware_ParseImage(string filename) {
			if (String.IsNullOrEmpty(filename) || !File.Exists(filename)) {
				return null;
			}

			FirmwareImage image;
			bool parsed;
			if (Path.GetExtension(filename).ToLower().Equals(".bin")) {
				parsed = FirmwareIO.ParseZipFile(filename, out image);
			} else {
				image = null;
				parsed = false;
			}

			return parsed ? image : null;
		}

		/// <summary>
		/// Builds a new FirmwareDownloadStateHandle for each registered callback from the event's
		/// device ID, operation and progress, and calls them in turn under m_fwLock, so a
		/// registration arriving meanwhile waits until all have run.
		/// </summary>
		private void CurrentState_StateChanged(object sender, FirmwareDownloadState.FirmwareDownloadStateEventArgs e) {
			// Forward the state change to all registered callbacks
			lock (m_fwLock) {
				foreach (var del in m_registeredFwFunctions) {
					del.Value(new FirmwareDownloadStateHandle(e.Device.ID, e.Operation, e.Progress));
				}
			}
		}
		#endregion

		#region Parameter Subscription Access

		#region Helper methods

		/// <summary>
		/// Zero from the device call means success; any other return gives false, and value holds
		/// whatever the device call left in it.
		/// </summary>
		private bool ReadSync<T>(Device dev, ODMultiplexer mux, out T value) {
			return dev.ReadSync(mux, out value) == 0;
		}

		private bool WriteSync<T>(Device dev, ODMultiplexer mux, T value) {
			return dev.WriteSync(mux, value) == 0;
		}

		/// <summary>
		/// A parameter counts as available only when the device is known, its dictionary has the
		/// multiplexer and the entry is visible; the parameter-database methods use this to hide
		/// invisible entries.
		/// </summary>
		private bool IsAvailable(Device dev, ODMultiplexer mux) {
			if (mux == null) {
				return false;
			}

			if (dev == null) {
				return false;
			}

			ODEBasic param;
			if (!dev.TryGetParameter(mux, out param)) {
				return false;
			}

			return param.IsVisible;
		}

		/// <summary>
		/// First device in DeviceManager with this ID, or null.
		/// </summary>
		private Device GetDevice(byte id) {
			return DeviceManager.Instance.Devices.FirstOrDefault(t => t.ID == id);
		}

		/// <summary>
		/// Null for unknown IDs and for devices that are not drives; the unit and scaling methods
		/// treat null as "no drive".
		/// </summary>
		private DriveControlDs402 GetDriveControl(byte deviceId) {
			var device = GetDevice(deviceId);
			if(device == null) {
				return null;
			}
			if(device.DeviceType != enumDeviceType.Drive) {
				return null;
			}
			return DriveControlDs402.GetDriveControl(device as DriveDevice);
		}

		/// <summary>
		/// Adds and connects devices for the given IDs and returns how many ended up online, or -1
		/// when the bus is offline. On EPL with cyclic communication, each missing ID gets a
		/// placeholder of application type 3856, major 1; placeholders that fail to go online are
		/// removed, and each survivor is recreated from the firmware version it reports. On other
		/// buses the range min..max is searched and only requested IDs are kept. Both paths end
		/// with one more TryGoOnline.
		/// </summary>
		private int AddOnlineDevices(IEnumerable<Byte> ids, bool downloadObjectDictionary) {

			if (BusManager.Instance.OnlineState != OnlineState.online) {
				return -1;
			}
			List<Device> failed;
			List<Device> devices;
			var input = new DeviceConnectionState();
            if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication) {
				devices = new List<Device>();
                foreach (Byte id in ids) {
                    if (!DeviceFound(id)) {
                        if (AddDevice(id, 1, 3856)) { // Major 1 to allow Drives Indram (type-code 3856) to probe devices like CSA.
							devices.Add(GetDevice(id));
						}
                    }
                }
				// This first pass only probes: devices that do not answer are removed so they are
				// not recreated below.
				DeviceManager.Instance.TryGoOnline(devices, out failed, input);
				foreach (Device f in failed) {
					devices.Remove(f);
					RemoveDevice(f.ID);
				}
				// All succeeded to go online.
				var tmpDevices = new List<Device>();
				foreach (Device dev in devices) {
					// The placeholder is read as a GenericDevice to ask the node for its firmware
					// version, which decides the model created next.
					FirmwareVersion firmware = (dev as GenericDevice).ResolveFirmwareVersion();
					byte id = dev.ID;
					// The placeholder is removed before AddDevice so the ID is free; if AddDevice
					// then fails, the ID is left with no device and is not counted.
					RemoveDevice(id);
					if (AddDevice(id, firmware.Major, firmware.ApplicationTypeCode)) {
						tmpDevices.Add(GetDevice(id));
					}
				}
				devices = tmpDevices;
				// failed is cleared here and reassigned by the final TryGoOnline below.
				failed.Clear();
            } else {
                // Only the lowest and highest IDs bound the search. Example: IDs {3, 7} search 3
                // to 7, and devices found at 4, 5 and 6 are disposed and dropped in the loop
                // below.
                var startId = ids.Min();
                var endId = ids.Max();
                devices = BusManager.Instance.SearchForConnectedDevices((uint)startId, (uint)endId, false);
                //Only add devices which are contained between idStart and idEnd
                for (int i = 0; i < devices.Count; i++) {
                    if (!ids.Contains(devices[i].ID)) {
                        devices[i].Dispose();
                        // i-- keeps the index on the element that slid into the removed slot.
                        devices.RemoveAt(i);
                        i--;
                    }
                }
                DeviceManager.Instance.Add(devices);
            }

            DeviceManager.Instance.TryGoOnline(devices, out failed, input);
			// Each device that came online in the final pass counts once.
			return devices.Count() - failed.Count;
		}

		private int AddOnlineDevices(IEnumerable<Byte> ids) {
			return AddOnlineDevices(ids, false);
		}

        /// <summary>
        /// Describes a parameter for COM clients: numeric raw and scaled data type codes, choice
        /// list values and names, and min and max. Each branch casts the entry to
        /// ObjectDictionaryEntry of its own value type. byte[] and String entries report no min or
        /// max.
        /// </summary>
        private bool GetValueTypeProperties(ODEBasic ode, ParamDbParameter param, out byte rawDataType, out byte scaledDataType, out bool isChoiceList, out object[] choiceListValues, out string[] choiceListNames, out object minValue, out object maxValue) {
            var type = ode.ValueType;
            if (type == typeof(byte[])) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<byte[]>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = null;
                maxValue     = null;
                if (isChoiceList) {
                    // Choice values come from the entry's AllowedValues and names from the
                    // parameter database, so the two arrays pair up only when both sources list
                    // the choices in the same order.
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 1;  // octet string
                scaledDataType = 0;  // unknown
                return true;
            }
            if (type == typeof(String)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<String>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = null;
                maxValue     = null;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 2;  // visible string
                scaledDataType = 0;  // unknown
                return true;
            }
            if (type == typeof(Byte)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<Byte>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0]; 
                    choiceListNames  = new string[0];
                }
                rawDataType    = 10; // unsigned8
                // IsScaled swaps the scaled code for 42, the code used for real32, so a scaled
                // unsigned8 entry reports raw 10 and scaled 42.
                scaledDataType = (byte)(entry.IsScaled ? 42 : 10);
                return true;
            }
            if (type == typeof(SByte)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<SByte>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 11; // integer8
                scaledDataType = (byte)(entry.IsScaled ? 42 : 11);
                return true;
            }
            if (type == typeof(UInt16)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<UInt16>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 20; // unsigned16
                scaledDataType = (byte)(entry.IsScaled ? 42 : 20);
                return true;
            }
            if (type == typeof(Int16)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<Int16>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 21; // integer16
                scaledDataType = (byte)(entry.IsScaled ? 42 : 21);
                return true;
            }
            if (type == typeof(UInt32)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<UInt32>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 40; // unsigned32
                scaledDataType = (byte)(entry.IsScaled ? 42 : 40);
                return true;
            }
            if (type == typeof(Int32)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<Int32>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 41; // integer32
                scaledDataType = (byte)(entry.IsScaled ? 42 : 41);
                return true;
            }
            if (type == typeof(Single)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<Single>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 42; // real32
                scaledDataType = 42;
                return true;
            }
            if (type == typeof(UInt64)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<UInt64>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 80; // unsigned64
                scaledDataType = (byte)(entry.IsScaled ? 42 : 80);
                return true;
            }
            if (type == typeof(Int64)) {
                //--------------------------------------------------
                var entry = (ObjectDictionaryEntry<Int64>) ode;
                isChoiceList = entry.AllowedValues.Count > 0;
                minValue     = entry.MinValue;
                maxValue     = entry.MaxValue;
                if (isChoiceList) {
                    choiceListValues = entry.AllowedValues.Select(av => (object) av).ToArray();
                    choiceListNames  = param.ChoiceListNames.ToArray();
                } else {
                    choiceListValues = new object[0];
                    choiceListNames  = new string[0];
                }
                rawDataType    = 81; // integer64
                scaledDataType = (byte)(entry.IsScaled ? 42 : 81);
                return true;
            }
            // Reached for any value type without a branch above; ParamDb_GetParameterInfo then
            // reports the parameter as not found.
            isChoiceList     = false;
            minValue         = null;
            maxValue         = null;
            choiceListValues = new object[0];
            choiceListNames  = new string[0];
            rawDataType           = 0;
            scaledDataType        = 0;
            return false;
        }

		/// <summary>
		/// State shared between SetPdoValues and its acknowledgement handler: pdoSent arms the
		/// handler, acknowledged ends the wait, and the transaction IDs hold the values seen before
		/// sending. iterations feeds the timeout message; timeout is counted down but the wait
		/// itself uses m_pdoStopwatch.
		/// </summary>
		private class PdoHandlerResult
		{
			public bool pdoSent = false;
			public bool acknowledged = false;
			public UInt32 txTransactionId = 0;
			public UInt32 rxTransactionId = 0;
			public int iterations = 0;
			public long timeout = PDO_ACK_TIMEOUT;
		}

		/// <summary>
		/// Dictionary from multiplexer to error code whose helper methods lock a private object; a
		/// multiplexer with no entry reads as error 0.
		/// </summary>
		private class MuxErrMap : Dictionary<ODMultiplexer, uint>
		{
			private object m_syncLock = new object();

			public void AddOrReplace(ODMultiplexer mux, uint err) {
				lock (m_syncLock) {
					if (ContainsKey(mux)) {
						this[mux] = err;
						return;
					}
					Add(mux, err);
				}
			}

			public uint GetError(ODMultiplexer mux) {
				lock (m_syncLock) {
					uint err;
					if (!TryGetValue(mux, out err)) {
						err = 0;
					}
					return err;
				}
			}

			public void ClearErrors() {
				lock (m_syncLock) {
					Clear();
				}
			}
		}

		/// <summary>
		/// One parsed record of the alarm history read by GetAlarms.
		/// </summary>
		private struct ErrorHistoryEntry
		{
			public uint errorCode;
			public long timeStamp;
			public string alarmDescription;
		}

		/// <summary>
		/// Dispatches on the device's runtime type to the matching overload. A drive write that
		/// fails is tried once more, so it can take up to two acknowledgement timeouts. Devices of
		/// other types return false.
		/// </summary>
		private bool SetPdoValues(Device device, bool waitForAck, params KeyValuePair<ODMultiplexer, object>[] values) {
			if (device is DriveDevice) {
				return SetPdoValues(device as DriveDevice, waitForAck, values) || SetPdoValues(device as DriveDevice, waitForAck, values);
			} else if (device is SabDevice) {
				return SetPdoValues(device as SabDevice, waitForAck, values);
			} else if (device is PsmDevice) {
				return SetPdoValues(device as PsmDevice, waitForAck, values);
			} else if (device is DamDevice) {
				return SetPdoValues(device as DamDevice, waitForAck, values);
			} else if (device is AcmDevice) {
				return SetPdoValues(device as AcmDevice, waitForAck, values);
			}
			return false;
		}

		/// <summary>
		/// Writes values through the drive's cyclic PDOs. Without waitForAck it returns whether the
		/// PDO was sent; with waitForAck it also waits up to PDO_ACK_TIMEOUT, polling every 5 ms,
		/// for the handshake handler to report the next transaction.
		/// </summary>
		private bool SetPdoValues(DriveDevice device, bool waitForAck, params KeyValuePair<ODMultiplexer, object>[] values) {
			var driveControl = DriveControlDs402.GetDriveControl(device);
            // The handshake handler is fetched only when waiting; otherwise it stays null and is
            // never used.
            var handler = waitForAck ? DriveControlHandshakeHandler.GetHandler(driveControl) : null;
            PdoHandlerResult res = new PdoHandlerResult()
            {
                txTransactionId = handler != null ? handler.TxTransactionId : 0,
                rxTransactionId = handler != null ? handler.RxTransactionId : 0
            };
			
			// Runs on whichever thread raises TransactionAcknowledged and only sets fields of res,
			// which the waiting loop polls.
			DriveControlHandshakeHandler.DriveControlHandshakeEventHandler EhPdoAck = (o, e) =>
			{
				if (res.pdoSent) // We are waiting for Ack.
				{
                    // Transaction IDs cycle through 0, 1 and 2, so an acknowledged send moves tx
                    // from its stored value to (value + 1) % 3, with rx equal to it. Example: a
                    // stored tx of 2 expects both IDs to read 0.
                    UInt32 expectedTxTransactionId = (res.txTransactionId + 1) % 3;
                    UInt32 expectedRxTransactionId = expectedTxTransactionId; // We receive as much as they send.
                    if (handler.TxTransactionId == expectedTxTransactionId && handler.RxTransactionId == expectedRxTransactionId) {
                        res.acknowledged = true;
                    } else {
                        StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "Not expected PDO rx and tx IDs. Omitting handling this event. (Expected: Rx[{0}] - Tx[{1}]), (Actual Rx[{2}] - Tx[{3}])", expectedRxTransactionId, expectedTxTransactionId, e.RxTransactionId, e.TxTransactionId);
                    }
                } else
				{
					StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "PDO ACK CALLBACK, NOT HANDLED BECAUSE OF STATE.");
					// Ignore the event. This occur when invalid response from remote node occur.
				}
			};
			bool returnValue = false;
			try {
                if (waitForAck) {
                    // Subscribed before UpdateViaPdo so an acknowledgement arriving right after
                    // the send is not missed; the finally block unsubscribes.
                    handler.TransactionAcknowledged += EhPdoAck;
                }
				// Setting pdoSent arms the handler; events that arrive before it only log a
				// warning.
				res.pdoSent = driveControl.UpdateViaPdo(values);
				returnValue = res.pdoSent;

				if (returnValue) {
					if (waitForAck) {
						// Started once and left running; the wait below measures from its own
						// start reading.
						if (!m_pdoStopwatch.IsRunning) {
							m_pdoStopwatch.Start();
						}
                        long start = m_pdoStopwatch.ElapsedMilliseconds;

						while (!res.acknowledged) {
							res.iterations++;
							Thread.Sleep(5);
							res.timeout -= 5;
							// On timeout the method returns false even though the PDO was sent.
							if (m_pdoStopwatch.ElapsedMilliseconds - start >= PDO_ACK_TIMEOUT) {
								returnValue = false;
								StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "PDO was not acknowledged by the device after {2} iterations: Rx[{0}], Tx[{1}]", res.rxTransactionId, res.txTransactionId, res.iterations);
								break;
							}
						}
					}
				} else {
					StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "PDO was not sent to the device.");
				}
				return returnValue;
			} finally {
                if (waitForAck) {
                    handler.TransactionAcknowledged -= EhPdoAck;
                }
			}
		}

		/// <summary>
		/// Non-drive modules write through their own UpdateViaPdo; waitForAck is not used and the
		/// result is UpdateViaPdo's. The Psm, Dam and Acm overloads below work the same way.
		/// </summary>
		private bool SetPdoValues(SabDevice device, bool waitForAck, params KeyValuePair<ODMultiplexer, object>[] values) {
            if (device == null) {
                return false;
            }
			return device.UpdateViaPdo(values);
		}

		private bool SetPdoValues(PsmDevice device, bool waitForAck, params KeyValuePair<ODMultiplexer, object>[] values) {
            if (device == null) {
                return false;
            }
			return device.UpdateViaPdo(values);
		}

		private bool SetPdoValues(DamDevice device, bool waitForAck, params KeyValuePair<ODMultiplexer, object>[] values) {
            if (device == null) {
                return false;
            }
			return device.UpdateViaPdo(values);
		}

		private bool SetPdoValues(AcmDevice device, bool waitForAck, params KeyValuePair<ODMultiplexer, object>[] values) {
            if (device == null) {
                return false;
            }
			return device.UpdateViaPdo(values);
		}

		/// <summary>
		/// Writes the default cyclic PDO mapping for the device's application type to its first rx
		/// and first tx sync manager. Only a failure to create the EcPdoMapping returns false; the
		/// result of the write itself does not change the return value.
		/// </summary>
		private bool EC_SetDefaultPdos(Device device) {
			EcPdoMapping cfg;
			if (!EcPdoMapping.CreateForDevice(device, out cfg)) {
				return false;
			}

			var tmpRxMapping = DefaultPdoMapping.GetRxCsMappings(device.FirmwareVersion.ApplicationTypeCode);
			var rxSyncManager = cfg.RxPdoSyncManagerIndexes[0];
			var tmpTxMapping = DefaultPdoMapping.GetTxCsMappings(device.FirmwareVersion.ApplicationTypeCode);
			var txSyncManager = cfg.TxPdoSyncManagerIndexes[0];

			EC_SetMappings(device, cfg, new KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>(rxSyncManager, tmpRxMapping), new KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>(txSyncManager, tmpTxMapping));
			return true;
		}

        /// <summary>
        /// params convenience overload that forwards the pairs unchanged.
        /// </summary>
        private void EC_SetMappings(Device device, EcPdoMapping mapping, params KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>[] mappings) {
			EC_SetMappings(device, mapping, mappings as IEnumerable<KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>>);
        }

		/// <summary>
		/// Rewrites PDO mapping objects, which the device accepts only in PreOperational. If it is
		/// not already there, NMT stop and then enter-pre-operational are each repeated every 150
		/// ms while the state has not changed, for up to 11 attempts. The finally block restores
		/// the state read at entry and resumes cyclic processing whether or not the writes
		/// succeeded.
		/// </summary>
		private void EC_SetMappings(Device device, EcPdoMapping mapping, IEnumerable<KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>> mappings) {
			// Captured before any change, so the finally block knows which state to return the
			// device to.
			var nmtState = device.NmtState;
			try {
                if (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.PreOperational) {
                    // Device is in a state that allows us to modify (write to controllers' PdoMapping entries) the PdoMappings.
				
                    // Stop node (if not might interpret the reset as an error, without giving us acknowledge.
                    int timeout = 1500;
                    do {
                        BusManager.Instance.StopRemoteNode(device.ID);
                        Thread.Sleep(150);
                        timeout -= 150;
                    } while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.Stopped && timeout >= 0);

                    // Station to Pre-Op (cyclic wise), to loose all mapped variables, such that we later can enlist the mapping objects cleanly.
                    timeout = 1500;
                    do {
                        BusManager.Instance.EnterPreOperational(device.ID);
                        Thread.Sleep(150);
                        timeout -= 150;
                    } while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.PreOperational && timeout >= 0);
                }

                // Main
                //--------------------------------------------------
                foreach (var kvp in mappings) {
                    // Each key is a sync manager index and each value maps PDO indexes to the
                    // objects to map. Only a successful write triggers UpdateFromDevice, so a
                    // failed write leaves the local model as it was.
                    if (mapping.WriteMappedObjectIndexes(kvp.Key, Transform(device, kvp.Value))) {
                        // The above command fails if we are not in PreOperational state. The mapping-indices could not be written.
                        // This makes sense since this might generate desynchronization in the cyclic data-exchange.
                        // Since we now have successfully written new mapping indices to the servers SDO server we need to update our mapping-model.
                        mapping.UpdateFromDevice();
                    }
                }
            } finally {
				// Restore States
                if (nmtState == enumNMTState.Stopped || nmtState == enumNMTState.Operational) {
                    // Both Stopped and Operational first go back to Stopped, waiting up to about
                    // 500 ms in 10 ms steps; Operational then continues below. A device that was
                    // already PreOperational on entry is left there.
                    int timeout = 500;
					// Device was in stopped or operational state when entering this method. 
					BusManager.Instance.StopRemoteNode(device.ID);
					while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.Stopped && timeout >= 0) {
						Thread.Sleep(10);
						timeout -= 10;
					}
                }

                if (nmtState == enumNMTState.Operational) {
                    int timeout = 500;
					// Device was in operational state when entering this method.
					// Start node (if not, might interpret the startup as an error, without giving us acknowledge.
					BusManager.Instance.StartRemoteNode(device.ID);
					while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.Operational && timeout >= 0) {
						Thread.Sleep(10);
						timeout -= 10;
					}
				}
				// Ensure that cycling mechanism is operating when we leave this method.
				BusManager.Instance.BusConfig.EtherCatConfig.UpdatePdoMapping(); 
				// Runs after the mapping update so cyclic exchange resumes with the new layout; it
				// also clears any suspension set through EC_SuspendEtherCatCycle.
				BusManager.Instance.BusConfig.EtherCatConfig.SuspendPdoProcessing = false;
			}
		}

        /// <summary>
        /// Overload for a single sync manager.
        /// </summary>
        private void EC_SetMappings(Device device, EcPdoMapping mapping, byte syncManager, Dictionary<ushort, List<ODMultiplexer>> mappings) {
            EC_SetMappings(device, mapping, new KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>(syncManager, mappings));
        }

		/// <summary>
		/// Turns a multiplexer map into the dictionary entries the mapping writer needs, keeping
		/// PDO keys and order. A multiplexer the device does not know still adds whatever
		/// TryGetParameter left in its out value.
		/// </summary>
		private static Dictionary<ushort, List<ODEBasic>> Transform(Device device, Dictionary<ushort, List<ODMultiplexer>> map) {
			var output = new Dictionary<ushort, List<ODEBasic>>();
			foreach(var e in map) {
				var tmp = new List<ODEBasic>();
				output.Add(e.Key, tmp);
				foreach(var m in e.Value) {
					ODEBasic ode;
					device.TryGetParameter(m, out ode);
					tmp.Add(ode);
				}
			}
			return output;
		}

		/// <summary>
		/// Tells whether an object is carried in the rx or tx cyclic data. The device must be
		/// known, online and have the object. When the device's CsPdo is active its own mapping
		/// decides, provided cyclic communication is on. Otherwise the bus comes from the device's
		/// application type: EPL uses fixed per-type lists, EtherCAT reads the current sync manager
		/// mapping, and each needs that bus's cyclic flag set.
		/// </summary>
		private bool IsPdoMapped(byte deviceId, UInt16 objectIndex, byte objectSubindex, bool rx) {
            //Locate the device
            Device dev = GetDevice(deviceId);
            if (dev == null) {
                return false;
            }

            //Ensure that the connection is online
            if (DeviceManager.Instance.DeviceOnlineState(dev) != OnlineState.online) {
                return false;
            }

            //Create the multiplexer to identify the parameter
            ODMultiplexer mux = new ODMultiplexer(objectIndex, objectSubindex);
            ODEBasic ode;

            //Try to get the parameter
            if (!dev.TryGetParameter(mux, out ode)) {
                return false;
            }

			if (dev.CsPdoActive)
			{
				// CyclicCommunication checks the currently selected bus, which may differ from the
				// device's own bus type.
				return CyclicCommunication && dev.CsPdoIsMapped(mux, rx);
			}
			else
			{
				enumBusType busType=ApplicationTypes.FieldBusType(dev.FirmwareVersion.ApplicationTypeCode);
				switch (busType) {
					case enumBusType.EplBus:
						if (!BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication) {
							return false;
						}

						switch (dev.DeviceType) {
							case enumDeviceType.Drive:
								return IsMappedEpl(dev as DriveDevice, mux, rx);

							case enumDeviceType.Dam:
								return IsMappedEpl(dev as DamDevice, mux, rx);

							case enumDeviceType.Psm:
								return IsMappedEpl(dev as PsmDevice, mux, rx);

							case enumDeviceType.Sab:
								return IsMappedEpl(dev as SabDevice, mux, rx);

							case enumDeviceType.Acm:
								return IsMappedEpl(dev as AcmDevice, mux, rx);

							default:
								return false;
						}

					case enumBusType.EtherCATBus: {
							if (!BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication) {
								return false;
							}

							EcPdoMapping pdoMapping;
							if (!EcPdoMapping.CreateForDevice(dev, out pdoMapping)) {
								return false;
							}

							if (rx) {
								return IsMappedRx(mux, pdoMapping);
							}

							return IsMappedTx(mux, pdoMapping);
						}
					default:
						return false;
				}
			}
		}

        /// <summary>
        /// Fixed set of drive objects on EPL, all at subindex 0; the answer comes from these lists
        /// alone and nothing is read from the device.
        /// </summary>
        private bool IsMappedEpl(DriveDevice device, ODMultiplexer mux, bool rx) {
            if (device == null) {
                return false;
            }

            UInt16 index    = mux.Index;
            byte   subindex = mux.Subindex;

            if (rx) {
                if ((index == 0x6040 && subindex == 0) ||
                    (index == 0x60f2 && subindex == 0) ||
                    (index == 0x607a && subindex == 0) ||
                    (index == 0x60ff && subindex == 0) ||
                    (index == 0x6060 && subindex == 0) ||
                    (index == 0x607f && subindex == 0) ||
                    (index == 0x6083 && subindex == 0) ||
                    (index == 0x6084 && subindex == 0) ||
                    (index == 0x6072 && subindex == 0) ||
                    (index == 0x5040 && subindex == 0)) {
                    return true;
                }
            } else {
                if ((index == 0x6041 && subindex == 0) ||
                    (index == 0x6064 && subindex == 0) ||
                    (index == 0x60fc && subindex == 0) ||
                    (index == 0x606c && subindex == 0) ||
                    (index == 0x6077 && subindex == 0) ||
                    (index == 0x6061 && subindex == 0) ||
                    (index == 0x5041 && subindex == 0)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The four module types share one rule: rx is 0x4040:0 and tx is 0x4041:0.
        /// </summary>
        private bool IsMappedEpl(SabDevice device, ODMultiplexer mux, bool rx) {
            if (device == null) {
                return false;
            }

            UInt16 index    = mux.Index;
            byte   subindex = mux.Subindex;

            if (rx) {
                return index == 0x4040 && subindex == 0;
            }
            return index == 0x4041 && subindex == 0;
        }

        private bool IsMappedEpl(PsmDevice device, ODMultiplexer mux, bool rx) {
            if (device == null) {
                return false;
            }

            UInt16 index    = mux.Index;
            byte   subindex = mux.Subindex;

            if (rx) {
                return index == 0x4040 && subindex == 0;
            }
            return index == 0x4041 && subindex == 0;
        }

        private bool IsMappedEpl(DamDevice device, ODMultiplexer mux, bool rx) {
            if (device == null) {
                return false;
            }

            UInt16 index    = mux.Index;
            byte   subindex = mux.Subindex;

            if (rx) {
                return index == 0x4040 && subindex == 0;
            }
            return index == 0x4041 && subindex == 0;
        }

        private bool IsMappedEpl(AcmDevice device, ODMultiplexer mux, bool rx) {
            if (device == null) {
                return false;
            }

            UInt16 index    = mux.Index;
            byte   subindex = mux.Subindex;

            if (rx) {
                return index == 0x4040 && subindex == 0;
            }
            return index == 0x4041 && subindex == 0;
        }

        /// <summary>
        /// Searches every sync manager in smIndexes for an entry whose multiplexer equals mux,
        /// skipping sync managers with no mapped objects, and stops at the first match.
        /// </summary>
        private bool IsMapped(ODMultiplexer mux, EcPdoMapping mapping, System.Collections.ObjectModel.ReadOnlyCollection<byte> smIndexes) {
            //--------------------------------------------------
            foreach (var i in smIndexes) {
                var tmp = mapping.GetMappedObjects(i);
                if (tmp != null) {
                    foreach (var j in tmp.Keys) {
                        foreach (var entry in tmp[j]) {
                            if (entry.Multiplexer == mux) {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private bool IsMappedRx(ODMultiplexer mux, EcPdoMapping mapping) {
            return IsMapped(mux, mapping, mapping.RxPdoSyncManagerIndexes);
        }

        private bool IsMappedTx(ODMultiplexer mux, EcPdoMapping mapping) {
            return IsMapped(mux, mapping, mapping.TxPdoSyncManagerIndexes);
        }

		#endregion

		/// <summary>
		/// Returns the device's NMT state as its enum number, or -1 for an unknown ID.
		/// </summary>
		public int GetNmtState(byte deviceId) {
			var device = GetDevice(deviceId);
			if(device == null) {
				return -1;
			}

			return (int)device.NmtState;
		}

		/// <summary>
		/// The NMT commands below go straight to BusManager with the raw ID, without checking that
		/// a device model exists.
		/// </summary>
		public void NmtStart(byte deviceId) {
			BusManager.Instance.StartRemoteNode(deviceId);
		}

		public void NmtEnterPreop(byte deviceId) {
			BusManager.Instance.EnterPreOperational(deviceId);
		}

		public void NmtStop(byte deviceId) {
			BusManager.Instance.StopRemoteNode(deviceId);
		}

		public void ResetCommunication(byte deviceId)
		{
			BusManager.Instance.ResetCommunication(deviceId);
		}

		public void NmtReset(byte deviceId) {
			BusManager.Instance.ResetRemoteNode(deviceId);
		}

		public void NmtSoftwareReset(byte deviceId) {
			BusManager.Instance.ResetSoftware(deviceId);
		}

		/// <summary>
		/// Lists every parameter group with numbers in the packed form group*100, so group 12 is
		/// reported as 1200.
		/// </summary>
		public bool ParamDb_GetParameterGroups(byte deviceId, out int[] groupNumbers, out string[] groupNames) {
			var device = GetDevice(deviceId);
			if(device == null) {
				groupNumbers = new Int32[0]; groupNames = new String[0];
				return false;
			}

			var general_groups = new List<ParameterGroup>(device.ParameterDatabaseView.AllGroups);
			
			groupNumbers = new Int32[general_groups.Count];
			groupNames = new String[general_groups.Count];

			for (int i = 0; i < general_groups.Count; i++) {
				groupNumbers[i] = general_groups[i].GroupNumber.Group * 100;
				groupNames[i] = general_groups[i].Name;
			}
			return true;
		}

		/// <summary>
		/// Lists subgroups numbered group*100 + subgroup*10, or all subgroups of the device when
		/// groupNumber is -1. Example: subgroup 3 of group 12 is 1230. An unknown device or group
		/// gives empty arrays and false.
		/// </summary>
		public bool ParamDb_GetParameterSubgroups(byte deviceId, int groupNumber, out int[] subgroupNumbers, out string[] subgroupNames) {
			var device = GetDevice(deviceId);
			if(device == null) {
				subgroupNumbers = new Int32[0]; subgroupNames = new String[0];
				return false;
			}

			var paramDbView = device.ParameterDatabaseView;
			List<ParameterSubgroup> specific_subgroups;
			// -1 is the value passed by the overload without groupNumber.
			if (groupNumber == -1) {
				specific_subgroups = new List<ParameterSubgroup>(paramDbView.AllSubgroups);
			} else {
				ParameterGroup group;
				if(paramDbView.TryGetGroup(groupNumber, out group)) {
					specific_subgroups = new List<ParameterSubgroup>(paramDbView.GetSubgroups(group));
				} else {
					subgroupNumbers = new Int32[0]; subgroupNames = new String[0];
					return false;
				}
			}

			subgroupNumbers = new Int32[specific_subgroups.Count];
			subgroupNames = new String[specific_subgroups.Count];

			for (int i = 0; i < specific_subgroups.Count; i++) {
				subgroupNumbers[i] = specific_subgroups[i].SubgroupNumber.Group * 100 + specific_subgroups[i].SubgroupNumber.Subgroup * 10;
				subgroupNames[i] = specific_subgroups[i].Name;
			}
			return true;
		}

		public bool ParamDb_GetParameterSubgroups(byte deviceId, out int[] subgroupNumbers, out string[] subgroupNames) {
			return ParamDb_GetParameterSubgroups(deviceId, -1, out subgroupNumbers, out subgroupNames);
		}

		/// <summary>
		/// Lists the packed numbers of parameters available on the device, group*100 + subgroup*10
		/// + number, or of every parameter when subgroupNumber is -1. Invisible or missing entries
		/// are filtered out through IsAvailable. Example: group 12, subgroup 3, number 4 is 1234.
		/// </summary>
		public bool ParamDb_GetParameters(byte deviceId, int subgroupNumber, out int[] parameterNumbers) {
			var device = GetDevice(deviceId);
			if(device == null) {
				parameterNumbers = new Int32[0];
				return false;
			}

			var paramDbView = device.ParameterDatabaseView;
			List<ParamDbParameter> subgroup_parameters;
			if(subgroupNumber == -1) {
                subgroup_parameters = new List<ParamDbParameter>(from p in paramDbView.AllParameters where IsAvailable(device, p.MappedMux) select p);
				
			} else {
				ParameterSubgroup subgroup;
				if(paramDbView.TryGetSubgroup(subgroupNumber, out subgroup)) {
                    subgroup_parameters = new List<ParamDbParameter>(from p in paramDbView.GetParameters(subgroup) where IsAvailable(device, p.MappedMux) select p);
				} else {
					parameterNumbers = new Int32[0];
					return false;
				}
			}

			parameterNumbers = new Int32[subgroup_parameters.Count];

			for (int i = 0; i < subgroup_parameters.Count; i++) {
				parameterNumbers[i] = subgroup_parameters[i].ParameterNumber.Group * 100 + subgroup_parameters[i].ParameterNumber.Subgroup * 10 + subgroup_parameters[i].ParameterNumber.Number;
			}
			return true;
		}

		public bool ParamDb_GetParameters(byte deviceId, out int[] parameterNumbers) {
			return ParamDb_GetParameters(deviceId, -1, out parameterNumbers);
		}

        /// <summary>
        /// Unpacks the parameter number, finds its database and dictionary entries and fills the
        /// description. Access codes are 1 read (also for constants), 2 read-write, 3 write and 0
        /// unknown. Any failing step, including a value type GetValueTypeProperties does not
        /// handle, gives empty and null outputs and false.
        /// </summary>
        public bool ParamDb_GetParameterInfo(byte deviceId, int parameterNumber, out string parameterName, out byte rawDataType, out byte scaledDataType, out byte access, out string unit, out string help, out bool isChoiceList, out object[] choiceListValues, out string[] choiceListNames, out object minValue, out object maxValue, out object defaultValue) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                parameterName    = string.Empty;
                rawDataType      = 0;
                scaledDataType   = 0;
                access           = 0;
                unit             = string.Empty;
                help             = string.Empty;
                isChoiceList     = false;
                choiceListValues = new object[0];
                choiceListNames  = new string[0];
                minValue         = null;
                maxValue         = null;
                defaultValue     = null;
                return false;
            }

			ParamDbView paramDbView = device.ParameterDatabaseView;
			// Decimal unpacking: 1234 becomes group 12, subgroup 3, number 4. Subgroup and number
			// each take one decimal digit, 0 to 9.
			var temp_paramNumber = new ParameterNumber()
			{
				Group = parameterNumber / 100,
				Subgroup = (parameterNumber % 100) / 10,
				Number = (parameterNumber % 10)
			};

		    ParamDbParameter paramDb;
            ODEBasic         param;
            // The conditions run left to right, so GetValueTypeProperties fills the type and
            // choice outputs only after the lookups and visibility check pass; if it returns
            // false, the code below overwrites those outputs.
            if (paramDbView.TryGetParameter(temp_paramNumber, out paramDb) && device.TryGetParameter(paramDb.MappedMux, out param) && IsAvailable(device, paramDb.MappedMux) && GetValueTypeProperties(param, paramDb, out rawDataType, out scaledDataType, out isChoiceList, out choiceListValues, out choiceListNames, out minValue, out maxValue)) {
                parameterName = param.Description;
                switch (param.Access) {
                    case AccessType.constant:
                    case AccessType.read:
                        access = 1; // Read
                        break;
                    case AccessType.rw:
                        access = 2; // Read-Write
                        break;
                    case AccessType.write:
                        access = 3; // Write
                        break;
                    default:
                        access = 0; // Unknown
                        break;
                }
                unit = param.Unit;
                help = param.Comment;
                defaultValue = param.DefaultValueObj;

				return true;
			}

			parameterName = String.Empty;
			rawDataType = 0;
			scaledDataType = 0;
			access = 0;
			unit = String.Empty;
			isChoiceList = false;
			help = String.Empty;
			choiceListValues = new object[0];
			choiceListNames = new String[0];
			minValue = null;
			maxValue = null;
			defaultValue = null;
			return false;
		}

        /// <summary>
        /// Reads the parameter from the device synchronously and returns the raw value; scaledValue
        /// gets the entry's scaled value as a float when the entry is scaled, otherwise the raw
        /// value again. Unknown IDs, numbers, unavailable parameters and failed reads give null for
        /// both.
        /// </summary>
        public object ParamDb_ReadValue(byte deviceId, int parameterNumber, out object scaledValue) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                scaledValue = null;
                return null;
            }

			ParameterNumber temp_paramNumber = new ParameterNumber()
			{
				Group = parameterNumber / 100,
				Subgroup = (parameterNumber % 100) / 10,
				Number = (parameterNumber % 10)
			};

            ParamDbParameter paramDb;
            if (!device.ParameterDatabaseView.TryGetParameter(temp_paramNumber, out paramDb)) {
                scaledValue = null;
                return null;
            }

            if (!IsAvailable(device, paramDb.MappedMux)) {
                scaledValue = null;
                return null;
            }

			// ReadValue looks the object up again by index and subindex and reads it
			// synchronously.
			object value = ReadValue(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex);

			if (value != null) {
				ODEBasic ode;
				device.TryGetParameter(paramDb.MappedMux, out ode);
				// The entry was already found by IsAvailable, so ode is set here.
				if (ode.IsScaled) {
                    scaledValue = Convert.ToSingle(ode.ScaledValueObj); // Float, due to seg-fault within Toolbox.
				} else {
					scaledValue = value;
				}
				return value;
			} 

			scaledValue = null;
			return null;
        }

        /// <summary>
        /// Queues a read of the parameter's object; ParamDb_GetCurrentValue or GetCurrentValue can
        /// fetch the value afterwards.
        /// </summary>
        public bool ParamDb_ReadAsync(byte deviceId, int parameterNumber) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

			ParameterNumber temp_paramNumber = new ParameterNumber()
			{
				Group = parameterNumber / 100,
				Subgroup = (parameterNumber % 100) / 10,
				Number = (parameterNumber % 10)
			};

            ParamDbParameter paramDb;
            if (!device.ParameterDatabaseView.TryGetParameter(temp_paramNumber, out paramDb)) {
                return false;
            }

            if (!IsAvailable(device, paramDb.MappedMux)) {
                return false;
            }

		    return ReadAsync(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex);
        }

        /// <summary>
        /// With rawValue true the value is queued as given; otherwise it is first reverse-scaled by
        /// the dictionary entry. true means only that the write was queued.
        /// </summary>
        public bool ParamDb_WriteAsync(byte deviceId, int parameterNumber, bool rawValue, object value) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

			var temp_paramNumber = new ParameterNumber()
			{
				Group = parameterNumber / 100,
				Subgroup = (parameterNumber % 100) / 10,
				Number = (parameterNumber % 10)
			};

			ParamDbParameter paramDb;
            if(!device.ParameterDatabaseView.TryGetParameter(temp_paramNumber, out paramDb)) {
                return false;
            }

			if(!IsAvailable(device, paramDb.MappedMux)) {
                return false;
            }

			if(rawValue) {
                return WriteAsync(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex, value);
            } 
            ODEBasic param;
            device.TryGetParameter(paramDb.MappedMux, out param);

			try 
			{
                // If ReverseScale throws, nothing is written and the result is false.
                var rawvalue = param.ReverseScale(value);
                return WriteAsync(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex, rawvalue);
            }
			catch
			{
                return false;
            }
		}

		/// <summary>
		/// Like ParamDb_ReadValue, but takes the value already held for the object through
		/// GetCurrentValue instead of reading the device.
		/// </summary>
		public Object ParamDb_GetCurrentValue(byte deviceId, int parameterNumber, out Object scaledValue) {
			var device = GetDevice(deviceId);
			if (device == null) {
				scaledValue = null;
				return null;
			}

			var temp_paramNumber = new ParameterNumber()
			{
				Group = parameterNumber / 100,
				Subgroup = (parameterNumber % 100) / 10,
				Number = (parameterNumber % 10)
			};

			ParamDbParameter paramDb;

			var paraDbView = device.ParameterDatabaseView;
			if(!paraDbView.TryGetParameter(temp_paramNumber, out paramDb)) {
				scaledValue = null;
				return null;
			}

			if (!IsAvailable(device, paramDb.MappedMux)) {
				scaledValue = null;
				return null;
			}

			object value = GetCurrentValue(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex);

			if(value != null) {
				ODEBasic ode;
				device.TryGetParameter(paramDb.MappedMux, out ode);
				if (ode.IsScaled) {
                    scaledValue = Convert.ToSingle(ode.ScaledValueObj); // Float, due to seg-fault within Toolbox.
                } else {
					scaledValue = value;
				}
				return value;
			} 

			scaledValue = null;
			return null;
		}

		/// <summary>
		/// Synchronous counterpart of ParamDb_WriteAsync, writing through WriteValue and returning
		/// its result.
		/// </summary>
		public bool ParamDb_WriteValue(byte deviceId, int parameterNumber, bool rawValue, object value) {
			var device = GetDevice(deviceId);
			if(device == null) {
				return false;
			}

			ParameterNumber temp_paramNumber = new ParameterNumber()
			{
				Group = parameterNumber / 100,
				Subgroup = (parameterNumber % 100) / 10,
				Number = (parameterNumber % 10)
			};

			ParamDbParameter paramDb;
			if(!device.ParameterDatabaseView.TryGetParameter(temp_paramNumber, out paramDb)) {
				return false;
			}

            if (!IsAvailable(device, paramDb.MappedMux)) {
                return false;
            }

			if(rawValue) {
				return WriteValue(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex, value);
			}
            ODEBasic param;
            device.TryGetParameter(paramDb.MappedMux, out param);

			try
			{
                var rawvalue = param.ReverseScale(value);
                return WriteValue(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex, rawvalue);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Same lookup and scaling as ParamDb_WriteValue, but the write goes through WriteLocal.
		/// </summary>
		public bool ParamDb_WriteLocal(byte deviceId, int parameterNumber, bool rawValue, object value) {
			var device = GetDevice(deviceId);
			if(device == null) {
				return false;
			}

			ParameterNumber temp_paramNumber = new ParameterNumber()
			{
				Group = parameterNumber / 100,
				Subgroup = (parameterNumber % 100) / 10,
				Number = (parameterNumber % 10)
			};

			ParamDbParameter paramDb;
			if(!device.ParameterDatabaseView.TryGetParameter(temp_paramNumber, out paramDb)) {
				return false;
			}

			if(!IsAvailable(device, paramDb.MappedMux)) {
				return false;
			}

			if(rawValue) {
				return WriteLocal(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex, value);
			}
			ODEBasic param;
			device.TryGetParameter(paramDb.MappedMux, out param);

			try {
				var rawvalue = param.ReverseScale(value);
				return WriteLocal(deviceId, paramDb.MappedMux.Index, paramDb.MappedMux.Subindex, rawvalue);
			} catch {
				return false;
			}
		}

		//--------------------------------------------------
        
		public object ReadValue(byte deviceId, ushort index, byte subindex) {
            //Locate device
            Device device = GetDevice(deviceId);
            // Synchronously reads one object and returns it boxed as its dictionary value type.
            // Types outside the handled list, such as Int64, and failed reads return null, as do
            // unknown devices and objects.
            if (device == null) {
                return null;
            }

            //Create the multiplexer to identify the parameter
            ODMultiplexer mux = new ODMultiplexer(index, subindex);
            ODEBasic param;
            
            //Try to get the parameter
            object value = null;
            if(device.TryGetParameter(mux, out param)) {
                //--------------------------------------------------
                if (param.ValueType == typeof(Byte)) {
                    byte tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(byte[])) {
                    byte[] tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(int)) {
                    int tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(Int16)) {
                    Int16 tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(float)) {
                    float tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(String)) {
                    String tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(UInt32)) {
                    UInt32 tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(UInt16)) {
                    UInt16 tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(sbyte)) {
                    sbyte tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                } else if (param.ValueType == typeof(UInt64)) {
                    UInt64 tempValue;
                    if (ReadSync(device, mux, out tempValue)) {
                        value = tempValue;
                    }
                }
            }
			return value;
		}
        
		/// <summary>
		/// Queues a read through device.Read and returns true once that call returns;
		/// GetCurrentValue and GetLastReadAbortCode are the ways to inspect the object afterwards.
		/// </summary>
		public bool ReadAsync(byte deviceId, ushort index, byte subindex) {
            //Locate the device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            //Create the multiplexer to identify the parameter
            ODMultiplexer mux = new ODMultiplexer(index, subindex);
            ODEBasic param;

            //Try to get the parameter
            if (device.TryGetParameter(mux, out param)) {
                device.Read(mux, 0);
                return true;
            }
            return false;
		}

        /// <summary>
        /// Returns the abort code stored on the object from its last read; UInt32.MaxValue is
        /// returned for an unknown device or object.
        /// </summary>
        public UInt32 GetLastReadAbortCode(byte deviceId, ushort index, byte subindex) {
            if (!DeviceFound(deviceId)) {
                return UInt32.MaxValue;
            }

            ODEBasic param;
            if (!GetDevice(deviceId).TryGetParameter(new ODMultiplexer(index, subindex), out param)) {
                return UInt32.MaxValue;
            }

            return param.LastReadAbortCode;
        }

        /// <summary>
        /// Unknown IDs are ignored.
        /// </summary>
        public void ClearAllAbortCodes(byte deviceId) {
	        var device = GetDevice(deviceId);
            if (device != null) {
	            device.ClearAbortCodes();
            }
        }

        /// <summary>
        /// Interprets the code as a DeviceReadCodes value; codes not defined in that enum give
        /// "Unknown error".
        /// </summary>
        public string GetAbortCodeDescription(uint abortCode)
	    {
	        DeviceReadCodes readCode = (DeviceReadCodes)abortCode;
	        if (Enum.IsDefined(typeof (DeviceReadCodes), readCode))
	        {
	            return readCode.GetDescription();
	        }
	        return "Unknown error";
	    }

        public void DisableSdoChecks() {
        } 

        public void EnableSdoChecks() {
        }

        /// <summary>
        /// Returns the value the device model currently holds for the object through
        /// TryGetCurrentValue, without a synchronous read. Null for unknown devices or objects,
        /// unhandled value types such as Int64, or when no current value is available.
        /// </summary>
        public object GetCurrentValue(byte deviceId, UInt16 index, Byte subindex) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return null;
            }

            //Create the multiplexer to identify the parameter
            ODMultiplexer mux = new ODMultiplexer(index, subindex);
            ODEBasic param;

            //Try to get the parameter
            if (device.TryGetParameter(mux, out param)) {
                //--------------------------------------------------
                if (param.ValueType == typeof(Byte)) {
                    byte tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(byte[])) {
                    byte[] tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(int)) {
                    int tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(Int16)) {
                    Int16 tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(float)) {
                    float tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(String)) {
                    String tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(UInt32)) {
                    UInt32 tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(UInt16)) {
                    UInt16 tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(sbyte)) {
                    sbyte tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                } else if (param.ValueType == typeof(UInt64)) {
                    UInt64 tempValue;
                    if (device.TryGetCurrentValue(mux, out tempValue)) {
                        return tempValue;
                    }
                }
            }
			return null;
		}

		/// <summary>
		/// Synchronously writes a value after converting it to the object's dictionary value type.
		/// Null values, unknown devices and unknown objects return false. Any conversion or write
		/// exception also returns false.
		/// </summary>
		public bool WriteValue(byte deviceId, UInt16 index, Byte subindex, Object value) {
            // Locate the device
			var dev = GetDevice(deviceId);
            if (dev == null) {
                return false;
            }

			if (value == null) {
				return false;
			}

            // Logged at Verbose level before the object is looked up.
            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "Writing {2} to [{0}.{1}]. Value type: {3}", index.ToString("X4"), subindex.ToString("X2"), value.ToString(), value.GetType().ToString());

			ODMultiplexer mux = new ODMultiplexer(index, subindex);

			ODEBasic param;
			if (!dev.TryGetParameter(mux, out param)) {
				return false;
			}

			var valueType = value.GetType();
			if (valueType != typeof(Byte) && valueType != typeof(SByte) && 
			    valueType != typeof(byte[]) && 
				valueType != typeof(Int16) && valueType != typeof(UInt16) &&
				valueType != typeof(Int32) && valueType != typeof(UInt32) &&
				valueType != typeof(Int64) && valueType != typeof(UInt64) &&
				valueType != typeof(Single) && 
				!valueType.IsEnum)
			{
				// Values that are not one of the listed numeric types, byte[] or an enum are
				// turned into a string, except BigInteger, which is matched by its full type name
				// and turned into bytes through reflection.
				if (valueType.ToString().Equals("System.Numerics.BigInteger")) {

					try {
						//Get the 'ToByteArray' method of the 'BigInteger'
						var toByteArrayMethod = valueType.GetMethod("ToByteArray", BindingFlags.Instance | BindingFlags.Public);
						// ToByteArray gives little-endian bytes and the conversions below read
						// from offset 0, so the low-order bytes become the value. Example: 300
						// gives {0x2C, 0x01}, so a UInt16 object receives 300 and a Byte object
						// receives 44.
						var bytes = (byte[])toByteArrayMethod.Invoke(value, null);


						if (param.ValueType == typeof(Byte)) {
							value = bytes[0];
						} else if (param.ValueType == typeof(SByte)) {
							value = (SByte)bytes[0];
						} else if (param.ValueType == typeof(Int32)) {
							value = BitConverter.ToInt32(bytes, 0);
						} else if (param.ValueType == typeof(Int16)) {
							value = BitConverter.ToInt16(bytes, 0);
						} else if (param.ValueType == typeof(UInt32)) {
							value = BitConverter.ToUInt32(bytes, 0);
						} else if (param.ValueType == typeof(UInt16)) {
							value = BitConverter.ToUInt16(bytes, 0);
						} else if (param.ValueType == typeof(UInt64)) {
							value = BitConverter.ToUInt64(bytes, 0);
						}
					} catch (Exception) {
						return false;
					}
				} else {
					// Example: a Double 3.0 becomes "3" and converts for an Int32 object, while
					// 2.5 becomes "2.5" and Convert.ToInt32 throws, giving false. Formatting and
					// parsing use the current culture.
					value = value.ToString();
				}
			}
			
			// Dispatch is on the object's dictionary type, not on the value's runtime type; enums
			// and the listed numeric types reach Convert unchanged.
			try {
				if(param.ValueType == typeof(byte)) {
					return WriteSync(dev, mux, Convert.ToByte(value));
				} else if(param.ValueType == typeof(byte[])) {
					return WriteSync(dev, mux, (byte[])value);
				} else if(param.ValueType == typeof(int)) {
					return WriteSync(dev, mux, Convert.ToInt32(value));
				} else if(param.ValueType == typeof(short)) {
					return WriteSync(dev, mux, Convert.ToInt16(value));
				} else if(param.ValueType == typeof(float)) {
					return WriteSync(dev, mux, Convert.ToSingle(value));
				} else if(param.ValueType == typeof(string)) {
					return WriteSync(dev, mux, value.ToString());
				} else if(param.ValueType == typeof(uint)) {
					return WriteSync(dev, mux, Convert.ToUInt32(value));
				} else if(param.ValueType == typeof(ushort)) {
					return WriteSync(dev, mux, Convert.ToUInt16(value));
				} else if(param.ValueType == typeof(sbyte)) {
					return WriteSync(dev, mux, Convert.ToSByte(value));
				} else if(param.ValueType == typeof(ulong)) {
					return WriteSync(dev, mux, Convert.ToUInt64(value));
				} else {
					return false;
				}
			} catch (Exception) {
				return false;
			}
		}

        /// <summary>
        /// Queues a write after converting the value to the object's dictionary type; true means
        /// only that it was queued. There is no try block here, so a conversion exception reaches
        /// the caller, and a null value converts to 0 for numeric objects.
        /// </summary>
        public bool WriteAsync(byte deviceId, ushort index, byte subindex, object value) {
            // Locate the device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            var mux = new ODMultiplexer(index, subindex);
            ODEBasic param;
            if(device.TryGetParameter(mux, out param)) {
                if(param.ValueType == typeof(Byte)) {
                    device.Write(mux, Convert.ToByte(value));
                } else if(param.ValueType == typeof(byte[])) {
                    device.Write(mux, (byte[]) value);
                } else if(param.ValueType == typeof(int)) {
                    device.Write(mux, Convert.ToInt32(value));
                } else if(param.ValueType == typeof(Int16)) {
                    device.Write(mux, Convert.ToInt16(value));
                } else if(param.ValueType == typeof(float)) {
                    device.Write(mux, Convert.ToSingle(value));
                } else if(param.ValueType == typeof(String)) {
                    device.Write(mux, value.ToString());
                } else if(param.ValueType == typeof(UInt32)) {
                    device.Write(mux, Convert.ToUInt32(value));
                } else if(param.ValueType == typeof(UInt16)) {
                    device.Write(mux, Convert.ToUInt16(value));
                } else if(param.ValueType == typeof(sbyte)) {
                    device.Write(mux, Convert.ToSByte(value));
                } else if(param.ValueType == typeof(UInt64)) {
                    device.Write(mux, Convert.ToUInt64(value));
                } else {
                    return false;
                }
            } else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the value in offline mode, then polls the object's current value every 2 ms until
        /// it matches or about 100 ms have passed (50 polls), returning whether it matched. Float
        /// values are compared exactly. Unknown devices, objects or value types and any exception
        /// return false.
        /// </summary>
        public bool WriteLocal(byte deviceId, ushort index, byte subindex, object value) {
            //Locate the device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            //Create the multiplexer to identify the parameter
            ODMultiplexer mux = new ODMultiplexer(index, subindex);
            ODEBasic param;

            //Try to get the parameter
            if (device.TryGetParameter(mux, out param)) {
                //--------------------------------------------------
                const int maximumWaitTime = 100;
                int tempMax = maximumWaitTime;
                try {
                    if(param.ValueType == typeof(byte)) {
                        byte valueToWrite = Convert.ToByte(value);
                        device.WriteOffline(mux, valueToWrite);

                        byte currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(byte[])) {
                        byte[] valueToWrite = (byte[]) value;
                        device.WriteOffline(mux, valueToWrite);

                        bool equals = false;
                        byte[] currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);

                            if (currentValue != null && currentValue.Length == valueToWrite.Length) {
                                equals = true;
                                for (int i = 0; i < currentValue.Length; i++) {
                                    if (valueToWrite[i] != currentValue[i]) {
                                        equals = false;
                                        break;
                                    }
                                }
                            }
                            if (tempMax <= 0 || equals) {
                                break;
                            }
                        }

                        return equals;

                    } else if(param.ValueType == typeof(int)) {
                        int valueToWrite = Convert.ToInt32(value);
                        device.WriteOffline(mux, valueToWrite);

                        int currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }

                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(Int16)) {
                        Int16 valueToWrite = Convert.ToInt16(value);
                        device.WriteOffline(mux, valueToWrite);

                        Int16 currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(float)) {
                        float valueToWrite = Convert.ToSingle(value);
                        device.WriteOffline(mux, valueToWrite);

                        float currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(String)) {
                        string valueToWrite = value.ToString();
                        device.WriteOffline(mux, valueToWrite);

                        string currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue.Equals(valueToWrite)) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(UInt32)) {
                        UInt32 valueToWrite = Convert.ToUInt32(value);
                        device.WriteOffline(mux, valueToWrite);

                        UInt32 currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(UInt16)) {
                        UInt16 valueToWrite = Convert.ToUInt16(value);
                        device.WriteOffline(mux, valueToWrite);
                        
                        UInt16 currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(sbyte)) {
                        sbyte valueToWrite = Convert.ToSByte(value);
                        device.WriteOffline(mux, valueToWrite);

                        sbyte currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;

                    } else if(param.ValueType == typeof(UInt64)) {
                        UInt64 valueToWrite = Convert.ToUInt64(value);
                        device.WriteOffline(mux, valueToWrite);

                        UInt64 currentValue;
                        while (true) {
                            Thread.Sleep(2);
                            tempMax -= 2; //2ms is the resolution of sending processed data to the remote node when running in Offline Mode.
                            device.TryGetCurrentValue(mux, out currentValue);
                            if (tempMax <= 0 || currentValue == valueToWrite) {
                                break;
                            }
                        }
                        return currentValue == valueToWrite;
                    } else {
                        return false;
                    }
                } catch (Exception) {
                    return false;
                }
            } else {
                return false;
            }
        }

		public bool IsPdoMappedRx(byte deviceId, UInt16 objectIndex, Byte objectSubindex) {
			return IsPdoMapped(deviceId, objectIndex, objectSubindex, true);
		}

		public bool IsPdoMappedTx(byte deviceId, UInt16 objectIndex, Byte objectSubindex) {
			return IsPdoMapped(deviceId, objectIndex, objectSubindex, false);
		}

		/// <summary>
		/// Writes one value to a mapped PDO object; SetPdoValues describes the waiting and retry
		/// rules.
		/// </summary>
		public bool SetPdoValue(byte deviceId, UInt16 mappedObjectIndex, Byte mappedObjectSubindex, object pdoValue, bool waitForAck) {
			Device dev = GetDevice(deviceId);
			if (dev == null) {
				return false;
			}
			return SetPdoValues(dev, waitForAck, 
				new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(mappedObjectIndex, mappedObjectSubindex), pdoValue));
		}

		/// <summary>
		/// Hidden from COM because the params PdoValue array is for .NET callers; values become
		/// multiplexer and value pairs in the order given.
		/// </summary>
		[ComVisible(false)]
		public bool SetPdoValue(byte deviceId, bool waitForAck, params PdoValue[] values) {
			Device dev = GetDevice(deviceId);
			if (dev == null) {
				return false;
			}
			return SetPdoValues(dev, waitForAck, values.Cast<PdoValue>()
				.Select(val => new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(val.MappedObjectIndex, val.MappedObjectSubindex), val.Value)).ToArray());
		}

		/// <summary>
		/// Waits until the drive's handshake tx and rx transaction IDs are equal, polling every 5
		/// ms, and returns whether they are. A negative timeoutMs waits with no limit, since it is
		/// set to 1 and never decremented. Non-drives and unknown IDs return false.
		/// </summary>
		public bool WaitForPdoSync(byte deviceId, int timeoutMs) {
			Device dev = GetDevice(deviceId);
			if (dev == null) {
				return false;
			}
			if (dev.DeviceType != enumDeviceType.Drive) {
				return false;
			}

			var h = DriveControlHandshakeHandler.GetHandler(DriveControlDs402.GetDriveControl(dev as DriveDevice));
            var indefinitelyWait = timeoutMs < 0;
            if (indefinitelyWait) {
                timeoutMs = 1;
            }

			// With timeoutMs 20 the loop sleeps at most five times, at 20, 15, 10, 5 and 0, before
			// giving up.
			while(h.TxTransactionId != h.RxTransactionId && timeoutMs >= 0) {
				Thread.Sleep(5);
                if (!indefinitelyWait) {
					timeoutMs -= 5;
                }
			}

			return (h.TxTransactionId == h.RxTransactionId);
		}
		#endregion

		#region SearchAndAdd

	    /// <summary>
	    /// Same registration scheme as RegisterFirmwareDownloadCallback, for scan progress: keyed
	    /// by pointer value, duplicates rejected, no unregister. Callbacks receive a
	    /// ScanStateHandle built from the scan state, or from null when the scan has finished.
	    /// </summary>
	    public unsafe bool RegisterScanStateCallback(void* /*OnScanStatusChangedDel*/callback) {
		    // Extract value for dictionary
			var cbPtr = new IntPtr(callback);
			var funcValue = IntPtr.Size == 4 ? cbPtr.ToInt32() : cbPtr.ToInt64();

			// Check if function is already registered
		    lock (m_scanLock) {
			    if (m_registeredScanFunctions.ContainsKey(funcValue)) {
					return false;
				}
		    }
		  
			// Create the delegate object and add it to the registered functions
			try {
				var del = Marshal.GetDelegateForFunctionPointer(cbPtr, typeof(OnScanStatusChangedDel)) as OnScanStatusChangedDel;
				if (del != null) {
					lock (m_scanLock) {
						m_registeredScanFunctions.Add(funcValue, del);
					}
					return true;
				}
				return false;
			}
			catch (Exception) {
				return false;
			}
		}

	    /// <summary>
	    /// Set by the worker of ScanForDevicesAsync; check it, or wait for the completion callback,
	    /// before calling GetFoundDevices.
	    /// </summary>
	    public bool ScanInProgress {
		    get {
			    return m_scanInProgress;
		    }
	    }

	    /// <summary>
	    /// Hands out the results of the last ScanForDevicesAsync and then disposes and forgets
	    /// them, so a second call returns nothing until another scan completes. The arrays are
	    /// sized to every found device; an entry filtered out by includeCurrentDevices or
	    /// includeUnknownDevices keeps zeros in every array and is still counted in
	    /// foundDevicesCount. Returns true when the scan found at least one device.
	    /// </summary>
	    public bool GetFoundDevices(
		    bool includeCurrentDevices,
			bool includeUnknownDevices,
			out int foundDevicesCount,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] out byte[] foundIds,
		    [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)] out ushort[] foundAppTypes,
		    [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)] out ushort[] foundMajorFirmwareVersions,
		    [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)] out ushort[] foundMinorFirmwareVersions,
		    [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)] out ushort[] foundBetaFirmwareVersions
		    ) {
		    // The whole copy and cleanup runs under m_scanLock, so it cannot interleave with the
		    // scan worker storing new results.
		    lock (m_scanLock) {
				foundDevicesCount = m_foundDevices.Count;
				foundIds = new byte[foundDevicesCount];
				foundAppTypes = new ushort[foundDevicesCount];
				foundMajorFirmwareVersions = new ushort[foundDevicesCount];
				foundMinorFirmwareVersions = new ushort[foundDevicesCount];
				foundBetaFirmwareVersions = new ushort[foundDevicesCount];

				for (int index = 0; index < foundDevicesCount; index++) {
					if (includeCurrentDevices || !DeviceManager.Instance.Devices.Any(d => d.ID == m_foundDevices[index].ID)) {
						if (includeUnknownDevices || m_foundDevices[index].DeviceType != enumDeviceType.Unknown) {
							foundIds[index] = m_foundDevices[index].ID;
							foundAppTypes[index] = m_foundDevices[index].FirmwareVersion.ApplicationTypeCode;
							foundMajorFirmwareVersions[index] = m_foundDevices[index].FirmwareVersion.Major;
							foundMinorFirmwareVersions[index] = m_foundDevices[index].FirmwareVersion.Minor;
							foundBetaFirmwareVersions[index] = m_foundDevices[index].FirmwareVersion.Patch;
						}
					}
				}

				// Dispose of all found devices to close the connections
				foreach (var device in m_foundDevices) {
					// Devices already held by DeviceManager are kept; the rest are disposed to
					// close their connections.
					if (!DeviceManager.Instance.Devices.Contains(device)) {
						device.Dispose();
					}
				}
				// Cleared even for kept devices, so each result is reported once.
				m_foundDevices.Clear();

				return foundDevicesCount > 0;
			}
		}

		/// <summary>
		/// Synchronous scan of the whole bus that returns IDs, application types and major versions
		/// of what it found and then disposes the found devices; nothing is added to DeviceManager.
		/// Offline returns false with null arrays; otherwise true, even when nothing was found.
		/// </summary>
		public bool ScanForDevices(
			bool includeCurrentDevices,
			bool includeUnknownDevices,
			out int foundDevicesCount,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] out byte[] foundIds,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)] out ushort[] foundAppTypes,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)] out ushort[] foundMajorFirmwareVersions) {
			if (BusManager.Instance.OnlineState != OnlineState.online) {
				foundDevicesCount = 0;
				foundIds = null;
				foundAppTypes = null;
				foundMajorFirmwareVersions = null;
				return false;
			}

			List<Device> foundDevices;
			if (includeCurrentDevices) {
				foundDevices = BusManager.Instance.SearchForConnectedDevices(false);
			}
			else {
				foundDevices = new List<Device>();
				foreach (var dev in BusManager.Instance.SearchForConnectedDevices(false)) {
					if (!DeviceManager.Instance.Devices.Any(d => d.ID == dev.ID)) {
						foundDevices.Add(dev);
					}
				}
			}
			// Unknown devices are disposed as they are removed; i-- keeps the index on the next
			// element.
			if (!includeUnknownDevices) {
				for (int i = 0; i < foundDevices.Count; i++) {
					if(foundDevices[i].DeviceType == enumDeviceType.Unknown) {
						foundDevices[i].Dispose();
						foundDevices.RemoveAt(i);
						i--;
					}
				}
			}

			foundDevicesCount = foundDevices.Count;
			foundIds = new byte[foundDevicesCount];
			foundAppTypes = new ushort[foundDevicesCount];
			foundMajorFirmwareVersions = new ushort[foundDevicesCount];

			for (int index = 0; index < foundDevicesCount; index++) {
				foundIds[index] = foundDevices[index].ID;
				foundAppTypes[index] = foundDevices[index].FirmwareVersion.ApplicationTypeCode;
				foundMajorFirmwareVersions[index] = foundDevices[index].FirmwareVersion.Major;
			}

			// Only the copied identity values survive; the device objects are disposed.
			foreach (var device in foundDevices) {
				device.Dispose();
			}

			return true;
		}

        /// <summary>
        /// Special method used by toolboxDemoComAutomation to perform an OnScan operation and wait for the operation to complete. Both methods, ScanForDevices and GetFoundDevices should be used. This is because ScanForDevices cannot cancel,close and dispose resources to which we(GUI) has registered a listener(firmware state or device update state)
        /// </summary>
	    public void SearchAndAddAllDevices() {
		    // Adds each found device with a known type and a free ID to DeviceManager. Exceptions
		    // end the loop silently, keeping devices added before the failure.
		    try {
                // Okay lets try to add all device which could be present.
			    var foundDevices = BusManager.Instance.SearchForConnectedDevices(false);
			    foreach (var dev in foundDevices) {
				    if (dev.DeviceType == enumDeviceType.Unknown ||
				        DeviceManager.Instance.Devices.Any(d => d.ID == dev.ID)) {
					    continue;
				    }

				    DeviceManager.Instance.Add(dev);
			    }
            }
            catch {}
	    }

		/// <summary>
		/// Starts a scan of IDs fromId..toId on a thread-pool thread and returns true, or false
		/// when the bus is offline or a scan is already flagged as running. Progress and completion
		/// go to the registered scan callbacks, and the results are collected with GetFoundDevices.
		/// </summary>
		public bool ScanForDevicesAsync(byte fromId, byte toId) {
			if (BusManager.Instance.OnlineState != OnlineState.online) {
				return false;
			}

		    lock (m_scanLock) {
			    if (m_scanInProgress) {
				    return false;
			    }
		    }

			// Example: fromId 250 and toId 10 become 239 and 239, so one ID is scanned; fromId 5
			// and toId 3 become 5 and 5.
			if(fromId > MAX_ID_LOCALBUS) {
				fromId = MAX_ID_LOCALBUS;
			}
			if(toId > MAX_ID_LOCALBUS) {
				toId = MAX_ID_LOCALBUS;
			}
			if(toId < fromId) {
				toId = fromId;
			}

			ThreadPool.QueueUserWorkItem(
				o =>
				{
					// Run scan method synchoniously
				    List<Device> foundDevices;
					lock (m_scanLock) {
						// The running flag is raised on the worker thread once it starts.
						m_scanInProgress = true;
					}
					// OnScanStateUpdate is passed as the progress callback, so registered
					// callbacks also see intermediate states.
					foundDevices = BusManager.Instance.SearchForConnectedDevices(
						(uint)fromId,
						(uint)toId,
						OnScanStateUpdate,
						false);

					// Results replace the previous list, and the completion callback with a null
					// state runs before the flag is lowered, all under m_scanLock.
					lock (m_scanLock) {
						m_foundDevices.Clear();
						m_foundDevices.AddRange(foundDevices);

						// Raise status event
						OnScanStateUpdate(null);
						m_scanInProgress = false;
					}
					
				});

		    return true;
		}


		/// <summary>
		/// Forwards a scan update to every registered callback while holding m_scanLock. null means
		/// the scan has finished, a DeviceConnectionStatusResult carries progress, and other
		/// IAsyncResult types are ignored.
		/// </summary>
		private void OnScanStateUpdate(IAsyncResult result) {
			// Lock a private variable to process an update. Needed to prevent two different threads from updating
			// the same list
			lock (m_scanLock) {
				if (result == null) {
					foreach (var del in m_registeredScanFunctions) {
						del.Value(new ScanStateHandle(null));
					}
				} else {
					if (result is DeviceConnectionStatusResult) {
						DeviceConnectionStatusResult scanResult = result as DeviceConnectionStatusResult;
						foreach (var del in m_registeredScanFunctions) {
							del.Value(new ScanStateHandle(scanResult.State));
						}
					}
				}
			}
		}
		#endregion

		#region Trace

		/// <summary>
		/// Returns the IDs of every signal the device's trace control offers, creating trace state
		/// on first use; that first call blocks until the signal descriptors are loaded. Unknown
		/// devices give an empty array.
		/// </summary>
		public UInt32[] Trace_GetAvailableSignals( byte deviceId ) {
			// Check if the trace control has been initialized
			if( !m_currentTraceConfig.ContainsKey( deviceId ) ) {
				// Locate the device
				var dev = GetDevice( deviceId );
				if( dev == null ) {
					return new uint[ 0 ];
				}

				// Create the trace control
				m_currentTraceConfig.Add( deviceId, new TraceWrapper( dev ) );
			}

			return m_currentTraceConfig[ deviceId ].traceControl.SignalDescriptors.Cast<SignalDescriptor>( ).Select( s => s.SignalId ).ToArray( );
		}

        /// <summary>
        /// Stores the settings in the device's TraceSettings object, creating trace state if
        /// needed; nothing is sent to the device here. taskLevel is cast directly to TaskLevel.
        /// </summary>
        public bool Trace_SetTraceSettings(byte deviceId, byte channelCount, ushort sampleCount, byte taskLevel, ushort prescaler, bool enableTriggering, uint triggerVariable,
            bool risingSlope, ushort pretriggerCount, float triggerLevel) {
            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Locate the device
                var dev = GetDevice(deviceId);
                if (dev == null) {
                    return false;
                }

                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(dev));
            }

            var settings = m_currentTraceConfig[deviceId].traceControl.TraceSettings;
            settings.ChannelCount = channelCount;
            settings.SampleCount = sampleCount;
            settings.TaskLevel = (TaskLevel) taskLevel;
            settings.Prescaler = prescaler;
            settings.TriggeringEnabled = enableTriggering;
            settings.TriggerVarId = triggerVariable;
            settings.TriggerSlope = risingSlope ? TriggerSlope.Rising : TriggerSlope.Falling;
            settings.PreTriggerCount = pretriggerCount;
            settings.TriggerLevel = triggerLevel;
            return true;
        }

        /// <summary>
        /// Refreshes trace control objects from the device, waits up to about 200 ms for 0x5000:07
        /// to become valid, then returns the stored settings. All outputs are zero before the early
        /// return for an unknown device.
        /// </summary>
        public bool Trace_GetTraceSettings(byte deviceId, out byte channelCount, out ushort sampleCount, out byte taskLevel, out ushort prescaler, out bool enableTriggering, out UInt32 triggerVariable, out bool risingSlope, out ushort pretriggerCount, out float triggerLevel) {
			channelCount = 0; sampleCount = 0; taskLevel = 0; prescaler = 0; enableTriggering = false; triggerVariable = 0; risingSlope = false; pretriggerCount = 0; triggerLevel = 0;

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Locate the device
                var dev = GetDevice(deviceId);
                if (dev == null) {
                    return false;
                }

                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(dev));
            }

			var traceDevice = m_currentTraceConfig[ deviceId ].traceControl.Device;
			UInt16 syncControlStatus;
            //--------------------------------------------------
            traceDevice.Read(new ODMultiplexer(0x5000, 0x07), 0); //Ensure latest sync control status is downloaded from the device.
            traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x01), out syncControlStatus); // Flags, must be read, otherwise elapsed call traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x07), out syncControlStatus); will not call onRecieved, since there is no change flags.
            traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x03), out syncControlStatus); // Flags, must be read, otherwise elapsed call traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x07), out syncControlStatus); will not call onRecieved, since there is no change flags.
            traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x04), out syncControlStatus); // Flags, must be read, otherwise elapsed call traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x07), out syncControlStatus); will not call onRecieved, since there is no change flags.
            traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x05), out syncControlStatus); // Flags, must be read, otherwise elapsed call traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x07), out syncControlStatus); will not call onRecieved, since there is no change flags.
            traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x06), out syncControlStatus); // Flags, must be read, otherwise elapsed call traceDevice.ReadSync(new ODMultiplexer(0x5000, 0x07), out syncControlStatus); will not call onRecieved, since there is no change flags.
            

            ODEBasic tempParam;
            traceDevice.TryGetParameter(new ODMultiplexer(0x5000, 0x07), out tempParam);

            //Wait until the flags are updated. Timeout when waited for 200ms.
            var max = 200;
            // Polls every 20 ms for at most 11 checks; the settings below are returned whether or
            // not the entry became valid.
            while(!tempParam.IsValid && max >= 0) {
                max -= 20;
                Thread.Sleep(20);
            }

            TraceSettings settings = m_currentTraceConfig[deviceId].traceControl.TraceSettings;
            channelCount = settings.ChannelCount;
            sampleCount = settings.SampleCount;
            taskLevel = (byte)settings.TaskLevel;
            prescaler = settings.Prescaler;
            enableTriggering = settings.TriggeringEnabled;
            triggerVariable = settings.TriggerVarId;
            risingSlope = settings.TriggerSlope == TriggerSlope.Rising;
            pretriggerCount = settings.PreTriggerCount;
            triggerLevel = (float)settings.TriggerLevel;

            return true;
        }

        /// <summary>
        /// Reads the signal assigned to each trace channel from object 0x5001, subindex channel +
        /// 1. The output has ChannelCount entries but at most eight are read, so with ChannelCount
        /// 10 the last two stay 0. Read failures are not reported.
        /// </summary>
        public bool Trace_GetCurrentTraceSignals(byte deviceId, out UInt32[] output) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                output = new uint[0];
                return false;
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(device));
            }

            byte channelCount = m_currentTraceConfig[deviceId].traceControl.TraceSettings.ChannelCount;
            output = new uint[channelCount];
            for (byte i = 0; i < Math.Min(channelCount, (byte)8); i++) {
                device.ReadSync(new ODMultiplexer(0x5001, (byte) (i + 1)), out output[i]);
            }
            return true;
        }

        /// <summary>
        /// Reads the flags word 0x5000:01 synchronously, lets TraceSettings parse it and reports
        /// its DataReady flag. Trace_GetHasTriggered and Trace_GetAcquiring below follow the same
        /// steps for their own flags.
        /// </summary>
        public bool Trace_GetDataReady(byte deviceId, out bool dataReady) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                dataReady =false;
                return false;
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(device));
            }

            // Refresh the flags
            UInt16 syncControlStatus;
            device.ReadSync(new ODMultiplexer(0x5000, 0x01), out syncControlStatus);

            m_currentTraceConfig[deviceId].traceControl.TraceSettings.ParseTraceFlagsWord(syncControlStatus);
            dataReady = m_currentTraceConfig[deviceId].traceControl.TraceSettings.DataReady;
            return true;
        }

        public bool Trace_GetHasTriggered(byte deviceId, out bool hasTriggered) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                hasTriggered = false;
                return false;
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(device));
            }

            // Refresh the flags
            UInt16 syncControlStatus;
            device.ReadSync(new ODMultiplexer(0x5000, 0x01), out syncControlStatus);

            m_currentTraceConfig[deviceId].traceControl.TraceSettings.ParseTraceFlagsWord(syncControlStatus);
            hasTriggered = m_currentTraceConfig[deviceId].traceControl.TraceSettings.HasTriggered;
            return true;
        }

        public bool Trace_GetAcquiring(byte deviceId, out bool acquiring) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                acquiring = false;
                return false;
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(device));
            }

            // Refresh the flags
            UInt16 syncControlStatus;
            device.ReadSync(new ODMultiplexer(0x5000, 0x01), out syncControlStatus);

            m_currentTraceConfig[deviceId].traceControl.TraceSettings.ParseTraceFlagsWord(syncControlStatus);
            acquiring = m_currentTraceConfig[deviceId].traceControl.TraceSettings.Acquiring;
            return true;
        }

        /// <summary>
        /// Adds a signal by ID to the traced set. Trace state must exist already, for example from
        /// Trace_GetAvailableSignals or Trace_SetTraceSettings. IDs that GetDescriptor answers with
        /// null or InvalidDescriptor return false; otherwise AddSignalDescriptor decides.
        /// </summary>
        public bool Trace_AddTraceSignal(byte deviceId, UInt32 traceSignalId) {
            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                return false;
            }

            // Locate the device
            Device dev = GetDevice(deviceId);
            if (dev == null) {
                return false;
            }
            
	  
			SignalDescriptor sd = m_currentTraceConfig[deviceId].traceControl.GetDescriptor(traceSignalId);
			if (sd == null || sd.Equals(TraceControl.InvalidDescriptor)) {
				return false;
			}
            return m_currentTraceConfig[deviceId].traceControl.TraceSettings.AddSignalDescriptor(sd);   
        }

        /// <summary>
        /// The lookup is case-insensitive and takes the first signal whose visible short name
        /// matches.
        /// </summary>
        public bool Trace_AddTraceSignal(byte deviceId, string traceSignalVisibleShortName) {
	        // Check if the trace control has been initialized
	        if (!m_currentTraceConfig.ContainsKey(deviceId)) {
		        return false;
	        }

	        // Locate the device
	        Device dev = GetDevice(deviceId);
	        if (dev == null) {
		        return false;
	        }

	        var control = m_currentTraceConfig[deviceId].traceControl;
	        foreach (var sig in control.SignalDescriptors) {
		        if(sig.VisibleShortName.ToLower().Equals(traceSignalVisibleShortName.ToLower())) {
			        return control.TraceSettings.AddSignalDescriptor(sig);
		        }
	        }

	        return false;
        }

        /// <summary>
        /// Resets a device's trace: refreshes the flags word, waits up to about 5 s in 10 ms steps
        /// for a running trace to stop, drops loaded data, writes 0 to 0x5000:01 and then removes
        /// all configured signals. If the write fails, &amp;&amp; stops early and the signal list
        /// is left unchanged.
        /// </summary>
        public bool Trace_ClearTraceConfig(byte deviceId) {
            // Locate the device
            Device dev = GetDevice(deviceId);
            if (dev == null) {
                return false;
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(dev));
            }

			// Refresh the sync control status
			ReadValue(deviceId, 0x5000, 0x01);
			Thread.Sleep(1);

			// Wait for it to stop working in case it is processing a trace session
			int maxtries = 5000;
			while (m_currentTraceConfig[deviceId].traceControl.IsRunning && maxtries >= 0) {
				Thread.Sleep(10);
				maxtries -= 10;
			}
			if (m_currentTraceConfig[deviceId].traceControl.IsRunning) {
				StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "The trace configuration could not be cleared on {0} because a of an already running trace procedure.", dev);
				return false;
			}

            // Dropping the stored data makes later reads load fresh data from the device.
            m_currentTraceConfig[deviceId].data = null;
            return WriteValue(deviceId, 0x5000, 0x01, 0)
                && Trace_ClearTraceSignals(deviceId);
        }

        /// <summary>
        /// Only clears the locally stored signal list; nothing is written to the device.
        /// </summary>
        public bool Trace_ClearTraceSignals(byte deviceId) {
            // Locate the device
            Device dev = GetDevice(deviceId);
            if (dev == null) {
                return false;
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(dev));
            }

            m_currentTraceConfig[deviceId].traceControl.TraceSettings.RemoveAllSignalDescriptors();
            return true;
        }

        /// <summary>
        /// Runs the configured trace and blocks until it ends, storing the data in the wrapper for
        /// Trace_GetTraceData and Trace_SaveTraceData. When the device has 0x5002:00, that entry is
        /// marked invalid first.
        /// </summary>
        public bool Trace_RunConfiguredTrace(byte deviceId) {
            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                return false;
            }

            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            var traceWrapper = m_currentTraceConfig[deviceId];
			//--------------------------------------------------
			ODEBasic tempParam;
			var useTimeScaling = (device.TryGetParameter(new ODMultiplexer(0x5002, 0x00), out tempParam)); 
			if(useTimeScaling)
			{
				tempParam.IsValid = false;
			}
			return traceWrapper.traceControl.TraceSync(out traceWrapper.data) == TraceResult.Success;
        }

        /// <summary>
        /// Starts the trace without a completion callback, so no data is stored in the wrapper;
        /// Trace_SaveTraceData and Trace_GetTraceData read it from the device later.
        /// </summary>
        public bool Trace_RunConfiguredTrace_Async(byte deviceId) {
            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                return false;
            }

            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            var traceWrapper = m_currentTraceConfig[deviceId];
			//--------------------------------------------------
			ODEBasic tempParam;
			var useTimeScaling = (device.TryGetParameter(new ODMultiplexer(0x5002, 0x00), out tempParam));
			if(useTimeScaling)
			{
				tempParam.IsValid = false;
			}
			return traceWrapper.traceControl.TraceAsync(null) == TraceResult.Success;
        }

        /// <summary>
        /// Starts the trace with OnTraceUpdate as completion callback, which stores the data and
        /// notifies the callbacks registered through RegisterTraceCallback.
        /// </summary>
        public bool Trace_RunConfiguredTrace_Callback(byte deviceId) {
            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                return false;
            }

            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            var traceWrapper = m_currentTraceConfig[deviceId];
			ODEBasic tempParam;
			var useTimeScaling = (device.TryGetParameter(new ODMultiplexer(0x5002, 0x00), out tempParam));
			if(useTimeScaling)
			{
				tempParam.IsValid = false;
			}
			return traceWrapper.traceControl.TraceAsync(OnTraceUpdate) == TraceResult.Success;
        }

        /// <summary>
        /// Creates trace state if needed, so cancelling on a device without it first waits for the
        /// signal descriptors to load.
        /// </summary>
        public bool Trace_CancelRunningTrace(byte deviceId) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(device));
            }

            var traceWrapper = m_currentTraceConfig[deviceId];
            traceWrapper.traceControl.CancelTrace();
            return true;
        }

        /// <summary>
        /// False while a trace is running, when no trace state exists, or when the trace control
        /// reports no loaded data.
        /// </summary>
        public bool Trace_DataIsLoaded(byte deviceId) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return false;
            }

            if (m_currentTraceConfig.ContainsKey(deviceId)) {
                TraceWrapper wrapper = m_currentTraceConfig[deviceId];
                if (wrapper.traceControl.IsRunning) {
                    return false;
                }

                return wrapper.traceControl.TraceDataIsLoaded;
            }
            return false;
        }

        /// <summary>
        /// Saves the trace to a file, reading it from the device first if the wrapper holds none;
        /// that path waits for a running trace with no time limit. An exact ".isdtrc" extension
        /// writes one XML file; any other name writes an IWT file and then a DAT file named by
        /// replacing ".iwt" with ".dat", the DAT file only after the IWT file succeeded.
        /// </summary>
        public bool Trace_SaveTraceData(byte deviceId, string filename) {
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                StandardOutput.WriteLine(LoggingLevel.HighLevel, "No trace configuration for {0} found. The trace cannot be saved.", deviceId);
                return false;
            }

            if (String.IsNullOrEmpty(filename)) {
                return false;
            }

            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                StandardOutput.WriteLine(LoggingLevel.HighLevel, "A device with the ID {0} could not be found. The trace cannot be saved.", deviceId);
                return false;
            }

            var wrapper = m_currentTraceConfig[deviceId];
            if (wrapper.data == null) {
                while (wrapper.traceControl.IsRunning) {
                    Thread.Sleep(10);
                }

                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.Verbose, "ReadLoadedData from {0}", wrapper.traceControl.Device.ToString());
                if (wrapper.traceControl.ReadLoadedData(TraceResult.Success, out wrapper.data) != TraceResult.Success) {
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Could not load trace data from {0}", wrapper.traceControl.Device.ToString());
                    return false;
                }
            }

            StandardOutput.WriteLine(LoggingLevel.MediumLevel, "Saving trace data to {0}", filename);
            var success = false;
            if (Path.GetExtension(filename).Equals(".isdtrc")) {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "Saving the loaded trace as ISDTRC to {0}", filename);
                success = TraceIO.WriteXmlFile(filename, wrapper.traceControl.TraceSettings, wrapper.data);
                if (!success) {
                    StandardOutput.WriteLine(LoggingLevel.HighLevel, "Error writing isdtrc-file to {0}", filename);
                }
            } else { // Ensure to save either an IWT and a dat-file, or none.
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "Saving the loaded trace as IWT/DAT to {0}", filename);
                success = TraceIO.WriteIwtFile(filename, wrapper.traceControl.TraceSettings, wrapper.data);
                if (success) {
                    success = TraceIO.WriteDatFile(filename.Replace(".iwt", ".dat"), wrapper.traceControl.TraceSettings, wrapper.data);
                    if (!success) {
                        StandardOutput.WriteLine(LoggingLevel.HighLevel, "Error writing dat-file to {0}", filename.Replace(".iwt", ".dat"));
                    }
                } else {
                    StandardOutput.WriteLine(LoggingLevel.HighLevel, "Error writing iwt-file to {0}", filename);
                }
            }
            return success;
        }

        /// <summary>
        /// Finds the signal by case-insensitive short name and returns its data through the ID
        /// overload; an unknown name is logged and gives an empty array.
        /// </summary>
        public double[] Trace_GetTraceData(byte deviceId, string traceSignalVisibleShortName) {
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                return new double[0];
            }

            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return new double[0];
            }

			foreach (var sig in m_currentTraceConfig[deviceId].traceControl.SignalDescriptors ) {
		        if(sig.VisibleShortName.ToLower().Equals(traceSignalVisibleShortName.ToLower())) {
			        return Trace_GetTraceData(deviceId, sig.SignalId);
		        }
	        }

            StandardOutput.WriteLine(LoggingLevel.HighLevel, String.Format("The trace signal \"{0}\" is not available on device [ID = {1}].", traceSignalVisibleShortName.ToString(), deviceId));
            return new double[0];
        }

        /// <summary>
        /// Returns the scaled samples of one signal. It refreshes the flags word if that entry is
        /// not valid, needs DataReady, loads data from the device when none is stored, and needs at
        /// least one configured signal and a known signal ID with data; each failure is logged and
        /// gives an empty array.
        /// </summary>
        public double[] Trace_GetTraceData(byte deviceId, UInt32 traceSignalId) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return new double[0];
            }

            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(device));
            }

	        // Refresh the sync control status parameter
			ODEBasic param;
	        device.TryGetParameter(new ODMultiplexer(0x5000, 0x01), out param);
	        if (!param.IsValid) {
		        ushort value;
		        device.ReadSync(param.Multiplexer, out value);
	        }

            var wrapper = m_currentTraceConfig[deviceId];
            // DataReady is taken from TraceSettings as last parsed by the flag methods such as
            // Trace_GetDataReady.
            if (!wrapper.traceControl.TraceSettings.DataReady) {
                StandardOutput.WriteLine(LoggingLevel.HighLevel, "The trace signal {0} has not been traced on device [ID = {1}].", traceSignalId, deviceId);
                return new double[0];
            }

            if (wrapper.data == null) {
                if (wrapper.traceControl.ReadLoadedData(TraceResult.Success, out wrapper.data) != TraceResult.Success) {
                    StandardOutput.WriteLine(LoggingLevel.HighLevel, "Error loading traced data from the device.");
                    return new double[0];
                }
            }

            if (wrapper.traceControl.TraceSettings.Signals.Count == 0) {
                StandardOutput.WriteLine(LoggingLevel.HighLevel, "The trace signal {0} has not been traced on device [ID = {1}].", traceSignalId, deviceId);
                return new double[0];
            }

            SignalDescriptor sd = wrapper.traceControl.GetDescriptor(traceSignalId);
            if (sd.Equals(TraceControl.InvalidDescriptor)) {
                StandardOutput.WriteLine(LoggingLevel.HighLevel, "The trace signal ID {0} is unknown");
                return new double[0];
            }

            // Only the first set in ScaledValues is read; a signal missing from it gives an empty
            // array.
            if (!wrapper.data.ScaledValues[0].ContainsKey(sd)) {
				StandardOutput.WriteLine(LoggingLevel.HighLevel, "No data for signal {0} has been loaded on {1}.", traceSignalId, device.ToString());
                return new double[0];
            }

            return wrapper.data.ScaledValues[0][sd];
        }

        /// <summary>
        /// Case-insensitive lookup of a signal ID by visible short name, creating trace state if
        /// needed; traceSignalId is 0 when no name matches.
        /// </summary>
        public bool Trace_LookupName(byte deviceId, string traceSignalVisibleShortName, out UInt32 traceSignalId) {
            // Check if the trace control has been initialized
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                // Locate the device
                var dev = GetDevice(deviceId);
                if (dev == null) {
                    traceSignalId = 0;
                    return false;
                }

                // Create the trace control
                m_currentTraceConfig.Add(deviceId, new TraceWrapper(dev));
            }

            foreach (var sig in m_currentTraceConfig[deviceId].traceControl.SignalDescriptors) {
		        if(sig.VisibleShortName.ToLower().Equals(traceSignalVisibleShortName.ToLower())) {
			        traceSignalId = sig.SignalId;
                    return true;
                }
	        }

            // If not found, return false.
            traceSignalId = 0;
            return false;
        }

        /// <summary>
        /// Asks TraceControl for the device's control directly, without using or creating trace
        /// state.
        /// </summary>
        public UInt32 Trace_GetMaxTotalSampleCount(byte deviceId) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return 0;
            }

	        var traceControl = TraceControl.GetTraceControl(device);
	        if (traceControl != null) {
		        return traceControl.MaxNumberOfSamples;
	        }
	        return 0;
        }

        /// <summary>
        /// Returns the sample period in microseconds for task levels 1 to 3, or 0 for other levels
        /// and device types. Drives with application type 768 or above and the module types use
        /// 125, 250 and 500; lower drive types use 125, 1000 and 10000. Example: taskLevel 2 on a
        /// drive with type 512 gives 1000.
        /// </summary>
        public UInt32 Trace_GetSampleRateFromTaskLevel(byte deviceId, byte taskLevel) {
            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                return 0;
            }

            switch (device.DeviceType) {
                case enumDeviceType.Drive:
					if (device.FirmwareVersion.ApplicationTypeCode >= 768) {
						// EH3/ED2L and so forth.
						return (UInt32) (taskLevel == 1 ? 125 : (taskLevel == 2 ? 250 : (taskLevel == 3 ? 500 : 0))); //in (us)
				} else {
						// VLT
						return (UInt32) (taskLevel == 1 ? 125 : (taskLevel == 2 ? 1000 : (taskLevel == 3 ? 10000 : 0))); //in (us)
					}
					
                case enumDeviceType.Sab:
                    return (UInt32)(taskLevel == 1 ? 125 : (taskLevel == 2 ? 250 : (taskLevel == 3 ? 500 : 0))); //in (us)

                case enumDeviceType.Psm:
                    return (UInt32)(taskLevel == 1 ? 125 : (taskLevel == 2 ? 250 : (taskLevel == 3 ? 500 : 0))); //in (us)

                case enumDeviceType.Dam:
                    return (UInt32)(taskLevel == 1 ? 125 : (taskLevel == 2 ? 250 : (taskLevel == 3 ? 500 : 0))); //in (us)

                case enumDeviceType.Acm:
                    return (UInt32)(taskLevel == 1 ? 125 : (taskLevel == 2 ? 250 : (taskLevel == 3 ? 500 : 0))); //in (us)

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reports the names and unit of a signal ID; trace state must exist and the ID must be
        /// known. A missing unit comes back as an empty string rather than null.
        /// </summary>
        public bool Trace_GetTraceInfo(byte deviceId, UInt32 traceSignalId, out string visibleLongName, out string visibleShortName, out string unit) {
            string error = String.Format("The trace signal {0} has not been traced on device [ID = {1}].", traceSignalId, deviceId);
            if (!m_currentTraceConfig.ContainsKey(deviceId)) {
                StandardOutput.WriteLine(LoggingLevel.HighLevel, error);
                visibleLongName = String.Empty;
                visibleShortName = String.Empty;
                unit = String.Empty;
                return false;
            }

            //Locate device
            Device device = GetDevice(deviceId);
            if (device == null) {
                visibleLongName = String.Empty;
                visibleShortName = String.Empty;
                unit = String.Empty;
                return false;
            }

            SignalDescriptor sd = m_currentTraceConfig[deviceId].traceControl.GetDescriptor(traceSignalId);
            if (sd.Equals(TraceControl.InvalidDescriptor)) {
                StandardOutput.WriteLine(LoggingLevel.HighLevel, "The trace signal ID {0} is unknown");
                visibleLongName = String.Empty;
                visibleShortName = String.Empty;
                unit = String.Empty;
                return false;
            }

            visibleLongName = sd.VisibleLongName;
            visibleShortName = sd.VisibleShortName;
            unit = String.IsNullOrEmpty(sd.UnitName) ? string.Empty : sd.UnitName;
            return true;
        }

        /// <summary>
        /// Same registration scheme as the firmware and scan callbacks; these callbacks are called
        /// from OnTraceUpdate when a trace started by Trace_RunConfiguredTrace_Callback finishes.
        /// </summary>
        public unsafe bool RegisterTraceCallback(void* /*OnTraceStatusChangedDel*/callback) {
            // Extract value for dictionary
            var cbPtr = new IntPtr(callback);
            var funcValue = IntPtr.Size == 4 ? cbPtr.ToInt32() : cbPtr.ToInt64();

            // Check if function is already registered
            lock (m_trcLock) {
                if (m_registeredTrcFunctions.ContainsKey(funcValue)) {
                    return false;
                }
            }

            // Create the delegate object and add it to the registered functions
            try {
                var del = Marshal.GetDelegateForFunctionPointer(cbPtr, typeof(OnTraceStatusChangedDel)) as OnTraceStatusChangedDel;
                if (del != null) {
                    lock (m_trcLock) {
                        m_registeredTrcFunctions.Add(funcValue, del);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Completion callback for traces started with a callback: stores the data in the device's
        /// wrapper and sends each registered callback a state of 3 for success or 4 otherwise.
        /// Holding m_trcLock serialises it with callback registration; it always returns true.
        /// </summary>
        private bool OnTraceUpdate(Device device, TraceResult result, TraceData data) {
            lock (m_trcLock) {
                m_currentTraceConfig[device.ID].data = data;
                foreach (var del in m_registeredTrcFunctions) {
                    del.Value(new TraceStateHandle(device.ID, result == TraceResult.Success ? (ushort)3 : (ushort)4));
                }
            }
            return true;
        }

        /// <summary>
        /// Pairs a device's trace control with the last data read from it.
        /// </summary>
        private class TraceWrapper {
            public TraceControl traceControl;
            /// <summary>
            /// Null until a trace completes through TraceSync or OnTraceUpdate, or data is read
            /// back in Trace_SaveTraceData or Trace_GetTraceData; Trace_ClearTraceConfig sets it
            /// back to null.
            /// </summary>
            public TraceData    data;

            /// <summary>
            /// List of signals that should be traced
            /// </summary>
            public List<UInt32> traceSignals
            {
                get 
                {
                    // Returns a new list on each access, so changing it does not change the
                    // configured signals.
                    return this.traceControl == null ? new List<UInt32>() : new List<UInt32>(this.traceControl.TraceSettings.Signals.Select(signal => signal.SignalId));
                }
            }

            /// <summary>
            /// Blocks the calling thread, checking every 200 ms with no time limit, until the trace
            /// control has loaded its signal descriptors; every method that creates trace state
            /// inherits this wait.
            /// </summary>
            public TraceWrapper(Device device) {
                traceControl = TraceControl.GetTraceControl(device);
                while (!traceControl.SignalDescriptorsLoaded) {
                    Thread.Sleep(200);
                }
            }
        }
		#endregion
    }
}
