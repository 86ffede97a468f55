namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment
{
    internal partial class ActionsPage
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
            this.label24 = new System.Windows.Forms.Label();
            this.cB_Default = new System.Windows.Forms.CheckBox();
            this.label26 = new System.Windows.Forms.Label();
            this.tb_startActionIds = new System.Windows.Forms.TextBox();
            this.label25 = new System.Windows.Forms.Label();
            this.tb_endActionIds = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label24);
            this.groupBox1.Controls.Add(this.cB_Default);
            this.groupBox1.Controls.Add(this.label26);
            this.groupBox1.Controls.Add(this.tb_startActionIds);
            this.groupBox1.Controls.Add(this.label25);
            this.groupBox1.Controls.Add(this.tb_endActionIds);
            this.groupBox1.Location = new System.Drawing.Point(16, 23);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(306, 159);
            this.groupBox1.TabIndex = 31;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(32, 111);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(87, 13);
            this.label24.TabIndex = 33;
            this.label24.Text = "Default segment:";
            // 
            // cB_Default
            // 
            this.cB_Default.AutoSize = true;
            this.cB_Default.Location = new System.Drawing.Point(149, 111);
            this.cB_Default.Name = "cB_Default";
            this.cB_Default.Size = new System.Drawing.Size(15, 14);
            this.cB_Default.TabIndex = 32;
            this.cB_Default.UseVisualStyleBackColor = true;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(32, 37);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(83, 13);
            this.label26.TabIndex = 29;
            this.label26.Text = "Start action IDs:";
            // 
            // tb_startActionIds
            // 
            this.tb_startActionIds.Location = new System.Drawing.Point(149, 34);
            this.tb_startActionIds.Name = "tb_startActionIds";
            this.tb_startActionIds.Size = new System.Drawing.Size(121, 20);
            this.tb_startActionIds.TabIndex = 30;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(32, 74);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(80, 13);
            this.label25.TabIndex = 28;
            this.label25.Text = "End action IDs:";
            // 
            // tb_endActionIds
            // 
            this.tb_endActionIds.Location = new System.Drawing.Point(149, 71);
            this.tb_endActionIds.Name = "tb_endActionIds";
            this.tb_endActionIds.Size = new System.Drawing.Size(121, 20);
            this.tb_endActionIds.TabIndex = 31;
            // 
            // ActionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ActionsPage";
            this.Size = new System.Drawing.Size(338, 196);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.CheckBox cB_Default;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox tb_startActionIds;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox tb_endActionIds;
    }
}
