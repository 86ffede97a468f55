/*
 * Names curve formats by numeric code. Unknown is 0, and the three 510 profile variants use 510 to
 * 512.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public enum IsdCurveType
    {
        Unknown = 0,
        Isd410Curve = 410,
        Isd510BasicCamProfile = 511,
        Isd510LabelingCamProfile = 512,
        Isd510AdvancedCamProfile = 510,
    }
}
