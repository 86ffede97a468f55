/*
 * A Windows Forms scope window that pairs each of eight device drop-downs with a signal chooser
 * and a status textbox, and records a trace across all the selected devices together. When a
 * device is picked, its TraceControl hands its signal descriptors to the paired chooser, either at
 * once or, if they are still loading, through a load handler that removes itself after it runs.
 * That handler also fills the trigger-signal combo with the signals every active device has in
 * common. Changes in a device's online state enable or disable Run and Stop after a short wait on
 * a pool thread. A run registers this form as an event listener on each device, starts the trace
 * and waits for it on a pool thread, then aggregates and shows the data on the UI thread; the
 * listeners are removed and the running flag is cleared in a finally block. Handlers that may be
 * raised off the UI thread post themselves back with BeginInvoke.
 */
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ScopePrototype;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Dorrevia.Toolbox;
using System.Threading;

namespace Dorrevia.Toolbox.MultiDeviceScope
{
    public partial class MultiDeviceScope : ScopeSubtoolBase, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Links each device drop-down to its signal chooser; filled in the constructor.
        /// ChangeSelection looks up the drop-down that raised the event, so any drop-down wired to
        /// it must be a key here, or the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<DeviceDropDown, SignalChooser> m_deviceDropDowns = new Dictionary<DeviceDropDown, SignalChooser>();
        private List<TextBox> m_statusTextboxes = new List<TextBox>();

        /// <summary>
        /// The volatile flags are shared between thread-pool callbacks and the UI thread; volatile
        /// makes a write on one thread visible to reads on another without taking a lock.
        /// </summary>
        private volatile bool m_traceRunning = false;
        private object m_traceSyncLock = new object();

        /// <summary>
        /// Samples are keyed first by device, then by signal descriptor, with one double array per
        /// signal.
        /// </summary>
        private Dictionary<Device, Dictionary<SignalDescriptor, double[]>> m_obtainedValues = new Dictionary<Device, Dictionary<SignalDescriptor, double[]>>();
        private List<long> m_obtainedTimestamps = new List<long>();
        /// <summary>
        /// Holds one TraceResult per device.
        /// </summary>
        private Dictionary<Device, TraceResult> m_returnedErrors = new Dictionary<Device, TraceResult>();
        private object m_dlSyncLock = new object();
        private volatile short m_currentDownloadOperations = 0;
        private volatile bool m_cancelTrace = false;
        private volatile bool m_configurationComplete = false;
        private volatile bool m_initComplete = false;

        /// <summary>
        /// Slopes for the separate-trigger and single-event tabs; both start as Rising.
        /// </summary>
        private TriggerSlope m_slopeSeparate = TriggerSlope.Rising;
        private TriggerSlope m_slopeSingle = TriggerSlope.Rising;

        private bool m_timeSync = false;

