/*
 * Adds an input number and a float threshold to a constant speed block.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface ISensorAlignmentBlock : IConstantSpeedBlock, IBlock
    {
        ushort Input { get; set; }
        float Threshold { get; set; }
    }
}
