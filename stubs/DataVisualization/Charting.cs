// Stand-in for the chart control of System.Windows.Forms.DataVisualization (namespace
// System.Windows.Forms.DataVisualization.Charting). Mono ships that assembly only as an unfinished
// shell: adding a chart area or a data point throws NotImplementedException, so no chart can be
// built with it. This stand-in holds the members the Scope (ScopePrototype) uses, with plain rendering of chart
// areas, grids, fast-line and step-line series and line annotations, axis zoom, marker dragging and
// range selection. Written from the Scope's calls; the Digital CAM Switch (DigitalCamSwitch) and the frequency
// response tool (ControlLoopOptimization) add AxisX2, LabelStyle.Format, DataPoint.Tag and Series.BorderWidth (line width).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace System.Windows.Forms.DataVisualization.Charting
{
    #region Enumerations

    public enum SeriesChartType
    {
        Point = 0,
        FastPoint = 1,
        Line = 3,
        StepLine = 5,
        FastLine = 6
    }

    public enum ChartDashStyle
    {
        NotSet = 0,
        Dash = 1,
        DashDot = 2,
        DashDotDot = 3,
        Dot = 4,
        Solid = 5
    }

    public enum GradientStyle
    {
        None = 0,
        LeftRight = 1,
        TopBottom = 2
    }

    [Flags]
    public enum LabelAutoFitStyles
    {
        None = 0,
        IncreaseFont = 1,
        DecreaseFont = 2,
        WordWrap = 64
    }

    public enum DateTimeIntervalType
    {
        Auto = 0,
        Number = 1
    }

    [Flags]
    public enum AreaAlignmentOrientations
    {
        None = 0,
        Vertical = 1,
        Horizontal = 2,
        All = 3
    }

    [Flags]
    public enum AreaAlignmentStyles
    {
        None = 0,
        Position = 1,
        PlotPosition = 2,
        AxesView = 4,
        Cursor = 8,
        All = 15
    }

    [Flags]
    public enum ScrollBarButtonStyles
    {
        None = 0,
        ResetZoom = 1,
        SmallScroll = 2,
        All = 3
    }

    public enum ChartImageFormat
    {
        Jpeg = 0,
        Png = 1,
        Bmp = 2,
        Tiff = 3,
        Gif = 4
    }

    #endregion

    #region Collections

    /// <summary>
    /// Elements that belong to a chart; a change asks the chart to repaint.
    /// </summary>
    public abstract class ChartElement
    {
        internal Chart Chart { get; set; }

        protected void Invalidate()
        {
            Chart chart = this.Chart;
            if (chart != null)
                chart.RequestRepaint();
        }
    }

    public class ChartElementCollection<T> : Collection<T> where T : ChartElement
    {
        private readonly Chart m_chart;

        internal ChartElementCollection(Chart chart)
        {
            m_chart = chart;
        }

        protected override void InsertItem(int index, T item)
        {
            item.Chart = m_chart;
            base.InsertItem(index, item);
            m_chart.RequestRepaint();
        }

        protected override void SetItem(int index, T item)
        {
            item.Chart = m_chart;
            base.SetItem(index, item);
            m_chart.RequestRepaint();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Chart = null;
            base.RemoveItem(index);
            m_chart.RequestRepaint();
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                item.Chart = null;
            base.ClearItems();
            m_chart.RequestRepaint();
        }
    }

    /// <summary>
    /// Chart elements found by name. Looking up an unknown name throws ArgumentException.
    /// </summary>
    public class ChartNamedElementCollection<T> : ChartElementCollection<T> where T : ChartNamedElement, new()
    {
        internal ChartNamedElementCollection(Chart chart) : base(chart)
        {
        }

        public T this[string name]
        {
            get
            {
                T item = FindByName(name);
                if (item == null)
                    throw new ArgumentException("No element named '" + name + "'.");
                return item;
            }
        }

        public T FindByName(string name)
        {
            return this.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Adding a name that is already in the collection succeeds in this stub and leaves two
        /// elements of that name, of which FindByName and the indexer return the first; the
        /// library's named collections throw ArgumentException on a duplicate name.
        /// </summary>
        public T Add(string name)
        {
            T item = new T { Name = name };
            Add(item);
            return item;
        }
    }

    public abstract class ChartNamedElement : ChartElement
    {
        public string Name { get; set; }
    }

    public class ChartAreaCollection : ChartNamedElementCollection<ChartArea>
    {
        internal ChartAreaCollection(Chart chart) : base(chart)
        {
        }
    }

    public class SeriesCollection : ChartNamedElementCollection<Series>
    {
        internal SeriesCollection(Chart chart) : base(chart)
        {
        }
    }

    public class TitleCollection : ChartNamedElementCollection<Title>
    {
        internal TitleCollection(Chart chart) : base(chart)
        {
        }
    }

    public class AnnotationCollection : ChartElementCollection<Annotation>
    {
        internal AnnotationCollection(Chart chart) : base(chart)
        {
        }
    }

    #endregion

    #region Chart area and axes

    public class ElementPosition
    {
        public bool Auto { get; set; } = true;
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class ChartArea3DStyle
    {
        public int Inclination { get; set; }
        public bool IsClustered { get; set; }
        public bool IsRightAngleAxes { get; set; }
        public int Perspective { get; set; }
        public int Rotation { get; set; }
        public int WallWidth { get; set; }
    }

    public class Cursor
    {
        public bool IsUserEnabled { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
        public double Interval { get; set; } = 1;
    }

    public class LabelStyle
    {
        public Color ForeColor { get; set; } = Color.Black;
        public bool Enabled { get; set; } = true;
        public Font Font { get; set; }
        public string Format { get; set; }
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
        public Color LineColor { get; set; } = Color.Black;
    }

    public class AxisScrollBar
    {
        public bool Enabled { get; set; } = true;
        public bool IsPositionedInside { get; set; } = true;
        public Color BackColor { get; set; } = Color.White;
        public Color ButtonColor { get; set; } = Color.LightGray;
        public ScrollBarButtonStyles ButtonStyle { get; set; } = ScrollBarButtonStyles.All;
        public Color LineColor { get; set; } = Color.Black;
        public double Size { get; set; } = 14;
    }

    /// <summary>
    /// The visible range of an axis. Not zoomed, it is the axis's Minimum..Maximum; Size is then NaN.
    /// </summary>
    public class AxisScaleView
    {
        private readonly Axis m_axis;
        private double m_position = double.NaN;
        private double m_size = double.NaN;

        internal AxisScaleView(Axis axis)
        {
            m_axis = axis;
        }

        public double MinSize { get; set; } = double.NaN;

        public bool IsZoomed { get; private set; }

        public double Position
        {
            get { return IsZoomed ? m_position : m_axis.Minimum; }
            set
            {
                if (IsZoomed)
                {
                    m_position = value;
                    m_axis.Changed();
                }
            }
        }

        public double Size
        {
            get { return IsZoomed ? m_size : double.NaN; }
        }

        public double ViewMinimum
        {
            get { return IsZoomed ? m_position : m_axis.Minimum; }
        }

        public double ViewMaximum
        {
            get { return IsZoomed ? m_position + m_size : m_axis.Maximum; }
        }

        /// <summary>
        /// viewSizeType and saveState are ignored in this stub and no view history is kept, so
        /// ZoomReset always returns to the full range; the library stores the prior view when
        /// saveState is true, and ZoomReset goes back to it.
        /// </summary>
        public void Zoom(double viewPosition, double viewSize, DateTimeIntervalType viewSizeType, bool saveState)
        {
            if (double.IsNaN(viewSize) || viewSize <= 0)
                return;
            if (!double.IsNaN(MinSize) && viewSize < MinSize)
                viewSize = MinSize;
            m_position = viewPosition;
            m_size = viewSize;
            IsZoomed = true;
            m_axis.Changed();
        }

        public void ZoomReset()
        {
            IsZoomed = false;
            m_axis.Changed();
        }
    }

    public class Axis
    {
        private readonly ChartArea m_area;

        internal Axis(ChartArea area)
        {
            m_area = area;
            this.ScaleView = new AxisScaleView(this);
        }

        private double m_minimum = double.NaN;
        private double m_maximum = double.NaN;

        public double Minimum
        {
            get { return m_minimum; }
            set { m_minimum = value; Changed(); }
        }

        public double Maximum
        {
            get { return m_maximum; }
            set { m_maximum = value; Changed(); }
        }

        /// <summary>
        /// An Interval of 0 draws no grid lines in this stub (see RenderAreaBackground); in the
        /// library, 0 means the interval is chosen automatically.
        /// </summary>
        public double Interval { get; set; }
        public DateTimeIntervalType IntervalType { get; set; }
        public bool IsMarginVisible { get; set; } = true;
        public int LineWidth { get; set; } = 1;
        public Color LineColor { get; set; } = Color.Black;
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
        public LabelStyle LabelStyle { get; set; } = new LabelStyle();
        public Grid MajorGrid { get; } = new Grid();
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        public AxisScaleView ScaleView { get; private set; }

        internal ChartArea Area
        {
            get { return m_area; }
        }

        internal void Changed()
        {
            m_area.AxisChanged();
        }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea()
        {
            this.AxisX = new Axis(this);
            this.AxisY = new Axis(this);
            this.AxisX2 = new Axis(this);
        }

        public ChartArea(string name) : this()
        {
            this.Name = name;
        }

        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
        public Axis AxisX2 { get; private set; }
        public Cursor CursorX { get; } = new Cursor();
        public Cursor CursorY { get; } = new Cursor();
        public ChartArea3DStyle Area3DStyle { get; } = new ChartArea3DStyle();
        public ElementPosition Position { get; } = new ElementPosition();
        public Color BackColor { get; set; } = Color.Transparent;
        public GradientStyle BackGradientStyle { get; set; }
        public Color BackSecondaryColor { get; set; }
        public Color BorderColor { get; set; } = Color.Black;
        public ChartDashStyle BorderDashStyle { get; set; }
        public int BorderWidth { get; set; } = 1;
        public Color ShadowColor { get; set; }
        public string AlignWithChartArea { get; set; }
        public AreaAlignmentOrientations AlignmentOrientation { get; set; }
        public AreaAlignmentStyles AlignmentStyle { get; set; }
        public object Tag { get; set; }

        internal void AxisChanged()
        {
            Invalidate();
        }
    }

    #endregion

    #region Series and titles

    public class DataPoint
    {
        public DataPoint()
        {
            this.YValues = new double[1];
        }

        public DataPoint(double xValue, double yValue)
        {
            this.XValue = xValue;
            this.YValues = new[] { yValue };
        }

        public double XValue { get; set; }
        public double[] YValues { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>
    /// Points of a series. While updates are suspended, changes do not repaint the chart.
    /// </summary>
    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly Series m_series;
        private int m_suspended;

        internal DataPointCollection(Series series)
        {
            m_series = series;
        }

        public void SuspendUpdates()
        {
            m_suspended++;
        }

        public void ResumeUpdates()
        {
            if (m_suspended > 0)
                m_suspended--;
            if (m_suspended == 0)
                m_series.PointsChanged();
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            if (m_suspended == 0)
                m_series.PointsChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (m_suspended == 0)
                m_series.PointsChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            if (m_suspended == 0)
                m_series.PointsChanged();
        }
    }

    public class Series : ChartNamedElement
    {
        public Series()
        {
            this.Points = new DataPointCollection(this);
        }

        public Series(string name) : this()
        {
            this.Name = name;
        }

        public SeriesChartType ChartType { get; set; } = SeriesChartType.Line;
        public string ChartArea { get; set; }
        /// <summary>
        /// A series whose Color stays empty is never drawn here, because RenderSeries skips a zero
        /// alpha; the library takes an empty series color from the chart's palette.
        /// </summary>
        public Color Color { get; set; } = Color.Empty;
        public int BorderWidth { get; set; } = 1;
        public Color BorderColor { get; set; }
        public Color ShadowColor { get; set; }
        public object Tag { get; set; }
        public DataPointCollection Points { get; private set; }

        internal void PointsChanged()
        {
            Invalidate();
        }
    }

    public class Title : ChartNamedElement
    {
        public string Text { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
        public Color ShadowColor { get; set; }
        public int ShadowOffset { get; set; }
    }

    #endregion

    #region Annotations

    public abstract class Annotation : ChartElement, IDisposable
    {
        private double m_x = double.NaN;
        private double m_y = double.NaN;
        private bool m_visible = true;

        /// <summary>
        /// With AxisX set, X is a value of that axis; otherwise both X and Y are percent of the
        /// chart's width and height.
        /// </summary>
        public virtual double X
        {
            get { return m_x; }
            set { m_x = value; Invalidate(); }
        }

        public virtual double Y
        {
            get { return m_y; }
            set { m_y = value; Invalidate(); }
        }

        public Axis AxisX { get; set; }
        public bool AllowMoving { get; set; }
        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; Invalidate(); }
        }
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public int LineWidth { get; set; } = 1;
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;
        public Color LineColor { get; set; } = Color.Black;
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.Transparent;
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 8F);

        public void Dispose()
        {
        }

        internal abstract void Paint(Graphics g, Chart chart);
    }

    public abstract class LineAnnotation : Annotation
    {
        public bool IsInfinitive { get; set; }
    }

    public class VerticalLineAnnotation : LineAnnotation
    {
        internal override void Paint(Graphics g, Chart chart)
        {
            float x = chart.AnnotationX(this);
            if (float.IsNaN(x))
                return;
            using (Pen pen = Chart.CreatePen(LineColor, LineWidth, LineDashStyle))
                g.DrawLine(pen, x, 0, x, chart.ClientSize.Height);
        }
    }

    public class HorizontalLineAnnotation : LineAnnotation
    {
        internal override void Paint(Graphics g, Chart chart)
        {
            if (double.IsNaN(Y))
                return;
            float y = (float)(Y / 100d * chart.ClientSize.Height);
            using (Pen pen = Chart.CreatePen(LineColor, LineWidth, LineDashStyle))
                g.DrawLine(pen, 0, y, chart.ClientSize.Width, y);
        }
    }

    public class RectangleAnnotation : Annotation
    {
        public string Text { get; set; }
        public bool IsMultiline { get; set; }

        /// <summary>
        /// Only the text is drawn here, with its top-left corner at X and Y; the library also draws
        /// the rectangle itself, using BackColor and LineColor.
        /// </summary>
        internal override void Paint(Graphics g, Chart chart)
        {
            if (string.IsNullOrEmpty(Text) || double.IsNaN(X) || double.IsNaN(Y))
                return;
            float x = (float)(X / 100d * chart.ClientSize.Width);
            float y = (float)(Y / 100d * chart.ClientSize.Height);
            using (Brush brush = new SolidBrush(ForeColor))
                g.DrawString(Text, Font, brush, x, y);
        }
    }

    #endregion

    #region Event arguments

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(Axis axis, double newPosition, double newSize)
        {
            this.Axis = axis;
            this.NewPosition = newPosition;
            this.NewSize = newSize;
        }

        public Axis Axis { get; private set; }
        public ChartArea ChartArea { get { return Axis.Area; } }
        public double NewPosition { get; set; }
        public double NewSize { get; set; }
    }

    public class AnnotationPositionChangingEventArgs : EventArgs
    {
        public Annotation Annotation { get; set; }
        public double NewLocationX { get; set; }
        public double NewLocationY { get; set; }
        public bool Cancel { get; set; }
    }

    #endregion

    /// <summary>
    /// The chart control. Chart areas without a manual position are stacked from top to bottom;
    /// an area aligned with another one shares its rectangle. Series are drawn in their area over
    /// the X view of the area's axis and the Y range of its Y axis.
    /// </summary>
    public class Chart : Control, ISupportInitialize
    {
        private const int HitTolerance = 4;

        private Annotation m_dragged;
        private ChartArea m_selectionArea;
        private int m_selectionStart = -1;
        private int m_selectionEnd = -1;

        public Chart()
        {
            this.ChartAreas = new ChartAreaCollection(this);
            this.Series = new SeriesCollection(this);
            this.Titles = new TitleCollection(this);
            this.Annotations = new AnnotationCollection(this);
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public ChartAreaCollection ChartAreas { get; private set; }
        public SeriesCollection Series { get; private set; }
        public TitleCollection Titles { get; private set; }
        public AnnotationCollection Annotations { get; private set; }
        public GradientStyle BackGradientStyle { get; set; }
        public Color BackSecondaryColor { get; set; }
        public int BorderlineWidth { get; set; }
        public bool SuppressExceptions { get; set; }

        public event EventHandler<ViewEventArgs> AxisViewChanging;
        public event EventHandler<ViewEventArgs> AxisViewChanged;
        public event EventHandler<AnnotationPositionChangingEventArgs> AnnotationPositionChanging;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        internal void RequestRepaint()
        {
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                if (this.IsHandleCreated)
                    this.BeginInvoke((MethodInvoker)Invalidate);
                return;
            }
            Invalidate();
        }

        /// <summary>
        /// Draws the chart as it is shown into an image file.
        /// </summary>
        public void SaveImage(string imageFileName, ChartImageFormat format)
        {
            int width = Math.Max(1, this.ClientSize.Width);
            int height = Math.Max(1, this.ClientSize.Height);
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    Render(g);
                ImageFormat imageFormat = format == ChartImageFormat.Jpeg ? ImageFormat.Jpeg
                    : format == ChartImageFormat.Bmp ? ImageFormat.Bmp
                    : format == ChartImageFormat.Tiff ? ImageFormat.Tiff
                    : format == ChartImageFormat.Gif ? ImageFormat.Gif
                    : ImageFormat.Png;
                bitmap.Save(imageFileName, imageFormat);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Render(e.Graphics);
            }
            catch (Exception)
            {
                if (!this.SuppressExceptions)
                    throw;
            }
        }

        #region Layout

        internal static Pen CreatePen(Color color, int width, ChartDashStyle style)
        {
            Pen pen = new Pen(color, Math.Max(1, width));
            switch (style)
            {
                case ChartDashStyle.Dash: pen.DashStyle = DashStyle.Dash; break;
                case ChartDashStyle.DashDot: pen.DashStyle = DashStyle.DashDot; break;
                case ChartDashStyle.DashDotDot: pen.DashStyle = DashStyle.DashDotDot; break;
                case ChartDashStyle.Dot: pen.DashStyle = DashStyle.Dot; break;
            }
            return pen;
        }

        /// <summary>
        /// Rectangle of an area in pixels.
        /// </summary>
        private RectangleF AreaRectangle(ChartArea area, int depth = 0)
        {
            // An aligned area takes the whole rectangle of its target and is drawn over it,
            // whatever AlignmentOrientation and AlignmentStyle say; the library lines the areas up
            // by those settings rather than overlaying them.
            if (!string.IsNullOrEmpty(area.AlignWithChartArea) && depth < 8)
            {
                ChartArea target = this.ChartAreas.FindByName(area.AlignWithChartArea);
                if (target != null && target != area)
                    return AreaRectangle(target, depth + 1);
            }

            float width = this.ClientSize.Width;
            float height = this.ClientSize.Height;
            if (!area.Position.Auto)
                return new RectangleF(area.Position.X / 100f * width, area.Position.Y / 100f * height,
                    area.Position.Width / 100f * width, area.Position.Height / 100f * height);

            List<ChartArea> stacked = this.ChartAreas.Where(a => a.Position.Auto && string.IsNullOrEmpty(a.AlignWithChartArea)).ToList();
            int index = Math.Max(0, stacked.IndexOf(area));
            float share = height / Math.Max(1, stacked.Count);
            return new RectangleF(0, index * share, width, share);
        }

        /// <summary>
        /// Plot rectangle of an area: the area less a small border, and less the X scroll bar while
        /// the X axis is zoomed.
        /// </summary>
        private RectangleF PlotRectangle(ChartArea area)
        {
            RectangleF rect = AreaRectangle(area);
            rect.Inflate(-2, -2);
            if (area.AxisX.ScaleView.IsZoomed && area.AxisX.ScrollBar.Enabled)
                rect.Height -= (float)area.AxisX.ScrollBar.Size;
            return rect;
        }

        private void XRange(ChartArea area, out double min, out double max)
        {
            min = area.AxisX.ScaleView.ViewMinimum;
            max = area.AxisX.ScaleView.ViewMaximum;
            if (double.IsNaN(min) || double.IsNaN(max))
            {
                IEnumerable<DataPoint> points = SeriesOf(area).SelectMany(s => s.Points);
                min = double.IsNaN(min) ? (points.Any() ? points.Min(p => p.XValue) : 0) : min;
                max = double.IsNaN(max) ? (points.Any() ? points.Max(p => p.XValue) : 1) : max;
            }
            if (max <= min)
                max = min + 1;
        }

        /// <summary>
        /// With Minimum or Maximum unset, this stub uses the raw extreme of the data, without the
        /// rounding to a neat value that the library's automatic scale applies.
        /// </summary>
        private void YRange(ChartArea area, out double min, out double max)
        {
            min = area.AxisY.Minimum;
            max = area.AxisY.Maximum;
            if (double.IsNaN(min) || double.IsNaN(max))
            {
                IEnumerable<double> values = SeriesOf(area).SelectMany(s => s.Points).Select(p => p.YValues[0]);
                min = double.IsNaN(min) ? (values.Any() ? values.Min() : 0) : min;
                max = double.IsNaN(max) ? (values.Any() ? values.Max() : 1) : max;
            }
            if (max <= min)
                max = min + 1;
        }

        private IEnumerable<Series> SeriesOf(ChartArea area)
        {
            return this.Series.Where(s => s.ChartArea == area.Name || (string.IsNullOrEmpty(s.ChartArea) && this.ChartAreas.IndexOf(area) == 0));
        }

        /// <summary>
        /// Pixel X of a vertical annotation: a value of its axis, or percent of the chart width.
        /// </summary>
        internal float AnnotationX(Annotation annotation)
        {
            if (double.IsNaN(annotation.X))
                return float.NaN;
            if (annotation.AxisX == null)
                return (float)(annotation.X / 100d * this.ClientSize.Width);
            ChartArea area = annotation.AxisX.Area;
            if (!this.ChartAreas.Contains(area))
                return float.NaN;
            RectangleF plot = PlotRectangle(area);
            double min, max;
            XRange(area, out min, out max);
            return (float)(plot.Left + (annotation.X - min) / (max - min) * plot.Width);
        }

        private double XValueAt(ChartArea area, int pixel)
        {
            RectangleF plot = PlotRectangle(area);
            double min, max;
            XRange(area, out min, out max);
            return min + (pixel - plot.Left) / Math.Max(1f, plot.Width) * (max - min);
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Titles, axis lines, tick marks and axis labels are never drawn in this stub. So Titles,
        /// LabelStyle and the axes' LineColor and LineWidth change nothing on screen, unlike in the
        /// library's chart.
        /// </summary>
        private void Render(Graphics g)
        {
            Rectangle client = this.ClientRectangle;
            if (this.BackGradientStyle == GradientStyle.TopBottom && client.Height > 0)
            {
                using (Brush brush = new LinearGradientBrush(client, this.BackColor, this.BackSecondaryColor, LinearGradientMode.Vertical))
                    g.FillRectangle(brush, client);
            }
            else
            {
                g.Clear(this.BackColor);
            }

            g.SmoothingMode = SmoothingMode.None;
            foreach (ChartArea area in this.ChartAreas)
                RenderAreaBackground(g, area);
            foreach (ChartArea area in this.ChartAreas)
            {
                foreach (Series series in SeriesOf(area))
                    RenderSeries(g, area, series);
            }

            foreach (Annotation annotation in this.Annotations)
            {
                if (annotation.Visible)
                    annotation.Paint(g, this);
            }

            if (m_selectionArea != null && m_selectionStart >= 0 && m_selectionEnd >= 0)
            {
                RectangleF plot = PlotRectangle(m_selectionArea);
                int left = Math.Min(m_selectionStart, m_selectionEnd);
                using (Brush brush = new SolidBrush(Color.FromArgb(60, Color.SteelBlue)))
                    g.FillRectangle(brush, left, plot.Top, Math.Abs(m_selectionEnd - m_selectionStart), plot.Height);
            }
        }

        private void RenderAreaBackground(Graphics g, ChartArea area)
        {
            RectangleF plot = PlotRectangle(area);
            if (plot.Width <= 0 || plot.Height <= 0)
                return;
            if (area.BackColor.A > 0)
            {
                using (Brush brush = new SolidBrush(area.BackColor))
                    g.FillRectangle(brush, plot);
            }

            double xMin, xMax, yMin, yMax;
            XRange(area, out xMin, out xMax);
            YRange(area, out yMin, out yMax);
            if (area.AxisX.MajorGrid.Enabled && area.AxisX.Interval > 0 && (xMax - xMin) / area.AxisX.Interval < 200)
            {
                using (Pen pen = new Pen(area.AxisX.MajorGrid.LineColor))
                {
                    double start = Math.Ceiling(xMin / area.AxisX.Interval) * area.AxisX.Interval;
                    for (double x = start; x <= xMax; x += area.AxisX.Interval)
                    {
                        float px = (float)(plot.Left + (x - xMin) / (xMax - xMin) * plot.Width);
                        g.DrawLine(pen, px, plot.Top, px, plot.Bottom);
                    }
                }
            }
            if (area.AxisY.MajorGrid.Enabled && area.AxisY.Interval > 0 && (yMax - yMin) / area.AxisY.Interval < 200)
            {
                using (Pen pen = new Pen(area.AxisY.MajorGrid.LineColor))
                {
                    double start = Math.Ceiling(yMin / area.AxisY.Interval) * area.AxisY.Interval;
                    for (double y = start; y <= yMax; y += area.AxisY.Interval)
                    {
                        float py = (float)(plot.Bottom - (y - yMin) / (yMax - yMin) * plot.Height);
                        g.DrawLine(pen, plot.Left, py, plot.Right, py);
                    }
                }
            }

            // Scroll bar of a zoomed X axis: the thumb shows the view within the axis range.
            if (area.AxisX.ScaleView.IsZoomed && area.AxisX.ScrollBar.Enabled)
            {
                // The scroll bar is only drawn in this stub, without its buttons. Clicking or
                // dragging it does not move the view, as it does in the library.
                RectangleF bar = new RectangleF(plot.Left, plot.Bottom, plot.Width, (float)area.AxisX.ScrollBar.Size);
                using (Brush back = new SolidBrush(area.AxisX.ScrollBar.BackColor))
                    g.FillRectangle(back, bar);
                double full = area.AxisX.Maximum - area.AxisX.Minimum;
                if (full > 0)
                {
                    float left = (float)(bar.Left + (xMin - area.AxisX.Minimum) / full * bar.Width);
                    float width = (float)((xMax - xMin) / full * bar.Width);
                    using (Brush thumb = new SolidBrush(area.AxisX.ScrollBar.ButtonColor))
                        g.FillRectangle(thumb, left, bar.Top + 1, Math.Max(2, width), bar.Height - 2);
                }
            }
        }

        /// <summary>
        /// Every chart type is drawn as a polyline here, so Point and FastPoint series appear as
        /// lines, not markers, and a series with fewer than two points shows nothing. StepLine
        /// differs only in adding a horizontal step before each point.
        /// </summary>
        private void RenderSeries(Graphics g, ChartArea area, Series series)
        {
            if (series.Points.Count < 2 || series.Color.A == 0)
                return;
            RectangleF plot = PlotRectangle(area);
            double xMin, xMax, yMin, yMax;
            XRange(area, out xMin, out xMax);
            YRange(area, out yMin, out yMax);

            List<PointF> points = new List<PointF>();
            bool step = series.ChartType == SeriesChartType.StepLine;
            PointF? previous = null;
            foreach (DataPoint point in series.Points)
            {
                if (point.XValue < xMin - 1 || point.XValue > xMax + 1)
                    continue;
                float px = (float)(plot.Left + (point.XValue - xMin) / (xMax - xMin) * plot.Width);
                double y = Math.Max(yMin - (yMax - yMin), Math.Min(yMax + (yMax - yMin), point.YValues[0]));
                float py = (float)(plot.Bottom - (y - yMin) / (yMax - yMin) * plot.Height);
                if (step && previous.HasValue)
                    points.Add(new PointF(px, previous.Value.Y));
                points.Add(new PointF(px, py));
                previous = new PointF(px, py);
            }
            if (points.Count < 2)
                return;

            Region clip = g.Clip;
            g.SetClip(plot);
            using (Pen pen = new Pen(series.Color, Math.Max(1, series.BorderWidth)))
                g.DrawLines(pen, points.ToArray());
            g.Clip = clip;
        }

        #endregion

        #region Mouse

        private ChartArea AreaAt(Point location)
        {
            // The last area whose rectangle holds the point and that allows a selection; aligned
            // areas share the rectangle of their base area, which comes first.
            return this.ChartAreas.FirstOrDefault(a => PlotRectangle(a).Contains(location));
        }

        /// <summary>
        /// CursorX.IsUserEnabled has no effect in this stub: a click draws no cursor line, as the
        /// library's does. Only IsUserSelectionEnabled is acted on, and the selection is not
        /// snapped to Cursor.Interval.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;

            m_dragged = this.Annotations.FirstOrDefault(a => a.Visible && a.AllowMoving && Hits(a, e.Location));
            if (m_dragged != null)
                return;

            ChartArea area = AreaAt(e.Location);
            if (area != null && area.CursorX.IsUserSelectionEnabled)
            {
                m_selectionArea = area;
                m_selectionStart = e.X;
                m_selectionEnd = e.X;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_dragged != null)
            {
                MoveAnnotation(m_dragged, e.Location);
            }
            else if (m_selectionArea != null)
            {
                m_selectionEnd = e.X;
                Invalidate();
            }
            else
            {
                Annotation hovered = this.Annotations.FirstOrDefault(a => a.Visible && a.AllowMoving && Hits(a, e.Location));
                this.Cursor = hovered is VerticalLineAnnotation ? Cursors.VSplit : hovered is HorizontalLineAnnotation ? Cursors.HSplit : Cursors.Default;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_dragged != null)
            {
                m_dragged = null;
                return;
            }
            if (m_selectionArea == null)
                return;

            ChartArea area = m_selectionArea;
            int left = Math.Min(m_selectionStart, m_selectionEnd);
            int right = Math.Max(m_selectionStart, m_selectionEnd);
            m_selectionArea = null;
            m_selectionStart = m_selectionEnd = -1;
            Invalidate();
            if (right - left < 3)
                return;

            double from = XValueAt(area, left);
            double to = XValueAt(area, right);
            ViewEventArgs args = new ViewEventArgs(area.AxisX, from, to - from);
            var changing = this.AxisViewChanging;
            if (changing != null)
                changing(this, args);
            area.AxisX.ScaleView.Zoom(args.NewPosition, args.NewSize, DateTimeIntervalType.Number, true);
            var changed = this.AxisViewChanged;
            if (changed != null)
                changed(this, args);
        }

        private bool Hits(Annotation annotation, Point location)
        {
            if (annotation is VerticalLineAnnotation)
            {
                float x = AnnotationX(annotation);
                return !float.IsNaN(x) && Math.Abs(x - location.X) <= HitTolerance;
            }
            if (annotation is HorizontalLineAnnotation && !double.IsNaN(annotation.Y))
            {
                float y = (float)(annotation.Y / 100d * this.ClientSize.Height);
                return Math.Abs(y - location.Y) <= HitTolerance;
            }
            return false;
        }

        /// <summary>
        /// Moves a dragged annotation; AnnotationPositionChanging is raised first with the new
        /// location and may cancel the move.
        /// </summary>
        private void MoveAnnotation(Annotation annotation, Point location)
        {
            AnnotationPositionChangingEventArgs args = new AnnotationPositionChangingEventArgs
            {
                Annotation = annotation,
                NewLocationX = annotation.X,
                NewLocationY = annotation.Y
            };
            if (annotation is VerticalLineAnnotation)
            {
                args.NewLocationX = annotation.AxisX != null ? XValueAt(annotation.AxisX.Area, location.X)
                    : location.X * 100d / Math.Max(1, this.ClientSize.Width);
            }
            else
            {
                args.NewLocationY = location.Y * 100d / Math.Max(1, this.ClientSize.Height);
            }

            var handler = this.AnnotationPositionChanging;
            if (handler != null)
                handler(this, args);
            if (args.Cancel)
                return;
            annotation.X = args.NewLocationX;
            annotation.Y = args.NewLocationY;
        }

        #endregion
    }
}
