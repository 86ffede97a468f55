/*
 * Hosts a docked form that runs an inertia measurement on a drive device and shows the result.
 * OnSetDevice hooks the device's DS402 drive control. A state change from OperationEnabled to
 * SwitchOnDisabled reads the measured inertia, logs it and shows it. Any mode change away from the
 * inertia measurement mode is reverted, or the form closes if that fails. The Start and Abort
 * buttons drive the measurement through auto-startup and a state transition. Closing the form
 * removes both event handlers that OnSetDevice added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.ExtensionSet500;

using WeifenLuo.WinFormsUI.Docking;
using System.IO;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    public class ISDInertiaModeSubtool : ExtensionForm
    {
        /// <summary>
        /// Designer container; Dispose releases it when it was created.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region API functions

        /// <summary>
        /// Roots the help file at the application folder, while HelpNamespace below gives the same
        /// file as a relative path.
        /// </summary>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, "Help\\ExtensionSet1.chm");
            provider.SetShowHelp(this, true);
        }

        /// <summary>
        /// Returns a string, that describe the full path and filename of the corresponding chm help file.
        /// </summary>
        protected override string HelpNamespace
        {
            get { return "Help\\ExtensionSet1.chm"; }
        }

        /// <summary>
        /// Returns a string, that describe the keyword used for Associative Lookups into the index.
        /// </summary>
        protected override string HelpKeyword
        {
            get { return "Inertia Measurement Mode"; }
        }

        #endregion

        private System.Windows.Forms.Button btn_startMeasurement;
        private System.Windows.Forms.Button btn_abort;
        private System.Windows.Forms.Label lblInertia;
        private System.Windows.Forms.TextBox textBox1;

        /// <summary>
        /// The device is not known yet; event wiring waits for OnSetDevice.
        /// </summary>
        public ISDInertiaModeSubtool()
        {
            InitializeComponent();
        }


        #region API functions
        /// <summary>
        /// Sets the updated device for this sub tool. 
        /// </summary>
        protected override void OnSetDevice()
        {
            //Set a specific title and ID for the new tool
            this.Text = String.Format("Inertia Measurement Mode [ID = {0}]", Device.ID);

            //Get drive control
            DriveControlDs402 m_driveControl = DriveControlDs402.GetDriveControl(Device as DriveDevice);


            //Subscribe to the StateChanged event
            StateChangedEventHandler onStateChangedHandler = (sender, e) =>
            {
                // Only the drop from OperationEnabled to SwitchOnDisabled counts as a finished
                // measurement; other transitions are ignored.
                if (e.NewState.StateId == DriveStates.SwitchOnDisabled.StateId &&
                    e.OldState == DriveStates.OperationEnabled)
                {
                    //One can read the inertia calculated using object dictionary 8201
                    float calcInertia;
                    // The blocking read runs on whatever thread raised StateChanged, before any UI
                    // work.
                    Device.ReadSync(new ODMultiplexer(0x2009), out calcInertia);
                    StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.HighLevel, "{0}: Inertia measured: {1} kg*m²", Device.ToString(), calcInertia);
                    // The lambda captures the float just read, so the queued update shows this
                    // measurement's value.
                    MethodInvoker del = new MethodInvoker(() => { this.textBox1.Text = calcInertia.ToString(); });
                    // BeginInvoke queues the text box update on the form's thread without waiting
                    // for it, since the handler may run on another thread.
                    BeginInvoke(del);
                }
            };

            // The handler is a local delegate so the same instance can be removed in FormClosed;
            // an anonymous lambda could not be unsubscribed.
            m_driveControl.StateChanged += onStateChangedHandler;

            //Subscribe to the ModeChanged event and restore the inertia measurement mode when the mode is changed
            void onModeChangedHandler(Object sender, EventArgs e)
            {
                // Once the inertia mode is active again, this test fails and the handler does
                // nothing, so restoring the mode does not loop.
                if (m_driveControl.CurrentMode != DriveModes.IsdInertiaMeasurement)
                {
                    // Both branches do the same work; the first only posts it to the form's thread
                    // when the event arrives off that thread.
                    if (this.InvokeRequired)
                    {
                        MethodInvoker del = new MethodInvoker(() =>
                        {
                            Cursor = Cursors.WaitCursor;

                            // SetModeSync returns whether the mode was applied within the given
                            // 5000 timeout, and the wait cursor stays up for that time.
                            bool modeSet = DriveControlDs402.GetDriveControl(Device as DriveDevice).SetModeSync(DriveModes.IsdInertiaMeasurement.ModeId, 5000);

                            Cursor = Cursors.Default;

                            // On success the mode's default values are reapplied; on failure the
                            // subtool closes instead of running in another mode.
                            if (modeSet)
                                m_driveControl.SetDefaultValues();
                            else
                                this.Close();
                        });

                        this.BeginInvoke(del);
                    }
                    else
                    {
                        Cursor = Cursors.WaitCursor;

                        bool modeSet = DriveControlDs402.GetDriveControl(Device as DriveDevice).SetModeSync(DriveModes.IsdInertiaMeasurement.ModeId, 5000);

                        Cursor = Cursors.Default;

                        if (modeSet)
                            m_driveControl.SetDefaultValues();
                        else
                            this.Close();
                    }
                }
            }
            // Registered after StateChanged; both subscriptions last until FormClosed removes
            // them.
            m_driveControl.CurrentModeChanged += onModeChangedHandler;

            //Unsubscribe from events in case of the form closed
            FormClosed += (sender, e) =>
            {
                m_driveControl.StateChanged -= onStateChangedHandler;
                m_driveControl.CurrentModeChanged -= onModeChangedHandler;
            };
        }
        #endregion

        /// <summary>
        /// Start measurement.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void btn_startMeasurement_Click(object sender, EventArgs e)
        {
            StandardOutput.WriteLine(OutputWindow.OutputType.Information, LoggingLevel.HighLevel, "{0}: Starting inertia measurement.", Device.ToString());
            (Device as DriveDevice).DoAutoStartup();
        }

        /// <summary>
        /// Abort measurement.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void btn_abort_Click(object sender, EventArgs e)
        {
            // The drive control is looked up again from Device on each click rather than kept in a
            // field.
            DriveControlDs402 m_driveControl = DriveControlDs402.GetDriveControl(Device as DriveDevice);

            // Abort acts only while the drive is operating or auto-startup has begun; in any other
            // state the click does nothing.
            if (m_driveControl.CurrentState.StateId == DriveStates.OperationEnabled.StateId ||
                DriveExtensions.AutoStartupInitiated(Device as DriveDevice))
            {
                // Leaving OperationEnabled for ReadyToSwitchOn does not match the SwitchOnDisabled
                // test above, so no inertia is read on abort.
                m_driveControl.TransitionToState(DriveStates.ReadyToSwitchOn);
            }

        }

        /// <summary>
        /// Capture the internal state of the extension as a serializable object.
        /// </summary>
        /// <returns></returns>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            // The form keeps no settings, so its captured state is an empty object.
            return new EmptyExtensionState();
        }

        public override string InternalStateType()
        {
            // Paired with CaptureInternalState: the name of the empty state type returned there.
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            // Assembly-qualified name of this form type, reported alongside the state type.
            return typeof(ISDInertiaModeSubtool).AssemblyQualifiedName;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_startMeasurement = new System.Windows.Forms.Button();
            this.btn_abort = new System.Windows.Forms.Button();
            this.lblInertia = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btn_startMeasurement
            // 
            this.btn_startMeasurement.Location = new System.Drawing.Point(12, 12);
            this.btn_startMeasurement.Name = "btn_startMeasurement";
            this.btn_startMeasurement.Size = new System.Drawing.Size(88, 44);
            this.btn_startMeasurement.TabIndex = 0;
            this.btn_startMeasurement.Text = "Start measurement";
            this.btn_startMeasurement.UseVisualStyleBackColor = true;
            this.btn_startMeasurement.Click += new System.EventHandler(this.btn_startMeasurement_Click);
            // 
            // btn_abort
            // 
            this.btn_abort.Location = new System.Drawing.Point(109, 12);
            this.btn_abort.Name = "btn_abort";
            this.btn_abort.Size = new System.Drawing.Size(88, 44);
            this.btn_abort.TabIndex = 1;
            this.btn_abort.Text = "Abort";
            this.btn_abort.UseVisualStyleBackColor = true;
            this.btn_abort.Click += new System.EventHandler(this.btn_abort_Click);
            // 
            // lblInertia
            // 
            this.lblInertia.AutoSize = true;
            this.lblInertia.Location = new System.Drawing.Point(39, 80);
            this.lblInertia.Name = "lblInertia";
            this.lblInertia.Size = new System.Drawing.Size(125, 13);
            this.lblInertia.TabIndex = 2;
            this.lblInertia.Text = "Measured inertia (kg/m²):";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 96);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(185, 20);
            this.textBox1.TabIndex = 3;
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // ISDInertiaModeSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(209, 129);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lblInertia);
            this.Controls.Add(this.btn_abort);
            this.Controls.Add(this.btn_startMeasurement);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ISDInertiaModeSubtool";
            this.Text = "ISDInertiaModeSubtool";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
