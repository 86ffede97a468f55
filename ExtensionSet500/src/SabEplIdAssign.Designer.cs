namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class SabEplIdAssign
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
            this.lbl_line = new System.Windows.Forms.Label();
            this.cb_line = new System.Windows.Forms.ComboBox();
            this.btn_scan = new System.Windows.Forms.Button();
            this.lbl_startId = new System.Windows.Forms.Label();
            this.nu_startId = new System.Windows.Forms.NumericUpDown();
            this.btn_autoAssign = new System.Windows.Forms.Button();
            this.btn_applyAll = new System.Windows.Forms.Button();
            this.pnl_devices = new System.Windows.Forms.FlowLayoutPanel();
            this.lbl_status = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nu_startId)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_line
            // 
            this.lbl_line.AutoSize = true;
            this.lbl_line.Location = new System.Drawing.Point(12, 15);
            this.lbl_line.Name = "lbl_line";
            this.lbl_line.Text = "Line:";
            // 
            // cb_line
            // 
            this.cb_line.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_line.Items.AddRange(new object[] { "Line 1", "Line 2" });
            this.cb_line.Location = new System.Drawing.Point(50, 12);
            this.cb_line.Name = "cb_line";
            this.cb_line.Size = new System.Drawing.Size(80, 21);
            this.cb_line.TabIndex = 0;
            // 
            // btn_scan
            // 
            this.btn_scan.Location = new System.Drawing.Point(136, 10);
            this.btn_scan.Name = "btn_scan";
            this.btn_scan.Size = new System.Drawing.Size(90, 24);
            this.btn_scan.TabIndex = 1;
            this.btn_scan.Text = "Scan line";
            this.btn_scan.UseVisualStyleBackColor = true;
            this.btn_scan.Click += new System.EventHandler(this.btn_scan_Click);
            // 
            // lbl_startId
            // 
            this.lbl_startId.AutoSize = true;
            this.lbl_startId.Location = new System.Drawing.Point(12, 45);
            this.lbl_startId.Name = "lbl_startId";
            this.lbl_startId.Text = "Start ID:";
            // 
            // nu_startId
            // 
            this.nu_startId.Location = new System.Drawing.Point(70, 42);
            this.nu_startId.Maximum = new decimal(new int[] { 239, 0, 0, 0 });
            this.nu_startId.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nu_startId.Name = "nu_startId";
            this.nu_startId.Size = new System.Drawing.Size(60, 20);
            this.nu_startId.TabIndex = 2;
            this.nu_startId.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // btn_autoAssign
            // 
            this.btn_autoAssign.Location = new System.Drawing.Point(136, 40);
            this.btn_autoAssign.Name = "btn_autoAssign";
            this.btn_autoAssign.Size = new System.Drawing.Size(90, 24);
            this.btn_autoAssign.TabIndex = 3;
            this.btn_autoAssign.Text = "Assign IDs";
            this.btn_autoAssign.UseVisualStyleBackColor = true;
            this.btn_autoAssign.Click += new System.EventHandler(this.btn_autoAssign_Click);
            // 
            // btn_applyAll
            // 
            this.btn_applyAll.Location = new System.Drawing.Point(232, 40);
            this.btn_applyAll.Name = "btn_applyAll";
            this.btn_applyAll.Size = new System.Drawing.Size(90, 24);
            this.btn_applyAll.TabIndex = 4;
            this.btn_applyAll.Text = "Apply changes";
            this.btn_applyAll.UseVisualStyleBackColor = true;
            this.btn_applyAll.Click += new System.EventHandler(this.btn_applyAll_Click);
            // 
            // pnl_devices
            // 
            this.pnl_devices.AutoScroll = true;
            this.pnl_devices.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnl_devices.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnl_devices.Location = new System.Drawing.Point(12, 72);
            this.pnl_devices.Name = "pnl_devices";
            this.pnl_devices.Size = new System.Drawing.Size(310, 300);
            this.pnl_devices.TabIndex = 5;
            this.pnl_devices.WrapContents = false;
            // 
            // lbl_status
            // 
            this.lbl_status.Location = new System.Drawing.Point(12, 378);
            this.lbl_status.Name = "lbl_status";
            this.lbl_status.Size = new System.Drawing.Size(310, 20);
            // 
            // SabEplIdAssign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 404);
            this.Controls.Add(this.lbl_line);
            this.Controls.Add(this.cb_line);
            this.Controls.Add(this.btn_scan);
            this.Controls.Add(this.lbl_startId);
            this.Controls.Add(this.nu_startId);
            this.Controls.Add(this.btn_autoAssign);
            this.Controls.Add(this.btn_applyAll);
            this.Controls.Add(this.pnl_devices);
            this.Controls.Add(this.lbl_status);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SabEplIdAssign";
            this.Text = "ID Assignment";
            ((System.ComponentModel.ISupportInitialize)(this.nu_startId)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lbl_line;
        private System.Windows.Forms.ComboBox cb_line;
        private System.Windows.Forms.Button btn_scan;
        private System.Windows.Forms.Label lbl_startId;
        private System.Windows.Forms.NumericUpDown nu_startId;
        private System.Windows.Forms.Button btn_autoAssign;
        private System.Windows.Forms.Button btn_applyAll;
        private System.Windows.Forms.FlowLayoutPanel pnl_devices;
        private System.Windows.Forms.Label lbl_status;
    }
}
