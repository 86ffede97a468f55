namespace Dorrevia.Toolbox.Dialogs
{
    partial class DeviceSearchForm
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
            this.btn_cancel = new System.Windows.Forms.Button();
            this.progress = new System.Windows.Forms.ProgressBar();
            this.lbl_searching = new System.Windows.Forms.Label();
            this.lbl_statusInfo = new System.Windows.Forms.Label();
            this.lbl_additionalInfo = new System.Windows.Forms.Label();
            this.pb_searchAnimation = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pb_searchAnimation)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_cancel
            // 
            this.btn_cancel.Location = new System.Drawing.Point(354, 144);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 0;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // progress
            // 
            this.progress.Location = new System.Drawing.Point(12, 55);
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(417, 23);
            this.progress.TabIndex = 1;
            // 
            // lbl_searching
            // 
            this.lbl_searching.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_searching.Location = new System.Drawing.Point(12, 9);
            this.lbl_searching.Name = "lbl_searching";
            this.lbl_searching.Size = new System.Drawing.Size(388, 33);
            this.lbl_searching.TabIndex = 2;
            this.lbl_searching.Text = "Searching for devices...";
            // 
            // lbl_statusInfo
            // 
            this.lbl_statusInfo.Location = new System.Drawing.Point(12, 81);
            this.lbl_statusInfo.Name = "lbl_statusInfo";
            this.lbl_statusInfo.Size = new System.Drawing.Size(417, 60);
            this.lbl_statusInfo.TabIndex = 3;
            this.lbl_statusInfo.Text = " ";
            // 
            // lbl_additionalInfo
            // 
            this.lbl_additionalInfo.Location = new System.Drawing.Point(9, 144);
            this.lbl_additionalInfo.Name = "lbl_additionalInfo";
            this.lbl_additionalInfo.Size = new System.Drawing.Size(339, 23);
            this.lbl_additionalInfo.TabIndex = 4;
            this.lbl_additionalInfo.Text = " ";
            // 
            // pb_searchAnimation
            // 
            this.pb_searchAnimation.Image = global::Dorrevia.Toolbox.Properties.Resources.Csearch_00;
            this.pb_searchAnimation.Location = new System.Drawing.Point(406, 9);
            this.pb_searchAnimation.Name = "pb_searchAnimation";
            this.pb_searchAnimation.Size = new System.Drawing.Size(23, 24);
            this.pb_searchAnimation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pb_searchAnimation.TabIndex = 5;
            this.pb_searchAnimation.TabStop = false;
            // 
            // DeviceSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(441, 179);
            this.ControlBox = false;
            this.Controls.Add(this.pb_searchAnimation);
            this.Controls.Add(this.lbl_additionalInfo);
            this.Controls.Add(this.lbl_statusInfo);
            this.Controls.Add(this.lbl_searching);
            this.Controls.Add(this.progress);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceSearchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device Search";
            this.Shown += new System.EventHandler(this.DeviceSearchForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pb_searchAnimation)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btn_cancel;
        private System.Windows.Forms.ProgressBar progress;
        private System.Windows.Forms.Label lbl_searching;
        private System.Windows.Forms.Label lbl_statusInfo;
        private System.Windows.Forms.Label lbl_additionalInfo;
        private System.Windows.Forms.PictureBox pb_searchAnimation;
    }
}
