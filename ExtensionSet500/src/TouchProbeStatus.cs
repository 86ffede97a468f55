/*
 * Shows the last captured position, timestamp and counter for the positive and negative edge of
 * one touch probe on a drive device, as a Windows Forms panel. Initialize gets the shared status
 * object from the device's drive control, subscribes six handlers to that object's events for the
 * probe picked by TouchProbeIndex, and starts the panel disabled. The TouchProbeConfig setter
 * connects the config's enable and continuous callbacks to OnEnabled and OnContinuousChanged. Each
 * handler returns if the panel is disposed, requeues itself on the UI thread, drops the update
 * unless the device is online, and then writes one read-only text box. Dispose uses the same index
 * switch to detach the handlers.
 */
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// One status panel per touch probe. Set TouchProbeIndex first, then call Initialize. Assign
    /// TouchProbeConfig so the panel follows enable and continuous changes.
    /// </summary>
    public class TouchProbeStatus : UserControl
    {
        /// <summary>
        /// Set only by Initialize and passed by every handler to DeviceManager for the online
        /// check, so it stays null until Initialize has run.
        /// </summary>
        private DriveDevice m_device = null;

        private TouchProbeControl m_control;
        /// <summary>
        /// Fully qualified because, inside this class, the simple name TouchProbeStatus would refer
        /// to this panel and not to the business-logic status type.
        /// </summary>
        private Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl.TouchProbeStatus m_status;
        /// <summary>
        /// Written only by OnContinuousChanged and read by the two counter handlers. The default of
        /// false means counters show only their lowest bit until the config reports continuous
        /// mode.
        /// </summary>
        private bool m_continuous = false;
        /// <summary>
        /// The default of 0 matches neither case in the register switch, so a panel whose index is
        /// never set subscribes to no events.
        /// </summary>
        private int m_touchProbeIndex = 0;

        /// <summary>
        /// The value is stored without a range check. Only 1 and 2 have any effect in the register
        /// and unregister switches.
        /// </summary>
        public int TouchProbeIndex
        {
            get { return m_touchProbeIndex; }
            set { m_touchProbeIndex = value; }
        }

        private TouchProbeConfig m_config;
        /// <summary>
        /// The getter returns whatever the setter stored, including a null or a config whose wiring
        /// stopped partway through with an exception.
        /// </summary>
        public TouchProbeConfig TouchProbeConfig
        {
            get { return m_config; }
            set
            {
                // Any exception here is swallowed, including one from a null value. m_config is
                // already assigned before the first property access, so a null config stays
                // stored.
                try
                {
                    m_config = value;
                    // These two callbacks are assigned with "=", so the config calls only this
                    // panel's method and replaces any callback that was there before. The
                    // edge-sampling events use "+=" and add to the existing handlers.
                    m_config.OnContinuousChanged = OnContinuousChanged;
                    m_config.OnPositiveEdgeSamplingChanged += config_OnPositiveEdgeSamplingChanged;
                    m_config.OnNegativeEdgeSamplingChanged += config_OnNegativeEdgeSamplingChanged;
                    m_config.OnEnabled = OnEnabled;
                    // The title takes its number from the config's TouchProbeIndex, not from this
                    // panel's TouchProbeIndex. The two can therefore differ.
                    this.lbl_title.Text = "Status Touch probe " + m_config.TouchProbeIndex.ToString();
                }
                catch
                {
                }
            }
        }

        void config_OnNegativeEdgeSamplingChanged(bool sampling)
        {
        }

        void config_OnPositiveEdgeSamplingChanged(bool sampling)
        {
        }

        /// <summary>
        /// Only builds the child controls. No device is touched here, so the panel can be created,
        /// for example by the designer, before any device exists.
        /// </summary>
        public TouchProbeStatus()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the steps in order: store the device, fetch the control and status objects,
        /// subscribe the handlers, then force the disabled state. Every later step depends on the
        /// fields assigned by the earlier ones.
        /// </summary>
        public void Initialize(DriveDevice device)
        {
            m_device = device;
            // The status object is shared through the drive control of this device. This panel
            // only subscribes to the events of its own probe.
            m_control = DriveControlDs402.GetDriveControl(device).TouchProbe;
            m_status = m_control.TouchProbeStatus;
            // Needs m_status to be assigned. Any index other than 1 or 2 leaves this call without
            // effect.
            RegisterEventHandlers();
            // The panel always starts disabled, which also calls Stop on the status object.
            // m_status has to be set before this call, because OnEnabled uses it.
            OnEnabled(false);
        }

        private void RegisterEventHandlers()
        {
            // Only indices 1 and 2 attach handlers. Any other value leaves the panel showing
            // nothing. The index must be set before Initialize and left unchanged afterwards,
            // because UnRegisterEventHandlers reads it again to decide which events to detach
            // from.
            switch (TouchProbeIndex)
            {
                // Subscribes the same six handler methods that case 2 uses. Which probe a panel
                // shows is decided only by which event set it subscribes to, not by its handlers.
                case 1:
                    m_status.TouchProbe1PositiveEdgePositionUpdated += OnTouchProbePositiveEdgePositionUpdated;
                    m_status.TouchProbe1NegativeEdgePositionUpdated += OnTouchProbeNegativeEdgePositionUpdated;

                    m_status.TouchProbe1PositiveEdgeTimestampUpdated += OnTouchProbePositiveEdgeTimestampUpdated;
                    m_status.TouchProbe1NegativeEdgeTimestampUpdated += OnTouchProbeNegativeEdgeTimestampUpdated;

                    m_status.TouchProbe1PositiveEdgeCounterUpdated += OnTouchProbePositiveEdgeCounterUpdated;
                    m_status.TouchProbe1NegativeEdgeCounterUpdated += OnTouchProbeNegativeEdgeCounterUpdated;
                    break;
                // Probe 2 uses its own six events but the same handlers. A panel with index 2
                // therefore writes probe 2 data into the same text boxes.
                case 2:
                    m_status.TouchProbe2PositiveEdgePositionUpdated += OnTouchProbePositiveEdgePositionUpdated;
                    m_status.TouchProbe2NegativeEdgePositionUpdated += OnTouchProbeNegativeEdgePositionUpdated;

                    m_status.TouchProbe2PositiveEdgeTimestampUpdated += OnTouchProbePositiveEdgeTimestampUpdated;
                    m_status.TouchProbe2NegativeEdgeTimestampUpdated += OnTouchProbeNegativeEdgeTimestampUpdated;

                    m_status.TouchProbe2PositiveEdgeCounterUpdated += OnTouchProbePositiveEdgeCounterUpdated;
                    m_status.TouchProbe2NegativeEdgeCounterUpdated += OnTouchProbeNegativeEdgeCounterUpdated;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Must mirror RegisterEventHandlers line for line. An event added there but not here stays
        /// subscribed after disposal, and the shared status object keeps calling into the disposed
        /// panel.
        /// </summary>
        private void UnRegisterEventHandlers()
        {
            switch (TouchProbeIndex)
            {
                case 1:
                    m_status.TouchProbe1PositiveEdgePositionUpdated -= OnTouchProbePositiveEdgePositionUpdated;
                    m_status.TouchProbe1NegativeEdgePositionUpdated -= OnTouchProbeNegativeEdgePositionUpdated;

                    m_status.TouchProbe1PositiveEdgeTimestampUpdated -= OnTouchProbePositiveEdgeTimestampUpdated;
                    m_status.TouchProbe1NegativeEdgeTimestampUpdated -= OnTouchProbeNegativeEdgeTimestampUpdated;

                    m_status.TouchProbe1PositiveEdgeCounterUpdated -= OnTouchProbePositiveEdgeCounterUpdated;
                    m_status.TouchProbe1NegativeEdgeCounterUpdated -= OnTouchProbeNegativeEdgeCounterUpdated;
                    break;
                case 2:
                    m_status.TouchProbe2PositiveEdgePositionUpdated -= OnTouchProbePositiveEdgePositionUpdated;
                    m_status.TouchProbe2NegativeEdgePositionUpdated -= OnTouchProbeNegativeEdgePositionUpdated;

                    m_status.TouchProbe2PositiveEdgeTimestampUpdated -= OnTouchProbePositiveEdgeTimestampUpdated;
                    m_status.TouchProbe2NegativeEdgeTimestampUpdated -= OnTouchProbeNegativeEdgeTimestampUpdated;

                    m_status.TouchProbe2PositiveEdgeCounterUpdated -= OnTouchProbePositiveEdgeCounterUpdated;
                    m_status.TouchProbe2NegativeEdgeCounterUpdated -= OnTouchProbeNegativeEdgeCounterUpdated;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The three guards come in this order: a disposal check, a move to the UI thread, then the
        /// online check on the UI thread. All six handlers share this pattern.
        /// </summary>
        private void OnTouchProbeNegativeEdgeCounterUpdated(object sender, ushort counter)
        {
            // Events can still arrive while the control is being torn down. Touching its text
            // boxes at that point would throw.
            if (Disposing || IsDisposed)
                return;
            // Device events arrive on a non-UI thread. The call is queued onto the UI thread and
            // re-enters this same method, where InvokeRequired is then false.
            if (InvokeRequired)
            {
                // BeginInvoke throws if the window handle does not exist or is being destroyed.
                // That update is simply dropped.
                try
                {
                    BeginInvoke(new MethodInvoker(() => OnTouchProbeNegativeEdgeCounterUpdated(sender, counter)));
                }
                catch
                {
                }
                return;
            }

            // The online state is checked on the UI thread, so an update that was queued before a
            // disconnect is discarded when it finally runs.
            if (DeviceManager.Instance.DeviceOnlineState(m_device) != Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
                return;

            // Outside continuous mode only the lowest bit of the counter is shown, so the box
            // flips between 0 and 1 on each capture. For example, counter 5 shows "1" and counter
            // 6 shows "0". In continuous mode the full value, 0 to 65535, is shown.
            tB_NegativeCounter.Text = m_continuous ? counter.ToString() : (counter & 1).ToString();
        }

        /// <summary>
        /// Same steps as the negative counter handler. It writes tB_PositiveCounter, and both
        /// counter boxes read the same m_continuous flag.
        /// </summary>
        private void OnTouchProbePositiveEdgeCounterUpdated(object sender, ushort counter)
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new MethodInvoker(() => OnTouchProbePositiveEdgeCounterUpdated(sender, counter)));
                }
                catch
                {
                }
                return;
            }

            if (DeviceManager.Instance.DeviceOnlineState(m_device) != Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
                return;

            // Same display rule as the negative counter: the full value in continuous mode,
            // otherwise only the lowest bit.
            tB_PositiveCounter.Text = m_continuous ? counter.ToString() : (counter & 1).ToString();
        }

        /// <summary>
        /// The value is shown exactly as it arrives, as an unsigned decimal, with no unit
        /// conversion or scaling.
        /// </summary>
        private void OnTouchProbeNegativeEdgeTimestampUpdated(object sender, uint timestamp)
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new MethodInvoker(() => OnTouchProbeNegativeEdgeTimestampUpdated(sender, timestamp)));
                }
                catch
                {
                }
                return;
            }

            if (DeviceManager.Instance.DeviceOnlineState(m_device) != Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
                return;

            // A uint prints as 0 to 4294967295 with no thousands separators, so a large capture
            // time shows as one long run of digits.
            tB_NegativeTime.Text = timestamp.ToString();
        }

        private void OnTouchProbePositiveEdgeTimestampUpdated(object sender, uint timestamp)
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new MethodInvoker(() => OnTouchProbePositiveEdgeTimestampUpdated(sender, timestamp)));
                }
                catch
                {
                }
                return;
            }

            if (DeviceManager.Instance.DeviceOnlineState(m_device) != Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
                return;

            tB_PositiveTime.Text = timestamp.ToString();
        }

        /// <summary>
        /// The position arrives as a double, and the "deg" labels next to the boxes are fixed text
        /// set by the designer.
        /// </summary>
        private void OnTouchProbeNegativeEdgePositionUpdated(object sender, double position)
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new MethodInvoker(() => OnTouchProbeNegativeEdgePositionUpdated(sender, position)));
                }
                catch
                {
                }
                return;
            }

            if (DeviceManager.Instance.DeviceOnlineState(m_device) != Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
                return;

            // double.ToString() uses the current culture, so the decimal separator shown depends
            // on the user's regional settings. For example, 12.5 can appear as "12,5".
            tB_NegativeValue.Text = position.ToString();
        }

        /// <summary>
        /// Mirrors the negative position handler and writes tB_PositiveValue under the same guards.
        /// </summary>
        private void OnTouchProbePositiveEdgePositionUpdated(object sender, double position)
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new MethodInvoker(() => OnTouchProbePositiveEdgePositionUpdated(sender, position)));
                }
                catch
                {
                }
                return;
            }

            if (DeviceManager.Instance.DeviceOnlineState(m_device) != Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
                return;

            tB_PositiveValue.Text = position.ToString();
        }

        /// <summary>
        /// This only changes how later counter updates are formatted. The value already shown is
        /// not refreshed.
        /// </summary>
        public void OnContinuousChanged(bool continuous)
        {
            // Counters that arrive after this call use the new format. Switching from continuous
            // to non-continuous therefore leaves a full count on screen until the next capture.
            m_continuous = continuous;
        }

        private object m_pollingLock = new object();
        private bool m_pollingActive = false;

        /// <summary>
        /// This is also used as the config's OnEnabled callback. Calling it before Initialize
        /// fails, because m_status is still null then.
        /// </summary>
        public void OnEnabled(bool enabled)
        {
            // Disabling the group boxes greys out the six value boxes but keeps their last text,
            // so stale values stay readable while disabled.
            gb_negative.Enabled = enabled;
            gb_positive.Enabled = enabled;
            if (enabled)
                tb_status.Text = "enabled";
            else
                tb_status.Text = "disabled";

            if (enabled)
            {
                // Start and Stop are called on the status object that is shared through the
                // device's drive control, not on anything this panel owns, so enabling or
                // disabling here acts on that shared object.
                m_status.Start();
            }
            else
            {
                m_status.Stop();
            }
        }

        /// <summary>
        /// Event handlers are detached only when disposing and Initialize has run. base.Dispose
        /// always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, managed cleanup is skipped and only base.Dispose runs,
            // because other managed objects may already be gone at that point.
            if (disposing)
            {
                // The shared status object would otherwise keep this control reachable and keep
                // calling into it after disposal.
                if (m_status != null)
                    UnRegisterEventHandlers();
                if (components != null)
                    components.Dispose();
            }
            // Called last so the child controls are released after the status events are detached,
            // which keeps a late event from reaching a half-released panel.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tb_status = new System.Windows.Forms.TextBox();
            this.lbl_title = new System.Windows.Forms.Label();
            this.gb_negative = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tB_NegativeValue = new System.Windows.Forms.TextBox();
            this.tB_NegativeCounter = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tB_NegativeTime = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.gb_positive = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tB_PositiveValue = new System.Windows.Forms.TextBox();
            this.tB_PositiveCounter = new System.Windows.Forms.TextBox();
            this.tB_PositiveTime = new System.Windows.Forms.TextBox();
            this.lbl_positiveCounter = new System.Windows.Forms.Label();
            this.lbl_positiveTimestamp = new System.Windows.Forms.Label();
            this.lbl_positivePos = new System.Windows.Forms.Label();
            this.gb_negative.SuspendLayout();
            this.gb_positive.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb_status
            // 
            this.tb_status.Location = new System.Drawing.Point(3, 37);
            this.tb_status.Name = "tb_status";
            this.tb_status.ReadOnly = true;
            this.tb_status.Size = new System.Drawing.Size(191, 20);
            this.tb_status.TabIndex = 11;
            this.tb_status.Text = "disabled";
            this.tb_status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_title
            // 
            this.lbl_title.AutoSize = true;
            this.lbl_title.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_title.Location = new System.Drawing.Point(9, 12);
            this.lbl_title.Name = "lbl_title";
            this.lbl_title.Size = new System.Drawing.Size(43, 13);
            this.lbl_title.TabIndex = 10;
            this.lbl_title.Text = "Status";
            // 
            // gb_negative
            // 
            this.gb_negative.Controls.Add(this.label5);
            this.gb_negative.Controls.Add(this.tB_NegativeValue);
            this.gb_negative.Controls.Add(this.tB_NegativeCounter);
            this.gb_negative.Controls.Add(this.label1);
            this.gb_negative.Controls.Add(this.tB_NegativeTime);
            this.gb_negative.Controls.Add(this.label2);
            this.gb_negative.Controls.Add(this.label3);
            this.gb_negative.Location = new System.Drawing.Point(3, 206);
            this.gb_negative.Name = "gb_negative";
            this.gb_negative.Size = new System.Drawing.Size(193, 121);
            this.gb_negative.TabIndex = 9;
            this.gb_negative.TabStop = false;
            this.gb_negative.Text = "Negative edge";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(166, 29);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(25, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "deg";
            // 
            // tB_NegativeValue
            // 
            this.tB_NegativeValue.Location = new System.Drawing.Point(68, 26);
            this.tB_NegativeValue.Name = "tB_NegativeValue";
            this.tB_NegativeValue.ReadOnly = true;
            this.tB_NegativeValue.Size = new System.Drawing.Size(97, 20);
            this.tB_NegativeValue.TabIndex = 8;
            // 
            // tB_NegativeCounter
            // 
            this.tB_NegativeCounter.Location = new System.Drawing.Point(68, 85);
            this.tB_NegativeCounter.Name = "tB_NegativeCounter";
            this.tB_NegativeCounter.ReadOnly = true;
            this.tB_NegativeCounter.Size = new System.Drawing.Size(97, 20);
            this.tB_NegativeCounter.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 88);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Counter:";
            // 
            // tB_NegativeTime
            // 
            this.tB_NegativeTime.Location = new System.Drawing.Point(68, 55);
            this.tB_NegativeTime.Name = "tB_NegativeTime";
            this.tB_NegativeTime.ReadOnly = true;
            this.tB_NegativeTime.Size = new System.Drawing.Size(97, 20);
            this.tB_NegativeTime.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Timestamp:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 29);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Position:";
            // 
            // gb_positive
            // 
            this.gb_positive.Controls.Add(this.label4);
            this.gb_positive.Controls.Add(this.tB_PositiveValue);
            this.gb_positive.Controls.Add(this.tB_PositiveCounter);
            this.gb_positive.Controls.Add(this.tB_PositiveTime);
            this.gb_positive.Controls.Add(this.lbl_positiveCounter);
            this.gb_positive.Controls.Add(this.lbl_positiveTimestamp);
            this.gb_positive.Controls.Add(this.lbl_positivePos);
            this.gb_positive.Location = new System.Drawing.Point(3, 77);
            this.gb_positive.Name = "gb_positive";
            this.gb_positive.Size = new System.Drawing.Size(193, 121);
            this.gb_positive.TabIndex = 8;
            this.gb_positive.TabStop = false;
            this.gb_positive.Text = "Positive edge";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(166, 29);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "deg";
            // 
            // tB_PositiveValue
            // 
            this.tB_PositiveValue.Location = new System.Drawing.Point(68, 26);
            this.tB_PositiveValue.Name = "tB_PositiveValue";
            this.tB_PositiveValue.ReadOnly = true;
            this.tB_PositiveValue.Size = new System.Drawing.Size(97, 20);
            this.tB_PositiveValue.TabIndex = 5;
            // 
            // tB_PositiveCounter
            // 
            this.tB_PositiveCounter.Location = new System.Drawing.Point(68, 85);
            this.tB_PositiveCounter.Name = "tB_PositiveCounter";
            this.tB_PositiveCounter.ReadOnly = true;
            this.tB_PositiveCounter.Size = new System.Drawing.Size(97, 20);
            this.tB_PositiveCounter.TabIndex = 4;
            // 
            // tB_PositiveTime
            // 
            this.tB_PositiveTime.Location = new System.Drawing.Point(68, 55);
            this.tB_PositiveTime.Name = "tB_PositiveTime";
            this.tB_PositiveTime.ReadOnly = true;
            this.tB_PositiveTime.Size = new System.Drawing.Size(97, 20);
            this.tB_PositiveTime.TabIndex = 3;
            // 
            // lbl_positiveCounter
            // 
            this.lbl_positiveCounter.AutoSize = true;
            this.lbl_positiveCounter.Location = new System.Drawing.Point(6, 88);
            this.lbl_positiveCounter.Name = "lbl_positiveCounter";
            this.lbl_positiveCounter.Size = new System.Drawing.Size(47, 13);
            this.lbl_positiveCounter.TabIndex = 2;
            this.lbl_positiveCounter.Text = "Counter:";
            // 
            // lbl_positiveTimestamp
            // 
            this.lbl_positiveTimestamp.AutoSize = true;
            this.lbl_positiveTimestamp.Location = new System.Drawing.Point(6, 58);
            this.lbl_positiveTimestamp.Name = "lbl_positiveTimestamp";
            this.lbl_positiveTimestamp.Size = new System.Drawing.Size(61, 13);
            this.lbl_positiveTimestamp.TabIndex = 1;
            this.lbl_positiveTimestamp.Text = "Timestamp:";
            // 
            // lbl_positivePos
            // 
            this.lbl_positivePos.AutoSize = true;
            this.lbl_positivePos.Location = new System.Drawing.Point(6, 29);
            this.lbl_positivePos.Name = "lbl_positivePos";
            this.lbl_positivePos.Size = new System.Drawing.Size(47, 13);
            this.lbl_positivePos.TabIndex = 0;
            this.lbl_positivePos.Text = "Position:";
            // 
            // TouchProbeStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tb_status);
            this.Controls.Add(this.lbl_title);
            this.Controls.Add(this.gb_negative);
            this.Controls.Add(this.gb_positive);
            this.MaximumSize = new System.Drawing.Size(202, 330);
            this.MinimumSize = new System.Drawing.Size(200, 330);
            this.Name = "TouchProbeStatus";
            this.Size = new System.Drawing.Size(198, 328);
            this.gb_negative.ResumeLayout(false);
            this.gb_negative.PerformLayout();
            this.gb_positive.ResumeLayout(false);
            this.gb_positive.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// These fields are created by InitializeComponent in the constructor. The tB_ boxes are
        /// the only children the event handlers write, and tb_status and lbl_title are changed by
        /// OnEnabled and the config setter.
        /// </summary>
        private System.Windows.Forms.TextBox tb_status;
        private System.Windows.Forms.Label lbl_title;
        private System.Windows.Forms.GroupBox gb_negative;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tB_NegativeValue;
        private System.Windows.Forms.TextBox tB_NegativeCounter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tB_NegativeTime;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox gb_positive;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tB_PositiveValue;
        private System.Windows.Forms.TextBox tB_PositiveCounter;
        private System.Windows.Forms.TextBox tB_PositiveTime;
        private System.Windows.Forms.Label lbl_positiveCounter;
        private System.Windows.Forms.Label lbl_positiveTimestamp;
        private System.Windows.Forms.Label lbl_positivePos;
    }
}
