using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// CAN network descriptor implementation.
    /// </summary>
    class CanNetworkDescriptor : INetworkDescriptor
    {
        #region properties
        /// <summary>
        /// Native CAN network descriptor.
        /// </summary>
        public CANopen.CCANBus.NetDescriptor CanNetDescriptor { get; private set; }
        #endregion

        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="canNetDescr">native CAN network descriptor</param>
        public CanNetworkDescriptor(CANopen.CCANBus.NetDescriptor canNetDescr)
        {
            // The native descriptor is kept as given and every property reads it on each access,
            // so later changes to its fields, such as the physical hardware name filled in after
            // driver initialization, show up here without copying.
            CanNetDescriptor = canNetDescr;
        }
        #endregion

        #region public members
        /// <summary>
        /// Name of the CAN network.
        /// </summary>
        public string NetName { get { return CanNetDescriptor.m_NetName; } }

        /// <summary>
        /// Type of CAN hardware.
        /// </summary>
        public byte HardWare { get { return CanNetDescriptor.m_hHardWare; } }

        /// <summary>
        /// Type of hardware command (like read baud rate).
        /// </summary>
        public byte Hw { get { return CanNetDescriptor.m_hHw; } }

        /// <summary>
        /// Name of CAN hardware (for example kvaser 1).
        /// </summary>
        public string HardWareName { get { return CanNetDescriptor.m_HardWareName; } }

        /// <summary>
        /// CAN network baud rate.
        /// </summary>
        public uint BaudRate { get { return CanNetDescriptor.m_Baud; } }

        /// <summary>
        /// Physical name of CAN hardware (<see cref="HardWareName"/>).
        /// It is available after CAN driver is initialized.
        /// </summary>
        public string PhysicalHardwareName { get { return CanNetDescriptor.m_PhysicalHardWareName; } }
        #endregion
    }
}
