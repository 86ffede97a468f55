/*
 * Paints a line chart as a user control: the constructor turns on double-buffered painting and
 * creates both axes, set to 0..360, and the title, each given this control. OnPaint draws the
 * title, then the grid with its tick labels, then every series clipped to the plot area, and then
 * the border. Point2D and Point2DBack convert between data and pixel coordinates through PlotArea.
 * PlotArea follows ClientSize, so the same data point lands elsewhere after a resize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Chart2DLib
{
    /// <summary>
    /// A 2D line chart: a title, an X and a Y axis with grid and the series of its data
    /// collection, drawn in the plot area inside fixed margins.
    /// </summary>
    public class Chart2D : UserControl
    {
        /// <summary>
        /// The margins hold the labels: Y tick labels end 2 pixels left of the plot area, X tick
        /// labels start 2 pixels below it, and the title is drawn at y = 4 inside the top margin.
        /// </summary>
        private const int MARGIN_LEFT = 60;
        private const int MARGIN_RIGHT = 20;
        private const int MARGIN_TOP = 30;
        private const int MARGIN_BOTTOM = 30;

        private XAxis m_XAxis;
        private YAxis m_YAxis;
        private Title2D m_Title;
        private DataCollection m_DataCollection = new DataCollection();

        public Chart2D()
        {
            // ResizeRedraw repaints the whole control on every resize, which is needed because
            // PlotArea and every mapped point depend on ClientSize.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            m_XAxis = new XAxis(this);
            m_YAxis = new YAxis(this);
            m_XAxis.SetRange(0, 360);
            m_YAxis.SetRange(0, 360);
            m_Title = new Title2D(this);
        }

        [Category("Appearance")]
        public XAxis C2XAxis
        {
            get { return m_XAxis; }
        }

        [Category("Appearance")]
        public YAxis C2YAxis
        {
            get { return m_YAxis; }
        }

        [Category("Appearance")]
        public Title2D C2Title
        {
            get { return m_Title; }
        }

        [Browsable(false)]
        public DataCollection C2DataCollection
        {
            get { return m_DataCollection; }
        }

        /// <summary>
        /// The area inside the margins in which the data is drawn.
        /// </summary>
        [Browsable(false)]
        public Rectangle PlotArea
        {
            get
            {
                // Math.Max keeps both sizes at least 1, so Point2DBack never divides by zero. For
                // example, a 70 x 50 client gives a 1 x 1 area at (60, 30) instead of a negative
                // size.
                return new Rectangle(MARGIN_LEFT, MARGIN_TOP,
                    Math.Max(1, ClientSize.Width - MARGIN_LEFT - MARGIN_RIGHT),
                    Math.Max(1, ClientSize.Height - MARGIN_TOP - MARGIN_BOTTOM));
            }
        }

        /// <summary>
        /// Maps a data point to a pixel position of this control.
        /// </summary>
        public PointF Point2D(System.Windows.Point pt, XAxis xa, YAxis ya)
        {
            Rectangle area = PlotArea;
            double xRange = xa.UpperBound - xa.LowerBound;
            double yRange = ya.UpperBound - ya.LowerBound;
            // A zero axis range is replaced by 1 so nothing divides by zero. Example: Left 60,
            // Width 400, X range 0..360 and pt.X 90 give 60 + 90 * 400 / 360 = 160. Y is
            // subtracted from Bottom, so larger values are drawn higher.
            double x = area.Left + (pt.X - xa.LowerBound) * area.Width / (xRange == 0 ? 1 : xRange);
            double y = area.Bottom - (pt.Y - ya.LowerBound) * area.Height / (yRange == 0 ? 1 : yRange);
            // Clamping happens before the cast to float, so values that are huge or infinite
            // become ±1e6 instead.
            return new PointF((float)Clamp(x), (float)Clamp(y));
        }

        /// <summary>
        /// Maps a pixel position of this control back to data coordinates.
        /// </summary>
        public System.Windows.Point Point2DBack(Point pt, XAxis xa, YAxis ya)
        {
            Rectangle area = PlotArea;
            // This inverts Point2D. With a zero axis range every pixel maps back to LowerBound.
            double x = xa.LowerBound + (pt.X - area.Left) * (xa.UpperBound - xa.LowerBound) / area.Width;
            double y = ya.LowerBound + (area.Bottom - pt.Y) * (ya.UpperBound - ya.LowerBound) / area.Height;
            return new System.Windows.Point(x, y);
        }

        /// <summary>
        /// Keeps far-off points inside the range GDI+ can draw.
        /// </summary>
        private static double Clamp(double value)
        {
            return Math.Max(-1.0e6, Math.Min(1.0e6, value));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle area = PlotArea;

            DrawTitle(g);
            DrawGrid(g, area);

            // The clip is saved and restored so that only the series are cut to the area. The
            // border drawn afterwards covers the ends of lines clipped at the edge.
            Region oldClip = g.Clip;
            g.SetClip(area);
            foreach (DataSeries ds in m_DataCollection.DataSeries)
            {
                DrawSeries(g, ds);
            }
            g.Clip = oldClip;

            g.DrawRectangle(Pens.Black, area);
        }

        private void DrawTitle(Graphics g)
        {
            // A null or empty title draws nothing and leaves the top margin blank.
            if (string.IsNullOrEmpty(m_Title.Title))
            {
                return;
            }
            using (Brush brush = new SolidBrush(m_Title.TitleFontColor))
            {
                SizeF size = g.MeasureString(m_Title.Title, m_Title.TitleFont);
                // The title is centred on the whole control width, not on the plot area.
                g.DrawString(m_Title.Title, m_Title.TitleFont, brush, (ClientSize.Width - size.Width) / 2, 4);
            }
        }

        private void DrawGrid(Graphics g, Rectangle area)
        {
            using (Pen gridPen = new Pen(Color.LightGray))
            using (Font font = new Font("Arial", 7.5f))
            {
                gridPen.DashStyle = DashStyle.Dot;
                double xTick = m_XAxis.Tick;
                if (xTick > 0)
                {
                    // The first grid line falls on the smallest multiple of the tick that is at
                    // least LowerBound. For example, LowerBound 25 and tick 50 give ceiling(0.5) *
                    // 50 = 50, then 100, 150 and so on up to UpperBound. A tick of zero or less
                    // draws no lines and no labels.
                    for (double x = Math.Ceiling(m_XAxis.LowerBound / xTick) * xTick; x <= m_XAxis.UpperBound; x += xTick)
                    {
                        // Only p.X is used here, so the Y value passed in has no effect.
                        PointF p = Point2D(new System.Windows.Point(x, m_YAxis.LowerBound), m_XAxis, m_YAxis);
                        g.DrawLine(gridPen, p.X, area.Top, p.X, area.Bottom);
                        string label = x.ToString(m_XAxis.GetNumberFormatString(), CultureInfo.CurrentCulture);
                        SizeF size = g.MeasureString(label, font);
                        g.DrawString(label, font, Brushes.Black, p.X - size.Width / 2, area.Bottom + 2);
                    }
                }
                double yTick = m_YAxis.Tick;
                if (yTick > 0)
                {
                    for (double y = Math.Ceiling(m_YAxis.LowerBound / yTick) * yTick; y <= m_YAxis.UpperBound; y += yTick)
                    {
                        // Only p.Y is used here, so the X value passed in has no effect.
                        PointF p = Point2D(new System.Windows.Point(m_XAxis.LowerBound, y), m_XAxis, m_YAxis);
                        g.DrawLine(gridPen, area.Left, p.Y, area.Right, p.Y);
                        string label = y.ToString(m_YAxis.GetNumberFormatString(), CultureInfo.CurrentCulture);
                        SizeF size = g.MeasureString(label, font);
                        g.DrawString(label, font, Brushes.Black, area.Left - size.Width - 2, p.Y - size.Height / 2);
                    }
                }
            }
        }

        private void DrawSeries(Graphics g, DataSeries ds)
        {
            if (ds.PointList.Count == 0)
            {
                return;
            }
            PointF[] pts = new PointF[ds.PointList.Count];
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i] = Point2D(ds.PointList[i], m_XAxis, m_YAxis);
            }
            // A line needs two points, but symbols below are drawn even when the line is hidden or
            // the series has one point.
            if (ds.LineStyle.IsVisible && pts.Length > 1)
            {
                using (Pen pen = new Pen(ds.LineStyle.LineColor, ds.LineStyle.Thickness))
                {
                    pen.DashStyle = ds.LineStyle.Pattern;
                    // A cam is periodic in the guide value: where the next point lies left of the
                    // previous one the series wrapped past the end of the range, and the line is
                    // broken there instead of being drawn back across the chart.
                    int start = 0;
                    // The loop runs up to Count so that the last run is drawn when i reaches the
                    // end. Example: X values 300, 340, 10, 50 close the run [0, 2) at i = 2,
                    // because 10 < 340, and the run [2, 4) at i = 4. A run of one point gets no
                    // line.
                    for (int i = 1; i <= ds.PointList.Count; i++)
                    {
                        if (i == ds.PointList.Count || ds.PointList[i].X < ds.PointList[i - 1].X)
                        {
                            if (i - start > 1)
                            {
                                PointF[] run = new PointF[i - start];
                                Array.Copy(pts, start, run, 0, run.Length);
                                g.DrawLines(pen, run);
                            }
                            start = i;
                        }
                    }
                }
            }
            // Symbols use the clamped pixel positions and are still inside the clip set in
            // OnPaint, so symbols outside the plot area are cut off.
            if (ds.SymbolStyle.SymbolType != enumSymbolStyle.SymbolTypeEnum.None)
            {
                foreach (PointF p in pts)
                {
                    ds.SymbolStyle.DrawSymbol(g, p);
                }
            }
        }
    }
}
