/*
 * Error codes for two add-node wizards, numbered upward from 0x500.
 */
namespace Dorrevia.Toolbox.CurveEditor2
{

    internal enum CamEditorErrors : uint
    {
        AddGuideNodeWiz = 0x500,
        AddCamGuideNodeWiz,
    }
}
