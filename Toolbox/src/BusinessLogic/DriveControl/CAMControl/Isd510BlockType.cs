/*
 * Lists the ten block kinds that IBlock.BlockType reports. Values are implicit, so InitBlock is 0
 * and reordering members changes each member's number.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public enum Isd510BlockType
    {
        InitBlock,
        StandstillBlock,
        RelativePositioningBlock,
        AbsolutePositioningBlock,
        ConstantSpeedBlock,
        ConstantGearBlock,
        StaticAlignmentBlock,
        DynamicAlignmentBlock,
        MarkAlignmentBlock,
        PatternAlignmentBlock,
    }
}
