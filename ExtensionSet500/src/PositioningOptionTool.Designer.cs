namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class PositioningOptionTool
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.gb_rel = new System.Windows.Forms.GroupBox();
            this.tb_rel = new System.Windows.Forms.TextBox();
            this.rb_rel_posActVal = new System.Windows.Forms.RadioButton();
            this.rb_rel_intDemVal = new System.Windows.Forms.RadioButton();
            this.rb_rel_precTgt = new System.Windows.Forms.RadioButton();
            this.gb_rro = new System.Windows.Forms.GroupBox();
            this.tb_rro = new System.Windows.Forms.TextBox();
            this.rb_rro_ready_for_data = new System.Windows.Forms.RadioButton();
            this.rb_rro_tgt_reached = new System.Windows.Forms.RadioButton();
            this.rb_rro_handshake = new System.Windows.Forms.RadioButton();
            this.gb_rado = new System.Windows.Forms.GroupBox();
            this.pb_rado = new System.Windows.Forms.PictureBox();
            this.rb_rado_last = new System.Windows.Forms.RadioButton();
            this.rb_rado_optimized = new System.Windows.Forms.RadioButton();
            this.tb_rado = new System.Windows.Forms.TextBox();
            this.rb_rado_positive = new System.Windows.Forms.RadioButton();
            this.rb_rado_negative = new System.Windows.Forms.RadioButton();
            this.rb_rado_normal = new System.Windows.Forms.RadioButton();
            this.lbl_result = new System.Windows.Forms.Label();
            this.lbl_unavailable = new System.Windows.Forms.Label();
            this.gb_rel.SuspendLayout();
            this.gb_rro.SuspendLayout();
            this.gb_rado.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_rado)).BeginInit();
            this.SuspendLayout();
            // 
            // gb_rel
            // 
            this.gb_rel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_rel.Controls.Add(this.tb_rel);
            this.gb_rel.Controls.Add(this.rb_rel_posActVal);
            this.gb_rel.Controls.Add(this.rb_rel_intDemVal);
            this.gb_rel.Controls.Add(this.rb_rel_precTgt);
            this.gb_rel.Location = new System.Drawing.Point(12, 12);
            this.gb_rel.Name = "gb_rel";
            this.gb_rel.Size = new System.Drawing.Size(439, 116);
            this.gb_rel.TabIndex = 0;
            this.gb_rel.TabStop = false;
            this.gb_rel.Text = "Relative option";
            // 
            // tb_rel
            // 
            this.tb_rel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_rel.Location = new System.Drawing.Point(210, 20);
            this.tb_rel.Multiline = true;
            this.tb_rel.Name = "tb_rel";
            this.tb_rel.ReadOnly = true;
            this.tb_rel.Size = new System.Drawing.Size(223, 82);
            this.tb_rel.TabIndex = 3;
            this.tb_rel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // rb_rel_posActVal
            // 
            this.rb_rel_posActVal.AutoSize = true;
            this.rb_rel_posActVal.Location = new System.Drawing.Point(8, 75);
            this.rb_rel_posActVal.Name = "rb_rel_posActVal";
            this.rb_rel_posActVal.Size = new System.Drawing.Size(122, 17);
            this.rb_rel_posActVal.TabIndex = 2;
            this.rb_rel_posActVal.TabStop = true;
            this.rb_rel_posActVal.Text = "position actual value";
            this.rb_rel_posActVal.UseVisualStyleBackColor = true;
            this.rb_rel_posActVal.CheckedChanged += new System.EventHandler(this.rb_rel_posActVal_CheckedChanged);
            // 
            // rb_rel_intDemVal
            // 
            this.rb_rel_intDemVal.AutoSize = true;
            this.rb_rel_intDemVal.Location = new System.Drawing.Point(8, 52);
            this.rb_rel_intDemVal.Name = "rb_rel_intDemVal";
            this.rb_rel_intDemVal.Size = new System.Drawing.Size(168, 17);
            this.rb_rel_intDemVal.TabIndex = 1;
            this.rb_rel_intDemVal.TabStop = true;
            this.rb_rel_intDemVal.Text = "position internal demand value";
            this.rb_rel_intDemVal.UseVisualStyleBackColor = true;
            this.rb_rel_intDemVal.CheckedChanged += new System.EventHandler(this.rb_rel_intDemVal_CheckedChanged);
            // 
            // rb_rel_precTgt
            // 
            this.rb_rel_precTgt.AutoSize = true;
            this.rb_rel_precTgt.Location = new System.Drawing.Point(8, 29);
            this.rb_rel_precTgt.Name = "rb_rel_precTgt";
            this.rb_rel_precTgt.Size = new System.Drawing.Size(141, 17);
            this.rb_rel_precTgt.TabIndex = 0;
            this.rb_rel_precTgt.TabStop = true;
            this.rb_rel_precTgt.Text = "preceding target position";
            this.rb_rel_precTgt.UseVisualStyleBackColor = true;
            this.rb_rel_precTgt.CheckedChanged += new System.EventHandler(this.rb_rel_precTgt_CheckedChanged);
            // 
            // gb_rro
            // 
            this.gb_rro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_rro.Controls.Add(this.tb_rro);
            this.gb_rro.Controls.Add(this.rb_rro_ready_for_data);
            this.gb_rro.Controls.Add(this.rb_rro_tgt_reached);
            this.gb_rro.Controls.Add(this.rb_rro_handshake);
            this.gb_rro.Location = new System.Drawing.Point(12, 134);
            this.gb_rro.Name = "gb_rro";
            this.gb_rro.Size = new System.Drawing.Size(439, 116);
            this.gb_rro.TabIndex = 3;
            this.gb_rro.TabStop = false;
            this.gb_rro.Text = "Request-response option";
            // 
            // tb_rro
            // 
            this.tb_rro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_rro.Location = new System.Drawing.Point(210, 19);
            this.tb_rro.Multiline = true;
            this.tb_rro.Name = "tb_rro";
            this.tb_rro.ReadOnly = true;
            this.tb_rro.Size = new System.Drawing.Size(223, 82);
            this.tb_rro.TabIndex = 4;
            this.tb_rro.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // rb_rro_ready_for_data
            // 
            this.rb_rro_ready_for_data.AutoSize = true;
            this.rb_rro_ready_for_data.Location = new System.Drawing.Point(6, 75);
            this.rb_rro_ready_for_data.Name = "rb_rro_ready_for_data";
            this.rb_rro_ready_for_data.Size = new System.Drawing.Size(180, 17);
            this.rb_rro_ready_for_data.TabIndex = 2;
            this.rb_rro_ready_for_data.TabStop = true;
            this.rb_rro_ready_for_data.Text = "auto release (ready for new data)";
            this.rb_rro_ready_for_data.UseVisualStyleBackColor = true;
            this.rb_rro_ready_for_data.CheckedChanged += new System.EventHandler(this.rb_rro_ready_for_data_CheckedChanged);
            // 
            // rb_rro_tgt_reached
            // 
            this.rb_rro_tgt_reached.AutoSize = true;
            this.rb_rro_tgt_reached.Location = new System.Drawing.Point(6, 52);
            this.rb_rro_tgt_reached.Name = "rb_rro_tgt_reached";
            this.rb_rro_tgt_reached.Size = new System.Drawing.Size(161, 17);
            this.rb_rro_tgt_reached.TabIndex = 1;
            this.rb_rro_tgt_reached.TabStop = true;
            this.rb_rro_tgt_reached.Text = "auto release (target reached)";
            this.rb_rro_tgt_reached.UseVisualStyleBackColor = true;
            this.rb_rro_tgt_reached.CheckedChanged += new System.EventHandler(this.rb_rro_tgt_reached_CheckedChanged);
            // 
            // rb_rro_handshake
            // 
            this.rb_rro_handshake.AutoSize = true;
            this.rb_rro_handshake.Location = new System.Drawing.Point(6, 29);
            this.rb_rro_handshake.Name = "rb_rro_handshake";
            this.rb_rro_handshake.Size = new System.Drawing.Size(78, 17);
            this.rb_rro_handshake.TabIndex = 0;
            this.rb_rro_handshake.TabStop = true;
            this.rb_rro_handshake.Text = "handshake";
            this.rb_rro_handshake.UseVisualStyleBackColor = true;
            this.rb_rro_handshake.CheckedChanged += new System.EventHandler(this.rb_rro_handshake_CheckedChanged);
            // 
            // gb_rado
            // 
            this.gb_rado.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_rado.Controls.Add(this.pb_rado);
            this.gb_rado.Controls.Add(this.rb_rado_last);
            this.gb_rado.Controls.Add(this.rb_rado_optimized);
            this.gb_rado.Controls.Add(this.tb_rado);
            this.gb_rado.Controls.Add(this.rb_rado_positive);
            this.gb_rado.Controls.Add(this.rb_rado_negative);
            this.gb_rado.Controls.Add(this.rb_rado_normal);
            this.gb_rado.Location = new System.Drawing.Point(12, 256);
            this.gb_rado.Name = "gb_rado";
            this.gb_rado.Size = new System.Drawing.Size(439, 194);
            this.gb_rado.TabIndex = 4;
            this.gb_rado.TabStop = false;
            this.gb_rado.Text = "Rotary axis direction option";
            // 
            // pb_rado
            // 
            this.pb_rado.Location = new System.Drawing.Point(275, 19);
            this.pb_rado.Name = "pb_rado";
            this.pb_rado.Size = new System.Drawing.Size(158, 158);
            this.pb_rado.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_rado.TabIndex = 7;
            this.pb_rado.TabStop = false;
            // 
            // rb_rado_last
            // 
            this.rb_rado_last.AutoSize = true;
            this.rb_rado_last.Location = new System.Drawing.Point(6, 137);
            this.rb_rado_last.Name = "rb_rado_last";
            this.rb_rado_last.Size = new System.Drawing.Size(84, 17);
            this.rb_rado_last.TabIndex = 6;
            this.rb_rado_last.TabStop = true;
            this.rb_rado_last.Text = "last direction";
            this.rb_rado_last.UseVisualStyleBackColor = true;
            this.rb_rado_last.CheckedChanged += new System.EventHandler(this.rb_rado_last_CheckedChanged);
            // 
            // rb_rado_optimized
            // 
            this.rb_rado_optimized.AutoSize = true;
            this.rb_rado_optimized.Location = new System.Drawing.Point(6, 114);
            this.rb_rado_optimized.Name = "rb_rado_optimized";
            this.rb_rado_optimized.Size = new System.Drawing.Size(69, 17);
            this.rb_rado_optimized.TabIndex = 5;
            this.rb_rado_optimized.TabStop = true;
            this.rb_rado_optimized.Text = "optimized";
            this.rb_rado_optimized.UseVisualStyleBackColor = true;
            this.rb_rado_optimized.CheckedChanged += new System.EventHandler(this.rb_rado_optimized_CheckedChanged);
            // 
            // tb_rado
            // 
            this.tb_rado.Location = new System.Drawing.Point(106, 19);
            this.tb_rado.Multiline = true;
            this.tb_rado.Name = "tb_rado";
            this.tb_rado.ReadOnly = true;
            this.tb_rado.Size = new System.Drawing.Size(163, 158);
            this.tb_rado.TabIndex = 4;
            this.tb_rado.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // rb_rado_positive
            // 
            this.rb_rado_positive.AutoSize = true;
            this.rb_rado_positive.Location = new System.Drawing.Point(6, 91);
            this.rb_rado_positive.Name = "rb_rado_positive";
            this.rb_rado_positive.Size = new System.Drawing.Size(83, 17);
            this.rb_rado_positive.TabIndex = 2;
            this.rb_rado_positive.TabStop = true;
            this.rb_rado_positive.Text = "positive only";
            this.rb_rado_positive.UseVisualStyleBackColor = true;
            this.rb_rado_positive.CheckedChanged += new System.EventHandler(this.rb_rado_positive_CheckedChanged);
            // 
            // rb_rado_negative
            // 
            this.rb_rado_negative.AutoSize = true;
            this.rb_rado_negative.Location = new System.Drawing.Point(6, 68);
            this.rb_rado_negative.Name = "rb_rado_negative";
            this.rb_rado_negative.Size = new System.Drawing.Size(88, 17);
            this.rb_rado_negative.TabIndex = 1;
            this.rb_rado_negative.TabStop = true;
            this.rb_rado_negative.Text = "negative only";
            this.rb_rado_negative.UseVisualStyleBackColor = true;
            this.rb_rado_negative.CheckedChanged += new System.EventHandler(this.rb_rado_negative_CheckedChanged);
            // 
            // rb_rado_normal
            // 
            this.rb_rado_normal.AutoSize = true;
            this.rb_rado_normal.Location = new System.Drawing.Point(6, 45);
            this.rb_rado_normal.Name = "rb_rado_normal";
            this.rb_rado_normal.Size = new System.Drawing.Size(56, 17);
            this.rb_rado_normal.TabIndex = 0;
            this.rb_rado_normal.TabStop = true;
            this.rb_rado_normal.Text = "normal";
            this.rb_rado_normal.UseVisualStyleBackColor = true;
            this.rb_rado_normal.CheckedChanged += new System.EventHandler(this.rb_rado_normal_CheckedChanged);
            // 
            // lbl_result
            // 
            this.lbl_result.AutoSize = true;
            this.lbl_result.Location = new System.Drawing.Point(10, 462);
            this.lbl_result.Name = "lbl_result";
            this.lbl_result.Size = new System.Drawing.Size(169, 13);
            this.lbl_result.TabIndex = 5;
            this.lbl_result.Text = "Resulting positioning option code: ";
            // 
            // lbl_unavailable
            // 
            this.lbl_unavailable.ForeColor = System.Drawing.Color.Maroon;
            this.lbl_unavailable.Location = new System.Drawing.Point(284, 453);
            this.lbl_unavailable.Name = "lbl_unavailable";
            this.lbl_unavailable.Size = new System.Drawing.Size(167, 27);
            this.lbl_unavailable.TabIndex = 6;
            this.lbl_unavailable.Text = "This control is only available in profile position mode.";
            // 
            // PositioningOptionTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(459, 489);
            this.Controls.Add(this.lbl_unavailable);
            this.Controls.Add(this.lbl_result);
            this.Controls.Add(this.gb_rado);
            this.Controls.Add(this.gb_rro);
            this.Controls.Add(this.gb_rel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "PositioningOptionTool";
            this.ShowInTaskbar = false;
            this.Text = "PositioningOptionTool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PositioningOptionTool_FormClosing);
            this.gb_rel.ResumeLayout(false);
            this.gb_rel.PerformLayout();
            this.gb_rro.ResumeLayout(false);
            this.gb_rro.PerformLayout();
            this.gb_rado.ResumeLayout(false);
            this.gb_rado.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_rado)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox gb_rel;
        private System.Windows.Forms.RadioButton rb_rel_posActVal;
        private System.Windows.Forms.RadioButton rb_rel_intDemVal;
        private System.Windows.Forms.RadioButton rb_rel_precTgt;
        private System.Windows.Forms.GroupBox gb_rro;
        private System.Windows.Forms.RadioButton rb_rro_ready_for_data;
        private System.Windows.Forms.RadioButton rb_rro_tgt_reached;
        private System.Windows.Forms.RadioButton rb_rro_handshake;
        private System.Windows.Forms.TextBox tb_rel;
        private System.Windows.Forms.TextBox tb_rro;
        private System.Windows.Forms.GroupBox gb_rado;
        private System.Windows.Forms.TextBox tb_rado;
        private System.Windows.Forms.RadioButton rb_rado_positive;
        private System.Windows.Forms.RadioButton rb_rado_negative;
        private System.Windows.Forms.RadioButton rb_rado_normal;
        private System.Windows.Forms.RadioButton rb_rado_last;
        private System.Windows.Forms.RadioButton rb_rado_optimized;
        private System.Windows.Forms.PictureBox pb_rado;
        private System.Windows.Forms.Label lbl_result;
        private System.Windows.Forms.Label lbl_unavailable;
    }
}
