/*
 * Serves as the base form for scope-style trace views: it pairs eight signal chooser controls with
 * one chart and draws each chosen signal in its own chart area. The constructor creates the
 * choosers, lists them in order and seeds a chooser-to-series map with null entries, then lays out
 * the choosers and the chart. The Load event subscribes the y-scale and y-offset handlers.
 * Subclasses call the VisualizeSeries overloads to create an area, a series and a dashed zero-line
 * annotation for each signal; this fills the map that the color, rescale, zoom and tooltip code
 * use to find a chooser's series. SuspendVisualization is raised around chooser changes so that
 * those changes don't cause nested redraws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;

namespace Dorrevia.Toolbox.ScopePrototype
{
    public class ScopeSubtoolBase : ExtensionForm
    {
        #region Constants

        public const string TRIGGERED_STRING = "Triggered";
        public const string WAITING_STRING = "Waiting";
        public const string READY_STRING = "Ready";
        public const string ACQUIRING_STRING = "Acquiring";

        /// <summary>
        /// Lower limit for Resolution. It is also the cursor interval of every chart area created
        /// by the area-creating VisualizeSeries overload.
        /// </summary>
        protected const double RESOLUTION_MIN_VALUE = 0.001d;

        #endregion

        #region Properties

        /// <summary>
        /// While true, sc_YAxisScaleChanged and sc_YAxisOffsetChanged return without redrawing.
        /// RoundScalings and the area-creating VisualizeSeries raise it while they set chooser
        /// factors, so those property changes cause no redraw partway through.
        /// </summary>
        protected bool SuspendVisualization
        {
            get { return this.m_suspendVisualization; }
            set { this.m_suspendVisualization = value; }
        }

        /// <summary>
        /// Start of the x-axis view, in sample points, which ApplyZoom passes to ScaleView.Zoom.
        /// Both SetZoom overloads set it together with ViewSize.
        /// </summary>
        protected double ViewPos
        {
            get;
            set;
        }

        /// <summary>
        /// Length of the x-axis view in sample points. ApplyZoom also derives Resolution from it.
        /// </summary>
        protected double ViewSize
        {
            get;
            set;
        }

        /// <summary>
        /// The time between two samples in [ms].
        /// </summary>
        protected double Resolution
        {
            get
            {
                return this.m_resolution;
            }

            // Any value below RESOLUTION_MIN_VALUE, zero and negative values included, is stored
            // as 100 rather than as the minimum. For example, SetZoom assigns 0 when there is no
            // data and Resolution then reads 100.
            set
            {
                const double min = RESOLUTION_MIN_VALUE;
                if (value < min)
                {
                    this.m_resolution = 100;
                }
                else
                {
                    this.m_resolution = value;
                }
            }
        }

        /// <summary>
        /// Converts the sample spacing in milliseconds to samples per second: a Resolution of 0.5
        /// gives 2000. Before Resolution is first assigned, the backing field is 0 and the double
        /// division gives positive infinity.
        /// </summary>
        protected double Frequency
        {
            get
            {
                return 1000.0d / Resolution;
            }
        }

        #endregion

        #region Controls

        /// <summary>
        /// The eight choosers, numbered 1 to 8 through SignalIndex. The constructor creates them
        /// and DisposeGraph sets them back to null.
        /// </summary>
        protected SignalChooser signalChooser1;
        protected SignalChooser signalChooser2;
        protected SignalChooser signalChooser3;
        protected SignalChooser signalChooser4;
        protected SignalChooser signalChooser5;
        protected SignalChooser signalChooser6;
        protected SignalChooser signalChooser7;
        protected SignalChooser signalChooser8;
        protected HookChart chart1;
        protected System.Windows.Forms.ToolTip toolTip1;

        #endregion

        #region Fields

        /// <summary>
        /// Maps each chooser to the series last drawn for it. The constructor adds every chooser
        /// with a null value so that indexer lookups in the handlers find the key before anything
        /// is drawn. VisualizeSeries replaces the null with the real series, and readers check for
        /// null before use.
        /// </summary>
        protected Dictionary<SignalChooser, Series> m_signalSeries = new Dictionary<SignalChooser, Series>();
        /// <summary>
        /// Choosers ordered by signal index, so list position equals SignalIndex minus 1. The
        /// chooserIndex of VisualizeSeries addresses this list, and UpdateScale computes that index
        /// the same way.
        /// </summary>
        protected List<SignalChooser> m_signalChoosers;
        private bool m_suspendVisualization;

        private double m_resolution;

        /// <summary>
        /// Container created in InitializeComponent. It owns toolTip1 and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructor

        public ScopeSubtoolBase()
        {
            // The choosers must exist before CustomInit runs, because CustomInit configures them
            // and adds them to the form.
            this.signalChooser1 = new SignalChooser();
            this.signalChooser2 = new SignalChooser();
            this.signalChooser3 = new SignalChooser();
            this.signalChooser4 = new SignalChooser();
            this.signalChooser5 = new SignalChooser();
            this.signalChooser6 = new SignalChooser();
            this.signalChooser7 = new SignalChooser();
            this.signalChooser8 = new SignalChooser();
            m_signalChoosers = new List<SignalChooser>();

            // The list order here fixes how chooserIndex maps to a chooser: index 0 is chooser 1.
            m_signalChoosers.Add(this.signalChooser1);
            m_signalChoosers.Add(this.signalChooser2);
            m_signalChoosers.Add(this.signalChooser3);
            m_signalChoosers.Add(this.signalChooser4);
            m_signalChoosers.Add(this.signalChooser5);
            m_signalChoosers.Add(this.signalChooser6);
            m_signalChoosers.Add(this.signalChooser7);
            m_signalChoosers.Add(this.signalChooser8);

            // Null placeholders; the real series are stored by VisualizeSeries.
            m_signalSeries.Add(signalChooser1, null);
            m_signalSeries.Add(signalChooser2, null);
            m_signalSeries.Add(signalChooser3, null);
            m_signalSeries.Add(signalChooser4, null);
            m_signalSeries.Add(signalChooser5, null);
            m_signalSeries.Add(signalChooser6, null);
            m_signalSeries.Add(signalChooser7, null);
            m_signalSeries.Add(signalChooser8, null);

            // InitializeComponent creates chart1 and the components container, so it must run
            // before CustomInit configures the chart and creates the tooltip.
            this.InitializeComponent();

            CustomInit();

            // The scale and offset handlers are attached on Load rather than here, so chooser
            // changes made during construction don't reach them.
            this.Load += ScopeSubtoolBase_Load;
        }

        #endregion

        #region Events

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if the object disposal was caused by a call from the Dispose method.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose call, not when called
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Attaches both y-axis handlers to every chooser in list order.
        /// </summary>
        private void ScopeSubtoolBase_Load(object sender, EventArgs e)
        {
            foreach (SignalChooser sc in m_signalChoosers)
            {
                sc.YAxisScaleChanged += new SignalChooser.YAxisScaleChangedEventHandler(sc_YAxisScaleChanged);
                // The offset event reuses the scale delegate type. Its double argument is passed
                // on to UpdateScale as the new offset.
                sc.YAxisOffsetChanged += new SignalChooser.YAxisScaleChangedEventHandler(sc_YAxisOffsetChanged);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Sets the main properties of the signal choosers.
        /// </summary>
        private void InitializeSignalChoosers()
        {
            //
            // signalChooser8
            //
            this.signalChooser8.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // The choosers sit in one row at y = 422, spaced 109 pixels apart from x = 12 (12,
            // 121, 230 and so on up to 775). Anchoring bottom-left keeps them below the chart when
            // the form is resized.
            this.signalChooser8.Location = new System.Drawing.Point(775, 422);
            this.signalChooser8.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser8.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser8.Name = "signalChooser8";
            this.signalChooser8.SelectedSignal = null;
            this.signalChooser8.SignalEnabled = false;
            // SignalIndex gives the chooser's position in m_signalChoosers plus one, which
            // UpdateScale relies on.
            this.signalChooser8.SignalIndex = 8;
            this.signalChooser8.SignalText = "8";
            this.signalChooser8.Size = new System.Drawing.Size(103, 173);
            // Each TabIndex is its SignalIndex plus one, leaving 0 to the chart.
            this.signalChooser8.TabIndex = 9;
            this.signalChooser8.Clear();
            // All eight choosers share one color handler, which identifies the chooser from the
            // sender.
            this.signalChooser8.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
            //
            // signalChooser7
            //
            this.signalChooser7.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // Same settings as chooser 8, placed 109 pixels further left, with index and tab order
            // one lower.
            this.signalChooser7.Location = new System.Drawing.Point(666, 422);
            this.signalChooser7.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser7.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser7.Name = "signalChooser7";
            this.signalChooser7.SelectedSignal = null;
            this.signalChooser7.SignalEnabled = false;
            this.signalChooser7.SignalIndex = 7;
            this.signalChooser7.SignalText = "7";
            this.signalChooser7.Size = new System.Drawing.Size(103, 173);
            this.signalChooser7.TabIndex = 8;
            this.signalChooser7.Clear();
            this.signalChooser7.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
            //
            // signalChooser6
            //
            this.signalChooser6.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.signalChooser6.Location = new System.Drawing.Point(557, 422);
            this.signalChooser6.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser6.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser6.Name = "signalChooser6";
            this.signalChooser6.SelectedSignal = null;
            this.signalChooser6.SignalEnabled = false;
            this.signalChooser6.SignalIndex = 6;
            this.signalChooser6.SignalText = "6";
            this.signalChooser6.Size = new System.Drawing.Size(103, 173);
            this.signalChooser6.TabIndex = 7;
            this.signalChooser6.Clear();
            this.signalChooser6.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
            //
            // signalChooser5
            //
            this.signalChooser5.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.signalChooser5.Location = new System.Drawing.Point(448, 422);
            this.signalChooser5.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser5.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser5.Name = "signalChooser5";
            this.signalChooser5.SelectedSignal = null;
            this.signalChooser5.SignalEnabled = false;
            this.signalChooser5.SignalIndex = 5;
            this.signalChooser5.SignalText = "5";
            this.signalChooser5.Size = new System.Drawing.Size(103, 173);
            this.signalChooser5.TabIndex = 6;
            this.signalChooser5.Clear();
            this.signalChooser5.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
            //
            // signalChooser4
            //
            this.signalChooser4.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.signalChooser4.Location = new System.Drawing.Point(339, 422);
            this.signalChooser4.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser4.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser4.Name = "signalChooser4";
            this.signalChooser4.SelectedSignal = null;
            this.signalChooser4.SignalEnabled = false;
            this.signalChooser4.SignalIndex = 4;
            this.signalChooser4.SignalText = "4";
            this.signalChooser4.Size = new System.Drawing.Size(103, 173);
            this.signalChooser4.TabIndex = 5;
            this.signalChooser4.Clear();
            this.signalChooser4.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
            //
            // signalChooser3
            //
            this.signalChooser3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.signalChooser3.Location = new System.Drawing.Point(230, 422);
            this.signalChooser3.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser3.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser3.Name = "signalChooser3";
            this.signalChooser3.SelectedSignal = null;
            this.signalChooser3.SignalEnabled = false;
            this.signalChooser3.SignalIndex = 3;
            this.signalChooser3.SignalText = "3";
            this.signalChooser3.Size = new System.Drawing.Size(103, 173);
            this.signalChooser3.TabIndex = 4;
            this.signalChooser3.Clear();
            this.signalChooser3.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
            //
            // signalChooser2
            //
            this.signalChooser2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.signalChooser2.Location = new System.Drawing.Point(121, 422);
            this.signalChooser2.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser2.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser2.Name = "signalChooser2";
            this.signalChooser2.SelectedSignal = null;
            this.signalChooser2.SignalEnabled = false;
            this.signalChooser2.SignalIndex = 2;
            this.signalChooser2.SignalText = "2";
            this.signalChooser2.Size = new System.Drawing.Size(103, 173);
            this.signalChooser2.TabIndex = 3;
            this.signalChooser2.Clear();
            this.signalChooser2.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
            //
            // signalChooser1
            //
            this.signalChooser1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // Chooser 1 is leftmost, at x = 12.
            this.signalChooser1.Location = new System.Drawing.Point(12, 422);
            this.signalChooser1.MaximumSize = new System.Drawing.Size(180, 173);
            this.signalChooser1.MinimumSize = new System.Drawing.Size(103, 173);
            this.signalChooser1.Name = "signalChooser1";
            this.signalChooser1.SelectedSignal = null;
            this.signalChooser1.SignalEnabled = false;
            this.signalChooser1.SignalIndex = 1;
            this.signalChooser1.SignalText = "1";
            this.signalChooser1.Size = new System.Drawing.Size(103, 173);
            this.signalChooser1.TabIndex = 2;
            this.signalChooser1.Clear();
            this.signalChooser1.ColorChanged += new SignalChooser.ColorChangedEventHandler(signalChooser_ColorChanged);
        }

        /// <summary>
        /// Builds the single area named Default, two placeholder FastLine series and a title. It
        /// then attaches the view and annotation handlers, with all settings batched between
        /// BeginInit and EndInit.
        /// </summary>
        private void InitializeChart()
        {
            ChartArea chartArea1 = new ChartArea();
            Series series2 = new Series();
            Series series3 = new Series();
            Title title1 = new Title();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            // Asks the chart to suppress its non-critical exceptions.
            this.chart1.SuppressExceptions = true;
            //
            // chart1
            //
            this.chart1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.chart1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.chart1.BackGradientStyle = GradientStyle.TopBottom;
            this.chart1.BackSecondaryColor = System.Drawing.Color.White;
            this.chart1.BorderlineWidth = 0;
            chartArea1.Area3DStyle.Inclination = 15;
            chartArea1.Area3DStyle.IsClustered = true;
            chartArea1.Area3DStyle.IsRightAngleAxes = false;
            chartArea1.Area3DStyle.Perspective = 10;
            chartArea1.Area3DStyle.Rotation = 10;
            chartArea1.Area3DStyle.WallWidth = 0;
            chartArea1.AxisX.LabelAutoFitStyle = ((LabelAutoFitStyles)(((LabelAutoFitStyles.IncreaseFont | LabelAutoFitStyles.DecreaseFont)
            | LabelAutoFitStyles.WordWrap)));
            chartArea1.AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold);
            chartArea1.AxisX.LineColor = System.Drawing.Color.FromArgb(64, 64, 64, 64);
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.FromArgb(64, 64, 64, 64);
            chartArea1.AxisX.ScrollBar.LineColor = System.Drawing.Color.Black;
            chartArea1.AxisX.ScrollBar.Size = 10D;
            chartArea1.AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold);
            chartArea1.AxisY.LineColor = System.Drawing.Color.FromArgb(64, 64, 64, 64);
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.FromArgb(64, 64, 64, 64);
            chartArea1.AxisY.ScrollBar.LineColor = System.Drawing.Color.Black;
            chartArea1.AxisY.ScrollBar.Size = 10D;
            chartArea1.BackColor = System.Drawing.Color.Gainsboro;
            chartArea1.BackGradientStyle = GradientStyle.TopBottom;
            chartArea1.BackSecondaryColor = System.Drawing.Color.White;
            chartArea1.BorderColor = System.Drawing.Color.FromArgb(64, 64, 64, 64);
            chartArea1.BorderDashStyle = ChartDashStyle.Solid;
            // Cursors and range selection are enabled on both axes, so the user can select a
            // region of the Default area.
            chartArea1.CursorX.IsUserEnabled = true;
            chartArea1.CursorX.IsUserSelectionEnabled = true;
            chartArea1.CursorY.IsUserEnabled = true;
            chartArea1.CursorY.IsUserSelectionEnabled = true;
            // The first area added has index 0, which ApplyZoom and
            // SetHorizontalAnnotationTooltips read as ChartAreas[0].
            chartArea1.Name = "Default";
            chartArea1.ShadowColor = System.Drawing.Color.Transparent;
            this.chart1.ChartAreas.Add(chartArea1);
            this.chart1.Location = new System.Drawing.Point(214, 28);
            this.chart1.Name = "chart1";
            series2.BorderColor = System.Drawing.Color.FromArgb(180, 26, 59, 105);
            series2.ChartArea = "Default";
            series2.ChartType = SeriesChartType.FastLine;
            series2.Name = "Series1";
            series2.ShadowColor = System.Drawing.Color.Black;
            series3.BorderColor = System.Drawing.Color.FromArgb(180, 26, 59, 105);
            series3.ChartArea = "Default";
            series3.ChartType = SeriesChartType.FastLine;
            series3.Color = System.Drawing.Color.FromArgb(224, 64, 10);
            series3.Name = "Series2";
            series3.ShadowColor = System.Drawing.Color.Black;
            // These two series are placed in the Default area. Signal series get their own areas
            // and names in VisualizeSeries.
            this.chart1.Series.Add(series2);
            this.chart1.Series.Add(series3);
            this.chart1.Size = new System.Drawing.Size(659, 388);
            this.chart1.TabIndex = 0;
            title1.Font = new System.Drawing.Font("Trebuchet MS", 12F, ((System.Drawing.FontStyle)(((System.Drawing.FontStyle.Bold)))));
            title1.ForeColor = System.Drawing.Color.FromArgb(26, 59, 105);
            title1.Name = "Title1";
            title1.ShadowColor = System.Drawing.Color.FromArgb(32, 0, 0, 0);
            title1.ShadowOffset = 3;
            this.chart1.Titles.Add(title1);
            // The view-changing and annotation handlers forward to overridable methods. The
            // view-changed handler rescales every enabled chooser.
            this.chart1.AxisViewChanging += new EventHandler<ViewEventArgs>(this.chart1_AxisViewChanging);
            this.chart1.AxisViewChanged += new EventHandler<ViewEventArgs>(this.chart1_AxisViewChanged);
            this.chart1.AnnotationPositionChanging += new EventHandler<AnnotationPositionChangingEventArgs>(this.chart1_AnnotationPositionChanging);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
        }

        #region Helper methods for the charts

        /// <summary>
        /// Tears down the chart and the choosers. Annotations are disposed one by one, and any
        /// exception is swallowed so that one failure doesn't stop the rest. The collection is
        /// cleared after the loop, because the loop enumerates it. The chart and choosers are
        /// disposed only if not already disposed. Afterwards the chooser fields are null and the
        /// list and map are empty, so any lookup keyed by a chooser finds nothing.
        /// </summary>
        protected void DisposeGraph()
        {
            foreach (Annotation annotation in this.chart1.Annotations)
            {
                try
                {
                    annotation.Dispose();
                }
                catch
                {
                }
            }

            this.chart1.Annotations.Clear();

            if (!this.chart1.IsDisposed)
            {
                this.chart1.Dispose();
            }

            foreach (SignalChooser sc in m_signalChoosers)
            {
                if (!sc.IsDisposed)
                {
                    sc.Dispose();
                }
            }

            m_signalChoosers.Clear();
            this.signalChooser1 = null;
            this.signalChooser2 = null;
            this.signalChooser3 = null;
            this.signalChooser4 = null;
            this.signalChooser5 = null;
            this.signalChooser6 = null;
            this.signalChooser7 = null;
            this.signalChooser8 = null;

            m_signalSeries.Clear();
        }

        /// <summary>
        /// Change the color of a series.
        /// </summary>
        /// <param name="sender">The SignalChooser.</param>
        /// <param name="c">The color.</param>
        private void signalChooser_ColorChanged(object sender, Color c)
        {
            // The sender must be one of the mapped choosers. A null sender or one that isn't a key
            // makes the dictionary indexer throw, for example after DisposeGraph has cleared the
            // map.
            SignalChooser sc = sender as SignalChooser;
            if (m_signalSeries[sc] != null)
            {
                m_signalSeries[sc].Color = c;

                // The chooser's curve type is applied again on each color change, together with
                // the new color.
                m_signalSeries[sc].ChartType = sc.CurveType;
                try
                {
                    // The area is looked up by the series name, because VisualizeSeries gives an
                    // area and its series the same name. The area's Tag holds its zero-line
                    // annotation, which is hidden exactly when the new color is Transparent. Any
                    // exception from the lookup is ignored, so a series without a matching area
                    // still gets its new color.
                    ChartArea chartArea = this.chart1.ChartAreas[m_signalSeries[sc].Name];

                    if (chartArea.Tag != null && chartArea.Tag is HorizontalLineAnnotation)
                    {
                        (this.chart1.ChartAreas[m_signalSeries[sc].Name].Tag as HorizontalLineAnnotation).Visible = (c != System.Drawing.Color.Transparent);
                    }
                }
                catch
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// Creates the components container and chart1. The chart's settings are applied later, in
        /// InitializeChart.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            // 
            // ScopeSubtoolBase
            // 
            this.ClientSize = new System.Drawing.Size(727, 331);
            this.Name = "ScopeSubtoolBase";
            this.chart1 = new HookChart();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Configures the choosers and the chart first, then adds them to the form from chooser 8
        /// down to chooser 1 and the chart last.
        /// </summary>
        private void CustomInit()
        {
            InitializeSignalChoosers();
            InitializeChart();
            this.Controls.Add(this.signalChooser8);
            this.Controls.Add(this.signalChooser7);
            this.Controls.Add(this.signalChooser6);
            this.Controls.Add(this.signalChooser5);
            this.Controls.Add(this.signalChooser4);
            this.Controls.Add(this.signalChooser3);
            this.Controls.Add(this.signalChooser2);
            this.Controls.Add(this.signalChooser1);
            this.Controls.Add(this.chart1);
            // Moves the chart to child index 0, the front of the z-order.
            this.Controls.SetChildIndex(this.chart1, 0);
            // The tooltip is registered with components, so Dispose releases it.
            this.toolTip1 = new ToolTip(components);
        }

        /// <summary>
        /// Called by inheriting classes to configure sampling rates.
        /// </summary>
        protected virtual void ConfigSamplingRate(Control rtCtrl, Control ftCtrl, Control stCtrl, Control lblCtrl = null)
        {
            // Parse task times and update UI
            TraceControl traceCtrl = TraceControl.GetTraceControl(this.Device);
            // Sampling rates are read per task level and treated as microseconds. Values of 1000
            // or more are integer-divided by 1000 and labelled ms, so 1500 shows "1ms" and 250
            // shows "250us".
            int rtTime = traceCtrl.GetSamplingRateForTaskLevel(TaskLevel.RealTime);
            int ftTime = traceCtrl.GetSamplingRateForTaskLevel(TaskLevel.Fast);
            int stTime = traceCtrl.GetSamplingRateForTaskLevel(TaskLevel.SlowTask);
            string rtUnit = "";
            string ftUnit = "";
            string stUnit = "";
            if (rtTime >= 1000)
            {
                rtTime = rtTime / 1000;
                rtUnit = "ms";
            }
            else
            {
                rtUnit = "us";
            }
            if (ftTime >= 1000)
            {
                ftTime = ftTime / 1000;
                ftUnit = "ms";
            }
            else
            {
                ftUnit = "us";
            }
            if (stTime >= 1000)
            {
                stTime = stTime / 1000;
                stUnit = "ms";
            }
            else
            {
                stUnit = "us";
            }
            rtCtrl.Text = rtTime.ToString() + rtUnit;
            ftCtrl.Text = ftTime.ToString() + ftUnit;
            stCtrl.Text = stTime.ToString() + stUnit;

            // The optional label repeats the real-time rate, after its unit conversion.
            if (lblCtrl != null)
            {
                lblCtrl.Text = rtTime.ToString() + rtUnit;
            }
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Forwards to the overridable AxisViewChanging, which is empty in this class.
        /// </summary>
        private void chart1_AxisViewChanging(object sender, ViewEventArgs e)
        {
            this.AxisViewChanging(sender, e);
        }

        /// <summary>
        /// Event raised when the axis view changes.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args object.</param>
        private void chart1_AxisViewChanged(object sender, ViewEventArgs e)
        {
            // After a zoom or scroll, each enabled chooser is redrawn through the UpdateScale hook
            // with its current factor and offset.
            foreach (SignalChooser sc in m_signalChoosers)
            {
                if (sc.SignalEnabled)
                {
                    UpdateScale(sc, sc.YAxisFactor, sc.YAxisOffset);
                }
            }
        }

        /// <summary>
        /// Forwards to the overridable AnnotationPositionChanging, which is empty in this class.
        /// </summary>
        private void chart1_AnnotationPositionChanging(object sender, AnnotationPositionChangingEventArgs e)
        {
            this.AnnotationPositionChanging(sender, e);
        }

        /// <summary>
        /// Redraws only when visualization isn't suspended, the chooser's device has trace data,
        /// and the selected signal is among the trace settings' signals. The device is stored in
        /// the signal's Tag before the redraw, and the chooser's current offset is kept.
        /// </summary>
        protected virtual void sc_YAxisScaleChanged(object sender, double factor)
        {
            if (!this.SuspendVisualization)
            {
                SignalChooser sc = sender as SignalChooser;
                TraceControl trc = TraceControl.GetTraceControl(sc.Device);
                if (trc.TraceData != null && trc.TraceSettings.Signals.Contains(sc.SelectedSignal))
                {
                    sc.SelectedSignal.Tag = sc.Device;
                    UpdateScale(sc, factor, sc.YAxisOffset);
                }
            }
        }
        
        /// <summary>
        /// Works like the scale handler, but it also returns when the sender isn't a chooser or has
        /// no device. The double argument becomes the offset while the current factor is kept.
        /// </summary>
        protected virtual void sc_YAxisOffsetChanged(object sender, double factor)
        {
            if (!this.SuspendVisualization)
            {
                SignalChooser sc = sender as SignalChooser;
                if (sc == null || sc.Device == null)
                {
                    return;
                }
                TraceControl trc = TraceControl.GetTraceControl(sc.Device);
                if (trc.TraceData != null && trc.TraceSettings.Signals.Contains(sc.SelectedSignal))
                {
                    sc.SelectedSignal.Tag = sc.Device;
                    UpdateScale(sc, sc.YAxisFactor, factor);
                }
            }
        }

        /// <summary>
        /// Set the scaling in a way so that the zero point is in the middle of the windows.
        /// </summary>
        /// <param name="zeroInMid">Zero in the middle if true.</param>
        /// <param name="alignSignals">Use a common scaling for signals with the same unit if true.</param>
        protected void RoundScalings(bool zeroInMid, bool alignSignals)
        {
            // Per unit name, the largest absolute value over all enabled choosers with that unit,
            // filled only when alignSignals is set. For example, volt signals ranging over [-2, 1]
            // and [0, 3] give 3 for their unit.
            Dictionary<string, double> maxValueForUnit = new Dictionary<string, double>();

            if (alignSignals)
            {
                foreach (SignalChooser sc in m_signalChoosers)
                {
                    // Enabled choosers must have a selected signal. Blank or whitespace-only units
                    // are left out of alignment, and those signals use their own range below.
                    if (sc.SignalEnabled && !string.IsNullOrEmpty(sc.SelectedSignal.UnitName.Trim()))
                    {
                        double maxValue = Math.Max(Math.Abs(sc.MinY), Math.Abs(sc.MaxY));
                        if (maxValueForUnit.ContainsKey(sc.SelectedSignal.UnitName))
                        {
                            maxValueForUnit[sc.SelectedSignal.UnitName] = Math.Max(maxValueForUnit[sc.SelectedSignal.UnitName], maxValue);
                        }
                        else
                        {
                            maxValueForUnit.Add(sc.SelectedSignal.UnitName, maxValue);
                        }
                    }
                }
            }

            foreach (SignalChooser sc in m_signalChoosers)
            {
                if (sc.SignalEnabled)
                {
                    if (zeroInMid)
                    {
                        // Find the maximum absolute value and prepare for the correct amount of zooming
                        double maxValue;
                        if (alignSignals && !string.IsNullOrEmpty(sc.SelectedSignal.UnitName.Trim()))
                        {
                            maxValue = maxValueForUnit[sc.SelectedSignal.UnitName];
                        }
                        else
                        {
                            maxValue = Math.Max(Math.Abs(sc.MinY), Math.Abs(sc.MaxY));
                        }
                        // Ratio of the largest magnitude to the chooser's amplitude, or the
                        // magnitude itself when the amplitude is 0. With maxValue 3 and Amplitude
                        // 1.5 the ratio is 2, and the displayed factor is multiplied by 2 × 2 = 4
                        // before MathHelper.RoundAmplitude rounds it.
                        double ampFactor = sc.Amplitude == 0 ? maxValue : maxValue / sc.Amplitude;

                        // Set zoom factor and round values
                        this.SuspendVisualization = true;
                        // The factor, bounds and displayed factor are changed while visualization
                        // is suspended, so none of them triggers a redraw.
                        sc.YAxisFactor = 0.9d;
                        sc.SetBounds(sc.MinY, sc.MaxY);
                        sc.YAxisFactorDisplay = MathHelper.RoundAmplitude(sc.YAxisFactorDisplay * ampFactor * 2);
                        this.SuspendVisualization = false;

                        // Set offset to 0, to be in the middle
                        sc.YAxisOffset = 0;
                    }
                    else
                    {
                        // Without zeroInMid, each enabled chooser is fitted by its own SetToFit.
                        sc.SetToFit(false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Empty hook that the scale and offset handlers and chart1_AxisViewChanged call to redraw
        /// one chooser. Subclasses override it.
        /// </summary>
        protected virtual void UpdateScale(SignalChooser sc, double scale, double offset)
        { 
        }

        #endregion

        #region Representation methods

        /// <summary>
        /// Update the view of the signal represented by the given series with a new scale and offset.
        /// </summary>
        /// <param name="sc">The signal chooser with wich the signal is selected.</param>
        /// <param name="traceData">The most recent data object.</param>
        /// <param name="scale">The scaling factor.</param>
        /// <param name="offset">The offset.</param>
        protected void UpdateScale(SignalChooser sc, TraceData traceData, double scale, double offset)
        {
            // Returns without drawing when the form is disposed, the chart is gone, the chooser is
            // unknown or has no series yet, there is no trace data, or the selected trace has no
            // values.
            if (this.IsDisposed || this.chart1 == null || sc == null || !m_signalSeries.ContainsKey(sc) || m_signalSeries[sc] == null || traceData == null || traceData.ScaledValues[traceData.SelectedTrace].Count == 0)
                return;
            // Matches the list position used by VisualizeSeries. Only this local copy is advanced
            // by the ref call.
            int chooserIndex = sc.SignalIndex - 1;
            // Redraws into the existing area, found by the series name, instead of creating a new
            // one.
            ChartArea ca = this.chart1.ChartAreas[m_signalSeries[sc].Name];
            SignalDescriptor sd = sc.SelectedSignal;
            // A signal that is absent from the selected trace is not drawn.
            if (!traceData.ScaledValues[traceData.SelectedTrace].ContainsKey(sd))
                return;
            VisualizeSeries(ca, sd,
                traceData.ScaledValues[traceData.SelectedTrace][sd], // Signal values
                scale,
                offset,
                sc.AlignCountPre,
                sc.AlignCountPost,
                ref chooserIndex,
                null);
        }

        /// <summary>
        /// Base method for the AxisViewChanging method.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The ViewEventArgs object.</param>
        protected virtual void AxisViewChanging(object sender, ViewEventArgs e)
        {
        }

        /// <summary>
        /// Base method for the AnnotationPositionChanging method.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The AnnotationPositionChangingEventArgs object.</param>
        protected virtual void AnnotationPositionChanging(object sender, AnnotationPositionChangingEventArgs e)
        {
        }

        /// <summary>
        /// Finds minimum and maximum in array of values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="min">The found minimum value.</param>
        /// <param name="max">The found maximum value.</param>
        private void GetMinMax(double[] values, out double min, out double max)
        {
            // Seeded with extreme values, so an empty array returns min = MaxValue and max =
            // MinValue. NaN values fail both comparisons and are ignored.
            min = double.MaxValue;
            max = double.MinValue;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] < min)
                    min = values[i];
                if (values[i] > max)
                    max = values[i];
            }
        }

        /// <summary>
        /// Adds one series in an already existing area.
        /// </summary>
        /// <param name="ca">The area to where the series should be added.</param>
        /// <param name="signalDescriptor">The signal descriptor.</param>
        /// <param name="vals">The variable's values.</param>
        /// <param name="scale">The scale factor.</param>
        /// <param name="yOffset">The offset of the y-axis.</param>
        /// <param name="alignCountPre">Align the signal n points to the right.</param>
        /// <param name="alignCountPost">Align the signal n points to the left.</param>
        /// <param name="chooserIndex">The current index for the chooser.</param>
        /// <returns>The title of the signal, or null if nothing was drawn.</returns>
        protected string VisualizeSeries(ChartArea ca, SignalDescriptor signalDescriptor, double[] vals, double scale, double yOffset,
            int alignCountPre, int alignCountPost, ref int chooserIndex, string lastChartAreaName)
        {
            // Redraws one signal into an existing area and updates its chooser. A null or empty
            // array returns null without touching the chart, the chooser or chooserIndex.
            if (vals == null || vals.Length == 0)
                return null;

            // Make sure we don't get too large numbers
            double[] valsCopy = new double[vals.Length];
            // Clamping and the flat-signal adjustment work on a copy, so the caller's array stays
            // unchanged.
            vals.CopyTo(valsCopy, 0);
            for (int i = 0; i < valsCopy.Length; i++)
            {
                // Magnitudes above uint.MaxValue (4294967295) are clamped to that value with their
                // sign kept.
                if (Math.Abs(valsCopy[i]) > uint.MaxValue)
                {
                    if (valsCopy[i] > 0)
                        valsCopy[i] = uint.MaxValue;
                    else
                        valsCopy[i] = -uint.MaxValue;
                }
            }

            double min;
            double max;
            GetMinMax(valsCopy, out min, out max);
            double scaleOffset = 0;

            // A flat signal gets a nonzero range by replacing its last sample. All 5s turn the
            // last sample into 0 (range 0 to 5), all -5s also end in 0 (range -5 to 0), and all
            // zeros end in 1 (range 0 to 1).
            if (min == max)
            {
                if (min < 0)
                {
                    valsCopy[valsCopy.Length - 1] = 0;
                    max = 0;
                }
                else if (min > 0)
                {
                    valsCopy[valsCopy.Length - 1] = 0;
                    min = 0;
                }
                else
                {
                    valsCopy[valsCopy.Length - 1] = 1;
                    max = 1;
                }
            }

            // Check selected scaling factor, to avoid generating huge amount of data
            scale = Math.Min(500d, scale);

            // Calculate the points to be drawn
            double[] aux;
            // If MathHelper.TransformPoints fails, nothing is drawn and null is returned, before
            // the chooser is updated.
            if (!MathHelper.TransformPoints(valsCopy, scale, yOffset, out scaleOffset, out aux))
            {
                return null;
            }

            // Indicate the default Y axis displacement for the selected signal
            double defaultDisplacement = scaleOffset - 250d;
            m_signalChoosers[chooserIndex].DefaultYAxisOffset = defaultDisplacement;

            // Basic alignment of the signal points
            m_signalChoosers[chooserIndex].AlignCountPre = alignCountPre;
            m_signalChoosers[chooserIndex].AlignCountPost = alignCountPost;

            // Indicate the minimum and maximum values for the selected signal
            m_signalChoosers[chooserIndex].SetBounds(min, max);

            // The title of the signal
            string title = signalDescriptor.NameForChart;

            HorizontalLineAnnotation zeroAnnotation = null;
            // Each area's Tag holds its zero-line annotation, and the annotation's Tag points back
            // to the area. The first draw creates the annotation and later draws reuse it. The
            // color handler and the tooltip code follow this link.
            if (ca.Tag == null)
            {
                // Draw the line at offset 0
                zeroAnnotation = new HorizontalLineAnnotation();
                zeroAnnotation.IsInfinitive = true;
                this.chart1.Annotations.Add(zeroAnnotation);

                zeroAnnotation.AllowMoving = true;
                zeroAnnotation.LineWidth = 1;
                zeroAnnotation.LineDashStyle = ChartDashStyle.DashDot;
                zeroAnnotation.Tag = ca;
                ca.Tag = zeroAnnotation;
            }
            else
            {
                zeroAnnotation = ca.Tag as HorizontalLineAnnotation;
            }

            // Put the 0 line in the middle
            double temp = -1 * defaultDisplacement + yOffset / (m_signalChoosers[chooserIndex].YPerDiv * 10) * 500d;
            // The zero line takes the color of the series that shares the area's name.
            zeroAnnotation.LineColor = this.chart1.Series[ca.Name].Color;
            // Fraction of the 500 band measured from the top. ScaleViewCoordinates converts it to
            // the annotation's Y, taking the chart height and, when zoomed, the scrollbar into
            // account.
            double val = 1 - ((scaleOffset) + temp) / 500d;
            zeroAnnotation.Y = MathHelper.ScaleViewCoordinates(val, this.chart1.ClientSize.Height,
                ca.AxisX.ScaleView.IsZoomed, ca.AxisX.ScrollBar.Size);

            // Setup the points in the series
            string seriesName = signalDescriptor.NameForChart;
            // The series must already exist under the signal's chart name; the area-creating
            // overload adds it. Point updates are suspended while the series is refilled and
            // resumed afterwards.
            Series s = this.chart1.Series[seriesName];
            this.chart1.Series[seriesName].ClearPoints(false);
            s.Points.SuspendUpdates();
            for (int i = 0; i < aux.Length; i++)
            {
                double value = aux[i] + temp;
                // Values outside the decimal range are replaced by ±9999 before they are added.
                if ((double)decimal.MaxValue < value)
                {
                    value = 9999d;
                }
                else if (-(double)decimal.MaxValue > value)
                {
                    value = -9999d;
                }
                // Points are shifted right by alignCountPre, so the first sample sits at x =
                // alignCountPre.
                s.Points.Add(new DataPoint(i + alignCountPre, value));
            }
            s.Points.ResumeUpdates();

            // Set the data range
            ca.AxisX.Minimum = 0;
            // The x range spans the pre-padding, the samples and the post-padding: 100 samples
            // with 5 and 3 padding points give 0 to 108.
            ca.AxisX.Maximum = valsCopy.Length + alignCountPre + alignCountPost;

            // Records this series as the chooser's, so the handlers and tooltips can find it.
            m_signalSeries[m_signalChoosers[chooserIndex]] = s;  // Populate the mapping array

            // Advances the caller's index, so its next call fills the next chooser.
            chooserIndex++;

            return title;
        }

        /// <summary>
        /// Adds one series in a new chart area.
        /// </summary>
        /// <param name="signalDescriptor">Signal descriptor object for the series.</param>
        /// <param name="values">Array of values.</param>
        /// <param name="scale">Scale factor.</param>
        /// <param name="yOffset">The offset of the Y axis.</param>
        /// <param name="alignCountPre">The count of points to align the signal to the right.</param>
        /// <param name="alignCountPost">The count of points to align the signal to the left.</param>
        /// <param name="chooserIndex">The index for the chooser.</param>
        /// <param name="lastChartAreaName">If not null - the area to be aligned.</param>
        /// <returns>The title of the signal, or null if nothing was drawn.</returns>
        protected string VisualizeSeries(SignalDescriptor signalDescriptor, double[] values, double scale, double yOffset,
            int alignCountPre, int alignCountPost, ref int chooserIndex, string lastChartAreaName)
        {
            // Form is being disposed - get out
            if (this.IsDisposed)
                return string.Empty;

            // Creates an area and a series, both named after the signal, then draws through the
            // other overload. A disposed form returns an empty string, not null.
            ChartArea ca = this.chart1.ChartAreas.Add(signalDescriptor.NameForChart);

            // Fixes the y range at -1 to 501 around the 0 to 500 band that the drawing offsets in
            // the other overload are measured against.
            ca.AxisY.Maximum = 501d;
            ca.AxisY.Minimum = -1;

            ca.AxisY.IntervalType = DateTimeIntervalType.Number;
            ca.AxisX.IntervalType = DateTimeIntervalType.Number;

            ca.AxisX.ScaleView.MinSize = .01;
            ca.AxisY.ScaleView.MinSize = .01;

            ca.CursorX.Interval = RESOLUTION_MIN_VALUE;
            ca.CursorY.Interval = RESOLUTION_MIN_VALUE;

            ca.AxisX.IsMarginVisible = false;
            ca.AxisY.IsMarginVisible = false;

            ca.AxisX.LineWidth = 0;
            ca.AxisY.LineWidth = 0;

            ca.BorderWidth = 0;

            // Axis labels are hidden, since the y axis holds transformed band values rather than
            // signal units.
            ca.AxisX.LabelStyle = new LabelStyle() { ForeColor = Color.Transparent, Enabled = false };
            ca.AxisY.LabelStyle = new LabelStyle() { ForeColor = Color.Transparent, Enabled = false };

            // The per division for Y axis
            double maxAmlitude = m_signalChoosers[chooserIndex].YPerDiv;

            // Kept because the inner call advances chooserIndex.
            int currentIndex = chooserIndex;
            // The factor is reset to 0.9 with redraws forced off, then the caller's suspend state
            // is restored, so this change doesn't trigger a nested redraw.
            bool suspendCached = this.SuspendVisualization;
            this.SuspendVisualization = true;
            m_signalChoosers[chooserIndex].YAxisFactor = 0.9;
            this.SuspendVisualization = suspendCached;

            Series s = this.chart1.Series.Add(signalDescriptor.NameForChart);
            // Only StepLine is kept; any other curve type is drawn as FastLine.
            s.ChartType =
                m_signalChoosers[chooserIndex].CurveType == SeriesChartType.StepLine ? SeriesChartType.StepLine : SeriesChartType.FastLine;
            s.ChartArea = signalDescriptor.NameForChart;
            // A chooser whose series is hidden gets a transparent color, and its Tag points back
            // to the chooser.
            s.Color = m_signalChoosers[chooserIndex].ShowSeries ? m_signalChoosers[chooserIndex].SignalColor : Color.Transparent;
            s.Tag = m_signalChoosers[chooserIndex];

            string title = VisualizeSeries(ca, signalDescriptor, values, scale, yOffset, alignCountPre, alignCountPost, ref chooserIndex, lastChartAreaName);

            // When nothing was drawn, the new area and series are still in the chart.
            if (title == null)
                return null;

            // With a previous area name, this area is aligned to it in position and axes and drawn
            // transparent without grid or scrollbar, so it overlays that area.
            if (lastChartAreaName != null)
            {
                ca.AlignWithChartArea = lastChartAreaName;
                ca.AlignmentOrientation = AreaAlignmentOrientations.All;
                ca.AlignmentStyle = AreaAlignmentStyles.All;
                ca.AxisY.Interval = 50;

                ca.AxisX.MajorGrid.Enabled = false;
                ca.AxisY.MajorGrid.Enabled = false;
                ca.BackColor = Color.Transparent;
                ca.AxisX.ScrollBar.Enabled = false;
            }
            else
            {
                // Without a previous area, this is the base area: it covers the whole chart at 0,
                // 0, 100 and 100 percent, with a white background and grid.
                ca.Position.Auto = false;
                ca.Position.X = 0.0f;
                ca.Position.Y = 0.0f;
                ca.Position.Width = 100.0f;
                ca.Position.Height = 100.0f;

                if (values.Length > 0)
                {
                    ca.AxisY.Interval = 50;
                    ca.AxisX.Maximum = alignCountPre + values.Length + alignCountPost;
                    ca.AxisX.Minimum = 0;
                    ca.AxisX.MajorGrid.LineColor = Color.LightGray;
                    ca.AxisY.MajorGrid.LineColor = Color.LightGray;
                }

                ca.AxisX.MajorGrid.Enabled = true;
                ca.AxisY.MajorGrid.Enabled = true;
                // Ten grid intervals across the x range, at least 1: 1000 samples without padding
                // give an interval of 100.
                ca.AxisX.Interval = Math.Max((ca.AxisX.Maximum - ca.AxisX.Minimum) / 10.0, 1);
                ca.BackColor = Color.White;
                ca.AxisX.ScrollBar.IsPositionedInside = false;
                ca.AxisX.ScrollBar.BackColor = Color.White;
                ca.AxisX.ScrollBar.ButtonColor = Color.LightGray;
                ca.AxisX.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
            }

            // Taken from the caller's values, not from the clamped copy used for drawing.
            double min = values.Min();
            double max = values.Max();

            // New trace has been loaded - start calibrating the signal from the beginning (take data from trace buffer)
            if (m_signalChoosers[currentIndex].SignalChanged)
            {
                if (max - min !=0)
                {
                    m_signalChoosers[currentIndex].YAxisOffset = -1 * ((max + min) / 2);
                }
            }
            else if (maxAmlitude > 0)
            {
                // An unchanged signal instead gets its unit and bounds, together with the
                // per-division value, when that value is positive.
                m_signalChoosers[currentIndex].CurrentUnit = signalDescriptor.UnitName;
                m_signalChoosers[currentIndex].SetBounds(maxAmlitude, min, max);
            }

            // Cleared so that later redraws keep the user's offset.
            m_signalChoosers[currentIndex].SignalChanged = false;

            return title;
        }

        /// <summary>
        /// Get the auxiliary lines' x positions.
        /// </summary>
        /// <param name="sampleCount">Total sample count.</param>
        /// <param name="aux1XFast">Aux line 1 X position for fast mode.</param>
        /// <param name="aux2XFast">Aux line 2 X position for fast mode.</param>
        /// <param name="aux1XStep">Aux line 1 X position for step mode.</param>
        /// <param name="aux2XStep">Aux line 2 X position for step mode.</param>
        protected void GetAuxLinesX(int sampleCount, out int aux1XFast, out int aux2XFast, out int aux1XStep, out int aux2XStep)
        {
            // Treats the annotations at positions 1 and 2 as the two aux lines, so at least three
            // annotations must exist.
            double x1 = this.chart1.Annotations[1].X;
            double x2 = this.chart1.Annotations[2].X;
            double f1 = x1 - (int)x1;
            double f2 = x2 - (int)x2;

            // Fast mode rounds half up and step mode truncates: x = 12.6 gives 13 for fast mode
            // and 12 for step mode.
            aux1XFast = f1 >= .5 ? (int)x1 + 1 : (int)x1;
            aux2XFast = f2 >= .5 ? (int)x2 + 1 : (int)x2;
            aux1XStep = (int)x1;
            aux2XStep = (int)x2;

            // Results are clamped to the sample range. Since Min is applied last, a sampleCount of
            // 0 yields -1.
            aux1XFast = Math.Min(Math.Max(0, aux1XFast), sampleCount - 1);
            aux2XFast = Math.Min(Math.Max(0, aux2XFast), sampleCount - 1);
            aux1XStep = Math.Min(Math.Max(0, aux1XStep), sampleCount - 1);
            aux2XStep = Math.Min(Math.Max(0, aux2XStep), sampleCount - 1);
        }

        /// <summary>
        /// Builds one tooltip line per enabled, drawn chooser whose signal is in the selected
        /// trace, giving the annotation's height above that area's zero line in signal units.
        /// </summary>
        protected void SetHorizontalAnnotationTooltips(HorizontalLineAnnotation annotation)
        {
            // Compose the content of the tooltip
            StringBuilder sb = new StringBuilder();
            foreach (SignalChooser sc in m_signalChoosers)
            {
                if (sc.SignalEnabled && m_signalSeries[sc] != null)
                {
                    // The zoom state of the first area is used for every signal.
                    bool isZoomed = this.chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed;
                    double height = this.chart1.ClientSize.Height;

                    TraceControl trc = TraceControl.GetTraceControl(sc.Device);
                    if (trc.TraceData != null)
                    {
                        ChartArea ca = this.chart1.ChartAreas[m_signalSeries[sc].Name];
                        if (trc.TraceData.ScaledValues[trc.TraceData.SelectedTrace].ContainsKey(sc.SelectedSignal))
                        {
                            // Get the displacement of the annotation from the middle line
                            double size = isZoomed ? ca.AxisX.ScrollBar.Size : 0;
                            // Both Y positions are converted back to percent of height and then to
                            // fractions, and each is multiplied by ten divisions of YPerDiv. With
                            // YPerDiv 0.5, a current fraction of 0.3 and a zero fraction of 0.5,
                            // the line reads 1.5 - 2.5 = -1.00000.
                            double curr = MathHelper.ReverseScaleViewCoordinates(annotation.Y, height, isZoomed, size) / 100d;
                            double zero = (ca.Tag as HorizontalLineAnnotation).Y;
                            zero = MathHelper.ReverseScaleViewCoordinates(zero, height, isZoomed, size) / 100d;
                            double diff = sc.YPerDiv * 10.0d * curr;
                            zero = sc.YPerDiv * 10.0d * zero;
                            diff = diff - zero;

                            // Apend to the text (<name: value>)
                            sb.AppendFormat("{0}: {1}\n", sc.SelectedSignal.VisibleShortName, diff.ToString("#######0.00000"));
                        }
                    }
                }
            }

            annotation.ToolTip = sb.ToString();
            // The tooltip is shown 50 pixels right of the mouse for 5000 ms.
            Point p = this.PointToClient(Control.MousePosition);
            p.X += 50;
            toolTip1.Show(annotation.ToolTip, this, p, 5000);
        }

        /// <summary>
        /// Applies ViewPos and ViewSize to chart areas 0, 2, 4 and so on, then derives Resolution
        /// from the zoomed view. Only the first area keeps its x grid, with ten intervals of at
        /// least 1.
        /// </summary>
        private void ApplyZoom()
        {
            // Set zoom linked to the first chart area
            ChartArea ca = this.chart1.ChartAreas[0];
            TraceControl trc = TraceControl.GetTraceControl(this.Device);

            for (int i = 0; i < this.chart1.ChartAreas.Count; i += 2)
            {
                ca = this.chart1.ChartAreas[i];
                ca.AxisX.ScaleView.Zoom(ViewPos, ViewSize, DateTimeIntervalType.Number, false);
                if (i == 0)
                {
                    ca.AxisX.MajorGrid.Enabled = true;
                    ca.AxisX.Interval = Math.Max(this.chart1.ChartAreas[0].AxisX.ScaleView.Size / 10.0, 1);
                }
                else
                {
                    ca.AxisX.MajorGrid.Enabled = false;
                }
            }

            // One tenth of the view, times the sampling rate in microseconds divided by 1000,
            // times the prescaler. A 200-sample view at rate 500 with prescaler 2 gives 20 × 0.5 ×
            // 2 = 20 ms. Each assignment passes through the setter, so a step below 0.001 becomes
            // 100.
            Resolution = this.chart1.ChartAreas[0].AxisX.ScaleView.Size / 10.0;
            var p = trc.TraceSettings.Prescaler;
            int rate = trc.GetSamplingRateForTaskLevel(trc.TraceSettings.TaskLevel);
            Resolution *= rate / 1000.0d;
            Resolution *= p;
        }

        /// <summary>
        /// Sets an explicit view window in sample points and applies it.
        /// </summary>
        protected void SetZoom(double viewPos, double viewSize)
        {
            this.ViewPos = viewPos;
            this.ViewSize = viewSize;
            ApplyZoom();
        }

        /// <summary>
        /// Scales the current view by a factor, so 0.5 halves the visible width.
        /// </summary>
        protected void SetZoom(double factor)
        {
            TraceControl trc = TraceControl.GetTraceControl(this.Device);
            // Without data in the selected trace, or without chart areas, Resolution is set to 0
            // (stored as 100) and no zoom is applied.
            if (trc.TraceData == null || trc.TraceData.ScaledValues[trc.TraceData.SelectedTrace] == null ||
                trc.TraceData.ScaledValues[trc.TraceData.SelectedTrace].Count == 0 ||
                this.chart1.ChartAreas.Count == 0)
            {
                this.Resolution = 0;
                return;
            }
            ChartArea ca = this.chart1.ChartAreas[0];
            // The view starts at the current scroll position when zoomed, otherwise at the axis
            // minimum.
            ViewPos = ca.AxisX.ScaleView.IsZoomed ? ca.AxisX.ScaleView.Position : ca.AxisX.Minimum;
            // The sample count comes from the first signal in the selected trace.
            int sigCount = trc.TraceData.ScaledValues[trc.TraceData.SelectedTrace].ElementAt(0).Value.Length;
            // A zoomed view is scaled and capped at the sample count; otherwise the whole x range
            // is scaled. With 1000 samples unzoomed and factor 0.5, the view is 500 wide.
            ViewSize = ca.AxisX.ScaleView.IsZoomed ? Math.Min(sigCount, ca.AxisX.ScaleView.Size * factor) : (ca.AxisX.Maximum - ca.AxisX.Minimum) * factor;
            // Pulls the start back so the view ends at the last sample: a start of 800 with a new
            // size of 400 moves to 600.
            if (this.ViewPos > (sigCount - this.ViewSize))
                this.ViewPos = sigCount - this.ViewSize;
            ApplyZoom();
        }
        #endregion

        #region Methods from previous classes

        /// <summary>
        /// Shows a modal warning with a fixed message, a blank line, then the caller's details.
        /// </summary>
        protected void ShowErrorForTraceFile(string errorDetails)
        {
            string msg = "Could not open the trace file. The file may be corrupt or incompatible with the current device";
            msg += Environment.NewLine + Environment.NewLine;
            msg += errorDetails;
            string title = "Open trace file";
            MessageBox.Show(this, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        #endregion
    }
}
