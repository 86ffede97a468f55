/*
 * Delegate signature for color-change handlers, carrying the sender and ColorChangeArgs.
 */
namespace Dorrevia.Toolbox.CurveEditor2
{
    using Dorrevia.Toolbox.CurveEditor2.Elements;
    using System.Windows.Forms;

    public delegate void ColorChangedHandler(object sender, ColorChangeArgs e);
}
