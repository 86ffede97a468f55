namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    partial class PatternSearchSegmentPage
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
            this.tB_FilterFile = new System.Windows.Forms.TextBox();
            this.btn_FilterFile = new System.Windows.Forms.Button();
            this.tB_Threshold = new System.Windows.Forms.TextBox();
            this.tB_CheckLength = new System.Windows.Forms.TextBox();
            this.tB_SubSample = new System.Windows.Forms.TextBox();
            this.cB_SourceID = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label label14 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label13 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label12 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label11 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(38, 188);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(73, 13);
            label14.TabIndex = 15;
            label14.Text = "Check length:";
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(38, 112);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(48, 13);
            label13.TabIndex = 13;
            label13.Text = "Filter file:";
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(38, 74);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(64, 13);
            label12.TabIndex = 12;
            label12.Text = "SubSample:";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(38, 36);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(58, 13);
            label11.TabIndex = 11;
            label11.Text = "Source ID:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(38, 150);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(57, 13);
            label1.TabIndex = 14;
            label1.Text = "Threshold:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tB_FilterFile);
            this.groupBox1.Controls.Add(label11);
            this.groupBox1.Controls.Add(this.btn_FilterFile);
            this.groupBox1.Controls.Add(label1);
            this.groupBox1.Controls.Add(label14);
            this.groupBox1.Controls.Add(this.tB_Threshold);
            this.groupBox1.Controls.Add(label13);
            this.groupBox1.Controls.Add(this.tB_CheckLength);
            this.groupBox1.Controls.Add(label12);
            this.groupBox1.Controls.Add(this.tB_SubSample);
            this.groupBox1.Controls.Add(this.cB_SourceID);
            this.groupBox1.Location = new System.Drawing.Point(16, 23);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(335, 224);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // tB_FilterFile
            // 
            this.tB_FilterFile.Location = new System.Drawing.Point(182, 109);
            this.tB_FilterFile.Name = "tB_FilterFile";
            this.tB_FilterFile.ReadOnly = true;
            this.tB_FilterFile.Size = new System.Drawing.Size(121, 20);
            this.tB_FilterFile.TabIndex = 19;
            // 
            // btn_FilterFile
            // 
            this.btn_FilterFile.Location = new System.Drawing.Point(101, 107);
            this.btn_FilterFile.Name = "btn_FilterFile";
            this.btn_FilterFile.Size = new System.Drawing.Size(75, 23);
            this.btn_FilterFile.TabIndex = 18;
            this.btn_FilterFile.Text = "Browse...";
            this.btn_FilterFile.UseVisualStyleBackColor = true;
            this.btn_FilterFile.Click += new System.EventHandler(this.btn_FilterFile_Click);
            // 
            // tB_Threshold
            // 
            this.tB_Threshold.Location = new System.Drawing.Point(182, 147);
            this.tB_Threshold.Name = "tB_Threshold";
            this.tB_Threshold.Size = new System.Drawing.Size(121, 20);
            this.tB_Threshold.TabIndex = 20;
            this.tB_Threshold.Validated += new System.EventHandler(this.tB_Threshold_Pat_Validated);
            // 
            // tB_CheckLength
            // 
            this.tB_CheckLength.Location = new System.Drawing.Point(182, 185);
            this.tB_CheckLength.Name = "tB_CheckLength";
            this.tB_CheckLength.Size = new System.Drawing.Size(121, 20);
            this.tB_CheckLength.TabIndex = 21;
            this.tB_CheckLength.Validated += new System.EventHandler(this.tB_CheckLength_Validated);
            // 
            // tB_SubSample
            // 
            this.tB_SubSample.Location = new System.Drawing.Point(182, 71);
            this.tB_SubSample.Name = "tB_SubSample";
            this.tB_SubSample.Size = new System.Drawing.Size(121, 20);
            this.tB_SubSample.TabIndex = 17;
            this.tB_SubSample.Validated += new System.EventHandler(this.tB_SubSample_Validated);
            // 
            // cB_SourceID
            // 
            this.cB_SourceID.FormattingEnabled = true;
            this.cB_SourceID.Location = new System.Drawing.Point(182, 33);
            this.cB_SourceID.Name = "cB_SourceID";
            this.cB_SourceID.Size = new System.Drawing.Size(121, 21);
            this.cB_SourceID.TabIndex = 16;
            // 
            // PatternSearchSegmentPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "PatternSearchSegmentPage";
            this.Size = new System.Drawing.Size(364, 254);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tB_FilterFile;
        private System.Windows.Forms.Button btn_FilterFile;
        private System.Windows.Forms.TextBox tB_Threshold;
        private System.Windows.Forms.TextBox tB_CheckLength;
        private System.Windows.Forms.TextBox tB_SubSample;
        private System.Windows.Forms.ComboBox cB_SourceID;
    }
}
