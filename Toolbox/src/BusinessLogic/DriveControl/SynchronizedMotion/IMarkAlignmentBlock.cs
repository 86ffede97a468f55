/*
 * Adds a sensor type and a minimum and maximum length to a sensor alignment block that runs at
 * constant speed.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IMarkAlignmentBlock : ISensorAlignmentBlock, IConstantSpeedBlock, IBlock
    {
        ushort SensorType { get; set; }
        ushort MinLength { get; set; }
        ushort MaxLength { get; set; }
    }
}
