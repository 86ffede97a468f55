/*
 * A TreeView that draws each node's text itself, filling the selected node with system highlight
 * colours whether or not the tree has focus.
 */
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    public class MyTreeView : TreeView
    {
        public MyTreeView()
        {
            // OwnerDrawText hands only the text part to OnDrawNode; lines, buttons and images are
            // still drawn by the control.
            this.DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Node font and colour fall back to the tree's own when unset.
            var font = e.Node.NodeFont ?? e.Node.TreeView.Font;
            var fore = e.Node.ForeColor;
            if (fore == System.Drawing.Color.Empty)
            {
                fore = e.Node.TreeView.ForeColor;
            }
            // base.OnDrawNode is not called, so DrawNode event handlers are not raised.
            if (e.Node == e.Node.TreeView.SelectedNode)
            {
                fore = System.Drawing.SystemColors.HighlightText;
                e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, e.Bounds);
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, fore, System.Drawing.SystemColors.Highlight);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, fore, TextFormatFlags.Default);
            }
            else
            {
                e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Window, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, fore, TextFormatFlags.Default);
            }

        }
    }
}
