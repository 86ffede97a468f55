namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    partial class ResolverAmplitudeCalibrationControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_abort = new System.Windows.Forms.Button();
            this.btn_run = new System.Windows.Forms.Button();
            this.lbl_resAmplCalVel = new System.Windows.Forms.Label();
            this.nu_resAmplCalVel = new System.Windows.Forms.NumericUpDown();
            this.lbl_info = new System.Windows.Forms.Label();
            this.lbl_calibrationVelocity = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nu_resAmplCalVel)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_abort
            // 
            this.btn_abort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_abort.Location = new System.Drawing.Point(174, 109);
            this.btn_abort.Name = "btn_abort";
            this.btn_abort.Size = new System.Drawing.Size(148, 39);
            this.btn_abort.TabIndex = 30;
            this.btn_abort.Text = "Abort calibration";
            this.btn_abort.UseVisualStyleBackColor = true;
            this.btn_abort.Click += new System.EventHandler(this.btn_abort_Click);
            // 
            // btn_run
            // 
            this.btn_run.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_run.Location = new System.Drawing.Point(16, 109);
            this.btn_run.Name = "btn_run";
            this.btn_run.Size = new System.Drawing.Size(148, 39);
            this.btn_run.TabIndex = 29;
            this.btn_run.Text = "Start calibration";
            this.btn_run.UseVisualStyleBackColor = true;
            this.btn_run.Click += new System.EventHandler(this.btn_run_Click);
            // 
            // lbl_resAmplCalVel
            // 
            this.lbl_resAmplCalVel.AutoSize = true;
            this.lbl_resAmplCalVel.Location = new System.Drawing.Point(237, 68);
            this.lbl_resAmplCalVel.Name = "lbl_resAmplCalVel";
            this.lbl_resAmplCalVel.Size = new System.Drawing.Size(24, 13);
            this.lbl_resAmplCalVel.TabIndex = 28;
            this.lbl_resAmplCalVel.Text = "rpm";
            // 
            // nu_resAmplCalVel
            // 
            this.nu_resAmplCalVel.DecimalPlaces = 2;
            this.nu_resAmplCalVel.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nu_resAmplCalVel.Location = new System.Drawing.Point(149, 66);
            this.nu_resAmplCalVel.Maximum = new decimal(new int[] {
            999999999,
            0,
            0,
            0});
            this.nu_resAmplCalVel.Name = "nu_resAmplCalVel";
            this.nu_resAmplCalVel.Size = new System.Drawing.Size(82, 20);
            this.nu_resAmplCalVel.TabIndex = 27;
            // 
            // lbl_info
            // 
            this.lbl_info.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_info.Location = new System.Drawing.Point(20, 8);
            this.lbl_info.Name = "lbl_info";
            this.lbl_info.Size = new System.Drawing.Size(300, 51);
            this.lbl_info.TabIndex = 26;
            this.lbl_info.Text = "INFO TEXT";
            this.lbl_info.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbl_calibrationVelocity
            // 
            this.lbl_calibrationVelocity.AutoSize = true;
            this.lbl_calibrationVelocity.Location = new System.Drawing.Point(55, 68);
            this.lbl_calibrationVelocity.Name = "lbl_calibrationVelocity";
            this.lbl_calibrationVelocity.Size = new System.Drawing.Size(88, 13);
            this.lbl_calibrationVelocity.TabIndex = 31;
            this.lbl_calibrationVelocity.Text = "Calibration speed";
            // 
            // ResolverAmplitudeCalibrationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbl_calibrationVelocity);
            this.Controls.Add(this.btn_abort);
            this.Controls.Add(this.btn_run);
            this.Controls.Add(this.lbl_resAmplCalVel);
            this.Controls.Add(this.nu_resAmplCalVel);
            this.Controls.Add(this.lbl_info);
            this.Name = "ResolverAmplitudeCalibrationControl";
            this.Size = new System.Drawing.Size(340, 170);
            ((System.ComponentModel.ISupportInitialize)(this.nu_resAmplCalVel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btn_abort;
        private System.Windows.Forms.Button btn_run;
        private System.Windows.Forms.Label lbl_resAmplCalVel;
        private System.Windows.Forms.NumericUpDown nu_resAmplCalVel;
        private System.Windows.Forms.Label lbl_info;
        private System.Windows.Forms.Label lbl_calibrationVelocity;
    }
}
