/*
 * Assigns a new CAN ID to a device over the bus and waits for the device to confirm it with a
 * heartbeat. Starting an assignment stores the chosen ID, subscribes this form to messages with
 * identifier 0x700 plus that ID, and sends one raw frame with ID 0x7F2 carrying the ID and, for
 * drives, an angle offset. When the matching heartbeat arrives, OnAsyncMsgReceived unsubscribes
 * and shows a confirmation on the UI thread. Resetting all devices or closing the form resets
 * communication and drops any pending subscription. m_syncLock guards m_newId between the UI
 * thread and the message callback.
 */
using Dorrevia.Toolbox.BusinessLogic;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CANopen;

namespace Dorrevia.Toolbox.Dialogs
{
	internal class IdAssignmentForm : Form,  CANopen.IAsyncMsgReceivedEventListener
	{
		#region "Fields"

		private object m_syncLock = new object();
		/// <summary>
		/// Holds the ID whose heartbeat is awaited, with 0 meaning none is pending; this works
		/// because nu_newId only allows 1 to 127.
		/// </summary>
		private byte m_newId = 0;

		#endregion

		#region "Initialization"

		public IdAssignmentForm()
		{
			InitializeComponent();
		}

		#endregion

		#region "FormUI"

		private void cb_deviceType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 is "Drive" in the combo box items, so the offset is editable only for
			// drives.
			if (cb_deviceType.SelectedIndex == 0)		// only for drive id assignment
			{
				nu_offset.Enabled = true;
				lbl_offset.Enabled = true;
			}
			else
			{
				nu_offset.Enabled = false;
				lbl_offset.Enabled = false;
			}

		}

		private void IdAssignmentForm_Load(object sender, EventArgs e)
		{
			// Setting the index here fires SelectedIndexChanged, which enables the offset controls
			// for the default Drive choice.
			cb_deviceType.SelectedIndex = 0;
		}

		private void btn_resetAll_Click(object sender, EventArgs e)
		{
			lock (m_syncLock)
			{
				BusManager.Instance.ResetCommunication(0);

				if (m_newId != 0)
				{
					BusManager.CanBusManagerWorker.Instance.CanOpenAsync.RemoveEventListener(0x700u + m_newId, this);
					m_newId = 0;
				}
			}
		}
		
		private void btn_startAssignment_Click(object sender, EventArgs e)
		{
			lock (m_syncLock)
			{
				// The up-down control limits the value to 1..127, so it fits in a byte.
				m_newId = (byte)nu_newId.Value;

				BusManager.CanBusManagerWorker.Instance.CanOpenAsync.AddEventListener(
					0x700u + m_newId, this);

				StartAssignment();
			}

		}

