/*
 * Describes the initial block by its end plate angle, its partition and its revolution count.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IInitBlock : IBlock
    {
        double EndPlateAngleRev { get; set; }
        byte Partition { get; set; }
        ushort Revolutions { get; set; }
    }
}
