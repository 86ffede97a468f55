/*
 * Lets the user pick and style one trace channel and holds the numbers the scope needs to draw it.
 * The scope passes in the drawn range through SetBounds and the marker values through X1 and X2,
 * then calls OnVisualizationFinished. User edits go through YAxisFactor, YAxisOffset, SignalColor,
 * CurveType and ShowSeries, which raise the events the scope listens to. m_updatingControls is set
 * while code itself changes the combo box or the Show box, so their handlers do not treat that
 * change as a user choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// One channel of the scope: whether it is traced, which signal of which device, and how the
    /// signal is drawn (colour, line type, shown or hidden, Y scale and offset). It also shows the
    /// signal's values at the two markers.
    /// <para>
    /// Y scale: a drawn signal spans its band from MinY to MaxY times YAxisFactor, and the band
    /// has 10 divisions, so one division is (MaxY - MinY) / (10 × YAxisFactor) signal units
    /// (YPerDiv). YAxisOffset is added to the values before drawing, in signal units.
    /// </para>
    /// </summary>
    public class SignalChooser : UserControl
    {
        #region Delegates and events

        public delegate void ColorChangedEventHandler(object sender, Color c);
        public delegate void YAxisScaleChangedEventHandler(object sender, double factor);

        /// <summary>
        /// Raised when colour, line type or visibility change; a hidden series reports Transparent.
        /// </summary>
        public event ColorChangedEventHandler ColorChanged;
        /// <summary>
        /// Raised with the new factor each time YAxisFactor accepts a value, even an unchanged one.
        /// SetBounds and Clear change the factor without raising it.
        /// </summary>
        public event YAxisScaleChangedEventHandler YAxisScaleChanged;
        public event YAxisScaleChangedEventHandler YAxisOffsetChanged;
        /// <summary>
        /// Raised after the Enabled box changes, once the other controls have been enabled or
        /// disabled to match it.
        /// </summary>
        public event EventHandler SignalEnabledChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Default colours by channel: SignalIndex 1 takes the first entry and 8 takes the last;
        /// any other index keeps the current colour.
        /// </summary>
        private static readonly Color[] s_defaultColors = new Color[]
        {
            Color.Maroon, Color.Red, Color.Green, Color.Lime, Color.Navy, Color.Blue, Color.Purple, Color.Fuchsia
        };

        private CheckBox cb_enabled;
        private Button btn_color;
        private Button btn_curveType;
        private CheckBox cb_show;
        private ComboBox cmb_signal;
        private Label lbl_perDiv;
        private TextBox tb_perDiv;
        private Label lbl_offset;
        private TextBox tb_offset;
        private Button btn_fit;
        private Label lbl_x1;
        private Label lbl_x2;

        private Device m_device;
        private SignalDescriptor m_selectedSignal;
        private int m_signalIndex;
        private Color m_signalColor = Color.Maroon;
        private SeriesChartType m_curveType = SeriesChartType.FastLine;
        private bool m_showSeries = true;
        private double m_factor = 1.0;
        private double m_offset;
        private double m_minY;
        private double m_maxY;
        private double m_x1 = double.NaN;
        private double m_x2 = double.NaN;
        private bool m_valueDiffs;
        /// <summary>
        /// True while code changes the combo box or the Show box, so their handlers skip that
        /// change.
        /// </summary>
        private bool m_updatingControls;

        #endregion

        #region Constructor

        public SignalChooser()
        {
            InitializeComponent();
            // A new chooser counts as having a new signal, so the first drawing treats it like
            // one.
            this.SignalChanged = true;
        }

        /// <summary>
        /// Builds the controls by hand and ends with UpdateEnabledState. The Enabled box starts
        /// unchecked, so every other control starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.cb_enabled = new CheckBox();
            this.btn_color = new Button();
            this.btn_curveType = new Button();
            this.cb_show = new CheckBox();
            this.cmb_signal = new ComboBox();
            this.lbl_perDiv = new Label();
            this.tb_perDiv = new TextBox();
            this.lbl_offset = new Label();
            this.tb_offset = new TextBox();
            this.btn_fit = new Button();
            this.lbl_x1 = new Label();
            this.lbl_x2 = new Label();
            this.SuspendLayout();

            this.cb_enabled.Location = new Point(3, 3);
            this.cb_enabled.Size = new Size(40, 18);
            this.cb_enabled.CheckedChanged += new EventHandler(this.cb_enabled_CheckedChanged);

            this.btn_color.Location = new Point(45, 3);
            this.btn_color.Size = new Size(18, 18);
            this.btn_color.FlatStyle = FlatStyle.Flat;
            this.btn_color.BackColor = m_signalColor;
            this.btn_color.Click += new EventHandler(this.btn_color_Click);

            this.btn_curveType.Location = new Point(65, 3);
            this.btn_curveType.Size = new Size(34, 18);
            this.btn_curveType.Text = "Line";
            this.btn_curveType.Font = new Font(this.Font.FontFamily, 6.5F);
            this.btn_curveType.Click += new EventHandler(this.btn_curveType_Click);

            this.cb_show.Location = new Point(3, 23);
            this.cb_show.Size = new Size(96, 18);
            this.cb_show.Text = "Show";
            this.cb_show.Checked = true;
            this.cb_show.CheckedChanged += new EventHandler(this.cb_show_CheckedChanged);

            this.cmb_signal.Location = new Point(3, 43);
            this.cmb_signal.Size = new Size(96, 21);
            this.cmb_signal.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.cmb_signal.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmb_signal.DisplayMember = "VisibleShortName";
            this.cmb_signal.SelectedIndexChanged += new EventHandler(this.cmb_signal_SelectedIndexChanged);

            this.lbl_perDiv.Location = new Point(3, 68);
            this.lbl_perDiv.Size = new Size(96, 14);
            this.lbl_perDiv.Text = "/div";

            this.tb_perDiv.Location = new Point(3, 83);
            this.tb_perDiv.Size = new Size(96, 20);
            this.tb_perDiv.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.tb_perDiv.KeyDown += new KeyEventHandler(this.tb_perDiv_KeyDown);
            this.tb_perDiv.Leave += new EventHandler(this.tb_perDiv_Leave);

            this.lbl_offset.Location = new Point(3, 106);
            this.lbl_offset.Size = new Size(40, 14);
            this.lbl_offset.Text = "Offset";

            this.btn_fit.Location = new Point(65, 104);
            this.btn_fit.Size = new Size(34, 18);
            this.btn_fit.Text = "Fit";
            this.btn_fit.Font = new Font(this.Font.FontFamily, 6.5F);
            this.btn_fit.Click += new EventHandler(this.btn_fit_Click);

            this.tb_offset.Location = new Point(3, 123);
            this.tb_offset.Size = new Size(96, 20);
            this.tb_offset.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.tb_offset.KeyDown += new KeyEventHandler(this.tb_offset_KeyDown);
            this.tb_offset.Leave += new EventHandler(this.tb_offset_Leave);

            this.lbl_x1.Location = new Point(3, 146);
            this.lbl_x1.Size = new Size(96, 13);
            this.lbl_x2.Location = new Point(3, 159);
            this.lbl_x2.Size = new Size(96, 13);

            this.Controls.Add(this.cb_enabled);
            this.Controls.Add(this.btn_color);
            this.Controls.Add(this.btn_curveType);
            this.Controls.Add(this.cb_show);
            this.Controls.Add(this.cmb_signal);
            this.Controls.Add(this.lbl_perDiv);
            this.Controls.Add(this.tb_perDiv);
            this.Controls.Add(this.lbl_offset);
            this.Controls.Add(this.btn_fit);
            this.Controls.Add(this.tb_offset);
            this.Controls.Add(this.lbl_x1);
            this.Controls.Add(this.lbl_x2);
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Size = new Size(103, 173);
            this.ResumeLayout(false);
            UpdateEnabledState();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The device whose signals are offered. Setting it fills the list with that device's
        /// descriptors, sorted by short name, and keeps the selected signal if it is among them.
        /// </summary>
        public Device Device
        {
            get { return m_device; }
            set
            {
                m_device = value;
                List<SignalDescriptor> signals = new List<SignalDescriptor>();
                // When no trace control or no descriptor list comes back, the list stays empty.
                TraceControl traceControl = TraceControl.GetTraceControl(value);
                if (traceControl != null && traceControl.SignalDescriptors != null)
                    signals.AddRange(traceControl.SignalDescriptors);
                // Sorting by short name with the invariant culture gives the same order under
                // every system locale.
                signals.Sort((s1, s2) => StringComparer.InvariantCulture.Compare(s1.VisibleShortName, s2.VisibleShortName));

                // The current choice is saved before the list is cleared. The flag keeps the
                // change handler from taking the cleared or refilled list as a user choice.
                SignalDescriptor selected = m_selectedSignal;
                m_updatingControls = true;
                this.cmb_signal.Items.Clear();
                this.cmb_signal.Items.AddRange(signals.ToArray());
                m_updatingControls = false;
                // The old choice is found again by SignalId, not by reference, because the
                // refilled list may hold other descriptor objects for the same signals. Otherwise
                // the first signal is taken. With no signals at all, the selection is left as it
                // was.
                if (selected != null && signals.Any(s => s.SignalId == selected.SignalId))
                    this.SelectedSignal = signals.First(s => s.SignalId == selected.SignalId);
                else if (signals.Count > 0)
                    this.SelectedSignal = signals[0];
            }
        }

        public SignalDescriptor SelectedSignal
        {
            get { return m_selectedSignal; }
            set
            {
                // Only a different object counts as a change. Setting the same object again keeps
                // SignalChanged as it is, while a new object with the same SignalId sets it.
                if (!object.ReferenceEquals(m_selectedSignal, value))
                    this.SignalChanged = true;
                m_selectedSignal = value;
                m_updatingControls = true;
                if (value == null)
                {
                    this.cmb_signal.SelectedIndex = -1;
                }
                else
                {
                    int index = -1;
                    // Items are matched by SignalId, so the index finds the list's own descriptor
                    // even when value is a different object.
                    for (int i = 0; i < this.cmb_signal.Items.Count; i++)
                    {
                        if ((this.cmb_signal.Items[i] as SignalDescriptor).SignalId == value.SignalId)
                        {
                            index = i;
                            break;
                        }
                    }
                    // A signal the list does not hold (e.g. from a file) is added to it.
                    if (index < 0)
                        index = this.cmb_signal.Items.Add(value);
                    // Because the flag is set, cmb_signal_SelectedIndexChanged does not replace
                    // m_selectedSignal with the list's object.
                    this.cmb_signal.SelectedIndex = index;
                }
                m_updatingControls = false;
                this.CurrentUnit = value == null ? string.Empty : value.UnitName;
            }
        }

        /// <summary>
        /// True once a new signal has been chosen and until the next drawing has centred it.
        /// </summary>
        public bool SignalChanged { get; set; }

        public bool SignalEnabled
        {
            get { return this.cb_enabled.Checked; }
            set { this.cb_enabled.Checked = value; }
        }

        /// <summary>
        /// The 1-based channel number. It also picks the channel's default colour.
        /// </summary>
        public int SignalIndex
        {
            get { return m_signalIndex; }
            set
            {
                m_signalIndex = value;
                // Indexes outside 1..8 change only the number and keep the current colour; for
                // example, 3 gives Green.
                if (value >= 1 && value <= s_defaultColors.Length)
                {
                    m_signalColor = s_defaultColors[value - 1];
                    this.btn_color.BackColor = m_signalColor;
                }
            }
        }

        public string SignalText
        {
            get { return this.cb_enabled.Text; }
            set { this.cb_enabled.Text = value; }
        }

        public Color SignalColor
        {
            get { return m_signalColor; }
            set
            {
                m_signalColor = value;
                this.btn_color.BackColor = value;
                // Raised even when the colour is unchanged; while the series is hidden, listeners
                // receive Transparent instead.
                OnColorChanged();
            }
        }

        public SeriesChartType CurveType
        {
            get { return m_curveType; }
            set
            {
                m_curveType = value;
                this.btn_curveType.Text = value == SeriesChartType.StepLine ? "Step" : "Line";
                OnColorChanged();
            }
        }

        public bool ShowSeries
        {
            get { return m_showSeries; }
            set
            {
                m_showSeries = value;
                // The flag keeps cb_show_CheckedChanged from calling this setter again for the
                // same change.
                m_updatingControls = true;
                this.cb_show.Checked = value;
                m_updatingControls = false;
                OnColorChanged();
            }
        }

        /// <summary>
        /// Share of the band the signal's range fills; only positive values are taken.
        /// </summary>
        public double YAxisFactor
        {
            get { return m_factor; }
            set
            {
                // Invalid values are dropped without a message, leaving the factor, the texts and
                // the listeners untouched.
                if (value <= 0 || double.IsNaN(value) || double.IsInfinity(value))
                    return;
                m_factor = value;
                UpdateTexts();
                var handler = this.YAxisScaleChanged;
                if (handler != null)
                    handler(this, value);
            }
        }

        public double YAxisOffset
        {
            get { return m_offset; }
            set
            {
                // Any finite offset is taken, negative ones included; NaN and infinities are
                // ignored.
                if (double.IsNaN(value) || double.IsInfinity(value))
                    return;
                m_offset = value;
                UpdateTexts();
                var handler = this.YAxisOffsetChanged;
                if (handler != null)
                    handler(this, value);
            }
        }

        /// <summary>
        /// Signal units per division, as shown; setting it changes YAxisFactor. 0 while no range is
        /// known.
        /// </summary>
        public double YPerDiv
        {
            get
            {
                // Example: MinY -2 and MaxY 6 give a range of 8; with a factor of 0.8, one
                // division is 8 / (10 × 0.8) = 1 unit.
                double range = m_maxY - m_minY;
                if (range <= 0 || m_factor <= 0)
                    return 0;
                return range / (10d * m_factor);
            }
        }

        public double YAxisFactorDisplay
        {
            get { return this.YPerDiv; }
            set
            {
                // The inverse of YPerDiv: a range of 8 and 2 units per division give a factor of 8
                // / 20 = 0.4. Without a known range the value is ignored.
                double range = m_maxY - m_minY;
                if (value > 0 && range > 0)
                    this.YAxisFactor = range / (10d * value);
            }
        }

        /// <summary>
        /// The signal span the band shows (10 divisions).
        /// </summary>
        public double Amplitude
        {
            get { return this.YPerDiv * 10d; }
        }

        public double MinY
        {
            get { return m_minY; }
        }

        public double MaxY
        {
            get { return m_maxY; }
        }

        /// <summary>
        /// Offset that puts the signal's band in the middle of the chart, as set by the drawing.
        /// </summary>
        public double DefaultYAxisOffset { get; set; }

        public int AlignCountPre { get; set; }

        public int AlignCountPost { get; set; }

        public string CurrentUnit
        {
            // The unit is kept in the label's Tag so that the label text can carry the /div
            // suffix.
            get { return this.lbl_perDiv.Tag as string ?? string.Empty; }
            set
            {
                this.lbl_perDiv.Tag = value;
                this.lbl_perDiv.Text = (value ?? string.Empty) + "/div";
            }
        }

        /// <summary>
        /// Value at the first marker.
        /// </summary>
        public double X1
        {
            get { return m_x1; }
            // Both marker lines are refreshed, because the second line may show X2 - X1.
            set { m_x1 = value; UpdateMarkerTexts(); }
        }

        /// <summary>
        /// Value at the second marker.
        /// </summary>
        public double X2
        {
            get { return m_x2; }
            set { m_x2 = value; UpdateMarkerTexts(); }
        }

        /// <summary>
        /// When true the second line shows the difference X2 - X1 instead of X2.
        /// </summary>
        public bool ValueDiffs
        {
            get { return m_valueDiffs; }
            set { m_valueDiffs = value; UpdateMarkerTexts(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forgets the drawn range, the scaling and the marker values; the signal choice stays.
        /// </summary>
        public void Clear()
        {
            // Fields are written directly, so no scale or offset event is raised and listeners
            // keep their last values until the next change.
            m_minY = 0;
            m_maxY = 0;
            m_factor = 1.0;
            m_offset = 0;
            m_x1 = double.NaN;
            m_x2 = double.NaN;
            m_valueDiffs = false;
            this.DefaultYAxisOffset = 0;
            this.AlignCountPre = 0;
            this.AlignCountPost = 0;
            // Marked as a new signal, so the next drawing centres it again.
            this.SignalChanged = true;
            UpdateTexts();
            UpdateMarkerTexts();
        }

        /// <summary>
        /// Takes the drawn signal's range. No event is raised.
        /// </summary>
        public void SetBounds(double min, double max)
        {
            // The factor stays the same, so a larger range fills the same share of the band and
            // YPerDiv grows with it.
            m_minY = min;
            m_maxY = max;
            UpdateTexts();
        }

        /// <summary>
        /// Takes the drawn signal's range and sets the factor so that one division stays
        /// yPerDiv signal units. No event is raised.
        /// </summary>
        public void SetBounds(double yPerDiv, double min, double max)
        {
            m_minY = min;
            m_maxY = max;
            // Example: a range of 8 with yPerDiv 2 gives a factor of 8 / 20 = 0.4, so YPerDiv
            // reads 2 again. A non-positive yPerDiv or an empty range keeps the old factor.
            if (yPerDiv > 0 && max - min > 0)
                m_factor = (max - min) / (10d * yPerDiv);
            UpdateTexts();
        }

        /// <summary>
        /// Scales the signal to 90 % of the band. With zeroInMiddle the zero line stays in the
        /// middle and the larger of |MinY| and |MaxY| sets the scale; otherwise the signal is
        /// centred between its minimum and maximum.
        /// </summary>
        public void SetToFit(bool zeroInMiddle)
        {
            double range = m_maxY - m_minY;
            // Without a range there is nothing to fit, and both settings stay as they are.
            if (range <= 0)
                return;
            if (zeroInMiddle)
            {
                // Example: MinY -2 and MaxY 6 give a range of 8, a larger magnitude of 6 and a
                // factor of 0.9 × 8 / 12 = 0.6, so ±6 fills 90 % of the band. A range above 0
                // means at least one bound is non-zero, so maxAbs is never 0.
                double maxAbs = Math.Max(Math.Abs(m_minY), Math.Abs(m_maxY));
                this.YAxisFactor = 0.9 * range / (2d * maxAbs);
                this.YAxisOffset = 0;
            }
            else
            {
                // A factor of 0.9 makes the range fill 90 % of the band, and the offset moves its
                // midpoint to zero; for example, -2..6 gives an offset of -2. Each setter raises
                // its own event, so listeners see two separate changes.
                this.YAxisFactor = 0.9;
                this.YAxisOffset = -(m_maxY + m_minY) / 2d;
            }
        }

        /// <summary>
        /// Called by the scope after a trace has been drawn; refreshes the shown values.
        /// </summary>
        public void OnVisualizationFinished()
        {
            UpdateTexts();
            UpdateMarkerTexts();
        }

        private void OnColorChanged()
        {
            var handler = this.ColorChanged;
            if (handler != null)
                handler(this, m_showSeries ? m_signalColor : Color.Transparent);
        }

        private void UpdateEnabledState()
        {
            bool enabled = this.cb_enabled.Checked;
            // Every child except the Enabled box follows it, so a disabled channel can still be
            // switched back on.
            foreach (Control control in this.Controls)
            {
                if (control != this.cb_enabled)
                    control.Enabled = enabled;
            }
        }

        private void UpdateTexts()
        {
            this.tb_perDiv.Text = FormatValue(this.YPerDiv);
            this.tb_offset.Text = FormatValue(m_offset);
        }

        private void UpdateMarkerTexts()
        {
            this.lbl_x1.Text = "X1: " + FormatValue(m_x1);
            // In difference mode, a missing marker gives NaN, which is shown as a dash.
            this.lbl_x2.Text = m_valueDiffs ? "dX: " + FormatValue(m_x2 - m_x1) : "X2: " + FormatValue(m_x2);
        }

        private static string FormatValue(double value)
        {
            if (double.IsNaN(value))
                return "-";
            // G5 keeps five significant digits, using the user's decimal separator; for example,
            // 0.123456 shows as 0.12346 and 123456 as 1.2346E+05.
            return value.ToString("G5", CultureInfo.CurrentCulture);
        }

        private static bool TryParse(string text, out double value)
        {
            // Parsing uses the same culture as FormatValue, so a shown value can be read back.
            // NumberStyles.Float allows a sign, an exponent and surrounding spaces, but no group
            // separators.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        #endregion

        #region Event handlers

        private void cb_enabled_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledState();
            var handler = this.SignalEnabledChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void cb_show_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_updatingControls)
                this.ShowSeries = this.cb_show.Checked;
        }

        private void btn_color_Click(object sender, EventArgs e)
        {
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = m_signalColor;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    this.SignalColor = dialog.Color;
            }
        }

        private void btn_curveType_Click(object sender, EventArgs e)
        {
            this.CurveType = m_curveType == SeriesChartType.StepLine ? SeriesChartType.FastLine : SeriesChartType.StepLine;
        }

        private void cmb_signal_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_updatingControls)
                return;
            SignalDescriptor signal = this.cmb_signal.SelectedItem as SignalDescriptor;
            if (signal != null)
            {
                // A user choice bypasses SelectedSignal and marks a change even when the same
                // signal is picked again.
                m_selectedSignal = signal;
                this.SignalChanged = true;
                this.CurrentUnit = signal.UnitName;
            }
        }

        private void btn_fit_Click(object sender, EventArgs e)
        {
            // The Fit button always centres the signal between its minimum and maximum, never
            // around zero.
            SetToFit(false);
        }

        private void tb_perDiv_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                tb_perDiv_Leave(sender, e);
        }

        private void tb_perDiv_Leave(object sender, EventArgs e)
        {
            double value;
            // A value that does not parse or is not positive brings back the current text.
            if (TryParse(this.tb_perDiv.Text, out value) && value > 0)
                this.YAxisFactorDisplay = value;
            else
                UpdateTexts();
        }

        private void tb_offset_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                tb_offset_Leave(sender, e);
        }

        private void tb_offset_Leave(object sender, EventArgs e)
        {
            double value;
            // Text that does not parse brings back the current offset.
            if (TryParse(this.tb_offset.Text, out value))
                this.YAxisOffset = value;
            else
                UpdateTexts();
        }

        #endregion
    }
}
