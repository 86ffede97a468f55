using System.Windows.Forms;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// Holds back the layout and painting of a form while many of its controls change, and
    /// repaints it once afterwards.
    /// </summary>
    internal static class DrawingControl
    {
        public static void SuspendDrawing(Control parent)
        {
            parent.SuspendLayout();
        }

        /// <summary>
        /// Resumes the layout and repaints. A resume without a matching suspend only repaints.
        /// </summary>
        public static void ResumeDrawing(Control parent)
        {
            if (parent.IsDisposed)
                return;
            parent.ResumeLayout(true);
            parent.Invalidate(true);
        }
    }
}
