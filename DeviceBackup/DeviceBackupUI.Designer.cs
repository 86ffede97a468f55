namespace Dorrevia.Toolbox.DeviceBackup
{
    partial class DeviceBackupUI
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
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage_Backup = new System.Windows.Forms.TabPage();
            this.deviceSelection_Backup = new Dorrevia.Toolbox.DeviceBackup.DeviceSelection();
            this.lbl_Folder = new System.Windows.Forms.Label();
            this.tB_Folder = new System.Windows.Forms.TextBox();
            this.btn_Folder = new System.Windows.Forms.Button();
            this.lbl_Name = new System.Windows.Forms.Label();
            this.tB_BackupName = new System.Windows.Forms.TextBox();
            this.lbl_Description = new System.Windows.Forms.Label();
            this.tB_Description = new System.Windows.Forms.TextBox();
            this.btn_Backup = new System.Windows.Forms.Button();
            this.tabPage_Restore = new System.Windows.Forms.TabPage();
            this.deviceSelection_Restore = new Dorrevia.Toolbox.DeviceBackup.DeviceSelection();
            this.lbl_BackupFile = new System.Windows.Forms.Label();
            this.tB_BackupFile = new System.Windows.Forms.TextBox();
            this.btn_Browse = new System.Windows.Forms.Button();
            this.lbl_BackupInfo = new System.Windows.Forms.Label();
            this.btn_Restore = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabPage_Backup.SuspendLayout();
            this.tabPage_Restore.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage_Backup);
            this.tabControl.Controls.Add(this.tabPage_Restore);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(684, 461);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPage_Backup
            // 
            this.tabPage_Backup.Controls.Add(this.deviceSelection_Backup);
            this.tabPage_Backup.Controls.Add(this.lbl_Folder);
            this.tabPage_Backup.Controls.Add(this.tB_Folder);
            this.tabPage_Backup.Controls.Add(this.btn_Folder);
            this.tabPage_Backup.Controls.Add(this.lbl_Name);
            this.tabPage_Backup.Controls.Add(this.tB_BackupName);
            this.tabPage_Backup.Controls.Add(this.lbl_Description);
            this.tabPage_Backup.Controls.Add(this.tB_Description);
            this.tabPage_Backup.Controls.Add(this.btn_Backup);
            this.tabPage_Backup.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Backup.Name = "tabPage_Backup";
            this.tabPage_Backup.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Backup.Size = new System.Drawing.Size(676, 435);
            this.tabPage_Backup.TabIndex = 0;
            this.tabPage_Backup.Text = "Backup";
            this.tabPage_Backup.UseVisualStyleBackColor = true;
            // 
            // deviceSelection_Backup
            // 
            this.deviceSelection_Backup.Location = new System.Drawing.Point(11, 11);
            this.deviceSelection_Backup.Name = "deviceSelection_Backup";
            this.deviceSelection_Backup.Size = new System.Drawing.Size(654, 324);
            this.deviceSelection_Backup.TabIndex = 0;
            this.deviceSelection_Backup.SelectedDevicesChanged += new System.EventHandler(this.deviceSelection_SelectedDevicesChanged);
            // 
            // lbl_Folder
            // 
            this.lbl_Folder.AutoSize = true;
            this.lbl_Folder.Location = new System.Drawing.Point(11, 348);
            this.lbl_Folder.Name = "lbl_Folder";
            this.lbl_Folder.Size = new System.Drawing.Size(39, 13);
            this.lbl_Folder.TabIndex = 1;
            this.lbl_Folder.Text = "Folder:";
            // 
            // tB_Folder
            // 
            this.tB_Folder.Location = new System.Drawing.Point(83, 345);
            this.tB_Folder.Name = "tB_Folder";
            this.tB_Folder.ReadOnly = true;
            this.tB_Folder.Size = new System.Drawing.Size(489, 20);
            this.tB_Folder.TabIndex = 2;
            // 
            // btn_Folder
            // 
            this.btn_Folder.Location = new System.Drawing.Point(578, 343);
            this.btn_Folder.Name = "btn_Folder";
            this.btn_Folder.Size = new System.Drawing.Size(87, 23);
            this.btn_Folder.TabIndex = 3;
            this.btn_Folder.Text = "Browse...";
            this.btn_Folder.UseVisualStyleBackColor = true;
            this.btn_Folder.Click += new System.EventHandler(this.btn_Folder_Click);
            // 
            // lbl_Name
            // 
            this.lbl_Name.AutoSize = true;
            this.lbl_Name.Location = new System.Drawing.Point(11, 377);
            this.lbl_Name.Name = "lbl_Name";
            this.lbl_Name.Size = new System.Drawing.Size(38, 13);
            this.lbl_Name.TabIndex = 4;
            this.lbl_Name.Text = "Name:";
            // 
            // tB_BackupName
            // 
            this.tB_BackupName.Location = new System.Drawing.Point(83, 374);
            this.tB_BackupName.Name = "tB_BackupName";
            this.tB_BackupName.Size = new System.Drawing.Size(188, 20);
            this.tB_BackupName.TabIndex = 5;
            // 
            // lbl_Description
            // 
            this.lbl_Description.AutoSize = true;
            this.lbl_Description.Location = new System.Drawing.Point(299, 377);
            this.lbl_Description.Name = "lbl_Description";
            this.lbl_Description.Size = new System.Drawing.Size(63, 13);
            this.lbl_Description.TabIndex = 6;
            this.lbl_Description.Text = "Description:";
            // 
            // tB_Description
            // 
            this.tB_Description.Location = new System.Drawing.Point(377, 374);
            this.tB_Description.Name = "tB_Description";
            this.tB_Description.Size = new System.Drawing.Size(288, 20);
            this.tB_Description.TabIndex = 7;
            // 
            // btn_Backup
            // 
            this.btn_Backup.Enabled = false;
            this.btn_Backup.Location = new System.Drawing.Point(578, 403);
            this.btn_Backup.Name = "btn_Backup";
            this.btn_Backup.Size = new System.Drawing.Size(87, 23);
            this.btn_Backup.TabIndex = 8;
            this.btn_Backup.Text = "Backup";
            this.btn_Backup.UseVisualStyleBackColor = true;
            this.btn_Backup.Click += new System.EventHandler(this.btn_Backup_Click);
            // 
            // tabPage_Restore
            // 
            this.tabPage_Restore.Controls.Add(this.deviceSelection_Restore);
            this.tabPage_Restore.Controls.Add(this.lbl_BackupFile);
            this.tabPage_Restore.Controls.Add(this.tB_BackupFile);
            this.tabPage_Restore.Controls.Add(this.btn_Browse);
            this.tabPage_Restore.Controls.Add(this.lbl_BackupInfo);
            this.tabPage_Restore.Controls.Add(this.btn_Restore);
            this.tabPage_Restore.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Restore.Name = "tabPage_Restore";
            this.tabPage_Restore.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Restore.Size = new System.Drawing.Size(676, 435);
            this.tabPage_Restore.TabIndex = 1;
            this.tabPage_Restore.Text = "Restore";
            this.tabPage_Restore.UseVisualStyleBackColor = true;
            // 
            // deviceSelection_Restore
            // 
            this.deviceSelection_Restore.Location = new System.Drawing.Point(11, 11);
            this.deviceSelection_Restore.Name = "deviceSelection_Restore";
            this.deviceSelection_Restore.Size = new System.Drawing.Size(654, 324);
            this.deviceSelection_Restore.TabIndex = 0;
            this.deviceSelection_Restore.SelectedDevicesChanged += new System.EventHandler(this.deviceSelection_SelectedDevicesChanged);
            // 
            // lbl_BackupFile
            // 
            this.lbl_BackupFile.AutoSize = true;
            this.lbl_BackupFile.Location = new System.Drawing.Point(11, 348);
            this.lbl_BackupFile.Name = "lbl_BackupFile";
            this.lbl_BackupFile.Size = new System.Drawing.Size(47, 13);
            this.lbl_BackupFile.TabIndex = 1;
            this.lbl_BackupFile.Text = "Backup:";
            // 
            // tB_BackupFile
            // 
            this.tB_BackupFile.Location = new System.Drawing.Point(83, 345);
            this.tB_BackupFile.Name = "tB_BackupFile";
            this.tB_BackupFile.ReadOnly = true;
            this.tB_BackupFile.Size = new System.Drawing.Size(489, 20);
            this.tB_BackupFile.TabIndex = 2;
            // 
            // btn_Browse
            // 
            this.btn_Browse.Location = new System.Drawing.Point(578, 343);
            this.btn_Browse.Name = "btn_Browse";
            this.btn_Browse.Size = new System.Drawing.Size(87, 23);
            this.btn_Browse.TabIndex = 3;
            this.btn_Browse.Text = "Browse...";
            this.btn_Browse.UseVisualStyleBackColor = true;
            this.btn_Browse.Click += new System.EventHandler(this.btn_Browse_Click);
            // 
            // lbl_BackupInfo
            // 
            this.lbl_BackupInfo.Location = new System.Drawing.Point(80, 374);
            this.lbl_BackupInfo.Name = "lbl_BackupInfo";
            this.lbl_BackupInfo.Size = new System.Drawing.Size(492, 52);
            this.lbl_BackupInfo.TabIndex = 4;
            // 
            // btn_Restore
            // 
            this.btn_Restore.Enabled = false;
            this.btn_Restore.Location = new System.Drawing.Point(578, 403);
            this.btn_Restore.Name = "btn_Restore";
            this.btn_Restore.Size = new System.Drawing.Size(87, 23);
            this.btn_Restore.TabIndex = 5;
            this.btn_Restore.Text = "Restore";
            this.btn_Restore.UseVisualStyleBackColor = true;
            this.btn_Restore.Click += new System.EventHandler(this.btn_Restore_Click);
            // 
            // DeviceBackupUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 461);
            this.Controls.Add(this.tabControl);
            this.Name = "DeviceBackupUI";
            this.Text = "Device Backup";
            this.Load += new System.EventHandler(this.DeviceBackupUI_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPage_Backup.ResumeLayout(false);
            this.tabPage_Backup.PerformLayout();
            this.tabPage_Restore.ResumeLayout(false);
            this.tabPage_Restore.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage_Backup;
        private DeviceSelection deviceSelection_Backup;
        private System.Windows.Forms.Label lbl_Folder;
        private System.Windows.Forms.TextBox tB_Folder;
        private System.Windows.Forms.Button btn_Folder;
        private System.Windows.Forms.Label lbl_Name;
        private System.Windows.Forms.TextBox tB_BackupName;
        private System.Windows.Forms.Label lbl_Description;
        private System.Windows.Forms.TextBox tB_Description;
        private System.Windows.Forms.Button btn_Backup;
        private System.Windows.Forms.TabPage tabPage_Restore;
        private DeviceSelection deviceSelection_Restore;
        private System.Windows.Forms.Label lbl_BackupFile;
        private System.Windows.Forms.TextBox tB_BackupFile;
        private System.Windows.Forms.Button btn_Browse;
        private System.Windows.Forms.Label lbl_BackupInfo;
        private System.Windows.Forms.Button btn_Restore;
    }
}
