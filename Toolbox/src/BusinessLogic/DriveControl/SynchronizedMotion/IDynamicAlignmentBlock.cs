/*
 * Adds a segment ID to an alignment block.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IDynamicAlignmentBlock : IAlignmentBlock, IBlock
    {
        ushort SegmentID { get; set; }
    }
}
