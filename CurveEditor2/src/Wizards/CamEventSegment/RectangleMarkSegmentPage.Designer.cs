namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    partial class RectangleMarkSegmentPage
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
            this.tB_MaxLength = new System.Windows.Forms.TextBox();
            this.tB_MinLength = new System.Windows.Forms.TextBox();
            this.cB_SourceID = new System.Windows.Forms.ComboBox();
            this.tB_Threshold = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label label17 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label16 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label15 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(38, 157);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(62, 13);
            label17.TabIndex = 11;
            label17.Text = "Max length:";
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new System.Drawing.Point(38, 119);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(59, 13);
            label16.TabIndex = 10;
            label16.Text = "Min length:";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(38, 81);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(57, 13);
            label8.TabIndex = 9;
            label8.Text = "Threshold:";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(38, 43);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(58, 13);
            label15.TabIndex = 8;
            label15.Text = "Source ID:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tB_MaxLength);
            this.groupBox1.Controls.Add(label15);
            this.groupBox1.Controls.Add(this.tB_MinLength);
            this.groupBox1.Controls.Add(this.cB_SourceID);
            this.groupBox1.Controls.Add(this.tB_Threshold);
            this.groupBox1.Controls.Add(label8);
            this.groupBox1.Controls.Add(label17);
            this.groupBox1.Controls.Add(label16);
            this.groupBox1.Location = new System.Drawing.Point(16, 23);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(306, 204);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // tB_MaxLength
            // 
            this.tB_MaxLength.Location = new System.Drawing.Point(147, 154);
            this.tB_MaxLength.Name = "tB_MaxLength";
            this.tB_MaxLength.Size = new System.Drawing.Size(121, 20);
            this.tB_MaxLength.TabIndex = 15;
            this.tB_MaxLength.Validated += new System.EventHandler(this.tB_MaxLength_Validated);
            // 
            // tB_MinLength
            // 
            this.tB_MinLength.Location = new System.Drawing.Point(147, 116);
            this.tB_MinLength.Name = "tB_MinLength";
            this.tB_MinLength.Size = new System.Drawing.Size(121, 20);
            this.tB_MinLength.TabIndex = 14;
            this.tB_MinLength.Validated += new System.EventHandler(this.tB_MinLength_Validated);
            // 
            // cB_SourceID
            // 
            this.cB_SourceID.FormattingEnabled = true;
            this.cB_SourceID.Location = new System.Drawing.Point(147, 40);
            this.cB_SourceID.Name = "cB_SourceID";
            this.cB_SourceID.Size = new System.Drawing.Size(121, 21);
            this.cB_SourceID.TabIndex = 12;
            this.cB_SourceID.SelectedIndexChanged += new System.EventHandler(this.cB_SourceID_Rec_SelectedIndexChanged);
            // 
            // tB_Threshold
            // 
            this.tB_Threshold.Location = new System.Drawing.Point(147, 78);
            this.tB_Threshold.Name = "tB_Threshold";
            this.tB_Threshold.Size = new System.Drawing.Size(121, 20);
            this.tB_Threshold.TabIndex = 13;
            this.tB_Threshold.Validated += new System.EventHandler(this.tB_Threshold_Rec_Validated);
            // 
            // RectangleMarkSegmentPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "RectangleMarkSegmentPage";
            this.Size = new System.Drawing.Size(339, 236);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tB_MaxLength;
        private System.Windows.Forms.TextBox tB_MinLength;
        private System.Windows.Forms.ComboBox cB_SourceID;
        private System.Windows.Forms.TextBox tB_Threshold;
    }
}
