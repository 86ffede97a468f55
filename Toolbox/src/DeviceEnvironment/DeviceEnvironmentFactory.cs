/*
 * A single shared instance offers one extension type, the DeviceEnvironment window, registered for
 * every enumDeviceType value. CreateInstance checks the type, returns null without a device, and
 * otherwise builds the window, binds the device and sets up help before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.DeviceEnvironment
{
    /// <summary>
    /// Builds the device environment window of a device: one per device, for every device type.
    /// </summary>
    [Synchronization]
    internal class DeviceEnvironmentFactory : IExtensionFactory
    {
        /// <summary>
        /// Created once when the class is initialised; Instance always returns this object.
        /// </summary>
        private static readonly DeviceEnvironmentFactory m_instance = new DeviceEnvironmentFactory();

        public static DeviceEnvironmentFactory Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Enum.GetValues lists every enumDeviceType value, so the window is offered for each
        /// device type.
        /// </summary>
        private readonly FormExtensionType[] m_extensions = new FormExtensionType[]
        {
            new FormExtensionType(typeof(DeviceEnvironment), enumExtensionClass.intern, "Device Environment",
                "The tools available for a device", 1, true, false,
                Enum.GetValues(typeof(enumDeviceType)).Cast<enumDeviceType>(), new ushort[0]),
        };

        /// <summary>
        /// Index 0 is the only entry in m_extensions.
        /// </summary>
        public FormExtensionType DeviceEnvironmentExtensionType
        {
            get { return m_extensions[0]; }
        }

        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            get { return m_extensions; }
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            // A new empty array each call: this factory has no custom argument loaders.
            get { return new ICustomArgsLoader[0]; }
        }

        /// <summary>
        /// A device environment always belongs to a device; without one nothing is created.
        /// </summary>
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            // The type check comes first, so a wrong type throws even when the device is null.
            if (extensionType.RuntimeType != typeof(DeviceEnvironment))
                { throw new ArgumentException("wrong type"); }

            if (device == null)
                { return null; }

            DeviceEnvironment result = new DeviceEnvironment();
            // The window is bound to the device before help is set up; this method does not show
            // it.
            result.SetDevice(device);
            result.InitializeHelp();
            return result;
        }
    }
}
