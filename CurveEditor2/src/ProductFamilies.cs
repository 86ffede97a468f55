namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Product family codes (ApplicationTypes.ProductFamily) that decide which curves a drive
    /// runs: family 0 drives run ISD 410 curves, families from ISD on run the DDS CAM engine.
    /// </summary>
    internal enum ProductFamilies : byte
    {
        iPOS = 0,
        ISD = 3
    }
}
