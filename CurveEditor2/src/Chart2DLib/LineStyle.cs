/*
 * Holds the pen settings for one chart series line: dash pattern, color, thickness and whether it
 * is drawn. The defaults give a visible, solid, black line of thickness 1. The class only stores
 * these values; the drawing code reads them.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Chart2DLib
{
    /// <summary>
    /// How the lines between the points of a series are drawn.
    /// </summary>
    public class LineStyle
    {
        private DashStyle m_Pattern = DashStyle.Solid;
        private Color m_LineColor = Color.Black;
        private float m_Thickness = 1.0f;
        /// <summary>
        /// Visibility is kept apart from the other settings, so hiding a line and showing it again
        /// brings back the same pattern, color and thickness.
        /// </summary>
        private bool m_IsVisible = true;

        public DashStyle Pattern
        {
            get { return m_Pattern; }
            set { m_Pattern = value; }
        }

        public Color LineColor
        {
            get { return m_LineColor; }
            set { m_LineColor = value; }
        }

        public float Thickness
        {
            get { return m_Thickness; }
            set { m_Thickness = value; }
        }

        public bool IsVisible
        {
            get { return m_IsVisible; }
            set { m_IsVisible = value; }
        }
    }
}
