/*
 * Supplies the guide value management window and the CAN encoder simulation window as two
 * extension types, and creates the matching window when one is requested. A window of each kind is
 * built on first request and then returned again on every later request until it has been
 * disposed, at which point the next request builds a new one. The device argument plays no part,
 * and both extension types list no device types or IDs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Contexts;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ExtensionSet1;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
    /// <summary>
    /// Builds the guide value management window, which sets the network's guide value source
    /// (encoder simulation or a device), and the CAN encoder simulation window. Neither belongs
    /// to a device; one window of each is kept and handed out until it is closed.
    /// </summary>
    [Synchronization]
    internal class EncoderSimulationFactory : IExtensionFactory
    {
        /// <summary>
        /// The single shared instance; the cached windows live in its fields, so every caller that
        /// goes through it gets the same two windows.
        /// </summary>
        private static readonly EncoderSimulationFactory m_instance = new EncoderSimulationFactory();

        public static EncoderSimulationFactory Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// The two properties below read this array by index (0 and 1), so the order of entries
        /// matters to them; CreateInstance matches on RuntimeType, not on position.
        /// </summary>
        private readonly FormExtensionType[] m_extensions = new FormExtensionType[]
        {
            new FormExtensionType(typeof(GuideValueManagementSubtool), enumExtensionClass.run, "Guide Value Management",
                "Selects and controls the guide value source of the network", 1, false, false, new enumDeviceType[0], new ushort[0]),
            new FormExtensionType(typeof(EncoderSimulationSubtool), enumExtensionClass.run, "Encoder Simulation",
                "Simulates an encoder sending its position on the CAN bus", 1, false, false, new enumDeviceType[0], new ushort[0]),
        };

        /// <summary>
        /// Null until first requested; replaced only once the form reports IsDisposed.
        /// </summary>
        private GuideValueManagementSubtool m_guideValueManagement;
        private EncoderSimulationSubtool m_encoderSimulation;

        public FormExtensionType GuideValueManagementExtensionType
        {
            get { return m_extensions[0]; }
        }

        public FormExtensionType EncoderSimulationExtensionType
        {
            get { return m_extensions[1]; }
        }

        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            get { return m_extensions; }
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            get { return new ICustomArgsLoader[0]; }
        }

        /// <summary>
        /// Chooses the window by extensionType.RuntimeType. For example, two requests with
        /// GuideValueManagementExtensionType return the same form; once it is closed and disposed,
        /// a third request builds a new one. InitializeHelp runs only on a freshly built form, so
        /// help is set up once per window.
        /// </summary>
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            if (extensionType.RuntimeType == typeof(GuideValueManagementSubtool))
            {
                if (m_guideValueManagement == null || m_guideValueManagement.IsDisposed)
                {
                    m_guideValueManagement = new GuideValueManagementSubtool();
                    m_guideValueManagement.InitializeHelp();
                }
                return m_guideValueManagement;
            }

            if (extensionType.RuntimeType == typeof(EncoderSimulationSubtool))
            {
                if (m_encoderSimulation == null || m_encoderSimulation.IsDisposed)
                {
                    m_encoderSimulation = new EncoderSimulationSubtool();
                    m_encoderSimulation.InitializeHelp();
                }
                return m_encoderSimulation;
            }

            // Any other runtime type, such as an extension type handed out by a different factory,
            // ends here.
            throw new ArgumentException("wrong type");
        }
    }
}
