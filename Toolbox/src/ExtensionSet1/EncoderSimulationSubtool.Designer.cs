using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.GuideValueProviders;
using Dorrevia.Toolbox.ToolboxHelp;
using System;
using System.Windows.Forms;


namespace Dorrevia.Toolbox.ExtensionSet1
{
    public class EncoderSimulationSubtool : ExtensionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label lbl_cobId;
        private NumericUpDown nu_cobId;
        private TrackBar tb_simSpeed;
        private Label lbl_maxSpeed;
        private NumericUpDown nu_maxSpeed;
        private ComboBox cb_unit;
        private Button btn_pause;
        private Label lbl_currentSpeed;
        private Label lbl_currentPosition;
        private NumericUpDown nu_currentSpeed;
        private NumericUpDown nu_currentPosition;
        private PositionVis positionVis1;
        private CheckBox cb_transmit;
        private Label lblPosition;
        private Label lblSpeed;
        private EncoderSimulatorIsd410 m_encoderSimulator;

        public EncoderSimulationSubtool()
        {
            m_encoderSimulator = EncoderSimulatorIsd410.Instance;
            m_encoderSimulator.PositionUpdated += m_encoderSimulator_PositionUpdated;

            Dorrevia.Toolbox.BusinessLogic.BusManager.Instance.Disconnected += new Dorrevia.Toolbox.BusinessLogic.BusManager.NetworkDisconnectedEventHandler(Instance_Disconnected);

            InitializeComponent();

            cb_unit.SelectedIndex = 0;
            nu_cobId.Value = 64;

            this.FormClosing += (sender, e) =>
            {
                m_encoderSimulator.PositionUpdated -= m_encoderSimulator_PositionUpdated;
                Dorrevia.Toolbox.BusinessLogic.BusManager.Instance.Disconnected -= new Dorrevia.Toolbox.BusinessLogic.BusManager.NetworkDisconnectedEventHandler(Instance_Disconnected);
            };
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        protected override string HelpNamespace
        {
            get
            {
                return "Help\\Toolbox.chm";
            }
        }

        protected override string HelpKeyword
        {
            get
            {
                return "Encoder Simulation";
            }
        }

        void Instance_Disconnected(object sender, EventArgs e)
        {
            cb_transmit.Checked = false;
        }

        void m_encoderSimulator_PositionUpdated(object sender, double positionDeg, uint positionRaw)
        {
            BeginInvoke((MethodInvoker)delegate() { nu_currentPosition.Value = (decimal)positionDeg; });
        }

        private void nu_cobId_ValueChanged(object sender, EventArgs e)
        {
            m_encoderSimulator.CobId = (uint)nu_cobId.Value;
        }

        private void nu_maxSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (cb_unit.SelectedIndex == 0)
            {
                m_encoderSimulator.MaxSpeedMillihertz = (double)nu_maxSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 1)
            {
                m_encoderSimulator.MaxSpeedRps = (double)nu_maxSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 2)
            {
                m_encoderSimulator.MaxSpeedRpm = (double)nu_maxSpeed.Value;
            }

            tb_simSpeed.Maximum = (int)nu_maxSpeed.Value;
            tb_simSpeed.TickFrequency = tb_simSpeed.Maximum / 10;

            if (nu_currentSpeed.Value > nu_maxSpeed.Value)
            {
                nu_currentSpeed.Value = nu_maxSpeed.Value;
            }
            nu_currentSpeed.Maximum = nu_maxSpeed.Value;
        }

        private void cb_unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            double speed;

