/*
 * Defines a curve operation contract exposing only a read-only 16-bit control code.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    public interface ICurveOperation
    {
        ushort ControlCode { get; }
    }
}
