/*
 * Abstract base with no state of its own. Derived classes supply the underlying NetworkInterface
 * and each descriptor member declared here, and only they can change those values, through
 * protected setters.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public abstract class EthernetNetworkDescriptor : MarshalByRefObject, INetworkDescriptor
    {
        #region Private members

        #endregion

        #region Public class properties

        /// <summary>
        /// The System.Net.NetworkInformation object that the derived descriptor wraps.
        /// </summary>
        public abstract NetworkInterface WindowsNetworkInterface { get; }
        #endregion

        #region Public class methods

        #endregion

        #region INetworkDescriptor Members

        public abstract string NetName { get; protected set; }

        public abstract byte HardWare { get; protected set; }

        public abstract byte Hw { get; protected set; }

        public abstract string HardWareName { get; protected set; }

        public abstract UInt32 BaudRate { get; protected set; }

        public abstract string PhysicalHardwareName { get; protected set; }
        #endregion
    }
}