            switch (cb_unit.SelectedIndex)
            {
                case 0: //mH
                    nu_currentSpeed.DecimalPlaces = 0;
                    speed = m_encoderSimulator.CurrentSpeedMillihertz;
                    m_encoderSimulator.Unit = VelocityUnits.DegreesPerSecond;
                    nu_maxSpeed.Value = (decimal)m_encoderSimulator.MaxSpeedMillihertz;
                    nu_currentSpeed.Value = (decimal)speed;
                    break;
                case 1: //rps
                    nu_currentSpeed.DecimalPlaces = 3;
                    speed = m_encoderSimulator.CurrentSpeedRps;
                    m_encoderSimulator.Unit = VelocityUnits.Rps;
                    nu_maxSpeed.Value = (decimal)m_encoderSimulator.MaxSpeedRps;
                    nu_currentSpeed.Value = (decimal)speed;
                    break;
                case 2: //rpm
                    nu_currentSpeed.DecimalPlaces = 0;
                    speed = m_encoderSimulator.CurrentSpeedRpm;
                    m_encoderSimulator.Unit = VelocityUnits.Rpm;
                    nu_maxSpeed.Value = (decimal)m_encoderSimulator.MaxSpeedRpm;
                    nu_currentSpeed.Value = (decimal)speed;
                    break;
            }

