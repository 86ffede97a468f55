/*
 * Option sets for cam control: the actions and exit conditions of advanced cam segments, control
 * word actions and direction choices. Every member carries a display text through
 * DescriptionAttribute, readable at runtime by reflection.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Values run 0 to 6 in declaration order, and every description starts with "Action:".
    /// </summary>
    public enum AdvancedCamActionType
    {
        [Description("Action: Change set of control parameters")]
        ChangeCtrlParamSet = 0,
        [Description("Action: Select set of control parameters")]
        SelectCtrlParamSet = 1,
        [Description("Action: Set/reset digital output")]
        SetDigitalOut = 2,
        [Description("Action: Rounding compensation")]
        RoundingCompensation = 3,
        [Description("Action: Log value")]
        LogValue = 4,
        [Description("Action: Digital input counter")]
        DigitalInCounter = 5,
        [Description("Action: Set follow segment")]
        SetFollowSegment = 6
    }

    /// <summary>
    /// Exit conditions are numbered 0 to 7; every description starts with "Exit:", so texts from
    /// this enum and AdvancedCamActionType differ by prefix.
    /// </summary>
    public enum AdvancedCamExitType
    {
        [Description("Exit: Rectangle Mark Detection")]
        RectangleMarkDetection = 0,
        [Description("Exit: Pattern Detection")]
        PatternDetection = 1,
        [Description("Exit: Check Digital Input Event")]
        CheckDigitalInputEvent = 2,
        [Description("Exit: Counter Exceeds Limit")]
        CounterExceedsLimits = 3,
        [Description("Exit: Check Analogue Input Event")]
        CheckAnalogueInputEvent = 4,
        [Description("Exit: Velocity Below Limit")]
        VelocityBelowLimit = 5,
        [Description("Exit: Torque Below or Above Limit")]
        TorqueBelowOrAboveLimit = 6,
        [Description("Exit: Distance Above Limit")]
        DistanceAboveLimit = 7
    }

    /// <summary>
    /// None is 0 and its description marks it reserved; the actions proper run 1 to 5.
    /// </summary>
    public enum CamControlWordAction
    {
        [Description("reserved")]
        None = 0,
        [Description("Rotation stop")]
        RotationStop = 1,
        [Description("Segment parameter during runtime")]
        SegmentParamDuringRuntime = 2,
        [Description("Set follow segment")]
        SetFollowSegment = 3,
        [Description("Node signalling status (leads to a status information with status code 0x0005)")]
        NodeSignalingStatus = 4,
        [Description("Go to set point (while guide value velocity is 0)")]
        GoToSetPoint = 5
    }

    /// <summary>
    /// NormalMovement is 0 and so the value of an unset option; ShortestWay is 3, between the
    /// one-direction options and LastDirection.
    /// </summary>
    public enum CamDirectionOptionCode
    {
        [Description("Normal")]
        NormalMovement = 0,
        [Description("Negative only")]
        NegativeOnly = 1,
        [Description("Positive only")]
        PositiveOnly = 2,
        [Description("Optimized (shortest way)")]
        ShortestWay = 3,
        [Description("Last direction")]
        LastDirection = 4
    }
}
