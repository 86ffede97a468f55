namespace Dorrevia.Toolbox.ControlLoopOptimization.Tools.FrequencyResponse
{
    partial class FrequencyResponseMeasurementTool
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

        private void InitializeComponent()
        {
            this.gb_configuration = new System.Windows.Forms.GroupBox();
            this.lbl_mode = new System.Windows.Forms.Label();
            this.cb_mode = new System.Windows.Forms.ComboBox();
            this.lbl_excitation = new System.Windows.Forms.Label();
            this.cb_excitation = new System.Windows.Forms.ComboBox();
            this.lbl_amplitudeMode = new System.Windows.Forms.Label();
            this.cb_amplitudeMode = new System.Windows.Forms.ComboBox();
            this.lbl_amplitude = new System.Windows.Forms.Label();
            this.nu_amplitude = new System.Windows.Forms.NumericUpDown();
            this.lbl_startFrequency = new System.Windows.Forms.Label();
            this.nu_startFrequency = new System.Windows.Forms.NumericUpDown();
            this.lbl_endFrequency = new System.Windows.Forms.Label();
            this.nu_endFrequency = new System.Windows.Forms.NumericUpDown();
            this.lbl_points = new System.Windows.Forms.Label();
            this.nu_points = new System.Windows.Forms.NumericUpDown();
            this.btn_configure = new System.Windows.Forms.Button();
            this.btn_run = new System.Windows.Forms.Button();
            this.btn_abort = new System.Windows.Forms.Button();
            this.btn_result = new System.Windows.Forms.Button();
            this.lbl_state = new System.Windows.Forms.Label();
            this.lbl_error = new System.Windows.Forms.Label();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.lv_result = new System.Windows.Forms.ListView();
            this.ch_frequency = new System.Windows.Forms.ColumnHeader();
            this.ch_magnitude = new System.Windows.Forms.ColumnHeader();
            this.ch_phase = new System.Windows.Forms.ColumnHeader();
            this.gb_configuration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_amplitude)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_startFrequency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_endFrequency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_points)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.SuspendLayout();
            // 
            // gb_configuration
            // 
            this.gb_configuration.Controls.Add(this.lbl_mode);
            this.gb_configuration.Controls.Add(this.cb_mode);
            this.gb_configuration.Controls.Add(this.lbl_excitation);
            this.gb_configuration.Controls.Add(this.cb_excitation);
            this.gb_configuration.Controls.Add(this.lbl_amplitudeMode);
            this.gb_configuration.Controls.Add(this.cb_amplitudeMode);
            this.gb_configuration.Controls.Add(this.lbl_amplitude);
            this.gb_configuration.Controls.Add(this.nu_amplitude);
            this.gb_configuration.Controls.Add(this.lbl_startFrequency);
            this.gb_configuration.Controls.Add(this.nu_startFrequency);
            this.gb_configuration.Controls.Add(this.lbl_endFrequency);
            this.gb_configuration.Controls.Add(this.nu_endFrequency);
            this.gb_configuration.Controls.Add(this.lbl_points);
            this.gb_configuration.Controls.Add(this.nu_points);
            this.gb_configuration.Location = new System.Drawing.Point(12, 12);
            this.gb_configuration.Name = "gb_configuration";
            this.gb_configuration.Size = new System.Drawing.Size(250, 215);
            this.gb_configuration.TabIndex = 0;
            this.gb_configuration.TabStop = false;
            this.gb_configuration.Text = "Configuration";
            // 
            // lbl_mode
            // 
            this.lbl_mode.Location = new System.Drawing.Point(8, 22);
            this.lbl_mode.Name = "lbl_mode";
            this.lbl_mode.Size = new System.Drawing.Size(116, 20);
            this.lbl_mode.Text = "Measurement mode";
            // 
            // cb_mode
            // 
            this.cb_mode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_mode.Location = new System.Drawing.Point(124, 19);
            this.cb_mode.Name = "cb_mode";
            this.cb_mode.Size = new System.Drawing.Size(115, 21);
            this.cb_mode.TabIndex = 1;
            // 
            // lbl_excitation
            // 
            this.lbl_excitation.Location = new System.Drawing.Point(8, 49);
            this.lbl_excitation.Name = "lbl_excitation";
            this.lbl_excitation.Size = new System.Drawing.Size(116, 20);
            this.lbl_excitation.Text = "Excitation loop";
            // 
            // cb_excitation
            // 
            this.cb_excitation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_excitation.Location = new System.Drawing.Point(124, 46);
            this.cb_excitation.Name = "cb_excitation";
            this.cb_excitation.Size = new System.Drawing.Size(115, 21);
            this.cb_excitation.TabIndex = 2;
            // 
            // lbl_amplitudeMode
            // 
            this.lbl_amplitudeMode.Location = new System.Drawing.Point(8, 76);
            this.lbl_amplitudeMode.Name = "lbl_amplitudeMode";
            this.lbl_amplitudeMode.Size = new System.Drawing.Size(116, 20);
            this.lbl_amplitudeMode.Text = "Amplitude mode";
            // 
            // cb_amplitudeMode
            // 
            this.cb_amplitudeMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_amplitudeMode.Location = new System.Drawing.Point(124, 73);
            this.cb_amplitudeMode.Name = "cb_amplitudeMode";
            this.cb_amplitudeMode.Size = new System.Drawing.Size(115, 21);
            this.cb_amplitudeMode.TabIndex = 3;
            // 
            // lbl_amplitude
            // 
            this.lbl_amplitude.Location = new System.Drawing.Point(8, 103);
            this.lbl_amplitude.Name = "lbl_amplitude";
            this.lbl_amplitude.Size = new System.Drawing.Size(116, 20);
            this.lbl_amplitude.Text = "Amplitude";
            // 
            // nu_amplitude
            // 
            this.nu_amplitude.DecimalPlaces = 1;
            this.nu_amplitude.Location = new System.Drawing.Point(124, 101);
            this.nu_amplitude.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nu_amplitude.Name = "nu_amplitude";
            this.nu_amplitude.Size = new System.Drawing.Size(115, 20);
            this.nu_amplitude.TabIndex = 4;
            this.nu_amplitude.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // lbl_startFrequency
            // 
            this.lbl_startFrequency.Location = new System.Drawing.Point(8, 130);
            this.lbl_startFrequency.Name = "lbl_startFrequency";
            this.lbl_startFrequency.Size = new System.Drawing.Size(116, 20);
            this.lbl_startFrequency.Text = "Start frequency [Hz]";
            // 
            // nu_startFrequency
            // 
            this.nu_startFrequency.DecimalPlaces = 1;
            this.nu_startFrequency.Location = new System.Drawing.Point(124, 128);
            this.nu_startFrequency.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nu_startFrequency.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            this.nu_startFrequency.Name = "nu_startFrequency";
            this.nu_startFrequency.Size = new System.Drawing.Size(115, 20);
            this.nu_startFrequency.TabIndex = 5;
            this.nu_startFrequency.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // lbl_endFrequency
            // 
            this.lbl_endFrequency.Location = new System.Drawing.Point(8, 157);
            this.lbl_endFrequency.Name = "lbl_endFrequency";
            this.lbl_endFrequency.Size = new System.Drawing.Size(116, 20);
            this.lbl_endFrequency.Text = "End frequency [Hz]";
            // 
            // nu_endFrequency
            // 
            this.nu_endFrequency.DecimalPlaces = 1;
            this.nu_endFrequency.Location = new System.Drawing.Point(124, 155);
            this.nu_endFrequency.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nu_endFrequency.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            this.nu_endFrequency.Name = "nu_endFrequency";
            this.nu_endFrequency.Size = new System.Drawing.Size(115, 20);
            this.nu_endFrequency.TabIndex = 6;
            this.nu_endFrequency.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // lbl_points
            // 
            this.lbl_points.Location = new System.Drawing.Point(8, 184);
            this.lbl_points.Name = "lbl_points";
            this.lbl_points.Size = new System.Drawing.Size(116, 20);
            this.lbl_points.Text = "Frequencies";
            // 
            // nu_points
            // 
            this.nu_points.Location = new System.Drawing.Point(124, 182);
            this.nu_points.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.nu_points.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.nu_points.Name = "nu_points";
            this.nu_points.Size = new System.Drawing.Size(115, 20);
            this.nu_points.TabIndex = 7;
            this.nu_points.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // btn_configure
            // 
            this.btn_configure.Location = new System.Drawing.Point(12, 235);
            this.btn_configure.Name = "btn_configure";
            this.btn_configure.Size = new System.Drawing.Size(120, 25);
            this.btn_configure.TabIndex = 8;
            this.btn_configure.Text = "Configure";
            this.btn_configure.Click += new System.EventHandler(this.btn_configure_Click);
            // 
            // btn_run
            // 
            this.btn_run.Location = new System.Drawing.Point(142, 235);
            this.btn_run.Name = "btn_run";
            this.btn_run.Size = new System.Drawing.Size(120, 25);
            this.btn_run.TabIndex = 9;
            this.btn_run.Text = "Run";
            this.btn_run.Click += new System.EventHandler(this.btn_run_Click);
            // 
            // btn_abort
            // 
            this.btn_abort.Location = new System.Drawing.Point(12, 266);
            this.btn_abort.Name = "btn_abort";
            this.btn_abort.Size = new System.Drawing.Size(120, 25);
            this.btn_abort.TabIndex = 10;
            this.btn_abort.Text = "Abort";
            this.btn_abort.Click += new System.EventHandler(this.btn_abort_Click);
            // 
            // btn_result
            // 
            this.btn_result.Location = new System.Drawing.Point(142, 266);
            this.btn_result.Name = "btn_result";
            this.btn_result.Size = new System.Drawing.Size(120, 25);
            this.btn_result.TabIndex = 11;
            this.btn_result.Text = "Show result";
            this.btn_result.Click += new System.EventHandler(this.btn_result_Click);
            // 
            // lbl_state
            // 
            this.lbl_state.Location = new System.Drawing.Point(12, 300);
            this.lbl_state.Name = "lbl_state";
            this.lbl_state.Size = new System.Drawing.Size(250, 20);
            this.lbl_state.Text = "State:";
            // 
            // lbl_error
            // 
            this.lbl_error.ForeColor = System.Drawing.Color.DarkRed;
            this.lbl_error.Location = new System.Drawing.Point(12, 322);
            this.lbl_error.Name = "lbl_error";
            this.lbl_error.Size = new System.Drawing.Size(250, 40);
            // 
            // chart1
            // 
            this.chart1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chart1.BackColor = System.Drawing.Color.White;
            this.chart1.Location = new System.Drawing.Point(275, 12);
            this.chart1.Name = "chart1";
            this.chart1.Size = new System.Drawing.Size(420, 350);
            this.chart1.TabIndex = 12;
            // 
            // lv_result
            // 
            this.lv_result.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_result.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.ch_frequency, this.ch_magnitude, this.ch_phase });
            this.lv_result.FullRowSelect = true;
            this.lv_result.Location = new System.Drawing.Point(12, 370);
            this.lv_result.Name = "lv_result";
            this.lv_result.Size = new System.Drawing.Size(683, 150);
            this.lv_result.TabIndex = 13;
            this.lv_result.View = System.Windows.Forms.View.Details;
            // 
            // ch_frequency
            // 
            this.ch_frequency.Text = "Frequency [Hz]";
            this.ch_frequency.Width = 120;
            // 
            // ch_magnitude
            // 
            this.ch_magnitude.Text = "Magnitude [dB]";
            this.ch_magnitude.Width = 120;
            // 
            // ch_phase
            // 
            this.ch_phase.Text = "Phase [deg]";
            this.ch_phase.Width = 120;
            // 
            // FrequencyResponseMeasurementTool
            // 
            this.ClientSize = new System.Drawing.Size(707, 532);
            this.Controls.Add(this.gb_configuration);
            this.Controls.Add(this.btn_configure);
            this.Controls.Add(this.btn_run);
            this.Controls.Add(this.btn_abort);
            this.Controls.Add(this.btn_result);
            this.Controls.Add(this.lbl_state);
            this.Controls.Add(this.lbl_error);
            this.Controls.Add(this.chart1);
            this.Controls.Add(this.lv_result);
            this.Name = "FrequencyResponseMeasurementTool";
            this.Text = "Frequency Response Measurement";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrequencyResponseMeasurementTool_FormClosing);
            this.gb_configuration.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nu_amplitude)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_startFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_endFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_points)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gb_configuration;
        private System.Windows.Forms.Label lbl_mode;
        private System.Windows.Forms.ComboBox cb_mode;
        private System.Windows.Forms.Label lbl_excitation;
        private System.Windows.Forms.ComboBox cb_excitation;
        private System.Windows.Forms.Label lbl_amplitudeMode;
        private System.Windows.Forms.ComboBox cb_amplitudeMode;
        private System.Windows.Forms.Label lbl_amplitude;
        private System.Windows.Forms.NumericUpDown nu_amplitude;
        private System.Windows.Forms.Label lbl_startFrequency;
        private System.Windows.Forms.NumericUpDown nu_startFrequency;
        private System.Windows.Forms.Label lbl_endFrequency;
        private System.Windows.Forms.NumericUpDown nu_endFrequency;
        private System.Windows.Forms.Label lbl_points;
        private System.Windows.Forms.NumericUpDown nu_points;
        private System.Windows.Forms.Button btn_configure;
        private System.Windows.Forms.Button btn_run;
        private System.Windows.Forms.Button btn_abort;
        private System.Windows.Forms.Button btn_result;
        private System.Windows.Forms.Label lbl_state;
        private System.Windows.Forms.Label lbl_error;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private System.Windows.Forms.ListView lv_result;
        private System.Windows.Forms.ColumnHeader ch_frequency;
        private System.Windows.Forms.ColumnHeader ch_magnitude;
        private System.Windows.Forms.ColumnHeader ch_phase;
    }
}
