/*
 * Adds start and end velocity and acceleration to a block used for alignment moves.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IAlignmentBlock : IBlock
    {
        double StartVel { get; set; }
        double EndVel { get; set; }

        double StartAcc { get; set; }
        double EndAcc { get; set; }
    }
}
