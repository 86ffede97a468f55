/*
 * Describes one kind of extension window: the runtime class that implements it, its display texts,
 * how many may be open per device, whether it can dock, and which device and application types it
 * serves. All properties except IsExternalTool are set only in the constructor. The support checks
 * combine a device-type set with an application-type set, where an empty application set means
 * any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox
{
    public class FormExtensionType
    {
        public Type RuntimeType { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string VersionString
        {
            get
            {
                string AssemblyVersion = RuntimeType.Assembly.GetName().Version.ToString(3);
                string ApplicationVersion = string.Empty;

                object[] infoVersions = RuntimeType.Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
                if (infoVersions.Length == 1)
                {
                    string informationalAssemblyVersion = (infoVersions[0] as AssemblyInformationalVersionAttribute).InformationalVersion;

                    ApplicationVersion = string.IsNullOrEmpty(informationalAssemblyVersion) ? string.Empty : "-" + informationalAssemblyVersion;
                }

                return string.Format("{0}{1}", AssemblyVersion, ApplicationVersion);
            }
        }
        public int MaximumConcurrentInstances { get; private set; }
        public bool DockableWindow { get; private set; }
        public enumExtensionClass ExtensionClass { get; private set; }
        private HashSet<enumDeviceType> m_supportedDeviceTypes;
        private HashSet<ushort> m_supportedApplicationTypes;
        /// <summary>
        /// Returns a fresh copy on each read, so callers cannot change the stored set.
        /// </summary>
        public List<enumDeviceType> SupportedDeviceTypes
        {
            get { return new List<enumDeviceType>(m_supportedDeviceTypes); }
        }
        public List<ushort> SupportedApplicationTypes
        {
            get { return new List<ushort>(m_supportedApplicationTypes); }
        }
        public bool ShowInDeviceEnvironment { get; private set; }
        public bool IsExternalTool { get; set; }

        public FormExtensionType(Type runtimeType, enumExtensionClass extensionClass, string name, string description, int maximumConcurrentInstances, bool dockableWindow, bool showInDeviceEnvironment, IEnumerable<enumDeviceType> supportedDeviceTypes, IEnumerable<ushort> supportedApplicationTypes)
        {
            this.RuntimeType = runtimeType;
            this.Name = name;
            this.Description = description;
            this.ExtensionClass = extensionClass;
            this.DockableWindow = dockableWindow;

            // A limit below 1 is rejected; with 0, LoadExtensionForm would never create a form and
            // would instead look up an open instance that does not exist.
            if (maximumConcurrentInstances <= 0)
                { throw new ArgumentException("maximumConcurrentInstances must be greater than 0"); }

            this.MaximumConcurrentInstances = maximumConcurrentInstances;
            this.ShowInDeviceEnvironment = showInDeviceEnvironment;

            m_supportedDeviceTypes = new HashSet<enumDeviceType>();
            // Hash sets drop duplicate entries; a null sequence throws here.
            foreach (enumDeviceType deviceType in supportedDeviceTypes)
                { m_supportedDeviceTypes.Add(deviceType); }

            m_supportedApplicationTypes = new HashSet<ushort>();
            foreach (ushort applicationType in supportedApplicationTypes)
            {
                if (!m_supportedApplicationTypes.Contains(applicationType))
                    { m_supportedApplicationTypes.Add(applicationType); }
            }
        }

        public bool SupportsDeviceType(enumDeviceType deviceType)
        {
            return m_supportedDeviceTypes.Contains(deviceType);
        }

        /// <summary>
        /// An empty set means any application type is accepted, unlike device types, where an empty
        /// set accepts none.
        /// </summary>
        public bool SupportsApplicationType(ushort applicationType)
        {
            if (m_supportedApplicationTypes.Count == 0)
                { return true; }

            return m_supportedApplicationTypes.Contains(applicationType);
        }

        /// <summary>
        /// A null firmware is never supported; otherwise both its device type and its application
        /// type code must be accepted.
        /// </summary>
        public bool SupportsFirmware(FirmwareVersion firmware)
        {
            if (firmware == null)
                { return false; }

            return SupportsDeviceType(firmware.DeviceType) && SupportsApplicationType(firmware.ApplicationTypeCode);
        }
    }
}
