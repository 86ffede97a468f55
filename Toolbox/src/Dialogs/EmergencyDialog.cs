/*
 * Pops up one modal window for each distinct pair of device and emergency error code, and ignores
 * repeats of a pair while its window is open. Show can be called from any thread. It records the
 * pair in a static, lock-guarded map and, if the pair is new, queues a thread-pool item that
 * marshals to MainForm's UI thread to build and show the dialog. form_FormClosed removes the pair
 * so the same code can pop up again. The buttons send an NMT reset, or a reset followed by a
 * start, on pool threads so the window stays responsive. MainForm must be set before Show is
 * called.
 */
using Dorrevia.Toolbox.BusinessLogic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.Dialogs
{
	/// <summary>
	/// A form that will popup upon receiving an emergency message
	/// </summary>
	public class EmergencyDialog : Form
	{
		#region "Fields"

		private static object m_syncLock = new object();
		/// <summary>
		/// Holds, for each device, the error codes whose dialog is currently open. Every access
		/// takes m_syncLock, because Show may run on any thread while the close handler runs on the
		/// UI thread. For example, calling Show(dev, 0x1000, …) twice gives one dialog; after it
		/// closes, a third call shows a new one.
		/// </summary>
		private static Dictionary<Device, HashSet<uint>> m_currentEmergencies = new Dictionary<Device, HashSet<uint>>();

		#endregion
		
		#region "Properties"

		/// <summary>
		/// The main form of the Toolbox used when invoking dialogs
		/// </summary>
		internal static MainForm MainForm { get; set; }

		/// <summary>
		/// The <see cref="Device">device</see> that sent the emergency message
		/// </summary>
		public Device Device { get; private set; }

		/// <summary>
		/// The emergency error code
		/// </summary>
		public uint ErrorCode { get; private set; }

		#endregion

		#region "Initialization"

		/// <summary>
		/// Create a new instance of <see cref="EmergencyDialog"/>
		/// </summary>
		private EmergencyDialog()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Shows a dialog detailing an emergency message just received from a <see cref="Device"/> with a given ID
        /// </summary>
        /// <param name="device"></param>
        /// <param name="errorCode"></param>
        /// <param name="message"></param>
        public static void Show(Device device, uint errorCode, string message)
        {
            WaitCallback createNew = null;
            lock (m_syncLock)
            {
                // A device's set is created on its first emergency and stays in the map
                // afterwards, even when it is empty.
                if (!m_currentEmergencies.ContainsKey(device))
                    m_currentEmergencies.Add(device, new HashSet<uint>());

                // A pair whose dialog is still open is ignored; returning from inside the lock
                // releases it.
                if (m_currentEmergencies[device].Contains(errorCode))
                    return;
                m_currentEmergencies[device].Add(errorCode);

                if (createNew == null)
                    createNew = delegate(object o)
                                    {
                                        // BeginInvoke builds and shows the form on MainForm's UI
                                        // thread, so the pool item only posts the work and
                                        // returns.
                                        MainForm.BeginInvoke((MethodInvoker)delegate
                                                                         {
                                                                             EmergencyDialog emergency = new EmergencyDialog();
                                                                             emergency.ErrorCode = errorCode;
                                                                             emergency.Device = device;
                                                                             emergency.Text =
                                                                                 String.Format(
                                                                                     "Emergency 0x{0} at device with ID {1}",
                                                                                     errorCode.ToString("X"), device.ID.ToString());
                                                                             emergency.txt_message.Text = message;
                                                                             emergency.FormClosed += form_FormClosed;

																		     // ShowDialog runs a modal loop on the UI thread
																		     // until the user closes the window; form_FormClosed
																		     // then frees the pair.
																		     emergency.ShowDialog();
                                                                         });
                                    };

                ThreadPool.QueueUserWorkItem(createNew);
                
            }
        }

        /// <summary>
        /// Frees the pair so a later emergency with the same code from this device opens a dialog
        /// again. The device's set always exists here, because Show created it before the dialog
        /// was shown.
        /// </summary>
        private static void form_FormClosed(object sender, FormClosedEventArgs e)
		{
			lock (m_syncLock)
			{
				m_currentEmergencies[(sender as EmergencyDialog).Device].Remove((sender as EmergencyDialog).ErrorCode);
			}
		}

		#endregion

		#region "FormUI"

		private void bnt_ok_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btn_nmtReset_Click( object sender, EventArgs e )
		{
			// The reset runs on a pool thread so the dialog does not block while the bus call is
			// made.
			ThreadPool.QueueUserWorkItem( delegate( object o )
			{
				BusManager.Instance.ResetRemoteNode( Device.ID );
			} );
		}

		/// <summary>
		/// Resets the node, waits 200 ms, then polls every 100 ms until the device manager reports
		/// PreOperational, and only then starts the node. The wait cursor stays until that point.
		/// </summary>
		private void btn_nmtResetAndStart_Click(object sender, EventArgs e) 
		{
			Cursor = Cursors.WaitCursor;
			ThreadPool.QueueUserWorkItem( delegate( object o )
			{
				BusManager.Instance.ResetRemoteNode( Device.ID );
				Thread.Sleep( 200 );

				while (DeviceManager.Instance.DeviceNmtState( Device ) != enumNMTState.PreOperational)
					Thread.Sleep( 100 );

				BusManager.Instance.StartRemoteNode( Device.ID );

				// This part runs on a pool thread, so the cursor is restored through BeginInvoke
				// on the form's own thread.
				BeginInvoke((MethodInvoker) delegate
				                            {
				                            	Cursor = Cursors.Default;
				                            });
			} );
		}

		/// <summary>
		/// Dispose this instance of <see cref="EmergencyDialog"/>
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
        }

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.btn_nmtReset = new System.Windows.Forms.Button();
			this.bnt_ok = new System.Windows.Forms.Button();
			this.txt_message = new System.Windows.Forms.TextBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btn_nmtResetAndStart = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// btn_nmtReset
			// 
			this.btn_nmtReset.Location = new System.Drawing.Point(91, 64);
			this.btn_nmtReset.Name = "btn_nmtReset";
			this.btn_nmtReset.Size = new System.Drawing.Size(75, 35);
			this.btn_nmtReset.TabIndex = 0;
			this.btn_nmtReset.Text = "NMT Reset";
			this.btn_nmtReset.UseVisualStyleBackColor = true;
			this.btn_nmtReset.Click += new System.EventHandler(this.btn_nmtReset_Click);
			// 
			// bnt_ok
			// 
			this.bnt_ok.Location = new System.Drawing.Point(12, 64);
			this.bnt_ok.Name = "bnt_ok";
			this.bnt_ok.Size = new System.Drawing.Size(75, 35);
			this.bnt_ok.TabIndex = 1;
			this.bnt_ok.Text = "&OK";
			this.bnt_ok.UseVisualStyleBackColor = true;
			this.bnt_ok.Click += new System.EventHandler(this.bnt_ok_Click);
			// 
			// txt_message
			// 
			this.txt_message.Location = new System.Drawing.Point(58, 12);
			this.txt_message.Multiline = true;
			this.txt_message.Name = "txt_message";
			this.txt_message.ReadOnly = true;
			this.txt_message.Size = new System.Drawing.Size(189, 46);
			this.txt_message.TabIndex = 3;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Dorrevia.Toolbox.Properties.Resources.exclamation;
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(40, 40);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// btn_nmtResetAndStart
			// 
			this.btn_nmtResetAndStart.Location = new System.Drawing.Point(172, 64);
			this.btn_nmtResetAndStart.Name = "btn_nmtResetAndStart";
			this.btn_nmtResetAndStart.Size = new System.Drawing.Size(75, 35);
			this.btn_nmtResetAndStart.TabIndex = 4;
			this.btn_nmtResetAndStart.Text = "NMT Reset and Start";
			this.btn_nmtResetAndStart.UseVisualStyleBackColor = true;
			this.btn_nmtResetAndStart.Click += new System.EventHandler(this.btn_nmtResetAndStart_Click);
			// 
			// EmergencyDialog
			// 
			this.AcceptButton = this.bnt_ok;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(261, 107);
			this.Controls.Add(this.btn_nmtResetAndStart);
			this.Controls.Add(this.txt_message);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.bnt_ok);
			this.Controls.Add(this.btn_nmtReset);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EmergencyDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EmergencyDialog";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

		#endregion

		#endregion

		#region FormFields
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btn_nmtReset;
		private System.Windows.Forms.Button bnt_ok;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TextBox txt_message;
		private System.Windows.Forms.Button btn_nmtResetAndStart;

		#endregion
	}
}