        private System.ComponentModel.IContainer components;
        private ToolStrip toolStrip2;
        private ToolStripButton newToolStripButton;
        private ToolStripButton openToolStripButton1;
        private ToolStripSplitButton saveToolStripButton1;
        private ToolStripMenuItem saveToolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem saveMeasurementRangeAsToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripButton btnEnablePolling;
        private ToolStripButton btnMultiTrace;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButton1;
        private ToolStripButton helpToolStripButton;
        private Label lbl_percent;
        private Label lbl_triggerLevelUnit;
        private Button btn_triggerSlope;
        private Label lbl_trigger_slope;
        private Label label7;
        private GroupBox gb_acquisition;
        private Label lbl_samplingRate;
        private RadioButton rb_10ms;
        private RadioButton rb_1ms;
        private RadioButton rb_125us;
        private Label lbl_subsampling;
        private NumericUpDown nu_subSampling;
        private Label lbl_samples;
        private NumericUpDown nu_sampleCount;
        private GroupBox gb_scaling;
        private TextBox tb_resolution;
        private Button btn_XAxis_wider;
        private Button btn_XAxis_reset;
        private Button btn_XAxis_narrower;
        private Button btn_stop;
        private GroupBox groupBox3;
        private NumericUpDown nu_secondMarker;
        private NumericUpDown nu_firstMarker;
        private CheckBox cb_valDiffs;
        private Label label8;
        private TextBox tb_markerDelta;
        private Button btn_secondMarkerMid;
        private Button btn_firstMarkMid;
        private Button btn_run;
        private DeviceDropDown deviceDropDown1;
        private DeviceDropDown deviceDropDown2;
        private DeviceDropDown deviceDropDown3;
        private DeviceDropDown deviceDropDown4;
        private DeviceDropDown deviceDropDown5;
        private DeviceDropDown deviceDropDown6;
        private DeviceDropDown deviceDropDown7;
        private DeviceDropDown deviceDropDown8;
        private TextBox tb_status1;
        private TextBox tb_status2;
        private TextBox tb_status3;
        private TextBox tb_status4;
        private TextBox tb_status5;
        private TextBox tb_status6;
        private TextBox tb_status7;
        private TextBox tb_status8;
        private TabControl tabCtrlTriggering;
        private TabPage tabPageNoTrig;
        private TabPage tabPageSeparate;
        private Label lbl_triggering;
        private TabPage tabPageSignleEvent;
        private Label label1;
        private Button btn_slopeSeparate;
        private NumericUpDown cmb_pretriggerSeparate;
        private Label label3;
        private Label label4;
        private Label label5;
        private ComboBox cb_triggerSignalSeparate;
        private NumericUpDown nu_triggerLevelSeparate;
        private Label label10;
        private NumericUpDown cmb_pretriggerSingle;
        private Label label11;
        private Label label12;
        private NumericUpDown nu_triggerLevelSingle;
        private Label label9;
        private DeviceDropDown ddTrigDevice;
        private Label label6;
        private Label lbl_trigDisabled;
        private Button btn_slopeSingleEvent;
        private ToolStripButton btn_createReport;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btn_timeSync;
        private ComboBox cb_triggerSignalSingle;

        /// <summary>
        /// Rebuilt on every read, so it follows the current Device; a device whose ToString gives
        /// "X" yields "Multi Scope - X". It throws NullReferenceException if Device is null.
        /// </summary>
        private string ScopeTitle
        {
            get
            {
                return string.Format("Multi Scope - {0}", this.Device.ToString());
            }
        }

