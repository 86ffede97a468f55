namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideNode
{
    partial class BasicCamGuideNodePage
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
            this.lbl_PosX_Unit = new System.Windows.Forms.Label();
            this.lbl_PosY_Unit = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nu_Speed = new System.Windows.Forms.NumericUpDown();
            this.nu_PosY = new System.Windows.Forms.NumericUpDown();
            this.nu_PosX = new System.Windows.Forms.NumericUpDown();
            this.tB_ProfileName = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lbl_speed = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Speed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosX)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(34, 34);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(57, 13);
            label1.TabIndex = 17;
            label1.Text = "Position X:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(34, 71);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(57, 13);
            label4.TabIndex = 18;
            label4.Text = "Position Y:";
            // 
            // lbl_speed
            // 
            lbl_speed.AutoSize = true;
            lbl_speed.Location = new System.Drawing.Point(34, 108);
            lbl_speed.Name = "lbl_speed";
            lbl_speed.Size = new System.Drawing.Size(41, 13);
            lbl_speed.TabIndex = 19;
            lbl_speed.Text = "Speed:";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(50, 19);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(64, 13);
            label8.TabIndex = 33;
            label8.Text = "CAM profile:";
            // 
            // lbl_PosX_Unit
            // 
            this.lbl_PosX_Unit.AutoSize = true;
            this.lbl_PosX_Unit.Location = new System.Drawing.Point(254, 34);
            this.lbl_PosX_Unit.Name = "lbl_PosX_Unit";
            this.lbl_PosX_Unit.Size = new System.Drawing.Size(30, 13);
            this.lbl_PosX_Unit.TabIndex = 20;
            this.lbl_PosX_Unit.Text = "[unit]";
            // 
            // lbl_PosY_Unit
            // 
            this.lbl_PosY_Unit.AutoSize = true;
            this.lbl_PosY_Unit.Location = new System.Drawing.Point(254, 71);
            this.lbl_PosY_Unit.Name = "lbl_PosY_Unit";
            this.lbl_PosY_Unit.Size = new System.Drawing.Size(30, 13);
            this.lbl_PosY_Unit.TabIndex = 21;
            this.lbl_PosY_Unit.Text = "[unit]";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nu_Speed);
            this.groupBox1.Controls.Add(this.nu_PosY);
            this.groupBox1.Controls.Add(this.nu_PosX);
            this.groupBox1.Controls.Add(this.lbl_PosY_Unit);
            this.groupBox1.Controls.Add(this.lbl_PosX_Unit);
            this.groupBox1.Controls.Add(lbl_speed);
            this.groupBox1.Controls.Add(label4);
            this.groupBox1.Controls.Add(label1);
            this.groupBox1.Location = new System.Drawing.Point(16, 61);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(306, 148);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // nu_Speed
            // 
            this.nu_Speed.Location = new System.Drawing.Point(123, 106);
            this.nu_Speed.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nu_Speed.Name = "nu_Speed";
            this.nu_Speed.Size = new System.Drawing.Size(120, 20);
            this.nu_Speed.TabIndex = 36;
            // 
            // nu_PosY
            // 
            this.nu_PosY.Location = new System.Drawing.Point(123, 69);
            this.nu_PosY.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nu_PosY.Name = "nu_PosY";
            this.nu_PosY.Size = new System.Drawing.Size(120, 20);
            this.nu_PosY.TabIndex = 35;
            // 
            // nu_PosX
            // 
            this.nu_PosX.Location = new System.Drawing.Point(123, 32);
            this.nu_PosX.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nu_PosX.Name = "nu_PosX";
            this.nu_PosX.Size = new System.Drawing.Size(120, 20);
            this.nu_PosX.TabIndex = 34;
            // 
            // tB_ProfileName
            // 
            this.tB_ProfileName.Location = new System.Drawing.Point(139, 16);
            this.tB_ProfileName.Name = "tB_ProfileName";
            this.tB_ProfileName.ReadOnly = true;
            this.tB_ProfileName.Size = new System.Drawing.Size(121, 20);
            this.tB_ProfileName.TabIndex = 32;
            this.tB_ProfileName.TabStop = false;
            // 
            // BasicCamGuideNodePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(label8);
            this.Controls.Add(this.tB_ProfileName);
            this.Controls.Add(this.groupBox1);
            this.Name = "BasicCamGuideNodePage";
            this.Size = new System.Drawing.Size(335, 212);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Speed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_PosX)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
#endregion

        private System.Windows.Forms.Label lbl_PosX_Unit;
        private System.Windows.Forms.Label lbl_PosY_Unit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tB_ProfileName;
        private System.Windows.Forms.NumericUpDown nu_Speed;
        private System.Windows.Forms.NumericUpDown nu_PosY;
        private System.Windows.Forms.NumericUpDown nu_PosX;
    }
}
