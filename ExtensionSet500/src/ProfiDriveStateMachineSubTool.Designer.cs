using System.Collections.Generic;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class ProfiDriveStateMachineSubtool
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Dictionary<System.Windows.Forms.Button, Dictionary<System.Windows.Forms.Button, System.Drawing.Point>> buttonLocations = new Dictionary<System.Windows.Forms.Button, Dictionary<System.Windows.Forms.Button, System.Drawing.Point>>();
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
            this.tbCurrentState = new System.Windows.Forms.TextBox();
            this.lblCurrentState = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btn_resetAlarm = new System.Windows.Forms.Button();
            this.profiDriveStateMachineControl = new Dorrevia.Toolbox.ExtensionSet500.ProfiDriveStateMachineControl();
            this.ckb_ForwardOnlyBit = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbCurrentState
            // 
            this.tbCurrentState.Location = new System.Drawing.Point(87, 19);
            this.tbCurrentState.Name = "tbCurrentState";
            this.tbCurrentState.ReadOnly = true;
            this.tbCurrentState.Size = new System.Drawing.Size(196, 20);
            this.tbCurrentState.TabIndex = 8;
            // 
            // lblCurrentState
            // 
            this.lblCurrentState.AutoSize = true;
            this.lblCurrentState.Location = new System.Drawing.Point(11, 22);
            this.lblCurrentState.Name = "lblCurrentState";
            this.lblCurrentState.Size = new System.Drawing.Size(70, 13);
            this.lblCurrentState.TabIndex = 7;
            this.lblCurrentState.Text = "Current state:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btn_resetAlarm);
            this.groupBox1.Controls.Add(this.profiDriveStateMachineControl);
            this.groupBox1.Controls.Add(this.tbCurrentState);
            this.groupBox1.Controls.Add(this.lblCurrentState);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(493, 427);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "PROFIdrive control";
            // 
            // btn_resetAlarm
            // 
            this.btn_resetAlarm.Location = new System.Drawing.Point(289, 15);
            this.btn_resetAlarm.Name = "btn_resetAlarm";
            this.btn_resetAlarm.Size = new System.Drawing.Size(96, 26);
            this.btn_resetAlarm.TabIndex = 9;
            this.btn_resetAlarm.Text = "Reset Alarm";
            this.btn_resetAlarm.UseVisualStyleBackColor = true;
            this.btn_resetAlarm.Visible = false;
            this.btn_resetAlarm.Click += new System.EventHandler(this.btn_resetAlarm_Click);
            // 
            // profiDriveStateMachineControl
            // 
            this.profiDriveStateMachineControl.Location = new System.Drawing.Point(4, 51);
            this.profiDriveStateMachineControl.Name = "profiDriveStateMachineControl";
            this.profiDriveStateMachineControl.Size = new System.Drawing.Size(483, 371);
            this.profiDriveStateMachineControl.TabIndex = 0;
            // 
            // ckb_ForwardOnlyBit
            // 
            this.ckb_ForwardOnlyBit.AutoSize = true;
            this.ckb_ForwardOnlyBit.Location = new System.Drawing.Point(12, 445);
            this.ckb_ForwardOnlyBit.Name = "ckb_ForwardOnlyBit";
            this.ckb_ForwardOnlyBit.Size = new System.Drawing.Size(120, 17);
            this.ckb_ForwardOnlyBit.TabIndex = 9;
            this.ckb_ForwardOnlyBit.Text = "Forward motion only";
            this.ckb_ForwardOnlyBit.UseVisualStyleBackColor = true;
            this.ckb_ForwardOnlyBit.CheckedChanged += new System.EventHandler(this.ckb_ForwardOnlyBit_CheckedChanged);
            // 
            // ProfiDriveStateMachineSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(518, 479);
            this.Controls.Add(this.ckb_ForwardOnlyBit);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ProfiDriveStateMachineSubtool";
            this.Text = "PROFIdrive control";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProfiDriveStateMachineSubtool_FormClosing);
            this.Load += new System.EventHandler(this.ProfiDriveStateMachineSubtool_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ProfiDriveStateMachineControl profiDriveStateMachineControl;
        private System.Windows.Forms.TextBox tbCurrentState;
        private System.Windows.Forms.Label lblCurrentState;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox ckb_ForwardOnlyBit;
        private System.Windows.Forms.Button btn_resetAlarm;
    }
}
