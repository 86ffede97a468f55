using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl;
using Dorrevia.Toolbox.ExtensionSet500.Properties;
using System;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Touch probe Configuration panel
    /// </summary>
    public partial class TouchProbeConfig : UserControl
    {
        /// <summary>
        /// Object dictionary indices. Each is addressed with the touch probe number (1 or 2) as
        /// subindex, so each probe has its own entry.
        /// </summary>
        private const ushort c_TouchProbeSrc_Index = 0x60D0;
        private const ushort c_TouchProbeFirstPosition_Index = 0x3853;
        private const ushort c_TouchProbeLastPosition_Index = 0x3854;

        private int m_touchProbeIndex;

        /// <summary>
        /// Touch probe index. Can be 1 or 2.
        /// </summary>
        public int TouchProbeIndex
        {
            get { return m_touchProbeIndex; }
            set
            {
                m_touchProbeIndex = value;
                // Keeps the source option's caption in line with the probe this panel configures.
                rb_sourceTpInput.Text = "Touch probe " + m_touchProbeIndex.ToString() + " input";
            }
        }

        // Data
        private DriveDevice m_device;
        private TouchProbeControl m_control;
        private TouchProbeConfiguration m_config;

        /// <summary>
        /// Button based Initialization
        /// </summary>
        /// <param name="device"></param>
        public void Initialize(DriveDevice device)
        {
            m_device = device;

            m_control = DriveControlDs402.GetDriveControl(device).TouchProbe;

            // TouchProbeIndex must be set to 1 or 2 before Initialize. Any other value leaves
            // m_config unassigned.
            switch (TouchProbeIndex)
            {
                case 1:
                    m_config = m_control.TouchProbe1Config;
                    break;
                case 2:
                    m_config = m_control.TouchProbe2Config;
                    break;
            }

            // Offline devices are not read, so the label keeps its blank designer text. Source
            // values other than 1 or 2 also leave it unchanged.
            if (DeviceManager.Instance.DeviceOnlineState(device) == OnlineState.online)
            {
                short src;
                m_device.ReadSync(new ODMultiplexer(c_TouchProbeSrc_Index, (byte)m_touchProbeIndex), out src);

                switch (src)
                {
                    case 1:
                        lbl_source.Text = "Touch Probe 1 input";
                        break;
                    case 2:
                        lbl_source.Text = "Touch Probe 2 input";
                        break;
                }
            }
        }

        /// <summary>
        /// Checked state of enable button
        /// </summary>
        public bool EnableTouchProbe
        {
            get { return cb_enable.Checked; }
            set { cb_enable.Checked = value; }
        }

        /// <summary>
        /// Event-handler delegate prototype
        /// </summary>
        /// <param name="enabled">State of enable button after event is handled</param>
        public delegate void OnEnabledChangedDelegate(bool enabled);

        /// <summary>
        /// Event-handler delegate prototype
        /// </summary>
        /// <param name="sampling">State of positive sampling checkbox after event has been handled</param>
        public delegate void OnPositiveEdgeSamplingChangedHandler(bool sampling);

        /// <summary>
        /// Event-handler delegate prototype
        /// </summary>
        /// <param name="sampling">State of negative sampling checkbox after event has been handled</param>
        public delegate void OnNegativeEdgeSamplingChangedHandler(bool sampling);

        /// <summary>
        /// Event-handler delegate prototype
        /// </summary>
        /// <param name="continuous">True is the continuous checkbox is checked after event has been handled</param>
        public delegate void OnContinuousChangedDelegate(bool continuous);

        /// <summary>
        /// Event-handler delegate triggered when positive edge sampling checkbox is changed.
        /// </summary>
        public event OnPositiveEdgeSamplingChangedHandler OnPositiveEdgeSamplingChanged;

        /// <summary>
        /// Event-handler delegate triggered when negative edge sampling checkbox is changed.
        /// </summary>
        public event OnNegativeEdgeSamplingChangedHandler OnNegativeEdgeSamplingChanged;

        /// <summary>
        /// Event-handler triggered when enable button is changed.
        /// </summary>
        public OnEnabledChangedDelegate OnEnabled { private get; set; }

        /// <summary>
        /// Event-handler triggered when continuous checkbox is changed.
        /// </summary>
        public OnContinuousChangedDelegate OnContinuousChanged { private get; set; }

        /// <summary>
        /// C'Tor
        /// </summary>
        public TouchProbeConfig()
        {
            InitializeComponent();
        }

        #region functions
        /// <summary>
        /// Event-handler when the enable button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_enable_CheckedChanged(object sender, EventArgs e)
        {
            // Settings are locked while capture is on, because they are only sent to the drive
            // when capture is switched on.
            gb_edge.Enabled = !EnableTouchProbe;
            gb_triggering.Enabled = !EnableTouchProbe;
            gb_source.Enabled = !EnableTouchProbe;
            gb_eventWindow.Enabled = !EnableTouchProbe;

            // Configure must run before Enable, because Enable transmits m_config, which Configure
            // has just filled from the panel.
            if (EnableTouchProbe)
            {
                // Write configuration
                Configure();

                // Then enable touch probe
                Enable();
            }
            else
            {
                // Disable touch probe
                Disable();
            }

            // OnEnabled is a plain delegate property rather than an event, so it holds one handler
            // at most and may be null.
            if (OnEnabled != null) OnEnabled(EnableTouchProbe);
        }

        /// <summary>
        /// Writes the configuration from the panel to the drive.
        /// </summary>
        /// <returns>False if drive is offline</returns>
        private bool Configure()
        {
            // Offline returns false before m_config or the drive is touched.
            if (DeviceManager.Instance.DeviceOnlineState(m_device) != OnlineState.online)
            {
                return false;
            }

            // Triggering
            if (rb_triggerFirst.Checked == true)
            {
                m_config.TriggerType = TouchProbeTrigger.TriggerFirstEvent;
            }
            else
            {
                m_config.TriggerType = TouchProbeTrigger.Continuous;
            }

            // Edge
            if (cb_positiveEdge.Checked == true)
            {
                m_config.SamplingConfigPositive = TouchProbeSamplingConfig.Enable;
            }
            else
            {
                m_config.SamplingConfigPositive = TouchProbeSamplingConfig.Disable;
            }

            if (cb_negativeEdge.Checked == true)
            {
                m_config.SamplingConfigNegative = TouchProbeSamplingConfig.Enable;
            }
            else
            {
                m_config.SamplingConfigNegative = TouchProbeSamplingConfig.Disable;
            }

            // Source
            if (rb_sourceTpInput.Checked == true)
            {
                m_config.Source = TouchProbeSource.Input;
            }
            else
            {
                m_config.Source = TouchProbeSource.Custom; // Manual setting
            }

            // Window
            if (rb_windowAlways.Checked == true)
            {
                m_config.TriggerEventAcceptCondition = TouchProbeTriggerEvent.Always;
            }
            else
            {
                m_config.TriggerEventAcceptCondition = TouchProbeTriggerEvent.Window;

                // Transmit window configuration
                var position = DriveControlDs402.GetDriveControl(m_device).FactorGroup;

                // Both bounds come from controls limited to 0 through int.MaxValue and are scaled
                // to drive units by the factor group. Nothing here enforces from <= to.
                int from = position.ScalePosition(nu_windowFrom.Value);
                int to = position.ScalePosition(nu_windowTo.Value);

                // The window limits are written directly here, before Enable transmits the
                // window-trigger condition.
                m_device.WriteSync(new ODMultiplexer(c_TouchProbeFirstPosition_Index, (byte)TouchProbeIndex), from);
                m_device.WriteSync(new ODMultiplexer(c_TouchProbeLastPosition_Index, (byte)TouchProbeIndex), to);
            }

            return true;
        }

        /// <summary>
        /// Transmit configuration via PDO
        /// </summary>
        private void Enable()
        {
            // Enable
            m_config.Enable();

            // Transmit
            m_control.TransmitConfiguration(TouchProbeIndex);

            // The toggle shows the action its next click will perform.
            cb_enable.Text = "Disable";
        }

        /// <summary>
        /// Transmit configuration via PDO
        /// </summary>
        private void Disable()
        {
            // Disable
            m_config.Disable();

            // Transmit
            m_control.TransmitConfiguration(TouchProbeIndex);

            cb_enable.Text = "Enable";
        }
        #endregion

#region events
        private void cb_onPositiveActive_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void cb_onNegativeActive_CheckedChanged(object sender, EventArgs e)
        {
        }


        private void rb_windowAlways_CheckedChanged(object sender, EventArgs e)
        {
            // Only rb_windowAlways is wired to this handler. Because the two radio buttons toggle
            // together, it also fires when rb_windowW changes, and it reads that button's state.
            nu_windowFrom.Enabled = rb_windowW.Checked;
            nu_windowTo.Enabled = rb_windowW.Checked;
        }

        private void rb_sourceTpInput_CheckedChanged(object sender, EventArgs e)
        {
            // The read-back source label is only active while the custom source is selected.
            lbl_source.Enabled = rb_source60D0.Checked;
        }

        private void rb_sourceZeroImpulse_CheckedChanged(object sender, EventArgs e)
        {
            lbl_source.Enabled = rb_source60D0.Checked;
        }

        private void TouchProbeConfig_Load(object sender, EventArgs e)
        {
            // Runs the enable handler once with the designer state, which is unchecked. This
            // unlocks the groups and transmits a disable. Initialize must therefore have run
            // before Load, or m_config and m_control are unset.
            cb_enable_CheckedChanged(null, null);
        }

        private void rb_triggerFirst_CheckedChanged(object sender, EventArgs e)
        {
            // Wired only to rb_triggerFirst, so it fires on either change and reports the
            // continuous state.
            if (OnContinuousChanged != null) OnContinuousChanged(rb_continuous.Checked);
        }
#endregion

#region New events
        private void btn_windowInfo_Click(object sender, EventArgs e)
        {
            Form f = ExtensionEnvironment.Instance.LoadAndShowExtension(((ExtensionFactory)ExtensionFactory.Instance).TouchProbeWindowInfoExtensionType, m_device) as TouchProbeInfo;
            // Places the info window 10 px right of the parent form, aligned with its top.
            f.Location = new System.Drawing.Point(this.ParentForm.Right + 10, this.ParentForm.Location.Y);
        }

        private void cb_positiveEdge_CheckedChanged(object sender, EventArgs e)
        {
            if (OnPositiveEdgeSamplingChanged != null) OnPositiveEdgeSamplingChanged(cb_positiveEdge.Checked);
        }

        private void cb_negativeEdge_CheckedChanged(object sender, EventArgs e)
        {
            if (OnNegativeEdgeSamplingChanged != null) OnNegativeEdgeSamplingChanged(cb_negativeEdge.Checked);
        }
#endregion
    }
}
