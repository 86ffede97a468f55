namespace Dorrevia.Toolbox.Dialogs
{
    partial class OptionsForm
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.cbox_askForDownload = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_maxOutputSize = new System.Windows.Forms.Label();
            this.nu_maxOutputSize = new System.Windows.Forms.NumericUpDown();
            this.lbl_loggingLevelInfo = new System.Windows.Forms.Label();
            this.cmb_loggingLevel = new System.Windows.Forms.ComboBox();
            this.lbl_loggingLevel = new System.Windows.Forms.Label();
            this.watchlistTabPage = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.lbl_dateFormat = new System.Windows.Forms.Label();
            this.cb_timestampFormat = new System.Windows.Forms.ComboBox();
            this.lbl_watchlistDecimalSeparator = new System.Windows.Forms.Label();
            this.cb_watchlistDecimalSeparator = new System.Windows.Forms.ComboBox();
            this.lbl_watchlist_res = new System.Windows.Forms.Label();
            this.lbl_refreshIntMs = new System.Windows.Forms.Label();
            this.watchListInterval = new System.Windows.Forms.NumericUpDown();
            this.lbl_refreshInt = new System.Windows.Forms.Label();
            this.defaultValuesTabPage = new System.Windows.Forms.TabPage();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.index = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.subindex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.defaultValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.unit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPageDriveUnits = new System.Windows.Forms.TabPage();
            this.cb_jerkUnit = new System.Windows.Forms.ComboBox();
            this.lbl_JerkUnit = new System.Windows.Forms.Label();
            this.cb_AccUnit = new System.Windows.Forms.ComboBox();
            this.cb_VelocityUnit = new System.Windows.Forms.ComboBox();
            this.cb_PositionUnit = new System.Windows.Forms.ComboBox();
            this.lbl_AccUnit = new System.Windows.Forms.Label();
            this.lbl_VelocityUnit = new System.Windows.Forms.Label();
            this.lbl_PositionUnit = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabControlFieldbus = new System.Windows.Forms.TabControl();
            this.tp_epl = new System.Windows.Forms.TabPage();
            this.cB_EplSwitchFrequency = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tp_ecat = new System.Windows.Forms.TabPage();
            this.cB_EcatSwitchFrequency = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cb_ecatAutoPdoMapping = new System.Windows.Forms.CheckBox();
            this.tp_plc = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lbl_sdoInit = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.nu_sdoTransferTimeoutX20 = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.nu_sdoInitTimeoutX20 = new System.Windows.Forms.NumericUpDown();
            this.lbl_checkForUpdates = new System.Windows.Forms.Label();
            this.btn_checkForUpdates = new System.Windows.Forms.Button();
            this.btn_autoCheckForUpdates = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cb_showOnStart = new System.Windows.Forms.CheckBox();
            this.tabPageConfigParam = new System.Windows.Forms.TabPage();
            this.cbox_AutoPID = new System.Windows.Forms.CheckBox();
            this.cbox_AskForAutoPID = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxOutputSize)).BeginInit();
            this.watchlistTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.watchListInterval)).BeginInit();
            this.defaultValuesTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tabPageDriveUnits.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabControlFieldbus.SuspendLayout();
            this.tp_epl.SuspendLayout();
            this.tp_ecat.SuspendLayout();
            this.tp_plc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_sdoTransferTimeoutX20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_sdoInitTimeoutX20)).BeginInit();
            this.tabPageConfigParam.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.watchlistTabPage);
            this.tabControl.Controls.Add(this.defaultValuesTabPage);
            this.tabControl.Controls.Add(this.tabPageDriveUnits);
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPageConfigParam);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(561, 306);
            this.tabControl.TabIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.cbox_askForDownload);
            this.generalTabPage.Controls.Add(this.label1);
            this.generalTabPage.Controls.Add(this.lbl_maxOutputSize);
            this.generalTabPage.Controls.Add(this.nu_maxOutputSize);
            this.generalTabPage.Controls.Add(this.lbl_loggingLevelInfo);
            this.generalTabPage.Controls.Add(this.cmb_loggingLevel);
            this.generalTabPage.Controls.Add(this.lbl_loggingLevel);
            this.generalTabPage.Location = new System.Drawing.Point(4, 22);
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.generalTabPage.Size = new System.Drawing.Size(553, 280);
            this.generalTabPage.TabIndex = 0;
            this.generalTabPage.Text = "General";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // cbox_askForDownload
            // 
            this.cbox_askForDownload.AutoSize = true;
            this.cbox_askForDownload.Location = new System.Drawing.Point(9, 161);
            this.cbox_askForDownload.Name = "cbox_askForDownload";
            this.cbox_askForDownload.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cbox_askForDownload.Size = new System.Drawing.Size(282, 17);
            this.cbox_askForDownload.TabIndex = 9;
            this.cbox_askForDownload.Text = "Ask before downloading Object Dictionary from device";
            this.cbox_askForDownload.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label1.Location = new System.Drawing.Point(292, 54);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(261, 55);
            this.label1.TabIndex = 8;
            this.label1.Text = "Sets the maximum number of messages in the Output Window. When the count is reache" +
                "d, the oldest messages get deleted, so that the message count does not exceed th" +
                "e maximum.";
            // 
            // lbl_maxOutputSize
            // 
            this.lbl_maxOutputSize.AutoSize = true;
            this.lbl_maxOutputSize.Location = new System.Drawing.Point(6, 68);
            this.lbl_maxOutputSize.Name = "lbl_maxOutputSize";
            this.lbl_maxOutputSize.Size = new System.Drawing.Size(137, 13);
            this.lbl_maxOutputSize.TabIndex = 7;
            this.lbl_maxOutputSize.Text = "Maximum Output Messages";
            // 
            // nu_maxOutputSize
            // 
            this.nu_maxOutputSize.Location = new System.Drawing.Point(166, 66);
            this.nu_maxOutputSize.Maximum = new decimal(new int[] {
            2500,
            0,
            0,
            0});
            this.nu_maxOutputSize.Minimum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.nu_maxOutputSize.Name = "nu_maxOutputSize";
            this.nu_maxOutputSize.Size = new System.Drawing.Size(120, 20);
            this.nu_maxOutputSize.TabIndex = 6;
            this.nu_maxOutputSize.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            // 
            // lbl_loggingLevelInfo
            // 
            this.lbl_loggingLevelInfo.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lbl_loggingLevelInfo.Location = new System.Drawing.Point(292, 7);
            this.lbl_loggingLevelInfo.Name = "lbl_loggingLevelInfo";
            this.lbl_loggingLevelInfo.Size = new System.Drawing.Size(261, 32);
            this.lbl_loggingLevelInfo.TabIndex = 5;
            this.lbl_loggingLevelInfo.Text = "The Output Window logging level defines the types of messages that are shown in t" +
                "he Output Window.";
            // 
            // cmb_loggingLevel
            // 
            this.cmb_loggingLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_loggingLevel.FormattingEnabled = true;
            this.cmb_loggingLevel.Items.AddRange(new object[] {
            "High",
            "Medium",
            "Low"});
            this.cmb_loggingLevel.Location = new System.Drawing.Point(165, 11);
            this.cmb_loggingLevel.Name = "cmb_loggingLevel";
            this.cmb_loggingLevel.Size = new System.Drawing.Size(121, 21);
            this.cmb_loggingLevel.TabIndex = 2;
            // 
            // lbl_loggingLevel
            // 
            this.lbl_loggingLevel.AutoSize = true;
            this.lbl_loggingLevel.Location = new System.Drawing.Point(6, 14);
            this.lbl_loggingLevel.Name = "lbl_loggingLevel";
            this.lbl_loggingLevel.Size = new System.Drawing.Size(151, 13);
            this.lbl_loggingLevel.TabIndex = 1;
            this.lbl_loggingLevel.Text = "Output Window Logging Level";
            // 
            // watchlistTabPage
            // 
            this.watchlistTabPage.Controls.Add(this.label4);
            this.watchlistTabPage.Controls.Add(this.lbl_dateFormat);
            this.watchlistTabPage.Controls.Add(this.cb_timestampFormat);
            this.watchlistTabPage.Controls.Add(this.lbl_watchlistDecimalSeparator);
            this.watchlistTabPage.Controls.Add(this.cb_watchlistDecimalSeparator);
            this.watchlistTabPage.Controls.Add(this.lbl_watchlist_res);
            this.watchlistTabPage.Controls.Add(this.lbl_refreshIntMs);
            this.watchlistTabPage.Controls.Add(this.watchListInterval);
            this.watchlistTabPage.Controls.Add(this.lbl_refreshInt);
            this.watchlistTabPage.Location = new System.Drawing.Point(4, 22);
            this.watchlistTabPage.Name = "watchlistTabPage";
            this.watchlistTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.watchlistTabPage.Size = new System.Drawing.Size(553, 280);
            this.watchlistTabPage.TabIndex = 1;
            this.watchlistTabPage.Text = "Watchlist";
            this.watchlistTabPage.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label4.Location = new System.Drawing.Point(278, 104);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(269, 62);
            this.label4.TabIndex = 9;
            this.label4.Text = "These two parameters set the logging options of the Watchlist. Setting them accor" +
                "dingly can facilitate the automatic import of the saved csv file.";
            // 
            // lbl_dateFormat
            // 
            this.lbl_dateFormat.AutoSize = true;
            this.lbl_dateFormat.Location = new System.Drawing.Point(6, 148);
            this.lbl_dateFormat.Name = "lbl_dateFormat";
            this.lbl_dateFormat.Size = new System.Drawing.Size(90, 13);
            this.lbl_dateFormat.TabIndex = 8;
            this.lbl_dateFormat.Text = "Timestamp format";
            // 
            // cb_timestampFormat
            // 
            this.cb_timestampFormat.FormattingEnabled = true;
            this.cb_timestampFormat.Items.AddRange(new object[] {
            "dd.MM.yyyy HH:mm:ss.fff",
            "dd.MM.yyyy HH:mm:ss,fff"});
            this.cb_timestampFormat.Location = new System.Drawing.Point(111, 145);
            this.cb_timestampFormat.Name = "cb_timestampFormat";
            this.cb_timestampFormat.Size = new System.Drawing.Size(156, 21);
            this.cb_timestampFormat.TabIndex = 7;
            // 
            // lbl_watchlistDecimalSeparator
            // 
            this.lbl_watchlistDecimalSeparator.AutoSize = true;
            this.lbl_watchlistDecimalSeparator.Location = new System.Drawing.Point(6, 107);
            this.lbl_watchlistDecimalSeparator.Name = "lbl_watchlistDecimalSeparator";
            this.lbl_watchlistDecimalSeparator.Size = new System.Drawing.Size(92, 13);
            this.lbl_watchlistDecimalSeparator.TabIndex = 6;
            this.lbl_watchlistDecimalSeparator.Text = "Decimal separator";
            // 
            // cb_watchlistDecimalSeparator
            // 
            this.cb_watchlistDecimalSeparator.FormattingEnabled = true;
            this.cb_watchlistDecimalSeparator.Items.AddRange(new object[] {
            ".",
            ","});
            this.cb_watchlistDecimalSeparator.Location = new System.Drawing.Point(111, 104);
            this.cb_watchlistDecimalSeparator.Name = "cb_watchlistDecimalSeparator";
            this.cb_watchlistDecimalSeparator.Size = new System.Drawing.Size(72, 21);
            this.cb_watchlistDecimalSeparator.TabIndex = 5;
            // 
            // lbl_watchlist_res
            // 
            this.lbl_watchlist_res.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lbl_watchlist_res.Location = new System.Drawing.Point(232, 8);
            this.lbl_watchlist_res.Name = "lbl_watchlist_res";
            this.lbl_watchlist_res.Size = new System.Drawing.Size(315, 45);
            this.lbl_watchlist_res.TabIndex = 4;
            this.lbl_watchlist_res.Text = "The watchlist resolution is the minimum interval, in which the watchlist is updat" +
                "ed. The update rate of each parameter is a multiple of the watchlist resolution.";
            // 
            // lbl_refreshIntMs
            // 
            this.lbl_refreshIntMs.AutoSize = true;
            this.lbl_refreshIntMs.Location = new System.Drawing.Point(189, 21);
            this.lbl_refreshIntMs.Name = "lbl_refreshIntMs";
            this.lbl_refreshIntMs.Size = new System.Drawing.Size(20, 13);
            this.lbl_refreshIntMs.TabIndex = 3;
            this.lbl_refreshIntMs.Text = "ms";
            // 
            // watchListInterval
            // 
            this.watchListInterval.Increment = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.watchListInterval.Location = new System.Drawing.Point(111, 19);
            this.watchListInterval.Maximum = new decimal(new int[] {
            60000,
            0,
            0,
            0});
            this.watchListInterval.Minimum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.watchListInterval.Name = "watchListInterval";
            this.watchListInterval.Size = new System.Drawing.Size(72, 20);
            this.watchListInterval.TabIndex = 2;
            this.watchListInterval.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.watchListInterval.ValueChanged += new System.EventHandler(this.watchListInterval_ValueChanged);
            // 
            // lbl_refreshInt
            // 
            this.lbl_refreshInt.AutoSize = true;
            this.lbl_refreshInt.Location = new System.Drawing.Point(6, 21);
            this.lbl_refreshInt.Name = "lbl_refreshInt";
            this.lbl_refreshInt.Size = new System.Drawing.Size(99, 13);
            this.lbl_refreshInt.TabIndex = 1;
            this.lbl_refreshInt.Text = "Watchlist resolution";
            // 
            // defaultValuesTabPage
            // 
            this.defaultValuesTabPage.Controls.Add(this.dataGridView1);
            this.defaultValuesTabPage.Location = new System.Drawing.Point(4, 22);
            this.defaultValuesTabPage.Name = "defaultValuesTabPage";
            this.defaultValuesTabPage.Size = new System.Drawing.Size(553, 280);
            this.defaultValuesTabPage.TabIndex = 2;
            this.defaultValuesTabPage.Text = "Default values";
            this.defaultValuesTabPage.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.index,
            this.subindex,
            this.description,
            this.defaultValue,
            this.unit});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.Location = new System.Drawing.Point(3, 3);
            this.dataGridView1.Name = "dataGridView1";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(547, 274);
            this.dataGridView1.TabIndex = 0;
            // 
            // index
            // 
            this.index.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.index.HeaderText = "Index";
            this.index.Name = "index";
            this.index.ReadOnly = true;
            this.index.Width = 60;
            // 
            // subindex
            // 
            this.subindex.HeaderText = "Subindex";
            this.subindex.Name = "subindex";
            this.subindex.ReadOnly = true;
            this.subindex.Width = 60;
            // 
            // description
            // 
            this.description.HeaderText = "Description";
            this.description.Name = "description";
            this.description.ReadOnly = true;
            this.description.Width = 215;
            // 
            // defaultValue
            // 
            this.defaultValue.HeaderText = "Default value";
            this.defaultValue.Name = "defaultValue";
            this.defaultValue.Width = 130;
            // 
            // unit
            // 
            this.unit.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.unit.HeaderText = "Unit";
            this.unit.Name = "unit";
            this.unit.ReadOnly = true;
            this.unit.Width = 78;
            // 
            // tabPageDriveUnits
            // 
            this.tabPageDriveUnits.Controls.Add(this.cb_jerkUnit);
            this.tabPageDriveUnits.Controls.Add(this.lbl_JerkUnit);
            this.tabPageDriveUnits.Controls.Add(this.cb_AccUnit);
            this.tabPageDriveUnits.Controls.Add(this.cb_VelocityUnit);
            this.tabPageDriveUnits.Controls.Add(this.cb_PositionUnit);
            this.tabPageDriveUnits.Controls.Add(this.lbl_AccUnit);
            this.tabPageDriveUnits.Controls.Add(this.lbl_VelocityUnit);
            this.tabPageDriveUnits.Controls.Add(this.lbl_PositionUnit);
            this.tabPageDriveUnits.Location = new System.Drawing.Point(4, 22);
            this.tabPageDriveUnits.Name = "tabPageDriveUnits";
            this.tabPageDriveUnits.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDriveUnits.Size = new System.Drawing.Size(553, 280);
            this.tabPageDriveUnits.TabIndex = 5;
            this.tabPageDriveUnits.Text = "Drive units";
            this.tabPageDriveUnits.UseVisualStyleBackColor = true;
            // 
            // cb_jerkUnit
            // 
            this.cb_jerkUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_jerkUnit.FormattingEnabled = true;
            this.cb_jerkUnit.Items.AddRange(new object[] {
            "RPM/s²",
            "RPS/s²",
            "deg/s³",
            "rad/s³"});
            this.cb_jerkUnit.Location = new System.Drawing.Point(139, 103);
            this.cb_jerkUnit.Name = "cb_jerkUnit";
            this.cb_jerkUnit.Size = new System.Drawing.Size(161, 21);
            this.cb_jerkUnit.TabIndex = 26;
            this.cb_jerkUnit.Visible = false;
            // 
            // lbl_JerkUnit
            // 
            this.lbl_JerkUnit.AutoSize = true;
            this.lbl_JerkUnit.Location = new System.Drawing.Point(17, 106);
            this.lbl_JerkUnit.Name = "lbl_JerkUnit";
            this.lbl_JerkUnit.Size = new System.Drawing.Size(50, 13);
            this.lbl_JerkUnit.TabIndex = 25;
            this.lbl_JerkUnit.Text = "Jerk unit:";
            this.lbl_JerkUnit.Visible = false;
            // 
            // cb_AccUnit
            // 
            this.cb_AccUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_AccUnit.FormattingEnabled = true;
            this.cb_AccUnit.Items.AddRange(new object[] {
            "RPM/s",
            "RPS/s",
            "deg/s²",
            "rad/s²"});
            this.cb_AccUnit.Location = new System.Drawing.Point(139, 76);
            this.cb_AccUnit.Name = "cb_AccUnit";
            this.cb_AccUnit.Size = new System.Drawing.Size(161, 21);
            this.cb_AccUnit.TabIndex = 23;
            // 
            // cb_VelocityUnit
            // 
            this.cb_VelocityUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_VelocityUnit.FormattingEnabled = true;
            this.cb_VelocityUnit.Items.AddRange(new object[] {
            "RPM (motor shaft)",
            "RPS (motor shaft)",
            "deg/s (motor shaft)",
            "rad/s (motor shaft)"});
            this.cb_VelocityUnit.Location = new System.Drawing.Point(139, 49);
            this.cb_VelocityUnit.Name = "cb_VelocityUnit";
            this.cb_VelocityUnit.Size = new System.Drawing.Size(161, 21);
            this.cb_VelocityUnit.TabIndex = 22;
            // 
            // cb_PositionUnit
            // 
            this.cb_PositionUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_PositionUnit.FormattingEnabled = true;
            this.cb_PositionUnit.Items.AddRange(new object[] {
            "deg (motor shaft)",
            "rad (motor shaft)",
            "rev (motor shaft)"});
            this.cb_PositionUnit.Location = new System.Drawing.Point(139, 22);
            this.cb_PositionUnit.Name = "cb_PositionUnit";
            this.cb_PositionUnit.Size = new System.Drawing.Size(161, 21);
            this.cb_PositionUnit.TabIndex = 21;
            // 
            // lbl_AccUnit
            // 
            this.lbl_AccUnit.AutoSize = true;
            this.lbl_AccUnit.Location = new System.Drawing.Point(17, 79);
            this.lbl_AccUnit.Name = "lbl_AccUnit";
            this.lbl_AccUnit.Size = new System.Drawing.Size(89, 13);
            this.lbl_AccUnit.TabIndex = 20;
            this.lbl_AccUnit.Text = "Acceleration unit:";
            // 
            // lbl_VelocityUnit
            // 
            this.lbl_VelocityUnit.AutoSize = true;
            this.lbl_VelocityUnit.Location = new System.Drawing.Point(17, 52);
            this.lbl_VelocityUnit.Name = "lbl_VelocityUnit";
            this.lbl_VelocityUnit.Size = new System.Drawing.Size(67, 13);
            this.lbl_VelocityUnit.TabIndex = 19;
            this.lbl_VelocityUnit.Text = "Velocity unit:";
            // 
            // lbl_PositionUnit
            // 
            this.lbl_PositionUnit.AutoSize = true;
            this.lbl_PositionUnit.Location = new System.Drawing.Point(17, 25);
            this.lbl_PositionUnit.Name = "lbl_PositionUnit";
            this.lbl_PositionUnit.Size = new System.Drawing.Size(67, 13);
            this.lbl_PositionUnit.TabIndex = 18;
            this.lbl_PositionUnit.Text = "Position unit:";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tabControlFieldbus);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(553, 280);
            this.tabPage1.TabIndex = 3;
            this.tabPage1.Text = "Fieldbus-specific";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabControlFieldbus
            // 
            this.tabControlFieldbus.Controls.Add(this.tp_epl);
            this.tabControlFieldbus.Controls.Add(this.tp_ecat);
            this.tabControlFieldbus.Controls.Add(this.tp_plc);
            this.tabControlFieldbus.Location = new System.Drawing.Point(6, 6);
            this.tabControlFieldbus.Name = "tabControlFieldbus";
            this.tabControlFieldbus.SelectedIndex = 0;
            this.tabControlFieldbus.Size = new System.Drawing.Size(541, 268);
            this.tabControlFieldbus.TabIndex = 0;
            // 
            // tp_epl
            // 
            this.tp_epl.Controls.Add(this.cB_EplSwitchFrequency);
            this.tp_epl.Controls.Add(this.label9);
            this.tp_epl.Location = new System.Drawing.Point(4, 22);
            this.tp_epl.Name = "tp_epl";
            this.tp_epl.Padding = new System.Windows.Forms.Padding(3);
            this.tp_epl.Size = new System.Drawing.Size(533, 242);
            this.tp_epl.TabIndex = 0;
            this.tp_epl.Text = "Ethernet POWERLINK";
            this.tp_epl.UseVisualStyleBackColor = true;
            // 
            // cB_EplSwitchFrequency
            // 
            this.cB_EplSwitchFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_EplSwitchFrequency.FormattingEnabled = true;
            this.cB_EplSwitchFrequency.Items.AddRange(new object[] {
            "4/8 KHz",
            "5/10 KHz"});
            this.cB_EplSwitchFrequency.Location = new System.Drawing.Point(404, 20);
            this.cB_EplSwitchFrequency.Name = "cB_EplSwitchFrequency";
            this.cB_EplSwitchFrequency.Size = new System.Drawing.Size(107, 21);
            this.cB_EplSwitchFrequency.TabIndex = 7;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 23);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(390, 13);
            this.label9.TabIndex = 6;
            this.label9.Text = "Use a fieldbus cycle time that implies this PWM switching frequency (half/full rat" +
                "e)";
            // 
            // tp_ecat
            // 
            this.tp_ecat.Controls.Add(this.cB_EcatSwitchFrequency);
            this.tp_ecat.Controls.Add(this.label11);
            this.tp_ecat.Controls.Add(this.cb_ecatAutoPdoMapping);
            this.tp_ecat.Location = new System.Drawing.Point(4, 22);
            this.tp_ecat.Name = "tp_ecat";
            this.tp_ecat.Padding = new System.Windows.Forms.Padding(3);
            this.tp_ecat.Size = new System.Drawing.Size(533, 242);
            this.tp_ecat.TabIndex = 1;
            this.tp_ecat.Text = "EtherCAT";
            this.tp_ecat.UseVisualStyleBackColor = true;
            // 
            // cB_EcatSwitchFrequency
            // 
            this.cB_EcatSwitchFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cB_EcatSwitchFrequency.FormattingEnabled = true;
            this.cB_EcatSwitchFrequency.Items.AddRange(new object[] {
            "4/8 KHz",
            "5/10 KHz"});
            this.cB_EcatSwitchFrequency.Location = new System.Drawing.Point(404, 20);
            this.cB_EcatSwitchFrequency.Name = "cB_EcatSwitchFrequency";
            this.cB_EcatSwitchFrequency.Size = new System.Drawing.Size(107, 21);
            this.cB_EcatSwitchFrequency.TabIndex = 10;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 23);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(390, 13);
            this.label11.TabIndex = 9;
            this.label11.Text = "Use a fieldbus cycle time that implies this PWM switching frequency (half/full rat" +
                "e)";
            // 
            // cb_ecatAutoPdoMapping
            // 
            this.cb_ecatAutoPdoMapping.AutoSize = true;
            this.cb_ecatAutoPdoMapping.Location = new System.Drawing.Point(12, 68);
            this.cb_ecatAutoPdoMapping.Name = "cb_ecatAutoPdoMapping";
            this.cb_ecatAutoPdoMapping.Size = new System.Drawing.Size(383, 17);
            this.cb_ecatAutoPdoMapping.TabIndex = 0;
            this.cb_ecatAutoPdoMapping.Text = "Automatically configure context-sensitive PDO mappings when going online.";
            this.cb_ecatAutoPdoMapping.UseVisualStyleBackColor = true;
            // 
            // tp_plc
            // 
            this.tp_plc.Controls.Add(this.label7);
            this.tp_plc.Controls.Add(this.label6);
            this.tp_plc.Controls.Add(this.label5);
            this.tp_plc.Controls.Add(this.lbl_sdoInit);
            this.tp_plc.Controls.Add(this.label2);
            this.tp_plc.Controls.Add(this.nu_sdoTransferTimeoutX20);
            this.tp_plc.Controls.Add(this.label3);
            this.tp_plc.Controls.Add(this.nu_sdoInitTimeoutX20);
            this.tp_plc.Location = new System.Drawing.Point(4, 22);
            this.tp_plc.Name = "tp_plc";
            this.tp_plc.Padding = new System.Windows.Forms.Padding(3);
            this.tp_plc.Size = new System.Drawing.Size(533, 242);
            this.tp_plc.TabIndex = 2;
            this.tp_plc.Text = "Communication via PLC";
            this.tp_plc.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(205, 122);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(20, 13);
            this.label7.TabIndex = 16;
            this.label7.Text = "ms";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(205, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(20, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "ms";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(247, 120);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(280, 48);
            this.label5.TabIndex = 14;
            this.label5.Text = "Timeout for performing a complete SDO transfer. \r\nThis parameter can be set to a " +
                "higher value if the connection speed to a PLC is low. ";
            // 
            // lbl_sdoInit
            // 
            this.lbl_sdoInit.Location = new System.Drawing.Point(244, 23);
            this.lbl_sdoInit.Name = "lbl_sdoInit";
            this.lbl_sdoInit.Size = new System.Drawing.Size(283, 73);
            this.lbl_sdoInit.TabIndex = 13;
            this.lbl_sdoInit.Text = resources.GetString("lbl_sdoInit.Text");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 122);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(105, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "SDO transfer timeout";
            // 
            // nu_sdoTransferTimeoutX20
            // 
            this.nu_sdoTransferTimeoutX20.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nu_sdoTransferTimeoutX20.Location = new System.Drawing.Point(131, 120);
            this.nu_sdoTransferTimeoutX20.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.nu_sdoTransferTimeoutX20.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nu_sdoTransferTimeoutX20.Name = "nu_sdoTransferTimeoutX20";
            this.nu_sdoTransferTimeoutX20.Size = new System.Drawing.Size(68, 20);
            this.nu_sdoTransferTimeoutX20.TabIndex = 12;
            this.nu_sdoTransferTimeoutX20.Value = new decimal(new int[] {
            650,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "SDO init timeout";
            // 
            // nu_sdoInitTimeoutX20
            // 
            this.nu_sdoInitTimeoutX20.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nu_sdoInitTimeoutX20.Location = new System.Drawing.Point(131, 23);
            this.nu_sdoInitTimeoutX20.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.nu_sdoInitTimeoutX20.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nu_sdoInitTimeoutX20.Name = "nu_sdoInitTimeoutX20";
            this.nu_sdoInitTimeoutX20.Size = new System.Drawing.Size(68, 20);
            this.nu_sdoInitTimeoutX20.TabIndex = 10;
            this.nu_sdoInitTimeoutX20.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // tabPageConfigParam
            // 
            this.tabPageConfigParam.Controls.Add(this.cbox_AskForAutoPID);
            this.tabPageConfigParam.Controls.Add(this.cbox_AutoPID);
            this.tabPageConfigParam.Location = new System.Drawing.Point(4, 22);
            this.tabPageConfigParam.Name = "tabPageConfigParam";
            this.tabPageConfigParam.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConfigParam.Size = new System.Drawing.Size(553, 280);
            this.tabPageConfigParam.TabIndex = 6;
            this.tabPageConfigParam.Text = "Configuration Parameters";
            this.tabPageConfigParam.UseVisualStyleBackColor = true;
            // 
            // cbox_AutoPID
            // 
            this.cbox_AutoPID.AutoSize = true;
            this.cbox_AutoPID.Location = new System.Drawing.Point(18, 27);
            this.cbox_AutoPID.Name = "cbox_AutoPID";
            this.cbox_AutoPID.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbox_AutoPID.Size = new System.Drawing.Size(371, 17);
            this.cbox_AutoPID.TabIndex = 10;
            this.cbox_AutoPID.Text = "Automatically calculate control loop parameters when new motor is added";
            this.cbox_AutoPID.UseVisualStyleBackColor = true;
            // 
            // lbl_checkForUpdates
            // 
            this.lbl_checkForUpdates.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lbl_checkForUpdates.Location = new System.Drawing.Point(155, 25);
            this.lbl_checkForUpdates.Name = "lbl_checkForUpdates";
            this.lbl_checkForUpdates.Size = new System.Drawing.Size(269, 32);
            this.lbl_checkForUpdates.TabIndex = 6;
            this.lbl_checkForUpdates.Text = "This will check for new Toolbox and Sub-tool versions, device definitions, help f" +
                "iles, and firmware updates.";
            // 
            // btn_checkForUpdates
            // 
            this.btn_checkForUpdates.Location = new System.Drawing.Point(6, 28);
            this.btn_checkForUpdates.Name = "btn_checkForUpdates";
            this.btn_checkForUpdates.Size = new System.Drawing.Size(132, 23);
            this.btn_checkForUpdates.TabIndex = 1;
            this.btn_checkForUpdates.Text = "Check for Updates now";
            this.btn_checkForUpdates.UseVisualStyleBackColor = true;
            // 
            // btn_autoCheckForUpdates
            // 
            this.btn_autoCheckForUpdates.AutoSize = true;
            this.btn_autoCheckForUpdates.Location = new System.Drawing.Point(6, 97);
            this.btn_autoCheckForUpdates.Name = "btn_autoCheckForUpdates";
            this.btn_autoCheckForUpdates.Size = new System.Drawing.Size(337, 17);
            this.btn_autoCheckForUpdates.TabIndex = 0;
            this.btn_autoCheckForUpdates.Text = "Automatically check for updates when VLT® Servo Toolbox starts";
            this.btn_autoCheckForUpdates.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(413, 324);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(494, 324);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // cb_showOnStart
            // 
            this.cb_showOnStart.AutoSize = true;
            this.cb_showOnStart.Location = new System.Drawing.Point(12, 328);
            this.cb_showOnStart.Name = "cb_showOnStart";
            this.cb_showOnStart.Size = new System.Drawing.Size(271, 17);
            this.cb_showOnStart.TabIndex = 3;
            this.cb_showOnStart.Text = "Show the options menu every time the toolbox starts";
            this.cb_showOnStart.UseVisualStyleBackColor = true;
            this.cb_showOnStart.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // cbox_AskForAutoPID
            // 
            this.cbox_AskForAutoPID.AutoSize = true;
            this.cbox_AskForAutoPID.Location = new System.Drawing.Point(18, 55);
            this.cbox_AskForAutoPID.Name = "cbox_AskForAutoPID";
            this.cbox_AskForAutoPID.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbox_AskForAutoPID.Size = new System.Drawing.Size(183, 17);
            this.cbox_AskForAutoPID.TabIndex = 11;
            this.cbox_AskForAutoPID.Text = "Ask for automatic PID calculation";
            this.cbox_AskForAutoPID.UseVisualStyleBackColor = true;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(585, 355);
            this.Controls.Add(this.cb_showOnStart);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Toolbox options";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.OptionsForm_Load);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxOutputSize)).EndInit();
            this.watchlistTabPage.ResumeLayout(false);
            this.watchlistTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.watchListInterval)).EndInit();
            this.defaultValuesTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tabPageDriveUnits.ResumeLayout(false);
            this.tabPageDriveUnits.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabControlFieldbus.ResumeLayout(false);
            this.tp_epl.ResumeLayout(false);
            this.tp_epl.PerformLayout();
            this.tp_ecat.ResumeLayout(false);
            this.tp_ecat.PerformLayout();
            this.tp_plc.ResumeLayout(false);
            this.tp_plc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_sdoTransferTimeoutX20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_sdoInitTimeoutX20)).EndInit();
            this.tabPageConfigParam.ResumeLayout(false);
            this.tabPageConfigParam.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage watchlistTabPage;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lbl_refreshIntMs;
        private System.Windows.Forms.NumericUpDown watchListInterval;
        private System.Windows.Forms.Label lbl_refreshInt;
        private System.Windows.Forms.TabPage defaultValuesTabPage;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.CheckBox cb_showOnStart;
        private System.Windows.Forms.DataGridViewTextBoxColumn index;
        private System.Windows.Forms.DataGridViewTextBoxColumn subindex;
        private System.Windows.Forms.DataGridViewTextBoxColumn description;
        private System.Windows.Forms.DataGridViewTextBoxColumn defaultValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn unit;
        private System.Windows.Forms.Label lbl_watchlist_res;
        private System.Windows.Forms.ComboBox cmb_loggingLevel;
        private System.Windows.Forms.Label lbl_loggingLevel;
        private System.Windows.Forms.Label lbl_loggingLevelInfo;
        private System.Windows.Forms.Label lbl_maxOutputSize;
        private System.Windows.Forms.NumericUpDown nu_maxOutputSize;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabControl tabControlFieldbus;
        private System.Windows.Forms.TabPage tp_epl;
        private System.Windows.Forms.TabPage tp_ecat;
        private System.Windows.Forms.TabPage tp_plc;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nu_sdoTransferTimeoutX20;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown nu_sdoInitTimeoutX20;
        private System.Windows.Forms.Label lbl_checkForUpdates;
        private System.Windows.Forms.Button btn_checkForUpdates;
        private System.Windows.Forms.CheckBox btn_autoCheckForUpdates;
        private System.Windows.Forms.TabPage tabPageDriveUnits;
        private System.Windows.Forms.ComboBox cb_jerkUnit;
        private System.Windows.Forms.Label lbl_JerkUnit;
        private System.Windows.Forms.ComboBox cb_AccUnit;
        private System.Windows.Forms.ComboBox cb_VelocityUnit;
        private System.Windows.Forms.ComboBox cb_PositionUnit;
        private System.Windows.Forms.Label lbl_AccUnit;
        private System.Windows.Forms.Label lbl_VelocityUnit;
        private System.Windows.Forms.Label lbl_PositionUnit;
        private System.Windows.Forms.CheckBox cb_ecatAutoPdoMapping;
        private System.Windows.Forms.Label lbl_watchlistDecimalSeparator;
        private System.Windows.Forms.ComboBox cb_watchlistDecimalSeparator;
        private System.Windows.Forms.Label lbl_dateFormat;
        private System.Windows.Forms.ComboBox cb_timestampFormat;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lbl_sdoInit;
        private System.Windows.Forms.ComboBox cB_EplSwitchFrequency;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cB_EcatSwitchFrequency;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox cbox_askForDownload;
        private System.Windows.Forms.TabPage tabPageConfigParam;
        private System.Windows.Forms.CheckBox cbox_AutoPID;
        private System.Windows.Forms.CheckBox cbox_AskForAutoPID;
    }
}
