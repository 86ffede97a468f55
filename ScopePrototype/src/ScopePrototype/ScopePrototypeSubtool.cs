using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.ScopePrototype.Properties;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ScopePrototype
{
    public class ScopePrototypeSubtool : ScopeSubtoolBase
    {
        private System.Windows.Forms.GroupBox gb_acquisition;
        private System.Windows.Forms.Button btn_run;
        private System.Windows.Forms.NumericUpDown nu_subSampling;
        private System.Windows.Forms.Label lbl_samples;
        private System.Windows.Forms.NumericUpDown nu_sampleCount;
        private System.Windows.Forms.GroupBox gb_triggering;
        private System.Windows.Forms.ComboBox cb_triggerSignal;
        private System.Windows.Forms.NumericUpDown nu_triggerLevel;
        private System.Windows.Forms.NumericUpDown nu_pretrigger;
        private System.Windows.Forms.Label lbl_trigger_slope;
        private System.Windows.Forms.Label lbl_pretrigger;
        private System.Windows.Forms.Label lbl_triggerLevel;
        private System.Windows.Forms.Label lbl_triggerSignal;
        private System.Windows.Forms.Button btn_triggerSlope;
        private System.Windows.Forms.Label lbl_triggerLevelUnit;
        private System.Windows.Forms.Label lbl_subsampling;
        private System.Windows.Forms.CheckBox cb_triggeringEnabled;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.NumericUpDown nu_secondMarker;
        private System.Windows.Forms.NumericUpDown nu_firstMarker;
        private System.Windows.Forms.CheckBox cb_valDiffs;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tb_markerDelta;
        private System.Windows.Forms.Button btn_secondMarkerMid;
        private System.Windows.Forms.Button btn_firstMarkMid;
        private System.Windows.Forms.ToolStripDropDownButton menu_file;
        private System.Windows.Forms.ToolStripMenuItem menu_open;
        private System.Windows.Forms.ToolStripMenuItem menu_save;
        private System.Windows.Forms.Button btn_stop;
        private System.Windows.Forms.Label lbl_samplingRate;
        private System.Windows.Forms.RadioButton rb_Slow;
        private System.Windows.Forms.RadioButton rb_Fast;
        private System.Windows.Forms.RadioButton rb_RealTime;
        private System.Windows.Forms.Label lbl_samplingRateValue;
        private System.Windows.Forms.TextBox tb_state;
        private System.Windows.Forms.Button btn_XAxis_wider;
        private System.Windows.Forms.Button btn_XAxis_narrower;
        private System.Windows.Forms.Button btn_XAxis_reset;
        private System.Windows.Forms.TextBox tb_resolution;
        private System.Windows.Forms.GroupBox gb_scaling;
        private System.Windows.Forms.Label lbl_percent;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton newToolStripButton;
        private System.Windows.Forms.ToolStripButton openToolStripButton1;
        private System.Windows.Forms.ToolStripSplitButton saveToolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripButton helpToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSaveSettings;
        private System.Windows.Forms.ToolStripMenuItem saveMeasurementRangeAsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton btnEnablePolling;
        private System.Windows.Forms.ToolStripButton btnMultiTrace;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btn_createReport;
        private System.Windows.Forms.ToolTip toolTipTriggerSignal;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem savePatternAsToolStripMenuItem;
        private System.Windows.Forms.Label lbl_UsedSamplingRate;
        private System.Windows.Forms.Label lbl_num_of_traces;
        private System.Windows.Forms.NumericUpDown nu_NumOfTraces;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.GroupBox gb_SelectTrace;
        private System.Windows.Forms.NumericUpDown nu_selectedTrace;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Set true only by InitCheckForData after trace data already held by the device has been
        /// read and drawn; that method clears it as soon as it finds data, before the user answers.
        /// ScopePrototypeSubtool_Load reads it right after calling InitCheckForData to decide
        /// whether the sampling-rate label is reset to "N.A.".
        /// </summary>
        private bool loadedTraceData;

        /// <summary>
        /// Backing field of VisualizationPending; write it through the property so that the
        /// markers' AllowMoving follows the flag.
        /// </summary>
        private bool m_visualizationPending;
        /// <summary>
        /// The EnableMultiTrace setter keeps this non-null while multi-trace is on and null while
        /// it is off, and throws "Inconsistent state!" if it finds the opposite.
        /// </summary>
        private MultitraceForm m_multitraceForm;
        /// <summary>
        /// Bitmap captured from the screen by printToolStripButton_Click and drawn by pd_PrintPage
        /// while the page is printed.
        /// </summary>
        Bitmap currentScreenshot;
        /// <summary>
        /// Last trace shown by RunTrace, OpenFile or InitCheckForData. Marker readouts, saving,
        /// reports, the keyboard redraws and RescaleNeeded all read it, and
        /// newToolStripButton_Click clears it.
        /// </summary>
        TraceData m_lastData;
        /// <summary>
        /// Settings that produced m_lastData: a copy in RunTrace and InitCheckForData, the file's
        /// own settings object in OpenFile. RunTrace compares the new settings with it before
        /// replacing it, and its SampleCount bounds the markers and saved ranges.
        /// </summary>
        TraceSettings m_lastSettings;


        /// <summary>
        /// While true, the vertical marker annotations at index 1 and 2 cannot be dragged and the
        /// marker handlers return early, so readouts are not computed from a chart that is still
        /// being rebuilt. Callers set it before drawing new data; Visualize and VisualizeLight
        /// clear it near their end.
        /// </summary>
        private bool VisualizationPending
        {
            get { return m_visualizationPending; }
            set
            {
                // A disposed or disposing chart is left untouched and the flag is forced to false,
                // whatever value was assigned.
                if (chart1.IsDisposed || chart1.Disposing)
                {
                    m_visualizationPending = false;
                    return;
                }
                // The count checks let this run before OnSetDevice has added the marker
                // annotations.
                if (chart1.Annotations != null)
                {
                    if (chart1.Annotations.Count > 1)
                        chart1.Annotations[1].AllowMoving = !value;
                    if (chart1.Annotations.Count > 2)
                        chart1.Annotations[2].AllowMoving = !value;
                }
                m_visualizationPending = value;
            }
        }

        /// <summary>
        /// The toolbar button's Checked state is the stored value; setting the property also pushes
        /// the flag into this device's TraceControl and swaps the button icon and tooltip text.
        /// </summary>
        public bool EnablePolling
        {
            get
            {
                return btnEnablePolling.Checked;
            }
            set
            {
                btnEnablePolling.Checked = value;
                TraceControl.GetTraceControl(Device).EnablePolling = value;
                if (value)
                {
                    btnEnablePolling.Image = Resources.FormRunHS;
                    btnEnablePolling.Text = "Polling for data ready is currently enabled.";
                }
                else
                {
                    btnEnablePolling.Image = Resources.StopHS;
                    btnEnablePolling.Text = "Polling for data ready is currently disabled.";
                }
            }
        }

        /// <summary>
        /// Transparent rectangle annotation added by OnSetDevice after the five line annotations;
        /// Visualize writes the first trace timestamp into its text and newToolStripButton_Click
        /// clears it.
        /// </summary>
        RectangleAnnotation m_triggerAnn = new RectangleAnnotation();





        /// <summary>
        /// Turning it on opens a MultitraceForm next to this window for the same device; RunTrace
        /// then also configures and starts traces on that form's other active devices. Turning it
        /// off closes and forgets the form.
        /// </summary>
        public bool EnableMultiTrace
        {
            get
            {
                return btnMultiTrace.Checked;
            }
            set
            {
                btnMultiTrace.Checked = value;
                if (value)
                {
                    if (m_multitraceForm != null)
                        throw new Exception("Inconsistent state!");
                    m_multitraceForm = new MultitraceForm() 
                    { 
                        MainDevice = Device, 
                        ScopeSubtool = this,
                        ShowInTaskbar = false, 
                        Location = new Point(this.Location.X + this.Size.Width + 10, this.Location.Y),
                        MdiParent = this.MdiParent,
                        Text = string.Format("Multi trace for {0} ({1})",
                        Device.FirmwareVersion.ApplicationTypeName, Device.ToString())
                    };
                    // Closing the multi-trace form by hand switches multi-trace off here. When the
                    // setter itself closes the form, the button is already unchecked, so this
                    // guard keeps the handler from re-entering the setter.
                    m_multitraceForm.FormClosed += (object o, FormClosedEventArgs e) =>
                    {
                        if (EnableMultiTrace)
                        {
                            EnableMultiTrace = false;
                            // DisplayData can put another device's name into the title; leaving
                            // multi-trace mode restores the plain title.
                            this.Text = ScopeTitle;
                        }
                    };
                    m_multitraceForm.Show();
                }
                else
                {
                    if (m_multitraceForm == null)
                        throw new Exception("Inconsistent state!");
                    m_multitraceForm.Close();
                    m_multitraceForm = null;
                }
            }
        }



        /// <summary>
        /// The constructor, default.
        /// </summary>
        public ScopePrototypeSubtool()
        {
            InitializeComponent();
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        /// <summary>
        /// Relative path of the help file opened for this tool, used together with HelpKeyword.
        /// </summary>
        protected override string HelpNamespace
        {
            get
            {
                return "Help\\Scope.chm";
            }
        }

        protected override string HelpKeyword
        {
            get
            {
                return "Scope";
            }
        }

        /// <summary>
        /// Creates the window's own controls, sets their layout and wires their events. chart1 and
        /// signalChooser1 to signalChooser8 only get positions and z-order here and are not
        /// created, so they must already exist when this method runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScopePrototypeSubtool));
            this.gb_acquisition = new System.Windows.Forms.GroupBox();
            this.lbl_samplingRate = new System.Windows.Forms.Label();
            this.rb_Slow = new System.Windows.Forms.RadioButton();
            this.rb_Fast = new System.Windows.Forms.RadioButton();
            this.rb_RealTime = new System.Windows.Forms.RadioButton();
            this.lbl_subsampling = new System.Windows.Forms.Label();
            this.nu_subSampling = new System.Windows.Forms.NumericUpDown();
            this.lbl_samples = new System.Windows.Forms.Label();
            this.nu_sampleCount = new System.Windows.Forms.NumericUpDown();
            this.lbl_samplingRateValue = new System.Windows.Forms.Label();
            this.btn_run = new System.Windows.Forms.Button();
            this.gb_triggering = new System.Windows.Forms.GroupBox();
            this.lbl_num_of_traces = new System.Windows.Forms.Label();
            this.nu_NumOfTraces = new System.Windows.Forms.NumericUpDown();
            this.lbl_percent = new System.Windows.Forms.Label();
            this.lbl_triggerLevelUnit = new System.Windows.Forms.Label();
            this.btn_triggerSlope = new System.Windows.Forms.Button();
            this.nu_pretrigger = new System.Windows.Forms.NumericUpDown();
            this.lbl_trigger_slope = new System.Windows.Forms.Label();
            this.lbl_pretrigger = new System.Windows.Forms.Label();
            this.lbl_triggerLevel = new System.Windows.Forms.Label();
            this.lbl_triggerSignal = new System.Windows.Forms.Label();
            this.cb_triggerSignal = new System.Windows.Forms.ComboBox();
            this.nu_triggerLevel = new System.Windows.Forms.NumericUpDown();
            this.cb_triggeringEnabled = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.nu_secondMarker = new System.Windows.Forms.NumericUpDown();
            this.nu_firstMarker = new System.Windows.Forms.NumericUpDown();
            this.cb_valDiffs = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tb_markerDelta = new System.Windows.Forms.TextBox();
            this.btn_secondMarkerMid = new System.Windows.Forms.Button();
            this.btn_firstMarkMid = new System.Windows.Forms.Button();
            this.btn_stop = new System.Windows.Forms.Button();
            this.tb_state = new System.Windows.Forms.TextBox();
            this.btn_XAxis_reset = new System.Windows.Forms.Button();
            this.tb_resolution = new System.Windows.Forms.TextBox();
            this.gb_scaling = new System.Windows.Forms.GroupBox();
            this.btn_XAxis_wider = new System.Windows.Forms.Button();
            this.btn_XAxis_narrower = new System.Windows.Forms.Button();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.newToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.openToolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.saveToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSaveSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMeasurementRangeAsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.savePatternAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.btnEnablePolling = new System.Windows.Forms.ToolStripButton();
            this.btnMultiTrace = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.btn_createReport = new System.Windows.Forms.ToolStripButton();
            this.menu_file = new System.Windows.Forms.ToolStripDropDownButton();
            this.menu_open = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_save = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipTriggerSignal = new System.Windows.Forms.ToolTip(this.components);
            this.lbl_UsedSamplingRate = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.gb_SelectTrace = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nu_selectedTrace = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.gb_acquisition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_subSampling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_sampleCount)).BeginInit();
            this.gb_triggering.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_NumOfTraces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_pretrigger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_triggerLevel)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_secondMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_firstMarker)).BeginInit();
            this.gb_scaling.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.gb_SelectTrace.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_selectedTrace)).BeginInit();
            this.SuspendLayout();
            // 
            // signalChooser1
            // 
            this.signalChooser1.Location = new System.Drawing.Point(12, 539);
            // 
            // signalChooser2
            // 
            this.signalChooser2.Location = new System.Drawing.Point(121, 539);
            // 
            // signalChooser3
            // 
            this.signalChooser3.Location = new System.Drawing.Point(230, 539);
            // 
            // signalChooser4
            // 
            this.signalChooser4.Location = new System.Drawing.Point(339, 539);
            // 
            // signalChooser5
            // 
            this.signalChooser5.Location = new System.Drawing.Point(448, 539);
            // 
            // signalChooser6
            // 
            this.signalChooser6.Location = new System.Drawing.Point(557, 539);
            // 
            // signalChooser7
            // 
            this.signalChooser7.Location = new System.Drawing.Point(666, 539);
            // 
            // signalChooser8
            // 
            this.signalChooser8.Location = new System.Drawing.Point(775, 539);
            // 
            // chart1
            // 
            this.chart1.Location = new System.Drawing.Point(214, 40);
            this.chart1.Size = new System.Drawing.Size(659, 448);
            // 
            // gb_acquisition
            // 
            this.gb_acquisition.Controls.Add(this.lbl_samplingRate);
            this.gb_acquisition.Controls.Add(this.rb_Slow);
            this.gb_acquisition.Controls.Add(this.rb_Fast);
            this.gb_acquisition.Controls.Add(this.rb_RealTime);
            this.gb_acquisition.Controls.Add(this.lbl_subsampling);
            this.gb_acquisition.Controls.Add(this.nu_subSampling);
            this.gb_acquisition.Controls.Add(this.lbl_samples);
            this.gb_acquisition.Controls.Add(this.nu_sampleCount);
            this.gb_acquisition.Location = new System.Drawing.Point(12, 28);
            this.gb_acquisition.Name = "gb_acquisition";
            this.gb_acquisition.Size = new System.Drawing.Size(196, 101);
            this.gb_acquisition.TabIndex = 10;
            this.gb_acquisition.TabStop = false;
            this.gb_acquisition.Text = "Acquisition";
            // 
            // lbl_samplingRate
            // 
            this.lbl_samplingRate.AutoSize = true;
            this.lbl_samplingRate.Location = new System.Drawing.Point(7, 16);
            this.lbl_samplingRate.Name = "lbl_samplingRate";
            this.lbl_samplingRate.Size = new System.Drawing.Size(74, 13);
            this.lbl_samplingRate.TabIndex = 11;
            this.lbl_samplingRate.Text = "Sampling rate:";
            // 
            // rb_Slow
            // 
            this.rb_Slow.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_Slow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rb_Slow.Location = new System.Drawing.Point(106, 32);
            this.rb_Slow.Name = "rb_Slow";
            this.rb_Slow.Size = new System.Drawing.Size(46, 24);
            this.rb_Slow.TabIndex = 10;
            this.rb_Slow.Text = "slow";
            this.rb_Slow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rb_Slow.UseVisualStyleBackColor = true;
            // 
            // rb_Fast
            // 
            this.rb_Fast.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_Fast.Checked = true;
            this.rb_Fast.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rb_Fast.Location = new System.Drawing.Point(56, 32);
            this.rb_Fast.Name = "rb_Fast";
            this.rb_Fast.Size = new System.Drawing.Size(46, 24);
            this.rb_Fast.TabIndex = 9;
            this.rb_Fast.TabStop = true;
            this.rb_Fast.Text = "fast";
            this.rb_Fast.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rb_Fast.UseVisualStyleBackColor = true;
            // 
            // rb_RealTime
            // 
            this.rb_RealTime.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_RealTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rb_RealTime.Location = new System.Drawing.Point(6, 32);
            this.rb_RealTime.Name = "rb_RealTime";
            this.rb_RealTime.Size = new System.Drawing.Size(46, 24);
            this.rb_RealTime.TabIndex = 8;
            this.rb_RealTime.Text = "realTime";
            this.rb_RealTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rb_RealTime.UseVisualStyleBackColor = true;
            // 
            // lbl_subsampling
            // 
            this.lbl_subsampling.AutoSize = true;
            this.lbl_subsampling.Location = new System.Drawing.Point(4, 59);
            this.lbl_subsampling.Name = "lbl_subsampling";
            this.lbl_subsampling.Size = new System.Drawing.Size(70, 13);
            this.lbl_subsampling.TabIndex = 7;
            this.lbl_subsampling.Text = "Subsampling:";
            // 
            // nu_subSampling
            // 
            this.nu_subSampling.Location = new System.Drawing.Point(7, 75);
            this.nu_subSampling.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_subSampling.Name = "nu_subSampling";
            this.nu_subSampling.Size = new System.Drawing.Size(71, 19);
            this.nu_subSampling.TabIndex = 5;
            this.nu_subSampling.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbl_samples
            // 
            this.lbl_samples.AutoSize = true;
            this.lbl_samples.Location = new System.Drawing.Point(83, 59);
            this.lbl_samples.Name = "lbl_samples";
            this.lbl_samples.Size = new System.Drawing.Size(50, 13);
            this.lbl_samples.TabIndex = 6;
            this.lbl_samples.Text = "Samples:";
            // 
            // nu_sampleCount
            // 
            this.nu_sampleCount.Location = new System.Drawing.Point(86, 75);
            this.nu_sampleCount.Maximum = new decimal(new int[] {
            8000,
            0,
            0,
            0});
            this.nu_sampleCount.Name = "nu_sampleCount";
            this.nu_sampleCount.Size = new System.Drawing.Size(79, 19);
            this.nu_sampleCount.TabIndex = 5;
            this.nu_sampleCount.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // lbl_samplingRateValue
            // 
            this.lbl_samplingRateValue.AutoSize = true;
            this.lbl_samplingRateValue.Location = new System.Drawing.Point(85, 24);
            this.lbl_samplingRateValue.Name = "lbl_samplingRateValue";
            this.lbl_samplingRateValue.Size = new System.Drawing.Size(74, 13);
            this.lbl_samplingRateValue.TabIndex = 11;
            this.lbl_samplingRateValue.Text = "500 us";
            // 
            // btn_run
            // 
            this.btn_run.Location = new System.Drawing.Point(134, 304);
            this.btn_run.Name = "btn_run";
            this.btn_run.Size = new System.Drawing.Size(74, 38);
            this.btn_run.TabIndex = 3;
            this.btn_run.Text = "Run";
            this.btn_run.UseVisualStyleBackColor = true;
            this.btn_run.Click += new System.EventHandler(this.btn_run_Click);
            // 
            // gb_triggering
            // 
            this.gb_triggering.Controls.Add(this.lbl_num_of_traces);
            this.gb_triggering.Controls.Add(this.nu_NumOfTraces);
            this.gb_triggering.Controls.Add(this.lbl_percent);
            this.gb_triggering.Controls.Add(this.lbl_triggerLevelUnit);
            this.gb_triggering.Controls.Add(this.btn_triggerSlope);
            this.gb_triggering.Controls.Add(this.nu_pretrigger);
            this.gb_triggering.Controls.Add(this.lbl_trigger_slope);
            this.gb_triggering.Controls.Add(this.lbl_pretrigger);
            this.gb_triggering.Controls.Add(this.lbl_triggerLevel);
            this.gb_triggering.Controls.Add(this.lbl_triggerSignal);
            this.gb_triggering.Controls.Add(this.cb_triggerSignal);
            this.gb_triggering.Controls.Add(this.nu_triggerLevel);
            this.gb_triggering.Location = new System.Drawing.Point(12, 135);
            this.gb_triggering.Name = "gb_triggering";
            this.gb_triggering.Size = new System.Drawing.Size(196, 130);
            this.gb_triggering.TabIndex = 13;
            this.gb_triggering.TabStop = false;
            this.gb_triggering.Text = "Triggering enabled";
            // 
            // lbl_num_of_traces
            // 
            this.lbl_num_of_traces.AutoSize = true;
            this.lbl_num_of_traces.Location = new System.Drawing.Point(7, 107);
            this.lbl_num_of_traces.Name = "lbl_num_of_traces";
            this.lbl_num_of_traces.Size = new System.Drawing.Size(85, 13);
            this.lbl_num_of_traces.TabIndex = 25;
            this.lbl_num_of_traces.Text = "Num. Of Traces:";
            // 
            // nu_NumOfTraces
            // 
            this.nu_NumOfTraces.Location = new System.Drawing.Point(114, 105);
            this.nu_NumOfTraces.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nu_NumOfTraces.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_NumOfTraces.Name = "nu_NumOfTraces";
            this.nu_NumOfTraces.Size = new System.Drawing.Size(53, 19);
            this.nu_NumOfTraces.TabIndex = 12;
            this.nu_NumOfTraces.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_NumOfTraces.ValueChanged += new System.EventHandler(this.nu_NumOfTraces_ValueChanged);
            // 
            // lbl_percent
            // 
            this.lbl_percent.Location = new System.Drawing.Point(166, 81);
            this.lbl_percent.Name = "lbl_percent";
            this.lbl_percent.Size = new System.Drawing.Size(19, 18);
            this.lbl_percent.TabIndex = 24;
            this.lbl_percent.Text = " %";
            // 
            // lbl_triggerLevelUnit
            // 
            this.lbl_triggerLevelUnit.Location = new System.Drawing.Point(82, 78);
            this.lbl_triggerLevelUnit.Name = "lbl_triggerLevelUnit";
            this.lbl_triggerLevelUnit.Size = new System.Drawing.Size(31, 24);
            this.lbl_triggerLevelUnit.TabIndex = 21;
            this.lbl_triggerLevelUnit.Text = " ";
            // 
            // btn_triggerSlope
            // 
            this.btn_triggerSlope.Image = global::Dorrevia.Toolbox.ScopePrototype.Properties.Resources.slope_rising;
            this.btn_triggerSlope.Location = new System.Drawing.Point(151, 29);
            this.btn_triggerSlope.Name = "btn_triggerSlope";
            this.btn_triggerSlope.Size = new System.Drawing.Size(37, 33);
            this.btn_triggerSlope.TabIndex = 20;
            this.btn_triggerSlope.UseVisualStyleBackColor = true;
            this.btn_triggerSlope.Click += new System.EventHandler(this.btn_triggerSlope_Click);
            // 
            // nu_pretrigger
            // 
            this.nu_pretrigger.Location = new System.Drawing.Point(114, 79);
            this.nu_pretrigger.Name = "nu_pretrigger";
            this.nu_pretrigger.Size = new System.Drawing.Size(52, 19);
            this.nu_pretrigger.TabIndex = 23;
            this.nu_pretrigger.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lbl_trigger_slope
            // 
            this.lbl_trigger_slope.AutoSize = true;
            this.lbl_trigger_slope.Location = new System.Drawing.Point(151, 13);
            this.lbl_trigger_slope.Name = "lbl_trigger_slope";
            this.lbl_trigger_slope.Size = new System.Drawing.Size(37, 13);
            this.lbl_trigger_slope.TabIndex = 19;
            this.lbl_trigger_slope.Text = "Slope:";
            // 
            // lbl_pretrigger
            // 
            this.lbl_pretrigger.AutoSize = true;
            this.lbl_pretrigger.Location = new System.Drawing.Point(111, 63);
            this.lbl_pretrigger.Name = "lbl_pretrigger";
            this.lbl_pretrigger.Size = new System.Drawing.Size(55, 13);
            this.lbl_pretrigger.TabIndex = 18;
            this.lbl_pretrigger.Text = "Pretrigger:";
            // 
            // lbl_triggerLevel
            // 
            this.lbl_triggerLevel.AutoSize = true;
            this.lbl_triggerLevel.Location = new System.Drawing.Point(6, 63);
            this.lbl_triggerLevel.Name = "lbl_triggerLevel";
            this.lbl_triggerLevel.Size = new System.Drawing.Size(36, 13);
            this.lbl_triggerLevel.TabIndex = 17;
            this.lbl_triggerLevel.Text = "Level:";
            // 
            // lbl_triggerSignal
            // 
            this.lbl_triggerSignal.AutoSize = true;
            this.lbl_triggerSignal.Location = new System.Drawing.Point(6, 17);
            this.lbl_triggerSignal.Name = "lbl_triggerSignal";
            this.lbl_triggerSignal.Size = new System.Drawing.Size(39, 13);
            this.lbl_triggerSignal.TabIndex = 16;
            this.lbl_triggerSignal.Text = "Signal:";
            // 
            // cb_triggerSignal
            // 
            this.cb_triggerSignal.DisplayMember = "VisibleShortName";
            this.cb_triggerSignal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_triggerSignal.DropDownWidth = 190;
            this.cb_triggerSignal.FormattingEnabled = true;
            this.cb_triggerSignal.Location = new System.Drawing.Point(6, 33);
            this.cb_triggerSignal.Name = "cb_triggerSignal";
            this.cb_triggerSignal.Size = new System.Drawing.Size(139, 21);
            this.cb_triggerSignal.TabIndex = 0;
            this.cb_triggerSignal.SelectedIndexChanged += new System.EventHandler(this.cb_triggerSignal_SelectedIndexChanged);
            // 
            // nu_triggerLevel
            // 
            this.nu_triggerLevel.DecimalPlaces = 2;
            this.nu_triggerLevel.Location = new System.Drawing.Point(6, 79);
            this.nu_triggerLevel.Name = "nu_triggerLevel";
            this.nu_triggerLevel.Size = new System.Drawing.Size(70, 19);
            this.nu_triggerLevel.TabIndex = 0;
            this.nu_triggerLevel.ValueChanged += new System.EventHandler(this.nu_triggerLevel_ValueChanged);
            // 
            // cb_triggeringEnabled
            // 
            this.cb_triggeringEnabled.AutoSize = true;
            this.cb_triggeringEnabled.Location = new System.Drawing.Point(114, 135);
            this.cb_triggeringEnabled.Name = "cb_triggeringEnabled";
            this.cb_triggeringEnabled.Size = new System.Drawing.Size(15, 14);
            this.cb_triggeringEnabled.TabIndex = 22;
            this.cb_triggeringEnabled.UseVisualStyleBackColor = true;
            this.cb_triggeringEnabled.CheckedChanged += new System.EventHandler(this.cb_triggeringEnabled_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.nu_secondMarker);
            this.groupBox3.Controls.Add(this.nu_firstMarker);
            this.groupBox3.Controls.Add(this.cb_valDiffs);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.tb_markerDelta);
            this.groupBox3.Controls.Add(this.btn_secondMarkerMid);
            this.groupBox3.Controls.Add(this.btn_firstMarkMid);
            this.groupBox3.Location = new System.Drawing.Point(12, 271);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(115, 119);
            this.groupBox3.TabIndex = 19;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Measuring";
            // 
            // nu_secondMarker
            // 
            this.nu_secondMarker.Location = new System.Drawing.Point(6, 46);
            this.nu_secondMarker.Name = "nu_secondMarker";
            this.nu_secondMarker.Size = new System.Drawing.Size(76, 19);
            this.nu_secondMarker.TabIndex = 9;
            this.nu_secondMarker.ValueChanged += new System.EventHandler(this.nu_secondMarker_ValueChanged);
            // 
            // nu_firstMarker
            // 
            this.nu_firstMarker.Location = new System.Drawing.Point(6, 20);
            this.nu_firstMarker.Name = "nu_firstMarker";
            this.nu_firstMarker.Size = new System.Drawing.Size(76, 19);
            this.nu_firstMarker.TabIndex = 8;
            this.nu_firstMarker.ValueChanged += new System.EventHandler(this.nu_firstMarker_ValueChanged);
            // 
            // cb_valDiffs
            // 
            this.cb_valDiffs.AutoSize = true;
            this.cb_valDiffs.Location = new System.Drawing.Point(7, 98);
            this.cb_valDiffs.Name = "cb_valDiffs";
            this.cb_valDiffs.Size = new System.Drawing.Size(107, 17);
            this.cb_valDiffs.TabIndex = 7;
            this.cb_valDiffs.Text = "value differences";
            this.cb_valDiffs.UseVisualStyleBackColor = true;
            this.cb_valDiffs.CheckedChanged += new System.EventHandler(this.cb_valDiffs_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(7, 75);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(35, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "Delta:";
            // 
            // tb_markerDelta
            // 
            this.tb_markerDelta.Location = new System.Drawing.Point(48, 72);
            this.tb_markerDelta.Name = "tb_markerDelta";
            this.tb_markerDelta.ReadOnly = true;
            this.tb_markerDelta.Size = new System.Drawing.Size(62, 19);
            this.tb_markerDelta.TabIndex = 5;
            this.tb_markerDelta.Text = "0 ms";
            this.tb_markerDelta.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btn_secondMarkerMid
            // 
            this.btn_secondMarkerMid.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_secondMarkerMid.Location = new System.Drawing.Point(88, 46);
            this.btn_secondMarkerMid.Name = "btn_secondMarkerMid";
            this.btn_secondMarkerMid.Size = new System.Drawing.Size(20, 23);
            this.btn_secondMarkerMid.TabIndex = 4;
            this.btn_secondMarkerMid.Text = "|";
            this.btn_secondMarkerMid.UseVisualStyleBackColor = true;
            this.btn_secondMarkerMid.Click += new System.EventHandler(this.btn_secondMarkerMid_Click);
            // 
            // btn_firstMarkMid
            // 
            this.btn_firstMarkMid.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_firstMarkMid.Location = new System.Drawing.Point(88, 20);
            this.btn_firstMarkMid.Name = "btn_firstMarkMid";
            this.btn_firstMarkMid.Size = new System.Drawing.Size(20, 23);
            this.btn_firstMarkMid.TabIndex = 3;
            this.btn_firstMarkMid.Text = "|";
            this.btn_firstMarkMid.UseVisualStyleBackColor = true;
            this.btn_firstMarkMid.Click += new System.EventHandler(this.btn_firstMarkMid_Click);
            // 
            // btn_stop
            // 
            this.btn_stop.Location = new System.Drawing.Point(134, 348);
            this.btn_stop.Name = "btn_stop";
            this.btn_stop.Size = new System.Drawing.Size(74, 38);
            this.btn_stop.TabIndex = 20;
            this.btn_stop.Text = "Stop";
            this.btn_stop.UseVisualStyleBackColor = true;
            this.btn_stop.Click += new System.EventHandler(this.btn_stop_Click);
            // 
            // tb_state
            // 
            this.tb_state.Location = new System.Drawing.Point(134, 278);
            this.tb_state.Name = "tb_state";
            this.tb_state.ReadOnly = true;
            this.tb_state.Size = new System.Drawing.Size(74, 19);
            this.tb_state.TabIndex = 21;
            this.tb_state.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btn_XAxis_reset
            // 
            this.btn_XAxis_reset.Location = new System.Drawing.Point(146, 18);
            this.btn_XAxis_reset.Name = "btn_XAxis_reset";
            this.btn_XAxis_reset.Size = new System.Drawing.Size(44, 20);
            this.btn_XAxis_reset.TabIndex = 24;
            this.btn_XAxis_reset.Text = "100%";
            this.btn_XAxis_reset.UseVisualStyleBackColor = true;
            this.btn_XAxis_reset.Click += new System.EventHandler(this.btn_XAxis_reset_Click);
            // 
            // tb_resolution
            // 
            this.tb_resolution.Location = new System.Drawing.Point(6, 19);
            this.tb_resolution.Name = "tb_resolution";
            this.tb_resolution.ReadOnly = true;
            this.tb_resolution.Size = new System.Drawing.Size(89, 19);
            this.tb_resolution.TabIndex = 23;
            this.tb_resolution.Text = "100 ms/div";
            this.tb_resolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // gb_scaling
            // 
            this.gb_scaling.Controls.Add(this.tb_resolution);
            this.gb_scaling.Controls.Add(this.btn_XAxis_wider);
            this.gb_scaling.Controls.Add(this.btn_XAxis_reset);
            this.gb_scaling.Controls.Add(this.btn_XAxis_narrower);
            this.gb_scaling.Location = new System.Drawing.Point(12, 396);
            this.gb_scaling.Name = "gb_scaling";
            this.gb_scaling.Size = new System.Drawing.Size(196, 45);
            this.gb_scaling.TabIndex = 27;
            this.gb_scaling.TabStop = false;
            this.gb_scaling.Text = "Scaling";
            // 
            // btn_XAxis_wider
            // 
            this.btn_XAxis_wider.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_XAxis_wider.Image = global::Dorrevia.Toolbox.ScopePrototype.Properties.Resources.rightArrow;
            this.btn_XAxis_wider.Location = new System.Drawing.Point(120, 18);
            this.btn_XAxis_wider.Name = "btn_XAxis_wider";
            this.btn_XAxis_wider.Size = new System.Drawing.Size(20, 20);
            this.btn_XAxis_wider.TabIndex = 26;
            this.btn_XAxis_wider.UseVisualStyleBackColor = true;
            this.btn_XAxis_wider.Click += new System.EventHandler(this.btn_XAxis_wider_Click);
            // 
            // btn_XAxis_narrower
            // 
            this.btn_XAxis_narrower.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_XAxis_narrower.Image = global::Dorrevia.Toolbox.ScopePrototype.Properties.Resources.leftArrow;
            this.btn_XAxis_narrower.Location = new System.Drawing.Point(101, 18);
            this.btn_XAxis_narrower.Name = "btn_XAxis_narrower";
            this.btn_XAxis_narrower.Size = new System.Drawing.Size(20, 20);
            this.btn_XAxis_narrower.TabIndex = 25;
            this.btn_XAxis_narrower.UseVisualStyleBackColor = true;
            this.btn_XAxis_narrower.Click += new System.EventHandler(this.btn_XAxis_narrower_Click);
            // 
            // toolStrip2
            // 
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripButton,
            this.openToolStripButton1,
            this.saveToolStripButton1,
            this.toolStripSeparator,
            this.btnEnablePolling,
            this.btnMultiTrace,
            this.toolStripSeparator1,
            this.toolStripButton1,
            this.helpToolStripButton,
            this.btn_createReport});
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(893, 27);
            this.toolStrip2.TabIndex = 28;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // newToolStripButton
            // 
            this.newToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("newToolStripButton.Image")));
            this.newToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.newToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newToolStripButton.Name = "newToolStripButton";
            this.newToolStripButton.Size = new System.Drawing.Size(23, 24);
            this.newToolStripButton.Text = "&New";
            this.newToolStripButton.Click += new System.EventHandler(this.newToolStripButton_Click);
            // 
            // openToolStripButton1
            // 
            this.openToolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripButton1.Image")));
            this.openToolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.openToolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton1.Name = "openToolStripButton1";
            this.openToolStripButton1.Size = new System.Drawing.Size(23, 24);
            this.openToolStripButton1.Text = "&Open";
            this.openToolStripButton1.Click += new System.EventHandler(this.openToolStripButton1_Click);
            // 
            // saveToolStripButton1
            // 
            this.saveToolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem1,
            this.toolStripMenuItem2,
            this.toolStripMenuItemSaveSettings,
            this.saveMeasurementRangeAsToolStripMenuItem1,
            this.savePatternAsToolStripMenuItem});
            this.saveToolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton1.Image")));
            this.saveToolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.saveToolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton1.Name = "saveToolStripButton1";
            this.saveToolStripButton1.Size = new System.Drawing.Size(32, 24);
            this.saveToolStripButton1.Text = "&Save";
            this.saveToolStripButton1.ButtonClick += new System.EventHandler(this.saveToolStripButton1_ButtonClick);
            // 
            // saveToolStripMenuItem1
            // 
            this.saveToolStripMenuItem1.Name = "saveToolStripMenuItem1";
            this.saveToolStripMenuItem1.Size = new System.Drawing.Size(235, 22);
            this.saveToolStripMenuItem1.Text = "Save";
            this.saveToolStripMenuItem1.Click += new System.EventHandler(this.saveToolStripMenuItem1_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(235, 22);
            this.toolStripMenuItem2.Text = "Save As...";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // toolStripMenuItemSaveSettings
            // 
            this.toolStripMenuItemSaveSettings.Name = "toolStripMenuItemSaveSettings";
            this.toolStripMenuItemSaveSettings.Size = new System.Drawing.Size(235, 22);
            this.toolStripMenuItemSaveSettings.Text = "Save Settings As...";
            this.toolStripMenuItemSaveSettings.Click += new System.EventHandler(this.toolStripMenuItemSaveSettings_Click);
            // 
            // saveMeasurementRangeAsToolStripMenuItem1
            // 
            this.saveMeasurementRangeAsToolStripMenuItem1.Name = "saveMeasurementRangeAsToolStripMenuItem1";
            this.saveMeasurementRangeAsToolStripMenuItem1.Size = new System.Drawing.Size(235, 22);
            this.saveMeasurementRangeAsToolStripMenuItem1.Text = "Save Measurement Range As...";
            this.saveMeasurementRangeAsToolStripMenuItem1.Click += new System.EventHandler(this.saveMeasurementRangeAsToolStripMenuItem1_Click);
            // 
            // savePatternAsToolStripMenuItem
            // 
            this.savePatternAsToolStripMenuItem.Name = "savePatternAsToolStripMenuItem";
            this.savePatternAsToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.savePatternAsToolStripMenuItem.Text = "Save Pattern As...";
            this.savePatternAsToolStripMenuItem.Click += new System.EventHandler(this.savePatternAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 27);
            // 
            // btnEnablePolling
            // 
            this.btnEnablePolling.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnEnablePolling.Image = ((System.Drawing.Image)(resources.GetObject("btnEnablePolling.Image")));
            this.btnEnablePolling.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnEnablePolling.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEnablePolling.Name = "btnEnablePolling";
            this.btnEnablePolling.Size = new System.Drawing.Size(23, 24);
            this.btnEnablePolling.Text = "Enable Polling for Data Ready";
            this.btnEnablePolling.Click += new System.EventHandler(this.btnEnablePolling_Click);
            // 
            // btnMultiTrace
            // 
            this.btnMultiTrace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMultiTrace.Image = global::Dorrevia.Toolbox.ScopePrototype.Properties.Resources.base_charts;
            this.btnMultiTrace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMultiTrace.Name = "btnMultiTrace";
            this.btnMultiTrace.Size = new System.Drawing.Size(24, 24);
            this.btnMultiTrace.Text = "Enable Multitrace";
            this.btnMultiTrace.Click += new System.EventHandler(this.btnMultiTrace_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(24, 24);
            this.toolStripButton1.Text = "Comment";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // helpToolStripButton
            // 
            this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("helpToolStripButton.Image")));
            this.helpToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpToolStripButton.Name = "helpToolStripButton";
            this.helpToolStripButton.Size = new System.Drawing.Size(23, 24);
            this.helpToolStripButton.Text = "He&lp";
            this.helpToolStripButton.Visible = false;
            // 
            // btn_createReport
            // 
            this.btn_createReport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_createReport.Image = global::Dorrevia.Toolbox.ScopePrototype.Properties.Resources.Report;
            this.btn_createReport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_createReport.Name = "btn_createReport";
            this.btn_createReport.Size = new System.Drawing.Size(24, 24);
            this.btn_createReport.Text = "Generate Report / Print";
            this.btn_createReport.Click += new System.EventHandler(this.btn_createReport_Click);
            // 
            // menu_file
            // 
            this.menu_file.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menu_file.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_open,
            this.menu_save});
            this.menu_file.Image = ((System.Drawing.Image)(resources.GetObject("menu_file.Image")));
            this.menu_file.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.menu_file.Name = "menu_file";
            this.menu_file.Size = new System.Drawing.Size(38, 22);
            this.menu_file.Text = "File";
            // 
            // menu_open
            // 
            this.menu_open.Name = "menu_open";
            this.menu_open.Size = new System.Drawing.Size(103, 22);
            this.menu_open.Text = "Open";
            this.menu_open.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // menu_save
            // 
            this.menu_save.Name = "menu_save";
            this.menu_save.Size = new System.Drawing.Size(103, 22);
            this.menu_save.Text = "Save";
            this.menu_save.Click += new System.EventHandler(this.menu_save_Click);
            // 
            // lbl_UsedSamplingRate
            // 
            this.lbl_UsedSamplingRate.AutoSize = true;
            this.lbl_UsedSamplingRate.Location = new System.Drawing.Point(214, 40);
            this.lbl_UsedSamplingRate.Name = "lbl_UsedSamplingRate";
            this.lbl_UsedSamplingRate.Size = new System.Drawing.Size(35, 13);
            this.lbl_UsedSamplingRate.TabIndex = 29;
            this.lbl_UsedSamplingRate.Text = "label1";
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(137, 447);
            this.numericUpDown1.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(53, 19);
            this.numericUpDown1.TabIndex = 30;
            this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // gb_SelectTrace
            // 
            this.gb_SelectTrace.Controls.Add(this.label1);
            this.gb_SelectTrace.Controls.Add(this.nu_selectedTrace);
            this.gb_SelectTrace.Location = new System.Drawing.Point(12, 443);
            this.gb_SelectTrace.Name = "gb_SelectTrace";
            this.gb_SelectTrace.Size = new System.Drawing.Size(196, 45);
            this.gb_SelectTrace.TabIndex = 28;
            this.gb_SelectTrace.TabStop = false;
            this.gb_SelectTrace.Text = "Select Trace";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 33;
            this.label1.Text = "Show trace num.";
            // 
            // nu_selectedTrace
            // 
            this.nu_selectedTrace.Location = new System.Drawing.Point(133, 18);
            this.nu_selectedTrace.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nu_selectedTrace.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_selectedTrace.Name = "nu_selectedTrace";
            this.nu_selectedTrace.Size = new System.Drawing.Size(53, 19);
            this.nu_selectedTrace.TabIndex = 32;
            this.nu_selectedTrace.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_selectedTrace.ValueChanged += new System.EventHandler(this.nu_selectedTrace_ValueChanged);
            // 
            // ScopePrototypeSubtool
            // 
            this.ClientSize = new System.Drawing.Size(893, 671);
            this.Controls.Add(this.gb_SelectTrace);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.lbl_UsedSamplingRate);
            this.Controls.Add(this.toolStrip2);
            this.Controls.Add(this.gb_scaling);
            this.Controls.Add(this.cb_triggeringEnabled);
            this.Controls.Add(this.tb_state);
            this.Controls.Add(this.btn_stop);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.gb_triggering);
            this.Controls.Add(this.btn_run);
            this.Controls.Add(this.gb_acquisition);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(909, 710);
            this.Name = "ScopePrototypeSubtool";
            this.Text = "Scope";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ScopePrototypeSubtool_FormClosed);
            this.Load += new System.EventHandler(this.ScopePrototypeSubtool_Load);
            this.Shown += new System.EventHandler(this.ScopePrototypeSubtool_Shown);
            this.Resize += new System.EventHandler(this.ScopePrototypeSubtool_Resize);
            this.Controls.SetChildIndex(this.gb_acquisition, 0);
            this.Controls.SetChildIndex(this.btn_run, 0);
            this.Controls.SetChildIndex(this.gb_triggering, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.btn_stop, 0);
            this.Controls.SetChildIndex(this.tb_state, 0);
            this.Controls.SetChildIndex(this.cb_triggeringEnabled, 0);
            this.Controls.SetChildIndex(this.gb_scaling, 0);
            this.Controls.SetChildIndex(this.toolStrip2, 0);
            this.Controls.SetChildIndex(this.chart1, 0);
            this.Controls.SetChildIndex(this.signalChooser1, 0);
            this.Controls.SetChildIndex(this.signalChooser2, 0);
            this.Controls.SetChildIndex(this.signalChooser3, 0);
            this.Controls.SetChildIndex(this.signalChooser4, 0);
            this.Controls.SetChildIndex(this.signalChooser5, 0);
            this.Controls.SetChildIndex(this.signalChooser6, 0);
            this.Controls.SetChildIndex(this.signalChooser7, 0);
            this.Controls.SetChildIndex(this.signalChooser8, 0);
            this.Controls.SetChildIndex(this.lbl_UsedSamplingRate, 0);
            this.Controls.SetChildIndex(this.numericUpDown1, 0);
            this.Controls.SetChildIndex(this.gb_SelectTrace, 0);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.gb_acquisition.ResumeLayout(false);
            this.gb_acquisition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_subSampling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_sampleCount)).EndInit();
            this.gb_triggering.ResumeLayout(false);
            this.gb_triggering.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_NumOfTraces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_pretrigger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_triggerLevel)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_secondMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_firstMarker)).EndInit();
            this.gb_scaling.ResumeLayout(false);
            this.gb_scaling.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.gb_SelectTrace.ResumeLayout(false);
            this.gb_SelectTrace.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_selectedTrace)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        /// <summary>
        /// Window title built from the device's string form; RunTrace restores it after a run,
        /// while OpenFile and DisplayData extend it with a file name or source device.
        /// </summary>
        public string ScopeTitle
        {
            get
            {
                return string.Format("Scope - {0}", Device);
            }
        }

        /// <summary>
        /// Runs when the device is assigned: titles the window, builds the fixed chart annotations,
        /// copies slope, triggering and polling state from the device's TraceControl into the UI,
        /// and subscribes to online and offline events, which ScopePrototypeSubtool_FormClosed
        /// removes again.
        /// </summary>
        protected override void OnSetDevice()
        {
            Text = ScopeTitle;

            ushort tracingTimebase;
            ODMultiplexer tracingTimebaseMux = new ODMultiplexer(0x5000, 1);
            ODEBasic ebasic;
            Device.TryGetParameter(tracingTimebaseMux, out ebasic);
            // The cached parameter value is used when it is valid; otherwise the value is read
            // from the device synchronously.
            if (ebasic.IsValid)
                tracingTimebase = (ushort)ebasic.ValueObj;
            else
            {
                Device.ReadSync(tracingTimebaseMux, out tracingTimebase);
            }
            System.Threading.Thread.Sleep(1000);

            // Annotation 0: a solid orange vertical line that Visualize moves to the trigger
            // sample and hides when there is no trigger point.
            VerticalLineAnnotation ann = new VerticalLineAnnotation();
            ann.IsInfinitive = true;
            chart1.Annotations.Add(ann);
            ann.X = 0;
            ann.LineWidth = 2;
            ann.LineDashStyle = ChartDashStyle.Solid;
            ann.ForeColor = Color.DarkOrange;

            // Annotations 1 and 2: draggable dashed vertical markers whose positions
            // AnnotationPositionChanging turns into the marker numbers, the time delta and the
            // choosers' values.
            for (int i = 0; i < 2; i++)
            {
                VerticalLineAnnotation ann2 = new VerticalLineAnnotation();
                ann2.IsInfinitive = true;
                chart1.Annotations.Add(ann2);
                ann2.AllowMoving = true;
                ann2.X = 0;
                ann2.LineWidth = 2;
                ann2.LineDashStyle = ChartDashStyle.Dash;
            }

            // Annotations 3 and 4: draggable dashed horizontal cursors; dragging them only updates
            // their tooltips, and their Y values are saved with the UI settings.
            for (int i = 0; i < 2; i++)
            {
                HorizontalLineAnnotation ann2 = new HorizontalLineAnnotation();
                ann2.IsInfinitive = true;
                chart1.Annotations.Add(ann2);
                ann2.AllowMoving = true;
                ann2.Y = 0;
                ann2.LineWidth = 2;
                ann2.LineDashStyle = ChartDashStyle.Dash;
                ann2.ToolTip = string.Empty;
            }


            m_triggerAnn.Text = "";
            m_triggerAnn.IsMultiline = false;
            m_triggerAnn.BackColor = Color.Transparent;
            m_triggerAnn.LineColor = Color.Transparent;
            // Keeps the default font family but forces 7 pt bold for the timestamp label.
            m_triggerAnn.Font = new Font(m_triggerAnn.Font.FontFamily, 7, FontStyle.Bold);
            m_triggerAnn.ForeColor = Color.Transparent;
            // With no axis attached, annotation coordinates are percentages of the chart, so this
            // places the label near its top-left corner; newToolStripButton_Click restores the
            // same values.
            m_triggerAnn.X = 1.5;
            m_triggerAnn.Y = 1;
            chart1.Annotations.Add(m_triggerAnn);

            if (TraceControl.GetTraceControl(Device).TraceSettings.TriggerSlope == TriggerSlope.Falling)
            {
                btn_triggerSlope.Image = Resources.slope_falling;
            }
            else
            {
                btn_triggerSlope.Image = Resources.slope_rising;
            }
            cb_triggeringEnabled.Checked = TraceControl.GetTraceControl(Device).TraceSettings.TriggeringEnabled;
            gb_triggering.Enabled = cb_triggeringEnabled.Checked;

            // The button is checked directly, then the property setter writes the same value back
            // to TraceControl and sets the matching icon and text.
            btnEnablePolling.Checked = TraceControl.GetTraceControl(Device).EnablePolling;
            EnablePolling = TraceControl.GetTraceControl(Device).EnablePolling;

            Device.GoneOffline += Device_GoneOffline;
            Device.GoneOnline += Device_GoneOnline;

            // Run is only possible while the device is online; Stop stays off until a trace is
            // started.
            btn_run.Enabled = DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online;
            btn_stop.Enabled = false;
        }

        /// <summary>
        /// For the three listed device types the task-level buttons are replaced by a fixed label
        /// and the slow task is forced; other device types keep the base-class behaviour.
        /// </summary>
        protected override void ConfigSamplingRate(Control rtCtrl, Control ftCtrl, Control stCtrl, Control lblCtrl)
        {
            base.ConfigSamplingRate(rtCtrl, ftCtrl, stCtrl, lblCtrl);

            switch (Device.DeviceType)
            {
                case enumDeviceType.X1_Master:
                case enumDeviceType.X1_Elave:
                case enumDeviceType.X2_APU:
                    {
                        gb_acquisition.Controls.Remove(rb_Slow);
                        gb_acquisition.Controls.Remove(rb_Fast);
                        gb_acquisition.Controls.Remove(rb_RealTime);
                        // The label is only missing on the first call, so the repositioning and
                        // the radio-button changes happen once.
                        if (!gb_acquisition.Controls.Contains(lbl_samplingRateValue))
                        {
                            gb_acquisition.Controls.Add(lbl_samplingRateValue);
                            lbl_samplingRate.Location = new Point(5, 24);
                            // Once removed from the group box the buttons no longer share a
                            // parent, so checking rb_Slow would not clear the others by itself;
                            // they are cleared by hand so ConfigureTraceSettings picks SlowTask.
                            rb_Fast.Checked = false;
                            rb_RealTime.Checked = false;
                            rb_Slow.Checked = true;
                            lbl_UsedSamplingRate.Visible = false;
                        }
                    } break;
            }
        }




        /// <summary>
        /// Rebuilds the trigger-signal list from the device's signal descriptors and reapplies the
        /// chooser selections. It is called once directly from Load and afterwards whenever
        /// TraceControl raises SignalDescriptorsLoad.
        /// </summary>
        private void m_traceControl_SignalDescriptorsLoad(object sender, EventArgs ea)
        {
            // The event can be raised on any thread; the work is re-posted to the UI thread
            // because it touches controls.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    m_traceControl_SignalDescriptorsLoad(sender, ea);
                });
                return;
            }
            // Chooser states are captured before anything is rebound so they can be restored
            // below.
            List<SignalDescriptor> oldSelectedSignals = new List<SignalDescriptor>();
            List<bool> signalEnabled = new List<bool>();
            int enabledSignalCount = 0;
            for (int i = 0; i < m_signalChoosers.Count; i++)
            {
                oldSelectedSignals.Add(m_signalChoosers[i].SelectedSignal);
                signalEnabled.Add(m_signalChoosers[i].SignalEnabled);
                if (m_signalChoosers[i].SignalEnabled)
                    ++enabledSignalCount;
            }

            TraceControl traceControl = TraceControl.GetTraceControl(Device);
            // With no descriptors the trigger list and the choosers are left as they were.
            if (traceControl.SignalDescriptors == null || traceControl.SignalDescriptors.Count == 0)
                return;

            // A copy is sorted by short name, so TraceControl's own list keeps its order;
            // SignalDescriptors[0] used below is therefore the first entry of the unsorted list.
            List<SignalDescriptor> descriptors = new List<SignalDescriptor>(TraceControl.GetTraceControl(Device).SignalDescriptors);
            descriptors.Sort((s1, s2) =>
            {
                return StringComparer.InvariantCulture.Compare(s1.VisibleShortName, s2.VisibleShortName);
            });

            cb_triggerSignal.DataSource = descriptors;
            cb_triggerSignal.DisplayMember = "VisibleShortName";
            cb_triggerSignal.Update();

            foreach (var item in m_signalChoosers)
            {
                item.Device = Device;
                // Each time a chooser is switched on or off, the sample count is capped by the
                // device maximum shared among the enabled signals: a maximum of 8000 with 3
                // enabled signals gives 8000 / 3 = 2666 after truncation.
                item.SignalEnabledChanged += (object o, EventArgs e) =>
                {
                    int count = (from sc in m_signalChoosers where sc.SignalEnabled select sc).Count();
                    int allowedSamples = 0;
                    if (count > 0)
                    {
                        ushort max = 0;
                        // Offline, a fixed ceiling of 64000 is used instead of asking the device;
                        // online, ReadMaxNumSamples is only called while the cached maximum is
                        // still 0.
                        if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
                        {
                            max = TraceControl.GetTraceControl(Device).MaxNumberOfSamples;
                            if (max == 0)
                                max = TraceControl.GetTraceControl(Device).ReadMaxNumSamples();
                        }
                        else
                        {
                            max = 64000;
                        }
                        allowedSamples = (int)((double)max / (double)count);
                    }

                    // The value is lowered before the maximum, so the NumericUpDown never holds a
                    // value above its range; with no enabled signal both become 0.
                    if (nu_sampleCount.Value > allowedSamples)
                        nu_sampleCount.Value = allowedSamples;
                    nu_sampleCount.Maximum = allowedSamples;

                    Refresh();
                };
            }


            // One enabled chooser with no signal selected is the state Load creates before any
            // signal is chosen: the first chooser is switched on and all eight point at the first
            // descriptor.
            if (enabledSignalCount == 1 && oldSelectedSignals[0] == null)
            {
                m_signalChoosers[0].SignalEnabled = true;
                m_signalChoosers[0].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                m_signalChoosers[1].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                m_signalChoosers[2].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                m_signalChoosers[3].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                m_signalChoosers[4].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                m_signalChoosers[5].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                m_signalChoosers[6].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                m_signalChoosers[7].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
            }
            else
            {
                // Otherwise each chooser gets its enabled flag back; enabled ones keep their old
                // signal, retagged with this device, and the rest fall back to the first
                // descriptor.
                for (int i = 0; i < oldSelectedSignals.Count; i++)
                {
                    m_signalChoosers[i].SignalEnabled = signalEnabled[i];
                    if (signalEnabled[i] && oldSelectedSignals[i] != null)
                    {
                        m_signalChoosers[i].SelectedSignal = oldSelectedSignals[i];
                        m_signalChoosers[i].SelectedSignal.Tag = Device;
                    }
                    else
                    {
                        m_signalChoosers[i].SelectedSignal = TraceControl.GetTraceControl(Device).SignalDescriptors[0];
                    }
                }
            }
        }

        /// <summary>
        /// Closes the multi-trace window, drops the event subscriptions taken in OnSetDevice and
        /// Load, and writes the current UI values into this device's TraceSettings before the graph
        /// is disposed.
        /// </summary>
        private void ScopePrototypeSubtool_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_multitraceForm != null && !m_multitraceForm.IsDisposed)
                m_multitraceForm.Close();

            Device.GoneOffline -= Device_GoneOffline;
            Device.GoneOnline -= Device_GoneOnline;
            TraceControl.GetTraceControl(Device).SignalDescriptorsLoad -= m_traceControl_SignalDescriptorsLoad;

            ConfigureTraceSettings(TraceControl.GetTraceControl(Device));
            DisposeGraph();
        }

        /// <summary>
        /// After the device reconnects, reloads descriptors and the sample limit while keeping the
        /// user's trigger choices, then either resumes watching a trace that is still acquiring on
        /// the device or returns the UI to the ready state.
        /// </summary>
        void Device_GoneOnline(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    Device_GoneOnline(sender, e);
                });
                return;
            }

            // Drawing stays suspended and the wait cursor shown until the end of the method.
            Cursor = Cursors.WaitCursor;
            DrawingControl.SuspendDrawing(this);

            TraceControl traceControl = TraceControl.GetTraceControl(Device);

            // Restore UI
            uint signalId = 0;
            // Trigger signal, level and slope are read from the UI before the descriptors are
            // reloaded and written back afterwards, so they survive the reload and any rebinding
            // of the list.
            decimal triggerLevel = nu_triggerLevel.Value;
            // A Tag that is not a bool, because no slope was chosen yet, counts as rising.
            bool rising = !(btn_triggerSlope.Tag is bool) || (bool)btn_triggerSlope.Tag;
            if (cb_triggerSignal.SelectedItem is SignalDescriptor)
                signalId = (cb_triggerSignal.SelectedItem as SignalDescriptor).SignalId;

            traceControl.LoadSignalDescriptors();
            traceControl.ReadMaxNumSamples();

            // A signal id of 0 stands for nothing selected; otherwise the entry is found again by
            // SignalId rather than by object.
            if (signalId > 0)
            {
                for (int i = 0; i < cb_triggerSignal.Items.Count; i++)
                {
                    if ((cb_triggerSignal.Items[i] as SignalDescriptor).SignalId == signalId)
                    {
                        cb_triggerSignal.SelectedIndex = i;
                        break;
                    }
                }
            }

            nu_triggerLevel.Value = triggerLevel;
            SetTriggerSlopeUI(rising);
            traceControl.TraceSettings.TriggerSlope = rising ? TriggerSlope.Rising : TriggerSlope.Falling;
            bool traceDataLoaded = traceControl.TraceDataIsLoaded;
            // A trace still running on the device locks Run and starts a worker that polls the
            // device state every 200 ms.
            if (traceControl.TraceSettings.Acquiring)
            {
                btn_stop.Enabled = true;
                btn_run.Enabled = false;

                bool triggered = traceControl.TraceSettings.HasTriggered;
                tb_state.Text = triggered ? TRIGGERED_STRING : WAITING_STRING;
                // All UI changes made by this worker go through BeginInvoke.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // TRIGGERED is shown once, on the first poll that sees HasTriggered. When
                    // IsRunning turns false the buttons are reset, and InitCheckForData, which
                    // re-posts itself to the UI thread, offers the finished data.
                    while (traceControl.IsRunning)
                    {
                        if (triggered == false && traceControl.TraceSettings.HasTriggered)
                        {
                            triggered = true;
                            this.BeginInvoke((MethodInvoker)(() => { tb_state.Text = TRIGGERED_STRING; }));
                        }
                        Thread.Sleep(200);
                    }

                    this.BeginInvoke(
                        (MethodInvoker)(() =>
                        {
                            btn_run.Enabled = true;
                            btn_stop.Enabled = false;
                            tb_state.Text = READY_STRING;
                        })
                    );
                    InitCheckForData();
                });
            }
            else
            {
                btn_stop.Enabled = false;
                btn_run.Enabled = true;
                tb_state.Text = READY_STRING;
                // Not acquiring: the PWM switching frequency is refreshed and the sampling-rate
                // controls are rebuilt for the device type.
                traceControl.ReadPWMSwitchingFrequency();

                ConfigSamplingRate(rb_RealTime, rb_Fast, rb_Slow, lbl_samplingRateValue);
            }

            DrawingControl.ResumeDrawing(this);
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The online state is checked again when the handler actually runs on the UI thread, so a
        /// device that is already back online keeps its buttons.
        /// </summary>
        void Device_GoneOffline(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    Device_GoneOffline(sender, e);
                });
            }
            else
            {
                // The posted call can arrive after the window was closed.
                if (IsDisposed)
                    return;

                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.offline)
                {
                    btn_run.Enabled = false;
                    btn_stop.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Spreads the eight signal choosers along the bottom: at a window width of 909 each is
        /// (909 - 75) / 8 = 104 px wide, placed at x = 12, 122, 232 and so on (width + 6 apart); at
        /// a height of 710 they sit at y = 710 - 216 = 494, never above 0.
        /// </summary>
        private void ScopePrototypeSubtool_Resize(object sender, EventArgs e)
        {
            try
            {
                int width = (int)((this.Size.Width - 75) / 8.0f);
                int height = signalChooser8.Size.Height;

                signalChooser8.Size = new Size(width, height);
                signalChooser7.Size = new Size(width, height);
                signalChooser6.Size = new Size(width, height);
                signalChooser5.Size = new Size(width, height);
                signalChooser4.Size = new Size(width, height);
                signalChooser3.Size = new Size(width, height);
                signalChooser2.Size = new Size(width, height);
                signalChooser1.Size = new Size(width, height);

                int locy = Math.Max(0, this.Size.Height - 216);
                signalChooser1.Location = new Point(12 + 0, locy);
                signalChooser2.Location = new Point(12 + width + 6, locy);
                signalChooser3.Location = new Point(12 + ((width + 6) * 2), locy);
                signalChooser4.Location = new Point(12 + ((width + 6) * 3), locy);
                signalChooser5.Location = new Point(12 + ((width + 6) * 4), locy);
                signalChooser6.Location = new Point(12 + ((width + 6) * 5), locy);
                signalChooser7.Location = new Point(12 + ((width + 6) * 6), locy);
                signalChooser8.Location = new Point(12 + ((width + 6) * 7), locy);
            }
            catch { }
        }

        /// <summary>
        /// Shows Resolution as ms per division and puts Frequency into the field's tooltip;
        /// Resolution is assigned by AxisViewChanging and btn_XAxis_reset_Click.
        /// </summary>
        private void UpdateZoomFields()
        {
            tb_resolution.Text = Resolution.ToString() + "ms/div";
            toolTip1.SetToolTip(tb_resolution, Frequency.ToString() + " Hz");
        }

        /// <summary>
        /// Redraws the selected trace of data from scratch: clears areas, series and extra
        /// annotations, draws one series per signal through VisualizeSeries, re-anchors markers and
        /// trigger line, then either rounds the scaling (rescale) or restores the per-chooser
        /// scaling captured at the start. zeroInMid and alignSignals only matter to RoundScalings.
        /// </summary>
        private void Visualize(TraceData data, bool rescale, bool zeroInMid, bool alignSignals)
        {
            if (IsDisposed || data == null)
                return;

            // Called from the TraceAsync callback and other threads, so the whole redraw is
            // re-posted to the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(
                    (MethodInvoker)
                    (() => { Visualize(data, rescale, zeroInMid, alignSignals); })
                );
                return;
            }

            if (Cursor == Cursors.WaitCursor)
                Cursor = Cursors.Default;

            // When rescaling, SuspendVisualization stays on while the series are rebuilt and is
            // released just before RoundScalings.
            if(rescale)
                SuspendVisualization = true;

            chart1.ChartAreas.Clear();
            chart1.Series.Clear();
            // The first six annotations (trigger line, two markers, two cursors, timestamp label)
            // are kept; any added after them get their Tag cleared and are removed.
            while (chart1.Annotations.Count > 6)
            {
                chart1.Annotations[chart1.Annotations.Count - 1].Tag = null;
                chart1.Annotations.RemoveAt(chart1.Annotations.Count - 1);
            }

            // Scales and offsets are saved because rebuilding the series and reassigning signals
            // can change them; without rescale they are written back below.
            List<double> factors = new List<double>();
            List<double> offsets = new List<double>();
            for (int i = 0; i < m_signalChoosers.Count; i++)
            {
                factors.Add(m_signalChoosers[i].YAxisFactorDisplay);
                offsets.Add(m_signalChoosers[i].YAxisOffset);
            }

            string lastArea = null;
            int s = 0;
            // The current view is remembered so the zoom can be restored after the redraw.
            double rememberPos = ViewPos;
            double rememberSize = ViewSize;
            // ScaledValues holds one dictionary per trace of the run, keyed by signal descriptor;
            // SelectedTrace picks the one to draw.
            foreach (var item in data.ScaledValues[data.SelectedTrace])
            {
                double factor = 1.0f;
                double offset = 0.0f;

                bool show = m_signalChoosers[s].SignalEnabled;
                bool showSeries = m_signalChoosers[s].ShowSeries;

                // In Case ppl edit the trace file, ensure that all traces have correct signal descriptors as in the Trace settings.
                m_signalChoosers[s].SelectedSignal = item.Key;
                m_signalChoosers[s].SignalEnabled = true;
                item.Key.Tag = Device;

                // VisualizeSeries advances s through the ref parameter, so each signal lands on
                // the next chooser; a null area means that series could not be drawn and is only
                // logged.
                string area = VisualizeSeries(item.Key, item.Value, factor, offset, 0, 0, ref s, lastArea);
                if (area == null)
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel,
                        "Error displaying the trace data for {0}.", item.Key.Name);
                else
                    lastArea = area;
            }

            // Choosers left after the last signal are switched off and their series entry is set
            // to null; the bound of 8 matches the eight choosers.
            for (; s < 8; s++)
            {
                m_signalChoosers[s].SignalEnabled = false;
                m_signalSeries[m_signalChoosers[s]] = null;
            }


            foreach (var item2 in chart1.ChartAreas)
            {
                item2.CursorX.IsUserSelectionEnabled = true;
                item2.CursorX.IsUserSelectionEnabled = true;
            }

            // Markers are bound to the first area's X axis, so their X is a sample index.
            chart1.Annotations[1].AxisX = chart1.ChartAreas[0].AxisX;
            chart1.Annotations[2].AxisX = chart1.ChartAreas[0].AxisX;
            // While VisualizationPending is still true this call returns at once; the second call
            // below, after the flag is cleared, updates the marker fields.
            AnnotationPositionChanging(null, null);


            SetZoom(1.0d);
            UpdateZoomFields();

            chart1.Annotations[0].AxisX = chart1.ChartAreas[0].AxisX;
            // A negative TriggerPointIndex hides the trigger line; callers set -1 when triggering
            // was off.
            if (data.TriggerPointIndex >= 0)
            {
                chart1.Annotations[0].X = data.TriggerPointIndex;
                chart1.Annotations[0].Visible = true;
            }
            else
            {
                chart1.Annotations[0].X = 0;
                chart1.Annotations[0].Visible = false;
            }

            if (chart1.ChartAreas.Count > 0 && chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                foreach (var item in chart1.ChartAreas)
                {
                    item.AxisX.ScaleView.ZoomReset();
                }
            }

            if (rescale)
            {
                SuspendVisualization = false;
                RoundScalings(zeroInMid, alignSignals);
            }
            else
            {
                // Only values that differ are written back, so choosers whose scaling did not
                // change are left alone.
                for (int i = 0; i < m_signalChoosers.Count; i++)
                {
                    if (m_signalChoosers[i].YAxisFactorDisplay != factors[i])
                        m_signalChoosers[i].YAxisFactorDisplay = factors[i];
                    if (m_signalChoosers[i].YAxisOffset != offsets[i])
                        m_signalChoosers[i].YAxisOffset = offsets[i];
                }
            }
            // RunTrace checks this flag in RescaleNeeded before drawing, so a suspension set by
            // loading a settings file only affects the first run after it.
            m_suspendAutoScale = false;

            foreach (var item in m_signalChoosers)
                item.OnVisualizationFinished();

            // Clearing the flag makes the markers draggable again, and the following
            // AnnotationPositionChanging call gets past its VisualizationPending check.
            VisualizationPending = false;

            AnnotationPositionChanging(null, null);


            // The first time stamp is read as a Windows file time; 0 or a negative value blanks
            // the label.
            if (data.TimeStamps != null && data.TimeStamps.Length > 0)
            {
                long fileTime = data.TimeStamps[0];
                string timeString = (fileTime > 0) ? DateTime.FromFileTime(fileTime).ToString() : string.Empty;
                m_triggerAnn.Text = timeString;
            }

            // A remembered size of 0 means there was no earlier view. A view beyond the new data
            // is clamped: with 1000 samples, position 1200 becomes position 0 and size 1000, while
            // position 100 with size 1500 keeps position 100 and shrinks to size 1000.
            if (rememberSize != 0.0d)
            {
                int elementCount = data.ScaledValues[data.SelectedTrace].ElementAt(0).Value.Length;

                if (rememberPos > elementCount)
                {
                    rememberPos = 0;
                    rememberSize = elementCount;
                }
                else if (rememberSize > elementCount)
                {
                    rememberSize = elementCount;
                }

                SetZoom(rememberPos, rememberSize);
                UpdateZoomFields();
            }
        }

        /// <summary>
        /// Lighter redraw used when another trace of a multi-trace run is selected: series are
        /// rebuilt as in Visualize, but the choosers' signal assignments are not rewritten, unused
        /// choosers are not switched off and RoundScalings is never called. The whole redraw sits
        /// inside a catch-all.
        /// </summary>
        private void VisualizeLight(TraceData data, bool rescale, bool zeroInMid, bool alignSignals)
        {
            if (IsDisposed || data == null)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(
                    (MethodInvoker)
                    (() => { VisualizeLight(data, rescale, zeroInMid, alignSignals); })
                );
                return;
            }

            try
            {
                if (Cursor == Cursors.WaitCursor)
                    Cursor = Cursors.Default;

                if (rescale)
                    SuspendVisualization = true;

                chart1.ChartAreas.Clear();
                chart1.Series.Clear();
                while (chart1.Annotations.Count > 6)
                {
                    chart1.Annotations[chart1.Annotations.Count - 1].Tag = null;
                    chart1.Annotations.RemoveAt(chart1.Annotations.Count - 1);
                }

                List<double> factors = new List<double>();
                List<double> offsets = new List<double>();
                for (int i = 0; i < m_signalChoosers.Count; i++)
                {
                    factors.Add(m_signalChoosers[i].YAxisFactorDisplay);
                    offsets.Add(m_signalChoosers[i].YAxisOffset);
                }

                string lastArea = null;
                int s = 0;
                double rememberPos = ViewPos;
                double rememberSize = ViewSize;
                // Only the descriptor's Tag is refreshed; unlike Visualize, the chooser selection
                // stays as the user set it.
                foreach (var item in data.ScaledValues[data.SelectedTrace])
                {
                    double factor = 1.0f;
                    double offset = 0.0f;

                    item.Key.Tag = Device;

                    string area = VisualizeSeries(item.Key, item.Value, factor, offset, 0, 0, ref s, lastArea);
                    if (area == null)
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel,
                            "Error displaying the trace data for {0}.", item.Key.Name);
                    else
                        lastArea = area;
                }




                foreach (var item2 in chart1.ChartAreas)
                {
                    item2.CursorX.IsUserSelectionEnabled = true;
                    item2.CursorX.IsUserSelectionEnabled = true;
                }

                chart1.Annotations[1].AxisX = chart1.ChartAreas[0].AxisX;
                chart1.Annotations[2].AxisX = chart1.ChartAreas[0].AxisX;
                AnnotationPositionChanging(null, null);



                SetZoom(1.0d);
                UpdateZoomFields();

                chart1.Annotations[0].AxisX = chart1.ChartAreas[0].AxisX;
                if (data.TriggerPointIndex >= 0)
                {
                    chart1.Annotations[0].X = data.TriggerPointIndex;
                    chart1.Annotations[0].Visible = true;
                }
                else
                {
                    chart1.Annotations[0].X = 0;
                    chart1.Annotations[0].Visible = false;
                }

                if (chart1.ChartAreas.Count > 0 && chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed)
                {
                    foreach (var item in chart1.ChartAreas)
                    {
                        item.AxisX.ScaleView.ZoomReset();
                    }
                }

                if (rescale)
                {
                    SuspendVisualization = false;
                }
                else
                {
                    for (int i = 0; i < m_signalChoosers.Count; i++)
                    {
                        if (m_signalChoosers[i].YAxisFactorDisplay != factors[i])
                            m_signalChoosers[i].YAxisFactorDisplay = factors[i];
                        if (m_signalChoosers[i].YAxisOffset != offsets[i])
                            m_signalChoosers[i].YAxisOffset = offsets[i];
                    }
                }
                m_suspendAutoScale = false;

                foreach (var item in m_signalChoosers)
                    item.OnVisualizationFinished();

                VisualizationPending = false;

                AnnotationPositionChanging(null, null);


                if (data.TimeStamps != null && data.TimeStamps.Length > 0)
                {
                    long fileTime = data.TimeStamps[0];
                    string timeString = (fileTime > 0) ? DateTime.FromFileTime(fileTime).ToString() : string.Empty;
                    m_triggerAnn.Text = timeString;
                }

                if (rememberSize != 0.0d)
                {
                    int elementCount = data.ScaledValues[data.SelectedTrace].ElementAt(0).Value.Length;

                    if (rememberPos > elementCount)
                    {
                        rememberPos = 0;
                        rememberSize = elementCount;
                    }
                    else if (rememberSize > elementCount)
                    {
                        rememberSize = elementCount;
                    }

                    SetZoom(rememberPos, rememberSize);
                    UpdateZoomFields();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decides whether the next run should auto-scale. It returns false while
        /// m_suspendAutoScale is set, or when every compared channel is enabled and still carries
        /// the same signal id in the same slot; it returns true when there is no previous run or
        /// settings, no channels, or any compared slot differs.
        /// </summary>
        private bool RescaleNeeded(TraceSettings settings)
        {
            if (m_suspendAutoScale)
                return false;

            if (m_lastData == null || m_lastSettings == null || settings == null)
                return true;

            if (settings.ChannelCount == 0)
                return true;

            // Only slots present in both the last data and the new settings are compared: 3 old
            // and 4 new channels compare slots 0 to 2.
            for (int c = 0; c < Math.Min(m_lastData.ScaledValues[m_lastData.SelectedTrace].Count, settings.ChannelCount); ++c)
            {
                if (!m_signalChoosers[c].SignalEnabled)
                    return true;
                if (m_signalChoosers[c].SelectedSignal == null ||
                    m_signalChoosers[c].SelectedSignal.SignalId != settings.Signals[c].SignalId)
                    return true;
                if (m_lastSettings.Signals[c] == null && settings.Signals[c] != null)
                    return true;
                if (m_lastSettings.Signals[c] != null && settings.Signals[c] == null)
                    return true;
                if (m_lastSettings.Signals[c].SignalId != settings.Signals[c].SignalId)
                    return true;
                if (!m_lastData.ScaledValues[m_lastData.SelectedTrace].ContainsKey(settings.Signals[c]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Starts an acquisition: cancels any running trace after asking, uploads the UI settings,
        /// decides on rescaling, optionally starts the other multi-trace devices, and hands
        /// TraceAsync a callback that stores and draws the result. The UI is put into the running
        /// state here and back to idle in the callback's finally block.
        /// </summary>
        private void RunTrace()
        {
            TraceControl traceControl = TraceControl.GetTraceControl(Device);

            if (traceControl.IsRunning)
            {
                // Answering No keeps the running trace and changes nothing.
                if (MessageBox.Show(this, string.Format(
                    "A trace is already running on the device [ID = {0}]. Do you like to cancel it? " +
                    "If you click Yes, you will lose the already collected trace data.", Device.ID.ToString()),
                    "Scope", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
            }

            // Cancel an eventually running trace. If none, no problem at all.
            traceControl.CancelTrace();
            traceControl.SyncRunningStateWithDevice();

            Cursor = Cursors.AppStarting;
            btn_run.Enabled = false;
            btn_stop.Enabled = true;
            // A new run starts showing the first trace; ConfigureTraceSettings then sets how many
            // traces can be selected.
            nu_selectedTrace.Value = 1;

            // Upload and verify trace settings.
            if (!ConfigureTraceSettings(traceControl))
            {
                // ConfigureTraceSettings only fails when the user cancels the
                // missing-trigger-signal prompt; the buttons and cursor are put back.
                Cursor = Cursors.Default;
                btn_run.Enabled = true;
                btn_stop.Enabled = false;
                return;
            }
            // Rescaling is decided against the previous m_lastSettings, so it must be computed
            // before m_lastSettings is replaced by this run's copy.
            bool rescale = RescaleNeeded(traceControl.TraceSettings);
            m_lastSettings = traceControl.TraceSettings.Copy();


            // The other active devices of the multi-trace form get the same UI settings in their
            // own TraceSettings.
            if (EnableMultiTrace)
            {
                foreach (var dev in m_multitraceForm.ActiveDevices.Where(d => d != Device))
                    ConfigureTraceSettings(TraceControl.GetTraceControl(dev));
            }

            tb_state.Text = WAITING_STRING;

            // With triggering on, a worker updates the state box every 200 ms. r allows 10 polls
            // (about 2 s after the first 300 ms wait) for the trace to show up as running; once it
            // has run, r drops to 1, so the first poll that finds it stopped ends the loop. Any
            // exception, for example from BeginInvoke after the window is gone, also ends it.
            if (traceControl.TraceSettings.TriggeringEnabled)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.Sleep(300);
                    int r = 10;
                    while (!IsDisposed)
                    {
                        try
                        {
                            if (traceControl.IsRunning)
                            {
                                if (traceControl.TraceSettings.HasTriggered)
                                    this.BeginInvoke((MethodInvoker)(() => { tb_state.Text = TRIGGERED_STRING; }));
                                else
                                    this.BeginInvoke((MethodInvoker)(() => { tb_state.Text = WAITING_STRING; }));
                                r = 1;
                            }
                            else
                            {
                                if (--r <= 0)
                                    break;
                            }
                            Thread.Sleep(200);
                        }
                        catch
                        {
                            break;
                        }
                    }
                });
            }

            // Markers and cursors are hidden during acquisition and shown again in the callback's
            // finally block.
            chart1.Annotations[1].Visible = false;
            chart1.Annotations[2].Visible = false;
            chart1.Annotations[3].Visible = false;
            chart1.Annotations[4].Visible = false;

            // Runs when the trace ends. On success the data becomes the TraceControl's current
            // data, the trigger line goes to the pretrigger count (10% of 1000 samples gives
            // sample 100) or is disabled with -1, and Visualize draws it on the UI thread.
            traceControl.TraceAsync((Device device, TraceResult result, TraceData data) =>
            {
                try
                {
                    if (result != TraceResult.Success || data == null)
                        return false;

                    traceControl.TraceData = data;
                    if (traceControl.TraceSettings.TriggeringEnabled)
                        traceControl.TraceData.TriggerPointIndex = (int)traceControl.TraceSettings.PreTriggerCount;
                    else
                        traceControl.TraceData.TriggerPointIndex = -1;

                    // Set before Visualize so the marker handlers ignore the intermediate chart
                    // states; Visualize clears it.
                    VisualizationPending = true;
                    m_lastData = data;
                    Visualize(data, rescale, false, false);
                    BeginInvoke((MethodInvoker)(() => { this.Text = ScopeTitle; }));


                    return true;
                }
                finally
                {
                    // The finally block runs for failed and successful traces alike and restores
                    // the idle UI, unless the window is already disposed.
                    if (!IsDisposed)
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            tb_state.Text = READY_STRING;
                            Cursor = Cursors.Default;
                            btn_run.Enabled = true;
                            btn_stop.Enabled = false;

                            chart1.Annotations[1].Visible = true;
                            chart1.Annotations[2].Visible = true;
                            chart1.Annotations[3].Visible = true;
                            chart1.Annotations[4].Visible = true;

                            // The label shows the text of the checked rate button; as in
                            // ConfigureTraceSettings, RealTime is tested last and wins.
                            if (rb_Fast.Checked)
                            {
                                SetSamplingRate(rb_Fast.Text);
                            }
                            else if (rb_Slow.Checked)
                            {
                                SetSamplingRate(rb_Slow.Text);
                            }

                            if (rb_RealTime.Checked)
                            {
                                SetSamplingRate(rb_RealTime.Text);
                            }
                        }));
                }
            });

            // The other devices are started with a callback that only reports success, so their
            // data is not drawn here.
            if (EnableMultiTrace)
            {
                foreach (var dev in m_multitraceForm.ActiveDevices.Where(d => d != Device))
                    TraceControl.GetTraceControl(dev).TraceAsync((Device device, TraceResult result, TraceData data) =>
                        {
                            return (result == TraceResult.Success); // Don't do anything.
                        });
            }
        }

        /// <summary>
        /// Cancels the trace and waits on the UI thread up to about 1 s (50 ms, then five checks
        /// 200 ms apart) for IsRunning to clear. If it clears, Run is enabled again; if cancelling
        /// fails or the trace keeps running, Stop is enabled again for another try.
        /// </summary>
        private void StopTrace()
        {
            TraceControl traceControl = TraceControl.GetTraceControl(Device);
            // Disabled first so a second click cannot start another stop during the wait.
            btn_stop.Enabled = false;
            if (traceControl.CancelTrace())
            {
                Thread.Sleep(50);
                int retry = 5;
                do
                {
                    if (!traceControl.IsRunning)
                    {
                        btn_run.Enabled = true;
                        btn_stop.Enabled = false;
                        Cursor = Cursors.Default;
                        return;
                    }
                    --retry;
                    Thread.Sleep(200);
                } while (retry > 0);
            }
            btn_stop.Enabled = true;
        }

        private void btn_run_Click(object sender, EventArgs e)
        {
            RunTrace();
        }

        private void btn_stop_Click(object sender, EventArgs e)
        {
            StopTrace();
        }

        /// <summary>
        /// Copies the UI into the TraceSettings of the given TraceControl: sample count,
        /// subsampling, task level, trigger, traces per run and the signals of the enabled
        /// choosers. It returns false only when triggering is on without a trigger signal and the
        /// user cancels; OK switches triggering off and continues.
        /// </summary>
        private bool ConfigureTraceSettings(TraceControl traceControl)
        {
            tb_state.Text = "Uploading";

            traceControl.TraceSettings.SampleCount = (ushort)nu_sampleCount.Value;
            traceControl.TraceSettings.Prescaler = (ushort)nu_subSampling.Value;

            // The if/else-if picks Fast or SlowTask; the separate RealTime check comes last, so
            // RealTime wins whenever it is checked.
            if (rb_Fast.Checked)
            {
                traceControl.TraceSettings.TaskLevel = TaskLevel.Fast;
            }
            else if (rb_Slow.Checked)
            {
                traceControl.TraceSettings.TaskLevel = TaskLevel.SlowTask;
            }

            if (rb_RealTime.Checked)
            {
                traceControl.TraceSettings.TaskLevel = TaskLevel.RealTime;
            }

            if (cb_triggeringEnabled.Checked)
            {
                if (cb_triggerSignal.SelectedItem is SignalDescriptor)
                {
                    traceControl.TraceSettings.TriggeringEnabled = true;
                    traceControl.TraceSettings.TriggerVarId = (cb_triggerSignal.SelectedItem as SignalDescriptor).SignalId;
                    // The level typed in signal units becomes the raw device value by dividing by
                    // the signal's multiplier: 5.00 with a multiplier of 0.1 gives 50.
                    // UpdateTraceSettingsUI does the inverse.
                    double multiplier = (cb_triggerSignal.SelectedItem as SignalDescriptor).GetMultiplier(traceControl.ScalingInfo);
                    double triggerLevel = (double)nu_triggerLevel.Value / multiplier;
                    traceControl.TraceSettings.TriggerLevel = triggerLevel;
                    // Pretrigger is a percentage of the sample count, truncated by the ushort
                    // cast: 10% of 1000 gives 100, 15% of 333 gives 49.
                    decimal factor = (nu_pretrigger.Value / 100M);
                    traceControl.TraceSettings.PreTriggerCount = (ushort)((factor * traceControl.TraceSettings.SampleCount));
                    bool rising = !(btn_triggerSlope.Tag is bool) || (bool)btn_triggerSlope.Tag;
                    traceControl.TraceSettings.TriggerSlope = rising ? TriggerSlope.Rising : TriggerSlope.Falling;
                    traceControl.TraceSettings.MultipleTraceCount = (ushort)nu_NumOfTraces.Value;
                }
                else
                {
                    string msg = "Although triggering was enabled, no trigger signal has been chosen" +
                        " for the trace. Click OK to proceed with the trace without triggering or" +
                        " Cancel to abort the trace and configure the trace signal";

                    string caption = "Trace settings";

                    if (MessageBox.Show(msg, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Unchecking raises cb_triggeringEnabled_CheckedChanged, which sets
                        // TriggeringEnabled to false in this window's device settings.
                        cb_triggeringEnabled.Checked = false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Without triggering each run holds exactly one trace.
                traceControl.TraceSettings.TriggeringEnabled = false;
                traceControl.TraceSettings.MultipleTraceCount = 1;
            }
            // The selected-trace box can then address each trace of the run.
            nu_selectedTrace.Maximum = traceControl.TraceSettings.MultipleTraceCount;

            // Signals are rebuilt in chooser order, so their slots in TraceSettings follow the
            // choosers; RescaleNeeded compares them slot by slot.
            traceControl.TraceSettings.RemoveAllSignalDescriptors();
            foreach (var item in m_signalChoosers)
            {
                if (item.SignalEnabled)
                    traceControl.TraceSettings.AddSignalDescriptor(item.SelectedSignal);
            }

            traceControl.TraceSettings.Device = Device;

            return true;
        }

        /// <summary>
        /// Sets up the trigger list, applies the triggering checkbox, fills the signal lists,
        /// resets the window to an empty trace, adapts the sampling-rate controls and offers trace
        /// data already on the device. The descriptor-load event is subscribed only after the first
        /// direct call.
        /// </summary>
        private void ScopePrototypeSubtool_Load(object sender, EventArgs e)
        {
            // Owner drawing lets cb_triggerSignal_DrawItem show the short name and a long-name
            // tooltip.
            cb_triggerSignal.DrawMode = DrawMode.OwnerDrawFixed;
            cb_triggerSignal.DrawItem += new DrawItemEventHandler(cb_triggerSignal_DrawItem);
            cb_triggerSignal.DropDownClosed += new EventHandler(cb_triggerSignal_DropDownClosed);
            cb_triggerSignal.LostFocus += new EventHandler(cb_triggerSignal_DropDownClosed);

            cb_triggeringEnabled_CheckedChanged(this, new EventArgs());
            signalChooser1.SignalEnabled = true;

            // Called directly because the event subscription comes later in this method.
            m_traceControl_SignalDescriptorsLoad(this, new EventArgs());

            newToolStripButton_Click(this, new EventArgs());


            TraceControl.GetTraceControl(Device).TraceSettings.Device = Device;

            ConfigSamplingRate(rb_RealTime, rb_Fast, rb_Slow, lbl_samplingRateValue);

            // Replaces the sample-count maximum that newToolStripButton_Click set from the cached
            // value with a fresh reading from the device.
            nu_sampleCount.Maximum = TraceControl.GetTraceControl(Device).ReadMaxNumSamples();
            nu_selectedTrace.Maximum = 1;
            InitCheckForData();

            TraceControl.GetTraceControl(Device).SignalDescriptorsLoad += m_traceControl_SignalDescriptorsLoad;


            // loadedTraceData is only true when InitCheckForData has just drawn data from the
            // device, and then its sampling-rate text is kept.
            if (!loadedTraceData) SetSamplingRate("N.A.");
        }

        /// <summary>
        /// Also handles LostFocus, so the long-name tooltip is hidden whichever way the list
        /// closes.
        /// </summary>
        private void cb_triggerSignal_DropDownClosed(object sender, EventArgs e)
        {
            toolTip1.Hide(cb_triggerSignal);
        }

        /// <summary>
        /// Draws each entry with its short name and, for the highlighted entry of the open list,
        /// shows the long name in a tooltip at the item's right edge and the mouse's height. Index
        /// -1, the closed edit area with no item, draws only background and focus rectangle.
        /// </summary>
        private void cb_triggerSignal_DrawItem(object sender, DrawItemEventArgs e)
        {
            string visLongName, visShortName;
            if (e.Index != -1)
            {
                visLongName = (cb_triggerSignal.Items[e.Index] as SignalDescriptor).VisibleLongName;
                visShortName = (cb_triggerSignal.Items[e.Index] as SignalDescriptor).VisibleShortName;
            }
            else
            {
                visLongName = string.Empty;
                visShortName = string.Empty;
            }
            e.DrawBackground();
            using (SolidBrush sb = new SolidBrush(e.ForeColor))
                e.Graphics.DrawString(visShortName, e.Font, sb, e.Bounds);

            if (e.Index != -1 && (e.State & DrawItemState.Focus) == DrawItemState.Focus && cb_triggerSignal.DroppedDown)
            {
                var pos = cb_triggerSignal.PointToClient(System.Windows.Forms.Cursor.Position);
                toolTip1.Show(visLongName, cb_triggerSignal, e.Bounds.Right, pos.Y);
            }

            e.DrawFocusRectangle();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFile();
        }

        /// <summary>
        /// Copies a loaded TraceSettings field by field into this device's TraceSettings, replaces
        /// its signal list and refreshes the UI from the result.
        /// </summary>
        private void LoadTraceSettings(TraceSettings settings)
        {
            TraceSettings traceSettings = TraceControl.GetTraceControl(Device).TraceSettings;
            traceSettings.ChannelCount = settings.ChannelCount;
            traceSettings.Prescaler = settings.Prescaler;
            traceSettings.PreTriggerCount = settings.PreTriggerCount;
            // A stored sample count of 0 becomes 1000.
            traceSettings.SampleCount = settings.SampleCount > 0 ? settings.SampleCount : (ushort)1000;
            traceSettings.TaskLevel = settings.TaskLevel;
            traceSettings.Device = settings.Device;
            traceSettings.PWMSwitchingFrequency = settings.PWMSwitchingFrequency;
            traceSettings.TriggeringEnabled = settings.TriggeringEnabled;
            traceSettings.TriggerLevel = settings.TriggerLevel;
            traceSettings.TriggerSlope = settings.TriggerSlope;
            traceSettings.TriggerVarId = settings.TriggerVarId;
            traceSettings.MultipleTraceCount = settings.MultipleTraceCount;
            nu_selectedTrace.Maximum = traceSettings.MultipleTraceCount;

            // The signals are copied first: if settings and traceSettings are the same object,
            // RemoveAllSignalDescriptors would otherwise empty the list before the loop reads it.
            List<SignalDescriptor> bkp = new List<SignalDescriptor>(settings.Signals);
            traceSettings.RemoveAllSignalDescriptors();
            foreach (var sd in bkp)
            {
                if(!traceSettings.AddSignalDescriptor(sd))
                    ShowErrorForTraceFile(string.Format("The signal descriptor for {0} could not be loaded.",
                        sd.VisibleShortName));
            }

            UpdateTraceSettingsUI(this.Device);
        }

        private void OpenFile()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // Offers trace files (.isdtrc, .iwt) and settings-only files (.isdtrs).
                ofd.Filter = "*.isdtrc|*.isdtrc|*.isdtrs|*.isdtrs|*.iwt|*.iwt";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    OpenFile(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// Loads a file by extension: .isdtrc is an XML trace that can also hold scope UI settings,
        /// .isdtrs holds only UI settings, and any other extension is read as an .iwt trace. Trace
        /// files made for another device type are refused; otherwise their settings replace the
        /// current ones and the data is drawn with rescaling.
        /// </summary>
        public void OpenFile(string filename)
        {
            if (InvokeRequired)
            {
                BeginInvoke(
                    (MethodInvoker)
                    (() => { OpenFile(filename); })
                );
                return;
            }

            DrawingControl.SuspendDrawing(this);
            TraceControl traceControl = TraceControl.GetTraceControl(Device);
            TraceData data;
            TraceSettings settings;
            bool result = false;
            bool isXmlFile = false;
            if (Path.GetExtension(filename).ToLower().Equals(".isdtrc"))
            {
                result = TraceIO.ReadXmlFile(filename, traceControl, out data, out settings);
                isXmlFile = result;
            }
            else if (Path.GetExtension(filename).ToLower().Equals(".isdtrs"))
            {
                // Settings-only file: the UI settings are applied and auto-scaling is suspended,
                // so the next run keeps the loaded scaling.
                LoadSettings(filename);
                m_suspendAutoScale = true;
                DrawingControl.ResumeDrawing(this);
                return;
            }
            else
            {
                result = TraceIO.ReadIwtFile(filename, traceControl, out data, out settings);
            }
            if (result)
            {
                // A file without a device takes this window's device, which makes the type check
                // below pass.
                if (settings.Device == null)
                    settings.Device = this.Device;
                string oldAppType = ApplicationTypes.GetPreciseDeviceType(settings.Device);
                if (!ApplicationTypes.GetPreciseDeviceType(traceControl.Device).Equals(oldAppType))
                {
                    ShowErrorForTraceFile("Trace file is for " + oldAppType + " devices.\n\n" +
                        "You can load the file by using a compatibile device or through the File menu (File --> Open --> Scope Trace)");
                    DrawingControl.ResumeDrawing(this);
                    return;
                }

                LoadTraceSettings(settings);
                traceControl.TraceData = data;
                // The trigger line is placed at the pretrigger count when the file's settings had
                // triggering on, and hidden otherwise.
                if (settings.TriggeringEnabled)
                    data.TriggerPointIndex = (int)settings.PreTriggerCount;
                else
                    data.TriggerPointIndex = -1;

                VisualizationPending = true;
                m_lastData = data;
                m_lastSettings = settings;

                try
                {
                    // Only XML trace files carry UI settings; errors in LoadSettingsForTrace are
                    // ignored, so the trace is still drawn.
                    if (isXmlFile)
                        LoadSettingsForTrace(filename);
                    bool rescale = true;
                    Visualize(data, rescale, false, false);
                    this.Text = ScopeTitle + "  -  <" + System.IO.Path.GetFileName(filename) + ">";
                }
                catch
                {
                    ShowErrorForTraceFile("The data could not be visualized.");
                }
            }
            else
            {
                ShowErrorForTraceFile("The file was not parsed successfully.");
            }
            DrawingControl.ResumeDrawing(this);
        }

        /// <summary>
        /// Shows the selected signal's unit and keeps the level within the signal's range.
        /// Minimum and Maximum are changed before the value is clamped, so the control does not
        /// throw on a value outside the old bounds.
        /// </summary>
        private void cb_triggerSignal_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cb_triggerSignal.SelectedIndex >= 0)
            {
                SignalDescriptor sd = cb_triggerSignal.SelectedItem as SignalDescriptor;
                lbl_triggerLevelUnit.Text = sd.UnitName;
                nu_triggerLevel.Minimum = (decimal)sd.MinValue;
                nu_triggerLevel.Maximum = (decimal)sd.MaxValue;
                if ((double)nu_triggerLevel.Value < sd.MinValue)
                {
                    nu_triggerLevel.Value = (decimal)sd.MinValue;
                }
                else if ((double)nu_triggerLevel.Value > sd.MaxValue)
                {
                    nu_triggerLevel.Value = (decimal)sd.MaxValue;
                }
            }
            else
            {
                lbl_triggerLevelUnit.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shifts every chart area's X range 25 units to the left.
        /// </summary>
        private void btn_chart_left_Click(object sender, EventArgs e)
        {
            foreach (var item in chart1.ChartAreas)
            {
                item.AxisX.Minimum -= 25;
                item.AxisX.Maximum -= 25;
            }
        }

        /// <summary>
        /// Shifts every chart area's X range 25 units to the right.
        /// </summary>
        private void btn_chart_right_Click(object sender, EventArgs e)
        {
            foreach (var item in chart1.ChartAreas)
            {
                item.AxisX.Minimum += 25;
                item.AxisX.Maximum += 25;
            }
        }

        private void nu_triggerLevel_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// btn_triggerSlope.Tag holds the chosen slope as a bool, true for rising;
        /// ConfigureTraceSettings, WriteXml and the click handler read it from there. This also
        /// writes the slope into this device's TraceSettings and swaps the icon.
        /// </summary>
        private void SetTriggerSlopeUI(bool rising)
        {
            TraceControl traceControl = TraceControl.GetTraceControl(Device);

            if (rising)
            {
                btn_triggerSlope.Tag = true;
                traceControl.TraceSettings.TriggerSlope = TriggerSlope.Rising;
                btn_triggerSlope.Image = Resources.slope_rising;
            }
            else
            {
                btn_triggerSlope.Tag = false;
                traceControl.TraceSettings.TriggerSlope = TriggerSlope.Falling;
                btn_triggerSlope.Image = Resources.slope_falling;
            }
        }

        private void btn_triggerSlope_Click(object sender, EventArgs e)
        {
            // An unset Tag counts as rising, so the first click selects falling.
            bool rising = !(btn_triggerSlope.Tag is bool) || (bool)btn_triggerSlope.Tag;
            SetTriggerSlopeUI(!rising);
        }

        /// <summary>
        /// Pushes the flag into this device's TraceSettings at once and enables or disables the
        /// whole trigger group box to match.
        /// </summary>
        private void cb_triggeringEnabled_CheckedChanged(object sender, EventArgs e)
        {
            TraceControl traceControl = TraceControl.GetTraceControl(Device);
            traceControl.TraceSettings.TriggeringEnabled = this.cb_triggeringEnabled.Checked;

            gb_triggering.Enabled = cb_triggeringEnabled.Checked;

            // Greys the trigger signal text while triggering is off.
            cb_triggerSignal.ForeColor = cb_triggeringEnabled.Checked ? Color.Black : Color.LightGray;
        }

        private void menu_save_Click(object sender, EventArgs e)
        {
            if (m_lastData != null && m_lastSettings != null)
                SaveTraceData(m_lastData, m_lastSettings, "*.isdtrc|*.isdtrc|*.iwt|*.iwt");
        }

        /// <summary>
        /// Scale changes are only applied when there is a last trace to apply them to.
        /// </summary>
        protected override void UpdateScale(SignalChooser sc, double scale, double offset)
        {
            if (m_lastData != null)
                UpdateScale(sc, m_lastData, scale, offset);
        }

        /// <summary>
        /// Pushes the signal values at the two markers into every chooser that shows its series.
        /// The first index pair is used for FastLine curves and the second for other curve types;
        /// both come from GetAuxLinesX. Nothing happens when the first pair holds -1, while a
        /// redraw is pending, or without last data and settings.
        /// </summary>
        private void UpdateMarkerValues(int firstIFast, int secondIFast, int firstIStep, int secondIStep)
        {
            if (firstIFast == -1 || secondIFast == -1)
                return;
            if (VisualizationPending || m_lastSettings == null || m_lastData == null)
                return;

            foreach (var item in m_signalChoosers)
            {
                if (item.ShowSeries)
                {
                    // A missing key or an index past the end of the data throws; that chooser is
                    // skipped and the others are still updated.
                    try
                    {
                        if (m_signalSeries[item] == null)
                            continue;
                        int first, second;

                        if (item.CurveType == SeriesChartType.FastLine)
                        {
                            first = firstIFast;
                            second = secondIFast;
                        }
                        else
                        {
                            first = firstIStep;
                            second = secondIStep;
                        }

                        var descriptor = item.SelectedSignal;
                        var fVal = m_lastData.ScaledValues[m_lastData.SelectedTrace][descriptor][first];
                        var sVal = m_lastData.ScaledValues[m_lastData.SelectedTrace][descriptor][second];

                        // X1 always gets the value at the smaller sample index: with markers at
                        // 300 and 100, X1 is the value at sample 100.
                        if (first > second)
                        {
                            item.X1 = sVal;
                            item.X2 = fVal;
                        }
                        else
                        {
                            item.X1 = fVal;
                            item.X2 = sVal;
                        }
                        item.ValueDiffs = cb_valDiffs.Checked;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Moves the left marker, the one with the smaller X, to the middle of the visible range:
        /// when zoomed, view start plus half the view size (200 + 100 / 2 = 250); otherwise view
        /// start plus half the sample count, with integer division (1001 samples adds 500).
        /// </summary>
        private void btn_firstMarkMid_Click(object sender, EventArgs e)
        {
            if (chart1.ChartAreas.Count == 0)
                return;
            ChartArea ca = chart1.ChartAreas[0];
            double prop = ca.AxisX.ScaleView.IsZoomed ? (ca.AxisX.ScaleView.Size / 2.0d) : (TraceControl.GetTraceControl(Device).TraceSettings.SampleCount / 2);
            double pos = ca.AxisX.ScaleView.ViewMinimum + prop;
            if (chart1.Annotations[1].X > chart1.Annotations[2].X)
                chart1.Annotations[2].X = pos;
            else
                chart1.Annotations[1].X = pos;
            AnnotationPositionChanging(null, null);
        }

        /// <summary>
        /// Same position as btn_firstMarkMid_Click, but moves the right marker, the one with the
        /// larger X.
        /// </summary>
        private void btn_secondMarkerMid_Click(object sender, EventArgs e)
        {
            if (chart1.ChartAreas.Count == 0)
                return;
            ChartArea ca = chart1.ChartAreas[0];
            double prop = ca.AxisX.ScaleView.IsZoomed ? (ca.AxisX.ScaleView.Size / 2.0d) : (TraceControl.GetTraceControl(Device).TraceSettings.SampleCount / 2);
            double pos = ca.AxisX.ScaleView.ViewMinimum + prop;

            if (chart1.Annotations[1].X > chart1.Annotations[2].X)
                chart1.Annotations[1].X = pos;
            else
                chart1.Annotations[2].X = pos;
            AnnotationPositionChanging(null, null);
        }

        /// <summary>
        /// Acts only while zoomed: calls SetZoom(2.0), reapplies the Y scaling of every enabled
        /// chooser and refreshes the resolution field.
        /// </summary>
        private void btn_XAxis_narrower_Click(object sender, EventArgs e)
        {
            if (chart1.ChartAreas.Count > 0 && chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                SetZoom(2.0d);
                foreach (SignalChooser item in m_signalChoosers)
                {
                    if (item.SignalEnabled)
                        UpdateScale(item, m_lastData, item.YAxisFactor, item.YAxisOffset);
                }
                UpdateZoomFields();
            }
        }

        /// <summary>
        /// Allowed while Resolution is above RESOLUTION_MIN_VALUE; calls SetZoom(0.5) and otherwise
        /// works like btn_XAxis_narrower_Click.
        /// </summary>
        private void btn_XAxis_wider_Click(object sender, EventArgs e)
        {
            if (Resolution > RESOLUTION_MIN_VALUE)
            {
                SetZoom(0.5d);
                foreach (SignalChooser item in m_signalChoosers)
                {
                    if (item.SignalEnabled)
                        UpdateScale(item, m_lastData, item.YAxisFactor, item.YAxisOffset);
                }
                UpdateZoomFields();
            }
        }

        /// <summary>
        /// Returns every chart area to the full X range, resets grid and interval, reapplies the Y
        /// scaling of enabled choosers and recomputes Resolution and the remembered view.
        /// </summary>
        private void btn_XAxis_reset_Click(object sender, EventArgs e)
        {
            if (chart1.ChartAreas.Count > 0)
            {
                for (int i = 0; i < chart1.ChartAreas.Count; i++)
                {
                    ChartArea ca = chart1.ChartAreas[i];
                    // ZoomReset() without arguments undoes one zoom step per call, so it is
                    // repeated until no zoom is left.
                    while (ca.AxisX.ScaleView.IsZoomed)
                    {
                        ca.AxisX.ScaleView.ZoomReset();
                    }
                    if (i == 0)
                    {
                        ca.AxisX.MajorGrid.Enabled = true;
                        // Only the first area draws the X grid; its interval is a tenth of the
                        // visible span and at least 1: a view from 0 to 1000 gives 100.
                        ca.AxisX.Interval = Math.Max((ca.AxisX.ScaleView.ViewMaximum - ca.AxisX.ScaleView.ViewMinimum) / 10.0d, 1);
                    }
                    else
                    {
                        ca.AxisX.MajorGrid.Enabled = false;
                    }
                }
                foreach (SignalChooser item in m_signalChoosers)
                {
                    if (item.SignalEnabled)
                        UpdateScale(item, m_lastData, item.YAxisFactor, item.YAxisOffset);
                }
                // Resolution in ms per division is samples per division times the sampling period
                // in us / 1000 times subsampling: an axis from 0 to 1000 at 500 us and subsampling
                // 2 gives 100 x 0.5 x 2 = 100 ms/div.
                Resolution = (chart1.ChartAreas[0].AxisX.Maximum - chart1.ChartAreas[0].AxisX.Minimum) / 10;
                TraceControl traceControl = TraceControl.GetTraceControl(Device);

                double subSampling = traceControl.TraceSettings.Prescaler;
                int samplingRate = traceControl.GetSamplingRateForTaskLevel(traceControl.TraceSettings.TaskLevel);

                Resolution = Resolution * (samplingRate / 1000.0d);
                Resolution = Resolution * subSampling;

                ChartArea area = chart1.ChartAreas[0];
                // The reset view is remembered so later redraws restore it.
                ViewPos = area.AxisX.ScaleView.IsZoomed ? area.AxisX.ScaleView.Position : area.AxisX.Minimum;
                ViewSize = area.AxisX.ScaleView.IsZoomed ? area.AxisX.ScaleView.Size : area.AxisX.Maximum;
                UpdateZoomFields();
            }
        }

        private void ScopePrototypeSubtool_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Serialises InitCheckForData. That method runs on the UI thread, where the lock is
        /// reentrant, so the 5-second stamp is what stops a nested call, such as one posted while
        /// the question box is open, from asking again.
        /// </summary>
        private object m_initLock = new object();
        /// <summary>
        /// Time of the last InitCheckForData call, skipped calls included.
        /// </summary>
        private DateTime m_lastInitCheck = DateTime.MinValue;

        /// <summary>
        /// Offers to show trace data the device already holds. Yes reads it, resets and reads
        /// several device objects, stores the data as m_lastData and draws it with rescaling; No
        /// resets the window like New. When the device holds no data, the trigger slope is set to
        /// rising.
        /// </summary>
        private void InitCheckForData()
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => { InitCheckForData(); }));
                DrawingControl.ResumeDrawing(this);
                return;
            }
            lock (m_initLock)
            {
                try
                {
                    // Calls less than 5 s after the previous one return early, and the finally
                    // block stamps the time even then: of calls at 0 s, 3 s and 6 s only the first
                    // runs, because 6 - 3 is under 5.
                    if (DateTime.Now.Subtract(m_lastInitCheck).TotalSeconds < 5)
                        return;
                }
                finally
                {
                    m_lastInitCheck = DateTime.Now;
                }
                string question = "The device already contains trace data. Would you like to display it?";
                string caption = "Trace data";
                TraceControl traceControl = TraceControl.GetTraceControl(Device);
                if (traceControl.TraceDataIsLoaded)
                {
                    // Cleared before asking, so a No or a failed read leaves it false.
                    loadedTraceData = false;
                    if (MessageBox.Show(question, caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        DrawingControl.SuspendDrawing(this);
                        traceControl.ResetStartOfTracingTimestamp();
                        TraceData data;
                        TraceResult result = traceControl.ReadLoadedData(TraceResult.Success, out data);
                        if (result == TraceResult.Success)
                        {
                            traceControl.TraceData = data;
                            Device.ResetToDefaultValue(new ODMultiplexer(0x5000, 3));
                            Device.ResetToDefaultValue(new ODMultiplexer(0x5000, 4));
                            Device.ResetToDefaultValue(new ODMultiplexer(0x5000, 5));
                            Device.ResetToDefaultValue(new ODMultiplexer(0x5000, 6));
                            Device.ResetToDefaultValue(new ODMultiplexer(0x5000, 7));
                            ushort objSizeUS;
                            Device.ReadSync(new ODMultiplexer(0x5000, 3), out objSizeUS);
                            ushort timeStampUS;
                            Device.ReadSync(new ODMultiplexer(0x5000, 4), out timeStampUS);
                            ushort startOfTracingIndex_us;
                            Device.ReadSync(new ODMultiplexer(0x5000, 5), out startOfTracingIndex_us);
                            uint baseAddressSignalBuffer;
                            Device.ReadSync(new ODMultiplexer(0x5000, 6), out baseAddressSignalBuffer);

                            ApplicationTypes.ProductFamily(Device.FirmwareVersion.ApplicationTypeCode);

                            float taskExecTime;
                            Device.ReadSync(new ODMultiplexer(0x5000, 7), out taskExecTime);
                            // The trigger line is placed from a value read from the device rather
                            // than from the pretrigger setting.
                            traceControl.TraceData.TriggerPointIndex = (int)startOfTracingIndex_us;
                            VisualizationPending = true;
                            m_lastData = data;
                            // A copy of the current settings, tagged with this device, becomes the
                            // reference for markers and saving.
                            m_lastSettings = traceControl.TraceSettings.Copy();
                            m_lastSettings.Device = Device;
                            traceControl.TraceSettings.Device = Device;
                            UpdateTraceSettingsUI(Device);
                            loadedTraceData = true;
                            bool rescale = true;
                            Visualize(traceControl.TraceData, rescale, false, false);
                            // Tags the selected signals with this device, stopping at the first
                            // disabled chooser.
                            foreach (SignalChooser item in m_signalChoosers)
                            {
                                if (!item.SignalEnabled)
                                    break;
                                item.SelectedSignal.Tag = Device;
                            }
                        }
                        else
                        {
                            string msg = string.Format("Error loading the trace data from the device. Trace result: {0}", result.ToString());
                            MessageBox.Show(msg, "Trace data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, msg);
                        }
                    }
                    else
                    {
                        // Declining clears the window like the New button.
                        newToolStripButton_Click(this, new EventArgs());
                    }
                }
                else
                {
                    traceControl.TraceSettings.TriggerSlope = TriggerSlope.Rising;
                }
            }

            DrawingControl.ResumeDrawing(this);
        }

        /// <summary>
        /// Shows the trace held by another device in this window: the data is read from that
        /// device's TraceControl, stored as this device's TraceData and drawn with rescaling, and
        /// the title names the source device. m_lastData and m_lastSettings are not changed here.
        /// </summary>
        public void DisplayData(Device device)
        {
            // The title change is posted to the UI thread.
            this.BeginInvoke(
                    (MethodInvoker)(() => {
                        Text = string.Format("{0} (Displaying trace from {1})", ScopeTitle, device.ToString()); })
                );

            TraceControl traceControl = TraceControl.GetTraceControl(device);
            TraceData data = null;
            TraceResult result = traceControl.ReadLoadedData(TraceResult.Success, out data);
            if (result == TraceResult.Success)
            {
                TraceControl.GetTraceControl(Device).TraceData = data;
                device.ResetToDefaultValue(new ODMultiplexer(0x5000, 3));
                device.ResetToDefaultValue(new ODMultiplexer(0x5000, 4));
                device.ResetToDefaultValue(new ODMultiplexer(0x5000, 5));
                device.ResetToDefaultValue(new ODMultiplexer(0x5000, 6));
                device.ResetToDefaultValue(new ODMultiplexer(0x5000, 7));


                ushort objSizeUS;
                device.ReadSync(new ODMultiplexer(0x5000, 3), out objSizeUS);
                ushort timeStampUS;
                device.ReadSync(new ODMultiplexer(0x5000, 4), out timeStampUS);
                ushort startOfTracingIndex_us;
                device.ReadSync(new ODMultiplexer(0x5000, 5), out startOfTracingIndex_us);
                uint baseAddressSignalBuffer;
                device.ReadSync(new ODMultiplexer(0x5000, 6), out baseAddressSignalBuffer);

                ApplicationTypes.ProductFamily(Device.FirmwareVersion.ApplicationTypeCode);

                float taskExecTime;
                device.ReadSync(new ODMultiplexer(0x5000, 7), out taskExecTime);

                UpdateTraceSettingsUI(Device);

                data.TriggerPointIndex = (int)startOfTracingIndex_us;
                VisualizationPending = true;
                bool rescale = true;
                Visualize(data, rescale, false, false);
            }
            else
            {
                MessageBox.Show(string.Format("Error loading the trace data from the device. Trace result: {0}", result.ToString()),
                    "Trace data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Edits the comment stored on m_lastData in a modal dialog; without data a message is
        /// shown instead.
        /// </summary>
        private void commentToolStripMenuItem_Click(object sender, EventArgs e)
        {	
			TraceControl traceControl = TraceControl.GetTraceControl(Device);
			if (m_lastData != null)
            {
                using (CommentForm frm = new CommentForm())
                {
                    frm.CommentText = m_lastData.Comment;
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        m_lastData.Comment = frm.CommentText;
                    }
                }
            }
            else
            {
                string msg = "No trace data is loaded, nothing to comment.";
                string caption = "Scope comment";
                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Asks for a file name and writes data with traceSettings in the format given by the
        /// extension: .isdtrc writes the XML trace and then appends the UI settings to it, .iwt
        /// writes the .iwt file plus a .dat file of the same name, and .dat writes only that. Any
        /// other extension counts as a failure; the filter argument decides which formats are
        /// offered.
        /// </summary>
        private void SaveTraceData(TraceData data, TraceSettings traceSettings, string fileExtensionfilters)
        {
            string caption = "Save trace data";
            // Saving is refused while this device's TraceControl holds no data, whatever is passed
            // in.
            if (TraceControl.GetTraceControl(Device).TraceData == null)
            {
                string msg = "No trace data loaded.";
                MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = fileExtensionfilters;
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    bool success = false;
                    string extension = Path.GetExtension(sfd.FileName);
                    if (extension.Equals(".isdtrc"))
                    {
                        success = TraceIO.WriteXmlFile(sfd.FileName, traceSettings, data);
                        if (success)
                            success = ScopeSettings.AppendSettings(this, ExtractTraceUiSettings(), sfd.FileName);
                    }
                    else if (extension.Equals(".iwt"))
                    {
                        success = TraceIO.WriteIwtFile(sfd.FileName, traceSettings, data);
                        if (success)
                            success = TraceIO.WriteDatFile(sfd.FileName.Replace(".iwt", ".dat"), traceSettings, data);
                    }
                    else if (extension.Equals(".dat"))
                    {
                        success = TraceIO.WriteDatFile(sfd.FileName, traceSettings, data);
                    }
                    else
                    {
                        success = false;
                    }

                    if (success)
                    {
                        string msg = string.Format("Trace saved successfully to {0}.", Path.GetFileName(sfd.FileName));
                        MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                    else
                    {
                        string msg = "Error writing the trace data to disk.";
                        MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Saves only the samples between the two markers: with markers at 450 and 200 the range is
        /// 200 to 450, a copy of the settings gets a sample count of 250 and the data is trimmed to
        /// that range. Equal marker positions are rejected.
        /// </summary>
        private bool SaveMeasurementRange(TraceData data, TraceSettings settings)
        {
            if (data == null || settings == null)
            {
                MessageBox.Show(NO_DATA_LOADED_MESSAGE, NO_DATA_LOADED_CAPTION, 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            int first, second, iFirstE, iSecondE, iFirstO, iSecondO;
            // Marker indices are taken against the sample count of m_lastSettings.
            GetAuxLinesX(m_lastSettings.SampleCount, out iFirstE, out iSecondE, out iFirstO, out iSecondO);

            if (iSecondE >= iFirstE)
                { first = iFirstE; second = iSecondE; }
            else
                { first = iSecondE; second = iFirstE; }
            if (first == second)
            {
                string msg = "Please select a valid measurement range.";
                string caption = "Save measurement range";
                MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            settings = settings.Copy();
            settings.SampleCount = (ushort)(second - first);
            data = data.Trim(first, second);

            SaveTraceData(data, settings, "*.iwt|*.iwt|*.isdtrc|*.isdtrc");

            return true;
        }

        /// <summary>
        /// Like SaveMeasurementRange, but the signals with ids 51 and 52 must exist on the device
        /// and appear in both data and settings, and a copy of the settings keeps only those two
        /// signals. Each failed check yields its own text in errorMessage, which is empty on
        /// success.
        /// </summary>
        private bool SavePattern(TraceData data, TraceSettings settings, out string errorMessage)
        {
            if (data == null || settings == null)
            {
                errorMessage = NO_DATA_LOADED_MESSAGE;
                return false;
            }
            int first, second, iFirstE, iSecondE, iFirstO, iSecondO;
            GetAuxLinesX(m_lastSettings.SampleCount, out iFirstE, out iSecondE, out iFirstO, out iSecondO);
            if (iSecondE >= iFirstE)
                { first = iFirstE; second = iSecondE; }
            else
                { first = iSecondE; second = iFirstE; }

            if (first == second)
            {
                errorMessage = "Please select a valid measurement range.";
                return false;
            }

            SignalDescriptor even, odd;
            if (SignalAvailable(51u, out even))
            {
                if (SignalAvailable(52u, out odd))
                {
                    if (SignalTraced(even, data, settings))
                    {
                        if (SignalTraced(odd, data, settings))
                        {
                            settings = settings.Copy();
                            settings.SampleCount = (ushort)(second - first);

                            foreach (var item in settings.Signals)
                            {
                                if (item.SignalId != even.SignalId && item.SignalId != odd.SignalId)
                                    settings.RemoveSignalDescriptor(item);
                            }

                            data = data.Trim(first, second);

                            SaveTraceData(data, settings, "*.dat|*.dat|*.isdtrc|*.isdtrc");
                            errorMessage = string.Empty;
                            return true;
                        }
                        else
                        {
                            errorMessage = "The signal [Pattern sensor act odd] has not been traced. No pattern can be saved.";
                        }
                    }
                    else
                    {
                        errorMessage = "The signal [Pattern sensor act even] has not been traced. No pattern can be saved.";
                    }
                }
                else
                {
                    errorMessage = "The signal [Pattern sensor act odd] is not available on the device. No pattern can be saved.";
                }
            }
            else
            {
                errorMessage = "The signal [Pattern sensor act even] is not available on the device. No pattern can be saved.";
            }

            return false;
        }

        /// <summary>
        /// True only when GetDescriptor returns a non-null descriptor whose SignalId equals the id
        /// asked for.
        /// </summary>
        private bool SignalAvailable(uint signalId, out SignalDescriptor descriptor)
        {
            descriptor = TraceControl.GetTraceControl(Device).GetDescriptor(signalId);
            if (descriptor != null && descriptor.SignalId == signalId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A signal counts as traced only when the selected trace has values for it and the
        /// settings list it.
        /// </summary>
        private bool SignalTraced(SignalDescriptor descriptor, TraceData traceData, TraceSettings traceSettings)
        {
            if (traceData.ScaledValues[traceData.SelectedTrace].ContainsKey(descriptor) && traceSettings.Signals.Contains(descriptor))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// No extension state is kept: an empty state is returned and LoadInternalState ignores
        /// what it is given.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new ExtensionForm.EmptyExtensionState();
        }

        public override void LoadInternalState(ExtensionForm.InternalExtensionState state)
        {
            // Don't load.
        }

        public override string InternalStateType()
        {
            return typeof(ExtensionForm.EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return typeof(ScopePrototypeSubtool).AssemblyQualifiedName;
        }

        /// <summary>
        /// Moves the left marker to the typed sample and updates the delta. A Tag of 1, set by
        /// AnnotationPositionChanging while it writes both boxes, makes the handler skip its work
        /// so the annotation is not moved back; the finally block always refreshes the chooser
        /// values and resets Tag to 0.
        /// </summary>
        private void nu_firstMarker_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (VisualizationPending || m_lastData == null || m_lastSettings == null)
                    return;
                if (nu_firstMarker.Tag != null && nu_firstMarker.Tag is int && (int)nu_firstMarker.Tag == 1)
                    return;
                // Only positions strictly between 0 and SampleCount move the marker; 0, as set by
                // New, is ignored.
                if (nu_firstMarker.Value <= 0.0M || nu_firstMarker.Value >= m_lastSettings.SampleCount)
                    return;
                if (chart1.Annotations[1].X > chart1.Annotations[2].X)
                    chart1.Annotations[2].X = (double)nu_firstMarker.Value;
                else
                    chart1.Annotations[1].X = (double)nu_firstMarker.Value;
                // Only while the user edits this box: if it passes the other marker, the second
                // marker is pushed one sample beyond it, so first 501 against second 500 makes the
                // second 502.
                if (sender != null && sender is NumericUpDown && (sender as NumericUpDown).Focused && nu_firstMarker.Value > nu_secondMarker.Value)
                    nu_secondMarker.Value = nu_firstMarker.Value + 1;
                // Delta in ms is the marker distance in samples times the sampling period in us /
                // 1000 times subsampling: 200 samples at 500 us with subsampling 1 give 100 ms.
                double deltaT = (double)Math.Abs(nu_secondMarker.Value - nu_firstMarker.Value);
                int samplingRate = TraceControl.GetTraceControl(Device).GetSamplingRateForTaskLevel(m_lastSettings.TaskLevel);
                deltaT *= samplingRate / 1000.0d;
                deltaT *= m_lastSettings.Prescaler;
                tb_markerDelta.Text = deltaT.ToString() + "ms";
            }
            finally 
            {
                // Without a last trace, the sample count comes from the device's current settings.
                ushort sampleCount = m_lastSettings == null ? TraceControl.GetTraceControl(Device).TraceSettings.SampleCount : m_lastSettings.SampleCount;
                int iFirstE, iSecondE, iFirstO, iSecondO;
                GetAuxLinesX(sampleCount, out iFirstE, out iSecondE, out iFirstO, out iSecondO);
                UpdateMarkerValues(iFirstE, iSecondE, iFirstO, iSecondO);
                nu_firstMarker.Tag = 0;
            }
        }

        /// <summary>
        /// Mirror of nu_firstMarker_ValueChanged for the right marker: a typed value below the
        /// first marker moves the first marker to one sample before it.
        /// </summary>
        private void nu_secondMarker_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (VisualizationPending || m_lastSettings == null || m_lastData == null)
                    return;
                if (nu_secondMarker.Tag != null && nu_secondMarker.Tag is int && (int)nu_secondMarker.Tag == 1)
                    return;
                TraceSettings ts = m_lastSettings;
                if (nu_secondMarker.Value <= 0.0M || nu_secondMarker.Value >= ts.SampleCount)
                    return;
                if (chart1.Annotations[1].X > chart1.Annotations[2].X)
                    chart1.Annotations[1].X = (double)nu_secondMarker.Value;
                else
                    chart1.Annotations[2].X = (double)nu_secondMarker.Value;
                if (sender != null && sender is NumericUpDown && (sender as NumericUpDown).Focused && nu_firstMarker.Value > nu_secondMarker.Value)
                    nu_firstMarker.Value = nu_secondMarker.Value - 1;
                double deltaT = (double)Math.Abs(nu_secondMarker.Value - nu_firstMarker.Value);
                int samplingRate = TraceControl.GetTraceControl(Device).GetSamplingRateForTaskLevel(ts.TaskLevel);
                deltaT *= samplingRate / 1000.0d;
                deltaT *= m_lastSettings.Prescaler;
                tb_markerDelta.Text = deltaT.ToString() + "ms";
            }
            finally
            {
                // With no last trace, GetAuxLinesX gets a sample count of 0.
                ushort sampleCount = m_lastSettings == null ? (ushort)0 : m_lastSettings.SampleCount;
                int iFirstE, iSecondE, iFirstO, iSecondO;
                GetAuxLinesX(sampleCount, out iFirstE, out iSecondE, out iFirstO, out iSecondO);
                UpdateMarkerValues(iFirstE, iSecondE, iFirstO, iSecondO);
                nu_secondMarker.Tag = 0;
            }
        }

        /// <summary>
        /// Writes a TraceControl's settings back into the controls: triggering, slope, trigger
        /// signal, level and pretrigger, sample count, subsampling, task level and the
        /// sampling-rate label; it is the inverse of ConfigureTraceSettings.
        /// </summary>
        private void UpdateTraceSettingsUI(Device device)
        {
            TraceControl traceControl = TraceControl.GetTraceControl(device);
            // A null TraceControl is checked before the call is re-posted to the UI thread.
            if (traceControl == null)
                return;

            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => { UpdateTraceSettingsUI(device); }));
                return;
            }

            TraceSettings settings = traceControl.TraceSettings;
            cb_triggeringEnabled.Checked = settings.TriggeringEnabled;

            if (settings.TriggeringEnabled)
            {
                SetTriggerSlopeUI(settings.TriggerSlope == TriggerSlope.Rising);
                nu_NumOfTraces.Value = (decimal)settings.MultipleTraceCount;
                SignalDescriptor sd = traceControl.GetDescriptor(settings.TriggerVarId);
                if (!sd.Equals(TraceControl.InvalidDescriptor))
                {
                    try
                    {
                        cb_triggerSignal.SelectedItem = sd;
                        // Raw stored level times the signal's multiplier gives signal units (50 x
                        // 0.1 = 5.00); pretrigger goes back to a percentage (100 of 1000 samples =
                        // 10), clamped to 0..100.
                        double triggerLevel = sd.GetMultiplier(traceControl.ScalingInfo) * (double)traceControl.TraceSettings.TriggerLevel;
                        nu_triggerLevel.Value = (decimal)triggerLevel;
                        double factor = (double)traceControl.TraceSettings.PreTriggerCount / (double)traceControl.TraceSettings.SampleCount;
                        nu_pretrigger.Value = (decimal)Math.Min(100, Math.Max(0, factor * 100));
                    }
                    catch (Exception)
                    {
                        // Any failure in these steps, such as a level outside the box's range,
                        // leaves the level at 0.
                        nu_triggerLevel.Value = (decimal)0;
                    }
                }
            }
            else
            {
                try
                {
                    // Selecting index 0 throws on an empty list; that case is ignored.
                    cb_triggerSignal.SelectedIndex = 0;
                }
                catch
                {

                }
                nu_triggerLevel.Value = (decimal)0;
            }

            decimal sampleCount = (decimal)settings.SampleCount;
            // The box's bounds are widened first so that assigning a sample count outside them
            // does not throw.
            if (nu_sampleCount.Maximum < sampleCount)
                nu_sampleCount.Maximum = sampleCount;
            if (nu_sampleCount.Minimum > sampleCount)
                nu_sampleCount.Minimum = sampleCount;
            nu_sampleCount.Value = sampleCount;
            // A prescaler of 0 is stored back as 1, matching the subsampling box's minimum of 1.
            if (traceControl.TraceSettings.Prescaler <= 0)
                traceControl.TraceSettings.Prescaler = 1;
            nu_subSampling.Value = (decimal)traceControl.TraceSettings.Prescaler;
            // The three listed device types only offer the slow task, as in ConfigSamplingRate.
            if (this.Device.DeviceType == enumDeviceType.X1_Master ||
                this.Device.DeviceType == enumDeviceType.X1_Elave ||
                this.Device.DeviceType == enumDeviceType.X2_APU)
            {
                rb_Slow.Checked = true;
            }
            else
            {
                rb_RealTime.Checked = (settings.TaskLevel == TaskLevel.RealTime);
                rb_Fast.Checked = (settings.TaskLevel == TaskLevel.Fast);
                rb_Slow.Checked = (settings.TaskLevel == TaskLevel.SlowTask);
            }

            // The label uses the TraceControl of the device named in the settings, which can be
            // another device for a loaded file; without one the label shows 0.
            traceControl = TraceControl.GetTraceControl(settings.Device, false);
            int usedSamplingRate = 0;
            string unit = "";
            if (traceControl != null)
            {
                traceControl.TraceSettings.PWMSwitchingFrequency = settings.PWMSwitchingFrequency;

                usedSamplingRate = traceControl.GetSamplingRateForTaskLevel(settings.TaskLevel);
                // Rates of 1000 and more are shown in ms with integer division: 1500 shows as 1ms,
                // 500 as 500us.
                if (usedSamplingRate >= 1000)
                {
                    usedSamplingRate = usedSamplingRate / 1000;
                    unit = "ms";
                }
                else unit = "us";
            }
            SetSamplingRate(usedSamplingRate + unit);
        }

        private void openToolStripButton1_Click(object sender, EventArgs e)
        {
            OpenFile();
        }

        /// <summary>
        /// Resets the window to an empty trace: forgets last data and settings, clears the choosers
        /// and the device's TraceSettings, picks the default task level for the device type, clears
        /// the chart and extra annotations, and returns markers, cursors and sample count to their
        /// start values.
        /// </summary>
        private void newToolStripButton_Click(object sender, EventArgs e)
        {
            DrawingControl.SuspendDrawing(this);

            m_lastData = null;
            m_lastSettings = null;

            for (int i = 0; i < m_signalChoosers.Count; i++)
            {
                m_signalChoosers[i].Clear();
            }
            TraceControl.GetTraceControl(Device).TraceSettings.Clear();

            switch (this.Device.DeviceType)
            {
                case enumDeviceType.X1_Master:
                case enumDeviceType.X1_Elave:
                case enumDeviceType.X2_APU:
                    TraceControl.GetTraceControl(this.Device).TraceSettings.TaskLevel = TaskLevel.SlowTask;
                    break;
                default:
                    TraceControl.GetTraceControl(this.Device).TraceSettings.TaskLevel = TaskLevel.Fast;
                    break;
            }
            TraceControl.GetTraceControl(this.Device).ReadPWMSwitchingFrequency();

            UpdateTraceSettingsUI(this.Device);

            // Setting the markers to 0 runs their handlers, which return early because m_lastData
            // is now null.
            nu_firstMarker.Value = 0;
            nu_secondMarker.Value = 0;
            cb_valDiffs.Checked = false;
            tb_markerDelta.Text = "0 ms";

            chart1.ChartAreas.Clear();
            chart1.Series.Clear();
            while (chart1.Annotations.Count > 6)
            {
                chart1.Annotations[chart1.Annotations.Count - 1].Tag = null;
                chart1.Annotations.RemoveAt(chart1.Annotations.Count - 1);
            }
            SetZoom(1.0d);
            UpdateZoomFields();

            m_triggerAnn.Text = string.Empty;
            SetSamplingRate("N.A.");

            // The fixed annotations are reset by type: vertical lines to X = 0, horizontal cursors
            // to Y = 0 without tooltip, and the timestamp label to its start position.
            foreach (var item in chart1.Annotations)
            {
                if(item is VerticalLineAnnotation)
                {
                    item.X = 0;
                }
                else if(item is HorizontalLineAnnotation)
                {
                    item.Y = 0;
                    item.ToolTip = string.Empty;
                }
                else if(item is RectangleAnnotation)
                {
                    (item as RectangleAnnotation).Text = "";
                    item.X = 1.5;
                    item.Y = 1;
                }
            }
            btnEnablePolling.Checked = TraceControl.GetTraceControl(Device).EnablePolling;

            // The maximum is raised to at least 1000 before the value is set, so NumericUpDown
            // does not throw.
            if (nu_sampleCount.Maximum < 1000)
                nu_sampleCount.Maximum = 1000;
            nu_sampleCount.Value = 1000;
            // The maximum then becomes the device's cached maximum; if that is below 1000,
            // NumericUpDown lowers the value to it.
            nu_sampleCount.Maximum = TraceControl.GetTraceControl(Device).MaxNumberOfSamples;
            DrawingControl.ResumeDrawing(this);
        }

        private void cb_valDiffs_CheckedChanged(object sender, EventArgs e)
        {
            // Applies the checkbox to every chooser.
            foreach (SignalChooser item in m_signalChoosers)
            {
                item.ValueDiffs = this.cb_valDiffs.Checked;
            }
        }

        /// <summary>
        /// Copies the window's client area from the screen into currentScreenshot and prints it on
        /// the printer chosen in the dialog. Any exception is caught and ignored.
        /// </summary>
        private void printToolStripButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (PrintDialog printDlg = new PrintDialog() { UseEXDialog = true })
                {
                    if (printDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        PrintDocument pd = new PrintDocument();
                        pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
                        Rectangle bounds = this.RectangleToScreen(this.ClientRectangle);
                        currentScreenshot = new Bitmap(bounds.Width, bounds.Height);
                        using (Graphics g = Graphics.FromImage(currentScreenshot))
                        {
                            g.CopyFromScreen(new Point(bounds.Left, bounds.Top), Point.Empty, bounds.Size);
                        }
                        pd.PrinterSettings = printDlg.PrinterSettings;
                        pd.Print();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Draws the captured bitmap at the top-left of the page, stretched to the printable width
        /// but at its own height.
        /// </summary>
        void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.Graphics.DrawImage(currentScreenshot, 0, 0, e.Graphics.VisibleClipBounds.Width, currentScreenshot.Height);
        }

        private void saveMeasurementRangeAsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SaveMeasurementRange(m_lastData, m_lastSettings);
        }

        private void savePatternAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string message;
            if (!SavePattern(m_lastData, m_lastSettings, out message))
            {
                MessageBox.Show(message, "Save Pattern", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Save As, Save and the split button's own click do the same: offer .isdtrc and .iwt for
        /// m_lastData, or explain that nothing is loaded.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (m_lastData != null && m_lastSettings != null)
            {
                SaveTraceData(m_lastData, m_lastSettings, "*.isdtrc|*.isdtrc|*.iwt|*.iwt");
            }
            else
            {
                MessageBox.Show(NO_DATA_LOADED_MESSAGE, NO_DATA_LOADED_CAPTION, 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void toolStripMenuItemSaveSettings_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void saveToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (m_lastData != null && m_lastSettings != null)
            {
                SaveTraceData(m_lastData, m_lastSettings, "*.isdtrc|*.isdtrc|*.iwt|*.iwt");
            }
            else
            {
                MessageBox.Show(NO_DATA_LOADED_MESSAGE, NO_DATA_LOADED_CAPTION, 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void saveToolStripButton1_ButtonClick(object sender, EventArgs e)
        {
            if (m_lastData != null && m_lastSettings != null)
            {
                SaveTraceData(m_lastData, m_lastSettings, "*.isdtrc|*.isdtrc|*.iwt|*.iwt");
            }
            else
            {
                MessageBox.Show(NO_DATA_LOADED_MESSAGE, NO_DATA_LOADED_CAPTION, 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private const string NO_DATA_LOADED_MESSAGE = "No trace data has been loaded.";
        private const string NO_DATA_LOADED_CAPTION = "Save trace data.";

        /// <summary>
        /// Edits the comment of this device's current TraceData, which is where the report reads
        /// the comment from.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
			TraceControl traceControl = TraceControl.GetTraceControl(Device);
			if (traceControl.TraceData != null)
            {
                using (CommentForm frm = new CommentForm())
                {
                    frm.CommentText = traceControl.TraceData.Comment;
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        traceControl.TraceData.Comment = frm.CommentText;
                    }
                }
            }
            else
            {
                string msg = "No trace data is loaded, nothing to comment.";
                string caption = "Scope comment";
                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Toggles polling; switching it on also checks at once whether the device already holds
        /// trace data, subject to the 5-second limit in InitCheckForData.
        /// </summary>
        private void btnEnablePolling_Click(object sender, EventArgs e)
        {
            EnablePolling = !EnablePolling;

            if (EnablePolling)
                InitCheckForData();
        }

        private void btnMultiTrace_Click(object sender, EventArgs e)
        {
            EnableMultiTrace = !EnableMultiTrace;
        }

        /// <summary>
        /// Keeps all chart areas on one X view when the user zooms or scrolls. A size change resets
        /// grid and interval as btn_XAxis_reset_Click does and recomputes Resolution from the new
        /// size; a position-only change is copied to every area. The new view is kept in ViewPos
        /// and ViewSize.
        /// </summary>
        protected override void AxisViewChanging(object sender, ViewEventArgs e)
        {
            if (chart1.ChartAreas.Count > 0)
            {
                if (chart1.ChartAreas[0].AxisX.ScaleView.Size != e.NewSize)
                {
                    for (int i = 0; i < chart1.ChartAreas.Count; i++)
                    {
                        ChartArea ca = chart1.ChartAreas[i];
                        if (i == 0)
                        {
                            ca.AxisX.MajorGrid.Enabled = true;
                            ca.AxisX.Interval = Math.Max(e.NewSize / 10.0d, 1);
                        }
                        else
                        {
                            ca.AxisX.MajorGrid.Enabled = false;
                        }
                    }
                    // A new view of 200 samples at 500 us and subsampling 1 gives 200 / 10 x 0.5 x
                    // 1 = 10 ms/div.
                    Resolution = e.NewSize / 10;

                    TraceControl traceControl = TraceControl.GetTraceControl(Device);
                    double subSampling = traceControl.TraceSettings.Prescaler;
                    int samplingRate = traceControl.GetSamplingRateForTaskLevel(traceControl.TraceSettings.TaskLevel);

                    Resolution = Resolution * (samplingRate / 1000.0d);
                    Resolution = Resolution * subSampling;
                }
                else if (chart1.ChartAreas[0].AxisX.ScaleView.Position != e.NewPosition)
                {
                    for (int i = 0; i < chart1.ChartAreas.Count; i++)
                    {
                        chart1.ChartAreas[i].AxisX.ScaleView.Position = e.NewPosition;
                    }
                }
                ViewPos = e.NewPosition;
                ViewSize = e.NewSize;
                UpdateZoomFields();
            }
        }

        /// <summary>
        /// Set when a settings-only file is opened and cleared by the next Visualize or
        /// VisualizeLight; while set, RescaleNeeded returns false so the loaded scaling is kept.
        /// </summary>
        bool m_suspendAutoScale;

        /// <summary>
        /// Handles every annotation drag and is also called with null arguments to refresh the
        /// markers. Horizontal cursors only update their tooltips, per-signal annotations shift
        /// that signal's Y offset, and the vertical markers or a null call update marker boxes,
        /// delta and chooser values, clamping the markers to 0..SampleCount.
        /// </summary>
        protected override void AnnotationPositionChanging(object sender, AnnotationPositionChangingEventArgs e)
        {
            if (e != null)
            {
                if (e.Annotation == chart1.Annotations[3] || e.Annotation == chart1.Annotations[4])
                {
                    SetHorizontalAnnotationTooltips(e.Annotation as HorizontalLineAnnotation);
                    return;
                }
            }

            // Any other dragged annotation is treated as a per-signal one whose Tag is its
            // ChartArea; the series with that area's name carries the SignalChooser in its Tag.
            if (e != null && e.Annotation != chart1.Annotations[1] && e.Annotation != chart1.Annotations[2])
            {
                bool zoomed = chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed;

                double clientHeight = chart1.ClientSize.Height;
                double scrollBarSize = zoomed ? chart1.ChartAreas[0].AxisX.ScrollBar.Size : 0;
                double deltaT =
                    MathHelper.ReverseScaleViewCoordinates(e.Annotation.Y, clientHeight, zoomed, scrollBarSize)
                  - MathHelper.ReverseScaleViewCoordinates(e.NewLocationY, clientHeight, zoomed, scrollBarSize);

                SignalChooser sc = chart1.Series[((e.Annotation.Tag as ChartArea).Name)].Tag as SignalChooser;

                // The change is turned from percent of chart height into divisions, ten per
                // height: a 10% drag with YPerDiv 2 changes YAxisOffset by 2 x 10 x 0.1 = 2, one
                // division, with the sign set by the drag direction.
                deltaT /= -100.0d; // % to division
                double yOffset = sc.YPerDiv * 10.0d * deltaT;
                sc.YAxisOffset += yOffset;

                chart1.Update();
                return;
            }

            if (VisualizationPending || m_lastSettings == null || m_lastData == null)
                return;

            // Moving focus to the read-only delta box means the marker boxes are not Focused, so
            // their handlers will not push the other marker.
            tb_markerDelta.Focus();

            int iFirstF, iSecondF, iFirstS, iSecondS;
            GetAuxLinesX(m_lastSettings.SampleCount, out iFirstF, out iSecondF, out iFirstS, out iSecondS);

            TraceSettings settings = m_lastSettings;
            if (iFirstF != -1 && iSecondF != -1)
            {
                nu_firstMarker.Maximum = (decimal)settings.SampleCount;
                nu_secondMarker.Maximum = (decimal)settings.SampleCount;

                // Tag 1 makes the marker handlers skip moving the annotations back while both
                // boxes are written; the smaller index always goes into the first box.
                nu_firstMarker.Tag = 1;
                nu_secondMarker.Tag = 1;
                if (iFirstF > iSecondF)
                {
                    nu_firstMarker.Value = (decimal)iSecondF;
                    nu_secondMarker.Value = (decimal)iFirstF;
                }
                else
                {
                    nu_firstMarker.Value = (decimal)iFirstF;
                    nu_secondMarker.Value = (decimal)iSecondF;
                }
                nu_firstMarker.Tag = 0;
                nu_secondMarker.Tag = 0;

                double deltaT = Math.Abs(iFirstF - iSecondF);
                int samplingRate = TraceControl.GetTraceControl(Device).GetSamplingRateForTaskLevel(settings.TaskLevel);
                deltaT *= samplingRate / 1000.0d;
                deltaT *= m_lastSettings.Prescaler;
                tb_markerDelta.Text = deltaT.ToString() + "ms";
            }

            // Markers outside the data are pulled back into 0..SampleCount: -5 becomes 0, and 1020
            // with 1000 samples becomes 1000.
            if (chart1.Annotations[1].X < 0)
                chart1.Annotations[1].X = 0;

            if (chart1.Annotations[2].X < 0)
                chart1.Annotations[2].X = 0;

            if (chart1.Annotations[1].X > settings.SampleCount)
                chart1.Annotations[1].X = settings.SampleCount;

            if (chart1.Annotations[2].X > settings.SampleCount)
                chart1.Annotations[2].X = settings.SampleCount;

            UpdateMarkerValues(iFirstF, iSecondF, iFirstS, iSecondS);
        }

        /// <summary>
        /// Builds a report from the last trace: the chart is saved as a PNG under a temporary name,
        /// and device, version, comment, settings, data, marker range (smaller index first), delta
        /// and resolution texts and the choosers are handed to ReportViewer, shown modally. A
        /// failure to create the viewer is reported; later exceptions are ignored.
        /// </summary>
        private void btn_createReport_Click(object sender, EventArgs e)
        {
            if (m_lastData != null)
            {
                ReportViewer frm = null;
                try
                {
                    frm = new ReportViewer();
                }
                catch
                {
                    MessageBox.Show("The report could not be generated. Make sure the Microsoft Report Viewer 2012 Runtime is correctly installed", "", MessageBoxButtons.OK);
                    return;
                }


                try
                {
                    // Create .png
                    string file = Path.ChangeExtension(Path.GetTempFileName(), "png");
                    this.chart1.SaveImage(file, ChartImageFormat.Png);

                    frm.SetDevice(Device);
                    frm.SetScopeVersion(GetType().Assembly.GetName().Version.ToString());
                    frm.SetComments(TraceControl.GetTraceControl(Device).TraceData.Comment);
                    frm.SetScopeImage(file);
                    frm.SetTraceSettings(TraceControl.GetTraceControl(Device), m_lastSettings);
                    frm.SetTraceData(TraceControl.GetTraceControl(Device), m_lastData);

                    int iFirstE, iSecondE, iFirstO, iSecondO;
                    GetAuxLinesX(m_lastSettings.SampleCount, out iFirstE, out iSecondE, out iFirstO, out iSecondO);
                    if (iFirstE > iSecondE)
                    {
                        int temp = iFirstE;
                        iFirstE = iSecondE;
                        iSecondE = temp;
                    }
                    frm.SetChartSettings(iFirstE, iSecondE, tb_markerDelta.Text, tb_resolution.Text);

                    frm.AddSignals(m_signalChoosers.ToArray());

                    frm.ShowDialog(this);
                }
                catch (Exception)
                {
                }
            }
        }

        private void SetSamplingRate(string text)
        {
            lbl_UsedSamplingRate.Text = "Used sampling rate: " + text;
        }

        private void nu_NumOfTraces_ValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The box is 1-based and SelectedTrace 0-based: a box value of 3 shows trace index 2.
        /// VisualizeLight keeps the user's chooser setup and scaling.
        /// </summary>
        private void nu_selectedTrace_ValueChanged(object sender, EventArgs e)
        {
            TraceControl traceControl = TraceControl.GetTraceControl(Device);
            if (traceControl != null && traceControl.TraceData != null)
            {
                int selectedTrace = (int)nu_selectedTrace.Value;
                traceControl.TraceData.SelectedTrace = selectedTrace - 1;
                VisualizeLight(traceControl.TraceData, false, false, false);
            }
        }

        /// <summary>
        /// Keys.Space | Keys.LButton is 0x21, which is Keys.PageUp, and the other two combinations
        /// are 0x22 (PageDown) and 0x23 (End), so these cases fire on Ctrl+Shift+PageUp, PageDown
        /// and End. Each forces a redraw with rescaling and differs only in the zeroInMid and
        /// alignSignals flags; the key is always passed on to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            if (m_lastData != null)
            {
                switch (keyData)
                {
                    case Keys.Control | Keys.Shift | Keys.Space | Keys.LButton:
                        Visualize(m_lastData, true, true, true);
                        break;

                    case Keys.Control | Keys.Shift | Keys.Space | Keys.RButton:
                        Visualize(m_lastData, true, true, false);
                        break;

                    case Keys.Control | Keys.Shift | Keys.Space | Keys.LButton | Keys.RButton:
                        Visualize(m_lastData, true, false, false);
                        break;

                    default:
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Snapshot of the display settings of all eight channels plus cursors, markers and view; a
        /// hidden series is stored as DisplayType.None, a FastLine curve as FastLine and any other
        /// curve type as Step. ApplyTraceUiSettings reads it back.
        /// </summary>
        private TraceUiSettings ExtractTraceUiSettings()
        {
            return new TraceUiSettings()
            {
                Channel1_Color = this.signalChooser1.SignalColor,
                Channel1_yOffset = this.signalChooser1.YAxisOffset,
                Channel1_yPerDiv = this.signalChooser1.YAxisFactor,
                Channel1_displayType = (signalChooser1.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser1.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                Channel2_Color = this.signalChooser2.SignalColor,
                Channel2_yOffset = this.signalChooser2.YAxisOffset,
                Channel2_yPerDiv = this.signalChooser2.YAxisFactor,
                Channel2_displayType = (signalChooser2.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser2.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                Channel3_Color = this.signalChooser3.SignalColor,
                Channel3_yOffset = this.signalChooser3.YAxisOffset,
                Channel3_yPerDiv = this.signalChooser3.YAxisFactor,
                Channel3_displayType = (signalChooser3.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser3.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                Channel4_Color = this.signalChooser4.SignalColor,
                Channel4_yOffset = this.signalChooser4.YAxisOffset,
                Channel4_yPerDiv = this.signalChooser4.YAxisFactor,
                Channel4_displayType = (signalChooser4.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser4.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                Channel5_Color = this.signalChooser5.SignalColor,
                Channel5_yOffset = this.signalChooser5.YAxisOffset,
                Channel5_yPerDiv = this.signalChooser5.YAxisFactor,
                Channel5_displayType = (signalChooser5.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser5.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                Channel6_Color = this.signalChooser6.SignalColor,
                Channel6_yOffset = this.signalChooser6.YAxisOffset,
                Channel6_yPerDiv = this.signalChooser6.YAxisFactor,
                Channel6_displayType = (signalChooser6.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser6.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                Channel7_Color = this.signalChooser7.SignalColor,
                Channel7_yOffset = this.signalChooser7.YAxisOffset,
                Channel7_yPerDiv = this.signalChooser7.YAxisFactor,
                Channel7_displayType = (signalChooser7.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser7.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                Channel8_Color = this.signalChooser8.SignalColor,
                Channel8_yOffset = this.signalChooser8.YAxisOffset,
                Channel8_yPerDiv = this.signalChooser8.YAxisFactor,
                Channel8_displayType = (signalChooser8.ShowSeries == false ? TraceUiSettings.DisplayType.None :
                                            (signalChooser8.CurveType == SeriesChartType.FastLine ? TraceUiSettings.DisplayType.FastLine : TraceUiSettings.DisplayType.Step)),

                HorizontalCursor1 = chart1.Annotations[3].Y,
                HorizontalCursor2 = chart1.Annotations[4].Y,

                VerticalCursor1 = (int)nu_firstMarker.Value,
                VerticalCursor2 = (int)nu_secondMarker.Value,

                ViewSizeX = this.ViewSize,
                ViewPosX = this.ViewPos
            };
        }

        /// <summary>
        /// Writes a TraceUiSettings snapshot back: colours, Y scales and offsets of the eight
        /// choosers, cursor heights, markers and the zoom. Returns false on the first exception,
        /// keeping whatever was already applied.
        /// </summary>
        private bool ApplyTraceUiSettings(TraceUiSettings settings)
        {
            bool success = false;

            try
            {
                this.signalChooser1.SignalColor = settings.Channel1_Color;
                this.signalChooser2.SignalColor = settings.Channel2_Color;
                this.signalChooser3.SignalColor = settings.Channel3_Color;
                this.signalChooser4.SignalColor = settings.Channel4_Color;
                this.signalChooser5.SignalColor = settings.Channel5_Color;
                this.signalChooser6.SignalColor = settings.Channel6_Color;
                this.signalChooser7.SignalColor = settings.Channel7_Color;
                this.signalChooser8.SignalColor = settings.Channel8_Color;

                this.signalChooser1.YAxisFactor = settings.Channel1_yPerDiv;
                this.signalChooser2.YAxisFactor = settings.Channel2_yPerDiv;
                this.signalChooser3.YAxisFactor = settings.Channel3_yPerDiv;
                this.signalChooser4.YAxisFactor = settings.Channel4_yPerDiv;
                this.signalChooser5.YAxisFactor = settings.Channel5_yPerDiv;
                this.signalChooser6.YAxisFactor = settings.Channel6_yPerDiv;
                this.signalChooser7.YAxisFactor = settings.Channel7_yPerDiv;
                this.signalChooser8.YAxisFactor = settings.Channel8_yPerDiv;

                this.signalChooser1.YAxisOffset = settings.Channel1_yOffset;
                this.signalChooser2.YAxisOffset = settings.Channel2_yOffset;
                this.signalChooser3.YAxisOffset = settings.Channel3_yOffset;
                this.signalChooser4.YAxisOffset = settings.Channel4_yOffset;
                this.signalChooser5.YAxisOffset = settings.Channel5_yOffset;
                this.signalChooser6.YAxisOffset = settings.Channel6_yOffset;
                this.signalChooser7.YAxisOffset = settings.Channel7_yOffset;
                this.signalChooser8.YAxisOffset = settings.Channel8_yOffset;

                chart1.Annotations[3].Y = settings.HorizontalCursor1;
                chart1.Annotations[4].Y = settings.HorizontalCursor2;

                nu_secondMarker.Value = (decimal)settings.VerticalCursor2;
                nu_firstMarker.Value = (decimal)settings.VerticalCursor1;

                // A stored view size of 0 or less leaves the zoom as it is.
                if(settings.ViewSizeX > 0)
                    SetZoom(settings.ViewPosX, settings.ViewSizeX);
                UpdateZoomFields();

                success = true;
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Writes only the UI settings to an .isdtrs file; exceptions are shown in a message box,
        /// and ScopeSettings.SaveSettings reports its own outcome as well.
        /// </summary>
        private void SaveSettings()
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "*.isdtrs|*.isdtrs";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        TraceUiSettings settings = ExtractTraceUiSettings();
                        ScopeSettings.SaveSettings(this, settings, sfd.FileName);
                    }
                    catch (Exception e)
                    {

                        string caption = "Save Scope Settings";
                        string msg = "Error saving the scope settings:\n" + e.Message;
                        MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Applies an .isdtrs file; any exception, such as a missing element or a number outside a
        /// box's range, is shown to the user.
        /// </summary>
        private void LoadSettings(string filename)
        {
            try
            {
                ScopeSettings.LoadSettings(this, filename);
            }
            catch (Exception e)
            {
                string caption = "Load Scope Settings";
                string msg = "Error loading the scope settings:\n" + e.Message;
                MessageBox.Show(this, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies the ScopeSettings element kept under the root element of an .isdtrc trace file;
        /// a file without it, or any other error, is ignored silently.
        /// </summary>
        private void LoadSettingsForTrace(string filename)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                ScopeSettings.LoadSettings(this, doc["ISD_Toolbox_Trace"]["ScopeSettings"]);
            }
            catch { }
        }

        /// <summary>
        /// Reads and writes the scope UI as a ScopeSettings XML element: WriteXml builds it,
        /// AppendSettings adds it to an existing trace file, SaveSettings makes it the root of a
        /// new settings file, and the LoadSettings overloads put it back into the controls.
        /// </summary>
        private static class ScopeSettings
        {
            /// <summary>
            /// Loads the existing XML file, appends the element under its root and saves over the
            /// same file; any failure is logged and gives false.
            /// </summary>
            public static bool AppendSettings(ScopePrototypeSubtool scope, TraceUiSettings uiSettings, string filename)
            {
                XmlDocument doc = new XmlDocument();

                try
                {
                    doc.Load(filename);
                    XmlElement elem = doc["ISD_Toolbox_Trace"];

                    if (WriteXml(scope, uiSettings, elem))
                    {
                        doc.Save(filename);
                        return true;
                    }
                    else
                    {
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Could not update the scope settings in: {0}", new object[] { filename });
                    }
                }
                catch (Exception e)
                {
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Error message: {0}", new object[] { e.Message });
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Stack trace: {0}", new object[] { e.StackTrace });
                }

                return false;
            }

            /// <summary>
            /// Any existing file is deleted first, then a new document whose root is the
            /// ScopeSettings element is saved; both success and failure are shown in a message box.
            /// </summary>
            public static bool SaveSettings(ScopePrototypeSubtool scope, TraceUiSettings uiSettings, string filename)
            {
                if (System.IO.File.Exists(filename))
                    System.IO.File.Delete(filename);
                XmlDocument doc = new XmlDocument();

                if (WriteXml(scope, uiSettings, doc))
                {
                    try
                    {
                        doc.Save(filename);
                        MessageBox.Show(
                            "The trace settings were written successfully.",
                            "Trace Settings",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        return true;
                    }
                    catch (Exception e)
                    {
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Error message: {0}", new object[] { e.Message });
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Stack trace: {0}", new object[] { e.StackTrace });
                    }
                }

                MessageBox.Show(
                    "Error writing the trace settings to a file.",
                    "Trace Settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            /// <summary>
            /// Builds Sampling, Triggering and Signal1 to Signal8 elements from the controls, adds
            /// the TraceUiSettings data and appends the result to parentElement. On failure it logs
            /// and returns false, and nothing is appended.
            /// </summary>
            private static bool WriteXml(ScopePrototypeSubtool scope, TraceUiSettings uiSettings, XmlNode parentElement)
            {
                try
                {
                    // An XmlDocument has no OwnerDocument, so it is used directly when it is the
                    // parent itself.
                    XmlDocument doc = (parentElement.OwnerDocument != null) ? parentElement.OwnerDocument : (parentElement as XmlDocument);
                    XmlElement scopeSettingsElement = doc.CreateElement("ScopeSettings");

                    XmlElement samplingElement = doc.CreateElement("Sampling");
                    // The rate is stored as 1, 2 or 3 for RealTime, Fast and any other button
                    // state.
                    if (scope.rb_RealTime.Checked)
                    {
                        samplingElement.SetAttribute("rate", "1");
                    }
                    else if (scope.rb_Fast.Checked)
                    {
                        samplingElement.SetAttribute("rate", "2");
                    }
                    else
                    {
                        samplingElement.SetAttribute("rate", "3");
                    }
                    samplingElement.SetAttribute("subsampling", ((int)scope.nu_subSampling.Value).ToString());
                    samplingElement.SetAttribute("samples", ((int)scope.nu_sampleCount.Value).ToString());
                    scopeSettingsElement.AppendChild(samplingElement);

                    XmlElement triggerElement = doc.CreateElement("Triggering");
                    triggerElement.SetAttribute("enabled", scope.cb_triggeringEnabled.Checked.ToString());
                    // With a bound data source and no ValueMember, SelectedValue is the
                    // SignalDescriptor itself; no selection writes 0.
                    triggerElement.SetAttribute("signal", scope.cb_triggerSignal.SelectedValue == null ? "0" :
                        ((scope.cb_triggerSignal.SelectedValue as SignalDescriptor).SignalId).ToString());
                    // An unset Tag is written as rising, as elsewhere.
                    triggerElement.SetAttribute("slope", scope.btn_triggerSlope.Tag == null || (bool)scope.btn_triggerSlope.Tag ? "rising" : "falling");
                    // Level and scale values use the invariant culture so they read back the same
                    // on any locale.
                    triggerElement.SetAttribute("level", scope.nu_triggerLevel.Value.ToString(CultureInfo.InvariantCulture));
                    triggerElement.SetAttribute("pretrigger", ((int)scope.nu_pretrigger.Value).ToString());
                    triggerElement.SetAttribute("multitrace_count", scope.nu_NumOfTraces.Value.ToString(CultureInfo.InvariantCulture));
                    scopeSettingsElement.AppendChild(triggerElement);

                    for (int i = 0; i < 8; i++)
                    {
                        SignalChooser sc = scope.m_signalChoosers[i];
                        XmlElement signalElement = doc.CreateElement("Signal" + (i + 1).ToString());
                        signalElement.SetAttribute("enabled", sc.SignalEnabled.ToString());
                        signalElement.SetAttribute("show", sc.ShowSeries.ToString());
                        // A chooser with no selected signal throws here, and the whole write then
                        // returns false.
                        signalElement.SetAttribute("signalId", sc.SelectedSignal.SignalId.ToString());
                        signalElement.SetAttribute("yScale", sc.YAxisFactorDisplay.ToString(CultureInfo.InvariantCulture));
                        signalElement.SetAttribute("yOffset", sc.YAxisOffset.ToString(CultureInfo.InvariantCulture));
                        scopeSettingsElement.AppendChild(signalElement);
                    }

                    try
                    {
                        uiSettings.SerializeSettings(scopeSettingsElement);
                    }
                    catch (Exception e)
                    {
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Error message: {0}", new object[] { e.Message });
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Stack trace: {0}", new object[] { e.StackTrace });
                        return false;
                    }

                    parentElement.AppendChild(scopeSettingsElement);
                    return true;
                }
                catch (Exception e)
                {
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Error message: {0}", new object[] { e.Message });
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Stack trace: {0}", new object[] { e.StackTrace });
                }

                return false;
            }

            /// <summary>
            /// Applies a ScopeSettings element: sampling values first, trigger settings only when
            /// the stored trigger id is a known descriptor (otherwise triggering is switched off
            /// and an error logged), then the eight signals and finally the TraceUiSettings part.
            /// Values outside a box's range throw to the caller.
            /// </summary>
            public static void LoadSettings(ScopePrototypeSubtool scope, XmlNode rootNode)
            {
                TraceControl traceControl = TraceControl.GetTraceControl(scope.Device);

                XmlElement elem = rootNode["Sampling"];
                scope.nu_subSampling.Value = Convert.ToDecimal(elem.GetAttribute("subsampling"));
                scope.nu_sampleCount.Value = Convert.ToDecimal(elem.GetAttribute("samples"));

                elem = rootNode["Triggering"];
                uint triggerVarId = Convert.ToUInt32(elem.GetAttribute("signal"));
                SignalDescriptor triggerSignal = traceControl.GetDescriptor(triggerVarId);
                if (!triggerSignal.Equals(TraceControl.InvalidDescriptor))
                {
                    scope.cb_triggeringEnabled.Checked = Convert.ToBoolean(elem.GetAttribute("enabled"));
                    // The matching list entry is found by SignalId; without a match the selection
                    // stays as it was.
                    for (int i = 0; i < (scope.cb_triggerSignal.Items).Count; ++i)
                    {
                        if ((scope.cb_triggerSignal.Items[i] as SignalDescriptor).SignalId == triggerSignal.SignalId)
                        {
                            scope.cb_triggerSignal.SelectedIndex = i;
                        }
                    }
                    // Each click toggles the slope, so at most three clicks bring Tag to the
                    // stored slope; an unset Tag already counts as rising, so falling needs
                    // exactly one click.
                    if (elem.GetAttribute("slope").Equals("rising"))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (scope.btn_triggerSlope.Tag == null || (bool)scope.btn_triggerSlope.Tag)
                                break;
                            scope.btn_triggerSlope.PerformClick();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (scope.btn_triggerSlope.Tag != null && (bool)scope.btn_triggerSlope.Tag == false)
                                break;
                            scope.btn_triggerSlope.PerformClick();
                        }
                    }
                    scope.nu_triggerLevel.Value = Convert.ToDecimal(elem.GetAttribute("level"), CultureInfo.InvariantCulture);
                    scope.nu_pretrigger.Value = Convert.ToDecimal(elem.GetAttribute("pretrigger"));

                    string multiCountString = elem.GetAttribute("multitrace_count");
                    // Files without a multitrace_count attribute get one trace per run.
                    scope.nu_NumOfTraces.Value = multiCountString == string.Empty ? 1 : Convert.ToDecimal(multiCountString);
                }
                else
                {
                    scope.cb_triggeringEnabled.Checked = false;
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                        "Trace file read error: trigger signal ID " + triggerVarId.ToString() + " is not included in the list of trace signals.");
                }

                for (int i = 0; i < 8; i++)
                {
                    SignalChooser sc = scope.m_signalChoosers[i];
                    elem = rootNode["Signal" + (i + 1).ToString()];
                    uint signalId = Convert.ToUInt32(elem.GetAttribute("signalId"));
                    // Each chooser gets the descriptor whose id was stored for it.
                    SignalDescriptor sd = traceControl.SignalDescriptors.Where(descr => descr.SignalId == signalId).ToList().First();
                    if (sd != null)
                    {
                        sc.SignalEnabled = Convert.ToBoolean(elem.GetAttribute("enabled"));
                        sc.ShowSeries = Convert.ToBoolean(elem.GetAttribute("show"));
                        sc.SelectedSignal = sd;
                        sc.YAxisFactorDisplay = Convert.ToDouble(elem.GetAttribute("yScale"), CultureInfo.InvariantCulture);
                        sc.YAxisOffset = Convert.ToDouble(elem.GetAttribute("yOffset"), CultureInfo.InvariantCulture);
                    }
                }

                // The extended display settings are applied only when ParseUiSettings accepts the
                // element.
                TraceUiSettings uiSettings = new TraceUiSettings();
                if (uiSettings.ParseUiSettings(rootNode))
                    scope.ApplyTraceUiSettings(uiSettings);
            }

            /// <summary>
            /// Reads a separate settings file whose root element is ScopeSettings, as written by
            /// SaveSettings.
            /// </summary>
            public static void LoadSettings(ScopePrototypeSubtool scope, string filename)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);

                XmlElement rootNode = doc["ScopeSettings"];
                LoadSettings(scope, rootNode);
            }
        }
    }
}
