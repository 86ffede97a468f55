namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Body type of a DDS CAM profile as the editor shows it.
    /// </summary>
    public enum Isd510CamProfileType
    {
        None,
        Basic,
        Advanced,
        Labeling
    }

    /// <summary>
    /// Sub-type of a DDS CAM profile as the editor shows it.
    /// </summary>
    public enum Isd510CamProfileSubType
    {
        None,
        Standard,
        Udu
    }
}