		private void StartAssignment()
		{
			ushort angle = 0;
			
			if (cb_deviceType.SelectedIndex == 0) // only for drive id assignment
			{
				// The offset in degrees becomes a 16-bit fraction of a full turn: 90.000 gives
				// 90/360*65536 = 16384, and the maximum 359.999 gives 65535.8, which is truncated
				// to 65535. For other device types the angle stays 0.
				double d_angle = (double)nu_offset.Value / 360;
					d_angle *= (double)0x10000;
				angle = (ushort)d_angle;
			}

			// The frame has length 6. Bytes 2 and 3 hold the angle in BitConverter order (low byte
			// first on little-endian machines), byte 4 holds the new ID, and the rest are zero.
			// For example, ID 5 with offset 90 sends 00 00 00 40 05 00.
			CanApi2.TCANMsg msg = new CanApi2.TCANMsg();
				msg.Len = (byte)6;
				msg.ID = 0x7f2;
			byte[] angleBytes = BitConverter.GetBytes(angle);
			byte[] data = new byte[8];
				data[2] = angleBytes[0];
				data[3] = angleBytes[1];
				data[4] = m_newId;
				msg.Data = data;

			((CANopen.CCANBus)BusManager.CanBusManagerWorker.Instance.CanOpenInterface).sendMessage(msg);

		}

		
		/// <summary>
		/// Performs the same cleanup as resetting all devices, so the form stops listening once it
		/// is closed.
		/// </summary>
		private void IdAssignmentForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			lock (m_syncLock)
			{
				BusManager.Instance.ResetCommunication(0);

				if (m_newId != 0)
				{
					BusManager.CanBusManagerWorker.Instance.CanOpenAsync.RemoveEventListener(0x700u + m_newId, this);
					m_newId = 0;
				}
			}
		}


		#region IAsyncMsgReceivedEventListener implementation

		public void OnAsyncMsgReceived(object sender, AsyncMsgReceivedEventArgs e)
		{

			lock (m_syncLock)
			{
				// Only the heartbeat for the pending ID is acted on. The ID is copied into id
				// before BeginInvoke because m_newId is cleared below, before the message box
				// runs.
				if ((int)e.ReceivedMsg.ID == 0x700 + m_newId)
				{
					BusManager.CanBusManagerWorker.Instance.CanOpenAsync.RemoveEventListener(0x700u + m_newId, this);

					uint id = m_newId;
					this.BeginInvoke((MethodInvoker)delegate
					                            {
													string message =
													"Device [ID=" + id.ToString() + "] has sent a heartbeat. This indicates a successful ID assignment.\n\n" +
													"Note: You have to add the device with the new ID to the device environment to be able to work with it.";
													MessageBox.Show(this, message);
					                            }
						);
				}
				// This runs for every delivered message, matching or not, leaving no ID pending.
				m_newId = 0;
			}
		}

		#endregion


		#endregion

		#region "FormUIDesigner"

		/// <summary>Handle that disposes all acquired resources</summary>
		/// <param name="disposing">False to release unmanaged resources only, true to also release managed resources</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.cb_deviceType = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.nu_newId = new System.Windows.Forms.NumericUpDown();
			this.lbl_offset = new System.Windows.Forms.Label();
			this.nu_offset = new System.Windows.Forms.NumericUpDown();
			this.btn_startAssignment = new System.Windows.Forms.Button();
			this.btn_resetAll = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nu_newId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nu_offset)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(71, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "New CAN ID:";
			// 
			// cb_deviceType
			// 
			this.cb_deviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_deviceType.FormattingEnabled = true;
			this.cb_deviceType.Items.AddRange(new object[] {
            "Drive",
            "CBox/EBox"});
			this.cb_deviceType.Location = new System.Drawing.Point(120, 12);
			this.cb_deviceType.Name = "cb_deviceType";
			this.cb_deviceType.Size = new System.Drawing.Size(86, 21);
			this.cb_deviceType.TabIndex = 1;
			this.cb_deviceType.SelectedIndexChanged += new System.EventHandler(this.cb_deviceType_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 15);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(71, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Device Type:";
			// 
			// nu_newId
			// 
			this.nu_newId.Location = new System.Drawing.Point(120, 39);
			this.nu_newId.Maximum = new decimal(new int[] {
            127,
            0,
            0,
            0});
			this.nu_newId.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nu_newId.Name = "nu_newId";
			this.nu_newId.Size = new System.Drawing.Size(86, 20);
			this.nu_newId.TabIndex = 3;
			this.nu_newId.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// lbl_offset
			// 
			this.lbl_offset.AutoSize = true;
			this.lbl_offset.Location = new System.Drawing.Point(12, 67);
			this.lbl_offset.Name = "lbl_offset";
			this.lbl_offset.Size = new System.Drawing.Size(92, 13);
			this.lbl_offset.TabIndex = 4;
			this.lbl_offset.Text = "Offset (drive only):";
			// 
			// nu_offset
			// 
			this.nu_offset.DecimalPlaces = 3;
			this.nu_offset.Location = new System.Drawing.Point(120, 65);
			this.nu_offset.Maximum = new decimal(new int[] {
            359999,
            0,
            0,
            196608});
			this.nu_offset.Name = "nu_offset";
			this.nu_offset.Size = new System.Drawing.Size(86, 20);
			this.nu_offset.TabIndex = 5;
			// 
			// btn_startAssignment
			// 
			this.btn_startAssignment.Location = new System.Drawing.Point(25, 99);
			this.btn_startAssignment.Name = "btn_startAssignment";
			this.btn_startAssignment.Size = new System.Drawing.Size(89, 37);
			this.btn_startAssignment.TabIndex = 6;
			this.btn_startAssignment.Text = "Start assignment";
			this.btn_startAssignment.UseVisualStyleBackColor = true;
			this.btn_startAssignment.Click += new System.EventHandler(this.btn_startAssignment_Click);
			// 
			// btn_resetAll
			// 
			this.btn_resetAll.Location = new System.Drawing.Point(120, 99);
			this.btn_resetAll.Name = "btn_resetAll";
			this.btn_resetAll.Size = new System.Drawing.Size(86, 36);
			this.btn_resetAll.TabIndex = 7;
			this.btn_resetAll.Text = "Reset all devices";
			this.btn_resetAll.UseVisualStyleBackColor = true;
			this.btn_resetAll.Click += new System.EventHandler(this.btn_resetAll_Click);
			// 
			// IdAssignmentForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(218, 147);
			this.Controls.Add(this.btn_resetAll);
			this.Controls.Add(this.btn_startAssignment);
			this.Controls.Add(this.nu_offset);
			this.Controls.Add(this.lbl_offset);
			this.Controls.Add(this.nu_newId);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_deviceType);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "IdAssignmentForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Device ID Assigment";
			this.Load += new System.EventHandler(this.IdAssignmentForm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.IdAssignmentForm_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.nu_newId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nu_offset)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

		#endregion

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_deviceType;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown nu_newId;
		private System.Windows.Forms.Label lbl_offset;
		private System.Windows.Forms.NumericUpDown nu_offset;
		private System.Windows.Forms.Button btn_startAssignment;
		private System.Windows.Forms.Button btn_resetAll;
	}
}
