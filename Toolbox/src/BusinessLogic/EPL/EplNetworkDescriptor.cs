/*
 * Describes one adapter for the openPOWERLINK stack by pairing the stack's interface with the
 * matching operating system interface, and copies their names into the base descriptor's
 * properties at construction.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    /// <summary>
    /// A POWERLINK (or PROFINET) network: the stack's adapter and the operating system's interface it runs on.
    /// </summary>
    public class EplNetworkDescriptor : EthernetNetworkDescriptor
    {
        /// <summary>
        /// The OS type is written fully qualified because this class also uses
        /// openPOWERLINK_V2.NetworkInterface and has a property named NetworkInterface, which would
        /// make the bare name ambiguous.
        /// </summary>
        private readonly System.Net.NetworkInformation.NetworkInterface m_windowsNetworkInterface;

        public EplNetworkDescriptor(openPOWERLINK_V2.NetworkInterface networkInterface, System.Net.NetworkInformation.NetworkInterface windowsNetworkInterface)
        {
            // Both arguments are dereferenced, so neither may be null. NetName and
            // PhysicalHardwareName come from the stack's interface, and HardWareName comes from
            // the OS description.
            NetworkInterface = networkInterface;
            m_windowsNetworkInterface = windowsNetworkInterface;
            NetName = networkInterface.Name;
            HardWareName = windowsNetworkInterface.Description;
            PhysicalHardwareName = networkInterface.Description;
            // BaudRate is set to 0, and HardWare and Hw are never assigned, so they stay 0.
            BaudRate = 0;
        }

        /// <summary>
        /// The adapter the POWERLINK stack opens.
        /// </summary>
        public openPOWERLINK_V2.NetworkInterface NetworkInterface { get; private set; }

        public override System.Net.NetworkInformation.NetworkInterface WindowsNetworkInterface
        {
            get { return m_windowsNetworkInterface; }
        }

        public override string NetName { get; protected set; }

        public override byte HardWare { get; protected set; }

        public override byte Hw { get; protected set; }

        public override string HardWareName { get; protected set; }

        public override UInt32 BaudRate { get; protected set; }

        public override string PhysicalHardwareName { get; protected set; }

        public override string ToString()
        {
            return HardWareName;
        }
    }
}
