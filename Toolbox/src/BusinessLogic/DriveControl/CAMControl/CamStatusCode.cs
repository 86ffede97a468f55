/*
 * Defines the status codes reported during CAM execution, each a ushort with a Description for
 * display. They cover alignment results, following errors, passed nodes, bad segment or node
 * parameters, angle indications and forced time exits.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// None (0) is the default value. Values 0x0001 and 0x0003 have no member, so a raw value cast
    /// to this enum may be undefined.
    /// </summary>
    public enum CamStatusCode : ushort
    {
        [Description("Reserved")]
        None = 0x0000,
        [Description("Result of dynamic alignment")]
        ResultOfDynamicAlignment = 0x0002,
        [Description("Following error")]
        FollowingError = 0x0004,
        [Description("Node or DataPoint passed")]
        NodePassed = 0x0005,
        [Description("Bad parameter sent to a segment or segment does not exist")]
        BadParameterSegment = 0x0006,
        [Description("Bad parameter sent: Error when setting following segment of a node (node or segment not valid)")]
        BadParameterFollowingNode = 0x0007,
        [Description("Bad parameter sent to a node or nodes does not exist")]
        BadParameterNode = 0x0008,
        [Description("Correction angle indication")]
        CorrectionAngleIndication = 0x0009,
        [Description("Flying stop angle indication")]
        FlyingStopAngleIndication = 0x000A,
        [Description("Forced Time-exit; ContainerSegment too short")]
        ForcedTimeExit = 0x000B,
    }
}
