/*
 * Separates standard curves from UDU curves; Standard is 0.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public enum IsdCurveSubType
    {
        Standard,
        Udu
    }
}
