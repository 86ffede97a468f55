namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    partial class AddCamProfileWiz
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
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_Title
            // 
            this.lbl_Title.Location = new System.Drawing.Point(93, 12);
            this.lbl_Title.Size = new System.Drawing.Size(174, 24);
            this.lbl_Title.Text = "Add CAM Profile";
            // 
            // AddCamProfileWiz
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(0, 96);
            this.Name = "AddCamProfileWiz";
            this.Text = "CAM Profile Wizard";
            this.Load += new System.EventHandler(this.AddCamProfileWiz_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
