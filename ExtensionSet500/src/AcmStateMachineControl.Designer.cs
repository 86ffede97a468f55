namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class AcmStateMachineControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.btnInit = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblFault = new System.Windows.Forms.Label();
            this.lblPowerEnabled = new System.Windows.Forms.Label();
            this.btnFault = new System.Windows.Forms.Button();
            this.btnStandby = new System.Windows.Forms.Button();
            this.btnPowerUp = new System.Windows.Forms.Button();
            this.btnOperationEnabled = new System.Windows.Forms.Button();
            this.btnFaultReactionActive = new System.Windows.Forms.Button();
            this.btnDeviceNotReady = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnInit
            // 
            this.btnInit.Enabled = false;
            this.btnInit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                        ((byte)(0)));
            this.btnInit.Location = new System.Drawing.Point(26, 29);
            this.btnInit.Name = "btnInit";
            this.btnInit.Size = new System.Drawing.Size(125, 35);
            this.btnInit.TabIndex = 8;
            this.btnInit.Text = "Init";
            this.btnInit.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                       ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label1.Location = new System.Drawing.Point(3, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(118, 16);
            this.label1.TabIndex = 17;
            this.label1.Text = "Power Disabled";
            // 
            // lblFault
            // 
            this.lblFault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFault.AutoSize = true;
            this.lblFault.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                         ((byte)(0)));
            this.lblFault.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lblFault.Location = new System.Drawing.Point(286, 5);
            this.lblFault.Name = "lblFault";
            this.lblFault.Size = new System.Drawing.Size(42, 16);
            this.lblFault.TabIndex = 16;
            this.lblFault.Text = "Fault";
            // 
            // lblPowerEnabled
            // 
            this.lblPowerEnabled.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblPowerEnabled.AutoSize = true;
            this.lblPowerEnabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                                ((byte)(0)));
            this.lblPowerEnabled.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lblPowerEnabled.Location = new System.Drawing.Point(3, 343);
            this.lblPowerEnabled.Name = "lblPowerEnabled";
            this.lblPowerEnabled.Size = new System.Drawing.Size(113, 16);
            this.lblPowerEnabled.TabIndex = 15;
            this.lblPowerEnabled.Text = "Power Enabled";
            // 
            // btnFault
            // 
            this.btnFault.Enabled = false;
            this.btnFault.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                         ((byte)(0)));
            this.btnFault.Location = new System.Drawing.Point(202, 24);
            this.btnFault.Name = "btnFault";
            this.btnFault.Size = new System.Drawing.Size(125, 45);
            this.btnFault.TabIndex = 18;
            this.btnFault.Text = "Fault";
            this.btnFault.UseVisualStyleBackColor = true;
            // 
            // btnStandby
            // 
            this.btnStandby.Enabled = false;
            this.btnStandby.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                           ((byte)(0)));
            this.btnStandby.Location = new System.Drawing.Point(26, 153);
            this.btnStandby.Name = "btnStandby";
            this.btnStandby.Size = new System.Drawing.Size(125, 45);
            this.btnStandby.TabIndex = 20;
            this.btnStandby.Text = "Standby";
            this.btnStandby.UseVisualStyleBackColor = true;
            // 
            // btnPowerUp
            // 
            this.btnPowerUp.Enabled = false;
            this.btnPowerUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                           ((byte)(0)));
            this.btnPowerUp.Location = new System.Drawing.Point(26, 225);
            this.btnPowerUp.Name = "btnPowerUp";
            this.btnPowerUp.Size = new System.Drawing.Size(125, 35);
            this.btnPowerUp.TabIndex = 21;
            this.btnPowerUp.Text = "Power-up";
            this.btnPowerUp.UseVisualStyleBackColor = true;
            // 
            // btnOperationEnabled
            // 
            this.btnOperationEnabled.Enabled = false;
            this.btnOperationEnabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                                    ((byte)(0)));
            this.btnOperationEnabled.Location = new System.Drawing.Point(26, 287);
            this.btnOperationEnabled.Name = "btnOperationEnabled";
            this.btnOperationEnabled.Size = new System.Drawing.Size(125, 45);
            this.btnOperationEnabled.TabIndex = 22;
            this.btnOperationEnabled.Text = "Operation enabled";
            this.btnOperationEnabled.UseVisualStyleBackColor = true;
            // 
            // btnFaultReactionActive
            // 
            this.btnFaultReactionActive.Enabled = false;
            this.btnFaultReactionActive.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                                       ((byte)(0)));
            this.btnFaultReactionActive.Location = new System.Drawing.Point(202, 86);
            this.btnFaultReactionActive.Name = "btnFaultReactionActive";
            this.btnFaultReactionActive.Size = new System.Drawing.Size(125, 45);
            this.btnFaultReactionActive.TabIndex = 23;
            this.btnFaultReactionActive.Text = "Fault reaction active";
            this.btnFaultReactionActive.UseVisualStyleBackColor = true;
            // 
            // btnDeviceNotReady
            // 
            this.btnDeviceNotReady.Enabled = false;
            this.btnDeviceNotReady.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                                                                   ((byte)(0)));
            this.btnDeviceNotReady.Location = new System.Drawing.Point(26, 91);
            this.btnDeviceNotReady.Name = "btnDeviceNotReady";
            this.btnDeviceNotReady.Size = new System.Drawing.Size(125, 35);
            this.btnDeviceNotReady.TabIndex = 25;
            this.btnDeviceNotReady.Text = "Device not ready";
            this.btnDeviceNotReady.UseVisualStyleBackColor = true;
            // 
            // AcmStateMachineControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnDeviceNotReady);
            this.Controls.Add(this.btnFaultReactionActive);
            this.Controls.Add(this.btnOperationEnabled);
            this.Controls.Add(this.btnPowerUp);
            this.Controls.Add(this.btnStandby);
            this.Controls.Add(this.btnFault);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblFault);
            this.Controls.Add(this.lblPowerEnabled);
            this.Controls.Add(this.btnInit);
            this.Name = "AcmStateMachineControl";
            this.Size = new System.Drawing.Size(330, 360);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        internal System.Windows.Forms.Button btnInit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblFault;
        private System.Windows.Forms.Label lblPowerEnabled;
        internal System.Windows.Forms.Button btnFault;
        internal System.Windows.Forms.Button btnStandby;
        internal System.Windows.Forms.Button btnPowerUp;
        internal System.Windows.Forms.Button btnOperationEnabled;
        internal System.Windows.Forms.Button btnFaultReactionActive;
        internal System.Windows.Forms.Button btnDeviceNotReady;
    }
}
