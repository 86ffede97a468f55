namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    partial class CamSettingsPage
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
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.nu_folErrWindow = new System.Windows.Forms.NumericUpDown();
            this.nu_folErrTime = new System.Windows.Forms.NumericUpDown();
            this.lbl_slaveDenom = new System.Windows.Forms.Label();
            this.lbl_masterDenom = new System.Windows.Forms.Label();
            this.lbl_slaveNum = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.lbl_masterNum = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.nu_slaveDenom = new System.Windows.Forms.NumericUpDown();
            this.cb_folErr = new System.Windows.Forms.CheckBox();
            this.nu_slaveNum = new System.Windows.Forms.NumericUpDown();
            this.cb_masterScaling = new System.Windows.Forms.CheckBox();
            this.nu_masterDenom = new System.Windows.Forms.NumericUpDown();
            this.nu_masterNum = new System.Windows.Forms.NumericUpDown();
            this.cb_slaveScaling = new System.Windows.Forms.CheckBox();
            this.lbl_settings3 = new System.Windows.Forms.Label();
            this.lbl_FolErr = new System.Windows.Forms.Label();
            this.lbl_folErrTime = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.lbl_folErrWindow = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_folErrWindow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_folErrTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_slaveDenom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_slaveNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterDenom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterNum)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.nu_folErrWindow);
            this.groupBox4.Controls.Add(this.lbl_FolErr);
            this.groupBox4.Controls.Add(this.nu_folErrTime);
            this.groupBox4.Controls.Add(this.lbl_folErrTime);
            this.groupBox4.Controls.Add(this.lbl_slaveDenom);
            this.groupBox4.Controls.Add(this.label23);
            this.groupBox4.Controls.Add(this.lbl_masterDenom);
            this.groupBox4.Controls.Add(this.lbl_folErrWindow);
            this.groupBox4.Controls.Add(this.lbl_slaveNum);
            this.groupBox4.Controls.Add(this.label19);
            this.groupBox4.Controls.Add(this.lbl_masterNum);
            this.groupBox4.Controls.Add(this.label20);
            this.groupBox4.Controls.Add(this.nu_slaveDenom);
            this.groupBox4.Controls.Add(this.cb_folErr);
            this.groupBox4.Controls.Add(this.nu_slaveNum);
            this.groupBox4.Controls.Add(this.cb_masterScaling);
            this.groupBox4.Controls.Add(this.nu_masterDenom);
            this.groupBox4.Controls.Add(this.label25);
            this.groupBox4.Controls.Add(this.nu_masterNum);
            this.groupBox4.Controls.Add(this.cb_slaveScaling);
            this.groupBox4.Location = new System.Drawing.Point(10, 53);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(337, 271);
            this.groupBox4.TabIndex = 95;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Parameters";
            // 
            // nu_folErrWindow
            // 
            this.nu_folErrWindow.DecimalPlaces = 2;
            this.nu_folErrWindow.Location = new System.Drawing.Point(166, 50);
            this.nu_folErrWindow.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nu_folErrWindow.Name = "nu_folErrWindow";
            this.nu_folErrWindow.Size = new System.Drawing.Size(85, 20);
            this.nu_folErrWindow.TabIndex = 48;
            this.nu_folErrWindow.Value = new decimal(new int[] {
            14,
            0,
            0,
            131072});
            this.nu_folErrWindow.ValueChanged += new System.EventHandler(this.nu_folErrWindow_ValueChanged);
            // 
            // lbl_FolErr
            // 
            this.lbl_FolErr.AutoSize = true;
            this.lbl_FolErr.Location = new System.Drawing.Point(22, 28);
            this.lbl_FolErr.Name = "lbl_FolErr";
            this.lbl_FolErr.Size = new System.Drawing.Size(76, 13);
            this.lbl_FolErr.TabIndex = 18;
            this.lbl_FolErr.Text = "Following Error";
            // 
            // nu_folErrTime
            // 
            this.nu_folErrTime.Location = new System.Drawing.Point(166, 77);
            this.nu_folErrTime.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nu_folErrTime.Name = "nu_folErrTime";
            this.nu_folErrTime.Size = new System.Drawing.Size(85, 20);
            this.nu_folErrTime.TabIndex = 47;
            this.nu_folErrTime.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nu_folErrTime.ValueChanged += new System.EventHandler(this.nu_folErrTime_ValueChanged);
            // 
            // lbl_folErrTime
            // 
            this.lbl_folErrTime.AutoSize = true;
            this.lbl_folErrTime.Location = new System.Drawing.Point(102, 79);
            this.lbl_folErrTime.Name = "lbl_folErrTime";
            this.lbl_folErrTime.Size = new System.Drawing.Size(33, 13);
            this.lbl_folErrTime.TabIndex = 19;
            this.lbl_folErrTime.Text = "Time:";
            // 
            // lbl_slaveDenom
            // 
            this.lbl_slaveDenom.AutoSize = true;
            this.lbl_slaveDenom.Location = new System.Drawing.Point(195, 220);
            this.lbl_slaveDenom.Name = "lbl_slaveDenom";
            this.lbl_slaveDenom.Size = new System.Drawing.Size(70, 13);
            this.lbl_slaveDenom.TabIndex = 46;
            this.lbl_slaveDenom.Text = "Denominator:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(18, 124);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(77, 13);
            this.label23.TabIndex = 20;
            this.label23.Text = "Master Scaling";
            // 
            // lbl_masterDenom
            // 
            this.lbl_masterDenom.AutoSize = true;
            this.lbl_masterDenom.Location = new System.Drawing.Point(195, 148);
            this.lbl_masterDenom.Name = "lbl_masterDenom";
            this.lbl_masterDenom.Size = new System.Drawing.Size(70, 13);
            this.lbl_masterDenom.TabIndex = 45;
            this.lbl_masterDenom.Text = "Denominator:";
            // 
            // lbl_folErrWindow
            // 
            this.lbl_folErrWindow.AutoSize = true;
            this.lbl_folErrWindow.Location = new System.Drawing.Point(102, 52);
            this.lbl_folErrWindow.Name = "lbl_folErrWindow";
            this.lbl_folErrWindow.Size = new System.Drawing.Size(49, 13);
            this.lbl_folErrWindow.TabIndex = 24;
            this.lbl_folErrWindow.Text = "Window:";
            // 
            // lbl_slaveNum
            // 
            this.lbl_slaveNum.AutoSize = true;
            this.lbl_slaveNum.Location = new System.Drawing.Point(71, 220);
            this.lbl_slaveNum.Name = "lbl_slaveNum";
            this.lbl_slaveNum.Size = new System.Drawing.Size(59, 13);
            this.lbl_slaveNum.TabIndex = 44;
            this.lbl_slaveNum.Text = "Numerator:";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(257, 52);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(34, 13);
            this.label19.TabIndex = 30;
            this.label19.Text = "[ rev ]";
            // 
            // lbl_masterNum
            // 
            this.lbl_masterNum.AutoSize = true;
            this.lbl_masterNum.Location = new System.Drawing.Point(72, 148);
            this.lbl_masterNum.Name = "lbl_masterNum";
            this.lbl_masterNum.Size = new System.Drawing.Size(59, 13);
            this.lbl_masterNum.TabIndex = 43;
            this.lbl_masterNum.Text = "Numerator:";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(257, 79);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(32, 13);
            this.label20.TabIndex = 31;
            this.label20.Text = "[ ms ]";
            // 
            // nu_slaveDenom
            // 
            this.nu_slaveDenom.Location = new System.Drawing.Point(271, 218);
            this.nu_slaveDenom.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nu_slaveDenom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_slaveDenom.Name = "nu_slaveDenom";
            this.nu_slaveDenom.Size = new System.Drawing.Size(47, 20);
            this.nu_slaveDenom.TabIndex = 42;
            this.nu_slaveDenom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_slaveDenom.ValueChanged += new System.EventHandler(this.nu_slaveDenom_ValueChanged);
            // 
            // cb_folErr
            // 
            this.cb_folErr.AutoSize = true;
            this.cb_folErr.Checked = true;
            this.cb_folErr.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_folErr.Location = new System.Drawing.Point(105, 27);
            this.cb_folErr.Name = "cb_folErr";
            this.cb_folErr.Size = new System.Drawing.Size(29, 17);
            this.cb_folErr.TabIndex = 31;
            this.cb_folErr.Text = " ";
            this.cb_folErr.UseVisualStyleBackColor = true;
            this.cb_folErr.CheckedChanged += new System.EventHandler(this.cb_folErr_CheckedChanged);
            // 
            // nu_slaveNum
            // 
            this.nu_slaveNum.Location = new System.Drawing.Point(134, 218);
            this.nu_slaveNum.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nu_slaveNum.Name = "nu_slaveNum";
            this.nu_slaveNum.Size = new System.Drawing.Size(47, 20);
            this.nu_slaveNum.TabIndex = 41;
            this.nu_slaveNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_slaveNum.ValueChanged += new System.EventHandler(this.nu_slaveNum_ValueChanged);
            // 
            // cb_masterScaling
            // 
            this.cb_masterScaling.AutoSize = true;
            this.cb_masterScaling.Checked = true;
            this.cb_masterScaling.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_masterScaling.Location = new System.Drawing.Point(102, 124);
            this.cb_masterScaling.Name = "cb_masterScaling";
            this.cb_masterScaling.Size = new System.Drawing.Size(29, 17);
            this.cb_masterScaling.TabIndex = 32;
            this.cb_masterScaling.Text = " ";
            this.cb_masterScaling.UseVisualStyleBackColor = true;
            this.cb_masterScaling.CheckedChanged += new System.EventHandler(this.cb_masterScaling_CheckedChanged);
            // 
            // nu_masterDenom
            // 
            this.nu_masterDenom.Location = new System.Drawing.Point(271, 146);
            this.nu_masterDenom.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nu_masterDenom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_masterDenom.Name = "nu_masterDenom";
            this.nu_masterDenom.Size = new System.Drawing.Size(47, 20);
            this.nu_masterDenom.TabIndex = 40;
            this.nu_masterDenom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_masterDenom.ValueChanged += new System.EventHandler(this.nu_masterDenom_ValueChanged);
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(18, 198);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(72, 13);
            this.label25.TabIndex = 34;
            this.label25.Text = "Slave Scaling";
            // 
            // nu_masterNum
            // 
            this.nu_masterNum.Location = new System.Drawing.Point(134, 146);
            this.nu_masterNum.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nu_masterNum.Name = "nu_masterNum";
            this.nu_masterNum.Size = new System.Drawing.Size(47, 20);
            this.nu_masterNum.TabIndex = 39;
            this.nu_masterNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_masterNum.ValueChanged += new System.EventHandler(this.nu_masterNum_ValueChanged);
            // 
            // cb_slaveScaling
            // 
            this.cb_slaveScaling.AutoSize = true;
            this.cb_slaveScaling.Checked = true;
            this.cb_slaveScaling.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_slaveScaling.Location = new System.Drawing.Point(102, 198);
            this.cb_slaveScaling.Name = "cb_slaveScaling";
            this.cb_slaveScaling.Size = new System.Drawing.Size(29, 17);
            this.cb_slaveScaling.TabIndex = 38;
            this.cb_slaveScaling.Text = " ";
            this.cb_slaveScaling.UseVisualStyleBackColor = true;
            this.cb_slaveScaling.CheckedChanged += new System.EventHandler(this.cb_slaveScaling_CheckedChanged);
            // 
            // lbl_settings3
            // 
            this.lbl_settings3.AutoSize = true;
            this.lbl_settings3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_settings3.Location = new System.Drawing.Point(125, 17);
            this.lbl_settings3.Name = "lbl_settings3";
            this.lbl_settings3.Size = new System.Drawing.Size(107, 20);
            this.lbl_settings3.TabIndex = 26;
            this.lbl_settings3.Text = "CAM Settings";
            // 
            // CamSettingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.lbl_settings3);
            this.Name = "CamSettingsPage";
            this.Size = new System.Drawing.Size(357, 327);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_folErrWindow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_folErrTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_slaveDenom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_slaveNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterDenom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterNum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.NumericUpDown nu_folErrWindow;
        private System.Windows.Forms.NumericUpDown nu_folErrTime;
        private System.Windows.Forms.Label lbl_slaveDenom;
        private System.Windows.Forms.Label lbl_masterDenom;
        private System.Windows.Forms.Label lbl_slaveNum;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label lbl_masterNum;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown nu_slaveDenom;
        private System.Windows.Forms.CheckBox cb_folErr;
        private System.Windows.Forms.NumericUpDown nu_slaveNum;
        private System.Windows.Forms.CheckBox cb_masterScaling;
        private System.Windows.Forms.NumericUpDown nu_masterDenom;
        private System.Windows.Forms.NumericUpDown nu_masterNum;
        private System.Windows.Forms.CheckBox cb_slaveScaling;
        private System.Windows.Forms.Label lbl_settings3;
        private System.Windows.Forms.Label lbl_FolErr;
        private System.Windows.Forms.Label lbl_folErrTime;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label lbl_folErrWindow;
        private System.Windows.Forms.Label label25;
    }
}
