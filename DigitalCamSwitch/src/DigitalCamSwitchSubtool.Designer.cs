namespace Dorrevia.Toolbox.DigitalCamSwitch
{
    partial class DigitalCamSwitchSubtool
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
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.Title title1 = new System.Windows.Forms.DataVisualization.Charting.Title();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DigitalCamSwitchSubtool));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.newToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.gb_switchParams = new System.Windows.Forms.GroupBox();
            this.cb_unit = new System.Windows.Forms.ComboBox();
            this.lblUnit = new System.Windows.Forms.Label();
            this.lbl_onCompensation = new System.Windows.Forms.Label();
            this.nuHysteresis = new System.Windows.Forms.NumericUpDown();
            this.lbl_offCompensation = new System.Windows.Forms.Label();
            this.lbl_hysteresis = new System.Windows.Forms.Label();
            this.nu_onCompensation = new System.Windows.Forms.NumericUpDown();
            this.nu_offCompensation = new System.Windows.Forms.NumericUpDown();
            this.gb_simState = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nu_maxPosRange = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.nu_minPosRange = new System.Windows.Forms.NumericUpDown();
            this.lbl_currentVel = new System.Windows.Forms.Label();
            this.nu_currentVel = new System.Windows.Forms.NumericUpDown();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.camSwitchMode = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.FirstOnPosition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastOnPosition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Duration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AxisDirection = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.gbVis = new System.Windows.Forms.GroupBox();
            this.cb_negative = new System.Windows.Forms.CheckBox();
            this.cb_positive = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btn_updateStatus = new System.Windows.Forms.Button();
            this.txt_state = new System.Windows.Forms.TextBox();
            this.btn_sendToDevice = new System.Windows.Forms.Button();
            this.cb_dcsActive = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cb_active = new System.Windows.Forms.CheckBox();
            this.cb_error = new System.Windows.Forms.CheckBox();
            this.cb_valid = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.gb_switchParams.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuHysteresis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_onCompensation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_offCompensation)).BeginInit();
            this.gb_simState.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxPosRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_minPosRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentVel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.gbVis.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // chart1
            // 
            this.chart1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.chart1.BackGradientStyle = System.Windows.Forms.DataVisualization.Charting.GradientStyle.TopBottom;
            this.chart1.BackSecondaryColor = System.Drawing.Color.White;
            this.chart1.BorderlineWidth = 0;
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            this.chart1.Location = new System.Drawing.Point(12, 28);
            this.chart1.Name = "chart1";
            series1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(26)))), ((int)(((byte)(59)))), ((int)(((byte)(105)))));
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            series1.Name = "Series1";
            series1.ShadowColor = System.Drawing.Color.Black;
            this.chart1.Series.Add(series1);
            this.chart1.Size = new System.Drawing.Size(582, 272);
            this.chart1.TabIndex = 1;
            title1.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold);
            title1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(26)))), ((int)(((byte)(59)))), ((int)(((byte)(105)))));
            title1.Name = "Title1";
            title1.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            title1.ShadowOffset = 3;
            this.chart1.Titles.Add(title1);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripButton,
            this.openToolStripButton,
            this.saveToolStripButton,
            this.printToolStripButton,
            this.toolStripSeparator});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1101, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // newToolStripButton
            // 
            this.newToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("newToolStripButton.Image")));
            this.newToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newToolStripButton.Name = "newToolStripButton";
            this.newToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.newToolStripButton.Text = "&New";
            this.newToolStripButton.Click += new System.EventHandler(this.newToolStripButton_Click);
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripButton.Image")));
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.openToolStripButton.Text = "&Open";
            this.openToolStripButton.Click += new System.EventHandler(this.openToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // printToolStripButton
            // 
            this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.printToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("printToolStripButton.Image")));
            this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.printToolStripButton.Name = "printToolStripButton";
            this.printToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.printToolStripButton.Text = "&Print";
            this.printToolStripButton.Visible = false;
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // gb_switchParams
            // 
            this.gb_switchParams.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gb_switchParams.Controls.Add(this.cb_unit);
            this.gb_switchParams.Controls.Add(this.lblUnit);
            this.gb_switchParams.Controls.Add(this.lbl_onCompensation);
            this.gb_switchParams.Controls.Add(this.nuHysteresis);
            this.gb_switchParams.Controls.Add(this.lbl_offCompensation);
            this.gb_switchParams.Controls.Add(this.lbl_hysteresis);
            this.gb_switchParams.Controls.Add(this.nu_onCompensation);
            this.gb_switchParams.Controls.Add(this.nu_offCompensation);
            this.gb_switchParams.Location = new System.Drawing.Point(12, 306);
            this.gb_switchParams.Name = "gb_switchParams";
            this.gb_switchParams.Size = new System.Drawing.Size(200, 134);
            this.gb_switchParams.TabIndex = 9;
            this.gb_switchParams.TabStop = false;
            this.gb_switchParams.Text = "Parameters";
            // 
            // cb_unit
            // 
            this.cb_unit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_unit.FormattingEnabled = true;
            this.cb_unit.Items.AddRange(new object[] {
            "User",
            "Revolutions"});
            this.cb_unit.Location = new System.Drawing.Point(65, 23);
            this.cb_unit.Name = "cb_unit";
            this.cb_unit.Size = new System.Drawing.Size(121, 21);
            this.cb_unit.TabIndex = 10;
            this.cb_unit.DropDownClosed += new System.EventHandler(this.cb_unit_DropDownClosed);
            // 
            // lblUnit
            // 
            this.lblUnit.AutoSize = true;
            this.lblUnit.Location = new System.Drawing.Point(6, 26);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(26, 13);
            this.lblUnit.TabIndex = 9;
            this.lblUnit.Text = "Unit";
            // 
            // lbl_onCompensation
            // 
            this.lbl_onCompensation.AutoSize = true;
            this.lbl_onCompensation.Location = new System.Drawing.Point(6, 54);
            this.lbl_onCompensation.Name = "lbl_onCompensation";
            this.lbl_onCompensation.Size = new System.Drawing.Size(88, 13);
            this.lbl_onCompensation.TabIndex = 3;
            this.lbl_onCompensation.Text = "OnCompensation";
            // 
            // nuHysteresis
            // 
            this.nuHysteresis.DecimalPlaces = 3;
            this.nuHysteresis.Location = new System.Drawing.Point(100, 104);
            this.nuHysteresis.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nuHysteresis.Name = "nuHysteresis";
            this.nuHysteresis.Size = new System.Drawing.Size(86, 20);
            this.nuHysteresis.TabIndex = 8;
            // 
            // lbl_offCompensation
            // 
            this.lbl_offCompensation.AutoSize = true;
            this.lbl_offCompensation.Location = new System.Drawing.Point(5, 80);
            this.lbl_offCompensation.Name = "lbl_offCompensation";
            this.lbl_offCompensation.Size = new System.Drawing.Size(88, 13);
            this.lbl_offCompensation.TabIndex = 4;
            this.lbl_offCompensation.Text = "OffCompensation";
            // 
            // lbl_hysteresis
            // 
            this.lbl_hysteresis.AutoSize = true;
            this.lbl_hysteresis.Location = new System.Drawing.Point(5, 106);
            this.lbl_hysteresis.Name = "lbl_hysteresis";
            this.lbl_hysteresis.Size = new System.Drawing.Size(55, 13);
            this.lbl_hysteresis.TabIndex = 7;
            this.lbl_hysteresis.Text = "Hysteresis";
            // 
            // nu_onCompensation
            // 
            this.nu_onCompensation.Location = new System.Drawing.Point(100, 52);
            this.nu_onCompensation.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nu_onCompensation.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.nu_onCompensation.Name = "nu_onCompensation";
            this.nu_onCompensation.Size = new System.Drawing.Size(86, 20);
            this.nu_onCompensation.TabIndex = 5;
            // 
            // nu_offCompensation
            // 
            this.nu_offCompensation.Location = new System.Drawing.Point(99, 78);
            this.nu_offCompensation.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nu_offCompensation.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.nu_offCompensation.Name = "nu_offCompensation";
            this.nu_offCompensation.Size = new System.Drawing.Size(86, 20);
            this.nu_offCompensation.TabIndex = 6;
            // 
            // gb_simState
            // 
            this.gb_simState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gb_simState.Controls.Add(this.label1);
            this.gb_simState.Controls.Add(this.nu_maxPosRange);
            this.gb_simState.Controls.Add(this.label2);
            this.gb_simState.Controls.Add(this.nu_minPosRange);
            this.gb_simState.Controls.Add(this.lbl_currentVel);
            this.gb_simState.Controls.Add(this.nu_currentVel);
            this.gb_simState.Location = new System.Drawing.Point(218, 314);
            this.gb_simState.Name = "gb_simState";
            this.gb_simState.Size = new System.Drawing.Size(189, 98);
            this.gb_simState.TabIndex = 10;
            this.gb_simState.TabStop = false;
            this.gb_simState.Text = "State Simulation";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(1, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Max Pos Range Limit:";
            // 
            // nu_maxPosRange
            // 
            this.nu_maxPosRange.DecimalPlaces = 2;
            this.nu_maxPosRange.Location = new System.Drawing.Point(113, 73);
            this.nu_maxPosRange.Maximum = new decimal(new int[] {
            1569325055,
            23283064,
            0,
            0});
            this.nu_maxPosRange.Minimum = new decimal(new int[] {
            1569325055,
            23283064,
            0,
            -2147483648});
            this.nu_maxPosRange.Name = "nu_maxPosRange";
            this.nu_maxPosRange.Size = new System.Drawing.Size(66, 20);
            this.nu_maxPosRange.TabIndex = 13;
            this.nu_maxPosRange.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nu_maxPosRange.ValueChanged += new System.EventHandler(this.numericUpDown2_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(2, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(107, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Min Pos Range Limit:";
            // 
            // nu_minPosRange
            // 
            this.nu_minPosRange.DecimalPlaces = 2;
            this.nu_minPosRange.Location = new System.Drawing.Point(113, 47);
            this.nu_minPosRange.Maximum = new decimal(new int[] {
            1569325055,
            23283064,
            0,
            0});
            this.nu_minPosRange.Minimum = new decimal(new int[] {
            1569325055,
            23283064,
            0,
            -2147483648});
            this.nu_minPosRange.Name = "nu_minPosRange";
            this.nu_minPosRange.Size = new System.Drawing.Size(67, 20);
            this.nu_minPosRange.TabIndex = 11;
            this.nu_minPosRange.ValueChanged += new System.EventHandler(this.numericUpDown3_ValueChanged);
            // 
            // lbl_currentVel
            // 
            this.lbl_currentVel.AutoSize = true;
            this.lbl_currentVel.Location = new System.Drawing.Point(2, 23);
            this.lbl_currentVel.Name = "lbl_currentVel";
            this.lbl_currentVel.Size = new System.Drawing.Size(109, 13);
            this.lbl_currentVel.TabIndex = 8;
            this.lbl_currentVel.Text = "Current velocity (rpm):";
            // 
            // nu_currentVel
            // 
            this.nu_currentVel.Location = new System.Drawing.Point(113, 21);
            this.nu_currentVel.Maximum = new decimal(new int[] {
            1569325055,
            23283064,
            0,
            0});
            this.nu_currentVel.Minimum = new decimal(new int[] {
            1569325055,
            23283064,
            0,
            -2147483648});
            this.nu_currentVel.Name = "nu_currentVel";
            this.nu_currentVel.Size = new System.Drawing.Size(67, 20);
            this.nu_currentVel.TabIndex = 9;
            this.nu_currentVel.ValueChanged += new System.EventHandler(this.nu_currentVel_ValueChanged);
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.camSwitchMode,
            this.FirstOnPosition,
            this.LastOnPosition,
            this.Duration,
            this.AxisDirection});
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridView1.Location = new System.Drawing.Point(600, 28);
            this.dataGridView1.Name = "dataGridView1";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.Size = new System.Drawing.Size(489, 483);
            this.dataGridView1.TabIndex = 11;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
            // 
            // camSwitchMode
            // 
            this.camSwitchMode.HeaderText = "Switch mode";
            this.camSwitchMode.Items.AddRange(new object[] {
            "position",
            "time"});
            this.camSwitchMode.Name = "camSwitchMode";
            // 
            // FirstOnPosition
            // 
            this.FirstOnPosition.HeaderText = "First On Position";
            this.FirstOnPosition.Name = "FirstOnPosition";
            this.FirstOnPosition.Width = 90;
            // 
            // LastOnPosition
            // 
            this.LastOnPosition.HeaderText = "Last On Position";
            this.LastOnPosition.Name = "LastOnPosition";
            this.LastOnPosition.Width = 90;
            // 
            // Duration
            // 
            this.Duration.HeaderText = "Duration (ms)";
            this.Duration.Name = "Duration";
            this.Duration.Width = 70;
            // 
            // AxisDirection
            // 
            this.AxisDirection.HeaderText = "Axis Direction";
            this.AxisDirection.Items.AddRange(new object[] {
            "both",
            "positive",
            "negative"});
            this.AxisDirection.Name = "AxisDirection";
            this.AxisDirection.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.AxisDirection.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // gbVis
            // 
            this.gbVis.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gbVis.Controls.Add(this.cb_negative);
            this.gbVis.Controls.Add(this.cb_positive);
            this.gbVis.Location = new System.Drawing.Point(12, 446);
            this.gbVis.Name = "gbVis";
            this.gbVis.Size = new System.Drawing.Size(200, 65);
            this.gbVis.TabIndex = 12;
            this.gbVis.TabStop = false;
            this.gbVis.Text = "Display";
            // 
            // cb_negative
            // 
            this.cb_negative.AutoSize = true;
            this.cb_negative.Checked = true;
            this.cb_negative.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_negative.Location = new System.Drawing.Point(6, 42);
            this.cb_negative.Name = "cb_negative";
            this.cb_negative.Size = new System.Drawing.Size(106, 17);
            this.cb_negative.TabIndex = 1;
            this.cb_negative.Text = "Display Negative";
            this.cb_negative.UseVisualStyleBackColor = true;
            this.cb_negative.CheckedChanged += new System.EventHandler(this.cb_negative_CheckedChanged);
            // 
            // cb_positive
            // 
            this.cb_positive.AutoSize = true;
            this.cb_positive.Checked = true;
            this.cb_positive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_positive.Location = new System.Drawing.Point(6, 19);
            this.cb_positive.Name = "cb_positive";
            this.cb_positive.Size = new System.Drawing.Size(100, 17);
            this.cb_positive.TabIndex = 0;
            this.cb_positive.Text = "Display Positive";
            this.cb_positive.UseVisualStyleBackColor = true;
            this.cb_positive.CheckedChanged += new System.EventHandler(this.cb_positive_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.btn_sendToDevice);
            this.groupBox1.Controls.Add(this.cb_dcsActive);
            this.groupBox1.Location = new System.Drawing.Point(413, 314);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(181, 98);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Run";
            // 
            // btn_updateStatus
            // 
            this.btn_updateStatus.Location = new System.Drawing.Point(304, 19);
            this.btn_updateStatus.Name = "btn_updateStatus";
            this.btn_updateStatus.Size = new System.Drawing.Size(68, 68);
            this.btn_updateStatus.TabIndex = 4;
            this.btn_updateStatus.Text = "Update";
            this.btn_updateStatus.UseVisualStyleBackColor = true;
            this.btn_updateStatus.Click += new System.EventHandler(this.btn_updateStatus_Click);
            // 
            // txt_state
            // 
            this.txt_state.Location = new System.Drawing.Point(92, 19);
            this.txt_state.Multiline = true;
            this.txt_state.Name = "txt_state";
            this.txt_state.ReadOnly = true;
            this.txt_state.Size = new System.Drawing.Size(206, 68);
            this.txt_state.TabIndex = 3;
            // 
            // btn_sendToDevice
            // 
            this.btn_sendToDevice.Location = new System.Drawing.Point(9, 19);
            this.btn_sendToDevice.Name = "btn_sendToDevice";
            this.btn_sendToDevice.Size = new System.Drawing.Size(80, 55);
            this.btn_sendToDevice.TabIndex = 1;
            this.btn_sendToDevice.Text = "Send to drive";
            this.btn_sendToDevice.UseVisualStyleBackColor = true;
            this.btn_sendToDevice.Click += new System.EventHandler(this.btn_sendToDevice_Click);
            // 
            // cb_dcsActive
            // 
            this.cb_dcsActive.Appearance = System.Windows.Forms.Appearance.Button;
            this.cb_dcsActive.Location = new System.Drawing.Point(95, 19);
            this.cb_dcsActive.Name = "cb_dcsActive";
            this.cb_dcsActive.Size = new System.Drawing.Size(80, 55);
            this.cb_dcsActive.TabIndex = 0;
            this.cb_dcsActive.Text = "Activate";
            this.cb_dcsActive.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cb_dcsActive.UseVisualStyleBackColor = true;
            this.cb_dcsActive.Click += new System.EventHandler(this.cb_dcsActive_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox2.Controls.Add(this.cb_valid);
            this.groupBox2.Controls.Add(this.cb_error);
            this.groupBox2.Controls.Add(this.cb_active);
            this.groupBox2.Controls.Add(this.txt_state);
            this.groupBox2.Controls.Add(this.btn_updateStatus);
            this.groupBox2.Location = new System.Drawing.Point(216, 418);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(378, 93);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Status";
            // 
            // cb_active
            // 
            this.cb_active.AutoSize = true;
            this.cb_active.Enabled = false;
            this.cb_active.Location = new System.Drawing.Point(13, 21);
            this.cb_active.Name = "cb_active";
            this.cb_active.Size = new System.Drawing.Size(56, 17);
            this.cb_active.TabIndex = 2;
            this.cb_active.Text = "Active";
            this.cb_active.UseVisualStyleBackColor = true;
            // 
            // cb_error
            // 
            this.cb_error.AutoSize = true;
            this.cb_error.Enabled = false;
            this.cb_error.Location = new System.Drawing.Point(13, 67);
            this.cb_error.Name = "cb_error";
            this.cb_error.Size = new System.Drawing.Size(48, 17);
            this.cb_error.TabIndex = 5;
            this.cb_error.Text = "Error";
            this.cb_error.UseVisualStyleBackColor = true;
            // 
            // cb_valid
            // 
            this.cb_valid.AutoSize = true;
            this.cb_valid.Enabled = false;
            this.cb_valid.Location = new System.Drawing.Point(13, 44);
            this.cb_valid.Name = "cb_valid";
            this.cb_valid.Size = new System.Drawing.Size(49, 17);
            this.cb_valid.TabIndex = 6;
            this.cb_valid.Text = "Valid";
            this.cb_valid.UseVisualStyleBackColor = true;
            // 
            // DigitalCamSwitchSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1101, 523);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.gbVis);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.gb_simState);
            this.Controls.Add(this.gb_switchParams);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.chart1);
            this.Name = "DigitalCamSwitchSubtool";
            this.Text = "DigitalCamSwitchSubtool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DigitalCamSwitchSubtool_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.gb_switchParams.ResumeLayout(false);
            this.gb_switchParams.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuHysteresis)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_onCompensation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_offCompensation)).EndInit();
            this.gb_simState.ResumeLayout(false);
            this.gb_simState.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxPosRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_minPosRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentVel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.gbVis.ResumeLayout(false);
            this.gbVis.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton newToolStripButton;
        private System.Windows.Forms.ToolStripButton openToolStripButton;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.ToolStripButton printToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.GroupBox gb_switchParams;
        private System.Windows.Forms.Label lbl_onCompensation;
        private System.Windows.Forms.NumericUpDown nuHysteresis;
        private System.Windows.Forms.Label lbl_offCompensation;
        private System.Windows.Forms.Label lbl_hysteresis;
        private System.Windows.Forms.NumericUpDown nu_onCompensation;
        private System.Windows.Forms.NumericUpDown nu_offCompensation;
        private System.Windows.Forms.GroupBox gb_simState;
        private System.Windows.Forms.Label lbl_currentVel;
        private System.Windows.Forms.NumericUpDown nu_currentVel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown nu_maxPosRange;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nu_minPosRange;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewComboBoxColumn camSwitchMode;
        private System.Windows.Forms.DataGridViewTextBoxColumn FirstOnPosition;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastOnPosition;
        private System.Windows.Forms.DataGridViewTextBoxColumn Duration;
        private System.Windows.Forms.DataGridViewComboBoxColumn AxisDirection;
        private System.Windows.Forms.Label lblUnit;
        private System.Windows.Forms.ComboBox cb_unit;
        private System.Windows.Forms.GroupBox gbVis;
        private System.Windows.Forms.CheckBox cb_negative;
        private System.Windows.Forms.CheckBox cb_positive;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btn_sendToDevice;
        private System.Windows.Forms.CheckBox cb_dcsActive;
        private System.Windows.Forms.Button btn_updateStatus;
        private System.Windows.Forms.TextBox txt_state;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox cb_active;
        private System.Windows.Forms.CheckBox cb_valid;
        private System.Windows.Forms.CheckBox cb_error;
    }
}
