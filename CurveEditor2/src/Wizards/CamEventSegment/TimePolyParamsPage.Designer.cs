namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    partial class TimePolyParamsPage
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nu_EndAcc = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_StartAcc = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_DeltaRotorAngle = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.nu_Duration = new Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_EndAcc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartAcc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_DeltaRotorAngle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Duration)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nu_EndAcc);
            this.groupBox1.Controls.Add(this.nu_StartAcc);
            this.groupBox1.Controls.Add(this.nu_DeltaRotorAngle);
            this.groupBox1.Controls.Add(this.nu_Duration);
            this.groupBox1.Controls.Add(this.label24);
            this.groupBox1.Controls.Add(this.label25);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Location = new System.Drawing.Point(16, 23);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(335, 194);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // nu_EndAcc
            // 
            this.nu_EndAcc.Format = "G4";
            this.nu_EndAcc.Location = new System.Drawing.Point(154, 145);
            this.nu_EndAcc.Name = "nu_EndAcc";
            this.nu_EndAcc.Size = new System.Drawing.Size(120, 20);
            this.nu_EndAcc.TabIndex = 38;
            // 
            // nu_StartAcc
            // 
            this.nu_StartAcc.Format = "G4";
            this.nu_StartAcc.Location = new System.Drawing.Point(154, 108);
            this.nu_StartAcc.Name = "nu_StartAcc";
            this.nu_StartAcc.Size = new System.Drawing.Size(120, 20);
            this.nu_StartAcc.TabIndex = 37;
            // 
            // nu_DeltaRotorAngle
            // 
            this.nu_DeltaRotorAngle.Format = "G4";
            this.nu_DeltaRotorAngle.Location = new System.Drawing.Point(154, 71);
            this.nu_DeltaRotorAngle.Name = "nu_DeltaRotorAngle";
            this.nu_DeltaRotorAngle.Size = new System.Drawing.Size(120, 20);
            this.nu_DeltaRotorAngle.TabIndex = 36;
            // 
            // nu_Duration
            // 
            this.nu_Duration.Format = "G4";
            this.nu_Duration.Location = new System.Drawing.Point(154, 34);
            this.nu_Duration.Name = "nu_Duration";
            this.nu_Duration.Size = new System.Drawing.Size(120, 20);
            this.nu_Duration.TabIndex = 35;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(285, 36);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(26, 13);
            this.label24.TabIndex = 34;
            this.label24.Text = "[ms]";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(31, 36);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(50, 13);
            this.label25.TabIndex = 32;
            this.label25.Text = "Duration:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(285, 73);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(31, 13);
            this.label3.TabIndex = 31;
            this.label3.Text = "[deg]";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(31, 73);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(52, 13);
            this.label18.TabIndex = 27;
            this.label18.Text = "Distance:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(31, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(93, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Start acceleration:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(31, 147);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(90, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "End acceleration:";
            // 
            // TimePolyParamsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "TimePolyParamsPage";
            this.Size = new System.Drawing.Size(366, 257);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_EndAcc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_StartAcc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_DeltaRotorAngle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Duration)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label18;
        private Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown nu_EndAcc;
        private Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown nu_StartAcc;
        private Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown nu_DeltaRotorAngle;
        private Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile.CustomFormatNumericUpDown nu_Duration;
    }
}
