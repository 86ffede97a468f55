/*
 * Enumerations shared by the curve editor: element kinds, the mode a curve window is in, display
 * units, and segment, node and block kinds. Several members carry EnumDisplayNameAttribute strings
 * that give readable names in place of the identifiers. Members without explicit values count up
 * from zero in declaration order, so inserting one shifts every later value.
 */
namespace Dorrevia.Toolbox.CurveEditor2
{
    public enum enumElementType
    {
        Curve,
        Node,
        Segment,
        Action,
        ExitCondition,
        Block
    }

    /// <summary>
    /// None is 0, the default for an unset field. The ten block modes keep enumBlockType's order
    /// but sit at 5 to 14 rather than 0 to 9, so CreatingInitBlock (5) and InitBlock (0) differ and
    /// a plain cast does not map between them.
    /// </summary>
    public enum enumCurrentCurveWindowAction
    {
        None,
        CreatingGuideNode,
        CreatingTimeNode,
        CreatingGuideSegment,
        CreatingTimeSegment,
        CreatingInitBlock,
        CreatingStandstillBlock,
        CreatingRelativePositioningBlock,
        CreatingAbsolutePositioningBlock,
        CreatingConstantSpeedBlock,
        CreatingConstantGearBlock,
        CreatingStaticAlignmentBlock,
        CreatingDynamicAlignmentBlock,
        CreatingMarkAlignmentBlock,
        CreatingPatternAlignmentBlock,
        MarqueeZoom,

    }

    /// <summary>
    /// Numbered explicitly 0 to 4 with none at 0. AccelerationDisplay and VelocityDisplay use the
    /// same numbering, so a number selects the matching unit family in each, for example 1 gives
    /// rpm, rpms and rpmss.
    /// </summary>
    public enum JerkDisplay
    {
        none = 0,
        rpmss = 1,
        rpsss = 2,
        radsss = 3,
        udusss = 4
    }

    /// <summary>
    /// The two P2 members are alternative kinds of second-point input.
    /// </summary>
    public enum enumCreationMode
    {
        None,
        P1, // first point given
        P2_GivenPos, // second point given with position and velocity
        P2_GivenAcc  // second point given with acceleration and velocity
    }

    public enum AccelerationDisplay
    {
        none = 0,
        rpms = 1,
        rpss = 2,
        radss = 3,
        uduss = 4
    }

    public enum VelocityDisplay
    {
        none = 0,
        rpm = 1,
        rps = 2,
        rads = 3,
        udus = 4
    }

    /// <summary>
    /// Position has no none member, so the default 0 means deg rather than no selection.
    /// </summary>
    public enum PositionDisplay
    {
        deg = 0,
        rev = 1,
        udu = 2

    }

    /// <summary>
    /// TimeSegment gives the attribute a second name alongside its first, as several members below
    /// also do.
    /// </summary>
    public enum enumSegmentType
    {
        [EnumDisplayNameAttribute("Guide segment")] GuideSegment,
        [EnumDisplayNameAttribute("Time segment", "Event segment")] TimeSegment
    }

    public enum enumGuideSegmentType
    {
        [EnumDisplayNameAttribute("Angle segment", "Move distance segment")] AngleSegment,
        [EnumDisplayNameAttribute("Container segment", "Event segment container")] ContainerSegment,
        [EnumDisplayNameAttribute("Flying stop segment")] FlyingStopSegment,
        [EnumDisplayNameAttribute("Guide poly")] GuidePoly,
        [EnumDisplayNameAttribute("Return segment")] ReturnSegment
    }
    public enum enumTimeSegmentType
    {
        [EnumDisplayNameAttribute("Time poly", "Time poly")] TimePoly,
        [EnumDisplayNameAttribute("", "Velocity segment")] VelocitySegment,
        [EnumDisplayNameAttribute("", "Torque segment")] TorqueSegment,
        [EnumDisplayNameAttribute("", "Sync segment")] SyncSegment,
        [EnumDisplayNameAttribute("", "PWM off segment")] PwmOffSegment,
        [EnumDisplayNameAttribute("", "Friction segment")] FrictionSegment,
        /// <summary>
        /// EditorBrowsable Never hides this member from IntelliSense, but it stays an assignable
        /// value, 6 here and 7 for RectangleMarkSegment.
        /// </summary>
        [EnumDisplayNameAttribute("Pattern search segment", ""), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.Browsable(false)] PatternSearchSegment,
        [EnumDisplayNameAttribute("Rectangle mark segment", ""), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.Browsable(false)] RectangleMarkSegment
    }

    public enum enumNodeType
    {
        [EnumDisplayNameAttribute("Guide node")] GuideNode,
        [EnumDisplayNameAttribute("Time node", "Event node")] TimeNode,
    }

    public enum enumStartingNodeState
    {
        NoStartingNode,
        IsStartingNode,
        Released
    }

    public enum enumBlockType
    {
        [EnumDisplayNameAttribute("Init block")] InitBlock,
        [EnumDisplayNameAttribute("Standstill block")] StandstillBlock,
        [EnumDisplayNameAttribute("Relative positioning block")] RelativePositioningBlock,
        [EnumDisplayNameAttribute("Absolute positioning block")] AbsolutePositioningBlock,
        [EnumDisplayNameAttribute("Constant speed block")] ConstantSpeedBlock,
        [EnumDisplayNameAttribute("Constant gear block")] ConstantGearBlock,
        [EnumDisplayNameAttribute("Static alignment block")] StaticAlignmentBlock,
        [EnumDisplayNameAttribute("Dynamic alignment block")] DynamicAlignmentBlock,
        [EnumDisplayNameAttribute("Mark alignment block")] MarkAlignmentBlock,
        [EnumDisplayNameAttribute("Pattern alignment block")] PatternAlignmentBlock
    }

    /// <summary>
    /// The values are distinct bits 0x01 and 0x02 with nothing at 0, so a default-initialized field
    /// holds a value that names no member.
    /// </summary>
    public enum enumSourceType
    {
        analogInput = 0x01,
        digitalInput = 0x02
    }

    /// <summary>
    /// Each value equals the digit in its name, from P0 at 0 to P5 at 5.
    /// </summary>
    public enum enumPolyOrder
    {
        P0,
        P1,
        P2,
        P3,
        P4,
        P5
    }

    /// <summary>
    /// All is plain value 4, not a flag combination of the four quantities.
    /// </summary>
    public enum enumYAxisQuantity
    {
        Position,
        Speed,
        Acceleration,
        Jerk,
        All
    }

    /// <summary>
    /// How a dragged segment moves its nodes: not at all, only its end node, or both nodes.
    /// </summary>
    public enum AdvancedCamDragType
    {
        none,
        end,
        both
    }
}
