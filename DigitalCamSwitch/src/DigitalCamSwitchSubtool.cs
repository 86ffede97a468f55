/*
 * Turns the rows of a cam-switch table into on/off traces on a chart, stores the table and its
 * parameters in .dcs files, and sends them to a drive. Every redraw, save and send starts from
 * GetSwitches, which parses the grid rows afresh; the table itself is the only copy of the switch
 * data. VisualizeSwitches clears both chart series and refills them through Visualize, once per
 * displayed axis direction. Save builds a DigitalCamSwitch from the grid and the parameter
 * controls, and sending reuses Save, copies the file to the drive and then writes a command word.
 * OnSetDevice must run before any device use, because it subscribes to the online and offline
 * events that FormClosing later removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Diagnostics;

namespace Dorrevia.Toolbox.DigitalCamSwitch
{
    public partial class DigitalCamSwitchSubtool : ExtensionForm, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Chart series for switches that act in the positive direction or in both directions,
        /// filled by VisualizeSwitches.
        /// </summary>
        Series m_positiveSwitches;
        /// <summary>
        /// Chart series for the negative direction, drawn thinner than the positive one so that
        /// both stay visible where they overlap.
        /// </summary>
        Series m_negativeSwitches;
        DateTime m_lastPosUpdateTime;
        DateTime m_lastVelUpdateTime;
        DateTime m_lastPosRangeMaxUpdateTime;
        DateTime m_lastPosRangeMinUpdateTime;

        /// <summary>
        /// Removes the designer's default series and adds the two direction series, so chart1 holds
        /// only these two.
        /// </summary>
        public DigitalCamSwitchSubtool()
        {
            InitializeComponent();
            this.chart1.Series.Clear();
            m_positiveSwitches = chart1.Series.Add("positive");
            m_negativeSwitches = chart1.Series.Add("negative");
            // initializer
            m_lastPosUpdateTime = DateTime.MinValue;
            m_lastVelUpdateTime = DateTime.MinValue;
            m_lastPosRangeMaxUpdateTime = DateTime.MinValue;
            m_lastPosRangeMinUpdateTime = DateTime.MinValue;
        }

        protected override void OnSetDevice()
        {
            // Runs once the base class has a Device; everything below it needs Device to be set.
            this.Text = string.Format("Digital CAM Switch - {0} [ID = {1}]", Device.DeviceType.ToString(), Device.ID);
            m_positiveSwitches.Color = Color.CornflowerBlue;
            m_negativeSwitches.Color = Color.OrangeRed;
            m_positiveSwitches.ChartType = SeriesChartType.FastLine;
            m_negativeSwitches.ChartType = SeriesChartType.FastLine;
            m_positiveSwitches.BorderWidth = 4;
            m_negativeSwitches.BorderWidth = 1;
            
            // Y runs from -0.5 to 1.5 so that the off level 0 and the on level 1 both show with a
            // margin; the Y labels are hidden because only these two levels are used.
            chart1.ChartAreas[0].AxisY.Minimum = -0.5;
            chart1.ChartAreas[0].AxisY.Maximum = 1.5;
            chart1.ChartAreas[0].AxisX.MajorGrid.LineColor = Color.LightGray;
            chart1.ChartAreas[0].AxisY.MajorGrid.Enabled = false;
            chart1.ChartAreas[0].AxisY.LabelStyle.Enabled = false;
            chart1.ChartAreas[0].AxisY.Interval = 1;
            chart1.ChartAreas[0].AxisX.LabelStyle.Format = "F3";
            // Setting SelectedIndex in code does not raise DropDownClosed, so this line does not
            // redraw the chart.
            cb_unit.SelectedIndex = 0;

            // initiailize run and status
            if(DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
            {
                // Mirrors the drive's current activation flag into the toggle button, so the
                // button starts in the drive's actual state.
                if(DriveControlDs402.GetDriveControl(Device as DriveDevice).DcsActive)
                {
                    cb_dcsActive.Checked = true;
                }
                else
                {
                    cb_dcsActive.Checked = false;
                }
                btn_sendToDevice.Enabled = true;
                cb_dcsActive.Enabled = true;
                btn_updateStatus.Enabled = true;
                UpdateStatus();
            }
            else
            {
                btn_sendToDevice.Enabled = false;
                cb_dcsActive.Checked = false;
                cb_dcsActive.Enabled = false;
                btn_updateStatus.Enabled = false;
            }
            // Subscribed last; DigitalCamSwitchSubtool_FormClosing removes the same two handlers.
            RegisterEventHandlers();
        }

        /// <summary>
        /// The form keeps no state of its own between sessions: it captures an empty state and
        /// ignores any state it is given.
        /// </summary>
        public override InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState();
        }

        public override void LoadInternalState(InternalExtensionState state)
        {
        }

        public override String InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override String FormExtensionType()
        {
            return typeof(DigitalCamSwitchSubtool).AssemblyQualifiedName;
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        #region Events

        /// <summary>
        /// Every handler in this region except the toolbar buttons leads to a full redraw through
        /// UpdateView, which parses the whole grid again.
        /// </summary>
        private void numericUpDown3_ValueChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void numericUpDown2_ValueChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            UpdateView();
        }

        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            UpdateView();
        }

        private void cb_positive_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void cb_negative_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            UpdateView();
        }

        private void nu_currentVel_ValueChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Bound to DropDownClosed rather than to a selection-change event, so closing the list
        /// redraws even when the unit did not change.
        /// </summary>
        private void cb_unit_DropDownClosed(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            string savedFile;
            // The path Save returns is not needed here; only btn_sendToDevice_Click uses it.
            Save(out savedFile);
        }

        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            Open();
        }

        private void newToolStripButton_Click(object sender, EventArgs e)
        {
            New();
        }

        #endregion

        #region Core Methods

        /// <summary>
        /// X and the secondary X2 axis get the same limits, so both show the range chosen in the
        /// simulation box.
        /// </summary>
        private void UpdateView()
        {
            // update pos range
            chart1.ChartAreas[0].AxisX.Minimum = chart1.ChartAreas[0].AxisX2.Minimum = (double)nu_minPosRange.Value;
            chart1.ChartAreas[0].AxisX.Maximum = chart1.ChartAreas[0].AxisX2.Maximum = (double)nu_maxPosRange.Value;

            // update switches
            VisualizeSwitches();
        }

        /// <summary>
        /// Column indices are fixed by the designer order: 0 mode, 1 first on position, 2 last on
        /// position, 3 duration in ms, 4 axis direction.
        /// </summary>
        private List<SwitchInstance> GetSwitches()
        {
            List<SwitchInstance> switches = new List<SwitchInstance>();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                // The grid's empty placeholder row for new input is never a switch.
                if (row.IsNewRow) continue;

                SwitchInstance s = new SwitchInstance();
                // Mode and direction are matched case-insensitively, so files written with other
                // casing still load. A null cell, unknown text or unparsable number throws. The
                // row is then left out of the result but stays in the grid; Save refuses such a
                // table.
                try
                {
                    // Backcompatility with older version of file using case sensible strings
                    if (row.Cells[0].Value.ToString().ToLower().Equals("position"))
                    {
                        s.SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_position;
                        // Commas become dots before an invariant-culture parse, so "1,5" and "1.5"
                        // both read as 1.5.
                        s.OffPosition =
                            Convert.ToSingle(row.Cells[2].Value.ToString().Replace(',', '.'),
                                CultureInfo.InvariantCulture);
                    }
                    else if (row.Cells[0].Value.ToString().ToLower().Equals("time"))
                    {
                        s.SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_time;
                        // In time mode the duration cell is used and the last-on-position cell is
                        // ignored.
                        s.OffTime = Convert.ToInt32(row.Cells[3].Value);
                    }
                    else
                    {
                        // something is wrong, but keep the data loaded
                        throw new Exception();
                    }

                    s.OnPosition =
                        Convert.ToSingle(row.Cells[1].Value.ToString().Replace(',', '.'),
                            CultureInfo.InvariantCulture);

                    if (row.Cells[4].Value.ToString().ToLower().Equals("positive"))
                    {
                        s.AxisDirection = eDcsAxisDirection.eDcsAxisDirection_positive;
                    }
                    else if (row.Cells[4].Value.ToString().ToLower().Equals("negative"))
                    {
                        s.AxisDirection = eDcsAxisDirection.eDcsAxisDirection_negative;
                    }
                    else if (row.Cells[4].Value.ToString().ToLower().Equals("both"))
                    {
                        s.AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both;
                    }
                    else
                    {
                        throw new Exception();
                    }

                    switches.Add(s);
                }
                catch
                {
                }
            }
            return switches;
        }

        /// <summary>
        /// Switches marked both are included in each direction's list, so each of them is drawn on
        /// both series.
        /// </summary>
        private List<SwitchInstance> GetSwitches(eDcsAxisDirection direction)
        {
            return new List<SwitchInstance>(GetSwitches().Where(s =>
                s.AxisDirection == direction || s.AxisDirection == eDcsAxisDirection.eDcsAxisDirection_both));
        }

        /// <summary>
        /// Visualizes the selected switches
        /// </summary>
        /// <param name="switches">Switches to visualize</param>
        /// <param name="series">Where to put the visualization</param>
        /// <param name="velocity">Velocity of the drive in rpm</param>
        private void Visualize(List<SwitchInstance> switches, Series series, double velocity)
        {
            // Visualize only appends points and never clears them; VisualizeSwitches clears the
            // series before it calls this method.
            if (series == null)
            {
                return;
            }

            if (switches.Count == 0)
            {
                return;
            }

            List<DataPoint> points = new List<DataPoint>();
            // Stays true only while no switch wraps across the range boundary; one wrapping switch
            // turns off the padding at both range ends for the whole series.
            bool initialOrigo = true;
            for (int i = 0; i < switches.Count; i++)
            {
                SwitchInstance s = switches[i];
                double onPosition = s.OnPosition;
                double offPosition;
                if (s.SwitchType == eDcsCamSwitchMode.eDcsCamSwitchMode_position)
                {
                    // Position-mode values are used as stored and never swapped, so an on position
                    // above the off position takes the wrap-around branch below.
                    offPosition = s.OffPosition;
                }
                else
                {
                    // calculate position based on velocity and offtime
                    if (cb_unit.SelectedIndex == 0)
                    {
                        if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
                        {
                            // Turns the duration into revolutions as rpm times ms divided by
                            // 60000, converts them through the drive's factor group and scales by
                            // 10^DecimalPlaces. Example: 60 rpm for 500 ms gives 0.5 revolutions
                            // before conversion.
                            FactorGroup fg = DriveControlDs402.GetDriveControl((Device as DriveDevice)).FactorGroup;
                            Double decimalPow = Math.Pow(10, fg.DecimalPlaces);

                            var revValue = fg.ConvertPosition(PositionUnits.Revolutions, PositionUnits.Degree,
                                (double)((1.0 / 60000.0) * velocity * s.OffTime));
                            var userValue = revValue * decimalPow;

                            offPosition = onPosition + userValue;
                        }
                        else
                        {
                            // Offline there is no factor group, so a time switch is drawn as a
                            // sliver 0.001 wide after its on position.
                            offPosition = onPosition + 0.001;
                        }
                    }
                    else
                    {
                        // Revolutions unit: 60 rpm for 500 ms with the on position at 10 gives an
                        // off position of 10.5.
                        offPosition = (1.0 / 60000.0) * velocity * s.OffTime + onPosition;
                    }

                    // for special case if the on position is bigger than the off position
                    if (onPosition > offPosition)
                    {
                        // A negative velocity, which the negative series always receives, gives an
                        // off position below the on position. Example: on 10, -60 rpm, 500 ms
                        // gives 9.5, and after the swap the pulse runs from 9.5 to 10.
                        double temp = onPosition;
                        onPosition = offPosition;
                        offPosition = temp;
                    }
                }


                // The tag 'p' marks rising-edge points, 'n' falling-edge points and 'e' range-edge
                // points, and the sort below reads these tags.
                if (onPosition < offPosition)
                {
                    // switch happens between cam range
                    points.Add(new DataPoint(onPosition, 0) {Tag = 'p'});
                    points.Add(new DataPoint(onPosition, 1) {Tag = 'p'});
                    points.Add(new DataPoint(offPosition, 1) {Tag = 'n'});
                    points.Add(new DataPoint(offPosition, 0) {Tag = 'n'});
                }
                else
                {
                    // switch happens between cam range and boundary
                    points.Add(new DataPoint(onPosition, 0) {Tag = 'p'});
                    points.Add(new DataPoint(onPosition, 1) {Tag = 'p'});
                    // add edge point

                    points.Add(new DataPoint((double) nu_maxPosRange.Value, 1) {Tag = 'e'});
                    points.Add(new DataPoint((double) nu_minPosRange.Value, 1) {Tag = 'e'});

                    points.Add(new DataPoint(offPosition, 1) {Tag = 'n'});
                    points.Add(new DataPoint(offPosition, 0) {Tag = 'n'});
                    initialOrigo = false;
                }
            }

            // sort the points
            points.Sort(delegate(DataPoint a, DataPoint b)
            {
                // Points are sorted by ascending X. At the same X, a rising edge puts its 0 point
                // before its 1 point and a falling edge puts 1 before 0, so each edge is drawn as
                // a vertical step. Points with different tags at the same X compare as equal.
                if (b.XValue < a.XValue) return 1;
                if (b.XValue > a.XValue) return -1;
                else if ((char) b.Tag == 'p' && (char) a.Tag == 'p')
                {
                    if (a.YValues[0] == 0 && b.YValues[0] == 1) return -1;
                    if (a.YValues[0] == 1 && b.YValues[0] == 0) return 1;
                    return 0;
                }
                else if ((char) b.Tag == 'n' && (char) a.Tag == 'n')
                {
                    if (a.YValues[0] == 0 && b.YValues[0] == 1) return 1;
                    if (a.YValues[0] == 1 && b.YValues[0] == 0) return -1;
                    return 0;
                }
                else
                {
                    return 0;
                }
            });
            foreach (DataPoint p in points)
            {
                series.Points.Add(p);
            }

            // check for origo points
            if (initialOrigo)
            {
                // When no switch wraps, low points are added at the range minimum and maximum, so
                // the trace spans the whole visible range at level 0.
                if (series.Points[0].XValue > (int) nu_minPosRange.Value)
                {
                    series.Points.Insert(0, new DataPoint((double) nu_minPosRange.Value, 0));
                    series.Points.Insert(0, new DataPoint(series.Points[0].XValue, 0));
                }

                if (series.Points[series.Points.Count - 1].XValue < (double) nu_maxPosRange.Value)
                {
                    series.Points.Add(new DataPoint(series.Points[series.Points.Count - 1].XValue, 0));
                    series.Points.Add(new DataPoint((double) nu_maxPosRange.Value, 0));
                }
            }
        }

        private void VisualizeSwitches()
        {
            // The null test guards both Clear calls; the constructor creates the two series
            // together.
            if (m_positiveSwitches != null)
            {
                m_positiveSwitches.Points.Clear();
                m_negativeSwitches.Points.Clear();
            }

            if (cb_positive.Checked)
            {
                Visualize(GetSwitches(eDcsAxisDirection.eDcsAxisDirection_positive), m_positiveSwitches,
                    (double) nu_currentVel.Value);
            }

            if (cb_negative.Checked)
            {
                // The negative series gets the velocity with its sign flipped, which makes
                // time-mode pulses extend below their on position and then be swapped in
                // Visualize.
                Visualize(GetSwitches(eDcsAxisDirection.eDcsAxisDirection_negative), m_negativeSwitches,
                    (-1.0) * (double) nu_currentVel.Value);
            }
        }


        /// <summary>
        /// Returns true and the chosen path only when serialization succeeds; cancel, an unreadable
        /// row or a failed write all return false with an empty path.
        /// </summary>
        private bool Save(out string savedFile)
        {
            DigitalCamSwitch dcs = new DigitalCamSwitch();
            dcs.PositionUnit = (cb_unit.SelectedIndex == 0)
                ? eDcsPositionUnit.eDcsPositionUnit_user
                : eDcsPositionUnit.eDcsPositionUnit_revolutions;
            // The integer casts drop any fraction, although the compensation controls are
            // configured without decimal places.
            dcs.OnCompensation = (int) nu_onCompensation.Value;
            dcs.OffCompensation = (int) nu_offCompensation.Value;
            dcs.Hysteresis = (float) nuHysteresis.Value;
            dcs.Switches.AddRange(GetSwitches());
            // A row GetSwitches could not read would otherwise be missing from the file.
            if (dcs.Switches.Count < dataGridView1.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow))
            {
                MessageBox.Show("A row of the table is incomplete or holds an invalid value.", "Save",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                savedFile = String.Empty;
                return false;
            }


            SaveFileDialog save = new SaveFileDialog();
            save.Filter = "*.dcs|*.dcs";
            if (save.ShowDialog() == DialogResult.OK)
            {
                if (DcsIO.Serialize(dcs, save.FileName))
                {
                    MessageBox.Show("Digital CAM switch saved successfully.", "Save");
                    savedFile = save.FileName;
                    return true;
                }
                else
                {
                    MessageBox.Show("Error saving digital CAM switch.", "Save", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }

            savedFile = String.Empty;
            return false;
        }

        private void Open()
        {
            // The user is asked for confirmation only when the grid holds at least one real row;
            // an empty grid or one holding only the placeholder row loads directly.
            if (dataGridView1.Rows.Count == 0 ||
                (dataGridView1.Rows.Count == 1 && dataGridView1.Rows[0].IsNewRow) ||
                MessageBox.Show(this,
                    "Do you want to dismiss the current data and load a new Digital CAM Switch from an XML file?",
                    "Open", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                OpenFileDialog open = new OpenFileDialog();
                open.Filter = "*.dcs|*.dcs";
                if (open.ShowDialog() == DialogResult.OK)
                {
                    DigitalCamSwitch dcs;
                    if (DcsIO.Parse(open.FileName, out dcs))
                    {
                        cb_unit.SelectedIndex = (dcs.PositionUnit == eDcsPositionUnit.eDcsPositionUnit_user)
                            ? 0
                            : 1;
                        // NumericUpDown throws when set to a value outside its Minimum and
                        // Maximum, so a file with compensation or hysteresis beyond the configured
                        // ranges fails here.
                        nu_onCompensation.Value = dcs.OnCompensation;
                        nu_offCompensation.Value = dcs.OffCompensation;
                        nuHysteresis.Value = (decimal) dcs.Hysteresis;
                        // Each Rows.Add below raises RowsAdded, which redraws the chart once per
                        // loaded row.
                        dataGridView1.Rows.Clear();
                        foreach (SwitchInstance s in dcs.Switches)
                        {
                            String mode = (s.SwitchType == eDcsCamSwitchMode.eDcsCamSwitchMode_position)
                                ? "position"
                                : "time";
                            String direction;
                            switch (s.AxisDirection)
                            {
                                case eDcsAxisDirection.eDcsAxisDirection_positive:
                                    direction = "positive";
                                    break;
                                case eDcsAxisDirection.eDcsAxisDirection_negative:
                                    direction = "negative";
                                    break;
                                case eDcsAxisDirection.eDcsAxisDirection_both:
                                    direction = "both";
                                    break;
                                default:
                                    // An empty direction cell is rejected by GetSwitches, so such
                                    // a row is left out of the chart and Save refuses the table
                                    // until it is corrected.
                                    direction = String.Empty;
                                    break;
                            }

                            // All three value cells are filled whatever the mode is; GetSwitches
                            // reads only the cells that the row's mode needs.
                            dataGridView1.Rows.Add(mode, s.OnPosition.ToString(), s.OffPosition.ToString(),
                                s.OffTime.ToString(), direction);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Error opening the selected file. It may be corrupt or with an incorrect format",
                            "Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the rows and zeroes the three switch parameters; the unit, the simulation values
        /// and the display options keep their settings.
        /// </summary>
        private void New()
        {
            if (dataGridView1.Rows.Count == 0 ||
                (dataGridView1.Rows.Count == 1 && dataGridView1.Rows[0].IsNewRow) ||
                MessageBox.Show(this,
                    "Do you want to dismiss the current data and create a new digital CAM switch?",
                    "New", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                dataGridView1.Rows.Clear();

                nu_onCompensation.Value = 0;
                nu_offCompensation.Value = 0;
                nuHysteresis.Value = 0;
            }
        }

        #endregion

        #region Events Handlers

        private void RegisterEventHandlers()
        {
            Device.GoneOnline += Device_GoneOnline;
            Device.GoneOffline += Device_GoneOffline;
        }

        private void UnregisterEventHandlers()
        {
            Device.GoneOnline -= Device_GoneOnline;
            Device.GoneOffline -= Device_GoneOffline;
        }

        private void Device_GoneOffline(object sender, EventArgs e)
        {
            // Device events can arrive on another thread, so the handler posts itself to the UI
            // thread before it touches any control.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { Device_GoneOffline(sender, e); }));
                return;
            }

            btn_sendToDevice.Enabled = false;
            // Offline, the run controls are disabled and the toggle is shown unchecked, because
            // the drive's activation state can no longer be read.
            cb_dcsActive.Checked = false;
            cb_dcsActive.Enabled = false;
            btn_updateStatus.Enabled = false;
        }

        private void Device_GoneOnline(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { Device_GoneOnline(sender, e); }));
                return;
            }

            btn_sendToDevice.Enabled = true;
            cb_dcsActive.Enabled = true;
            btn_updateStatus.Enabled = true;
            // Coming back online re-reads the status, which also resyncs the activation toggle
            // from the drive.
            UpdateStatus();
        }

        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            // Once the form is disposing or disposed, BeginInvoke would throw, so the update is
            // dropped.
            if (Disposing || IsDisposed)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { OnValueUpdated(sender, e); }));
            }
        }

        private void DigitalCamSwitchSubtool_FormClosing(object sender, FormClosingEventArgs e)
        {
            UnregisterEventHandlers();
        }

        #endregion

        /// <summary>
        /// For a button-style CheckBox the checked state has already flipped when Click fires, so
        /// Checked holds the state the user just requested.
        /// </summary>
        private void cb_dcsActive_Click(object sender, EventArgs e)
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
            {
                DriveControlDs402 drive = DriveControlDs402.GetDriveControl(Device as DriveDevice);
                drive.DcsActive = cb_dcsActive.Checked;
                // The activation flag takes effect only when the updated control word is sent to
                // the drive as a PDO.
                Device.SendPdo(drive.CurrentControlWord.ToMessage());
            }
        }

        void UpdateStatus()
        {
            // Reads the drive control's flag directly, without checking whether the device is
            // online; every caller in this form calls it only when the device is online.
            cb_dcsActive.Checked = DriveControlDs402.GetDriveControl(Device as DriveDevice).DcsActive;
            ushort dcsStatusWord;
            // A result of 0 means the read succeeded; any other value shows the read-error text.
            var result = Device.ReadSync(new ODMultiplexer(0x2005), out dcsStatusWord);
            if (result == 0)
            {
                try
                {
                    // BitConverter yields the bytes in machine order, and BitArray numbers the
                    // bits from the lowest bit of the first byte, so on a little-endian machine
                    // index 0 is bit 0 of the word.
                    BitArray ba = new BitArray(BitConverter.GetBytes(dcsStatusWord));
                    var active = ba[0];
                    var valid = ba[1];
                    var error = ba[4];

                    cb_active.Checked = active;
                    cb_valid.Checked = valid;
                    cb_error.Checked = error;

                    // Detail is read only when the error bit is set: subindex 2 gives a status
                    // code and subindex 3 an info word.
                    if (error)
                    {
                        ushort statusCode;
                        var statusCodeResult = Device.ReadSync(new ODMultiplexer(0x3843, 2), out statusCode);
                        if (statusCodeResult == 0)
                        {
                            uint statusInfo;
                            var statusInfoResult = Device.ReadSync(new ODMultiplexer(0x3843, 3), out statusInfo);
                            if (statusInfoResult == 0)
                            {
                                string errorString = String.Empty;
                                string infoString = String.Empty;
                                string switchNumber = String.Empty;

                                eDcsStatusCodeT statusCodeT = (eDcsStatusCodeT) statusCode;
                                errorString = statusCodeT.ToString();

                                // The lowest byte of the info word selects the info enum, and the
                                // next byte, when nonzero, is shown as a switch number. Example:
                                // 0x0302 gives info value 2 and "Switch nr: 3".
                                var array = BitConverter.GetBytes(statusInfo);
                                infoString = ((eDcsStatusInfoParamT) array[0]).ToString();
                                if (array[1] > 0)
                                {
                                    switchNumber = "Switch nr: " + array[1];
                                }

                                txt_state.Text = errorString + "\n" + infoString + "\n" + switchNumber;
                            }
                        }
                        else
                        {
                            txt_state.Text = "[error reading status]";
                        }
                    }
                }
                catch
                {
                    txt_state.Text = "[error reading status]";
                }
            }
            else
            {
                txt_state.Text = "[error reading status]";
            }
        }

        private void btn_updateStatus_Click(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        /// <summary>
        /// Sending reuses Save, so the user must pick a local file first and an invalid table is
        /// refused before anything reaches the drive.
        /// </summary>
        private void btn_sendToDevice_Click(object sender, EventArgs e)
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
            {
                MessageBox.Show("Drive not online.", "Send to drive", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            MessageBox.Show("Please select a temporary location to save the Digital CAM Switch file",
                "Send to drive", MessageBoxButtons.OK);
            string savedFile;
            if (Save(out savedFile))
            {
                // Copies the saved file to a fixed path on the drive; the write below is issued
                // only after the copy has succeeded.
                var result = FileService.Instance.Put(Device, savedFile, "DSP/fs/Switches.dcs");
                if (result)
                {
                    // Writes 0x8000 to subindex 1 of 0x3843; a nonzero result is reported as the
                    // parse command not being sent.
                    var parseResult = Device.WriteSync(new ODMultiplexer(0x3843, 1), (ushort) 0x8000);
                    if (parseResult == 0)
                    {
                        MessageBox.Show(
                            "The Digital CAM switch was sent successfully. Please update the status information for details",
                            "Send to drive", MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show("The PARSE command could not be sent.",
                            "Send to drive", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("The file transfer was unsuccessful.",
                        "Send to drive", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
