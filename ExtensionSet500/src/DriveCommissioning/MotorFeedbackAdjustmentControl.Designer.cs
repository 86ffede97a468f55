namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    partial class MotorFeedbackAdjustmentControl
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
            this.btn_abort = new System.Windows.Forms.Button();
            this.btn_run = new System.Windows.Forms.Button();
            this.lbl_info = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_abort
            // 
            this.btn_abort.Enabled = false;
            this.btn_abort.Location = new System.Drawing.Point(174, 109);
            this.btn_abort.Name = "btn_abort";
            this.btn_abort.Size = new System.Drawing.Size(148, 39);
            this.btn_abort.TabIndex = 7;
            this.btn_abort.Text = "Abort adjustment";
            this.btn_abort.UseVisualStyleBackColor = true;
            this.btn_abort.Click += new System.EventHandler(this.btn_abort_Click);
            // 
            // btn_run
            // 
            this.btn_run.Location = new System.Drawing.Point(16, 109);
            this.btn_run.Name = "btn_run";
            this.btn_run.Size = new System.Drawing.Size(148, 39);
            this.btn_run.TabIndex = 6;
            this.btn_run.Text = "Start adjustment";
            this.btn_run.UseVisualStyleBackColor = true;
            this.btn_run.Click += new System.EventHandler(this.btn_run_Click);
            // 
            // lbl_info
            // 
            this.lbl_info.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_info.Location = new System.Drawing.Point(20, 26);
            this.lbl_info.Name = "lbl_info";
            this.lbl_info.Size = new System.Drawing.Size(300, 51);
            this.lbl_info.TabIndex = 5;
            this.lbl_info.Text = "INFO TEXT";
            this.lbl_info.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MotorFeedbackAdjustmentControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn_abort);
            this.Controls.Add(this.btn_run);
            this.Controls.Add(this.lbl_info);
            this.Name = "MotorFeedbackAdjustmentControl";
            this.Size = new System.Drawing.Size(340, 170);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btn_abort;
        private System.Windows.Forms.Button btn_run;
        private System.Windows.Forms.Label lbl_info;

    }
}
