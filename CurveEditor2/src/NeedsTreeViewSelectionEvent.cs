/*
 * Delegate signature passing an Element and a Windows Forms GridItem.
 */
namespace Dorrevia.Toolbox.CurveEditor2
{
    using Dorrevia.Toolbox.CurveEditor2.Elements;
    using System.Windows.Forms;

    public delegate void NeedsTreeViewSelectionEvent(Element element, GridItem item);
}
