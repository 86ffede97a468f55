/*
 * Adds start and end plate angles to a positioning block, each given both in degrees and in
 * revolutions.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IAbsolutePositioningBlock : IPositioningBlock
    {
        double StartPlateAngleDeg { get; set; }
        double StartPlateAngleRev { get; set; }

        double EndPlateAngleDeg { get; set; }
        double EndPlateAngleRev { get; set; }
    }
}
