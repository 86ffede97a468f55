/*
 * Provides one shared factory that registers a multi-device firmware update extension and keeps at
 * most one cached form for it. CreateInstance returns the cached form while it is undisposed,
 * otherwise builds a new one and initializes its help. A null extension type clears the cache
 * instead. IsBroadcastToolOpened reads the same cached field.
 */
using Dorrevia.Toolbox.BusinessLogic;
using System;
using System.Runtime.Remoting.Contexts;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
    [Synchronization]
    internal class FirmwareUpdateBroadcastFactory : IExtensionFactory
    {
        public static FirmwareUpdateBroadcastFactory Instance =>
            m_instance;

        public MainForm ParentForm { private get; set; }
        FirmwareUpdateBroadcast m_firmwareUpdateBroadcast;
        public bool IsBroadcastToolOpened
        {
            get
            {
                // True only while a form has been created and not yet disposed.
                return m_firmwareUpdateBroadcast != null && !m_firmwareUpdateBroadcast.IsDisposed;
            }
        }
        private static readonly FirmwareUpdateBroadcastFactory m_instance = new FirmwareUpdateBroadcastFactory();

        private FormExtensionType[] m_extensions = {
            new FormExtensionType(typeof(FirmwareUpdateBroadcast), enumExtensionClass.run,
                "Multi-Device Firmware Update", "Tool for updating the firmware on multiple devices.",1, false, false, new enumDeviceType[0], new ushort[0])
        };
        public System.Collections.Generic.IEnumerable<FormExtensionType> ExtensionTypes => m_extensions;

        public System.Collections.Generic.IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders => new ICustomArgsLoader[0];

        /// <summary>
        /// Reads index 0, so the firmware entry must stay first in m_extensions.
        /// </summary>
        public FormExtensionType FirmwareDownloadBroadcastExtensionType => m_extensions[0];

        /// <summary>
        /// Creates an form instance according to the <see cref="FormExtensionType"/> chosen.
        /// </summary>
        /// <param name="extensionType">Selected <see cref="FormExtensionType"/>.</param>
        /// <param name="device">Is added to ensure compatability. Should never be used.</param>
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            if (extensionType == null)
            {
                // Dropping the cached form means the next non-null call builds a fresh one.
                m_firmwareUpdateBroadcast = null;
                return m_firmwareUpdateBroadcast;
            }
            // Only the firmware update type is accepted; any other type throws ArgumentException.
            if (extensionType.RuntimeType != typeof(FirmwareUpdateBroadcast))
                throw new ArgumentException("wrong type");
            // A disposed form is replaced, otherwise the same instance is returned on every call.
            if (m_firmwareUpdateBroadcast == null || m_firmwareUpdateBroadcast.IsDisposed)
            {
                m_firmwareUpdateBroadcast = new FirmwareUpdateBroadcast();
                m_firmwareUpdateBroadcast.InitializeHelp();
            }
            return m_firmwareUpdateBroadcast;
        }
    }
}
