/*
 * Describes a constant speed block as ushort acceleration and deceleration times placed around a
 * constant plate angle and a constant plate speed.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IConstantSpeedBlock : IBlock
    {
        ushort AccTime { get; set; }

        double ConstPlateAngleDeg { get; set; }
        double ConstPlateAngleRev { get; set; }

        double ConstPlateSpeedRps { get; set; }

        ushort DecTime { get; set; }
    }
}
