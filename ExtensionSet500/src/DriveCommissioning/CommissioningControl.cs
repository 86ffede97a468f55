using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Threading;

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
	/// <summary>
	/// Base panel for one commissioning run. Subclasses must override ButtonRun, ButtonAbort and
	/// InfoLabel, because the base getters return null and RunCommissioning uses them without null
	/// checks.
	/// </summary>
	public class CommissioningControl : UserControl
	{
		/// <summary>
		/// Bit in status bits that contains commisioning completed.
		/// </summary>
		protected readonly byte COMPLETED_BIT = 10;

		/// <summary>
		/// Bit in status bits that contains commisioning failed.
		/// </summary>
		protected readonly byte FAILED_BIT = 12;

		/// <summary>
		/// Bit in status bits that contains commisioning running.
		/// </summary>
		protected readonly byte RUNNING_BIT = 13;

		#region Form Fields

		protected volatile bool m_commissioningRunning;
	    private volatile bool m_commissioningAborted;

	    #endregion

		#region Properties

		/// <summary>
		/// The drive to display.
		/// </summary>
		public DriveDevice Device { get; set; }

		/// <summary>
		/// The main drive control button, for starting and stopping commissioning.
		/// You must override this in the subclass.
		/// </summary>
		protected virtual Button ButtonRun
		{
			get { return null; }
		}

		/// <summary>
		/// The "Abort commissioning" button.
		/// You must override this in the subclass.
		/// </summary>
		protected virtual Button ButtonAbort
		{
			get { return null; }
		}

		/// <summary>
		/// The label to tell the user what's going on.
		/// You must override this in the subclass.
		/// </summary>
		protected virtual Label InfoLabel
		{
			get { return null; }
		}

		/// <summary>
		/// The mode of operation to run commissioning in.
		/// </summary>
		protected virtual enumModesOfOperation CommissioningMode
		{
			get { return 0; }
		}

		/// <summary>
		/// The message box title.
		/// </summary>
		protected virtual string MessageBoxCaption
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// The message box text.
		/// </summary>
		protected virtual string MessageBoxText
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// The initial text to show in the info label when commissioning begins.
		/// </summary>
		protected virtual string InfoTextDefault
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// The text to show in the info label while commissioning is running.
		/// </summary>
		protected virtual string InfoTextRunning
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// The text to show in the info label after the commissioning completed successfully.
		/// </summary>
		protected virtual string InfoTextComplete
		{
			get
			{
				return String.Empty;
			}
		}

		#endregion

		public CommissioningControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The readonly bit numbers can only be set here. The call chains to this(), so
		/// InitializeComponent runs before the default bits 10, 12 and 13 are replaced.
		/// </summary>
		public CommissioningControl(byte completedBit, byte failedBit, byte runningBit) : this()
		{
			COMPLETED_BIT = completedBit;
			FAILED_BIT = failedBit;
			RUNNING_BIT = runningBit;
		}

		#region Form Events

		private void CommissioningControl_Load(object sender, EventArgs e)
		{
			// The base InfoLabel returns null, so the control loads without a subclass (for
			// example, in the designer) and the exception is swallowed.
			try
			{
				InfoLabel.Text = InfoTextDefault;
			}
			catch
			{
				// ignored
			}
		}

		#endregion

		#region Commissioning Handling

		/// <summary>
		/// Call this from the subclass to start commissioning. The user is prompted for confirmation
		/// and the sequence is only started if the user selects OK.
		/// </summary>
		protected void RunCommissioning()
		{
			// Each of these guards returns without prompting the user or touching the drive.
			if (Device == null)
			{
				return;
			}

			var driveControl = DriveControlDs402.GetDriveControl(Device);
			if (driveControl == null)
			{
				return;
			}

			if (driveControl.CurrentMode.ModeId != CommissioningMode)
			{
				return;
			}

			driveControl.StateChanged += DriveControl_StateChanged;

			m_commissioningAborted = false;
			m_commissioningRunning = false;

			var cyclicMode = CommissioningUtil.CyclicMode(Device);
			int waitTime = cyclicMode ? CommissioningUtil.WAIT_TIME_CYCLIC : CommissioningUtil.WAIT_TIME_ACYCLIC;
			if (!CommissioningUtil.PromptOnCalibrationStart(ParentForm, MessageBoxCaption, MessageBoxText))
			{
				return;
			}

			// A drive left in Fault is reset before the startup attempt below.
			if (driveControl.CurrentState == DriveStates.Fault)
			{
				Device.ResetError();
			}

			// disable the run button while we are running commissioning
			ButtonRun.Enabled = false;
			ButtonAbort.Enabled = true;

			InfoLabel.Text = InfoTextRunning;

			// If not running in cyclic mode, read the control word from the drive.
			if (!cyclicMode)
			{
				Device.ReadSync(CommissioningUtil.controlWordMux, out ushort statusWord);
			}

			// put the drive in the "operation enabled" state
			Cursor = Cursors.WaitCursor;
			// DoAutoStartupDS402 blocks the UI thread until it returns, so the wait cursor is
			// shown for that time.
			var success = Device.DoAutoStartupDS402();
			Cursor = Cursors.Default;

			if (!success)
			{
				// The state is read after the failed startup so the message only offers an error
				// reset when the drive is actually in Fault.
				var resetError = driveControl.CurrentState == DriveStates.Fault;
				var resetErrorMsg = resetError ? "reset the drive error and " : "";
				string message =
					"Unable to power up the drive. Click OK to " + resetErrorMsg + "retry calibrating or Cancel to abort the calibration.";
				if (MessageBox.Show(ParentForm, message, MessageBoxCaption, MessageBoxButtons.OKCancel,
					    MessageBoxIcon.Error) == DialogResult.OK)
				{
					if (resetError)
					{
						Cursor = Cursors.WaitCursor;
						Device.ResetError();
						Cursor = Cursors.Default;
					}

					// A retry runs the whole sequence again, including the confirmation prompt.
					RunCommissioning();
				}
				else
				{
					if (driveControl.CurrentState == DriveStates.Fault)
					{
						OnDriveFault();
					}
					// Cancelling still goes through the completion path. That path unsubscribes,
					// re-enables Run and, because the aborted flag is false, switches the drive
					// off.
					OnMeasurementCompleted(driveControl);
				}
				return;
			}

		    // register for updates
		    if (SetCommissioningParameters(driveControl, cyclicMode))
		    {
		        // Status updates are subscribed only after the subclass accepts the parameters.
		        // The base SetCommissioningParameters returns false, so nothing starts without an
		        // override.
		        driveControl.StatusWordReceived += DriveControl_StatusWordReceived;
		        // Bit 4 is cleared and then set, giving the drive a rising edge. Each Thread.Sleep
		        // blocks the UI thread so the drive sees each level: 35 ms when the status word is
		        // cyclic, otherwise 200 ms.
		        Thread.Sleep(waitTime);
		        driveControl.CurrentControlWord[4] = false;
		        CommissioningUtil.SendControlWord(Device, driveControl, driveControl.CurrentControlWord);
		        Thread.Sleep(waitTime);
		        driveControl.CurrentControlWord[4] = true;
		        CommissioningUtil.SendControlWord(Device, driveControl, driveControl.CurrentControlWord);
		    }
		    else
		    {
		        driveControl.StateChanged -= DriveControl_StateChanged;
		        ButtonRun.Enabled = true;
		        ButtonAbort.Enabled = false;
		        InfoLabel.Text = "Unable to set the commissioning parameters.";
		        driveControl.Device.SwitchOff();
		    }
		}


		/// <summary>
		/// This may be raised off the UI thread. Both callees marshal themselves through
		/// BeginInvoke.
		/// </summary>
		protected void DriveControl_StatusWordReceived(object sender, EventArgs e)
		{
		    var driveControl = DriveControlDs402.GetDriveControl(Device);

            OnMeasurementOngoing(driveControl);

            // The abort flag also ends the run here, so the next status word after an abort
            // completes it even if the procedure bit is still set.
            if (CommissioningActive(driveControl))
            {
                m_commissioningRunning = true;
            }
            if ((m_commissioningRunning && CommissioningCompleted(driveControl)) || m_commissioningAborted)
            {
                m_commissioningRunning = false;
                OnMeasurementCompleted(driveControl);
            }
        }

        private void DriveControl_StateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.NewState == DriveStates.Fault)
            {
                OnDriveFault();
            }
        }

		/// <summary>
		/// This method should be overridden to set commissioning parameters:
        /// 1) Unmap and re-map the CW and SW to get a quick response when manipulating the CW and reading the SW
        /// 2) Set any specifics required for calibrating the particular measurement
        ///
		/// Please note that resetting the drive ERROR may be necessary if the drive has been in the ERROR state
		/// during a commissioning attempt.
		/// 
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		/// <param name="cyclicMode">Check whether the Status Word is a part of a cyclic (PDO) channel.</param>
		protected virtual bool SetCommissioningParameters(DriveControlDs402 driveControl, bool cyclicMode)
		{
			return false;
		}

		/// <summary>
		/// The abort runs on a pool thread because AbortCommissioningProcedure sleeps and switches
		/// the drive off. The flag is set first so a status word arriving meanwhile reports
		/// "aborted" instead of a status.
		/// </summary>
		protected void AbortCommissioning()
		{
			Cursor = Cursors.WaitCursor;
			ThreadPool.QueueUserWorkItem(o =>
		    {
                m_commissioningAborted = true;
		        CommissioningUtil.AbortCommissioningProcedure(Device, CommissioningMode);
		        m_commissioningRunning = false;

			    try
				{
				    // BeginInvoke throws if the control has no handle (for example, after it is
				    // disposed). That is swallowed, so the pool thread never faults.
				    BeginInvoke(new MethodInvoker(() =>
					{
						ButtonRun.Enabled = true;
						ButtonAbort.Enabled = false;
					    Cursor = Cursors.Default;
					}));
				}
				catch
				{
					// ignored
				}
		    });
		}

		/// <summary>
		/// Determine whether the commissioning procedure is still active.
		/// This default implementation only checks bit 12 of the Status Word.
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		/// <returns>Whether the commissioning procedure is still active.</returns>
		protected virtual bool CommissioningActive(DriveControlDs402 driveControl)
		{
			// This is the inverse of CommissioningCompleted; both read the same bit 12.
			return driveControl.CurrentStatusWord[12];
		}

		/// <summary>
		/// Determine whether the commissioning procedure is finished.
		/// This default implementation only checks bit 12 of the Status Word.
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		/// <returns>Whether the commissioning procedure is finished.</returns>
		protected virtual bool CommissioningCompleted(DriveControlDs402 driveControl)
		{
			return !driveControl.CurrentStatusWord[12];
		}

		#endregion

		#region CallBack Sections

		/// <summary>
		/// Called by the form when the procedure is completed.
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		protected void OnMeasurementCompleted(DriveControlDs402 driveControl)
		{
			// Status events can arrive on another thread, so the call is re-posted to the UI
			// thread.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => OnMeasurementCompleted(driveControl)));
				return;
			}

            try
			{
			    driveControl.StateChanged -= DriveControl_StateChanged;
				driveControl.StatusWordReceived -= DriveControl_StatusWordReceived;
			}
			catch
			{
				// ignored
			}

			// restore the ability to run the commissioning, and disable the button to cancel commissioning
			ButtonRun.Enabled = true;
			ButtonAbort.Enabled = false;

		    // On abort the drive is not switched off here, because AbortCommissioningProcedure
		    // already did it.
		    if (m_commissioningAborted)
		    {
		        InfoLabel.Text = "Procedure aborted by the user.";
		    }
		    else
		    {
		        InfoLabel.Text = CommissioningStatus(driveControl);

		        // The subclass reads the final values while the drive is still powered; SwitchOff
		        // follows.
		        OnMeasurementCompletedSpec(driveControl);

		        driveControl.Device.SwitchOff();
		    }
        }

        private string CommissioningStatus(DriveControlDs402 driveControl)
        {
			// The descriptions of the completed bit and the running bit are joined with no
			// separator.
			return $"The procedure ended with status \"{driveControl.CurrentMode.GetStatusBitDescription(COMPLETED_BIT)}{
				driveControl.CurrentMode.GetStatusBitDescription(RUNNING_BIT)}\" ";
        }

        /// <summary>
		/// Called when the procedure has completed successfully, before the drive is switched off.
		/// The final values can be viewed or stored/logged for later viewing.
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		protected virtual void OnMeasurementCompletedSpec(DriveControlDs402 driveControl)
		{
		}

		/// <summary>
		/// This method is called when the Status Word is updated. Only used for presenting ongoing data.
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		protected void OnMeasurementOngoing(DriveControlDs402 driveControl)
		{
		    if (InvokeRequired)
		    {
		        BeginInvoke(new MethodInvoker(() => OnMeasurementOngoing(driveControl)));
		        return;
		    }

            OnMeasurementOngoingSpec(driveControl);
		}

		/// <summary>
		/// The Status Word is updated at the same time as new measurements are gathered. 
		/// These values can be viewed or stored/logged for later viewing.
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		protected virtual void OnMeasurementOngoingSpec(DriveControlDs402 driveControl)
		{
		}

		private void OnDriveFault()
		{
			m_commissioningRunning = false;

			// BeginInvoke needs a window handle, so the updates are only posted once the handle
			// exists.
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(() =>
				{
					ButtonRun.Enabled = true;
					ButtonAbort.Enabled = false;
					InfoLabel.Text = "The drive is in a Fault state. Reset the error for restarting commissioning.";
				}));
			}
		}

		/// <summary>
		/// Get the error code, which will be output to the user to explain this error.
		/// </summary>
		/// <param name="driveControl">The object through which all drive control can be performed.</param>
		/// <returns>The error code value that was returned by the device.</returns>
		protected virtual string ErrorCode(DriveControlDs402 driveControl)
		{
			return string.Empty;
		}

		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    SuspendLayout();
		    // 
		    // CommissioningControl
		    // 
		    AutoScaleDimensions = new SizeF(6F, 13F);
		    AutoScaleMode = AutoScaleMode.Font;
		    Name = "CommissioningControl";
		    Load += new EventHandler(CommissioningControl_Load);
		    ResumeLayout(false);
		}

		private IContainer components;

		#endregion
	}
}
