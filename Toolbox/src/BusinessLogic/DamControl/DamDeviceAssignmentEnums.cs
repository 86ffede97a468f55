/*
 * Status codes and states reported by device ID assignment, both stored as uint values.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DamControl
{
    /// <summary>
    /// Codes 0 to 11 are consecutive, then GenericFailure jumps to 100; casting any other uint
    /// yields an unnamed value.
    /// </summary>
    public enum DamDeviceAssignmentErrorCode : uint
    {
        NoError = 0,
        InvalidNmtState = 1,
        InvalidCommand = 2,
        InvalidLine = 3,
        InvalidNodeId = 4,
        IdAssignmentFailed = 5,
        InvalidMacAddress = 6,
        InvalidSwVersion = 7,
        InvalidNodeIndex = 8,
        IncompleteAssignment = 9,
        NoDeviceFound = 10,
        InternalFailure = 11,
        GenericFailure = 100
    }

    /// <summary>
    /// Undefined is 10, leaving 6 to 9 unused. Idle is 0, so it is also the value of an unset
    /// state.
    /// </summary>
    public enum DamDeviceAssignmentState : uint
    {
        [Description("Idle state, new commands can be issued")]
        Idle = 0,
        [Description("Automatic assignment state, device is currently processing an automatic ID assignment command.")]
        AutomaticAssignment = 1,
        [Description("Manual assignment state, device is currently processing a manual ID assignment command.")]
        ManualAssignment = 2,
        [Description("Aborting state, device is processing an abort request.")]
        Aborting = 3,
        [Description("Error state, an error occurred")]
        Error = 4,
        [Description("Done state, device have completed the operation without error")]
        Done = 5,
        [Description("Undefined state: the current DAM Assignment state cannot be determined")]
        Undefined = 10
    }
}
