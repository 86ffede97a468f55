namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideNode
{
    partial class AdvCamGuideNodePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lbl_unit = new System.Windows.Forms.Label();
            this.nu_PosX = new System.Windows.Forms.NumericUpDown();
            this.nu_id = new System.Windows.Forms.NumericUpDown();
            this.tB_CurveName = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lbl_curve = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).BeginInit();
            this.SuspendLayout();
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(38, 67);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(57, 13);
            label3.TabIndex = 26;
            label3.Text = "Position X:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(38, 29);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(21, 13);
            label2.TabIndex = 25;
            label2.Text = "ID:";
            // 
            // lbl_curve
            // 
            lbl_curve.AutoSize = true;
            lbl_curve.Location = new System.Drawing.Point(77, 22);
            lbl_curve.Name = "lbl_curve";
            lbl_curve.Size = new System.Drawing.Size(38, 13);
            lbl_curve.TabIndex = 30;
            lbl_curve.Text = "Curve:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lbl_unit);
            this.groupBox1.Controls.Add(this.nu_PosX);
            this.groupBox1.Controls.Add(this.nu_id);
            this.groupBox1.Controls.Add(label3);
            this.groupBox1.Controls.Add(label2);
            this.groupBox1.Location = new System.Drawing.Point(20, 71);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(314, 99);
            this.groupBox1.TabIndex = 28;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // lbl_unit
            // 
            this.lbl_unit.AutoSize = true;
            this.lbl_unit.Location = new System.Drawing.Point(265, 68);
            this.lbl_unit.Name = "lbl_unit";
            this.lbl_unit.Size = new System.Drawing.Size(30, 13);
            this.lbl_unit.TabIndex = 31;
            this.lbl_unit.Text = "[unit]";
            // 
            // nu_PosX
            // 
            this.nu_PosX.DecimalPlaces = 3;
            this.nu_PosX.Location = new System.Drawing.Point(133, 65);
            this.nu_PosX.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nu_PosX.Name = "nu_PosX";
            this.nu_PosX.Size = new System.Drawing.Size(120, 20);
            this.nu_PosX.TabIndex = 28;
            // 
            // nu_id
            // 
            this.nu_id.Location = new System.Drawing.Point(133, 26);
            this.nu_id.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nu_id.Name = "nu_id";
            this.nu_id.Size = new System.Drawing.Size(120, 20);
            this.nu_id.TabIndex = 27;
            // 
            // tB_CurveName
            // 
            this.tB_CurveName.Location = new System.Drawing.Point(153, 19);
            this.tB_CurveName.Name = "tB_CurveName";
            this.tB_CurveName.ReadOnly = true;
            this.tB_CurveName.Size = new System.Drawing.Size(121, 20);
            this.tB_CurveName.TabIndex = 29;
            this.tB_CurveName.TabStop = false;
            // 
            // AdvCamGuideNodePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(lbl_curve);
            this.Controls.Add(this.tB_CurveName);
            this.Controls.Add(this.groupBox1);
            this.Name = "AdvCamGuideNodePage";
            this.Size = new System.Drawing.Size(351, 190);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
#endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown nu_id;
        private System.Windows.Forms.TextBox tB_CurveName;
        private System.Windows.Forms.NumericUpDown nu_PosX;
        private System.Windows.Forms.Label lbl_unit;
    }
}
