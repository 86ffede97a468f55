namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    public partial class UduPage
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
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.nu_Gmax = new System.Windows.Forms.NumericUpDown();
            this.nu_Gmin = new System.Windows.Forms.NumericUpDown();
            this.cB_Udu = new System.Windows.Forms.CheckBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.nu_Mmax = new System.Windows.Forms.NumericUpDown();
            this.nu_Mmin = new System.Windows.Forms.NumericUpDown();
            System.Windows.Forms.Label label22 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label29 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Gmax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Gmin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Mmax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Mmin)).BeginInit();
            this.SuspendLayout();
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Location = new System.Drawing.Point(38, 89);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(89, 13);
            label22.TabIndex = 24;
            label22.Text = "Guide value max:";
            // 
            // label29
            // 
            label29.AutoSize = true;
            label29.Location = new System.Drawing.Point(38, 48);
            label29.Name = "label29";
            label29.Size = new System.Drawing.Size(86, 13);
            label29.TabIndex = 18;
            label29.Text = "Guide value min:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.nu_Mmax);
            this.groupBox1.Controls.Add(this.nu_Mmin);
            this.groupBox1.Controls.Add(label5);
            this.groupBox1.Controls.Add(label6);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.nu_Gmax);
            this.groupBox1.Controls.Add(this.nu_Gmin);
            this.groupBox1.Controls.Add(label22);
            this.groupBox1.Controls.Add(label29);
            this.groupBox1.Location = new System.Drawing.Point(10, 53);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(337, 221);
            this.groupBox1.TabIndex = 29;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(270, 89);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 28;
            this.label2.Text = "[ udu ]";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(270, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "[ udu ]";
            // 
            // nu_Gmax
            // 
            this.nu_Gmax.Location = new System.Drawing.Point(144, 87);
            this.nu_Gmax.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this.nu_Gmax.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this.nu_Gmax.Name = "nu_Gmax";
            this.nu_Gmax.Size = new System.Drawing.Size(120, 20);
            this.nu_Gmax.TabIndex = 26;
            this.nu_Gmax.Value = new decimal(new int[] { 360, 0, 0, 0 });
            // 
            // nu_Gmin
            // 
            this.nu_Gmin.Location = new System.Drawing.Point(144, 46);
            this.nu_Gmin.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this.nu_Gmin.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this.nu_Gmin.Name = "nu_Gmin";
            this.nu_Gmin.Size = new System.Drawing.Size(120, 20);
            this.nu_Gmin.TabIndex = 25;
            // 
            // cB_Udu
            // 
            this.cB_Udu.AutoSize = true;
            this.cB_Udu.Location = new System.Drawing.Point(262, 20);
            this.cB_Udu.Name = "cB_Udu";
            this.cB_Udu.Size = new System.Drawing.Size(29, 17);
            this.cB_Udu.TabIndex = 28;
            this.cB_Udu.Text = " ";
            this.cB_Udu.UseVisualStyleBackColor = true;
            this.cB_Udu.CheckedChanged += new System.EventHandler(this.cB_Udu_CheckedChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label21.Location = new System.Drawing.Point(65, 17);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(175, 20);
            this.label21.TabIndex = 25;
            this.label21.Text = "User Defined Unit CAM";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(270, 176);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 34;
            this.label3.Text = "[ udu ]";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(270, 135);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(37, 13);
            this.label4.TabIndex = 33;
            this.label4.Text = "[ udu ]";
            // 
            // nu_Mmax
            // 
            this.nu_Mmax.Location = new System.Drawing.Point(144, 174);
            this.nu_Mmax.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this.nu_Mmax.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this.nu_Mmax.Name = "nu_Mmax";
            this.nu_Mmax.Size = new System.Drawing.Size(120, 20);
            this.nu_Mmax.TabIndex = 32;
            this.nu_Mmax.Value = new decimal(new int[] { 360, 0, 0, 0 });
            // 
            // nu_Mmin
            // 
            this.nu_Mmin.Location = new System.Drawing.Point(144, 133);
            this.nu_Mmin.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this.nu_Mmin.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this.nu_Mmin.Name = "nu_Mmin";
            this.nu_Mmin.Size = new System.Drawing.Size(120, 20);
            this.nu_Mmin.TabIndex = 31;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(38, 176);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(96, 13);
            label5.TabIndex = 30;
            label5.Text = "Modulo value max:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(38, 135);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(93, 13);
            label6.TabIndex = 29;
            label6.Text = "Modulo value min:";
            // 
            // UduPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cB_Udu);
            this.Controls.Add(this.label21);
            this.Name = "UduPage";
            this.Size = new System.Drawing.Size(357, 281);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Gmax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Gmin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Mmax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_Mmin)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown nu_Gmax;
        private System.Windows.Forms.NumericUpDown nu_Gmin;
        private System.Windows.Forms.CheckBox cB_Udu;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown nu_Mmax;
        private System.Windows.Forms.NumericUpDown nu_Mmin;
    }
}
