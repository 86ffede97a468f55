namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    partial class DriveCommissioningSubtool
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
            this.gb_tasks = new System.Windows.Forms.GroupBox();
            this.tlpCommissioningTasks = new System.Windows.Forms.TableLayoutPanel();
            this.gbCommissioningMode = new System.Windows.Forms.GroupBox();
            this.gb_tasks.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb_tasks
            // 
            this.gb_tasks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.gb_tasks.Controls.Add(this.tlpCommissioningTasks);
            this.gb_tasks.Location = new System.Drawing.Point(12, 12);
            this.gb_tasks.Name = "gb_tasks";
            this.gb_tasks.Size = new System.Drawing.Size(414, 297);
            this.gb_tasks.TabIndex = 58;
            this.gb_tasks.TabStop = false;
            this.gb_tasks.Text = "Commissioning tasks";
            // 
            // tlpCommissioningTasks
            // 
            this.tlpCommissioningTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpCommissioningTasks.ColumnCount = 2;
            this.tlpCommissioningTasks.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpCommissioningTasks.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpCommissioningTasks.Location = new System.Drawing.Point(6, 19);
            this.tlpCommissioningTasks.Name = "tlpCommissioningTasks";
            this.tlpCommissioningTasks.RowCount = 1;
            this.tlpCommissioningTasks.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpCommissioningTasks.Size = new System.Drawing.Size(402, 272);
            this.tlpCommissioningTasks.TabIndex = 0;
            // 
            // gbCommissioningMode
            // 
            this.gbCommissioningMode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbCommissioningMode.Location = new System.Drawing.Point(432, 12);
            this.gbCommissioningMode.Name = "gbCommissioningMode";
            this.gbCommissioningMode.Size = new System.Drawing.Size(433, 297);
            this.gbCommissioningMode.TabIndex = 59;
            this.gbCommissioningMode.TabStop = false;
            // 
            // DriveCommissioningSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(877, 321);
            this.Controls.Add(this.gbCommissioningMode);
            this.Controls.Add(this.gb_tasks);
            this.Name = "DriveCommissioningSubtool";
            this.Text = "Drive Commissioning";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DriveCommissioningSubtool_FormClosing);
            this.Load += new System.EventHandler(this.DriveCommissioningSubtool_Load);
            this.gb_tasks.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gb_tasks;
        private System.Windows.Forms.GroupBox gbCommissioningMode;
        private System.Windows.Forms.TableLayoutPanel tlpCommissioningTasks;

    }
}
