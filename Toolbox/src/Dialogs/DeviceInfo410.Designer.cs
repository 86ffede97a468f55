namespace Dorrevia.Toolbox.Dialogs
{
    partial class DeviceInfo410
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceInfo410));
            this.lbl_firmwareVerHeader = new System.Windows.Forms.Label();
            this.lbl_firmwareVer = new System.Windows.Forms.TextBox();
            this.lbl_productCode = new System.Windows.Forms.TextBox();
            this.lbl_productCodeHeader = new System.Windows.Forms.Label();
            this.lbl_productDescription = new System.Windows.Forms.TextBox();
            this.lbl_productDescriptionHeader = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.lbl_swType = new System.Windows.Forms.Label();
            this.lbl_deviceAlias = new System.Windows.Forms.Label();
            this.lbl_deviceType = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            //
            // lbl_firmwareVerHeader
            //
            this.lbl_firmwareVerHeader.AutoSize = true;
            this.lbl_firmwareVerHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_firmwareVerHeader.Location = new System.Drawing.Point(9, 136);
            this.lbl_firmwareVerHeader.Name = "lbl_firmwareVerHeader";
            this.lbl_firmwareVerHeader.Size = new System.Drawing.Size(106, 13);
            this.lbl_firmwareVerHeader.TabIndex = 2;
            this.lbl_firmwareVerHeader.Text = "Firmware version:";
            //
            // lbl_firmwareVer
            //
            this.lbl_firmwareVer.Location = new System.Drawing.Point(136, 136);
            this.lbl_firmwareVer.Name = "lbl_firmwareVer";
            this.lbl_firmwareVer.ReadOnly = true;
            this.lbl_firmwareVer.Size = new System.Drawing.Size(239, 20);
            this.lbl_firmwareVer.TabIndex = 3;
            this.lbl_firmwareVer.Text = "....";
            this.lbl_firmwareVer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            //
            // lbl_productCode
            //
            this.lbl_productCode.Location = new System.Drawing.Point(136, 167);
            this.lbl_productCode.Name = "lbl_productCode";
            this.lbl_productCode.ReadOnly = true;
            this.lbl_productCode.Size = new System.Drawing.Size(239, 20);
            this.lbl_productCode.TabIndex = 7;
            this.lbl_productCode.Text = "....";
            this.lbl_productCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            //
            // lbl_productCodeHeader
            //
            this.lbl_productCodeHeader.AutoSize = true;
            this.lbl_productCodeHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_productCodeHeader.Location = new System.Drawing.Point(9, 167);
            this.lbl_productCodeHeader.Name = "lbl_productCodeHeader";
            this.lbl_productCodeHeader.Size = new System.Drawing.Size(87, 13);
            this.lbl_productCodeHeader.TabIndex = 6;
            this.lbl_productCodeHeader.Text = "Product code:";
            //
            // lbl_productDescription
            //
            this.lbl_productDescription.Location = new System.Drawing.Point(136, 196);
            this.lbl_productDescription.Name = "lbl_productDescription";
            this.lbl_productDescription.ReadOnly = true;
            this.lbl_productDescription.Size = new System.Drawing.Size(239, 20);
            this.lbl_productDescription.TabIndex = 9;
            this.lbl_productDescription.Text = "....";
            this.lbl_productDescription.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            //
            // lbl_productDescriptionHeader
            //
            this.lbl_productDescriptionHeader.AutoSize = true;
            this.lbl_productDescriptionHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_productDescriptionHeader.Location = new System.Drawing.Point(9, 199);
            this.lbl_productDescriptionHeader.Name = "lbl_productDescriptionHeader";
            this.lbl_productDescriptionHeader.Size = new System.Drawing.Size(121, 13);
            this.lbl_productDescriptionHeader.TabIndex = 8;
            this.lbl_productDescriptionHeader.Text = "Product description:";
            //
            // pictureBox2
            //
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(12, 80);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(93, 35);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 50;
            this.pictureBox2.TabStop = false;
            //
            // pictureBox1
            //
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(93, 68);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 49;
            this.pictureBox1.TabStop = false;
            //
            // pictureBox3
            //
            this.pictureBox3.Image = global::Dorrevia.Toolbox.Properties.Resources.DorreviaLogo;
            this.pictureBox3.Location = new System.Drawing.Point(381, 12);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(94, 43);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox3.TabIndex = 48;
            this.pictureBox3.TabStop = false;
            //
            // lbl_swType
            //
            this.lbl_swType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lbl_swType.Location = new System.Drawing.Point(111, 76);
            this.lbl_swType.Name = "lbl_swType";
            this.lbl_swType.Size = new System.Drawing.Size(254, 27);
            this.lbl_swType.TabIndex = 53;
            this.lbl_swType.Text = "...";
            this.lbl_swType.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // lbl_deviceAlias
            //
            this.lbl_deviceAlias.Location = new System.Drawing.Point(111, 12);
            this.lbl_deviceAlias.Name = "lbl_deviceAlias";
            this.lbl_deviceAlias.Size = new System.Drawing.Size(254, 20);
            this.lbl_deviceAlias.TabIndex = 52;
            this.lbl_deviceAlias.Text = "...";
            this.lbl_deviceAlias.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // lbl_deviceType
            //
            this.lbl_deviceType.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_deviceType.Location = new System.Drawing.Point(111, 47);
            this.lbl_deviceType.Name = "lbl_deviceType";
            this.lbl_deviceType.Size = new System.Drawing.Size(254, 31);
            this.lbl_deviceType.TabIndex = 51;
            this.lbl_deviceType.Text = "...";
            this.lbl_deviceType.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // DeviceInfo410
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(488, 228);
            this.Controls.Add(this.lbl_swType);
            this.Controls.Add(this.lbl_deviceAlias);
            this.Controls.Add(this.lbl_deviceType);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.lbl_productDescription);
            this.Controls.Add(this.lbl_productDescriptionHeader);
            this.Controls.Add(this.lbl_productCode);
            this.Controls.Add(this.lbl_productCodeHeader);
            this.Controls.Add(this.lbl_firmwareVer);
            this.Controls.Add(this.lbl_firmwareVerHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DeviceInfo410";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device Info";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbl_firmwareVerHeader;
        private System.Windows.Forms.TextBox lbl_firmwareVer;
        private System.Windows.Forms.TextBox lbl_productCode;
        private System.Windows.Forms.Label lbl_productCodeHeader;
        private System.Windows.Forms.TextBox lbl_productDescription;
        private System.Windows.Forms.Label lbl_productDescriptionHeader;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label lbl_swType;
        private System.Windows.Forms.Label lbl_deviceAlias;
        private System.Windows.Forms.Label lbl_deviceType;
    }
}
