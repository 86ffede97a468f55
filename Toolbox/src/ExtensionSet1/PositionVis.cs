/*
 * Draws a round dial with a pointer for a value in degrees, and repaints whenever Position is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    /// <summary>
    /// Shows an angular position as a pointer in a circle; 0 degrees points up and the angle grows
    /// clockwise. Values outside 0..360 are shown modulo one turn.
    /// </summary>
    public class PositionVis : UserControl
    {
        private double m_position;

        public PositionVis()
        {
            // Painting is double-buffered and done only in OnPaint, and a resize redraws
            // everything so the circle follows the new size.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// The position in degrees.
        /// </summary>
        [DefaultValue(0D)]
        public double Position
        {
            get { return m_position; }
            set
            {
                m_position = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Leaves 2 pixels of margin on each side: a 100 by 60 client gives a diameter of 56,
            // placed at (22, 2).
            int diameter = Math.Min(ClientSize.Width, ClientSize.Height) - 4;
            if (diameter <= 0)
                { return; }

            Rectangle circle = new Rectangle((ClientSize.Width - diameter) / 2, (ClientSize.Height - diameter) / 2, diameter, diameter);
            PointF centre = new PointF(circle.X + diameter / 2f, circle.Y + diameter / 2f);

            g.FillEllipse(SystemBrushes.Window, circle);
            g.DrawEllipse(Pens.DarkGray, circle);

            // The C# % operator keeps the sign: -90 stays -90 and points left like 270, while 450
            // becomes 90 and points right.
            double angle = (m_position % 360.0) * Math.PI / 180.0;
            // Stops 4 pixels short of the outline so the tip stays inside the circle.
            float radius = diameter / 2f - 4f;
            // Screen y grows downward, so the cosine is subtracted: 0 degrees points up and 90
            // points right.
            PointF tip = new PointF(centre.X + (float)(Math.Sin(angle) * radius), centre.Y - (float)(Math.Cos(angle) * radius));

            using (Pen pointer = new Pen(Color.DarkBlue, 2.5f))
            {
                g.DrawLine(pointer, centre, tip);
            }
            g.FillEllipse(Brushes.DarkBlue, centre.X - 3f, centre.Y - 3f, 6f, 6f);
        }
    }
}
