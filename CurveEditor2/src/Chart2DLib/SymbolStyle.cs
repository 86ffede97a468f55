/*
 * Describes and draws the marker at each point of a chart series. The symbol kind is an enum
 * nested in the enumSymbolStyle holder class. SymbolStyle stores the kind, size, border color and
 * fill color, and DrawSymbol turns them into GDI+ calls centred on a pixel position. Guide node
 * kinds are drawn as squares, time node kinds as circles, Cross as an X and None as nothing.
 */
using System.Drawing;

namespace Chart2DLib
{
    /// <summary>
    /// Only a holder for SymbolTypeEnum, so the enum is always written as
    /// enumSymbolStyle.SymbolTypeEnum.
    /// </summary>
    public class enumSymbolStyle
    {
        /// <summary>
        /// The symbol drawn at each point; the node kinds also tell the hit test which element a
        /// series stands for.
        /// </summary>
        public enum SymbolTypeEnum
        {
            /// <summary>
            /// DrawSymbol has no case for this kind, so a series with it shows no marker.
            /// </summary>
            None,
            Cross,
            GuideNode,
            TimeNode,
            CamGuideNode,
            CamTimeNode
        }
    }

    /// <summary>
    /// How the points of a series are marked.
    /// </summary>
    public class SymbolStyle
    {
        /// <summary>
        /// None by default, so a new style draws no marker until a kind is set.
        /// </summary>
        private enumSymbolStyle.SymbolTypeEnum m_SymbolType = enumSymbolStyle.SymbolTypeEnum.None;
        /// <summary>
        /// Width and height of the symbol's square bounds, in pixels.
        /// </summary>
        private float m_SymbolSize = 8.0f;
        private Color m_BorderColor = Color.Black;
        private Color m_FillColor = Color.White;

        public enumSymbolStyle.SymbolTypeEnum SymbolType
        {
            get { return m_SymbolType; }
            set { m_SymbolType = value; }
        }

        public float SymbolSize
        {
            get { return m_SymbolSize; }
            set { m_SymbolSize = value; }
        }

        public Color BorderColor
        {
            get { return m_BorderColor; }
            set { m_BorderColor = value; }
        }

        public Color FillColor
        {
            get { return m_FillColor; }
            set { m_FillColor = value; }
        }

        /// <summary>
        /// Draws the symbol centred on pt (pixels).
        /// </summary>
        public void DrawSymbol(Graphics g, PointF pt)
        {
            // The bounds are centred on pt: a size of 8 at (100, 50) gives a rectangle from (96,
            // 46) to (104, 54).
            float half = m_SymbolSize / 2.0f;
            RectangleF rect = new RectangleF(pt.X - half, pt.Y - half, m_SymbolSize, m_SymbolSize);
            // A pen and brush are created for each call and disposed when it ends; a Pen made from
            // a color alone has width 1.
            using (Pen pen = new Pen(m_BorderColor))
            using (Brush brush = new SolidBrush(m_FillColor))
            {
                switch (m_SymbolType)
                {
                    case enumSymbolStyle.SymbolTypeEnum.Cross:
                        g.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Bottom);
                        g.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Top);
                        break;
                    case enumSymbolStyle.SymbolTypeEnum.GuideNode:
                    case enumSymbolStyle.SymbolTypeEnum.CamGuideNode:
                        // The fill is drawn before the border, so the border stays on top of it.
                        g.FillRectangle(brush, rect);
                        // Graphics.DrawRectangle has no RectangleF overload, so the float bounds
                        // are passed as four separate values.
                        g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                        break;
                    case enumSymbolStyle.SymbolTypeEnum.TimeNode:
                    case enumSymbolStyle.SymbolTypeEnum.CamTimeNode:
                        g.FillEllipse(brush, rect);
                        g.DrawEllipse(pen, rect);
                        break;
                }
            }
        }
    }
}
