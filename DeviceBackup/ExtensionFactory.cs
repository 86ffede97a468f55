/*
 * Registers one form extension, the device backup window, and hands out a single shared instance
 * of it. Callers reach the factory through the static Instance, read ExtensionTypes to find the
 * extension, then pass that type to CreateInstance, which ignores the device argument. A new
 * window is built only when none exists or the previous one was disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Contexts;
using Dorrevia.Toolbox.BusinessLogic;


namespace Dorrevia.Toolbox.DeviceBackup
{
    [Synchronization]
    class ExtensionFactory : IExtensionFactory
    {
        private static readonly ExtensionFactory m_instance = new ExtensionFactory();
        public static ExtensionFactory Instance { get { return m_instance; } }

        private FormExtensionType[] m_extensions = new FormExtensionType[] {
            new FormExtensionType(typeof(DeviceBackupUI), enumExtensionClass.parametersConfig,
                "Device Backup", "Backup and restore of the configuration of the devices on the network",
                1, false, false, new enumDeviceType[0], new ushort[0])
        };
        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            get { return m_extensions; }
        }

        private DeviceBackupUI m_deviceBackupInstance;
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            if (extensionType.RuntimeType != typeof(DeviceBackupUI))
            {
                throw new ArgumentException("wrong type");
            }

            // A disposed window, for example one the user closed, is dropped so the next call
            // builds a fresh one instead of returning an unusable form.
            if( (m_deviceBackupInstance != null) && m_deviceBackupInstance.IsDisposed)
            {
                m_deviceBackupInstance = null;
            }

            if (m_deviceBackupInstance == null)
            {
                m_deviceBackupInstance = new DeviceBackupUI(false);
                m_deviceBackupInstance.InitializeHelp();
            }

            return m_deviceBackupInstance;
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            get
            {
                // An empty array rather than null, so callers can enumerate it without a null
                // check.
                return new ICustomArgsLoader[] { };
            }
        }
    }
}