            lblSpeed.Text = cb_unit.Text;
        }

        private void nu_currentSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (cb_unit.SelectedIndex == 0)
            {
                m_encoderSimulator.CurrentSpeedMillihertz = (double)nu_currentSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 1)
            {
                m_encoderSimulator.CurrentSpeedRps = (double)nu_currentSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 2)
            {
                m_encoderSimulator.CurrentSpeedRpm = (double)nu_currentSpeed.Value;
            }
            else
            {
                throw new Exception();
            }

            tb_simSpeed.Value = Math.Min((int)nu_currentSpeed.Value, (int)nu_maxSpeed.Value);
        }

        private void EncoderSimulationSubtool_Load(object sender, EventArgs e)
        {
            nu_maxSpeed.Value = 1000;
            nu_currentSpeed.Value = 100;
        }

        private void nu_currentPosition_ValueChanged(object sender, EventArgs e)
        {
            positionVis1.Position = (double)nu_currentPosition.Value;
        }

        private void EncoderSimulationSubtool_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_encoderSimulator.Stop();
        }

        private void btn_pause_Click(object sender, EventArgs e)
        {
            bool pause = !m_encoderSimulator.Pause;
            m_encoderSimulator.Pause = pause;

            if (pause)
            {
                btn_pause.Text = "Resume movement";
            }
            else
            {
                btn_pause.Text = "Pause movement";
            }
        }

        private void tb_simSpeed_MouseUp(object sender, MouseEventArgs e)
        {
            nu_currentSpeed.Value = tb_simSpeed.Value;
        }

        private void cb_transmit_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_transmit.Checked)
            {
                bool transmitStarted = m_encoderSimulator.Start();

                if (transmitStarted)
                {
                    btn_pause.Enabled = true;
                }
                else
                {
                    cb_transmit.Checked = false;
                }
            }
            else
            {
                m_encoderSimulator.Stop();
                btn_pause.Enabled = false;
            }
        }

        public override InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState();
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return typeof(EncoderSimulationSubtool).AssemblyQualifiedName;
        }

        #region Windows Form Designer generated code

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

        private void InitializeComponent()
        {
            this.lbl_cobId = new System.Windows.Forms.Label();
            this.nu_cobId = new System.Windows.Forms.NumericUpDown();
            this.tb_simSpeed = new System.Windows.Forms.TrackBar();
            this.lbl_maxSpeed = new System.Windows.Forms.Label();
            this.nu_maxSpeed = new System.Windows.Forms.NumericUpDown();
            this.cb_unit = new System.Windows.Forms.ComboBox();
            this.btn_pause = new System.Windows.Forms.Button();
            this.lbl_currentSpeed = new System.Windows.Forms.Label();
            this.lbl_currentPosition = new System.Windows.Forms.Label();
            this.nu_currentSpeed = new System.Windows.Forms.NumericUpDown();
            this.nu_currentPosition = new System.Windows.Forms.NumericUpDown();
            this.positionVis1 = new Dorrevia.Toolbox.ExtensionSet1.PositionVis();
            this.cb_transmit = new System.Windows.Forms.CheckBox();
            this.lblPosition = new System.Windows.Forms.Label();
            this.lblSpeed = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nu_cobId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_simSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentPosition)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_cobId
            // 
            this.lbl_cobId.AutoSize = true;
            this.lbl_cobId.Location = new System.Drawing.Point(63, 9);
            this.lbl_cobId.Name = "lbl_cobId";
            this.lbl_cobId.Size = new System.Drawing.Size(126, 13);
            this.lbl_cobId.TabIndex = 0;
            this.lbl_cobId.Text = "COB-ID of message (hex)";
            // 
            // nu_cobId
            // 
            this.nu_cobId.Hexadecimal = true;
            this.nu_cobId.Location = new System.Drawing.Point(195, 7);
            this.nu_cobId.Name = "nu_cobId";
            this.nu_cobId.Size = new System.Drawing.Size(67, 20);
            this.nu_cobId.TabIndex = 1;
            this.nu_cobId.ValueChanged += new System.EventHandler(this.nu_cobId_ValueChanged);
            // 
            // tb_simSpeed
            // 
            this.tb_simSpeed.Location = new System.Drawing.Point(12, 7);
            this.tb_simSpeed.Name = "tb_simSpeed";
            this.tb_simSpeed.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.tb_simSpeed.Size = new System.Drawing.Size(45, 202);
            this.tb_simSpeed.TabIndex = 2;
            this.tb_simSpeed.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tb_simSpeed_MouseUp);
            // 
            // lbl_maxSpeed
            // 
            this.lbl_maxSpeed.AutoSize = true;
            this.lbl_maxSpeed.Location = new System.Drawing.Point(63, 33);
            this.lbl_maxSpeed.Name = "lbl_maxSpeed";
            this.lbl_maxSpeed.Size = new System.Drawing.Size(111, 13);
            this.lbl_maxSpeed.TabIndex = 3;
            this.lbl_maxSpeed.Text = "Max. simulation speed";
            // 
            // nu_maxSpeed
            // 
            this.nu_maxSpeed.Location = new System.Drawing.Point(63, 49);
            this.nu_maxSpeed.Maximum = new decimal(new int[] {
            32768,
            0,
            0,
            0});
            this.nu_maxSpeed.Name = "nu_maxSpeed";
            this.nu_maxSpeed.Size = new System.Drawing.Size(89, 20);
            this.nu_maxSpeed.TabIndex = 5;
            this.nu_maxSpeed.ValueChanged += new System.EventHandler(this.nu_maxSpeed_ValueChanged);
            // 
            // cb_unit
            // 
            this.cb_unit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_unit.FormattingEnabled = true;
            this.cb_unit.Items.AddRange(new object[] {
            "mHz",
            "rps",
            "rpm"});
            this.cb_unit.Location = new System.Drawing.Point(158, 48);
            this.cb_unit.Name = "cb_unit";
            this.cb_unit.Size = new System.Drawing.Size(67, 21);
            this.cb_unit.TabIndex = 6;
            this.cb_unit.SelectedIndexChanged += new System.EventHandler(this.cb_unit_SelectedIndexChanged);
            // 
            // btn_pause
            // 
            this.btn_pause.Enabled = false;
            this.btn_pause.Location = new System.Drawing.Point(63, 186);
            this.btn_pause.Name = "btn_pause";
            this.btn_pause.Size = new System.Drawing.Size(108, 23);
            this.btn_pause.TabIndex = 7;
            this.btn_pause.Text = "Pause movement";
            this.btn_pause.UseVisualStyleBackColor = true;
            this.btn_pause.Click += new System.EventHandler(this.btn_pause_Click);
            // 
            // lbl_currentSpeed
            // 
            this.lbl_currentSpeed.AutoSize = true;
            this.lbl_currentSpeed.Location = new System.Drawing.Point(63, 72);
            this.lbl_currentSpeed.Name = "lbl_currentSpeed";
            this.lbl_currentSpeed.Size = new System.Drawing.Size(73, 13);
            this.lbl_currentSpeed.TabIndex = 9;
            this.lbl_currentSpeed.Text = "Current speed";
            // 
            // lbl_currentPosition
            // 
            this.lbl_currentPosition.AutoSize = true;
            this.lbl_currentPosition.Location = new System.Drawing.Point(63, 111);
            this.lbl_currentPosition.Name = "lbl_currentPosition";
            this.lbl_currentPosition.Size = new System.Drawing.Size(80, 13);
            this.lbl_currentPosition.TabIndex = 10;
            this.lbl_currentPosition.Text = "Current position";
            // 
            // nu_currentSpeed
            // 
            this.nu_currentSpeed.Location = new System.Drawing.Point(63, 88);
            this.nu_currentSpeed.Maximum = new decimal(new int[] {
            32768,
            0,
            0,
            0});
            this.nu_currentSpeed.Name = "nu_currentSpeed";
            this.nu_currentSpeed.Size = new System.Drawing.Size(89, 20);
            this.nu_currentSpeed.TabIndex = 11;
            this.nu_currentSpeed.ValueChanged += new System.EventHandler(this.nu_currentSpeed_ValueChanged);
            // 
            // nu_currentPosition
            // 
            this.nu_currentPosition.DecimalPlaces = 3;
            this.nu_currentPosition.Location = new System.Drawing.Point(63, 127);
            this.nu_currentPosition.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nu_currentPosition.Name = "nu_currentPosition";
            this.nu_currentPosition.Size = new System.Drawing.Size(89, 20);
            this.nu_currentPosition.TabIndex = 12;
            this.nu_currentPosition.ValueChanged += new System.EventHandler(this.nu_currentPosition_ValueChanged);
            // 
            // positionVis1
            // 
            this.positionVis1.Location = new System.Drawing.Point(177, 47);
            this.positionVis1.Name = "positionVis1";
            this.positionVis1.Position = 0D;
            this.positionVis1.Size = new System.Drawing.Size(162, 162);
            this.positionVis1.TabIndex = 13;
            // 
            // cb_transmit
            // 
            this.cb_transmit.AutoSize = true;
            this.cb_transmit.Location = new System.Drawing.Point(63, 163);
            this.cb_transmit.Name = "cb_transmit";
            this.cb_transmit.Size = new System.Drawing.Size(116, 17);
            this.cb_transmit.TabIndex = 14;
            this.cb_transmit.Text = "Transmit messages";
            this.cb_transmit.UseVisualStyleBackColor = true;
            this.cb_transmit.CheckedChanged += new System.EventHandler(this.cb_transmit_CheckedChanged);
            // 
            // lblPosition
            // 
            this.lblPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPosition.Location = new System.Drawing.Point(154, 121);
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(67, 23);
            this.lblPosition.TabIndex = 15;
            this.lblPosition.Text = "°";
            // 
            // lblSpeed
            // 
            this.lblSpeed.Location = new System.Drawing.Point(154, 90);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new System.Drawing.Size(54, 23);
            this.lblSpeed.TabIndex = 16;
            // 
            // EncoderSimulationSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(342, 218);
            this.Controls.Add(this.lblSpeed);
            this.Controls.Add(this.cb_transmit);
            this.Controls.Add(this.nu_currentPosition);
            this.Controls.Add(this.nu_currentSpeed);
            this.Controls.Add(this.lbl_currentPosition);
            this.Controls.Add(this.lbl_currentSpeed);
            this.Controls.Add(this.btn_pause);
            this.Controls.Add(this.cb_unit);
            this.Controls.Add(this.nu_maxSpeed);
            this.Controls.Add(this.lbl_maxSpeed);
            this.Controls.Add(this.tb_simSpeed);
            this.Controls.Add(this.nu_cobId);
            this.Controls.Add(this.lbl_cobId);
            this.Controls.Add(this.positionVis1);
            this.Controls.Add(this.lblPosition);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "EncoderSimulationSubtool";
            this.Text = "Encoder Simulation";
            this.Load += new System.EventHandler(this.EncoderSimulationSubtool_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EncoderSimulationSubtool_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.nu_cobId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_simSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentPosition)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
