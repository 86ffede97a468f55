/*
 * Runs oscilloscope-style traces across several devices and draws the results in a chart. The
 * signal choosers and trigger controls of the form are turned into trace settings, one per device,
 * through the trace controller of each device. Traces are configured, started and downloaded on
 * thread-pool threads, which write results and errors into shared dictionaries under
 * m_traceSyncLock. Progress flags tell the waiting code how far things have got, and TraceRunning
 * resets these collections and flags when a run begins. In single-event trigger mode the leader
 * device is started first, and the followers are started only once the leader reports its trigger;
 * the aggregated data is then drawn by Visualize on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Threading;
using System.Diagnostics;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using Dorrevia.Toolbox.ScopePrototype;

namespace Dorrevia.Toolbox.MultiDeviceScope
{
    public partial class MultiDeviceScope : ScopeSubtoolBase, IOdeValueChangedEventListener
    {
        #region Trace functionality
        /// <summary>
        /// Splits the active devices into the trigger leader and its followers. For example, with
        /// devices A, B and C active and A selected as trigger device, the leader entry holds {A}
        /// and the followers hold {B, C}. The method returns without changing anything when no
        /// trigger device is selected or when the selected one has no active signals.
        /// </summary>
        private void RunTraceSingleTrigger(Dictionary<Device, List<SignalDescriptor>> activeDevices)
        {
            Device triggerLeader = this.ddTrigDevice.SelectedDevice;
            if (triggerLeader == null) return;

            Dictionary<Device, List<SignalDescriptor>> triggerLeaderEntry = new Dictionary<Device, List<SignalDescriptor>>();
            Dictionary<Device, List<SignalDescriptor>> triggerFollowerEntries = 
                new Dictionary<Device, List<SignalDescriptor>>();
            
            // The leader must be one of the active devices, because its signal list is taken from
            // activeDevices; otherwise the method returns before any listener or flag is set.
            if (activeDevices.ContainsKey(triggerLeader))
            {
                triggerLeaderEntry.Add(triggerLeader, activeDevices[triggerLeader]);
                foreach (var keyValueEntry in activeDevices)
                {
                    if (keyValueEntry.Key != triggerLeader)
                        triggerFollowerEntries.Add(keyValueEntry.Key, keyValueEntry.Value);
                }
            }
            else
            {
                return;
            }

            // The form listens to the leader's events with this multiplexer while the trigger is
            // awaited. The finally block in the worker removes the listener again, even if
            // AwaitTrigger throws.
            triggerLeader.AddEventListener(new ODMultiplexer(0x5000, 1), this);

            // This is called on the UI thread, so the setter runs at once. It clears
            // m_initComplete and m_cancelTrace before StartTrace runs, so AwaitTrigger cannot see
            // a flag left over from an earlier run.
            this.TraceRunning = true;

            TraceControl triggerLeaderController = TraceControl.GetTraceControl(triggerLeader);
            // The leader's polling cycle is saved, set to 25 ms while waiting, and put back once
            // the worker has finished.
            int preTriggerChartCycle = (int)triggerLeaderController.PollingCycleLengthMs;
            triggerLeaderController.PollingCycleLengthMs = 25;

            // The followers are only configured here, on the UI thread. The leader is configured
            // and started in the background by StartTrace with configure set to true.
            ConfigureTrace(triggerFollowerEntries);
            StartTrace(triggerLeaderEntry, true);

            this.Cursor = Cursors.WaitCursor;
            // The wait runs on a pool thread so the UI stays responsive; the wait cursor is reset
            // through BeginInvoke when the work ends.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                // The stopwatch readings ms1 to ms3 are used only for the verbose log line below.
                Stopwatch stt = new Stopwatch();
                stt.Start();
                bool triggered = false;

                try
                {
                    // 120e3 is a budget of 120000 one-millisecond sleeps shared by both waiting
                    // phases of AwaitTrigger. The method returns true only if the leader reports a
                    // trigger before the budget runs out or the trace is cancelled.
                    if (AwaitTrigger(triggerLeaderController, (int)120e3))
                    {
                        triggered = true;
                    }
                }
                finally
                {
                    long ms1 = stt.ElapsedMilliseconds;
                    triggerLeader.RemoveEventListener(new ODMultiplexer(0x5000, 1), this); // remove progress event handler

                    // Followers are started only after the leader has triggered. On timeout or
                    // cancel they stay configured but are never started.
                    if (triggered)
                    {
                        // subscribe for the progress callback events
                        foreach (KeyValuePair<Device, List<SignalDescriptor>> device in triggerFollowerEntries)
                        {
                            // The progress listeners are attached before StartTrace, so events
                            // raised while the followers start are not missed.
                            device.Key.AddEventListener(new ODMultiplexer(0x5000, 1), this);
                        }

                        long ms2 = stt.ElapsedMilliseconds;
                        try
                        {
                            StartTrace(triggerFollowerEntries, false);
                            long ms3 = stt.ElapsedMilliseconds;
                            StandardOutput.WriteLine(LoggingLevel.Verbose, "ms1: {0}, ms2: {1}, ms3: {2}", ms1, ms2, ms3);

                            // AwaitTraces is given every active device, including the leader. Data
                            // is drawn only if it returns true and the form still exists.
                            if (AwaitTraces(activeDevices, false, (int)120e3) && !IsDisposed)
                            {
                                // Aggregation and drawing touch controls, so they are posted to
                                // the UI thread.
                                BeginInvoke(new MethodInvoker(() =>
                                {
                                    TraceData data = AggregateData();
                                    foreach (var activeChooser in ActiveChoosers)
                                    {
                                        // The same aggregated TraceData object is stored on the
                                        // controller of each device that an active chooser belongs
                                        // to.
                                        TraceControl.GetTraceControl(activeChooser.Device).TraceData = data;
                                    }
                                    Visualize(data, true, true, true);
                                }));
                            }
                        }
                        finally
                        {
                            // This runs in a finally block so the follower listeners are removed
                            // even when StartTrace or AwaitTraces throws.
                            foreach (KeyValuePair<Device, List<SignalDescriptor>> device in triggerFollowerEntries)
                            {
                                device.Key.RemoveEventListener(new ODMultiplexer(0x5000, 1), this); // remove progress event handler
                            }
                        }
                    }

                    // Restoring the polling cycle and clearing TraceRunning happen whether or not
                    // the trigger came. The TraceRunning setter posts itself to the UI thread when
                    // called from here.
                    triggerLeaderController.PollingCycleLengthMs = preTriggerChartCycle;
                    this.TraceRunning = false;

                    // BeginInvoke needs a live window handle, so the cursor reset is skipped once
                    // the form is disposed.
                    if (!IsDisposed)
                    {
                        BeginInvoke(new MethodInvoker(() =>
                        {
                            this.Cursor = Cursors.Default;
                        }));
                    }

                }
            });
        }

        /// <summary>
        /// Rebuilds the whole chart from the selected trace in data. A call from a worker thread
        /// re-posts itself to the UI thread with the same arguments. When rescale is set,
        /// RoundScalings runs last with the zeroInMid and alignSignals options.
        /// </summary>
        private void Visualize(TraceData data, bool rescale, bool zeroInMid, bool alignSignals)
        {
            // data is checked for null before it is indexed. A trace with no signals leaves the
            // chart as it was.
            if (IsDisposed || data == null || data.ScaledValues[data.SelectedTrace].Count == 0) return;

            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    Visualize(data, rescale, zeroInMid, alignSignals);
                }));
                return;
            }

            // Clears the wait cursor set by RunTraceSingleTrigger when drawing starts through
            // another path.
            if (Cursor == Cursors.WaitCursor) Cursor = Cursors.Default;

            // Areas and series are rebuilt on every call, and VisualizeSeries adds them again
            // signal by signal.
            chart1.ChartAreas.Clear();
            chart1.Series.Clear();

            int i = 0;
            string prevVAxisDesc = null;

            // Both arrays start at zero, so signals are drawn without any shift when time sync is
            // off or every shift is zero.
            int[] horIndent = new int[data.ScaledValues[data.SelectedTrace].Count];
            int[] horRemove = new int[data.ScaledValues[data.SelectedTrace].Count];

            // With time sync on, each signal is shifted so that all signals line up in time.
            // horIndent[j] pads signal j at the front, and horRemove[j] trims it by the rest of the
            // largest shift. For example, shifts {0, 3, 5} give indents {0, 3, 5} and removals {5,
            // 2, 0}, so every signal ends up the same length.
            if (m_timeSync)
            {
                // The value returned for the selected task level, multiplied by Prescaler, is the
                // sample spacing handed to AlignSamplesAbsolute together with the timestamps.
                int timeBase = TraceControl.GetTraceControl(Device).GetSamplingRateForTaskLevel(TaskLevel);

                int[] absAlignedSet;
                // Timestamps gathered during the run take precedence; data.TimeStamps is used only
                // when none were gathered.
                if (m_obtainedTimestamps.Count != 0)
                    TraceControl.AlignSamplesAbsolute(m_obtainedTimestamps.ToArray(), timeBase * Prescaler, out absAlignedSet);
                else
                    TraceControl.AlignSamplesAbsolute(data.TimeStamps, timeBase * Prescaler, out absAlignedSet);

                int totalAlignmentLength = absAlignedSet.Max();

                // A largest shift of 0 means that all shifts are 0, so the arrays keep their
                // zeros.
                if (totalAlignmentLength > 0)
                {
                    // Both lengths bound the loop, so signals without an alignment entry stay
                    // unshifted.
                    for (int j = 0; j < horIndent.Length && j < absAlignedSet.Length; j++)
                    {
                        horIndent[j] = absAlignedSet[j];
                        horRemove[j] = totalAlignmentLength - absAlignedSet[j];
                    }
                }
            }

            foreach (KeyValuePair<SignalDescriptor, double[]> pair in data.ScaledValues[data.SelectedTrace])
            {
                double addedMultiplier = 1.0;
                double offset = 0.0;

                // A chooser that was disabled before gets its series shown. One that was already
                // enabled keeps the user's show setting: for example, an enabled chooser with
                // ShowSeries false stays hidden.
                bool previousValue = m_signalChoosers[i].SignalEnabled;
                bool previousSeriesDisplay = m_signalChoosers[i].ShowSeries;

                m_signalChoosers[i].SelectedSignal = pair.Key;
                m_signalChoosers[i].SignalEnabled = true;

                if (!previousValue)
                {
                    m_signalChoosers[i].ShowSeries = true;
                }
                else
                {
                    m_signalChoosers[i].ShowSeries = previousSeriesDisplay;
                }

                // i is passed by reference and is not advanced in this loop, so VisualizeSeries
                // sets the next chooser index. The vertical axis description it returns is passed
                // into the next call.
                prevVAxisDesc = VisualizeSeries(pair.Key, pair.Value, addedMultiplier, offset, horIndent[i], horRemove[i],
                    ref i, prevVAxisDesc);
            }

            // Choosers from index i through 7 that received no signal are disabled and their
            // series cleared, so signals from an earlier trace do not linger.
            for (; i < 8; i++)
            {
                m_signalChoosers[i].SignalEnabled = false;
                m_signalSeries[m_signalChoosers[i]] = null;
            }

            // Lets the user drag a selection along X in every chart area.
            foreach (var ar in chart1.ChartAreas)
            {
                ar.CursorX.IsUserSelectionEnabled = true;
                ar.CursorX.IsUserSelectionEnabled = true;
            }

            // Annotations 1 and 2 are bound to the first area's X axis. AnnotationPositionChanging
            // is then called directly with null arguments, so it runs as if an annotation had just
            // moved.
            chart1.Annotations[1].AxisX = chart1.ChartAreas[0].AxisX;
            chart1.Annotations[2].AxisX = chart1.ChartAreas[0].AxisX;
            AnnotationPositionChanging(null, null);

            // Resets the zoom factor and its fields before the trigger marker is placed.
            this.SetZoom(1.0);
            this.UpdateZoomFields();

            chart1.Annotations[0].AxisX = chart1.ChartAreas[0].AxisX;
            // Annotation 0 marks the trigger sample. A negative index means that no trigger point
            // exists, so the marker is parked at 0 and hidden.
            if (data.TriggerPointIndex >= 0)
            {
                chart1.Annotations[0].X = (double)(data.TriggerPointIndex);
                chart1.Annotations[0].Visible = true;
            }
            else
            {
                chart1.Annotations[0].X = 0.0;
                chart1.Annotations[0].Visible = false;
            }

            // If the first area is zoomed, the zoom is reset on every area so that all areas show
            // the full range.
            if (this.chart1.ChartAreas.Count > 0 && this.chart1.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                foreach (var ar in this.chart1.ChartAreas)
                {
                    ar.AxisX.ScaleView.ZoomReset();
                }
            }

            if (rescale)
                RoundScalings(zeroInMid, alignSignals);

            // Choosers are notified only after the chart and its scalings are complete.
            foreach (var chooser in m_signalChoosers)
            {
                chooser.OnVisualizationFinished();
            }
        }

        /// <summary>
        /// Maps each device picked in a drop-down with an enabled chooser to the distinct signals
        /// selected for it. A device is added even when its chooser has no signal, so it may map to
        /// an empty list. Two enabled choosers on device A with the same signal s give A: [s].
        /// </summary>
        private Dictionary<Device, List<SignalDescriptor>> ActiveDevices
        {
            get
            {
                Dictionary<Device, List<SignalDescriptor>> activeDevices = new Dictionary<Device, List<SignalDescriptor>>();
                foreach (KeyValuePair<DeviceDropDown, SignalChooser> pair in m_deviceDropDowns)
                {
                    if (pair.Value.SignalEnabled)
                    {
                        if (!activeDevices.ContainsKey(pair.Key.SelectedDevice))
                        {
                            activeDevices.Add(pair.Key.SelectedDevice, new List<SignalDescriptor>());
                        }

                        if (pair.Value.SelectedSignal != null && !activeDevices[pair.Key.SelectedDevice].Contains(pair.Value.SelectedSignal))
                        {
                            activeDevices[pair.Key.SelectedDevice].Add(pair.Value.SelectedSignal);
                        }
                    }
                }

                return activeDevices;
            }
        }

        /// <summary>
        /// Applies the form's settings to each device's trace controller. A device counts as
        /// trigger leader only in single-event mode and only if it is the selected trigger device.
        /// The loop stops at the first false result or exception and returns false; devices handled
        /// before that keep their new settings.
        /// </summary>
        private bool SetTraceSettings(Dictionary<Device, List<SignalDescriptor>> devices)
        {
            foreach (KeyValuePair<Device, List<SignalDescriptor>> pair in devices)
            {
                bool triggerLeader = this.TriggeringEnabled && this.TriggeringSingleEvent && this.ddTrigDevice.SelectedDevice == pair.Key;

                TraceControl traceControl = TraceControl.GetTraceControl(pair.Key);
                try
                {
                    if (!ConfigureTraceSettings(traceControl, triggerLeader))
                        return false;
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets or sets whether triggering is enabled for the trace (only for visualization).
        /// </summary>
        private bool TriggeringEnabled
        {
            // Tab 0 means no triggering. The setter only acts when given false, by switching back
            // to tab 0.
            get { return this.tabCtrlTriggering.SelectedIndex != 0; }
            set { if (!value) this.tabCtrlTriggering.SelectedIndex = 0; }
        }

        /// <summary>
        /// Gets or sets whether triggering should be performed separately for each device, or have a leader device.
        /// This property only makes sense when triggering is enabled for the trace (see <see cref="MultiDeviceScope.TriggeringEnabled"/>).
        /// </summary>
        private bool TriggeringSeparately
        {
            // Tab 1 means each device triggers on its own; the setter only acts when given true.
            get { return this.tabCtrlTriggering.SelectedIndex == 1; }
            set { if (value) this.tabCtrlTriggering.SelectedIndex = 1; }
        }

        /// <summary>
        /// Gets or sets whether the sensors triggering is enabled for the trace (only for visualization).
        /// This property only makes sense when triggering is enabled for the trace (see <see cref="MultiDeviceScope.TriggeringEnabled"/>)
        /// and you want to do "leader and followers" triggering (see <see cref="MultiDeviceScope.TriggeringSeparately"/>).
        /// </summary>
        private bool TriggeringSingleEvent
        {
            // Tab 2 means leader and followers; the setter only acts when given true.
            get { return this.tabCtrlTriggering.SelectedIndex == 2; }
            set { if (value) this.tabCtrlTriggering.SelectedIndex = 2; }
        }

        /// <summary>
        /// Falls back to RealTime whenever neither the 1 ms nor the 10 ms button is checked.
        /// </summary>
        private TaskLevel TaskLevel
        {
            get
            {
                if (this.rb_1ms.Checked)
                    return TaskLevel.Fast;
                else if (rb_10ms.Checked)
                    return TaskLevel.SlowTask;
                else
                    return TaskLevel.RealTime;
            }
        }

        /// <summary>
        /// The numeric control's decimal value is cast to ushort, which drops any fractional part.
        /// </summary>
        private ushort Prescaler
        {
            get
            {
                return (ushort)this.nu_subSampling.Value;
            }
        }

        private ushort SampleCount
        {
            get
            {
                return (ushort)this.nu_sampleCount.Value;
            }
        }

        /// <summary>
        /// Writes sample count, prescaler, task level, trigger and signal list into the
        /// controller's settings. It returns false only when the user cancels at the
        /// missing-trigger-signal prompt.
        /// </summary>
        private bool ConfigureTraceSettings(TraceControl traceControl, bool triggerLeader)
        {
            traceControl.TraceSettings.SampleCount = (ushort)this.nu_sampleCount.Value;
            traceControl.TraceSettings.Prescaler = (ushort)this.nu_subSampling.Value;

            // If none of the three buttons is checked, the controller's TaskLevel is left as it
            // was, unlike the TaskLevel property, which falls back to RealTime.
            if (this.rb_1ms.Checked)
                traceControl.TraceSettings.TaskLevel = TaskLevel.Fast;
            else if (this.rb_10ms.Checked)
                traceControl.TraceSettings.TaskLevel = TaskLevel.SlowTask;
            else if (this.rb_125us.Checked)
                traceControl.TraceSettings.TaskLevel = TaskLevel.RealTime;

            if (this.TriggeringEnabled)
            {
                bool triggerOK = false;
                SignalDescriptor triggerSignal = null;
                double level = 0.0;
                decimal preTrigger = 0.0m;
                TriggerSlope slope = TriggerSlope.Falling;

                // In separate mode every device uses the same separate trigger controls. In leader
                // mode only the leader is triggered, and followers have triggering turned off.
                if (this.TriggeringSeparately)
                {
                    triggerOK = true;
                    triggerSignal = this.cb_triggerSignalSeparate.SelectedItem as SignalDescriptor;
                    level = (double)this.nu_triggerLevelSeparate.Value;
                    // The pre-trigger control holds a percentage, which becomes a fraction here;
                    // 25 gives 0.25.
                    preTrigger = this.cmb_pretriggerSeparate.Value / 100.0m;
                    slope = this.m_slopeSeparate;
                }
                else
                {
                    if (triggerLeader)
                    {
                        triggerOK = true;
                        triggerSignal = this.cb_triggerSignalSingle.SelectedItem as SignalDescriptor;
                        level = (double)this.nu_triggerLevelSingle.Value;
                        preTrigger = this.cmb_pretriggerSingle.Value / 100.0m;
                        slope = this.m_slopeSingle;
                    }
                    else
                    {
                        triggerOK = false;
                        traceControl.TraceSettings.TriggeringEnabled = false;
                    }
                }

                if (triggerOK)
                {
                    if (triggerSignal != null)
                    {
                        traceControl.TraceSettings.TriggeringEnabled = true;
                        traceControl.TraceSettings.TriggerVarId = triggerSignal.SignalId;
                        // The level is entered in scaled units and divided by the signal's
                        // multiplier to get the raw trigger value. For example, 5.0 with a
                        // multiplier of 0.01 gives 500.
                        double multi = triggerSignal.GetMultiplier(traceControl.ScalingInfo);
                        double value = level / multi;

                        traceControl.TraceSettings.TriggerLevel = value;
                        // The fraction times the sample count, truncated: 0.25 × 1000 gives 250,
                        // and 0.333 × 100 gives 33.
                        traceControl.TraceSettings.PreTriggerCount = (ushort)(preTrigger * traceControl.TraceSettings.SampleCount);
                        traceControl.TraceSettings.TriggerSlope = slope;
                    }
                    else
                    {
                        string message = "Although triggering was enabled, no trigger signal has been chosen for the trace. Click OK to proceed with the trace without triggering or Cancel to abort the trace and configure the trace signal";
                        string title = "Trace settings";

                        // OK also switches the form to tab 0. Later devices in the same
                        // SetTraceSettings loop then see triggering disabled and are not asked
                        // again.
                        if (MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                        {
                            traceControl.TraceSettings.TriggeringEnabled = false;
                            this.TriggeringEnabled = false;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                traceControl.TraceSettings.TriggeringEnabled = false;
            }

            // The signal list is rebuilt from scratch out of the enabled choosers that belong to
            // this controller's device.
            traceControl.TraceSettings.RemoveAllSignalDescriptors();
            foreach (SignalChooser chooser in m_signalChoosers)
            {
                if (chooser.SignalEnabled && chooser.Device == traceControl.Device)
                {
                    traceControl.TraceSettings.AddSignalDescriptor(chooser.SelectedSignal);
                }
            }

            return true;
        }


        /// <summary>
        /// The setter always runs on the UI thread and posts itself there when called from
        /// elsewhere, so a call from a worker takes effect later. true clears the collected values,
        /// timestamps and errors, resets the progress flags and swaps the buttons. false re-enables
        /// Run.
        /// </summary>
        public bool TraceRunning
        {
            get
            {
                return this.m_traceRunning;
            }
            private set
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        this.TraceRunning = value;
                    }));
                    return;
                }

                this.m_traceRunning = value;

                if (value)
                {
                    m_obtainedValues.Clear();
                    m_obtainedTimestamps.Clear();
                    m_returnedErrors.Clear();
                    m_cancelTrace = false;
                    m_configurationComplete = false;
                    m_initComplete = false;

                    this.btn_run.Enabled = false;
                    this.btn_stop.Enabled = true;
                }
                else
                {
                    this.btn_run.Enabled = true;
                    this.btn_stop.Enabled = false;

                    // Sends a zero-valued event on the progress multiplexer through
                    // OnValueUpdated, so the display starts over.
                    OnValueUpdated(this, new ODEventArgs<int>(new ODMultiplexer(0x5000, 1), 0, 0, 0, false, false));
                }
            }
        }

        /// <summary>
        /// Configures the trace on each of the given devices.
        /// The first failing device stops the configuration and its error is recorded.
        /// </summary>
        private bool ConfigureTrace(Dictionary<Device, List<SignalDescriptor>> devices)
        {
            // With an empty dictionary res stays Success, so the method returns true and marks
            // configuration complete.
            TraceResult res = TraceResult.Success;
            foreach (var pair in devices)
            {
                Device device = pair.Key;
                res = TraceControl.GetTraceControl(device).ConfigureTrace();

                if (res != TraceResult.Success)
                {
                    // The lock is needed because download threads write m_returnedErrors too. A
                    // repeated device keeps only its latest error.
                    lock (m_traceSyncLock)
                    {
                        if (m_returnedErrors.ContainsKey(device))
                        {
                            m_returnedErrors[device] = res;
                        }
                        else
                        {
                            m_returnedErrors.Add(device, res);
                        }
                    }

                    break;
                }
            }

            this.m_configurationComplete = res == TraceResult.Success;
            return res == TraceResult.Success;
        }

        /// <summary>
        /// In the background, optionally configures and then starts the trace on the given devices,
        /// after which the trace data of each device is downloaded. Errors are recorded per device.
        /// </summary>
        private void StartTrace(Dictionary<Device, List<SignalDescriptor>> devices, bool configure)
        {
            // The device dictionary is passed as the work item's state and cast back from o.
            // Configuration, then start, each stop at the first failing device and record its
            // error.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                if (configure)
                {
                    TraceResult res = TraceResult.Success;

                    Dictionary<Device, List<SignalDescriptor>> dev = (o as Dictionary<Device, List<SignalDescriptor>>);

                    foreach (Device device in dev.Select(x => x.Key))
                    {
                        res = TraceControl.GetTraceControl(device).ConfigureTrace();

                        if (res != TraceResult.Success)
                        {
                            lock (m_traceSyncLock)
                            {
                                if (m_returnedErrors.ContainsKey(device))
                                {
                                    m_returnedErrors[device] = res;
                                }
                                else
                                {
                                    m_returnedErrors.Add(device, res);
                                }
                            }

                            break;
                        }
                    }

                    // After a configuration failure nothing is started and m_initComplete stays
                    // false, so AwaitTrigger waits until its budget runs out or the trace is
                    // cancelled.
                    if (res != TraceResult.Success)
                        return;

                    this.m_configurationComplete = true;
                }

                Dictionary<Device, List<SignalDescriptor>> devices1 = (o as Dictionary<Device, List<SignalDescriptor>>);

                TraceResult result = TraceResult.Success;
                foreach (Device device in devices1.Select(x => x.Key))
                {
                    result = TraceControl.GetTraceControl(device).StartTrace();
                    if (result != TraceResult.Success)
                    {
                        lock (m_traceSyncLock)
                        {
                            if (m_returnedErrors.ContainsKey(device))
                            {
                                m_returnedErrors[device] = result;
                            }
                            else
                            {
                                m_returnedErrors.Add(device, result);
                            }
                        }

                        break;
                    }
                }

                if (result != TraceResult.Success)
                    return;

                // Set only after every device has started. The first loop in AwaitTrigger waits
                // for this flag.
                m_initComplete = true;

                // Each device gets its own pool item for the download, with the device passed as
                // state.
                foreach (var pair in devices1)
                {
                    ThreadPool.QueueUserWorkItem((dev) =>
                    {
                        try
                        {
                            OnValueUpdated<ushort>(null, new ODEventArgs<ushort>(new ODMultiplexer(0x5000, 1), 0, 0, 0, false, false));

                            // start download
                            while (true)
                            {
                                lock (m_dlSyncLock)
                                {
                                    if (m_currentDownloadOperations < 2)
                                        break;
                                }
                                Thread.Sleep(1);
                            }
                            lock (m_dlSyncLock)
                            {
                                m_currentDownloadOperations++;
                            }
                            Device device = dev as Device;
                            TraceData data;

                            // Data is stored only on Success; any other result is recorded as that
                            // device's error.
                            TraceResult pollResult = TraceControl.GetTraceControl(device).PollForTraceData(out data);
                            if (pollResult == TraceResult.Success)
                            {
                                lock (m_traceSyncLock)
                                {
                                    // Each device gets one inner dictionary. Polling again for the
                                    // same signal replaces its array rather than appending to it.
                                    if (!m_obtainedValues.ContainsKey(device))
                                        m_obtainedValues.Add(device, new Dictionary<SignalDescriptor, double[]>());

                                    foreach (KeyValuePair<SignalDescriptor, double[]> pair3 in data.ScaledValues[data.SelectedTrace])
                                    {
                                        if (!m_obtainedValues[device].ContainsKey(pair3.Key))
                                        {
                                            m_obtainedValues[device].Add(pair3.Key, pair3.Value);
                                        }
                                        else
                                        {
                                            m_obtainedValues[device][pair3.Key] = pair3.Value;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                lock (m_traceSyncLock)
                                {
                                    if (m_returnedErrors.ContainsKey(device))
                                    {
                                        m_returnedErrors[device] = pollResult;
                                    }
                                    else
                                    {
                                        m_returnedErrors.Add(device, pollResult);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The counter is decremented in finally, so a failed download still
                            // releases its place.
                            lock (m_dlSyncLock)
                            {
                                m_currentDownloadOperations--;
                            }
                        }
                    }, pair.Key);
                }
            }, devices);
        }

        /// <summary>
        /// Waits in two phases that share one budget of one-millisecond sleeps: first until all
        /// devices have started, then until the trigger fires. For example, if the start takes 300
        /// loops, 119700 of a 120000 budget remain for the trigger. Cancelling ends either phase.
        /// </summary>
        private bool AwaitTrigger(TraceControl trc, int timeout)
        {
            int msElapsed = 0;
            while (!m_initComplete && !m_cancelTrace && msElapsed < timeout)
            {
                msElapsed++;
                Thread.Sleep(1);
            }

            // HasTriggered is read once per loop; the method returns true as soon as it is set.
            while (msElapsed < timeout && !m_cancelTrace)
            {
                if (trc.TraceSettings.HasTriggered)
                    return true;

                msElapsed++;
                Thread.Sleep(1);
            }

            return false;
        }
        #endregion
    }
}
