/*
 * Describes a constant gear block by its acceleration guide angle and its constant plate and guide
 * angles, given in degrees or revolutions.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IConstantGearBlock : IBlock
    {
        double AccGuideAngleDeg { get; set; }
        double AccGuideAngleRev { get; set; }
        double ConstPlateAngleDeg { get; set; }
        double ConstPlateAngleRev { get; set; }
        double ConstGuideAngleRev { get; set; }
    }
}
