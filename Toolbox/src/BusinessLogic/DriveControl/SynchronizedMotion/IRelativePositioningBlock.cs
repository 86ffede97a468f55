/*
 * Adds a plate angle, in degrees or in revolutions, to a positioning block.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IRelativePositioningBlock : IPositioningBlock, IBlock
    {
        double PlateAngleDeg { get; set; }
        double PlateAngleRev { get; set; }
    }

}
