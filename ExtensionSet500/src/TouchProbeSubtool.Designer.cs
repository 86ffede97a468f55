namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class TouchProbeSubtool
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
            this.touchProbeConfig1 = new Dorrevia.Toolbox.ExtensionSet500.TouchProbeConfig();
            this.touchProbeStatus1 = new Dorrevia.Toolbox.ExtensionSet500.TouchProbeStatus();
            this.touchProbeConfig2 = new Dorrevia.Toolbox.ExtensionSet500.TouchProbeConfig();
            this.touchProbeStatus2 = new Dorrevia.Toolbox.ExtensionSet500.TouchProbeStatus();
            this.SuspendLayout();
            // 
            // touchProbeConfig1
            // 
            this.touchProbeConfig1.Location = new System.Drawing.Point(12, 12);
            this.touchProbeConfig1.Name = "touchProbeConfig1";
            this.touchProbeConfig1.Size = new System.Drawing.Size(259, 328);
            this.touchProbeConfig1.TabIndex = 0;
            this.touchProbeConfig1.TouchProbeIndex = 1;
            // 
            // touchProbeStatus1
            // 
            this.touchProbeStatus1.Location = new System.Drawing.Point(277, 12);
            this.touchProbeStatus1.Name = "touchProbeStatus1";
            this.touchProbeStatus1.Size = new System.Drawing.Size(198, 328);
            this.touchProbeStatus1.TabIndex = 1;
            this.touchProbeStatus1.TouchProbeIndex = 1;
            // 
            // touchProbeConfig2
            // 
            this.touchProbeConfig2.Location = new System.Drawing.Point(12, 346);
            this.touchProbeConfig2.Name = "touchProbeConfig2";
            this.touchProbeConfig2.Size = new System.Drawing.Size(259, 328);
            this.touchProbeConfig2.TabIndex = 2;
            this.touchProbeConfig2.TouchProbeIndex = 2;
            // 
            // touchProbeStatus2
            // 
            this.touchProbeStatus2.Location = new System.Drawing.Point(277, 346);
            this.touchProbeStatus2.Name = "touchProbeStatus2";
            this.touchProbeStatus2.Size = new System.Drawing.Size(198, 328);
            this.touchProbeStatus2.TabIndex = 3;
            this.touchProbeStatus2.TouchProbeIndex = 2;
            // 
            // TouchProbeSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(487, 686);
            this.Controls.Add(this.touchProbeConfig1);
            this.Controls.Add(this.touchProbeStatus1);
            this.Controls.Add(this.touchProbeConfig2);
            this.Controls.Add(this.touchProbeStatus2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TouchProbeSubtool";
            this.Text = "Touch Probe";
            this.ResumeLayout(false);
        }

        #endregion

        private TouchProbeConfig touchProbeConfig1;
        private TouchProbeStatus touchProbeStatus1;
        private TouchProbeConfig touchProbeConfig2;
        private TouchProbeStatus touchProbeStatus2;
    }
}
