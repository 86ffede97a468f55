namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class TouchProbeInfo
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tb_info = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tb_info
            // 
            this.tb_info.Location = new System.Drawing.Point(12, 12);
            this.tb_info.Multiline = true;
            this.tb_info.Name = "tb_info";
            this.tb_info.ReadOnly = true;
            this.tb_info.Size = new System.Drawing.Size(360, 150);
            this.tb_info.TabIndex = 0;
            this.tb_info.Text = "Trigger window\r\n\r\n"
                + "Always: every selected edge of the touch probe signal is latched.\r\n\r\n"
                + "Window: an edge is only latched while the actual position lies between the "
                + "window's first position (0x3853) and last position (0x3854). Both limits are "
                + "given in the drive's position unit and are written when the touch probe is enabled.";
            // 
            // TouchProbeInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 174);
            this.Controls.Add(this.tb_info);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TouchProbeInfo";
            this.Text = "Touch Probe Window";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox tb_info;
    }
}
