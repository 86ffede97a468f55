/*
 * Describes one EtherCAT adapter by pairing the DDEI interface with the matching operating system
 * interface, and copies their names into the base descriptor's properties at construction.
 */
using System;
using System.Net.NetworkInformation;
using Dorrevia.Toolbox.DDEI;

namespace Dorrevia.Toolbox.BusinessLogic.EC
{
    /// <summary>
    /// An EtherCAT network: the DDEI adapter and the operating system's interface it runs on.
    /// </summary>
    public class EtherCatNetworkDescriptor : EthernetNetworkDescriptor
    {
        private readonly NetworkInterface m_windowsNetworkInterface;

        public EtherCatNetworkDescriptor(DDEINetworkInterface ddeiInterface, NetworkInterface windowsNetworkInterface)
        {
            // Both arguments are dereferenced here, so neither may be null. NetName and
            // PhysicalHardwareName come from the DDEI side, and HardWareName comes from the OS
            // description.
            DDEIInterface = ddeiInterface;
            m_windowsNetworkInterface = windowsNetworkInterface;
            NetName = ddeiInterface.Name;
            HardWareName = windowsNetworkInterface.Description;
            PhysicalHardwareName = ddeiInterface.Description;
            // BaudRate is set to 0, and HardWare and Hw keep their default 0 because nothing here
            // assigns them.
            BaudRate = 0;
        }

        /// <summary>
        /// The adapter DDEI initialises.
        /// </summary>
        public DDEINetworkInterface DDEIInterface { get; private set; }

        public override NetworkInterface WindowsNetworkInterface
        {
            get { return m_windowsNetworkInterface; }
        }

        public override string NetName { get; protected set; }

        public override byte HardWare { get; protected set; }

        public override byte Hw { get; protected set; }

        public override string HardWareName { get; protected set; }

        public override UInt32 BaudRate { get; protected set; }

        public override string PhysicalHardwareName { get; protected set; }

        /// <summary>
        /// Returns the OS description, not the DDEI name.
        /// </summary>
        public override string ToString()
        {
            return HardWareName;
        }
    }
}
