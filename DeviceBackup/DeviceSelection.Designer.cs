namespace Dorrevia.Toolbox.DeviceBackup
{
    partial class DeviceSelection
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
            this.btn_SelectAll = new System.Windows.Forms.Button();
            this.btn_UnselectAll = new System.Windows.Forms.Button();
            this.btn_UnselectDevice = new System.Windows.Forms.Button();
            this.btn_SelectDevice = new System.Windows.Forms.Button();
            this.lv_SelectedDevices = new System.Windows.Forms.ListView();
            this.col_ID_Selected = new System.Windows.Forms.ColumnHeader();
            this.col_Type_Selected = new System.Windows.Forms.ColumnHeader();
            this.lv_FreeDevices = new System.Windows.Forms.ListView();
            this.col_ID_Free = new System.Windows.Forms.ColumnHeader();
            this.col_Type_Free = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // btn_SelectAll
            // 
            this.btn_SelectAll.Location = new System.Drawing.Point(299, 82);
            this.btn_SelectAll.Name = "btn_SelectAll";
            this.btn_SelectAll.Size = new System.Drawing.Size(56, 23);
            this.btn_SelectAll.TabIndex = 8;
            this.btn_SelectAll.Text = ">>";
            this.btn_SelectAll.UseVisualStyleBackColor = true;
            this.btn_SelectAll.Click += new System.EventHandler(this.btn_SelectAll_Click);
            // 
            // btn_UnselectAll
            // 
            this.btn_UnselectAll.Location = new System.Drawing.Point(299, 190);
            this.btn_UnselectAll.Name = "btn_UnselectAll";
            this.btn_UnselectAll.Size = new System.Drawing.Size(56, 23);
            this.btn_UnselectAll.TabIndex = 11;
            this.btn_UnselectAll.Text = "<<";
            this.btn_UnselectAll.UseVisualStyleBackColor = true;
            this.btn_UnselectAll.Click += new System.EventHandler(this.btn_UnselectAll_Click);
            // 
            // btn_UnselectDevice
            // 
            this.btn_UnselectDevice.Location = new System.Drawing.Point(299, 154);
            this.btn_UnselectDevice.Name = "btn_UnselectDevice";
            this.btn_UnselectDevice.Size = new System.Drawing.Size(56, 23);
            this.btn_UnselectDevice.TabIndex = 10;
            this.btn_UnselectDevice.Text = "<";
            this.btn_UnselectDevice.UseVisualStyleBackColor = true;
            this.btn_UnselectDevice.Click += new System.EventHandler(this.btn_UnselectDevice_Click);
            // 
            // btn_SelectDevice
            // 
            this.btn_SelectDevice.Location = new System.Drawing.Point(299, 118);
            this.btn_SelectDevice.Name = "btn_SelectDevice";
            this.btn_SelectDevice.Size = new System.Drawing.Size(56, 23);
            this.btn_SelectDevice.TabIndex = 9;
            this.btn_SelectDevice.Text = ">";
            this.btn_SelectDevice.UseVisualStyleBackColor = true;
            this.btn_SelectDevice.Click += new System.EventHandler(this.btn_SelectDevice_Click);
            // 
            // lv_SelectedDevices
            // 
            this.lv_SelectedDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col_ID_Selected,
            this.col_Type_Selected});
            this.lv_SelectedDevices.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lv_SelectedDevices.FullRowSelect = true;
            this.lv_SelectedDevices.HideSelection = false;
            this.lv_SelectedDevices.Location = new System.Drawing.Point(384, 0);
            this.lv_SelectedDevices.Name = "lv_SelectedDevices";
            this.lv_SelectedDevices.Size = new System.Drawing.Size(270, 324);
            this.lv_SelectedDevices.TabIndex = 12;
            this.lv_SelectedDevices.TileSize = new System.Drawing.Size(150, 90);
            this.lv_SelectedDevices.UseCompatibleStateImageBehavior = false;
            this.lv_SelectedDevices.View = System.Windows.Forms.View.Details;
            // 
            // col_ID_Selected
            // 
            this.col_ID_Selected.Text = "ID";
            // 
            // col_Type_Selected
            // 
            this.col_Type_Selected.Text = "Type";
            // 
            // lv_FreeDevices
            // 
            this.lv_FreeDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col_ID_Free,
            this.col_Type_Free});
            this.lv_FreeDevices.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lv_FreeDevices.FullRowSelect = true;
            this.lv_FreeDevices.HideSelection = false;
            this.lv_FreeDevices.Location = new System.Drawing.Point(0, 0);
            this.lv_FreeDevices.Name = "lv_FreeDevices";
            this.lv_FreeDevices.Size = new System.Drawing.Size(270, 324);
            this.lv_FreeDevices.TabIndex = 7;
            this.lv_FreeDevices.TileSize = new System.Drawing.Size(150, 90);
            this.lv_FreeDevices.UseCompatibleStateImageBehavior = false;
            this.lv_FreeDevices.View = System.Windows.Forms.View.Details;
            // 
            // col_ID_Free
            // 
            this.col_ID_Free.Text = "ID";
            // 
            // col_Type_Free
            // 
            this.col_Type_Free.Text = "Type";
            // 
            // DeviceSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn_SelectAll);
            this.Controls.Add(this.btn_UnselectAll);
            this.Controls.Add(this.btn_UnselectDevice);
            this.Controls.Add(this.btn_SelectDevice);
            this.Controls.Add(this.lv_SelectedDevices);
            this.Controls.Add(this.lv_FreeDevices);
            this.Name = "DeviceSelection";
            this.Size = new System.Drawing.Size(654, 324);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Button btn_SelectAll;
        private System.Windows.Forms.Button btn_UnselectAll;
        private System.Windows.Forms.Button btn_UnselectDevice;
        private System.Windows.Forms.Button btn_SelectDevice;
        private System.Windows.Forms.ListView lv_SelectedDevices;
        private System.Windows.Forms.ColumnHeader col_ID_Selected;
        private System.Windows.Forms.ColumnHeader col_Type_Selected;
        private System.Windows.Forms.ListView lv_FreeDevices;
        private System.Windows.Forms.ColumnHeader col_ID_Free;
        private System.Windows.Forms.ColumnHeader col_Type_Free;

    }
}
