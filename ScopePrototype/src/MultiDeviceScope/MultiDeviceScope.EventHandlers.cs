/*
 * Connects a multi-device scope form's controls to per-device trace controllers and a chart.
 * LoadTraceSettings pushes saved settings and signals into each active device's TraceControl and
 * then hands off to UpdateTraceSettingsUI, which marshals itself onto the UI thread before filling
 * the sample count, subsampling and task-level controls. Other handlers toggle the two trigger
 * slope buttons and reset or step the chart zoom. They also move the two cursor annotations, lay
 * out eight columns of device, signal and status controls on resize, and map Ctrl+1/2/3 to
 * Visualize calls. Shared state includes m_deviceDropDowns, m_slopeSeparate, m_slopeSingle,
 * m_timeSync and chart1, whose Annotations[1] and [2] act as the two markers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using Dorrevia.Toolbox.ScopePrototype;

namespace Dorrevia.Toolbox.MultiDeviceScope
{
    public partial class MultiDeviceScope : ScopeSubtoolBase, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Drop-downs are matched to the selected trace's signals by position, so the i-th entry
        /// selects the i-th drop-down's device; the selected trace must not hold more entries than
        /// m_deviceDropDowns has.
        /// </summary>
        private void LoadTraceSettings(TraceData data, TraceSettings traceSettings)
        {
            // Null input returns before anything is changed, so neither the drop-downs nor any
            // controller is touched.
            if (data == null || traceSettings == null)
            {
                return;
            }

            int i = 0;

            foreach (KeyValuePair<SignalDescriptor,double[]> valPair in data.ScaledValues[data.SelectedTrace])
            {
                var devDropDown = m_deviceDropDowns.ElementAt(i).Key;
                // The descriptor's Tag is read as a Device; if it holds anything else, null is
                // assigned as the selection.
                devDropDown.SelectedItem = valPair.Key.Tag as Device;
                ++i;
            }

            var devices = ActiveDevices;
            foreach (Device device in devices.Keys)
            {
                TraceControl traceController = TraceControl.GetTraceControl(device);
                traceController.TraceSettings.ChannelCount = traceSettings.ChannelCount;
                traceController.TraceSettings.Prescaler = traceSettings.Prescaler;
                traceController.TraceSettings.PreTriggerCount = traceSettings.PreTriggerCount;
                // A stored sample count of zero is replaced by 1000, so a controller never ends up
                // with zero samples from this path.
                traceController.TraceSettings.SampleCount = traceSettings.SampleCount > 0 ? traceSettings.SampleCount : (ushort)1000;
                traceController.TraceSettings.TaskLevel = traceSettings.TaskLevel;
                traceController.TraceSettings.TriggeringEnabled = traceSettings.TriggeringEnabled;
                traceController.TraceSettings.TriggerLevel = traceSettings.TriggerLevel;
                traceController.TraceSettings.TriggerSlope = traceSettings.TriggerSlope;
                traceController.TraceSettings.TriggerVarId = traceSettings.TriggerVarId;
                // The list is copied before the controller's descriptors are cleared, so the loop
                // still has every saved signal even if Signals and the controller's collection
                // were one object.
                var currentSigDescriptors = new List<SignalDescriptor>(traceSettings.Signals);
                traceController.TraceSettings.RemoveAllSignalDescriptors();
                foreach (SignalDescriptor signalDescriptor in currentSigDescriptors)
                {
                    // Only descriptors tagged with the current device are added; because of the
                    // short-circuit, AddSignalDescriptor is not called for the others. On the
                    // first failure an error is shown and the method returns, leaving later
                    // devices unchanged and the UI not refreshed.
                    if (signalDescriptor.Tag == device && !traceController.TraceSettings.AddSignalDescriptor(signalDescriptor))
                    {
                        ShowErrorForTraceFile(string.Format("The signal descriptor for {0} could not be loaded.", signalDescriptor.VisibleShortName));
                        return;
                    }
                }
            }
            // The controls reflect only the first active device, which requires at least one
            // active device.
            UpdateTraceSettingsUI(devices.ElementAt(0).Key);
        }

        /// <summary>
        /// Reads the device's current trace settings and writes them into the sample count,
        /// subsampling and task-level controls.
        /// </summary>
        private void UpdateTraceSettingsUI(Device device)
        {
            TraceControl traceController = TraceControl.GetTraceControl(device);
            if (traceController == null)
            {
                return;
            }
            //Make thread safe.
            if (InvokeRequired)
            {
                // The controller lookup above runs on the calling thread. The re-queued call
                // repeats it on the UI thread and completes after this call has already returned.
                BeginInvoke(new MethodInvoker(() => { UpdateTraceSettingsUI(device); }));
                return;
            }

            decimal sampleCount = traceController.TraceSettings.SampleCount;
            // NumericUpDown.Value throws outside Minimum..Maximum, so the range is widened first:
            // with Maximum 5000 and 8000 samples, Maximum becomes 8000 before Value is set.
            if (nu_sampleCount.Maximum < sampleCount)
            {
                nu_sampleCount.Maximum = sampleCount;
            }

            if (nu_sampleCount.Minimum > sampleCount)
            {
                nu_sampleCount.Minimum = sampleCount;
            }

            nu_sampleCount.Value = sampleCount;

            // A prescaler of zero or less is corrected to 1 in the controller's settings
            // themselves, not only in the display; nu_subSampling's range is not widened, so the
            // value must already fit it.
            if (traceController.TraceSettings.Prescaler <= 0) traceController.TraceSettings.Prescaler = 1;
            nu_subSampling.Value = traceController.TraceSettings.Prescaler;

            // A task level not listed here leaves the radio buttons as they were.
            switch (traceController.TraceSettings.TaskLevel)
            {
                case TaskLevel.RealTime:
                    this.rb_125us.Checked = true;
                    break;

                case TaskLevel.Fast:
                    this.rb_1ms.Checked = true;
                    break;

                case TaskLevel.SlowTask:
                    this.rb_10ms.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Flips between the two slopes; any value other than Rising becomes Rising.
        /// </summary>
        private void btn_slopeSeparate_Click(object sender, EventArgs e)
        {
            // The image is swapped together with the field so the button always shows the slope
            // that is stored.
            if (m_slopeSeparate == TriggerSlope.Rising)
            {
                m_slopeSeparate = TriggerSlope.Falling;
                btn_slopeSeparate.Image = ScopePrototype.Properties.Resources.slope_falling;
            }
            else
            {
                m_slopeSeparate = TriggerSlope.Rising;
                btn_slopeSeparate.Image = ScopePrototype.Properties.Resources.slope_rising;
            }
            // The saved settings read the slope from the button's Tag.
            btn_slopeSeparate.Tag = m_slopeSeparate == TriggerSlope.Rising;
        }

        private void btn_slopeSingleEvent_Click(object sender, EventArgs e)
        {
            if (m_slopeSingle == TriggerSlope.Rising)
            {
                m_slopeSingle = TriggerSlope.Falling;
                btn_slopeSingleEvent.Image = ScopePrototype.Properties.Resources.slope_falling;
            }
            else
            {
                m_slopeSingle = TriggerSlope.Rising;
                btn_slopeSingleEvent.Image = ScopePrototype.Properties.Resources.slope_rising;
            }
            // As with the separate-slope button, the Tag holds true for rising and false for
            // falling.
            btn_slopeSingleEvent.Tag = m_slopeSingle == TriggerSlope.Rising;
        }

        #region Event Handler

        /// <summary>
        /// Clears zoom on every chart area, then recomputes the ms/div text and Hz tooltip from the
        /// first area's full axis range.
        /// </summary>
        private void btn_XAxis_reset_Click(object sender, EventArgs e)
        {
            if (chart1.ChartAreas.Count > 0)
            {
                for (int i = 0; i < chart1.ChartAreas.Count; i++)
                {
                    ChartArea ca = chart1.ChartAreas[i];
                    // ZoomReset is repeated until IsZoomed is false, so stacked zoom levels are
                    // all undone.
                    while (ca.AxisX.ScaleView.IsZoomed)
                    {
                        ca.AxisX.ScaleView.ZoomReset();
                    }

                    // Only the first area gets a grid and interval: a view of 0..1000 gives an
                    // interval of 100, while a view of 0..5 gives 0.5, which is raised to the
                    // minimum of 1.
                    if (i == 0)
                    {
                        ca.AxisX.MajorGrid.Enabled = true;
                        //Divide data interval to 10 segments / ms
                        ca.AxisX.Interval = Math.Max((ca.AxisX.ScaleView.ViewMaximum - ca.AxisX.ScaleView.ViewMinimum) / 10d, 1d);
                    }
                    else
                    {
                        ca.AxisX.MajorGrid.Enabled = false;
                    }
                }
                //Divide data interval to 10 segments
                double timeIntervall = (chart1.ChartAreas[0].AxisX.Maximum - chart1.ChartAreas[0].AxisX.Minimum) / 10d;
                // The timing comes from the Device property's controller, not from each active
                // device. For example, an axis of 0..1000 gives 100 per division; with
                // samplingTime 125 and prescaler 2 this becomes 100 × 0.125 × 2 = 25 ms/div and
                // 1000 / 25 = 40 Hz.
                TraceControl traceControl = TraceControl.GetTraceControl(Device);

                double prescale = traceControl.TraceSettings.Prescaler;
                int samplingTime = traceControl.GetSamplingRateForTaskLevel(traceControl.TraceSettings.TaskLevel);
                //convert from samples/s in ms
                timeIntervall *= (samplingTime / 1000d);
                timeIntervall *= prescale;
                tb_resolution.Text = timeIntervall.ToString() + "ms/div";
                // A zero-width axis makes timeIntervall 0, and the double division then yields
                // Infinity rather than throwing.
                double frequency = 1000d / timeIntervall;
                toolTip1.SetToolTip(this.tb_resolution, frequency.ToString() + " Hz");
            }
        }

        private void btn_XAxis_wider_Click(object sender, EventArgs e)
        {
            // Passes a factor of 0.5 to SetZoom, then refreshes the resolution text and tooltip
            // from Resolution and Frequency.
            SetZoom(0.5);
            UpdateZoomFields();
        }

        private void btn_XAxis_narrower_Click(object sender, EventArgs e)
        {
            // Stepping with factor 2.0 is done only when the first area is already zoomed;
            // otherwise the click does nothing.
            if (chart1.ChartAreas.Count > 0 && chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                SetZoom(2.0);
                UpdateZoomFields();
            }
        }

        /// <summary>
        /// Moves the left-most of the two markers to the middle of the visible range.
        /// </summary>
        private void btn_firstMarkMid_Click(object sender, EventArgs e)
        {
            if (chart1.ChartAreas.Count == 0)
            {
                return;
            }

            ChartArea ca = chart1.ChartAreas[0];

            // When not zoomed, half the sample count is added to ViewMinimum; the ushort is halved
            // as an integer, so 1001 samples give 500.
            double size = ca.AxisX.ScaleView.IsZoomed ? ca.AxisX.ScaleView.Size / 2d : TraceControl.GetTraceControl(Device).TraceSettings.SampleCount / 2;
            double middle = ca.AxisX.ScaleView.ViewMinimum + size;
            // Markers are chosen by position, not by index: if Annotations[1] lies right of
            // Annotations[2], then Annotations[2] counts as the first one, and on a tie
            // Annotations[1] moves.
            if (chart1.Annotations[1].X > chart1.Annotations[2].X)
            {
                chart1.Annotations[2].X = middle;
            }
            else
            {
                chart1.Annotations[1].X = middle;
            }
            // Runs the same follow-up as a dragged annotation, passing null for both sender and
            // arguments.
            AnnotationPositionChanging(null, null);
        }

        /// <summary>
        /// Mirrors the first-marker handler but moves the right-most marker; on a tie
        /// Annotations[2] moves.
        /// </summary>
        private void btn_secondMarkerMid_Click(object sender, EventArgs e)
        {
            if (chart1.ChartAreas.Count == 0)
            {
                return;
            }

            ChartArea ca = chart1.ChartAreas[0];
            double size = ca.AxisX.ScaleView.IsZoomed ? ca.AxisX.ScaleView.Size / 2d : TraceControl.GetTraceControl(Device).TraceSettings.SampleCount / 2;
            double middle = ca.AxisX.ScaleView.ViewMinimum + size;
            if (chart1.Annotations[1].X > chart1.Annotations[2].X)
            {
                chart1.Annotations[1].X = middle;
            }
            else
            {
                chart1.Annotations[2].X = middle;
            }
            AnnotationPositionChanging(null, null);
        }

        private void btn_createReport_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Splits the width into eight equal columns: a width of 875 gives (875 - 75) / 8 = 100,
        /// and column k starts at x = 12 + k × 106.
        /// </summary>
        private void MultiDeviceScope_Resize(object sender, EventArgs e)
        {
            try
            {
                int controlWidth = (int)((this.Size.Width - 75) / 8f);

                // Heights are kept from the eighth control of each row and applied to all eight.
                int dropChooserHeight = signalChooser8.Size.Height;
                int deviceChooserHeight = deviceDropDown8.Size.Height;
                int statusHeight = tb_status8.Size.Height;

                Size dropChooserSize = new Size(controlWidth, dropChooserHeight);
                Size deviceChooserSize = new Size(controlWidth, deviceChooserHeight);
                Size statusSize = new Size(controlWidth, statusHeight);

                signalChooser8.Size = dropChooserSize;
                signalChooser7.Size = dropChooserSize;
                signalChooser6.Size = dropChooserSize;
                signalChooser5.Size = dropChooserSize;
                signalChooser4.Size = dropChooserSize;
                signalChooser3.Size = dropChooserSize;
                signalChooser2.Size = dropChooserSize;
                signalChooser1.Size = dropChooserSize;

                tb_status8.Size = statusSize;
                tb_status7.Size = statusSize;
                tb_status6.Size = statusSize;
                tb_status5.Size = statusSize;
                tb_status4.Size = statusSize;
                tb_status3.Size = statusSize;
                tb_status2.Size = statusSize;
                tb_status1.Size = statusSize;

                deviceDropDown8.Size = deviceChooserSize;
                deviceDropDown7.Size = deviceChooserSize;
                deviceDropDown6.Size = deviceChooserSize;
                deviceDropDown5.Size = deviceChooserSize;
                deviceDropDown4.Size = deviceChooserSize;
                deviceDropDown3.Size = deviceChooserSize;
                deviceDropDown2.Size = deviceChooserSize;
                deviceDropDown1.Size = deviceChooserSize;

                // Rows are placed from the bottom edge: device drop-downs 277 px up, signal
                // choosers 250 px and status boxes 71 px, each clamped at 0 for short windows.
                int dropChooserY = Math.Max(0, (this.Size.Height - 250));
                int statusY = Math.Max(0, (this.Size.Height - 71));
                int deviceChooserY = Math.Max(0, (this.Size.Height - 277));

                // The first column's x is 12 + 0 × controlWidth, which is 12, the same as the 12 +
                // 0 × (controlWidth + 6) used in the other columns' pattern.
                signalChooser1.Location = new Point(12 + 0 * controlWidth, dropChooserY);
                tb_status1.Location = new Point(12 + 0 * controlWidth, statusY);
                deviceDropDown1.Location = new Point(12 + 0 * controlWidth, deviceChooserY);

                signalChooser2.Location = new Point(12 + 1 * (controlWidth + 6), dropChooserY);
                tb_status2.Location = new Point(12 + 1 * (controlWidth + 6), statusY);
                deviceDropDown2.Location = new Point(12 + 1 * (controlWidth + 6), deviceChooserY);

                signalChooser3.Location = new Point(12 + 2 * (controlWidth + 6), dropChooserY);
                tb_status3.Location = new Point(12 + 2 * (controlWidth + 6), statusY);
                deviceDropDown3.Location = new Point(12 + 2 * (controlWidth + 6), deviceChooserY);

                signalChooser4.Location = new Point(12 + 3 * (controlWidth + 6), dropChooserY);
                tb_status4.Location = new Point(12 + 3 * (controlWidth + 6), statusY);
                deviceDropDown4.Location = new Point(12 + 3 * (controlWidth + 6), deviceChooserY);

                signalChooser5.Location = new Point(12 + 4 * (controlWidth + 6), dropChooserY);
                tb_status5.Location = new Point(12 + 4 * (controlWidth + 6), statusY);
                deviceDropDown5.Location = new Point(12 + 4 * (controlWidth + 6), deviceChooserY);

                signalChooser6.Location = new Point(12 + 5 * (controlWidth + 6), dropChooserY);
                tb_status6.Location = new Point(12 + 5 * (controlWidth + 6), statusY);
                deviceDropDown6.Location = new Point(12 + 5 * (controlWidth + 6), deviceChooserY);

                signalChooser7.Location = new Point(12 + 6 * (controlWidth + 6), dropChooserY);
                tb_status7.Location = new Point(12 + 6 * (controlWidth + 6), statusY);
                deviceDropDown7.Location = new Point(12 + 6 * (controlWidth + 6), deviceChooserY);

                signalChooser8.Location = new Point(12 + 7 * (controlWidth + 6), dropChooserY);
                tb_status8.Location = new Point(12 + 7 * (controlWidth + 6), statusY);
                deviceDropDown8.Location = new Point(12 + 7 * (controlWidth + 6), deviceChooserY);
            }
            catch
            {
                //We cannot throw an exception while processing a GUI event.
                //Otherwise the application terminates without error message.
            }
        }

        private void btn_timeSync_Click(object sender, EventArgs e)
        {
            // The flag is flipped first, so the image and the redraw both use the new state.
            m_timeSync = !m_timeSync;
            //Set the image
            if (m_timeSync)
                btn_timeSync.Image = ScopePrototype.Properties.Resources.trace_sync;
            else
                btn_timeSync.Image = ScopePrototype.Properties.Resources.trace_nonsync;
            //Update all visible charts
            TraceData data = AggregateData();
            // The chart is redrawn only when the selected trace holds at least one signal.
            if (data.ScaledValues[data.SelectedTrace].Count > 0)
                Visualize(data, false, false, false);
        }

        /// <summary>
        /// Fills the single-event trigger signal list from the chosen device; a null device or
        /// controller leaves the list as it was.
        /// </summary>
        private void ddTrigDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            Device device = ddTrigDevice.SelectedDevice;
            if (device != null)
            {
                TraceControl traceControl = TraceControl.GetTraceControl(device);
                if (traceControl != null)
                {
                    // The descriptors are copied, so sorting does not reorder the controller's own
                    // collection.
                    List<SignalDescriptor> signals = new List<SignalDescriptor>(traceControl.SignalDescriptors);
                    //Sort it by name
                    signals.Sort((SignalDescriptor s1, SignalDescriptor s2) => StringComparer.InvariantCulture.Compare(s1.VisibleShortName, s2.VisibleShortName));
                    cb_triggerSignalSingle.DataSource = signals;
                    cb_triggerSignalSingle.DisplayMember = "VisibleShortName";
                    cb_triggerSignalSingle.Update();
                }
            }
        }

        #endregion Event Handler

        /// <summary>
        /// Resolution and Frequency are read from properties, unlike the reset handler, which
        /// computes both values inline.
        /// </summary>
        private void UpdateZoomFields()
        {
            this.tb_resolution.Text = this.Resolution.ToString() + "ms/div";
            //Also display resulting frequency
            this.toolTip1.SetToolTip(this.tb_resolution, this.Frequency.ToString() + " Hz");
        }

        /// <summary>
        /// AggregateData runs for every command key that reaches the form, even keys that match
        /// none of the cases.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            TraceData traceData = AggregateData();
            if (traceData != null)
            {
                switch (keyData)
                {
                    // Add the signals to the plot
                    case (Keys.Control | Keys.D1):
                        Visualize(traceData, true, true, true);
                        break;

                    // Remove the signals from the plot
                    case (Keys.Control | Keys.D2):
                        Visualize(traceData, true, true, false);
                        break;

                    // Clear all signals
                    case (Keys.Control | Keys.D3):
                        Visualize(traceData, true, false, false);
                        break;
                }
            }

            // The base result is always returned, so the Ctrl+1/2/3 shortcuts are not marked as
            // handled here.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void saveToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Both menu entries forward to the save button handler with their own sender and
            // arguments.
            this.saveToolStripButton1_ButtonClick(sender, e);
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            this.saveToolStripButton1_ButtonClick(sender, e);
        }

        #region IOScopeTool interface members

        /// <summary>
        /// No internal state is captured; an empty state is returned.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new ExtensionForm.EmptyExtensionState();
        }

        public override string InternalStateType()
        {
            // Names the same empty state type that CaptureInternalState returns, so a stored state
            // and its type name agree.
            return typeof(ExtensionForm.EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            // Reports the runtime type of this form, including any subclass.
            return this.GetType().AssemblyQualifiedName;
        }

        #endregion IOScopeTool interface members

        private void cb_triggerSignalSingle_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Standard Windows Forms dispose: components is released only on an explicit dispose, and
        /// the base dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
