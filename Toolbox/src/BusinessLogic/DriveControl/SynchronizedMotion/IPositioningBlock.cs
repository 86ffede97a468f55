/*
 * Adds start and end velocity and acceleration to a block used for positioning moves.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IPositioningBlock : IBlock
    {
        double StartVel { get; set; }
        double EndVel { get; set; }

        double StartAcc { get; set; }
        double EndAcc { get; set; }
    }
}