        public MultiDeviceScope()
        {
            // Must come first: the drop-downs, choosers and textboxes used below are dereferenced
            // at once, so they must already exist.
            this.InitializeComponent();
            m_deviceDropDowns.Add(deviceDropDown1, signalChooser1);
            m_deviceDropDowns.Add(deviceDropDown2, signalChooser2);
            m_deviceDropDowns.Add(deviceDropDown3, signalChooser3);
            m_deviceDropDowns.Add(deviceDropDown4, signalChooser4);
            m_deviceDropDowns.Add(deviceDropDown5, signalChooser5);
            m_deviceDropDowns.Add(deviceDropDown6, signalChooser6);
            m_deviceDropDowns.Add(deviceDropDown7, signalChooser7);
            m_deviceDropDowns.Add(deviceDropDown8, signalChooser8);

            // Each anonymous handler captures its own drop-down field, so ChangeSelection knows
            // which pair changed. The delegates are not stored, so they cannot be unsubscribed
            // later.
            this.deviceDropDown1.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown1); };
            this.deviceDropDown2.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown2); };
            this.deviceDropDown3.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown3); };
            this.deviceDropDown4.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown4); };
            this.deviceDropDown5.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown5); };
            this.deviceDropDown6.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown6); };
            this.deviceDropDown7.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown7); };
            this.deviceDropDown8.SelectedIndexChanged += delegate (object sender, EventArgs e) { ChangeSelection(deviceDropDown8); };

            // Disabling a chooser's signal disables its paired drop-down, so a pair's device can
            // only be changed while its signal is enabled.
            signalChooser1.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown1.Enabled = signalChooser1.SignalEnabled; };
            signalChooser2.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown2.Enabled = signalChooser2.SignalEnabled; };
            signalChooser3.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown3.Enabled = signalChooser3.SignalEnabled; };
            signalChooser4.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown4.Enabled = signalChooser4.SignalEnabled; };
            signalChooser5.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown5.Enabled = signalChooser5.SignalEnabled; };
            signalChooser6.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown6.Enabled = signalChooser6.SignalEnabled; };
            signalChooser7.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown7.Enabled = signalChooser7.SignalEnabled; };
            signalChooser8.SignalEnabledChanged += delegate (object o, EventArgs e) { deviceDropDown8.Enabled = signalChooser8.SignalEnabled; };

            // Tag links each chooser to its status textbox, so code that holds only a chooser can
            // reach the matching textbox.
            signalChooser1.Tag = tb_status1;
            signalChooser2.Tag = tb_status2;
            signalChooser3.Tag = tb_status3;
            signalChooser4.Tag = tb_status4;
            signalChooser5.Tag = tb_status5;
            signalChooser6.Tag = tb_status6;
            signalChooser7.Tag = tb_status7;
            signalChooser8.Tag = tb_status8;
        }

        protected override void ConfigureHelpProvider(ToolboxHelp.SubtoolHelpProvider provider)
        {

        }

        /// <summary>
        /// Used together with HelpNamespace below to pick the help topic for this window.
        /// </summary>
        protected override string HelpKeyword
        {
            get
            {
                return "Scope";
            }
        }

        protected override string HelpNamespace
        {
            get { return "Dorrevia.Toolbox.MultiDeviceScope"; }
        }

        /// <summary>
        /// Runs on the UI thread: from any other thread it re-posts itself with BeginInvoke and
        /// returns without waiting. If no device is selected, nothing changes and the chooser keeps
        /// its earlier device. The wait cursor set here is reset in this method only when the
        /// descriptors are already loaded; otherwise it stays until
        /// trcControl_SignalDescriptorsLoad resets it.
        /// </summary>
        private void ChangeSelection(DeviceDropDown ddd)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    ChangeSelection(ddd);
                });
            }
            else
            {
                Device device = ddd.SelectedDevice;
                if (device != null)
                {
                    this.Cursor = Cursors.WaitCursor;

                    TraceControl trcControl = TraceControl.GetTraceControl(device);

                    if (trcControl.SignalDescriptorsLoaded)
                    {
                        // The indexer itself throws if ddd is not a key; this check only guards
                        // against a null chooser value.
                        if (m_deviceDropDowns[ddd] != null)
                        {
                            m_deviceDropDowns[ddd].Device = device;
                        }

                        this.Cursor = Cursors.Default;
                    }
                    else
                    {
                        // The handler removes this subscription when it runs, so the wait for the
                        // load event fires only once.
                        trcControl.SignalDescriptorsLoad += new TraceControl.SignalDescriptorsLoadedEventHandler(trcControl_SignalDescriptorsLoad);
                    }

                }
            }
        }

        private void OnTriggerDeviceChanged(Device device)
        {
        }

        /// <summary>
        /// Runs when a device's descriptors have finished loading. It rebuilds the shared
        /// trigger-signal list from all active devices, then passes the device to every chooser
        /// whose drop-down currently shows it.
        /// </summary>
        void trcControl_SignalDescriptorsLoad(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    trcControl_SignalDescriptorsLoad(sender, e);
                });
            }
            else
            {
                var trcControl = sender as TraceControl;
                trcControl.SignalDescriptorsLoad -= new TraceControl.SignalDescriptorsLoadedEventHandler(trcControl_SignalDescriptorsLoad);

                var signals = new List<SignalDescriptor>();
                // The first device with non-null descriptors seeds the list, and each later one
                // narrows it by intersection. For example, A {U, I, T} and B {I, T, P} give {I,
                // T}. Devices whose descriptors are null are skipped and do not empty the list.
                // LINQ Intersect compares items by their default equality and drops duplicates.
                foreach (var device in ActiveDevices.Keys)
                {
                    TraceControl trcControlForDevice;
                    // The control that raised the event is reused for its own device instead of
                    // being looked up again.
                    if (trcControl.Device == device)
                    {
                        trcControlForDevice = trcControl;
                    }
                    else
                    {
                        trcControlForDevice = TraceControl.GetTraceControl(device);
                    }

                    if (trcControlForDevice.SignalDescriptors != null)
                    {
                        if (signals.Count == 0)
                        {
                            signals.AddRange(trcControlForDevice.SignalDescriptors);
                        }
                        else
                        {
                            signals = new List<SignalDescriptor>(signals.Intersect(trcControlForDevice.SignalDescriptors));
                        }
                    }
                }

                // Sorting with InvariantCulture keeps the combo order the same whatever the UI
                // culture.
                signals.Sort(delegate (SignalDescriptor s1, SignalDescriptor s2)
                {
                    return StringComparer.InvariantCulture.Compare(s1.VisibleShortName, s2.VisibleShortName);
                });

                // Binding the sorted list replaces any earlier list; each item shows its
                // VisibleShortName.
                cb_triggerSignalSeparate.DataSource = signals;
                cb_triggerSignalSeparate.DisplayMember = "VisibleShortName";
                cb_triggerSignalSeparate.Update();

                Device dev = trcControl.Device;
                // Several drop-downs may show the same device, so every matching pair is updated,
                // not just the one that started the load. On the BeginInvoke path the device check
                // runs again when the delegate executes, so a selection changed in the meantime is
                // respected.
                foreach (KeyValuePair<DeviceDropDown, SignalChooser> kvp in m_deviceDropDowns)
                {
                    if (kvp.Key.InvokeRequired)
                    {
                        kvp.Key.BeginInvoke((MethodInvoker)delegate ()
                        {
                            if (kvp.Key.SelectedDevice == dev)
                            {
                                kvp.Value.Device = dev;
                            }
                        });
                    }
                    else
                    {
                        if (kvp.Key.SelectedDevice == dev)
                        {
                            kvp.Value.Device = dev;
                        }
                    }
                }

                // Clears the wait cursor that ChangeSelection left on while the load was pending.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets up the window for its device: the title, the device lists, the chart annotations
        /// and the sampling-rate radio buttons. It then subscribes to online-state changes and
        /// enables Run only if every selected device is online.
        /// </summary>
        protected override void OnSetDevice()
        {
            this.Text = ScopeTitle;
            SetDevices();

            // A fixed, solid dark-orange vertical line at X = 0 marks the trigger position; unlike
            // the lines added below, it cannot be moved.
            VerticalLineAnnotation triggerPositionLine = new VerticalLineAnnotation();
            triggerPositionLine.IsInfinitive = true;
            chart1.Annotations.Add(triggerPositionLine);
            triggerPositionLine.X = 0;
            triggerPositionLine.LineWidth = 2;
            triggerPositionLine.LineDashStyle = ChartDashStyle.Solid;
            triggerPositionLine.ForeColor = System.Drawing.Color.DarkOrange;

            // Adds two dashed vertical lines and two dashed horizontal lines that the user can
            // drag, all starting at 0.
            for (int i = 0; i < 2; i++)
            {
                VerticalLineAnnotation hsl = new VerticalLineAnnotation();
                hsl.IsInfinitive = true;
                chart1.Annotations.Add(hsl);
                hsl.AllowMoving = true;
                hsl.X = 0;
                hsl.LineWidth = 2;
                hsl.LineDashStyle = ChartDashStyle.Dash;
            }
            for (int i = 0; i < 2; i++)
            {
                HorizontalLineAnnotation hsl = new HorizontalLineAnnotation();
                hsl.IsInfinitive = true;
                chart1.Annotations.Add(hsl);
                hsl.AllowMoving = true;
                hsl.Y = 0;
                hsl.LineWidth = 2;
                hsl.LineDashStyle = ChartDashStyle.Dash;
                hsl.ToolTip = string.Empty;
            }
            ConfigSamplingRate(rb_125us, rb_1ms, rb_10ms, null);

            DeviceManager.Instance.DeviceOnlineStateChanged += new DeviceManager.DeviceOnlineStateChangedEventHandler(Instance_DeviceOnlineStateChanged);


            btn_run.Enabled = true;
            btn_stop.Enabled = false;
            // One selected device that is not online is enough to disable both buttons, so the
            // loop stops at the first one it finds.
            foreach (var kvp in m_deviceDropDowns)
            {
                if (kvp.Key.SelectedDevice != null)
                { 
                    if(DeviceManager.Instance.DeviceOnlineState(kvp.Key.SelectedDevice) != OnlineState.online)
                    {
                        btn_run.Enabled = false;
                        btn_stop.Enabled = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a device that is selected in some drop-down whose signal is enabled; all
        /// other devices are ignored.
        /// </summary>
        private void Instance_DeviceOnlineStateChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    Instance_DeviceOnlineStateChanged(sender, e);
                });
            }
            else
            {
                bool deviceSelected = false;
                foreach (var kvp in m_deviceDropDowns)
                {
                    if (kvp.Key.SelectedDevice == e.device && kvp.Value.SignalEnabled)
                    {
                        deviceSelected = true;
                        break;
                    }
                }
                if(deviceSelected == false)
                {
                    return;
                }
                // The wait is 3000 ms while Run is disabled and 500 ms while it is enabled. The
                // online state is then read again after the wait, so the buttons follow the state
                // at that moment rather than the state the event reported.
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate (object o) {
                    if (btn_run.Enabled == false)
                    {
                        Thread.Sleep(3000);
                    }
                    else
                    {
                        Thread.Sleep(500);
                    }
                    
                    try
                    {
                        if (DeviceManager.Instance.DeviceOnlineState(e.device) == OnlineState.online)
                        {
                            this.BeginInvoke((MethodInvoker)delegate ()
                            {
                                // The buttons are changed only when they differ from the new
                                // state: coming online enables Run, and going offline disables
                                // both buttons.
                                if (btn_run.Enabled == false)
                                {
                                    btn_run.Enabled = true;
                                    btn_stop.Enabled = false;
                                }
                            });
                        }
                        else
                        {
                            this.BeginInvoke((MethodInvoker)delegate () 
                            {
                                if (btn_run.Enabled == true)
                                {
                                    btn_run.Enabled = false;
                                    btn_stop.Enabled = false;
                                }
                            });
                        }
                    }
                    catch { }
                }));

            }
        }

        private void SetDevices()
        {
            // This LINQ query is deferred, so each drop-down that enumerates it reads
            // DeviceManager's list at that moment.
            System.Collections.Generic.IEnumerable<Device> devices = from dev in DeviceManager.Instance.Devices select dev;
            foreach (KeyValuePair<DeviceDropDown, SignalChooser> kvp in m_deviceDropDowns)
            {
                kvp.Key.SetDevices(devices);
            }
            // The trigger-device drop-down gets the same list as the eight device drop-downs.
            ddTrigDevice.SetDevices(devices);
        }

        private void MultiDeviceScope_Load(object sender, EventArgs e)
        {
            // Adding and removing a device both go to the same handler, which rebuilds every
            // device list.
            DeviceManager.Instance.DeviceAdded += new DeviceManager.DeviceAddedEventHandler(Instance_DeviceListChanged);
            DeviceManager.Instance.DeviceRemoved += new DeviceManager.DeviceRemovedEventHandler(Instance_DeviceListChanged);
            // Starts with the window's own device chosen in the first drop-down, with its signal
            // enabled.
            this.deviceDropDown1.SelectedItem = this.Device;
            signalChooser1.SignalEnabled = true;
        }

        private void Instance_DeviceListChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    SetDevices();
                });
            }
            else
            {
                SetDevices();
            }
        }

        private void btn_run_Click(object sender, EventArgs e)
        {
            RunTrace();
        }

        /// <summary>
        /// Does nothing if a trace is already running or no device is active. Settings are applied
        /// before either run path starts.
        /// </summary>
        private void RunTrace()
        {
            if (this.TraceRunning)
            {
                return;
            }

            Dictionary<Device, List<SignalDescriptor>> activeDevices = this.ActiveDevices;
            if (activeDevices.Count == 0)
            {
                return;
            }

            SetTraceSettings(activeDevices);
            // Posted with BeginInvoke, so the title is updated only after the current handler has
            // returned.
            this.BeginInvoke((MethodInvoker)delegate ()
            {
                this.Text = ScopeTitle;
            });
            // Only single-event triggering takes its own path; runs with no trigger and with
            // separate triggers both go to RunTraceMultiOrNoTrigger.
            if (this.TriggeringEnabled && this.TriggeringSingleEvent)
            {
                RunTraceSingleTrigger(activeDevices);
            }
            else
            {
                RunTraceMultiOrNoTrigger(activeDevices);
            }
        }

        private void RunTraceMultiOrNoTrigger(Dictionary<Device, List<SignalDescriptor>> activeDevices)
        {
            foreach (KeyValuePair<Device, List<SignalDescriptor>> kvp in activeDevices)
            {
                // Registers this form as a listener for each active device. The finally block
                // below removes it using a multiplexer built from the same arguments.
                kvp.Key.AddEventListener(new ODMultiplexer(0x5000, 1), this);
            }

            // Set before the trace starts, so a second Run click returns at the TraceRunning check
            // in RunTrace.
            TraceRunning = true;
            this.StartTrace(activeDevices, true);
            this.Cursor = Cursors.WaitCursor;

            ThreadPool.QueueUserWorkItem(
                delegate (object o)
                {
                    try
                    {
                        // Waits on a pool thread so the UI stays responsive. Data is shown only
                        // when AwaitTraces returns true and the form has not been disposed;
                        // IsDisposed is checked because BeginInvoke on a disposed control throws.
                        if (AwaitTraces(activeDevices, false, 120000) && !IsDisposed)
                        {
                            this.BeginInvoke((MethodInvoker)delegate ()
                            {
                                // Aggregation runs on the UI thread inside the posted delegate.
                                // The same TraceData instance is assigned to the TraceControl of
                                // every active chooser's device, so all of them share one object.
                                TraceData data = AggregateData();
                                foreach (SignalChooser chooser in this.ActiveChoosers)
                                {
                                    TraceControl.GetTraceControl(chooser.Device).TraceData = data;
                                }

                                Visualize(data, false, false, false);
                            });
                        }
                        // The cursor reset is posted whether or not the traces completed.
                        if (!IsDisposed)
                        {
                            this.BeginInvoke((MethodInvoker)delegate ()
                            {
                                this.Cursor = Cursors.Default;
                            });
                        }
                    }
                    finally
                    {
                        // Runs even if AwaitTraces throws. Because the UI work above is only
                        // queued, this cleanup and the clearing of TraceRunning can happen before
                        // the data is shown.
                        foreach (KeyValuePair<Device, List<SignalDescriptor>> kvp in activeDevices)
                        {
                            kvp.Key.RemoveEventListener(new ODMultiplexer(0x5000, 1), this);
                        }
                        TraceRunning = false;
                    }
                }
            );
        }
    }
}
