/*
 * Registers the form extensions of this set and builds them on request. The constructor describes
 * each extension as a FormExtensionType, with its runtime type, class, display name, description
 * and the device and application types it applies to, and ExtensionTypes hands that list out.
 * CreateInstance takes one of those descriptions and a device, rejects unsupported firmware, and
 * picks the form to construct by comparing RuntimeType against each known type. It then binds the
 * form to the device and sets up its help. Callers reach the factory through a static instance.
 */
using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    /// <summary>
    /// Holds a single Extensionset, exposing these Extensions.
    /// </summary>
    public class ExtensionFactory : IExtensionFactory
    {
        /// <summary>
        /// Created once when the class is first used; Instance always returns this object, though
        /// the public constructor still allows other instances.
        /// </summary>
        private static readonly ExtensionFactory instance = new ExtensionFactory();

        /// <summary>
        /// The motor database description, held both here and inside m_extensionTypes, so the same
        /// object is reachable directly and through ExtensionTypes.
        /// </summary>
        public readonly FormExtensionType MotorDataBankExtensionType;

        private FormExtensionType[] m_extensionTypes;

        public static IExtensionFactory Instance
        {
            get { return instance; }
        }

        public ExtensionFactory()
        {
            // One type per branch of CreateInstance; an empty application type list accepts every
            // application type of the listed device types.
            enumDeviceType[] allDevices = (enumDeviceType[])Enum.GetValues(typeof(enumDeviceType));
            enumDeviceType[] modules = new[] { enumDeviceType.Drive, enumDeviceType.Psm, enumDeviceType.Dam, enumDeviceType.Sab, enumDeviceType.Acm };
            enumDeviceType[] drive = new[] { enumDeviceType.Drive };
            ushort[] allApplicationTypes = new ushort[0];
            // ISD drives (product family 3) on POWERLINK, EtherCAT and PROFINET.
            ushort[] isdApplicationTypes = new ushort[] { 0x310, 0x311, 0x314, 0x320, 0x321, 0x324, 0x340 };

            MotorDataBankExtensionType = new FormExtensionType(typeof(MotorDatabaseSubtool), enumExtensionClass.parametersConfig,
                "Motor Database", "Predefined and user defined motors", 1, false, true, drive, allApplicationTypes);

            // ExtensionTypes returns them in this order; parameter list and firmware download
            // cover every device type, while the motor database, set units and inertia tools cover
            // only Drive.
            m_extensionTypes = new FormExtensionType[]
            {
                new FormExtensionType(typeof(ParameterList), enumExtensionClass.parametersConfig,
                    "Parameter List", "Object dictionary entries of the device with their values", 4, false, true, allDevices, allApplicationTypes),
                new FormExtensionType(typeof(ConfigParamEditorUI), enumExtensionClass.parametersConfig,
                    "Configuration Parameters", "Configuration parameters stored on the device", 1, false, true, modules, allApplicationTypes),
                MotorDataBankExtensionType,
                new FormExtensionType(typeof(NMTSubTool), enumExtensionClass.run,
                    "NMT Tool", "Network management commands for the device", 1, false, true, modules, allApplicationTypes),
                new FormExtensionType(typeof(SetUnitsSubtool), enumExtensionClass.parametersConfig,
                    "Set Units", "User units, gear ratio and factors of the drive", 1, false, true, drive, allApplicationTypes),
                new FormExtensionType(typeof(ISDInertiaModeSubtool), enumExtensionClass.run,
                    "Inertia Measurement Mode", "Measures the inertia of the load of the drive", 1, false, true, drive, isdApplicationTypes),
                new FormExtensionType(typeof(GetErrorHistory), enumExtensionClass.log,
                    "Error History", "Error history log of the device", 1, false, true, modules, allApplicationTypes),
                new FormExtensionType(typeof(FirmwareDownloadTool), enumExtensionClass.parametersConfig,
                    "Firmware Download", "Downloads a firmware image to the device", 1, false, true, allDevices, allApplicationTypes)
            };
        }

        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            // Hands out the array itself behind the IEnumerable, not a copy.
            get { return m_extensionTypes; }
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            // This set has no custom argument loaders; a new empty array is returned on each read.
            get { return new ICustomArgsLoader[] { }; }
        }

        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            // Firmware support is checked before any form is constructed, so an unsupported device
            // yields null with nothing created or logged.
            if (!extensionType.SupportsFirmware(device.FirmwareVersion))
            {
                return null;
            }

            // Stays null when RuntimeType matches none of the branches, so a description not built
            // in the constructor also gives null.
            ExtensionForm result = null;

            // The check for TypeInitializationException is to work around a Beta Shipping issue
            if (extensionType.RuntimeType == typeof (ParameterList))
            {
                // Only this constructor and the ConfigParamEditorUI one are guarded; a
                // TypeInitializationException from a static initializer is logged as a warning,
                // naming the extension in place of {0}, and null is returned.
                try
                {
                    result = new ParameterList();
                }
                catch (TypeInitializationException)
                {
                    string operationFailedMessage =
                        "The subtool {0} could not be loaded. This often indicates a corrupt Toolbox installation.";
                    StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.MediumLevel, operationFailedMessage,
                                             extensionType.Name);
                    return null;
                }
            }
            else if (extensionType.RuntimeType == typeof (ConfigParamEditorUI))
            {
                // Same handling as the ParameterList branch.
                try
                {
                    result = new ConfigParamEditorUI();
                }
                catch (TypeInitializationException)
                {
                    string operationFailedMessage =
                        "The subtool {0} could not be loaded. This often indicates a corrupt Toolbox installation.";
                    StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.MediumLevel, operationFailedMessage,
                                             extensionType.Name);
                    return null;
                }
            }
            else if (extensionType.RuntimeType == typeof (MotorDatabaseSubtool))
            {
                // Constructed without a try block, so any constructor exception reaches the
                // caller.
                result = new MotorDatabaseSubtool();
            }
            else if (extensionType.RuntimeType == typeof (NMTSubTool))
            {
                result = new NMTSubTool();
            }
            else if (extensionType.RuntimeType == typeof (SetUnitsSubtool))
            {
                result = new SetUnitsSubtool();
            }
            else if (extensionType.RuntimeType == typeof (ISDInertiaModeSubtool))
            {
                result = new ISDInertiaModeSubtool();
            }
            else if (extensionType.RuntimeType == typeof (GetErrorHistory))
            {
                result = new GetErrorHistory();
            }
            else if (extensionType.RuntimeType == typeof (FirmwareDownloadTool))
            {
                result = new FirmwareDownloadTool();
            }

            // The device is bound before help is initialized; a null result skips both, so callers
            // must handle null.
            if (result != null)
            {
                result.SetDevice(device);
                result.InitializeHelp();
            }
            return result;
        }
    }
}
