using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using Dorrevia.Toolbox.OutputWindow;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Dorrevia.Toolbox.ScopePrototype {

    /// <summary>
    /// Implements methods required to support loading Scope subtool data from ISD traces.
    /// </summary>
    internal class ScopeIsdTrcLoader : ICustomArgsLoader {

        /// <summary>
        /// No instances of this class are allowed (except this of cause).
        /// </summary>
        private ScopeIsdTrcLoader() { }

        /// <summary>
        /// Lazy initialisation of the singleton.
        /// </summary>
        public static ScopeIsdTrcLoader Instance {
            get {
                return NestedSingleton.instance;
            }
        }

        /// <summary>
        /// Gets a string used to describe the command line argument in the help text for the toolbox.
        /// </summary>
        public string Name => "Scope trace...";

        /// <summary>
        /// Gets a value indicating whether the loaded toolbox can be considered the New file loader.
        /// </summary>
        public bool IsNewFileLoader => false;

        /// <summary>
        /// Gets a value indicating whether the loaded toolbox can be considered the Open file loader.
        /// </summary>
        public bool IsOpenFileLoader => true;

        /// <summary>
        /// Process a single command-line argument from Main.
        /// </summary>
        /// <param name="argument">Argument to process.</param>
        /// <returns>A value indicating whether or not the argument is handled.</returns>
        public bool ProcessArgument(string argument) {
            if (!File.Exists(argument)) {
                string message = "{0}: The file \"{1}\" does not exist or cannot be accessed.";
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message, Name, argument);
                return false;
            }
            // Trace files are read through the project reader; a false result means the device
            // descriptions could not be read at all, which is distinct from an empty list.
            if (!TraceIO.GetDevicesFromIsdProj(argument, out Dictionary<uint, byte> idList, out Dictionary<uint, string> firmwareList, out Dictionary<uint, ushort> applicationList)) {
                string message = "{0}: No device descriptions could be retrieved from \"{1}\".";
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message, Name, argument);
                return false;
            }
            // A trace with no device descriptions is treated as coming from a single default
            // device, so the count check below passes and loading continues with these values.
            if (idList.Count == 0) {
                idList.Add((uint)0, 0x01);
                firmwareList.Add((uint)0, "2.0.0");
                applicationList.Add((uint)0, 0x0320);
            }
            // Only single-device traces are handled; a trace describing several devices is
            // declined without an error message.
            if (idList.Count != 1) {
                return false;
            }
            Device device = null;
            // The one entry's key indexes all three dictionaries, so they are expected to share
            // keys.
            uint key = idList.ElementAt(0).Key;
            byte id = idList[key];
            ushort applicationType = applicationList[key];
            HashSet<byte> usedIds = new HashSet<byte>();
            // Every ID seen before the match is recorded so a new device can be given an ID not
            // already in use.
            foreach (Device item in DeviceManager.Instance.Devices) {
                usedIds.Add(item.ID);
                // A device counts as matching only when both its ID and its application type agree
                // with the trace; the same ID with a different application type is not reused.
                if (item.ID == id && item.FirmwareVersion.ApplicationTypeCode == applicationType) {
                    device = item;
                    break;
                }
            }
            if (device == null) {
                if (!FirmwareVersion.ParseVersionString(firmwareList[key], out ushort major, out ushort minor, out ushort patch, out string _)) {
                    string message = "{0}: No device firmware in \"{1}\" could not be resolved.";
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message, Name, argument);
                    return false;
                }
                DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
                IEnumerable<FirmwareVersion> knownFirmware = DeviceManager.Instance.AvailableFirmwareDefinitions(ApplicationTypes.GetDeviceType(applicationList[key]), new ushort[] { applicationList[key] });
                // The parsed minor version is replaced by the minor version of the running
                // application, so the created device uses the trace's major version but this
                // application's minor version.
                minor = (ushort)Assembly.GetEntryAssembly().GetName().Version.Minor;
                foreach (FirmwareVersion candidate in knownFirmware) {
                    // Each known firmware whose major version equals the trace's major version
                    // is tried in turn until a device is added, so at most one device is added.
                    if (candidate.Equals(new FirmwareVersion(major), true)) {
                        // The ID is increased until it is free, for example 1 becomes 3 if 1 and 2
                        // are taken. Being a byte, it wraps from 255 to 0.
                        while (usedIds.Contains(id)) { id += 1; }
                        device = AddDevice(id, major, minor, applicationList[key]);
                        if (device != null) { break; }
                    }
                }
            }
            if (device == null) {
                string message = "{0}: The VLT Servo Toolbox configuration does not support the device type declared in \"{1}\".";
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message, Name, argument);
                return false;
            }
            TraceControl traceControl = TraceControl.GetTraceControl(device);
            if (traceControl == null) {
                string message = "{0}: A trace control could not be initialized for {1}.";
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message, Name, device.ToString());
                return false;
            }

            ScopePrototypeSubtool scope = null;
            List<ExtensionForm> openExtensions = ExtensionEnvironment.Instance.GetOpenExtensions(device.ToolboxId);
            string targetType = ((ExtensionFactory)ExtensionFactory.Instance).ScopeExtensionType.RuntimeType.FullName;
            foreach (ExtensionForm candidate in openExtensions) {
                // The form's type string is compared up to its first comma, which drops the
                // assembly part, so the type name alone is compared.
                if (candidate.FormExtensionType().Substring(0, candidate.FormExtensionType().IndexOf(',')) == targetType) {
                    scope = candidate as ScopePrototypeSubtool;
                    break;
                }
            }
            // A Scope already open for this device is reused; only when none is open is a new one
            // loaded and shown.
            if (scope == null) {
                scope = ExtensionEnvironment.Instance.LoadAndShowExtension(((ExtensionFactory)ExtensionFactory.Instance).ScopeExtensionType, device) as ScopePrototypeSubtool;
            }
            if (scope == null) {
                string message = "{0}: Error opening Scope for {1}.";
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, message, Name, device.ToString());
                return false;
            }

            // Blocks the calling thread until the signal descriptors are available, since the file
            // is opened into the Scope only after they load. There is no timeout.
            while (!traceControl.SignalDescriptorsLoaded) {
                Thread.Sleep(100);
            }

            scope.OpenFile(argument);
            return true;
        }

        /// <summary>
        /// Gets a list containing the supported command line arguments.
        /// </summary>
        public IEnumerable<string> SupportedArgs {
            get {
                yield return "*.isdtrc|*.isdtrc";
            }
        }

        /// <summary>
        /// Determines whether an argument is supported or not.
        /// </summary>
        /// <param name="argument">The argument to test.</param>
        /// <returns>A value indicating whether the toolbox supports the argument or not.</returns>
        public bool SupportsArgument(string argument) {
            if (string.IsNullOrEmpty(argument)) { return false; }
            try {
                // The check is case-insensitive, so ".ISDTRC" is accepted too. Exceptions from the
                // path functions count as unsupported.
                return Path.GetExtension(argument).ToLower().Equals(".isdtrc");
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Adds a device object to the current list of available devices to trace. The device is
        /// only ment to represent the device found in a previous recorded trace, and not necessary
        /// a device with apripiate id and application type found on the CAN bus.
        /// </summary>
        /// <param name="id">The id of the device to add.</param>
        /// <param name="majorFirmwareVersion">The major firmware number.</param>
        /// <param name="minorFirmwareVersion">The minor firmware number.</param>
        /// <param name="applicationTypeCode">The application type code.</param>
        /// <returns></returns>
        private Device AddDevice(byte id, ushort majorFirmwareVersion, ushort minorFirmwareVersion, ushort applicationTypeCode) {
            FirmwareVersion firmware = new FirmwareVersion(majorFirmwareVersion, minorFirmwareVersion, 0) {
                ApplicationTypeCode = applicationTypeCode
            };
            // Product family 15 uses the generic firmware file. Other families use a file named
            // after the device type in lower case.
            string fileName = ApplicationTypes.ProductFamily(applicationTypeCode) == 15 ? "firmware_generic" : "firmware_" + firmware.DeviceType.ToString().ToLower();
            // The device is created as not real, at a fixed baud rate, from the Config folder
            // beside the application. It is added to the device manager only when creation
            // succeeds, so the result may be null.
            Device res = Device.CreateDevice(enumBaudrate.Baud500K, firmware, id, fileName, Path.Combine(MainForm.ApplicationFolder, "Config"), isRealDevice: false);
            if (res != null) {
                DeviceManager.Instance.Add(res);
            }
            return res;
        }

        /// <summary>
        /// A nested class used to make it as easy as possible to create the singleton.
        /// </summary>
        private class NestedSingleton {

            /// <summary>
            /// Instance of this singleton
            /// </summary>
            internal static readonly ScopeIsdTrcLoader instance = new ScopeIsdTrcLoader();

            /// <summary>
            /// No instance of this class is allowed (accept the singleton instance).
            /// </summary>
            private NestedSingleton() { }
        }

    }

}
