/*
 * Adds a subsampling rate and a check length to a sensor alignment block.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IPatternAlignmentBlock : ISensorAlignmentBlock, IConstantSpeedBlock, IBlock
    {
        enumSubsamplingRate SubSample { get; set; }
        ushort CheckLength { get; set; }
    }
}
