using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Chart2DLib;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Point = System.Windows.Point;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Chart window of one curve, shown inside the editor: the rotor angle over the guide value
    /// on top and the velocity below, with the curve's nodes as symbols. A click selects the
    /// element under the mouse; the track bar sets the guide value velocity the charts use.
    /// </summary>
    public class CurveWindow : Form
    {
        /// <summary>
        /// Number of drawing steps over the guide value range.
        /// </summary>
        private const double RESOLUTION = 360.0;

        private static readonly Color[] SegmentColors = { Color.Blue, Color.DarkGreen, Color.DarkRed, Color.DarkOrange, Color.Purple };

        protected CurveEditor2 editor;
        protected Curve curve;
        protected enumCurrentCurveWindowAction currentAction = enumCurrentCurveWindowAction.None;

        protected Chart2D chart_RotorAngle;
        protected Chart2D chart_Speed;
        protected SplitContainer splitContainer;
        protected ToolStrip toolStrip1;
        protected ToolStripButton zoomMarqueeToolStripButton;
        protected ToolStripTrackBar encoderSpeedToolStripTrackBar;
        protected ToolStripLabel encoderSpeedToolStripLabel;
        protected ContextMenuStrip contextMenuStrip1;

        /// <summary>
        /// The corners of the zoom rectangle being drawn (data coordinates).
        /// </summary>
        protected DataSeries marqueeAction = new DataSeries();

        private DataSeries m_gridPoints;

        /// <summary>
        /// Mouse state of the rotor angle chart: pressed and last locations (pixels), the drag
        /// start (data coordinates) and whether a drag or a pan is under way.
        /// </summary>
        protected System.Drawing.Point chart_mouseDownLocation;
        protected System.Drawing.Point chart_lastMouseLocation;
        protected Point draggingStart_chart;
        protected bool doDragging;
        protected bool panning;

        /// <summary>
        /// How each dragged segment moves its nodes, chosen by SelectDragType.
        /// </summary>
        protected Dictionary<Segment, AdvancedCamDragType> m_dragType = new Dictionary<Segment, AdvancedCamDragType>();

        /// <summary>
        /// Positions of the dragged guide nodes when the drag started, by node name.
        /// </summary>
        private readonly Dictionary<string, Point> m_dragStartPositions = new Dictionary<string, Point>();

        /// <summary>
        /// State of a node or segment being created with the mouse; reset when the action ends.
        /// </summary>
        protected GuideNode SelectedPrecNode { get; set; }
        protected DataSeries segmentInCreationDataSeries = new DataSeries();
        protected enumCreationMode PxCreation { get; set; }
        protected double constAcc;

        /// <summary>
        /// Only for derived windows that call Initialize themselves.
        /// </summary>
        protected CurveWindow()
        {
        }

        public CurveWindow(CurveEditor2 editor, Curve curve)
        {
            Initialize(editor, curve);
            UpdateCurve();
        }

        /// <summary>
        /// The elements selected in this window.
        /// </summary>
        public ElementSelections Selection { get; private set; }

        public virtual string CurveName
        {
            get { return curve.Name; }
        }

        public virtual Isd510CamProfileType CurveType
        {
            get { return curve.ProfileType; }
        }

        /// <summary>
        /// The tool the mouse works with; zooming draws a rectangle with the cross cursor.
        /// </summary>
        public virtual enumCurrentCurveWindowAction CurrentAction
        {
            get { return currentAction; }
            set
            {
                currentAction = value;
                Cursor = value == enumCurrentCurveWindowAction.None ? Cursors.Default : Cursors.Cross;
                zoomMarqueeToolStripButton.Checked = value == enumCurrentCurveWindowAction.MarqueeZoom;
                if (value == enumCurrentCurveWindowAction.None)
                {
                    marqueeAction.Clear();
                }
            }
        }

        /// <summary>
        /// Points read from a grid point file, drawn over the rotor angle; null for none.
        /// </summary>
        public DataSeries GridPoints
        {
            get { return m_gridPoints; }
            set
            {
                m_gridPoints = value;
                UpdateCurve();
            }
        }

        /// <summary>
        /// Half the width and height, in data units, of the area a click hits.
        /// </summary>
        protected double MagnetRadiusX
        {
            get { return (chart_RotorAngle.C2XAxis.UpperBound - chart_RotorAngle.C2XAxis.LowerBound) / 100.0; }
        }

        protected double MagnetRadiusY
        {
            get { return (chart_RotorAngle.C2YAxis.UpperBound - chart_RotorAngle.C2YAxis.LowerBound) / 50.0; }
        }

        protected void Initialize(CurveEditor2 editor, Curve curve)
        {
            this.editor = editor;
            this.curve = curve;
            Selection = new ElementSelections(editor);
            InitializeComponent();
            Text = curve.Name;
            // Edits that end with the editor invalidated (drags, block moves) are drawn anew.
            InvalidateEventHandler redraw = (s, e) => UpdateCurve();
            editor.Invalidated += redraw;
            FormClosed += (s, e) => editor.Invalidated -= redraw;
        }

        protected void InitializeComponent()
        {
            this.chart_RotorAngle = new Chart2D();
            this.chart_Speed = new Chart2D();
            this.splitContainer = new SplitContainer();
            this.toolStrip1 = new ToolStrip();
            this.zoomMarqueeToolStripButton = new ToolStripButton();
            this.encoderSpeedToolStripLabel = new ToolStripLabel();
            this.encoderSpeedToolStripTrackBar = new ToolStripTrackBar();
            this.contextMenuStrip1 = new ContextMenuStrip();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // chart_RotorAngle
            // 
            this.chart_RotorAngle.Dock = DockStyle.Fill;
            this.chart_RotorAngle.Name = "chart_RotorAngle";
            this.chart_RotorAngle.C2Title.Title = "Rotor angle";
            this.chart_RotorAngle.MouseDown += new MouseEventHandler(this.Chart_MouseDown);
            this.chart_RotorAngle.MouseUp += new MouseEventHandler(this.Chart_MouseUp);
            // 
            // chart_Speed
            // 
            this.chart_Speed.Dock = DockStyle.Fill;
            this.chart_Speed.Name = "chart_Speed";
            this.chart_Speed.C2Title.Title = "Velocity";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.chart_RotorAngle);
            this.splitContainer.Panel2.Controls.Add(this.chart_Speed);
            this.splitContainer.SplitterDistance = 260;
            // 
            // zoomMarqueeToolStripButton
            // 
            this.zoomMarqueeToolStripButton.Text = "Zoom";
            this.zoomMarqueeToolStripButton.CheckOnClick = true;
            this.zoomMarqueeToolStripButton.Click += new EventHandler(this.zoomMarqueeToolStripButton_Click);
            // 
            // encoderSpeedToolStripLabel
            // 
            this.encoderSpeedToolStripLabel.Text = "Guide value velocity [rpm]:";
            // 
            // encoderSpeedToolStripTrackBar
            // 
            this.encoderSpeedToolStripTrackBar.Maximum = Math.Max(1.0, curve.MaxEncoderSpeedRpm);
            this.encoderSpeedToolStripTrackBar.Value = Math.Min(curve.EncoderSpeedRpm, curve.MaxEncoderSpeedRpm);
            this.encoderSpeedToolStripTrackBar.ValueChanged += new EventHandler(this.encoderSpeedToolStripTrackBar_ValueChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.zoomMarqueeToolStripButton,
                new ToolStripButton("Fit", null, (s, e) => SetValueRange()),
                new ToolStripSeparator(),
                this.encoderSpeedToolStripLabel,
                this.encoderSpeedToolStripTrackBar });
            // 
            // contextMenuStrip1
            // 
            // Filled on each right click by BuildUpCommonContextMenu.
            this.chart_RotorAngle.MouseClick += new MouseEventHandler(this.Chart_RotorAngle_MouseClick);
            this.chart_RotorAngle.MouseMove += new MouseEventHandler(this.Chart_MouseMove);
            this.chart_RotorAngle.PreviewKeyDown += new PreviewKeyDownEventHandler(this.Chart_PreviewKeyDown);
            // 
            // CurveWindow
            // 
            this.ClientSize = new Size(700, 500);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.toolStrip1);
            this.Name = "CurveWindow";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Rebuilds the chart series from the curve.
        /// </summary>
        public virtual void UpdateCurve()
        {
            if (curve == null || curve.CurveData == null)
            {
                return;
            }
            Text = curve.Name;
            double xMin = curve.ProfileSubType == Isd510CamProfileSubType.Udu ? curve.UDUMinRange : 0.0;
            double xMax = curve.ProfileSubType == Isd510CamProfileSubType.Udu ? curve.UDUMaxRange : 360.0;
            double xDiff = Math.Max((xMax - xMin) / RESOLUTION, 1e-3);
            double encoderSpeed = curve.EncoderSpeedRpm;

            List<DataSeries> angles = chart_RotorAngle.C2DataCollection.DataSeries;
            List<DataSeries> speeds = chart_Speed.C2DataCollection.DataSeries;
            angles.Clear();
            speeds.Clear();

            int colorIndex = 0;
            foreach (Segment segment in curve.GuideSegmentValues.Cast<Segment>().Concat(curve.TimeSegmentValues.Cast<Segment>()))
            {
                Color color = SegmentColors[colorIndex++ % SegmentColors.Length];
                DataSeries angle = new DataSeries();
                DataSeries speed = new DataSeries();
                try
                {
                    if (segment.dsNeedsUpdate)
                    {
                        segment.UpdateDataSeries();
                    }
                    segment.GetRotorAngleData(ref angle, xDiff, encoderSpeed);
                    segment.GetSpeedData(ref speed, xDiff, encoderSpeed);
                }
                catch (Exception ex)
                {
                    editor.outputWin.OutputText = string.Format("ERROR: segment {0} cannot be drawn: {1}\n", segment.Name, ex.Message);
                    continue;
                }
                angle.LineStyle.LineColor = color;
                speed.LineStyle.LineColor = color;
                if (Selection.Contains(segment))
                {
                    angle.LineStyle.Thickness = 3f;
                }
                angles.Add(angle);
                speeds.Add(speed);
            }

            foreach (GuideNode node in curve.GuideNodeValues)
            {
                angles.Add(NodeSeries(node, enumSymbolStyle.SymbolTypeEnum.GuideNode));
            }
            foreach (TimeNode node in curve.TimeNodeValues)
            {
                angles.Add(NodeSeries(node, enumSymbolStyle.SymbolTypeEnum.TimeNode));
            }
            if (m_gridPoints != null)
            {
                angles.Add(m_gridPoints);
            }

            SetValueRange();
        }

        private DataSeries NodeSeries(Node node, enumSymbolStyle.SymbolTypeEnum symbol)
        {
            DataSeries ds = new DataSeries();
            ds.SeriesName = node.Name;
            ds.LineStyle.IsVisible = false;
            ds.SymbolStyle.SymbolType = symbol;
            ds.SymbolStyle.FillColor = Selection.Contains(node) ? Color.Red : Color.White;
            ds.AddPoint(new Point(node.PositionX, node.PositionY));
            return ds;
        }

        /// <summary>
        /// Scales both charts to the guide value range and to the drawn values.
        /// </summary>
        public void SetValueRange()
        {
            double xMin = curve.ProfileSubType == Isd510CamProfileSubType.Udu ? curve.UDUMinRange : 0.0;
            double xMax = curve.ProfileSubType == Isd510CamProfileSubType.Udu ? curve.UDUMaxRange : 360.0;
            FitChart(chart_RotorAngle, xMin, xMax);
            FitChart(chart_Speed, xMin, xMax);
        }

        private static void FitChart(Chart2D chart, double xMin, double xMax)
        {
            double yMin = 0.0;
            double yMax = 0.0;
            foreach (DataSeries ds in chart.C2DataCollection.DataSeries.Where(d => d.PointList.Count > 0))
            {
                yMin = Math.Min(yMin, ds.MinY);
                yMax = Math.Max(yMax, ds.MaxY);
            }
            if (yMax - yMin < 1.0)
            {
                yMax = yMin + 1.0;
            }
            double margin = (yMax - yMin) * 0.05;
            chart.C2XAxis.SetRange(xMin, xMax);
            chart.C2YAxis.SetRange(yMin - margin, yMax + margin);
            chart.Invalidate();
        }

        /// <summary>
        /// Selects every element of the curve.
        /// </summary>
        public void SelectAll()
        {
            Selection.Clear();
            foreach (GuideNode node in curve.GuideNodeValues)
            {
                Selection.Add(node);
            }
            foreach (GuideSegment segment in curve.GuideSegmentValues)
            {
                Selection.Add(segment);
            }
            UpdateCurve();
        }

        /// <summary>
        /// Selects element in this window (with Ctrl added to the selection, otherwise instead of
        /// it) and redraws.
        /// </summary>
        public virtual void OnElementSelected(Element elem, Keys modifier)
        {
            if ((modifier & Keys.Control) == 0)
            {
                Selection.Clear();
            }
            if (!(elem is Curve))
            {
                Selection.Add(elem);
            }
            UpdateCurve();
        }

        /// <summary>
        /// A zoom rectangle starts where the mouse is pressed.
        /// </summary>
        protected virtual void Chart_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && CurrentAction == enumCurrentCurveWindowAction.MarqueeZoom)
            {
                marqueeAction.Clear();
                marqueeAction.AddPoint(chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis));
            }
        }

        /// <summary>
        /// Ends a zoom rectangle, or selects the element under the mouse (Ctrl adds to the
        /// selection).
        /// </summary>
        protected virtual void Chart_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            Point scrPt = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
            if (CurrentAction == enumCurrentCurveWindowAction.MarqueeZoom && marqueeAction.PointList.Count == 1)
            {
                Point start = marqueeAction.PointList[0];
                if (Math.Abs(start.X - scrPt.X) > 1e-6 && Math.Abs(start.Y - scrPt.Y) > 1e-6)
                {
                    chart_RotorAngle.C2XAxis.Scale(Math.Min(start.X, scrPt.X), Math.Max(start.X, scrPt.X));
                    chart_RotorAngle.C2YAxis.Scale(Math.Min(start.Y, scrPt.Y), Math.Max(start.Y, scrPt.Y));
                }
                CurrentAction = enumCurrentCurveWindowAction.None;
                return;
            }

            List<Element> hits = Helper.GetHitElements(curve, chart_RotorAngle.C2DataCollection.DataSeries, scrPt, MagnetRadiusX * 2, MagnetRadiusY * 2);
            Element hit = hits.FirstOrDefault();
            if (hit == null)
            {
                Selection.Clear();
                UpdateCurve();
                return;
            }
            OnElementSelected(hit, ModifierKeys);
            // The tree and the property grid follow the element picked in the chart.
            StaticManagement.GetManager(editor).ToBeSelected = hit;
        }

        private void zoomMarqueeToolStripButton_Click(object sender, EventArgs e)
        {
            CurrentAction = zoomMarqueeToolStripButton.Checked ? enumCurrentCurveWindowAction.MarqueeZoom : enumCurrentCurveWindowAction.None;
        }

        private void encoderSpeedToolStripTrackBar_ValueChanged(object sender, EventArgs e)
        {
            curve.EncoderSpeedRpm = encoderSpeedToolStripTrackBar.Value;
            UpdateCurve();
        }

        /// <summary>
        /// Adds elements to the selection (without Ctrl instead of it) and redraws.
        /// </summary>
        public void OnElementSelected(List<Element> elems, Keys modifier)
        {
            if ((modifier & Keys.Control) == 0)
            {
                Selection.Clear();
            }
            foreach (Element elem in elems)
            {
                if (!Selection.Contains(elem))
                {
                    Selection.Add(elem);
                }
            }
            UpdateCurve();
        }

        /// <summary>
        /// Shows the given guide value and rotor angle range in the rotor angle chart.
        /// </summary>
        public void SetValueRange(double xMin, double xMax, double yMin, double yMax)
        {
            chart_RotorAngle.C2XAxis.Scale(xMin, xMax);
            chart_RotorAngle.C2YAxis.Scale(yMin, yMax);
            chart_RotorAngle.Invalidate();
        }

        /// <summary>
        /// Starts moving the selection: keeps where each selected guide node is, and the nodes
        /// the selected segments take along, so RelocateElements can move them from there.
        /// </summary>
        internal virtual void StartDragging(System.Drawing.Point chartLocation)
        {
            doDragging = true;
            draggingStart_chart = chart_RotorAngle.Point2DBack(chartLocation, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
            m_dragType.Clear();
            m_dragStartPositions.Clear();
            foreach (GuideNode node in Selection.SelectedGuideNodes)
            {
                m_dragStartPositions[node.Name] = new Point(node.PositionX, node.PositionY);
            }
            foreach (GuideSegment segment in Selection.SelectedGuideSegments)
            {
                SelectDragType(segment, draggingStart_chart, MagnetRadiusX, MagnetRadiusY);
                AdvancedCamDragType dragType = m_dragType[segment];
                if (dragType == AdvancedCamDragType.both && segment.PrecedingNode != null)
                {
                    m_dragStartPositions[segment.PrecedingNode.Name] = new Point(segment.PrecedingNode.PositionX, segment.PrecedingNode.PositionY);
                }
                if (dragType != AdvancedCamDragType.none && segment.SucceedingNode != null)
                {
                    m_dragStartPositions[segment.SucceedingNode.Name] = new Point(segment.SucceedingNode.PositionX, segment.SucceedingNode.PositionY);
                }
            }
        }

        /// <summary>
        /// A segment grabbed near its end moves only its end node; elsewhere it moves both nodes.
        /// </summary>
        protected virtual void SelectDragType(Segment seg, Point mousePt, double radiusX, double radiusY)
        {
            GuideSegment segment = seg as GuideSegment;
            bool nearEnd = segment != null && segment.SucceedingNode != null
                && Math.Abs(segment.SucceedingNode.PositionX - mousePt.X) <= radiusX;
            m_dragType[seg] = nearEnd ? AdvancedCamDragType.end : AdvancedCamDragType.both;
        }

        /// <summary>
        /// Moves the dragged nodes by draggedX and draggedY from where they were when the drag
        /// started.
        /// </summary>
        protected virtual void RelocateElements(double draggedX, double draggedY, Point mousePt)
        {
            foreach (KeyValuePair<string, Point> start in m_dragStartPositions)
            {
                GuideNode node = curve.GetGuideNode(start.Key);
                if (node != null)
                {
                    node.PositionX = start.Value.X + draggedX;
                    node.PositionY = start.Value.Y + draggedY;
                }
            }
        }

        /// <summary>
        /// While dragging, the selection follows the mouse.
        /// </summary>
        protected virtual void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            if (doDragging && sender == chart_RotorAngle)
            {
                Point scrPt = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
                RelocateElements(scrPt.X - draggingStart_chart.X, scrPt.Y - draggingStart_chart.Y, scrPt);
                UpdateCurve();
            }
            chart_lastMouseLocation = e.Location;
        }

        /// <summary>
        /// A right click opens the context menu built for the elements under the mouse.
        /// </summary>
        protected virtual void Chart_RotorAngle_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point scrPt = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
                this.contextMenuStrip1.Items.Clear();
                BuildUpCommonContextMenu(Helper.GetHitElements(curve, chart_RotorAngle.C2DataCollection.DataSeries, scrPt, MagnetRadiusX * 2, MagnetRadiusY * 2));
                this.contextMenuStrip1.Show(this, PointToClient(Cursor.Position));
            }
        }

        protected virtual void BuildUpCommonContextMenu(List<Element> hit)
        {
            this.contextMenuStrip1.Items.Add("Select all", null, (s, e) => SelectAll());
            this.contextMenuStrip1.Items.Add("Fit to window", null, (s, e) => SetValueRange());
            if (Selection.SelectedGuideNodes.Count == 1 && Selection.SelectedElementsCount == 1)
            {
                this.contextMenuStrip1.Items.Add("Move node", null, new EventHandler(this.ContextMenuStrip1_MoveNode));
            }
            else if (Selection.SelectedElementsCount > 0)
            {
                this.contextMenuStrip1.Items.Add("Move selection", null, new EventHandler(this.ContextMenuStrip1_MoveSelection));
            }
        }

        /// <summary>
        /// Moves the selected node by the distance asked for.
        /// </summary>
        protected virtual void ContextMenuStrip1_MoveNode(object sender, EventArgs e)
        {
            MoveSelectionBy();
        }

        /// <summary>
        /// Moves the selection by the distance asked for.
        /// </summary>
        protected virtual void ContextMenuStrip1_MoveSelection(object sender, EventArgs e)
        {
            MoveSelectionBy();
        }

        private void MoveSelectionBy()
        {
            using (MoveSelection dialog = new MoveSelection())
            {
                dialog.UseDeltaX = true;
                dialog.UseDeltaY = true;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    StartDragging(new System.Drawing.Point());
                    doDragging = false;
                    RelocateElements(dialog.DeltaX, dialog.DeltaY, new Point(Math.Min(Math.Max(0.0, chart_RotorAngle.C2XAxis.LowerBound), chart_RotorAngle.C2XAxis.UpperBound), 0.0));
                    UpdateCurve();
                }
            }
        }

        /// <summary>
        /// Escape ends the current action.
        /// </summary>
        protected virtual void Chart_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                doDragging = false;
                CurrentAction = enumCurrentCurveWindowAction.None;
            }
        }

        /// <summary>
        /// Sets the unit the curve's values are shown in (a PositionDisplay, VelocityDisplay,
        /// AccelerationDisplay or JerkDisplay value).
        /// </summary>
        protected virtual void SetCurrentUnit(Enum value)
        {
            if (value is PositionDisplay)
            {
                curve.PositionUnit = (PositionDisplay)value;
            }
            else if (value is VelocityDisplay)
            {
                curve.VelocityUnit = (VelocityDisplay)value;
            }
            else if (value is AccelerationDisplay)
            {
                curve.AccelerationUnit = (AccelerationDisplay)value;
            }
            else if (value is JerkDisplay)
            {
                curve.JerkUnit = (JerkDisplay)value;
            }
            UpdateCurve();
        }

        /// <summary>
        /// The rotor angle chart as an image, for printing.
        /// </summary>
        public Image GetChartImage()
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, chart_RotorAngle.Width), Math.Max(1, chart_RotorAngle.Height));
            chart_RotorAngle.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            return bitmap;
        }
    }
}
