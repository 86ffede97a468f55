/*
 * Lets a user choose where a device's guide value comes from, configure an external encoder and an
 * encoder simulation, and watch the resulting position and velocity. OnSetDevice picks a guide
 * value provider by device type, fills the source list, subscribes to position, velocity and NMT
 * state events, then enables or disables the controls depending on online state and bus. On the
 * enable path, current settings are read on a thread-pool thread and each value is posted to the
 * UI with BeginInvoke; m_enableUiFeedback is turned on only after those posts are queued, so the
 * handlers that write back to the provider ignore the initial population. Provider callbacks store
 * the latest position and velocity under m_syncLock, and a loop started on Load copies them to the
 * display every 30 ms until the form closes.
 */
using System;
using System.Windows.Forms;
using System.Threading;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.GuideValueProviders;
using Dorrevia.Toolbox.ExtensionSet1;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
	/// <summary>
	/// Class representing the encoder control subtool
	/// </summary>   
	public partial class EncoderControlSubtool : ExtensionForm
	{
		#region Fields

		/// <summary>
		/// Created in OnSetDevice for Drive, Sab, Psm and Dam devices; it stays null for any other
		/// type, and OnSetDevice then closes the form.
		/// </summary>
		private IGuideValueProvider m_guideValueProvider;

		/// <summary>
		/// Checked first by each handler that writes a setting to the provider; while false,
		/// changing a control does not push the value to the device.
		/// </summary>
		private bool m_enableUiFeedback;
		
		/// <summary>
		/// Latest values from the provider callbacks, written under m_syncLock by the update
		/// handlers and read under the same lock by the display loop.
		/// </summary>
		private double positionDeg;
		private volatile uint positionRaw;
		private volatile float velocityRps;

		/// <summary>
		/// Kept as fields so the same delegate instances can be unregistered in FormClosing.
		/// </summary>
		private PositionUpdatedEventHandler m_posUpdatedHdlr;
		private VelocityUpdatedEventHandler m_velUpdatedHdlr;

		private object m_syncLock = new object();

		/// <summary>
		/// Set at the start of FormClosing; the display loop in the Load handler exits once it sees
		/// true.
		/// </summary>
		private bool IsClosing
		{
			get;
			set;
		}

		#endregion


		#region Public

		/// <summary>
		/// Public standard constructor
		/// </summary>
		public EncoderControlSubtool()
		{
			InitializeComponent();
		}

		#endregion

		
		#region Extension Form Callbacks

		/// <summary>
		/// The order of items added to cb_source must match the index mapping in
		/// EnableEncoderControl and cb_source_SelectedIndexChanged: Drive uses 0 to 3 for actual,
		/// set, external and simulation, while Sab, Psm and Dam use 0 for external and 1 for
		/// simulation.
		/// </summary>
		protected override void OnSetDevice()
		{
			this.Text = string.Format("Encoder Control - {0}", Device.ToString());
			
			switch (Device.DeviceType)
			{
				case enumDeviceType.Drive:
					m_guideValueProvider = DeviceGuideValueProvider<DriveDevice>.GetProvider(Device as DriveDevice);
					
					cb_source.Items.Add("Actual value");
					cb_source.Items.Add("Set value");
					cb_source.Items.Add("External encoder");
					cb_source.Items.Add("Encoder simulation");

					break;

				case enumDeviceType.Sab:
					m_guideValueProvider = DeviceGuideValueProvider<SabDevice>.GetProvider(Device as SabDevice);

					cb_source.Items.Add("External encoder");
					cb_source.Items.Add("Encoder simulation");

					break;

				case enumDeviceType.Psm:
					m_guideValueProvider = DeviceGuideValueProvider<PsmDevice>.GetProvider(Device as PsmDevice);

					cb_source.Items.Add("External encoder");
					cb_source.Items.Add("Encoder simulation");

					break;

				case enumDeviceType.Dam:
					m_guideValueProvider = DeviceGuideValueProvider<DamDevice>.GetProvider(Device as DamDevice);

					cb_source.Items.Add("External encoder");
					cb_source.Items.Add("Encoder simulation");

					break;
			}

			// Check that we have a valid guide value provider
			if (m_guideValueProvider == null)
			{
				string message = "A guide value provider could not be created for {0}. The Encoder Control will close.";
				string caption = "Encoder Control";

				MessageBox.Show(this, string.Format(message, Device), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

				// Returning here keeps the handler registrations below from running against a null
				// provider.
				this.Close();

				return;
			}

			m_posUpdatedHdlr = new PositionUpdatedEventHandler(m_guideValueProvider_PositionUpdated);
			m_velUpdatedHdlr = new VelocityUpdatedEventHandler(m_guideValueProvider_VelocityUpdated);

			m_guideValueProvider.RegisterPositionEventHandler(m_posUpdatedHdlr);
			m_guideValueProvider.RegisterVelocityEventHandler(m_velUpdatedHdlr);

			// Later NMT transitions re-enable or disable the controls; FormClosing removes this
			// subscription.
			Device.NmtStateChanged += new Dorrevia.Toolbox.BusinessLogic.Device.NmtStateChangedEventhandler(Device_NmtStateChanged);

			// Offline devices, and Powerlink buses that communicate over X20, start with every
			// control disabled.
			if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
			{
				if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
				{
					// We cannot read the settings over X20
					DisableEncoderControl();
				}
				else
				{
					EnableEncoderControl();
				}
			}
			else
			{
				DisableEncoderControl();
			}
		}

		/// <summary>
		/// The event may arrive off the UI thread, so the handler re-posts itself with BeginInvoke
		/// and touches controls only on the UI thread.
		/// </summary>
		private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker)(() => Device_NmtStateChanged(sender, e)));
				return;
			}

			// Only Operational enables the controls; every other NMT state disables them.
			if (e.NewState == enumNMTState.Operational)
			{
				if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
				{
					// We cannot read the settings over X20
					DisableEncoderControl();
				}
				else
				{
					EnableEncoderControl();
				}
			}
			else
			{
				DisableEncoderControl();
			}
		}

		/// <summary>
		/// Mirrors the provider's current source into cb_source; for example ExternalEncoder
		/// becomes index 0 on a Sab device but index 2 on a Drive. Setting SelectedIndex fires
		/// cb_source_SelectedIndexChanged, which writes back only if m_enableUiFeedback is already
		/// true.
		/// </summary>
		private void EnableEncoderControl()
		{
			SetControlMode(true);


			switch (m_guideValueProvider.Source)
			{
				case GuideValueSourceType.ActualValue:
					cb_source.SelectedIndex = 0;
					break;

				case GuideValueSourceType.SetValue:
					cb_source.SelectedIndex = 1;
					break;

				case GuideValueSourceType.ExternalEncoder:
					if (Device.DeviceType == enumDeviceType.Sab || Device.DeviceType == enumDeviceType.Dam || Device.DeviceType == enumDeviceType.Psm)
					{
						cb_source.SelectedIndex = 0;
					}
					else
					{
						cb_source.SelectedIndex = 2;
					}

					break;

				case GuideValueSourceType.EncoderSimulation:
					if (Device.DeviceType == enumDeviceType.Sab || Device.DeviceType == enumDeviceType.Dam || Device.DeviceType == enumDeviceType.Psm)
					{
						cb_source.SelectedIndex = 1;
					}
					else
					{
						cb_source.SelectedIndex = 3;
					}
					
					break;
			}


			// NumericUpDown throws when Value lies outside its range, which is 0 to 31 for
			// nu_shift; in that case both the provider and the control are reset to 0.
			try
			{
				nu_shift.Value = (decimal)m_guideValueProvider.Shift;
			}
			catch
			{
				m_guideValueProvider.Shift = 0;
				nu_shift.Value = 0;
			}
			
			// Reading settings from the device happens on a worker thread so the UI stays
			// responsive; every control update inside the reads goes through BeginInvoke.
			ThreadPool.QueueUserWorkItem(o =>
			{
				// OnSetDevice runs before the form has a handle, and BeginInvoke needs one.
				while (!IsHandleCreated && !IsDisposed)
				{
					Thread.Sleep(30);
				}

				try
				{
					// An exception from either read is swallowed, so that pass never reaches the
					// line that enables UI feedback.
					ReadExternalEncoderSettings();
					ReadEncoderSimulationSettings();

					// Wait a little to allow the UI to update
					Thread.Sleep(200);

					// Initialize the UI feedback loop for the external encoder settings
					m_enableUiFeedback = true;
					// Called with null arguments once feedback is on, so the source currently
					// shown in cb_source is written to the provider.
					cb_source_SelectedIndexChanged(null, null);
				}
				catch (Exception)
				{
				}
			});
		}

		private void DisableEncoderControl()
		{
			SetControlMode(false);

			m_enableUiFeedback = true;
		}

		/// <summary>
		/// Each provider property is read on the worker thread into a local before BeginInvoke, so
		/// the posted UI delegates only copy plain values. For example, type BissB selects index 1
		/// and enables the detailed encoder fields.
		/// </summary>
		private void ReadExternalEncoderSettings()
		{
			switch (m_guideValueProvider.ExternalEncoderSettings.Type)
			{
				case ExternalEncoderType.NoEncoder:
					BeginInvoke((MethodInvoker)(() =>
					{
						cb_encoderType.SelectedIndex = 0;
						SetEncoderControlMode(false);
					}));
					break;

				case ExternalEncoderType.BissB:
					BeginInvoke((MethodInvoker)(() =>
					{
						cb_encoderType.SelectedIndex = 1;
						SetEncoderControlMode(true);
					}));
					break;

				case ExternalEncoderType.Ssi:
					BeginInvoke((MethodInvoker)(() =>
					{
						cb_encoderType.SelectedIndex = 2;
						SetEncoderControlMode(true);
					}));
					break;

				default:
					SetEncoderControlMode(false);
					break;
			}


			ushort st = m_guideValueProvider.ExternalEncoderSettings.MultiturnBits;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_multiturnBits.Value = st;
			}));


			ushort mt = m_guideValueProvider.ExternalEncoderSettings.SingleTurnBits;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_singleTurnBits.Value = mt;
			}));


			ushort a = m_guideValueProvider.ExternalEncoderSettings.AlignBits;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_alignBits.Value = a;
			}));


			ushort f = m_guideValueProvider.ExternalEncoderSettings.FlagBits;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_flagBits.Value = f;
			}));


			float freq = m_guideValueProvider.ExternalEncoderSettings.ClockFrequencyMhz;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_clockFreq.Value = (decimal)freq;
			}));


			ushort poly = m_guideValueProvider.ExternalEncoderSettings.CrcPolynomial;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_crcPoly.Value = poly;
			}));


			bool g = m_guideValueProvider.ExternalEncoderSettings.UseGrayCoding;
			BeginInvoke((MethodInvoker)(() =>
			{
				cb_grayEncoding.Checked = g;
			}));


			// An enabled encoder leaves only Disable clickable, and a disabled one leaves only
			// Enable clickable.
			bool e = m_guideValueProvider.ExternalEncoderSettings.Enable;
			BeginInvoke((MethodInvoker)(() =>
			{
				btn_enableExtEnc.Enabled = !e;
				btn_disableExtEnc.Enabled = e;
			}));
		}

		/// <summary>
		/// Same read-then-post pattern as ReadExternalEncoderSettings; the Start and Stop buttons
		/// mirror whether the simulation is already enabled.
		/// </summary>
		private void ReadEncoderSimulationSettings()
		{
			bool enabled = m_guideValueProvider.EncoderSimulationSettings.Enabled;
			BeginInvoke((MethodInvoker)(() =>
			{
				btnStart.Enabled = !enabled;
				btnStop.Enabled = enabled;
			}));


			float v = m_guideValueProvider.EncoderSimulationSettings.Velocity;
			BeginInvoke((MethodInvoker)(() =>
			{
				nuSimVel.Value = (decimal)v;
			}));


			float max = m_guideValueProvider.EncoderSimulationSettings.SpeedLimit;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_speedLimit.Value = (decimal)max;
			}));


			float a = m_guideValueProvider.EncoderSimulationSettings.Acceleration;
			BeginInvoke((MethodInvoker)(() =>
			{
				nuRampAcc.Value = (decimal)a;
			}));


			float d = m_guideValueProvider.EncoderSimulationSettings.Deceleration;
			BeginInvoke((MethodInvoker)(() =>
			{
				nuRampDec.Value = (decimal)d;
			}));


			float j = m_guideValueProvider.EncoderSimulationSettings.Jerk;
			BeginInvoke((MethodInvoker)(() =>
			{
				nu_rampJerk.Value = (decimal)j;
			}));
		}

		/// <summary>
		/// Configure the sub tool help provider with keyword and namespace
		/// </summary>
		/// <param name="provider"></param>
		protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
		{
		}

		// Called by the subtool framework when making the persistence file
		// Return null if you dont want persistence
		public override ExtensionForm.InternalExtensionState CaptureInternalState()
		{
			// Nothing is persisted: an empty state is returned, and LoadInternalState ignores
			// whatever it receives.
			return new ExtensionForm.EmptyExtensionState();
		}

		// Called when replaying
		// dont throw, do nothing if state is the wrong type
		// Will always be called before device is set
		public override void LoadInternalState(ExtensionForm.InternalExtensionState state)
		{
		}

		// return a type id that uniquely identifies your sub tool state type => to prevent full type name justify
		public override string InternalStateType()
		{
			// Names the same type that CaptureInternalState returns.
			return typeof(ExtensionForm.EmptyExtensionState).AssemblyQualifiedName;
		}

		// return a type id that uniquely identifies your sub tool => to prevent full type name justify
		public override string FormExtensionType()
		{
			// Uses the runtime type, so a subclass reports its own assembly-qualified name.
			return this.GetType().AssemblyQualifiedName;
		}

		/// <summary>
		/// Both help properties return empty strings, and ConfigureHelpProvider sets nothing.
		/// </summary>
		protected override string HelpKeyword
		{
			get { return string.Empty; }
		}

		protected override string HelpNamespace
		{
			get { return string.Empty; }
		}

		#endregion

		
		#region UI Setup

		// Enables or disables the control mode UI elements
		private void SetControlMode(bool enabled)
		{
			// Covers the source, shift, encoder-type and simulation controls, then delegates the
			// encoder detail fields to SetEncoderControlMode, so btn_enableExtEnc is set twice to
			// the same value.
			cb_source.Enabled = enabled;
			nu_shift.Enabled = enabled;
			cb_encoderType.Enabled = enabled;
			btn_enableExtEnc.Enabled = enabled;
			btn_disableExtEnc.Enabled = enabled;
			nu_speedLimit.Enabled = enabled;
			nuSimVel.Enabled = enabled;
			nuRampAcc.Enabled = enabled;
			nuRampDec.Enabled = enabled;
			nu_rampJerk.Enabled = enabled;
			btnStart.Enabled = enabled;
			btnStop.Enabled = enabled;

			SetEncoderControlMode(enabled);
		}

		// Enables or disables the encoder control UI elements
		private void SetEncoderControlMode(bool enabled)
		{
			// Leaves cb_encoderType and btn_disableExtEnc alone; the enable and disable click
			// handlers set those themselves.
			btn_enableExtEnc.Enabled = enabled;

			nu_singleTurnBits.Enabled = enabled;
			nu_multiturnBits.Enabled = enabled;
			nu_alignBits.Enabled = enabled;
			nu_flagBits.Enabled = enabled;
			nu_clockFreq.Enabled = enabled;
			nu_crcPoly.Enabled = enabled;
			cb_grayEncoding.Enabled = enabled;
		}

		/// <summary>
		/// Runs on whichever thread the provider raises it on; it only stores the values, and the
		/// display loop moves them to the controls.
		/// </summary>
		private void m_guideValueProvider_PositionUpdated(object sender, double positionDeg, uint positionRaw)
		{
			lock (m_syncLock)
			{
				this.positionDeg = positionDeg;
				this.positionRaw = positionRaw;
			}
		}

		private void m_guideValueProvider_VelocityUpdated(object sender, float velocityRps)
		{
			lock (m_syncLock)
			{
				this.velocityRps = velocityRps;
			}
		}

		#endregion


		#region UI Events

		/// <summary>
		/// Turns the selected index back into a source type using the layout built in OnSetDevice;
		/// an index outside the listed cases, such as -1 with nothing selected, leaves Source
		/// unchanged.
		/// </summary>
		private void cb_source_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			if (Device.DeviceType == enumDeviceType.Drive)
			{
				switch (cb_source.SelectedIndex)
				{
					case 0:
						m_guideValueProvider.Source = GuideValueSourceType.ActualValue;
						break;

					case 1:
						m_guideValueProvider.Source = GuideValueSourceType.SetValue;
						break;

					case 2:
						m_guideValueProvider.Source = GuideValueSourceType.ExternalEncoder;
						break;

					case 3:
						m_guideValueProvider.Source = GuideValueSourceType.EncoderSimulation;
						break;
				}
			}
			else if (Device.DeviceType == enumDeviceType.Sab || Device.DeviceType == enumDeviceType.Psm)
			{
				switch (cb_source.SelectedIndex)
				{
					case 0:
						m_guideValueProvider.Source = GuideValueSourceType.ExternalEncoder;
						break;

					case 1:
						m_guideValueProvider.Source = GuideValueSourceType.EncoderSimulation;
						break;
				}
			}
			else if (Device.DeviceType == enumDeviceType.Dam)
			{
				switch (cb_source.SelectedIndex)
				{
					case 0:
						m_guideValueProvider.Source = GuideValueSourceType.ExternalEncoder;
						break;

					case 1:
						m_guideValueProvider.Source = GuideValueSourceType.EncoderSimulation;
						break;
				}
			}
		}

		private void nu_shift_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			// The control's maximum of 31 keeps the byte cast in range.
			m_guideValueProvider.Shift = (byte)nu_shift.Value;
		}

		/// <summary>
		/// Writes the encoder type and toggles the detail fields; an index with no matching type
		/// (such as -1) only disables the fields and leaves Type as it was.
		/// </summary>
		private void cb_encoderType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			switch (cb_encoderType.SelectedIndex)
			{
				case 0:
					m_guideValueProvider.ExternalEncoderSettings.Type = ExternalEncoderType.NoEncoder;
					SetEncoderControlMode(false);
					break;

				case 1:
					m_guideValueProvider.ExternalEncoderSettings.Type = ExternalEncoderType.BissB;
					SetEncoderControlMode(true);
					break;

				case 2:
					m_guideValueProvider.ExternalEncoderSettings.Type = ExternalEncoderType.Ssi;
					SetEncoderControlMode(true);
					break;

				default:
					SetEncoderControlMode(false);

					break;
			}
		}

		private void nu_singleTurnBits_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			// Each settings handler writes one property as soon as its control changes; the ushort
			// casts drop any fraction, though these controls have no decimal places.
			m_guideValueProvider.ExternalEncoderSettings.SingleTurnBits = (ushort)nu_singleTurnBits.Value;
		}

		private void nu_multiturnBits_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.ExternalEncoderSettings.MultiturnBits = (ushort)nu_multiturnBits.Value;
		}

		private void nu_alignBits_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.ExternalEncoderSettings.AlignBits = (ushort)nu_alignBits.Value;
		}

		private void nu_flagBits_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.ExternalEncoderSettings.FlagBits = (ushort)nu_flagBits.Value;
		}

		private void nu_clockFreq_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			// nu_clockFreq has two decimal places, so a value such as 1.25 reaches the provider as
			// 1.25f.
			m_guideValueProvider.ExternalEncoderSettings.ClockFrequencyMhz = (float)nu_clockFreq.Value;
		}
		
		private void nu_crcPoly_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.ExternalEncoderSettings.CrcPolynomial = (ushort)nu_crcPoly.Value;
		}

		private void cb_grayEncoding_CheckedChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.ExternalEncoderSettings.UseGrayCoding = cb_grayEncoding.Checked;
		}

		/// <summary>
		/// Enabling the encoder locks its configuration: the detail fields and type combo are
		/// disabled, Disable becomes clickable, and the provider is started.
		/// </summary>
		private void btn_enableExtEnc_Click(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.ExternalEncoderSettings.Enable = true;

			SetEncoderControlMode(false);
			cb_encoderType.Enabled = false;
			btn_disableExtEnc.Enabled = true;

			m_guideValueProvider.Start();
		}

		/// <summary>
		/// Reverses the enable click: the configuration fields and type combo become editable
		/// again, Disable is greyed out, and the provider is stopped.
		/// </summary>
		private void btn_disableExtEnc_Click(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.ExternalEncoderSettings.Enable = false;

			SetEncoderControlMode(true);
			cb_encoderType.Enabled = true;
			btn_disableExtEnc.Enabled = false;

			m_guideValueProvider.Stop();
		}
		
		private void nuSimVel_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.EncoderSimulationSettings.Velocity = (float)nuSimVel.Value;
		}
		
		private void nuRampAcc_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.EncoderSimulationSettings.Acceleration = (float)nuRampAcc.Value;
		}

		private void nuRampDec_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.EncoderSimulationSettings.Deceleration = (float)nuRampDec.Value;
		}

		private void nu_speedLimit_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.EncoderSimulationSettings.SpeedLimit = (float)nu_speedLimit.Value;
		}

		private void nu_rampJerk_ValueChanged(object sender, EventArgs e)
		{
			if (!m_enableUiFeedback)
			{
				return;
			}

			m_guideValueProvider.EncoderSimulationSettings.Jerk = (float)nu_rampJerk.Value;
		}

		/// <summary>
		/// Unlike the settings handlers, this handler and btnStop_Click are not gated by
		/// m_enableUiFeedback; the buttons are toggled so only the opposite action stays clickable.
		/// </summary>
		private void btnStart_Click(object sender, EventArgs e)
		{
			m_guideValueProvider.EncoderSimulationSettings.Enabled = true;

			btnStart.Enabled = false;
			btnStop.Enabled = true;

			m_guideValueProvider.Start();
		}

		private void btnStop_Click(object sender, EventArgs e)
		{
			m_guideValueProvider.EncoderSimulationSettings.Enabled = false;

			btnStart.Enabled = true;
			btnStop.Enabled = false;

			m_guideValueProvider.Stop();
		}

		private void EncoderControlSubtool_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Set first so the display loop stops posting updates while the form is torn down.
			this.IsClosing = true;

			Device.NmtStateChanged -= Device_NmtStateChanged;

			if (m_guideValueProvider != null)
			{
				m_guideValueProvider.UnregisterPositionEventHandler(m_posUpdatedHdlr);
				m_guideValueProvider.UnregisterVelocityEventHandler(m_velUpdatedHdlr);

				// Stopping the simulation here also calls Stop on the provider and clears its
				// simulation Enabled flag when the form closes.
				btnStop_Click(null, null);
			}

			m_posUpdatedHdlr = null;
			m_velUpdatedHdlr = null;
		}

		private void EncoderControlSubtool_Load(object sender, EventArgs e)
		{
			// Polls every 30 ms instead of updating from each provider event; a BeginInvoke that
			// throws after the handle is gone is swallowed, and the loop ends once the form is
			// disposing, disposed or closing.
			ThreadPool.QueueUserWorkItem(o =>
			{
				while (!IsHandleCreated)
				{
					Thread.Sleep(30);
				}
				
				while (!Disposing && !IsDisposed && !IsClosing)
				{
					Thread.Sleep(30);

					try
					{
						BeginInvoke((MethodInvoker)(() =>
						{
							// The lock gives a matching read of the fields stored by the update
							// handlers; positionDeg is a double and not volatile.
							lock (m_syncLock)
							{
								positionVis1.Position = positionDeg;
								// The format "##0.0##" keeps at least one decimal and at most
								// three, for example 12.34567 shows as "12.346" and 5 as "5.0".
								tb_posGuideValue.Text = positionDeg.ToString("##0.0##");
								tb_velGuideValue.Text = velocityRps.ToString("##0.0##");
							}
						}));
					}
					catch (Exception)
					{
					}
				}
			});
		}
		
		#endregion

	}
}
