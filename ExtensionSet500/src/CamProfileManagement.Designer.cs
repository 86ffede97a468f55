namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class CamProfileManagement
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
            this.tabControlProfiles = new System.Windows.Forms.TabControl();
            this.tabControlProfiles.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlProfiles
            // 
            this.tabControlProfiles.Location = new System.Drawing.Point(12, 12);
            this.tabControlProfiles.Name = "tabControlProfiles";
            this.tabControlProfiles.SelectedIndex = 0;
            this.tabControlProfiles.Size = new System.Drawing.Size(523, 314);
            this.tabControlProfiles.TabIndex = 0;
            // 
            // one tab page with one CamProfileControl per profile slot
            // 
            this.m_profileControls = new CamProfileControl[ProfileCount];
            for (int i = 0; i < ProfileCount; i++)
            {
                System.Windows.Forms.TabPage page = new System.Windows.Forms.TabPage();
                CamProfileControl profileControl = new CamProfileControl();
                page.SuspendLayout();
                profileControl.Location = new System.Drawing.Point(3, 3);
                profileControl.Name = "camProfileControl" + (i + 1);
                profileControl.Size = new System.Drawing.Size(507, 280);
                profileControl.TabIndex = 0;
                page.Controls.Add(profileControl);
                page.Location = new System.Drawing.Point(4, 22);
                page.Name = "tabPageProfile" + (i + 1);
                page.Padding = new System.Windows.Forms.Padding(3);
                page.Size = new System.Drawing.Size(515, 288);
                page.TabIndex = i;
                page.Text = "Profile " + (i + 1);
                page.UseVisualStyleBackColor = true;
                this.tabControlProfiles.Controls.Add(page);
                page.ResumeLayout(false);
                this.m_profileControls[i] = profileControl;
            }
            // 
            // CamProfileManagement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 338);
            this.Controls.Add(this.tabControlProfiles);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CamProfileManagement";
            this.Text = "CAM Profile Management";
            this.tabControlProfiles.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControlProfiles;
    }
}
