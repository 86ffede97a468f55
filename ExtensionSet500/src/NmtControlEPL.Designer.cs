namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class NmtControlEPL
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
            this.btn_stopped = new System.Windows.Forms.Button();
            this.btn_initialization = new System.Windows.Forms.Button();
            this.btn_operational = new System.Windows.Forms.Button();
            this.btn_readyToOperate = new System.Windows.Forms.Button();
            this.btn_notActive = new System.Windows.Forms.Button();
            this.btn_preoperational2 = new System.Windows.Forms.Button();
            this.btn_preoperational1 = new System.Windows.Forms.Button();
            this.btn_basicEthernet = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn_stopped
            // 
            this.btn_stopped.Location = new System.Drawing.Point(126, 382);
            this.btn_stopped.Name = "btn_stopped";
            this.btn_stopped.Size = new System.Drawing.Size(120, 44);
            this.btn_stopped.TabIndex = 12;
            this.btn_stopped.Text = "Stopped";
            this.btn_stopped.UseVisualStyleBackColor = true;
            // 
            // btn_initialization
            // 
            this.btn_initialization.Location = new System.Drawing.Point(126, 4);
            this.btn_initialization.Name = "btn_initialization";
            this.btn_initialization.Size = new System.Drawing.Size(120, 38);
            this.btn_initialization.TabIndex = 8;
            this.btn_initialization.Text = "Initialization";
            this.btn_initialization.UseVisualStyleBackColor = true;
            // 
            // btn_operational
            // 
            this.btn_operational.Location = new System.Drawing.Point(126, 338);
            this.btn_operational.Name = "btn_operational";
            this.btn_operational.Size = new System.Drawing.Size(120, 30);
            this.btn_operational.TabIndex = 11;
            this.btn_operational.Text = "Operational";
            this.btn_operational.UseVisualStyleBackColor = true;
            // 
            // btn_readyToOperate
            // 
            this.btn_readyToOperate.Location = new System.Drawing.Point(126, 286);
            this.btn_readyToOperate.Name = "btn_readyToOperate";
            this.btn_readyToOperate.Size = new System.Drawing.Size(120, 30);
            this.btn_readyToOperate.TabIndex = 10;
            this.btn_readyToOperate.Text = "Ready to Operate";
            this.btn_readyToOperate.UseVisualStyleBackColor = true;
            // 
            // btn_notActive
            // 
            this.btn_notActive.Location = new System.Drawing.Point(273, 70);
            this.btn_notActive.Name = "btn_notActive";
            this.btn_notActive.Size = new System.Drawing.Size(95, 34);
            this.btn_notActive.TabIndex = 9;
            this.btn_notActive.Text = "Not Active";
            this.btn_notActive.UseVisualStyleBackColor = true;
            // 
            // btn_preoperational2
            // 
            this.btn_preoperational2.Location = new System.Drawing.Point(126, 219);
            this.btn_preoperational2.Name = "btn_preoperational2";
            this.btn_preoperational2.Size = new System.Drawing.Size(120, 43);
            this.btn_preoperational2.TabIndex = 6;
            this.btn_preoperational2.Text = "Preoperational 2";
            this.btn_preoperational2.UseVisualStyleBackColor = true;
            // 
            // btn_preoperational1
            // 
            this.btn_preoperational1.Location = new System.Drawing.Point(126, 134);
            this.btn_preoperational1.Name = "btn_preoperational1";
            this.btn_preoperational1.Size = new System.Drawing.Size(120, 50);
            this.btn_preoperational1.TabIndex = 5;
            this.btn_preoperational1.Text = "Preoperational 1";
            this.btn_preoperational1.UseVisualStyleBackColor = true;
            // 
            // btn_basicEthernet
            // 
            this.btn_basicEthernet.Location = new System.Drawing.Point(13, 70);
            this.btn_basicEthernet.Name = "btn_basicEthernet";
            this.btn_basicEthernet.Size = new System.Drawing.Size(95, 34);
            this.btn_basicEthernet.TabIndex = 7;
            this.btn_basicEthernet.Text = "Basic Ethernet";
            this.btn_basicEthernet.UseVisualStyleBackColor = true;
            // 
            // NmtControlEPL
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn_stopped);
            this.Controls.Add(this.btn_initialization);
            this.Controls.Add(this.btn_operational);
            this.Controls.Add(this.btn_readyToOperate);
            this.Controls.Add(this.btn_notActive);
            this.Controls.Add(this.btn_preoperational2);
            this.Controls.Add(this.btn_preoperational1);
            this.Controls.Add(this.btn_basicEthernet);
            this.Name = "NmtControlEPL";
            this.Size = new System.Drawing.Size(380, 430);
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.Button  btn_stopped;
        public System.Windows.Forms.Button  btn_initialization;
        public System.Windows.Forms.Button  btn_operational;
        public System.Windows.Forms.Button  btn_readyToOperate;
        public System.Windows.Forms.Button  btn_notActive;
        public System.Windows.Forms.Button  btn_preoperational2;
        public System.Windows.Forms.Button  btn_preoperational1;
        public System.Windows.Forms.Button  btn_basicEthernet;
    }
}
