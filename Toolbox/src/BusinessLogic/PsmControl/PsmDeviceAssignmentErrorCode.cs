namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    /// <summary>
    /// Describes the error codes used for PSM network device manual assigment.
    /// </summary>
    public enum PsmDeviceAssignmentErrorCode : uint
    {
        /// <summary>
        /// ID assigned successfully.
        /// </summary>
        NoError = 0x00000000,

        /// <summary>
        /// Command issued when not in PreOperational state
        /// </summary>
        InvalidNmtState = (uint)(0x00000001),

        /// <summary>
        /// Command issued when device was busy
        /// </summary>
        InvalidCommand = (uint)(0x00000002),

        /// <summary>
        /// Invalid value in the line parameter
        /// </summary>
        InvalidLine = (uint)(0x00000003),

        /// <summary>
        /// Invalid value in the node parameter
        /// </summary>
        InvalidNodeId = (uint)(0x00000004),

        /// <summary>
        /// The device does not allow issuing new ID
        /// </summary>
        IdAssignmentFailed = (uint)(0x00000005),

        /// <summary>
        /// Invalid value in the MACAddr parameter
        /// </summary>
        InvalidMacAddress = (uint)(0x00000006),

        /// <summary>
        /// Invalid value in the SwVersion parameter
        /// </summary>
        InvalidSwVersion = (uint)(0x00000007),
                
        /// <summary>
        /// Invalid value in the NodeIndex parameter
        /// </summary>
        InvalidNodeIndex = (uint)(0x00000008),

        /// <summary>
        /// more than one drive in Addressing state.
        /// </summary>
        IncompleteAssignment = (uint)(0x00000009),

        /// <summary>
        /// No device found
        /// </summary>
        NoDeviceFound = (uint)(0x0000000A),

        /// <summary>
        /// Outstanding nodes found - prior assigning ID to devices, attach the devices to the network!
        /// </summary>
        InternalFailure = (uint)(0x0000000B),

        /// <summary>
        /// Generic failure
        /// </summary>
        GenericFailure = 0x64,
    }
}
