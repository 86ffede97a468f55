namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    partial class InertiaMeasurementControl_380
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMeasuredInertiaUnit = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.lbl_inertiaMaxMeasVelUnit = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.lblMaxMeasVelocity = new System.Windows.Forms.Label();
            this.nu_maxInertiaMeasTorque = new System.Windows.Forms.NumericUpDown();
            this.nu_maxInertiaMeasVelocity = new System.Windows.Forms.NumericUpDown();
            this.btn_abort = new System.Windows.Forms.Button();
            this.tb_measuredInertia = new System.Windows.Forms.TextBox();
            this.lblMeasuredInertia = new System.Windows.Forms.Label();
            this.btn_run = new System.Windows.Forms.Button();
            this.lbl_info = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.nu_AppTorqueLimit = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxInertiaMeasTorque)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxInertiaMeasVelocity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_AppTorqueLimit)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMeasuredInertiaUnit
            // 
            this.lblMeasuredInertiaUnit.AutoSize = true;
            this.lblMeasuredInertiaUnit.Location = new System.Drawing.Point(302, 244);
            this.lblMeasuredInertiaUnit.Name = "lblMeasuredInertiaUnit";
            this.lblMeasuredInertiaUnit.Size = new System.Drawing.Size(33, 13);
            this.lblMeasuredInertiaUnit.TabIndex = 65;
            this.lblMeasuredInertiaUnit.Text = "kg m²";
            this.lblMeasuredInertiaUnit.Visible = false;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(300, 110);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(31, 13);
            this.label22.TabIndex = 64;
            this.label22.Text = "mNm";
            // 
            // lbl_inertiaMaxMeasVelUnit
            // 
            this.lbl_inertiaMaxMeasVelUnit.AutoSize = true;
            this.lbl_inertiaMaxMeasVelUnit.Location = new System.Drawing.Point(300, 82);
            this.lbl_inertiaMaxMeasVelUnit.Name = "lbl_inertiaMaxMeasVelUnit";
            this.lbl_inertiaMaxMeasVelUnit.Size = new System.Drawing.Size(24, 13);
            this.lbl_inertiaMaxMeasVelUnit.TabIndex = 63;
            this.lbl_inertiaMaxMeasVelUnit.Text = "rpm";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(54, 110);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(99, 13);
            this.label18.TabIndex = 62;
            this.label18.Text = "Acceleration torque";
            // 
            // lblMaxMeasVelocity
            // 
            this.lblMaxMeasVelocity.AutoSize = true;
            this.lblMaxMeasVelocity.Location = new System.Drawing.Point(54, 82);
            this.lblMaxMeasVelocity.Name = "lblMaxMeasVelocity";
            this.lblMaxMeasVelocity.Size = new System.Drawing.Size(135, 13);
            this.lblMaxMeasVelocity.TabIndex = 61;
            this.lblMaxMeasVelocity.Text = "Max. measurement velocity";
            // 
            // nu_maxInertiaMeasTorque
            // 
            this.nu_maxInertiaMeasTorque.DecimalPlaces = 2;
            this.nu_maxInertiaMeasTorque.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nu_maxInertiaMeasTorque.Location = new System.Drawing.Point(195, 108);
            this.nu_maxInertiaMeasTorque.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.nu_maxInertiaMeasTorque.Name = "nu_maxInertiaMeasTorque";
            this.nu_maxInertiaMeasTorque.Size = new System.Drawing.Size(99, 20);
            this.nu_maxInertiaMeasTorque.TabIndex = 60;
            // 
            // nu_maxInertiaMeasVelocity
            // 
            this.nu_maxInertiaMeasVelocity.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nu_maxInertiaMeasVelocity.Location = new System.Drawing.Point(195, 80);
            this.nu_maxInertiaMeasVelocity.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.nu_maxInertiaMeasVelocity.Name = "nu_maxInertiaMeasVelocity";
            this.nu_maxInertiaMeasVelocity.Size = new System.Drawing.Size(99, 20);
            this.nu_maxInertiaMeasVelocity.TabIndex = 59;
            // 
            // btn_abort
            // 
            this.btn_abort.Location = new System.Drawing.Point(195, 177);
            this.btn_abort.Name = "btn_abort";
            this.btn_abort.Size = new System.Drawing.Size(148, 39);
            this.btn_abort.TabIndex = 58;
            this.btn_abort.Text = "Abort measurement";
            this.btn_abort.UseVisualStyleBackColor = true;
            this.btn_abort.Click += new System.EventHandler(this.btn_abort_Click);
            // 
            // tb_measuredInertia
            // 
            this.tb_measuredInertia.Location = new System.Drawing.Point(134, 241);
            this.tb_measuredInertia.Name = "tb_measuredInertia";
            this.tb_measuredInertia.ReadOnly = true;
            this.tb_measuredInertia.Size = new System.Drawing.Size(162, 20);
            this.tb_measuredInertia.TabIndex = 57;
            this.tb_measuredInertia.Visible = false;
            // 
            // lblMeasuredInertia
            // 
            this.lblMeasuredInertia.AutoSize = true;
            this.lblMeasuredInertia.Location = new System.Drawing.Point(40, 244);
            this.lblMeasuredInertia.Name = "lblMeasuredInertia";
            this.lblMeasuredInertia.Size = new System.Drawing.Size(88, 13);
            this.lblMeasuredInertia.TabIndex = 56;
            this.lblMeasuredInertia.Text = "Measured inertia:";
            this.lblMeasuredInertia.Visible = false;
            // 
            // btn_run
            // 
            this.btn_run.Location = new System.Drawing.Point(37, 177);
            this.btn_run.Name = "btn_run";
            this.btn_run.Size = new System.Drawing.Size(148, 39);
            this.btn_run.TabIndex = 55;
            this.btn_run.Text = "Start measurement";
            this.btn_run.UseVisualStyleBackColor = true;
            this.btn_run.Click += new System.EventHandler(this.btn_run_Click);
            // 
            // lbl_info
            // 
            this.lbl_info.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_info.Location = new System.Drawing.Point(40, 15);
            this.lbl_info.Name = "lbl_info";
            this.lbl_info.Size = new System.Drawing.Size(300, 51);
            this.lbl_info.TabIndex = 66;
            this.lbl_info.Text = "INFO TEXT";
            this.lbl_info.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(300, 138);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 69;
            this.label1.Text = "mNm";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(54, 138);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 13);
            this.label2.TabIndex = 68;
            this.label2.Text = "Application torque limit";
            // 
            // nu_AppTorqueLimit
            // 
            this.nu_AppTorqueLimit.DecimalPlaces = 2;
            this.nu_AppTorqueLimit.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nu_AppTorqueLimit.Location = new System.Drawing.Point(195, 136);
            this.nu_AppTorqueLimit.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.nu_AppTorqueLimit.Name = "nu_AppTorqueLimit";
            this.nu_AppTorqueLimit.Size = new System.Drawing.Size(99, 20);
            this.nu_AppTorqueLimit.TabIndex = 67;
            // 
            // InertiaMeasurementControl_380
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nu_AppTorqueLimit);
            this.Controls.Add(this.lbl_info);
            this.Controls.Add(this.lblMeasuredInertiaUnit);
            this.Controls.Add(this.label22);
            this.Controls.Add(this.lbl_inertiaMaxMeasVelUnit);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.lblMaxMeasVelocity);
            this.Controls.Add(this.nu_maxInertiaMeasTorque);
            this.Controls.Add(this.nu_maxInertiaMeasVelocity);
            this.Controls.Add(this.btn_abort);
            this.Controls.Add(this.tb_measuredInertia);
            this.Controls.Add(this.lblMeasuredInertia);
            this.Controls.Add(this.btn_run);
            this.Name = "InertiaMeasurementControl";
            this.Size = new System.Drawing.Size(380, 280);
            this.Load += new System.EventHandler(this.InertiaMeasurementControl_Load);
            this.Leave += new System.EventHandler(this.InertiaMeasurementControl_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxInertiaMeasTorque)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxInertiaMeasVelocity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_AppTorqueLimit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lblMeasuredInertiaUnit;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label lbl_inertiaMaxMeasVelUnit;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label lblMaxMeasVelocity;
        private System.Windows.Forms.NumericUpDown nu_maxInertiaMeasTorque;
        private System.Windows.Forms.NumericUpDown nu_maxInertiaMeasVelocity;
        private System.Windows.Forms.Button btn_abort;
        private System.Windows.Forms.TextBox tb_measuredInertia;
        private System.Windows.Forms.Label lblMeasuredInertia;
        private System.Windows.Forms.Button btn_run;
        private System.Windows.Forms.Label lbl_info;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nu_AppTorqueLimit;
    }
}
