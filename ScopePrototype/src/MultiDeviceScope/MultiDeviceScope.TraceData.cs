/*
 * Waits for multi-device trace results, merges them into one TraceData, shows marker readouts and
 * per-device status, and saves or loads traces as files. The shared store is m_obtainedValues,
 * keyed by device and then by signal. AwaitTraces polls it under m_traceSyncLock, AggregateData
 * reads it in enabled-chooser order, UpdateMarkerValues and the Y-axis handlers index into it, and
 * OpenFile rebuilds it from a file. The stop button sets m_cancelTrace, which the wait loop polls.
 * When m_timeSync is on, sample offsets from trigger timestamps shift each signal's marker index,
 * and they must follow ActiveChoosers order.
 */
using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Dorrevia.Toolbox.ScopePrototype;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using System.Linq;
using System.Diagnostics;

namespace Dorrevia.Toolbox.MultiDeviceScope
{
    public partial class MultiDeviceScope : ScopeSubtoolBase, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Blocks the caller and polls every 50 ms. It stops when all expected results are stored,
        /// an error is recorded, the trace is canceled, or the counted time reaches timeout. It
        /// returns true only when the results are complete. The first device in devices supplies
        /// the settings that size the grace period for all devices.
        /// </summary>
        private bool AwaitTraces(Dictionary<Device, List<SignalDescriptor>> devices, bool triggerFollowers, int timeout)
        {
            var tc = TraceControl.GetTraceControl(devices.ElementAt(0).Key);
            // With no trace control for the first device there are no settings to size the wait,
            // so it fails at once.
            if (tc == null)
            {
                return false;
            }

            TaskLevel traceTaskLevel = tc.TraceSettings.TaskLevel;
            double factor;
            switch (traceTaskLevel)
            {
                case TaskLevel.Fast:
                    factor = 0.25;
                    break;
                case TaskLevel.RealTime:
                    factor = 0.125;
                    break;
                default:
                    factor = 0.5;
                    break;
            }

            // dur starts negative so the acquisition itself isn't counted against timeout.
            // Example: Fast level, SampleCount 1000 and Prescaler 2 give dur = -(0.25 * 1000 * 2)
            // = -500, so a timeout of 2000 allows 2500 ms of counted time. Higher task levels use
            // a smaller factor and get a shorter grace period.
            int dur = (int)(-1 * factor * tc.TraceSettings.SampleCount * tc.TraceSettings.Prescaler);
            int sleptFor = 50;
            bool errorDetected = false;
            String errorString = String.Empty;
            // A break inside the lock leaves this while loop and releases the lock on the way out.
            while (dur < timeout && !m_cancelTrace)
            {
                lock (m_traceSyncLock)
                {
                    // Errors are checked before results, so the first recorded error ends the wait
                    // even if all data has already arrived.
                    if (m_returnedErrors.Count > 0)
                    {
                        errorDetected = true;
                        var error = m_returnedErrors.ElementAt(0);
                        errorString = String.Format("{0} returned the following error when running the trace: {1}", error.Key, error.Value);
                        break;
                    }
                    
                    if (triggerFollowers)
                    {
                        // With followers triggered, one more entry than the number of devices is
                        // expected; otherwise one entry per device. Example: two devices with
                        // followers need three entries.
                        if (m_obtainedValues.Count == (devices.Count + 1))
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (m_obtainedValues.Count == (devices.Count))
                        {
                            break;
                        }
                    }
                }
                // Time is counted only once configuration and initialization are both complete.
                // Until then the loop keeps waiting until results, an error or a cancel end it.
                if (m_configurationComplete && m_initComplete)
                {
                    dur += sleptFor;
                }
                Thread.Sleep(sleptFor);
            }
            // Leaving the loop below timeout means a break or a cancel. The error is checked
            // before the cancel, so an error recorded during a canceled run is logged as an error
            // and not as a cancel.
            if (dur < timeout)
            {
                if (errorDetected)
                {
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.MediumLevel, errorString);
                    return false;
                }
                if (m_cancelTrace)
                {
                    StandardOutput.WriteLine(LoggingLevel.Verbose, "The trace was canceled by the user");
                    return false;
                }
                StandardOutput.WriteLine(LoggingLevel.Verbose, "Multi-device trace took {0} milliseconds.", new object[] { dur });
                return true;
            }
            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.MediumLevel, "Trace timed out.");
            return false;
        }

        /// <summary>
        /// Builds one TraceData from the stored per-device values of the enabled choosers. It
        /// returns an empty TraceData when no chooser is enabled.
        /// </summary>
        private TraceData AggregateData()
        {
            TraceData ret = new TraceData();
            List<SignalChooser> m_activeSignalChoosers = ActiveChoosers;
            if (m_activeSignalChoosers.Count == 0)
            {
                return ret;
            }
            List<double[]> values = new List<double[]>();
            List<long> timestamps = new List<long>();
            // Only choosers whose device and signal both have stored values contribute, which
            // keeps values and timestamps index-aligned. A device without trigger timestamp
            // support contributes 0.
            foreach (SignalChooser sc in m_activeSignalChoosers)
            {
                if (m_obtainedValues.ContainsKey(sc.Device) && m_obtainedValues[sc.Device].ContainsKey(sc.SelectedSignal))
                {
                    TraceControl devicetc = TraceControl.GetTraceControl(sc.Device);
                    double[] val = m_obtainedValues[sc.Device][sc.SelectedSignal];
                    values.Add(val);
                    if (devicetc.SupportsTriggerTimestamp)
                    {
                        timestamps.Add(devicetc.GetTriggerTimestamp());
                    }
                    else
                    {
                        timestamps.Add(0);
                    }
                }
            }

            // The first active chooser's device supplies a copy of its settings as a template. Its
            // signal list is replaced by each active chooser's signal, tagged with that chooser's
            // device, so every descriptor carries its owning device.
            TraceSettings settings = TraceControl.GetTraceControl(m_activeSignalChoosers[0].Device).TraceSettings.Copy();
            settings.RemoveAllSignalDescriptors();
            foreach (var element in m_activeSignalChoosers)
            {
                element.SelectedSignal.Tag = element.Device;
                settings.AddSignalDescriptor(element.SelectedSignal);
            }
            // An exception from AddTrace or from the timestamp assignment is discarded, and ret is
            // returned as far as it was filled.
            try
            {
                ret.AddTrace(settings, values, 0);
                ret.TimeStamps = timestamps.ToArray();
            }
            catch
            {

            }

            return ret;
        }

        /// <summary>
        /// Removing a newly created delegate works because delegate equality compares target and
        /// method, so the handlers added for this form are detached.
        /// </summary>
        private void MultiDeviceScope_FormClosed(object sender, FormClosedEventArgs e)
        {
            DeviceManager.Instance.DeviceAdded -= new DeviceManager.DeviceAddedEventHandler(Instance_DeviceListChanged);
            DeviceManager.Instance.DeviceRemoved -= new DeviceManager.DeviceRemovedEventHandler(Instance_DeviceListChanged);
        }

        /// <summary>
        /// Builds a new list on each read, in the fixed order 1 to 8, holding only enabled
        /// choosers. This order sets the indices of AggregateData's values and of the alignment
        /// offsets used in UpdateMarkerValues.
        /// </summary>
        private List<SignalChooser> ActiveChoosers
        {
            get
            {
                List<SignalChooser> activeChoosers = new List<SignalChooser>();
                if (signalChooser1.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser1);
                }
                if (signalChooser2.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser2);
                }
                if (signalChooser3.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser3);
                }
                if (signalChooser4.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser4);
                }
                if (signalChooser5.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser5);
                }
                if (signalChooser6.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser6);
                }
                if (signalChooser7.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser7);
                }
                if (signalChooser8.SignalEnabled)
                {
                    activeChoosers.Add(signalChooser8);
                }
                return activeChoosers;
            }
        }

        private void btn_stop_Click(object sender, EventArgs e)
        {
            // The flag is set first so AwaitTraces stops polling, whatever the devices reply.
            m_cancelTrace = true;
            foreach (SignalChooser sc in ActiveChoosers)
            {
                // Cancellation runs on the thread pool so device calls don't hold the UI thread. A
                // device shared by several choosers gets one CancelTrace per chooser, and any
                // exception is dropped.
                ThreadPool.QueueUserWorkItem((o) =>
                 {
                     try
                     {
                         TraceControl.GetTraceControl((o as Device)).CancelTrace();
                     }
                     catch (Exception)
                     {

                     }
                 }, sc.Device);
            }
        }

        /// <summary>
        /// Annotations 3 and 4 are horizontal lines and only refresh their tooltips. Annotations 1
        /// and 2 are the vertical markers that drive the readouts. A null e skips both filters and
        /// recomputes the markers.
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

            if (e != null && e.Annotation != chart1.Annotations[1] && e.Annotation != chart1.Annotations[2])
            {
                return;
            }

            if (ActiveDevices.Count == 0)
            {
                return;
            }

            // The aggregate is rebuilt from the stored values on each call. Nothing is updated
            // when its selected trace holds no signals.
            TraceData aggregateData = AggregateData();
            if (aggregateData.ScaledValues[aggregateData.SelectedTrace].Count == 0)
            {
                return;
            }

            tb_markerDelta.Focus();

            int samplingInterval = TraceControl.GetTraceControl(ActiveDevices.ElementAt(0).Key).GetSamplingRateForTaskLevel(TaskLevel);
            int[] units;
            // Timestamps loaded from a file (m_obtainedTimestamps) are used ahead of the connected
            // devices' trigger timestamps. units receives the sample offsets used to shift each
            // signal.
            if (m_obtainedTimestamps.Count > 0)
            {
                TraceControl.AlignSamplesAbsolute(m_obtainedTimestamps.ToArray(), samplingInterval * Prescaler, out units);
            }
            else
            {
                TraceControl.AlignSamplesAbsolute(aggregateData.TimeStamps, samplingInterval * Prescaler, out units);
            }

            // With time sync on, the x axis grows by the largest offset so the most-shifted signal
            // still fits. Example: SampleCount 1000 with offsets {0, 40} gives 1040.
            int graphXAxisMax = m_timeSync ? SampleCount + units.Max() : SampleCount;

            int fI;
            int sI;
            int firstAux;
            int secondAux;
            GetAuxLinesX(graphXAxisMax, out fI, out sI, out firstAux, out secondAux);
            // Marker boxes show the sample index times Prescaler, and the smaller index always
            // goes to the first box. Example: fI 30, sI 10 and Prescaler 2 set the first box to 20
            // and the second to 60.
            double samplingTime = Prescaler;


            if (fI != -1 && sI != -1)
            {
                nu_firstMarker.Maximum = (decimal)(graphXAxisMax * samplingTime);
                nu_secondMarker.Maximum = (decimal)(graphXAxisMax * samplingTime);

                nu_firstMarker.Tag = 1;
                nu_secondMarker.Tag = 1;
                if (fI > sI)
                {
                    nu_firstMarker.Value = (decimal)(sI * samplingTime);
                    nu_secondMarker.Value = (decimal)(fI * samplingTime);
                }
                else
                {
                    nu_firstMarker.Value = (decimal)(fI * samplingTime);
                    nu_secondMarker.Value = (decimal)(sI * samplingTime);
                }
                nu_firstMarker.Tag = 0;
                nu_secondMarker.Tag = 0;
                double delta = Math.Abs(sI - fI);
                int samplingRateForTaskLevel = TraceControl.GetTraceControl(this.Device)
                                                           .GetSamplingRateForTaskLevel(TaskLevel);
                // Example: 100 samples apart, prescaler 2, rate value 500 gives 100 * 0.5 * 2 =
                // 100ms.
                delta *= samplingRateForTaskLevel / 1000.0;
                delta *= Prescaler;
                tb_markerDelta.Text = delta.ToString() + "ms";
            }

            // Markers dragged outside the axis are clamped into the range 0 to graphXAxisMax.
            if (chart1.Annotations[1].X < 0)
            {
                chart1.Annotations[1].X = 0;
            }

            if (chart1.Annotations[2].X < 0)
            {
                chart1.Annotations[2].X = 0;
            }

            if (chart1.Annotations[1].X > graphXAxisMax)
            {
                chart1.Annotations[1].X = graphXAxisMax;
            }

            if (chart1.Annotations[2].X > graphXAxisMax)
            {
                chart1.Annotations[2].X = graphXAxisMax ;
            }
            
            // UpdateMarkerValues returns early when either index is -1, so the readouts then keep
            // their previous values.
            UpdateMarkerValues(fI, sI, units);
        }


        /// <summary>
        /// Offsets are indexed by the position among the enabled choosers, and must follow the
        /// same order.
        /// </summary>
        private void UpdateMarkerValues(int firstI, int secondI ,int [] offsets)
        {
            // -1 from GetAuxLinesX means a marker index is not available, so no values are read.
            if (firstI == -1 || secondI == -1)
            {
                return;
            }
            // Counts the enabled choosers passed so far, so it matches offsets built in
            // ActiveChoosers order. It advances at the bottom of the loop body for an enabled
            // chooser.
            int SignalChooserIndex = 0;
            foreach (SignalChooser sc in this.m_signalChoosers)
            {
                if (sc.ShowSeries)
                {
                    try
                    {
                        var series = m_signalSeries[sc];

                        if (series == null)
                        {
                            continue;
                        }

                        SignalDescriptor sd = sc.SelectedSignal;

                        var devicetc = TraceControl.GetTraceControl(sc.Device);

                        double first;
                        double second;
                        int fI;
                        int sI;
                        // With time sync, each signal's own sample index is the marker index minus
                        // that signal's offset. Example: a marker at 120 with offset 20 reads
                        // element 100 of the signal's array.
                        if (m_timeSync)
                        {
                            fI = firstI - offsets[SignalChooserIndex];
                            sI = secondI - offsets[SignalChooserIndex];
                        }
                        else
                        {
                            fI = firstI;
                            sI = secondI;
                        }

                        // Values are looked up through the device selected in the dropdown paired
                        // with the chooser's 1-based SignalIndex, not through sc.Device.
                        var device = m_deviceDropDowns.ElementAt(sc.SignalIndex - 1).Key.SelectedDevice;
                        // An index outside the stored array yields NaN instead of throwing, so a
                        // shifted marker past a signal's end shows no value.
                        if (fI >= 0 && fI < m_obtainedValues[device][sd].Length)
                        {
                            try
                            {
                                first = m_obtainedValues[device][sd][fI];
                            }
                            catch
                            {
                                first = double.NaN;
                            }
                        }
                        else
                        {
                            first = double.NaN;
                        }

                        if (sI >= 0 && sI < m_obtainedValues[device][sd].Length)
                        {
                            try
                            {
                                second = m_obtainedValues[device][sd][sI];
                            }
                            catch
                            {
                                second = double.NaN;
                            }
                        }
                        else
                        {
                            second = double.NaN;
                        }

                        // X1 always gets the value at the smaller marker index, which matches the
                        // ordering of the marker boxes.
                        if (firstI > secondI)
                        {
                            sc.X1 = second;
                            sc.X2 = first;
                        }
                        else
                        {
                            sc.X1 = first;
                            sc.X2 = second;
                        }

                        
                        sc.ValueDiffs = this.cb_valDiffs.Checked;
                    }
                    catch (Exception)
                    {
                    }
                }
                if (sc.SignalEnabled)
                {
                    ++SignalChooserIndex;
                }
            }
        }
        /// <summary>
        /// Applies a new Y scale to one chooser and keeps its current offset. It does nothing while
        /// visualization is suspended, when the sender is not a chooser, when the dropdown lookup
        /// throws, or when no values are stored for that device and signal.
        /// </summary>
        protected override void sc_YAxisScaleChanged(object sender, double factor)
        {
            if (SuspendVisualization)
            {
                return;
            }

            var sc = sender as SignalChooser;
            if (sc == null)
            {
                return;
            }

            Device device = null;
            try
            {
                device = m_deviceDropDowns.ElementAt(sc.SignalIndex - 1).Key.SelectedDevice;
            }
            catch
            {
                return;
            }

            if(!m_obtainedValues.ContainsKey(device) || !m_obtainedValues[device].ContainsKey(sc.SelectedSignal))
            {
                return;
            }

            // The descriptor is tagged with its device before rescaling, in the same way as in
            // AggregateData.
            sc.SelectedSignal.Tag = (object)sc.Device;
            this.UpdateScale(sc, factor, sc.YAxisOffset);
        }


        /// <summary>
        /// Mirrors sc_YAxisScaleChanged, except that the factor argument holds the new offset and
        /// the chooser's current YAxisFactor is kept.
        /// </summary>
        protected override void sc_YAxisOffsetChanged(object sender, double factor)
        {

            if (SuspendVisualization)
            {
                return;
            }

            var sc = sender as SignalChooser;
            if (sc == null)
            {
                return;
            }

            Device device = null;
            try
            {
                device = m_deviceDropDowns.ElementAt(sc.SignalIndex - 1).Key.SelectedDevice;
            }
            catch
            {
                return;
            }

            if (!m_obtainedValues.ContainsKey(device) || !m_obtainedValues[device].ContainsKey(sc.SelectedSignal))
            {
                return;
            }

            sc.SelectedSignal.Tag = (object)sc.Device;
            this.UpdateScale(sc, sc.YAxisFactor, factor);
        }


        protected override void UpdateScale(SignalChooser sc, double scale, double offset)
        {
            // Each rescale rebuilds the aggregate from the stored values before it is handed to
            // the base overload.
            this.UpdateScale(sc, AggregateData(), scale, offset);
        }

        /// <summary>
        /// Reacts only to the one object-dictionary entry at index 20480, subindex 1, and refreshes
        /// the status text of every active device.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (e.Multiplexer.Index == 20480 && e.Multiplexer.Subindex == 1)
            {
                List<Device> activeDevices = null;
                // Invoke waits for completion, so the device list is copied on the UI thread
                // before this thread loops over it.
                this.Invoke(new MethodInvoker(
                    () => 
                    {
                        activeDevices = new List<Device>(this.ActiveDevices.Keys);
                    }
                ));

                foreach (Device device in activeDevices)
                {
                    TraceControl tc = TraceControl.GetTraceControl(device);

                    // A device's status boxes are the TextBoxes held in the Tag of its enabled
                    // choosers.
                    List<TextBox> statusBoxes = new List<TextBox>(this.m_signalChoosers.Where((sc) => { return sc.Device == device && sc.SignalEnabled; }).Select((sc) => { return sc.Tag as TextBox; }));

                    // Statuses are checked in priority order. Not running shows ready, and not
                    // configured shows "Configuring". Configured but not initialized shows
                    // "Initializing". Once initialized, data ready wins over triggered, and
                    // triggered wins over acquiring.
                    if (this.TraceRunning)
                    {
                        if (this.m_configurationComplete)
                        {
                            if (this.m_initComplete)
                            {
                                if (tc.TraceSettings.DataReady)
                                {
                                    // BeginInvoke queues the update without waiting. statusBoxes
                                    // is declared inside the loop, so each queued update writes
                                    // only to its own device's boxes.
                                    this.BeginInvoke(new MethodInvoker(() =>
                                    {
                                        foreach (TextBox tb in statusBoxes)
                                        {
                                            tb.Text = "Downloading";
                                        }
                                    }));
                                    continue;
                                }

                                if (tc.TraceSettings.TriggeringEnabled && tc.TraceSettings.HasTriggered)
                                {
                                    this.BeginInvoke(new MethodInvoker(() =>
                                    {
                                        foreach (TextBox tb in statusBoxes)
                                        {
                                            tb.Text = TRIGGERED_STRING;
                                        }
                                    }));
                                    continue;
                                }
                                if (tc.TraceSettings.Acquiring)
                                {
                                    this.BeginInvoke(new MethodInvoker(() =>
                                    {
                                        foreach (TextBox tb in statusBoxes)
                                        {
                                            tb.Text = WAITING_STRING;
                                        }
                                    }));
                                    continue;
                                }
                                // Initialized but not ready, not triggered and not acquiring: the
                                // boxes keep their current text.
                                continue;
                            }
                            this.BeginInvoke(new MethodInvoker(() => 
                            {
                                foreach (TextBox tb in statusBoxes)
                                {
                                    tb.Text = "Initializing";
                                }
                            }));
                            continue;
                        }
                        this.BeginInvoke(new MethodInvoker(() => 
                        {
                            foreach (TextBox tb in statusBoxes)
                            {
                                tb.Text = "Configuring";
                            }
                        }));
                        continue;
                    }
                    this.BeginInvoke(new MethodInvoker(() => 
                    {
                        foreach (TextBox tb in statusBoxes)
                        {
                            tb.Text = READY_STRING;
                        }
                    }));
                }
            }
        }

        private void saveToolStripButton1_ButtonClick(object sender, EventArgs e)
        {
            Dictionary<Device, List<SignalDescriptor>> devices = ActiveDevices;
            if (devices.Count == 0)
            {
                return;
            }

            TraceData data = AggregateData();

            if (data != null)
            {
                TraceSettings settings = TraceControl.GetTraceControl(devices.ElementAt(0).Key).TraceSettings.Copy();
                // ChannelCount is taken from the number of signals in the aggregate's selected
                // trace, replacing the first device's own count.
                settings.ChannelCount = (byte)(data.ScaledValues[data.SelectedTrace].Count);
                SaveTraceData(data, settings);
            }
        }

        /// <summary>
        /// Asks for a target file and writes the trace to it, then reports the outcome in a message
        /// box. Canceling the dialog writes nothing.
        /// </summary>
        private void SaveTraceData(TraceData data, TraceSettings traceSettings)
        {
            if (data == null)
            {
                return;
            }

            String caption = "Save trace data";

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "*.isdtrc|*.isdtrc|*.iwt|*.iwt";
            
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Success needs both steps: the trace XML is written first, then the UI settings
                // are appended to the same file. A failure in either step shows the same error
                // message.
                bool success = TraceIO.WriteXmlFile(dialog.FileName, traceSettings, data);
                String message = string.Empty;
                MessageBoxIcon icon = MessageBoxIcon.None;
                if (success)
                {
                    if (MultiDeviceScopeSettings.AppendSettings(this, ExtractTraceUiSettings(), dialog.FileName))
                    {
                        message = "Multi-device trace saved successfully";
                    }
                    else
                    {
                        message = "Error writing the trace data to disk.";
                        icon = MessageBoxIcon.Error;
                    }
                }
                else
                {
                    message = "Error writing the trace data to disk.";
                    icon = MessageBoxIcon.Error;
                }
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, icon);
            }
        }

        private void openToolStripButton1_Click(object sender, EventArgs e)
        {
            OpenFile();
        }

        public void OpenFile()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // Only .isdtrc is offered for opening, while saving also offers .iwt.
                ofd.Filter = "*.isdtrc|*.isdtrc";

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    this.OpenFile(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// Loads a trace file into the stores and the chart on the UI thread.
        /// </summary>
        public void OpenFile(String filename)
        {
            // From another thread, the load is queued to the UI thread, and this call returns
            // before it has happened.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    OpenFile(filename);
                }));
                return;
            }
            // All three stores are cleared first, so loading a file replaces any live or
            // previously loaded trace.
            m_obtainedValues.Clear();
            m_obtainedTimestamps.Clear();
            m_returnedErrors.Clear();

            Dictionary<uint, Byte> activeDevices;
            Dictionary<uint, String> deviceTypes;
            Dictionary<uint, UInt16> busAddresses;
            bool deviceReadingOk = TraceIO.GetDevicesFromIsdProj(filename, out activeDevices, out deviceTypes, out busAddresses);

            Dictionary<UInt32, Device> devices = null;
            devices = new Dictionary<UInt32, Device>();
            // When the device list can't be read or names at most one device, id 0 maps to this
            // form's Device. Otherwise the map passed to ReadXmlFile is empty.
            if (!deviceReadingOk || activeDevices.Count <= 1)
            {
                devices.Add(0, this.Device);
            }

            TraceData data;
            TraceSettings traceSettings;
            if (TraceIO.ReadXmlFile(filename, devices, out data, out traceSettings))
            {
                for (int i = 0; i < traceSettings.Signals.Count; i++)
                {
                    SignalDescriptor sd = traceSettings.Signals[i];
                    Device dev = sd.Tag as Device;
                    // Only signals whose Tag is a Device are stored. A repeated descriptor
                    // replaces the earlier entry.
                    if (dev != null)
                    {
                        if (!m_obtainedValues.ContainsKey(dev))
                        {
                            m_obtainedValues.Add(dev, new Dictionary<SignalDescriptor, double[]>());
                        }

                        if (m_obtainedValues[dev].ContainsKey(sd))
                        {
                            m_obtainedValues[dev].Remove(sd);
                        }

                        m_obtainedValues[dev].Add(sd, data.ScaledValues[data.SelectedTrace][sd]);
                        // The file's timestamps are appended once per stored signal. Example:
                        // three tagged signals append the array three times.
                        m_obtainedTimestamps.AddRange(data.TimeStamps);
                    }
                }
                // Settings are applied before drawing, and the UI settings that SaveTraceData
                // appended to the same file are restored afterwards.
                LoadTraceSettings(data, traceSettings);
                this.Visualize(data, true, true, true);
                LoadSettingsForTrace(filename);
                this.Text = (ScopeTitle + "  -  <" + Path.GetFileName(filename) + ">");

                return;
            }

            // Reached only when ReadXmlFile fails. The stores stay cleared and the chart is not
            // redrawn.
            ShowErrorForTraceFile("The file was not parsed successfully.");
        }
    }
}
