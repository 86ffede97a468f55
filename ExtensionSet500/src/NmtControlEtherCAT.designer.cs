namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class NmtControlEtherCAT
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
            this.btn_initialization = new System.Windows.Forms.Button();
            this.btn_preoperational = new System.Windows.Forms.Button();
            this.btn_safeoperational = new System.Windows.Forms.Button();
            this.btn_bootStrap = new System.Windows.Forms.Button();
            this.btn_operational = new System.Windows.Forms.Button();
            this.lbl_error = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_initialization
            // 
            this.btn_initialization.Location = new System.Drawing.Point(3, 3);
            this.btn_initialization.Name = "btn_initialization";
            this.btn_initialization.Size = new System.Drawing.Size(374, 55);
            this.btn_initialization.TabIndex = 9;
            this.btn_initialization.Text = "Initialization";
            this.btn_initialization.UseVisualStyleBackColor = true;
            // 
            // btn_preoperational
            // 
            this.btn_preoperational.Location = new System.Drawing.Point(38, 124);
            this.btn_preoperational.Name = "btn_preoperational";
            this.btn_preoperational.Size = new System.Drawing.Size(150, 50);
            this.btn_preoperational.TabIndex = 10;
            this.btn_preoperational.Text = "Pre-operational";
            this.btn_preoperational.UseVisualStyleBackColor = true;
            // 
            // btn_safeoperational
            // 
            this.btn_safeoperational.Location = new System.Drawing.Point(113, 233);
            this.btn_safeoperational.Name = "btn_safeoperational";
            this.btn_safeoperational.Size = new System.Drawing.Size(150, 50);
            this.btn_safeoperational.TabIndex = 11;
            this.btn_safeoperational.Text = "Safe-operational";
            this.btn_safeoperational.UseVisualStyleBackColor = true;
            // 
            // btn_bootStrap
            // 
            this.btn_bootStrap.Location = new System.Drawing.Point(282, 124);
            this.btn_bootStrap.Name = "btn_bootStrap";
            this.btn_bootStrap.Size = new System.Drawing.Size(95, 50);
            this.btn_bootStrap.TabIndex = 12;
            this.btn_bootStrap.Text = "Bootstrap";
            this.btn_bootStrap.UseVisualStyleBackColor = true;
            // 
            // btn_operational
            // 
            this.btn_operational.Location = new System.Drawing.Point(3, 349);
            this.btn_operational.Name = "btn_operational";
            this.btn_operational.Size = new System.Drawing.Size(185, 50);
            this.btn_operational.TabIndex = 13;
            this.btn_operational.Text = "Operational";
            this.btn_operational.UseVisualStyleBackColor = true;
            // 
            // lbl_error
            // 
            this.lbl_error.BackColor = System.Drawing.Color.Red;
            this.lbl_error.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_error.Location = new System.Drawing.Point(269, 349);
            this.lbl_error.Name = "lbl_error";
            this.lbl_error.Size = new System.Drawing.Size(100, 50);
            this.lbl_error.TabIndex = 14;
            this.lbl_error.Text = "NMT error";
            this.lbl_error.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_error.Visible = false;
            // 
            // NmtControlEtherCAT
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbl_error);
            this.Controls.Add(this.btn_operational);
            this.Controls.Add(this.btn_bootStrap);
            this.Controls.Add(this.btn_safeoperational);
            this.Controls.Add(this.btn_preoperational);
            this.Controls.Add(this.btn_initialization);
            this.Name = "NmtControlEtherCAT";
            this.Size = new System.Drawing.Size(380, 430);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Drawing.Pen  arrowPenBlack;
        private System.Drawing.Pen  arrowPenBlackDash;
        private System.Drawing.Pen  arrowPenGray;
        public System.Windows.Forms.Button  btn_initialization;
        public System.Windows.Forms.Button  btn_preoperational;
        public System.Windows.Forms.Button  btn_safeoperational;
        public System.Windows.Forms.Button  btn_bootStrap;
        public System.Windows.Forms.Button  btn_operational;
        internal System.Windows.Forms.Label  lbl_error;
    }
}
