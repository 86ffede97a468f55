namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class DriveControlSubtool
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gb_state = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_driveState = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_driveMode = new System.Windows.Forms.TextBox();
            this.btn_enable = new System.Windows.Forms.Button();
            this.btn_switchOff = new System.Windows.Forms.Button();
            this.btn_resetError = new System.Windows.Forms.Button();
            this.cb_Halt = new System.Windows.Forms.CheckBox();
            this.gb_actual = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_actPos = new System.Windows.Forms.TextBox();
            this.lbl_actPosUnit = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_actVel = new System.Windows.Forms.TextBox();
            this.lbl_actVelUnit = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.tb_actTorque = new System.Windows.Forms.TextBox();
            this.gb_additional = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.nuPv = new System.Windows.Forms.NumericUpDown();
            this.lbl_pvRpm = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.nu_ProfileAcc = new System.Windows.Forms.NumericUpDown();
            this.lbl_ProfAccRpmSec = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.nu_profileDec = new System.Windows.Forms.NumericUpDown();
            this.lbl_ProfDecRpmSec = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.nuQSD = new System.Windows.Forms.NumericUpDown();
            this.lbl_QSDRpmSec = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.tb_haltOptCode = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.tb_posOptCode = new System.Windows.Forms.TextBox();
            this.btn_editPosOpt = new System.Windows.Forms.Button();
            this.cb_transferWithSetPoint = new System.Windows.Forms.CheckBox();
            this.btn_updateAdditionalParams = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tp_position = new System.Windows.Forms.TabPage();
            this.tp_velocity = new System.Windows.Forms.TabPage();
            this.tp_torque = new System.Windows.Forms.TabPage();
            this.tp_homing = new System.Windows.Forms.TabPage();
            this.tp_gear = new System.Windows.Forms.TabPage();
            this.tp_uf = new System.Windows.Forms.TabPage();
            this.tp_ctrlSet1 = new System.Windows.Forms.TabPage();
            this.tp_ctrlSet2 = new System.Windows.Forms.TabPage();
            this.tp_cam = new System.Windows.Forms.TabPage();
            this.rb_absMotion = new System.Windows.Forms.RadioButton();
            this.rb_relMotion = new System.Windows.Forms.RadioButton();
            this.rb_revMotion = new System.Windows.Forms.RadioButton();
            this.label12 = new System.Windows.Forms.Label();
            this.nuDeg = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.nuDeg2 = new System.Windows.Forms.NumericUpDown();
            this.btn_SetSetPt = new System.Windows.Forms.Button();
            this.tb_tgtVelocity = new System.Windows.Forms.TrackBar();
            this.label15 = new System.Windows.Forms.Label();
            this.nu_tgtVelocity = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.nu_maxVelocitySpeed = new System.Windows.Forms.NumericUpDown();
            this.btn_velocityModeTransferSetPoint = new System.Windows.Forms.Button();
            this.tb_tgtTorque = new System.Windows.Forms.TrackBar();
            this.label17 = new System.Windows.Forms.Label();
            this.nu_tgtTorque = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.nu_torqueSlope = new System.Windows.Forms.NumericUpDown();
            this.label19 = new System.Windows.Forms.Label();
            this.nu_maxTorqueSpeed = new System.Windows.Forms.NumericUpDown();
            this.lbl_torqueMaxSpeedUnit = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.nu_appTorqueLimit = new System.Windows.Forms.NumericUpDown();
            this.btn_torqueModeTransferSetPoint = new System.Windows.Forms.Button();
            this.homingModeControl = new Dorrevia.Toolbox.ExtensionSet500.HomingModeControl();
            this.label21 = new System.Windows.Forms.Label();
            this.nu_gearRatioNum = new System.Windows.Forms.NumericUpDown();
            this.label22 = new System.Windows.Forms.Label();
            this.nu_gearRatioDenom = new System.Windows.Forms.NumericUpDown();
            this.lbl_gearRatio = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.nu_masterStartDistance = new System.Windows.Forms.NumericUpDown();
            this.label24 = new System.Windows.Forms.Label();
            this.cb_syncMode = new System.Windows.Forms.ComboBox();
            this.label25 = new System.Windows.Forms.Label();
            this.nu_masterSyncPos = new System.Windows.Forms.NumericUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.cb_syncDirection = new System.Windows.Forms.ComboBox();
            this.label27 = new System.Windows.Forms.Label();
            this.nu_slaveSyncPos = new System.Windows.Forms.NumericUpDown();
            this.btn_startUpdateGearMode = new System.Windows.Forms.Button();
            this.label28 = new System.Windows.Forms.Label();
            this.nu_ZeroPointVoltage = new System.Windows.Forms.NumericUpDown();
            this.label29 = new System.Windows.Forms.Label();
            this.nu_VoltageNominalSpeed = new System.Windows.Forms.NumericUpDown();
            this.label30 = new System.Windows.Forms.Label();
            this.nu_TorqueStabilizerGain = new System.Windows.Forms.NumericUpDown();
            this.label31 = new System.Windows.Forms.Label();
            this.nu_TorqueStabilizerFreq = new System.Windows.Forms.NumericUpDown();
            this.btn_UfModeTransferParams = new System.Windows.Forms.Button();
            this.btn_UfMode_CalcDefaultValues = new System.Windows.Forms.Button();
            this.btn_UfModeSaveParams = new System.Windows.Forms.Button();
            this.label32 = new System.Windows.Forms.Label();
            this.nu_velProp1 = new System.Windows.Forms.NumericUpDown();
            this.label33 = new System.Windows.Forms.Label();
            this.nu_velInt1 = new System.Windows.Forms.NumericUpDown();
            this.label34 = new System.Windows.Forms.Label();
            this.nu_velIn1 = new System.Windows.Forms.NumericUpDown();
            this.label35 = new System.Windows.Forms.Label();
            this.nu_velDer1 = new System.Windows.Forms.NumericUpDown();
            this.label36 = new System.Windows.Forms.Label();
            this.nu_posProp1 = new System.Windows.Forms.NumericUpDown();
            this.label37 = new System.Windows.Forms.Label();
            this.nu_posDer1 = new System.Windows.Forms.NumericUpDown();
            this.label38 = new System.Windows.Forms.Label();
            this.nu_posInt1 = new System.Windows.Forms.NumericUpDown();
            this.label39 = new System.Windows.Forms.Label();
            this.nu_posFeedForw1 = new System.Windows.Forms.NumericUpDown();
            this.cB_ctrlSet1 = new System.Windows.Forms.CheckBox();
            this.btn_updateCtrlSet1 = new System.Windows.Forms.Button();
            this.label40 = new System.Windows.Forms.Label();
            this.nu_velProp2 = new System.Windows.Forms.NumericUpDown();
            this.label41 = new System.Windows.Forms.Label();
            this.nu_velInt2 = new System.Windows.Forms.NumericUpDown();
            this.label42 = new System.Windows.Forms.Label();
            this.nu_velIn2 = new System.Windows.Forms.NumericUpDown();
            this.label43 = new System.Windows.Forms.Label();
            this.nu_velDer2 = new System.Windows.Forms.NumericUpDown();
            this.label44 = new System.Windows.Forms.Label();
            this.nu_posProp2 = new System.Windows.Forms.NumericUpDown();
            this.label45 = new System.Windows.Forms.Label();
            this.nu_posDer2 = new System.Windows.Forms.NumericUpDown();
            this.label46 = new System.Windows.Forms.Label();
            this.nu_posInt2 = new System.Windows.Forms.NumericUpDown();
            this.label47 = new System.Windows.Forms.Label();
            this.nu_posFeedForw2 = new System.Windows.Forms.NumericUpDown();
            this.cB_ctrlSet2 = new System.Windows.Forms.CheckBox();
            this.btn_updateCtrlSet2 = new System.Windows.Forms.Button();
            this.label48 = new System.Windows.Forms.Label();
            this.cb_camActiveProfile = new System.Windows.Forms.ComboBox();
            this.btn_camChangeProfile = new System.Windows.Forms.Button();
            this.cb_camChangeImmediately = new System.Windows.Forms.CheckBox();
            this.label49 = new System.Windows.Forms.Label();
            this.cb_camCtrlParamSrc = new System.Windows.Forms.ComboBox();
            this.cb_camBlending = new System.Windows.Forms.CheckBox();
            this.nu_minBlendingDistance = new System.Windows.Forms.NumericUpDown();
            this.lbl_minBlendingDistanceUnit = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.nu_camMasterOffset = new System.Windows.Forms.NumericUpDown();
            this.label51 = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.nu_camSlaveOffset = new System.Windows.Forms.NumericUpDown();
            this.label53 = new System.Windows.Forms.Label();
            this.btn_camEnterMode = new System.Windows.Forms.Button();
            this.btn_camSetProfile = new System.Windows.Forms.Button();
            this.btn_camManageProfiles = new System.Windows.Forms.Button();
            this.label54 = new System.Windows.Forms.Label();
            this.cb_camCmd = new System.Windows.Forms.ComboBox();
            this.lbl_camCmdParam1 = new System.Windows.Forms.Label();
            this.cb_camCmdParam1 = new System.Windows.Forms.ComboBox();
            this.nu_camCmdParam1 = new System.Windows.Forms.NumericUpDown();
            this.lbl_camCmdParam2 = new System.Windows.Forms.Label();
            this.nu_camCmdParam2 = new System.Windows.Forms.NumericUpDown();
            this.btn_camSendCmd = new System.Windows.Forms.Button();
            this.tb_status = new System.Windows.Forms.TextBox();
            this.gb_state.SuspendLayout();
            this.gb_actual.SuspendLayout();
            this.gb_additional.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tp_position.SuspendLayout();
            this.tp_velocity.SuspendLayout();
            this.tp_torque.SuspendLayout();
            this.tp_homing.SuspendLayout();
            this.tp_gear.SuspendLayout();
            this.tp_uf.SuspendLayout();
            this.tp_ctrlSet1.SuspendLayout();
            this.tp_ctrlSet2.SuspendLayout();
            this.tp_cam.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuPv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_ProfileAcc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_profileDec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuQSD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuDeg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuDeg2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_tgtVelocity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_tgtVelocity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxVelocitySpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_tgtTorque)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_tgtTorque)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_torqueSlope)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxTorqueSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_appTorqueLimit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_gearRatioNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_gearRatioDenom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterStartDistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterSyncPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_slaveSyncPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_ZeroPointVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_VoltageNominalSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_TorqueStabilizerGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_TorqueStabilizerFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velProp1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velInt1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velIn1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velDer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posProp1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posDer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posInt1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posFeedForw1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velProp2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velInt2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velIn2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velDer2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posProp2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posDer2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posInt2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posFeedForw2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_minBlendingDistance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camMasterOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camSlaveOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camCmdParam1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camCmdParam2)).BeginInit();
            this.SuspendLayout();
            // 
            // gb_state
            // 
            this.gb_state.Controls.Add(this.label1);
            this.gb_state.Controls.Add(this.tb_driveState);
            this.gb_state.Controls.Add(this.label2);
            this.gb_state.Controls.Add(this.tb_driveMode);
            this.gb_state.Controls.Add(this.btn_enable);
            this.gb_state.Controls.Add(this.btn_switchOff);
            this.gb_state.Controls.Add(this.btn_resetError);
            this.gb_state.Controls.Add(this.cb_Halt);
            this.gb_state.Text = "Drive state";
            this.gb_state.TabStop = false;
            this.gb_state.Location = new System.Drawing.Point(12, 12);
            this.gb_state.Name = "gb_state";
            this.gb_state.Size = new System.Drawing.Size(332, 110);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Text = "State:";
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            // 
            // tb_driveState
            // 
            this.tb_driveState.ReadOnly = true;
            this.tb_driveState.Location = new System.Drawing.Point(60, 19);
            this.tb_driveState.Name = "tb_driveState";
            this.tb_driveState.Size = new System.Drawing.Size(160, 20);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Text = "Mode:";
            this.label2.Location = new System.Drawing.Point(6, 48);
            this.label2.Name = "label2";
            // 
            // tb_driveMode
            // 
            this.tb_driveMode.ReadOnly = true;
            this.tb_driveMode.Location = new System.Drawing.Point(60, 45);
            this.tb_driveMode.Name = "tb_driveMode";
            this.tb_driveMode.Size = new System.Drawing.Size(160, 20);
            // 
            // btn_enable
            // 
            this.btn_enable.Text = "Enable";
            this.btn_enable.UseVisualStyleBackColor = true;
            this.btn_enable.Location = new System.Drawing.Point(6, 74);
            this.btn_enable.Name = "btn_enable";
            this.btn_enable.Size = new System.Drawing.Size(100, 28);
            this.btn_enable.Click += new System.EventHandler(this.btn_enable_Click);
            // 
            // btn_switchOff
            // 
            this.btn_switchOff.Text = "Switch off";
            this.btn_switchOff.UseVisualStyleBackColor = true;
            this.btn_switchOff.Location = new System.Drawing.Point(114, 74);
            this.btn_switchOff.Name = "btn_switchOff";
            this.btn_switchOff.Size = new System.Drawing.Size(100, 28);
            this.btn_switchOff.Click += new System.EventHandler(this.btn_switchOff_Click);
            // 
            // btn_resetError
            // 
            this.btn_resetError.Text = "Reset error";
            this.btn_resetError.UseVisualStyleBackColor = true;
            this.btn_resetError.Location = new System.Drawing.Point(222, 74);
            this.btn_resetError.Name = "btn_resetError";
            this.btn_resetError.Size = new System.Drawing.Size(100, 28);
            this.btn_resetError.Click += new System.EventHandler(this.btn_resetError_Click);
            // 
            // cb_Halt
            // 
            this.cb_Halt.Appearance = System.Windows.Forms.Appearance.Button;
            this.cb_Halt.Text = "Halt";
            this.cb_Halt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cb_Halt.UseVisualStyleBackColor = true;
            this.cb_Halt.Location = new System.Drawing.Point(230, 17);
            this.cb_Halt.Name = "cb_Halt";
            this.cb_Halt.Size = new System.Drawing.Size(92, 48);
            this.cb_Halt.CheckedChanged += new System.EventHandler(this.cb_Halt_CheckedChanged);
            // 
            // gb_actual
            // 
            this.gb_actual.Controls.Add(this.label3);
            this.gb_actual.Controls.Add(this.tb_actPos);
            this.gb_actual.Controls.Add(this.lbl_actPosUnit);
            this.gb_actual.Controls.Add(this.label4);
            this.gb_actual.Controls.Add(this.tb_actVel);
            this.gb_actual.Controls.Add(this.lbl_actVelUnit);
            this.gb_actual.Controls.Add(this.label5);
            this.gb_actual.Controls.Add(this.tb_actTorque);
            this.gb_actual.Text = "Actual values";
            this.gb_actual.TabStop = false;
            this.gb_actual.Location = new System.Drawing.Point(12, 128);
            this.gb_actual.Name = "gb_actual";
            this.gb_actual.Size = new System.Drawing.Size(332, 100);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Text = "Position:";
            this.label3.Location = new System.Drawing.Point(6, 22);
            this.label3.Name = "label3";
            // 
            // tb_actPos
            // 
            this.tb_actPos.ReadOnly = true;
            this.tb_actPos.Location = new System.Drawing.Point(80, 19);
            this.tb_actPos.Name = "tb_actPos";
            this.tb_actPos.Size = new System.Drawing.Size(150, 20);
            // 
            // lbl_actPosUnit
            // 
            this.lbl_actPosUnit.AutoSize = true;
            this.lbl_actPosUnit.Text = "deg";
            this.lbl_actPosUnit.Location = new System.Drawing.Point(236, 22);
            this.lbl_actPosUnit.Name = "lbl_actPosUnit";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Text = "Velocity:";
            this.label4.Location = new System.Drawing.Point(6, 48);
            this.label4.Name = "label4";
            // 
            // tb_actVel
            // 
            this.tb_actVel.ReadOnly = true;
            this.tb_actVel.Location = new System.Drawing.Point(80, 45);
            this.tb_actVel.Name = "tb_actVel";
            this.tb_actVel.Size = new System.Drawing.Size(150, 20);
            // 
            // lbl_actVelUnit
            // 
            this.lbl_actVelUnit.AutoSize = true;
            this.lbl_actVelUnit.Text = "rpm";
            this.lbl_actVelUnit.Location = new System.Drawing.Point(236, 48);
            this.lbl_actVelUnit.Name = "lbl_actVelUnit";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Text = "Torque:";
            this.label5.Location = new System.Drawing.Point(6, 74);
            this.label5.Name = "label5";
            // 
            // tb_actTorque
            // 
            this.tb_actTorque.ReadOnly = true;
            this.tb_actTorque.Location = new System.Drawing.Point(80, 71);
            this.tb_actTorque.Name = "tb_actTorque";
            this.tb_actTorque.Size = new System.Drawing.Size(150, 20);
            // 
            // gb_additional
            // 
            this.gb_additional.Controls.Add(this.label6);
            this.gb_additional.Controls.Add(this.nuPv);
            this.gb_additional.Controls.Add(this.lbl_pvRpm);
            this.gb_additional.Controls.Add(this.label7);
            this.gb_additional.Controls.Add(this.nu_ProfileAcc);
            this.gb_additional.Controls.Add(this.lbl_ProfAccRpmSec);
            this.gb_additional.Controls.Add(this.label8);
            this.gb_additional.Controls.Add(this.nu_profileDec);
            this.gb_additional.Controls.Add(this.lbl_ProfDecRpmSec);
            this.gb_additional.Controls.Add(this.label9);
            this.gb_additional.Controls.Add(this.nuQSD);
            this.gb_additional.Controls.Add(this.lbl_QSDRpmSec);
            this.gb_additional.Controls.Add(this.label10);
            this.gb_additional.Controls.Add(this.tb_haltOptCode);
            this.gb_additional.Controls.Add(this.label11);
            this.gb_additional.Controls.Add(this.tb_posOptCode);
            this.gb_additional.Controls.Add(this.btn_editPosOpt);
            this.gb_additional.Controls.Add(this.cb_transferWithSetPoint);
            this.gb_additional.Controls.Add(this.btn_updateAdditionalParams);
            this.gb_additional.Text = "Additional parameters";
            this.gb_additional.TabStop = false;
            this.gb_additional.Location = new System.Drawing.Point(352, 12);
            this.gb_additional.Name = "gb_additional";
            this.gb_additional.Size = new System.Drawing.Size(300, 216);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Text = "Profile velocity:";
            this.label6.Location = new System.Drawing.Point(6, 22);
            this.label6.Name = "label6";
            // 
            // nuPv
            // 
            this.nuPv.DecimalPlaces = 2;
            this.nuPv.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nuPv.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nuPv.Location = new System.Drawing.Point(120, 19);
            this.nuPv.Name = "nuPv";
            this.nuPv.Size = new System.Drawing.Size(90, 20);
            // 
            // lbl_pvRpm
            // 
            this.lbl_pvRpm.AutoSize = true;
            this.lbl_pvRpm.Text = "rpm";
            this.lbl_pvRpm.Location = new System.Drawing.Point(216, 22);
            this.lbl_pvRpm.Name = "lbl_pvRpm";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Text = "Profile acceleration:";
            this.label7.Location = new System.Drawing.Point(6, 48);
            this.label7.Name = "label7";
            // 
            // nu_ProfileAcc
            // 
            this.nu_ProfileAcc.DecimalPlaces = 2;
            this.nu_ProfileAcc.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_ProfileAcc.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_ProfileAcc.Location = new System.Drawing.Point(120, 45);
            this.nu_ProfileAcc.Name = "nu_ProfileAcc";
            this.nu_ProfileAcc.Size = new System.Drawing.Size(90, 20);
            // 
            // lbl_ProfAccRpmSec
            // 
            this.lbl_ProfAccRpmSec.AutoSize = true;
            this.lbl_ProfAccRpmSec.Text = "rpm/s";
            this.lbl_ProfAccRpmSec.Location = new System.Drawing.Point(216, 48);
            this.lbl_ProfAccRpmSec.Name = "lbl_ProfAccRpmSec";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Text = "Profile deceleration:";
            this.label8.Location = new System.Drawing.Point(6, 74);
            this.label8.Name = "label8";
            // 
            // nu_profileDec
            // 
            this.nu_profileDec.DecimalPlaces = 2;
            this.nu_profileDec.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_profileDec.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_profileDec.Location = new System.Drawing.Point(120, 71);
            this.nu_profileDec.Name = "nu_profileDec";
            this.nu_profileDec.Size = new System.Drawing.Size(90, 20);
            // 
            // lbl_ProfDecRpmSec
            // 
            this.lbl_ProfDecRpmSec.AutoSize = true;
            this.lbl_ProfDecRpmSec.Text = "rpm/s";
            this.lbl_ProfDecRpmSec.Location = new System.Drawing.Point(216, 74);
            this.lbl_ProfDecRpmSec.Name = "lbl_ProfDecRpmSec";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Text = "Quick stop decel.:";
            this.label9.Location = new System.Drawing.Point(6, 100);
            this.label9.Name = "label9";
            // 
            // nuQSD
            // 
            this.nuQSD.DecimalPlaces = 2;
            this.nuQSD.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nuQSD.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nuQSD.Location = new System.Drawing.Point(120, 97);
            this.nuQSD.Name = "nuQSD";
            this.nuQSD.Size = new System.Drawing.Size(90, 20);
            // 
            // lbl_QSDRpmSec
            // 
            this.lbl_QSDRpmSec.AutoSize = true;
            this.lbl_QSDRpmSec.Text = "rpm/s";
            this.lbl_QSDRpmSec.Location = new System.Drawing.Point(216, 100);
            this.lbl_QSDRpmSec.Name = "lbl_QSDRpmSec";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Text = "Halt option:";
            this.label10.Location = new System.Drawing.Point(6, 126);
            this.label10.Name = "label10";
            // 
            // tb_haltOptCode
            // 
            this.tb_haltOptCode.ReadOnly = true;
            this.tb_haltOptCode.Location = new System.Drawing.Point(120, 123);
            this.tb_haltOptCode.Name = "tb_haltOptCode";
            this.tb_haltOptCode.Size = new System.Drawing.Size(170, 20);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Text = "Positioning options:";
            this.label11.Location = new System.Drawing.Point(6, 152);
            this.label11.Name = "label11";
            // 
            // tb_posOptCode
            // 
            this.tb_posOptCode.ReadOnly = true;
            this.tb_posOptCode.Location = new System.Drawing.Point(120, 149);
            this.tb_posOptCode.Name = "tb_posOptCode";
            this.tb_posOptCode.Size = new System.Drawing.Size(90, 20);
            // 
            // btn_editPosOpt
            // 
            this.btn_editPosOpt.Text = "Edit...";
            this.btn_editPosOpt.UseVisualStyleBackColor = true;
            this.btn_editPosOpt.Location = new System.Drawing.Point(216, 147);
            this.btn_editPosOpt.Name = "btn_editPosOpt";
            this.btn_editPosOpt.Size = new System.Drawing.Size(74, 23);
            this.btn_editPosOpt.Click += new System.EventHandler(this.btn_editPosOpt_Click);
            // 
            // cb_transferWithSetPoint
            // 
            this.cb_transferWithSetPoint.Text = "Transfer with set point";
            this.cb_transferWithSetPoint.UseVisualStyleBackColor = true;
            this.cb_transferWithSetPoint.Location = new System.Drawing.Point(6, 180);
            this.cb_transferWithSetPoint.Name = "cb_transferWithSetPoint";
            this.cb_transferWithSetPoint.Size = new System.Drawing.Size(150, 24);
            // 
            // btn_updateAdditionalParams
            // 
            this.btn_updateAdditionalParams.Text = "Update parameters";
            this.btn_updateAdditionalParams.UseVisualStyleBackColor = true;
            this.btn_updateAdditionalParams.Location = new System.Drawing.Point(170, 178);
            this.btn_updateAdditionalParams.Name = "btn_updateAdditionalParams";
            this.btn_updateAdditionalParams.Size = new System.Drawing.Size(120, 28);
            this.btn_updateAdditionalParams.Click += new System.EventHandler(this.btn_updateAdditionalParams_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tp_position);
            this.tabControl1.Controls.Add(this.tp_velocity);
            this.tabControl1.Controls.Add(this.tp_torque);
            this.tabControl1.Controls.Add(this.tp_homing);
            this.tabControl1.Controls.Add(this.tp_gear);
            this.tabControl1.Controls.Add(this.tp_uf);
            this.tabControl1.Controls.Add(this.tp_ctrlSet1);
            this.tabControl1.Controls.Add(this.tp_ctrlSet2);
            this.tabControl1.Controls.Add(this.tp_cam);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Location = new System.Drawing.Point(12, 234);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(332, 186);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tp_position
            // 
            this.tp_position.Controls.Add(this.rb_absMotion);
            this.tp_position.Controls.Add(this.rb_relMotion);
            this.tp_position.Controls.Add(this.rb_revMotion);
            this.tp_position.Controls.Add(this.label12);
            this.tp_position.Controls.Add(this.nuDeg);
            this.tp_position.Controls.Add(this.label13);
            this.tp_position.Controls.Add(this.label14);
            this.tp_position.Controls.Add(this.nuDeg2);
            this.tp_position.Controls.Add(this.btn_SetSetPt);
            this.tp_position.Padding = new System.Windows.Forms.Padding(3);
            this.tp_position.Text = "Position";
            this.tp_position.UseVisualStyleBackColor = true;
            this.tp_position.Location = new System.Drawing.Point(4, 22);
            this.tp_position.Name = "tp_position";
            this.tp_position.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_velocity
            // 
            this.tp_velocity.Controls.Add(this.tb_tgtVelocity);
            this.tp_velocity.Controls.Add(this.label15);
            this.tp_velocity.Controls.Add(this.nu_tgtVelocity);
            this.tp_velocity.Controls.Add(this.label16);
            this.tp_velocity.Controls.Add(this.nu_maxVelocitySpeed);
            this.tp_velocity.Controls.Add(this.btn_velocityModeTransferSetPoint);
            this.tp_velocity.Padding = new System.Windows.Forms.Padding(3);
            this.tp_velocity.Text = "Velocity";
            this.tp_velocity.UseVisualStyleBackColor = true;
            this.tp_velocity.Location = new System.Drawing.Point(4, 22);
            this.tp_velocity.Name = "tp_velocity";
            this.tp_velocity.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_torque
            // 
            this.tp_torque.Controls.Add(this.tb_tgtTorque);
            this.tp_torque.Controls.Add(this.label17);
            this.tp_torque.Controls.Add(this.nu_tgtTorque);
            this.tp_torque.Controls.Add(this.label18);
            this.tp_torque.Controls.Add(this.nu_torqueSlope);
            this.tp_torque.Controls.Add(this.label19);
            this.tp_torque.Controls.Add(this.nu_maxTorqueSpeed);
            this.tp_torque.Controls.Add(this.lbl_torqueMaxSpeedUnit);
            this.tp_torque.Controls.Add(this.label20);
            this.tp_torque.Controls.Add(this.nu_appTorqueLimit);
            this.tp_torque.Controls.Add(this.btn_torqueModeTransferSetPoint);
            this.tp_torque.Padding = new System.Windows.Forms.Padding(3);
            this.tp_torque.Text = "Torque";
            this.tp_torque.UseVisualStyleBackColor = true;
            this.tp_torque.Location = new System.Drawing.Point(4, 22);
            this.tp_torque.Name = "tp_torque";
            this.tp_torque.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_homing
            // 
            this.tp_homing.Controls.Add(this.homingModeControl);
            this.tp_homing.Padding = new System.Windows.Forms.Padding(3);
            this.tp_homing.Text = "Homing";
            this.tp_homing.UseVisualStyleBackColor = true;
            this.tp_homing.Location = new System.Drawing.Point(4, 22);
            this.tp_homing.Name = "tp_homing";
            this.tp_homing.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_gear
            // 
            this.tp_gear.Controls.Add(this.label21);
            this.tp_gear.Controls.Add(this.nu_gearRatioNum);
            this.tp_gear.Controls.Add(this.label22);
            this.tp_gear.Controls.Add(this.nu_gearRatioDenom);
            this.tp_gear.Controls.Add(this.lbl_gearRatio);
            this.tp_gear.Controls.Add(this.label23);
            this.tp_gear.Controls.Add(this.nu_masterStartDistance);
            this.tp_gear.Controls.Add(this.label24);
            this.tp_gear.Controls.Add(this.cb_syncMode);
            this.tp_gear.Controls.Add(this.label25);
            this.tp_gear.Controls.Add(this.nu_masterSyncPos);
            this.tp_gear.Controls.Add(this.label26);
            this.tp_gear.Controls.Add(this.cb_syncDirection);
            this.tp_gear.Controls.Add(this.label27);
            this.tp_gear.Controls.Add(this.nu_slaveSyncPos);
            this.tp_gear.Controls.Add(this.btn_startUpdateGearMode);
            this.tp_gear.Padding = new System.Windows.Forms.Padding(3);
            this.tp_gear.Text = "Gear";
            this.tp_gear.UseVisualStyleBackColor = true;
            this.tp_gear.Location = new System.Drawing.Point(4, 22);
            this.tp_gear.Name = "tp_gear";
            this.tp_gear.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_uf
            // 
            this.tp_uf.Controls.Add(this.label28);
            this.tp_uf.Controls.Add(this.nu_ZeroPointVoltage);
            this.tp_uf.Controls.Add(this.label29);
            this.tp_uf.Controls.Add(this.nu_VoltageNominalSpeed);
            this.tp_uf.Controls.Add(this.label30);
            this.tp_uf.Controls.Add(this.nu_TorqueStabilizerGain);
            this.tp_uf.Controls.Add(this.label31);
            this.tp_uf.Controls.Add(this.nu_TorqueStabilizerFreq);
            this.tp_uf.Controls.Add(this.btn_UfModeTransferParams);
            this.tp_uf.Controls.Add(this.btn_UfMode_CalcDefaultValues);
            this.tp_uf.Controls.Add(this.btn_UfModeSaveParams);
            this.tp_uf.Padding = new System.Windows.Forms.Padding(3);
            this.tp_uf.Text = "U/f";
            this.tp_uf.UseVisualStyleBackColor = true;
            this.tp_uf.Location = new System.Drawing.Point(4, 22);
            this.tp_uf.Name = "tp_uf";
            this.tp_uf.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_ctrlSet1
            // 
            this.tp_ctrlSet1.Controls.Add(this.label32);
            this.tp_ctrlSet1.Controls.Add(this.nu_velProp1);
            this.tp_ctrlSet1.Controls.Add(this.label33);
            this.tp_ctrlSet1.Controls.Add(this.nu_velInt1);
            this.tp_ctrlSet1.Controls.Add(this.label34);
            this.tp_ctrlSet1.Controls.Add(this.nu_velIn1);
            this.tp_ctrlSet1.Controls.Add(this.label35);
            this.tp_ctrlSet1.Controls.Add(this.nu_velDer1);
            this.tp_ctrlSet1.Controls.Add(this.label36);
            this.tp_ctrlSet1.Controls.Add(this.nu_posProp1);
            this.tp_ctrlSet1.Controls.Add(this.label37);
            this.tp_ctrlSet1.Controls.Add(this.nu_posDer1);
            this.tp_ctrlSet1.Controls.Add(this.label38);
            this.tp_ctrlSet1.Controls.Add(this.nu_posInt1);
            this.tp_ctrlSet1.Controls.Add(this.label39);
            this.tp_ctrlSet1.Controls.Add(this.nu_posFeedForw1);
            this.tp_ctrlSet1.Controls.Add(this.cB_ctrlSet1);
            this.tp_ctrlSet1.Controls.Add(this.btn_updateCtrlSet1);
            this.tp_ctrlSet1.Padding = new System.Windows.Forms.Padding(3);
            this.tp_ctrlSet1.Text = "Control set 1";
            this.tp_ctrlSet1.UseVisualStyleBackColor = true;
            this.tp_ctrlSet1.Location = new System.Drawing.Point(4, 22);
            this.tp_ctrlSet1.Name = "tp_ctrlSet1";
            this.tp_ctrlSet1.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_ctrlSet2
            // 
            this.tp_ctrlSet2.Controls.Add(this.label40);
            this.tp_ctrlSet2.Controls.Add(this.nu_velProp2);
            this.tp_ctrlSet2.Controls.Add(this.label41);
            this.tp_ctrlSet2.Controls.Add(this.nu_velInt2);
            this.tp_ctrlSet2.Controls.Add(this.label42);
            this.tp_ctrlSet2.Controls.Add(this.nu_velIn2);
            this.tp_ctrlSet2.Controls.Add(this.label43);
            this.tp_ctrlSet2.Controls.Add(this.nu_velDer2);
            this.tp_ctrlSet2.Controls.Add(this.label44);
            this.tp_ctrlSet2.Controls.Add(this.nu_posProp2);
            this.tp_ctrlSet2.Controls.Add(this.label45);
            this.tp_ctrlSet2.Controls.Add(this.nu_posDer2);
            this.tp_ctrlSet2.Controls.Add(this.label46);
            this.tp_ctrlSet2.Controls.Add(this.nu_posInt2);
            this.tp_ctrlSet2.Controls.Add(this.label47);
            this.tp_ctrlSet2.Controls.Add(this.nu_posFeedForw2);
            this.tp_ctrlSet2.Controls.Add(this.cB_ctrlSet2);
            this.tp_ctrlSet2.Controls.Add(this.btn_updateCtrlSet2);
            this.tp_ctrlSet2.Padding = new System.Windows.Forms.Padding(3);
            this.tp_ctrlSet2.Text = "Control set 2";
            this.tp_ctrlSet2.UseVisualStyleBackColor = true;
            this.tp_ctrlSet2.Location = new System.Drawing.Point(4, 22);
            this.tp_ctrlSet2.Name = "tp_ctrlSet2";
            this.tp_ctrlSet2.Size = new System.Drawing.Size(324, 160);
            // 
            // tp_cam
            // 
            this.tp_cam.Controls.Add(this.label48);
            this.tp_cam.Controls.Add(this.cb_camActiveProfile);
            this.tp_cam.Controls.Add(this.btn_camChangeProfile);
            this.tp_cam.Controls.Add(this.cb_camChangeImmediately);
            this.tp_cam.Controls.Add(this.label49);
            this.tp_cam.Controls.Add(this.cb_camCtrlParamSrc);
            this.tp_cam.Controls.Add(this.cb_camBlending);
            this.tp_cam.Controls.Add(this.nu_minBlendingDistance);
            this.tp_cam.Controls.Add(this.lbl_minBlendingDistanceUnit);
            this.tp_cam.Controls.Add(this.label50);
            this.tp_cam.Controls.Add(this.nu_camMasterOffset);
            this.tp_cam.Controls.Add(this.label51);
            this.tp_cam.Controls.Add(this.label52);
            this.tp_cam.Controls.Add(this.nu_camSlaveOffset);
            this.tp_cam.Controls.Add(this.label53);
            this.tp_cam.Controls.Add(this.btn_camEnterMode);
            this.tp_cam.Controls.Add(this.btn_camSetProfile);
            this.tp_cam.Controls.Add(this.btn_camManageProfiles);
            this.tp_cam.Controls.Add(this.label54);
            this.tp_cam.Controls.Add(this.cb_camCmd);
            this.tp_cam.Controls.Add(this.lbl_camCmdParam1);
            this.tp_cam.Controls.Add(this.cb_camCmdParam1);
            this.tp_cam.Controls.Add(this.nu_camCmdParam1);
            this.tp_cam.Controls.Add(this.lbl_camCmdParam2);
            this.tp_cam.Controls.Add(this.nu_camCmdParam2);
            this.tp_cam.Controls.Add(this.btn_camSendCmd);
            this.tp_cam.Controls.Add(this.tb_status);
            this.tp_cam.Padding = new System.Windows.Forms.Padding(3);
            this.tp_cam.Text = "CAM";
            this.tp_cam.UseVisualStyleBackColor = true;
            this.tp_cam.Location = new System.Drawing.Point(4, 22);
            this.tp_cam.Name = "tp_cam";
            this.tp_cam.Size = new System.Drawing.Size(324, 160);
            // 
            // rb_absMotion
            // 
            this.rb_absMotion.Checked = true;
            this.rb_absMotion.Text = "Absolute";
            this.rb_absMotion.UseVisualStyleBackColor = true;
            this.rb_absMotion.Location = new System.Drawing.Point(6, 6);
            this.rb_absMotion.Name = "rb_absMotion";
            this.rb_absMotion.Size = new System.Drawing.Size(80, 20);
            // 
            // rb_relMotion
            // 
            this.rb_relMotion.Text = "Relative";
            this.rb_relMotion.UseVisualStyleBackColor = true;
            this.rb_relMotion.Location = new System.Drawing.Point(92, 6);
            this.rb_relMotion.Name = "rb_relMotion";
            this.rb_relMotion.Size = new System.Drawing.Size(80, 20);
            // 
            // rb_revMotion
            // 
            this.rb_revMotion.Text = "Reverse (continuous)";
            this.rb_revMotion.UseVisualStyleBackColor = true;
            this.rb_revMotion.Location = new System.Drawing.Point(178, 6);
            this.rb_revMotion.Name = "rb_revMotion";
            this.rb_revMotion.Size = new System.Drawing.Size(130, 20);
            this.rb_revMotion.CheckedChanged += new System.EventHandler(this.tb_revMotion_CheckedChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Text = "Target position:";
            this.label12.Location = new System.Drawing.Point(6, 39);
            this.label12.Name = "label12";
            // 
            // nuDeg
            // 
            this.nuDeg.DecimalPlaces = 2;
            this.nuDeg.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
            this.nuDeg.Minimum = new decimal(new int[] { 360, 0, 0, -2147483648 });
            this.nuDeg.Location = new System.Drawing.Point(110, 36);
            this.nuDeg.Name = "nuDeg";
            this.nuDeg.Size = new System.Drawing.Size(90, 20);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Text = "deg";
            this.label13.Location = new System.Drawing.Point(206, 39);
            this.label13.Name = "label13";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Text = "Second position:";
            this.label14.Location = new System.Drawing.Point(6, 65);
            this.label14.Name = "label14";
            // 
            // nuDeg2
            // 
            this.nuDeg2.DecimalPlaces = 2;
            this.nuDeg2.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
            this.nuDeg2.Minimum = new decimal(new int[] { 360, 0, 0, -2147483648 });
            this.nuDeg2.Enabled = false;
            this.nuDeg2.Location = new System.Drawing.Point(110, 62);
            this.nuDeg2.Name = "nuDeg2";
            this.nuDeg2.Size = new System.Drawing.Size(90, 20);
            // 
            // btn_SetSetPt
            // 
            this.btn_SetSetPt.Text = "Transfer set point";
            this.btn_SetSetPt.UseVisualStyleBackColor = true;
            this.btn_SetSetPt.Location = new System.Drawing.Point(110, 96);
            this.btn_SetSetPt.Name = "btn_SetSetPt";
            this.btn_SetSetPt.Size = new System.Drawing.Size(140, 28);
            this.btn_SetSetPt.Click += new System.EventHandler(this.btn_SetSetPt_Click);
            // 
            // tb_tgtVelocity
            // 
            this.tb_tgtVelocity.Maximum = 1000;
            this.tb_tgtVelocity.TickFrequency = 100;
            this.tb_tgtVelocity.Location = new System.Drawing.Point(6, 6);
            this.tb_tgtVelocity.Name = "tb_tgtVelocity";
            this.tb_tgtVelocity.Size = new System.Drawing.Size(310, 45);
            this.tb_tgtVelocity.Value = 500;
            this.tb_tgtVelocity.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tb_tgtVelocity_MouseUp);
            this.tb_tgtVelocity.ValueChanged += new System.EventHandler(this.tb_tgtVelocity_ValueChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Text = "Target velocity:";
            this.label15.Location = new System.Drawing.Point(6, 61);
            this.label15.Name = "label15";
            // 
            // nu_tgtVelocity
            // 
            this.nu_tgtVelocity.DecimalPlaces = 2;
            this.nu_tgtVelocity.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_tgtVelocity.Minimum = new decimal(new int[] { 1000000, 0, 0, -2147483648 });
            this.nu_tgtVelocity.Location = new System.Drawing.Point(110, 58);
            this.nu_tgtVelocity.Name = "nu_tgtVelocity";
            this.nu_tgtVelocity.Size = new System.Drawing.Size(90, 20);
            this.nu_tgtVelocity.KeyUp += new System.Windows.Forms.KeyEventHandler(this.nu_tgtVelocity_KeyUp);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Text = "Max. motor speed:";
            this.label16.Location = new System.Drawing.Point(6, 87);
            this.label16.Name = "label16";
            // 
            // nu_maxVelocitySpeed
            // 
            this.nu_maxVelocitySpeed.DecimalPlaces = 2;
            this.nu_maxVelocitySpeed.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_maxVelocitySpeed.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_maxVelocitySpeed.Location = new System.Drawing.Point(110, 84);
            this.nu_maxVelocitySpeed.Name = "nu_maxVelocitySpeed";
            this.nu_maxVelocitySpeed.Size = new System.Drawing.Size(90, 20);
            // 
            // btn_velocityModeTransferSetPoint
            // 
            this.btn_velocityModeTransferSetPoint.Text = "Transfer set point";
            this.btn_velocityModeTransferSetPoint.UseVisualStyleBackColor = true;
            this.btn_velocityModeTransferSetPoint.Location = new System.Drawing.Point(110, 114);
            this.btn_velocityModeTransferSetPoint.Name = "btn_velocityModeTransferSetPoint";
            this.btn_velocityModeTransferSetPoint.Size = new System.Drawing.Size(140, 28);
            this.btn_velocityModeTransferSetPoint.Click += new System.EventHandler(this.btn_velocityModeTransferSetPoint_Click);
            // 
            // tb_tgtTorque
            // 
            this.tb_tgtTorque.Maximum = 200;
            this.tb_tgtTorque.TickFrequency = 20;
            this.tb_tgtTorque.Location = new System.Drawing.Point(6, 6);
            this.tb_tgtTorque.Name = "tb_tgtTorque";
            this.tb_tgtTorque.Size = new System.Drawing.Size(310, 45);
            this.tb_tgtTorque.Value = 100;
            this.tb_tgtTorque.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tb_tgtTorque_MouseUp);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Text = "Target torque:";
            this.label17.Location = new System.Drawing.Point(6, 53);
            this.label17.Name = "label17";
            // 
            // nu_tgtTorque
            // 
            this.nu_tgtTorque.DecimalPlaces = 3;
            this.nu_tgtTorque.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.nu_tgtTorque.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
            this.nu_tgtTorque.Location = new System.Drawing.Point(100, 50);
            this.nu_tgtTorque.Name = "nu_tgtTorque";
            this.nu_tgtTorque.Size = new System.Drawing.Size(70, 20);
            this.nu_tgtTorque.KeyUp += new System.Windows.Forms.KeyEventHandler(this.nu_tgtTorque_KeyUp);
            this.nu_tgtTorque.ValueChanged += new System.EventHandler(this.nu_tgtTorque_ValueChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Text = "Slope:";
            this.label18.Location = new System.Drawing.Point(176, 53);
            this.label18.Name = "label18";
            // 
            // nu_torqueSlope
            // 
            this.nu_torqueSlope.DecimalPlaces = 3;
            this.nu_torqueSlope.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_torqueSlope.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_torqueSlope.Location = new System.Drawing.Point(240, 50);
            this.nu_torqueSlope.Name = "nu_torqueSlope";
            this.nu_torqueSlope.Size = new System.Drawing.Size(76, 20);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Text = "Max. speed:";
            this.label19.Location = new System.Drawing.Point(6, 79);
            this.label19.Name = "label19";
            // 
            // nu_maxTorqueSpeed
            // 
            this.nu_maxTorqueSpeed.DecimalPlaces = 2;
            this.nu_maxTorqueSpeed.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_maxTorqueSpeed.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_maxTorqueSpeed.Location = new System.Drawing.Point(100, 76);
            this.nu_maxTorqueSpeed.Name = "nu_maxTorqueSpeed";
            this.nu_maxTorqueSpeed.Size = new System.Drawing.Size(70, 20);
            // 
            // lbl_torqueMaxSpeedUnit
            // 
            this.lbl_torqueMaxSpeedUnit.AutoSize = true;
            this.lbl_torqueMaxSpeedUnit.Text = "rpm";
            this.lbl_torqueMaxSpeedUnit.Location = new System.Drawing.Point(172, 79);
            this.lbl_torqueMaxSpeedUnit.Name = "lbl_torqueMaxSpeedUnit";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Text = "Torque limit:";
            this.label20.Location = new System.Drawing.Point(6, 105);
            this.label20.Name = "label20";
            // 
            // nu_appTorqueLimit
            // 
            this.nu_appTorqueLimit.DecimalPlaces = 3;
            this.nu_appTorqueLimit.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_appTorqueLimit.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_appTorqueLimit.Location = new System.Drawing.Point(100, 102);
            this.nu_appTorqueLimit.Name = "nu_appTorqueLimit";
            this.nu_appTorqueLimit.Size = new System.Drawing.Size(70, 20);
            // 
            // btn_torqueModeTransferSetPoint
            // 
            this.btn_torqueModeTransferSetPoint.Text = "Transfer set point";
            this.btn_torqueModeTransferSetPoint.UseVisualStyleBackColor = true;
            this.btn_torqueModeTransferSetPoint.Location = new System.Drawing.Point(176, 98);
            this.btn_torqueModeTransferSetPoint.Name = "btn_torqueModeTransferSetPoint";
            this.btn_torqueModeTransferSetPoint.Size = new System.Drawing.Size(140, 28);
            this.btn_torqueModeTransferSetPoint.Click += new System.EventHandler(this.btn_torqueModeTransferSetPoint_Click);
            // 
            // homingModeControl
            // 
            this.homingModeControl.Location = new System.Drawing.Point(3, 3);
            this.homingModeControl.Name = "homingModeControl";
            this.homingModeControl.Size = new System.Drawing.Size(318, 155);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Text = "Gear ratio:";
            this.label21.Location = new System.Drawing.Point(6, 9);
            this.label21.Name = "label21";
            // 
            // nu_gearRatioNum
            // 
            this.nu_gearRatioNum.DecimalPlaces = 0;
            this.nu_gearRatioNum.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nu_gearRatioNum.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.nu_gearRatioNum.Location = new System.Drawing.Point(80, 6);
            this.nu_gearRatioNum.Name = "nu_gearRatioNum";
            this.nu_gearRatioNum.Size = new System.Drawing.Size(60, 20);
            this.nu_gearRatioNum.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nu_gearRatioNum.ValueChanged += new System.EventHandler(this.nu_gearRatioNum_ValueChanged);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Text = "/";
            this.label22.Location = new System.Drawing.Point(144, 9);
            this.label22.Name = "label22";
            // 
            // nu_gearRatioDenom
            // 
            this.nu_gearRatioDenom.DecimalPlaces = 0;
            this.nu_gearRatioDenom.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nu_gearRatioDenom.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.nu_gearRatioDenom.Location = new System.Drawing.Point(156, 6);
            this.nu_gearRatioDenom.Name = "nu_gearRatioDenom";
            this.nu_gearRatioDenom.Size = new System.Drawing.Size(60, 20);
            this.nu_gearRatioDenom.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nu_gearRatioDenom.ValueChanged += new System.EventHandler(this.nu_gearRatioDenom_ValueChanged);
            // 
            // lbl_gearRatio
            // 
            this.lbl_gearRatio.AutoSize = true;
            this.lbl_gearRatio.Text = " = 1";
            this.lbl_gearRatio.Location = new System.Drawing.Point(220, 9);
            this.lbl_gearRatio.Name = "lbl_gearRatio";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Text = "Master start:";
            this.label23.Location = new System.Drawing.Point(6, 35);
            this.label23.Name = "label23";
            // 
            // nu_masterStartDistance
            // 
            this.nu_masterStartDistance.DecimalPlaces = 2;
            this.nu_masterStartDistance.Maximum = new decimal(new int[] { 359, 0, 0, 0 });
            this.nu_masterStartDistance.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_masterStartDistance.Location = new System.Drawing.Point(80, 32);
            this.nu_masterStartDistance.Name = "nu_masterStartDistance";
            this.nu_masterStartDistance.Size = new System.Drawing.Size(70, 20);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Text = "Sync mode:";
            this.label24.Location = new System.Drawing.Point(160, 35);
            this.label24.Name = "label24";
            // 
            // cb_syncMode
            // 
            this.cb_syncMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_syncMode.Items.AddRange(new object[] { "Mode 0", "Mode 1", "Mode 2", "Mode 3" });
            this.cb_syncMode.Location = new System.Drawing.Point(226, 32);
            this.cb_syncMode.Name = "cb_syncMode";
            this.cb_syncMode.Size = new System.Drawing.Size(90, 21);
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Text = "Master sync:";
            this.label25.Location = new System.Drawing.Point(6, 61);
            this.label25.Name = "label25";
            // 
            // nu_masterSyncPos
            // 
            this.nu_masterSyncPos.DecimalPlaces = 2;
            this.nu_masterSyncPos.Maximum = new decimal(new int[] { 359, 0, 0, 0 });
            this.nu_masterSyncPos.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_masterSyncPos.Location = new System.Drawing.Point(80, 58);
            this.nu_masterSyncPos.Name = "nu_masterSyncPos";
            this.nu_masterSyncPos.Size = new System.Drawing.Size(70, 20);
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Text = "Direction:";
            this.label26.Location = new System.Drawing.Point(160, 61);
            this.label26.Name = "label26";
            // 
            // cb_syncDirection
            // 
            this.cb_syncDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_syncDirection.Items.AddRange(new object[] { "Positive", "Negative" });
            this.cb_syncDirection.Location = new System.Drawing.Point(226, 58);
            this.cb_syncDirection.Name = "cb_syncDirection";
            this.cb_syncDirection.Size = new System.Drawing.Size(90, 21);
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Text = "Slave sync:";
            this.label27.Location = new System.Drawing.Point(6, 87);
            this.label27.Name = "label27";
            // 
            // nu_slaveSyncPos
            // 
            this.nu_slaveSyncPos.DecimalPlaces = 2;
            this.nu_slaveSyncPos.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_slaveSyncPos.Minimum = new decimal(new int[] { 1000000, 0, 0, -2147483648 });
            this.nu_slaveSyncPos.Location = new System.Drawing.Point(80, 84);
            this.nu_slaveSyncPos.Name = "nu_slaveSyncPos";
            this.nu_slaveSyncPos.Size = new System.Drawing.Size(70, 20);
            // 
            // btn_startUpdateGearMode
            // 
            this.btn_startUpdateGearMode.Text = "Start / update gear mode";
            this.btn_startUpdateGearMode.UseVisualStyleBackColor = true;
            this.btn_startUpdateGearMode.Location = new System.Drawing.Point(160, 110);
            this.btn_startUpdateGearMode.Name = "btn_startUpdateGearMode";
            this.btn_startUpdateGearMode.Size = new System.Drawing.Size(156, 28);
            this.btn_startUpdateGearMode.Click += new System.EventHandler(this.btn_startUpdateGearMode_Click);
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Text = "Zero point voltage:";
            this.label28.Location = new System.Drawing.Point(6, 9);
            this.label28.Name = "label28";
            // 
            // nu_ZeroPointVoltage
            // 
            this.nu_ZeroPointVoltage.DecimalPlaces = 2;
            this.nu_ZeroPointVoltage.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nu_ZeroPointVoltage.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_ZeroPointVoltage.Location = new System.Drawing.Point(150, 6);
            this.nu_ZeroPointVoltage.Name = "nu_ZeroPointVoltage";
            this.nu_ZeroPointVoltage.Size = new System.Drawing.Size(90, 20);
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Text = "Voltage at nominal speed:";
            this.label29.Location = new System.Drawing.Point(6, 35);
            this.label29.Name = "label29";
            // 
            // nu_VoltageNominalSpeed
            // 
            this.nu_VoltageNominalSpeed.DecimalPlaces = 2;
            this.nu_VoltageNominalSpeed.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nu_VoltageNominalSpeed.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_VoltageNominalSpeed.Location = new System.Drawing.Point(150, 32);
            this.nu_VoltageNominalSpeed.Name = "nu_VoltageNominalSpeed";
            this.nu_VoltageNominalSpeed.Size = new System.Drawing.Size(90, 20);
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Text = "Torque stabilizer gain:";
            this.label30.Location = new System.Drawing.Point(6, 61);
            this.label30.Name = "label30";
            // 
            // nu_TorqueStabilizerGain
            // 
            this.nu_TorqueStabilizerGain.DecimalPlaces = 2;
            this.nu_TorqueStabilizerGain.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nu_TorqueStabilizerGain.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_TorqueStabilizerGain.Location = new System.Drawing.Point(150, 58);
            this.nu_TorqueStabilizerGain.Name = "nu_TorqueStabilizerGain";
            this.nu_TorqueStabilizerGain.Size = new System.Drawing.Size(90, 20);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Text = "Torque stabilizer freq.:";
            this.label31.Location = new System.Drawing.Point(6, 87);
            this.label31.Name = "label31";
            // 
            // nu_TorqueStabilizerFreq
            // 
            this.nu_TorqueStabilizerFreq.DecimalPlaces = 2;
            this.nu_TorqueStabilizerFreq.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nu_TorqueStabilizerFreq.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_TorqueStabilizerFreq.Location = new System.Drawing.Point(150, 84);
            this.nu_TorqueStabilizerFreq.Name = "nu_TorqueStabilizerFreq";
            this.nu_TorqueStabilizerFreq.Size = new System.Drawing.Size(90, 20);
            // 
            // btn_UfModeTransferParams
            // 
            this.btn_UfModeTransferParams.Text = "Transfer";
            this.btn_UfModeTransferParams.UseVisualStyleBackColor = true;
            this.btn_UfModeTransferParams.Location = new System.Drawing.Point(6, 114);
            this.btn_UfModeTransferParams.Name = "btn_UfModeTransferParams";
            this.btn_UfModeTransferParams.Size = new System.Drawing.Size(100, 28);
            this.btn_UfModeTransferParams.Click += new System.EventHandler(this.btn_UfModeTransferParams_Click);
            // 
            // btn_UfMode_CalcDefaultValues
            // 
            this.btn_UfMode_CalcDefaultValues.Text = "Default values";
            this.btn_UfMode_CalcDefaultValues.UseVisualStyleBackColor = true;
            this.btn_UfMode_CalcDefaultValues.Location = new System.Drawing.Point(112, 114);
            this.btn_UfMode_CalcDefaultValues.Name = "btn_UfMode_CalcDefaultValues";
            this.btn_UfMode_CalcDefaultValues.Size = new System.Drawing.Size(100, 28);
            this.btn_UfMode_CalcDefaultValues.Click += new System.EventHandler(this.btn_UfMode_CalcDefaultValues_Click);
            // 
            // btn_UfModeSaveParams
            // 
            this.btn_UfModeSaveParams.Text = "Save";
            this.btn_UfModeSaveParams.UseVisualStyleBackColor = true;
            this.btn_UfModeSaveParams.Location = new System.Drawing.Point(218, 114);
            this.btn_UfModeSaveParams.Name = "btn_UfModeSaveParams";
            this.btn_UfModeSaveParams.Size = new System.Drawing.Size(100, 28);
            this.btn_UfModeSaveParams.Click += new System.EventHandler(this.btn_UfModeSaveParams_Click);
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Text = "Vel. P:";
            this.label32.Location = new System.Drawing.Point(6, 9);
            this.label32.Name = "label32";
            // 
            // nu_velProp1
            // 
            this.nu_velProp1.DecimalPlaces = 4;
            this.nu_velProp1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velProp1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velProp1.Location = new System.Drawing.Point(70, 6);
            this.nu_velProp1.Name = "nu_velProp1";
            this.nu_velProp1.Size = new System.Drawing.Size(84, 20);
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Text = "Vel. I:";
            this.label33.Location = new System.Drawing.Point(6, 35);
            this.label33.Name = "label33";
            // 
            // nu_velInt1
            // 
            this.nu_velInt1.DecimalPlaces = 4;
            this.nu_velInt1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velInt1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velInt1.Location = new System.Drawing.Point(70, 32);
            this.nu_velInt1.Name = "nu_velInt1";
            this.nu_velInt1.Size = new System.Drawing.Size(84, 20);
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Text = "Vel. filter:";
            this.label34.Location = new System.Drawing.Point(6, 61);
            this.label34.Name = "label34";
            // 
            // nu_velIn1
            // 
            this.nu_velIn1.DecimalPlaces = 4;
            this.nu_velIn1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velIn1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velIn1.Location = new System.Drawing.Point(70, 58);
            this.nu_velIn1.Name = "nu_velIn1";
            this.nu_velIn1.Size = new System.Drawing.Size(84, 20);
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Text = "Vel. D:";
            this.label35.Location = new System.Drawing.Point(6, 87);
            this.label35.Name = "label35";
            // 
            // nu_velDer1
            // 
            this.nu_velDer1.DecimalPlaces = 4;
            this.nu_velDer1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velDer1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velDer1.Location = new System.Drawing.Point(70, 84);
            this.nu_velDer1.Name = "nu_velDer1";
            this.nu_velDer1.Size = new System.Drawing.Size(84, 20);
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Text = "Pos. P:";
            this.label36.Location = new System.Drawing.Point(164, 9);
            this.label36.Name = "label36";
            // 
            // nu_posProp1
            // 
            this.nu_posProp1.DecimalPlaces = 4;
            this.nu_posProp1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posProp1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posProp1.Location = new System.Drawing.Point(224, 6);
            this.nu_posProp1.Name = "nu_posProp1";
            this.nu_posProp1.Size = new System.Drawing.Size(92, 20);
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Text = "Pos. D:";
            this.label37.Location = new System.Drawing.Point(164, 35);
            this.label37.Name = "label37";
            // 
            // nu_posDer1
            // 
            this.nu_posDer1.DecimalPlaces = 4;
            this.nu_posDer1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posDer1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posDer1.Location = new System.Drawing.Point(224, 32);
            this.nu_posDer1.Name = "nu_posDer1";
            this.nu_posDer1.Size = new System.Drawing.Size(92, 20);
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Text = "Pos. I:";
            this.label38.Location = new System.Drawing.Point(164, 61);
            this.label38.Name = "label38";
            // 
            // nu_posInt1
            // 
            this.nu_posInt1.DecimalPlaces = 4;
            this.nu_posInt1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posInt1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posInt1.Location = new System.Drawing.Point(224, 58);
            this.nu_posInt1.Name = "nu_posInt1";
            this.nu_posInt1.Size = new System.Drawing.Size(92, 20);
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Text = "Pos. FF:";
            this.label39.Location = new System.Drawing.Point(164, 87);
            this.label39.Name = "label39";
            // 
            // nu_posFeedForw1
            // 
            this.nu_posFeedForw1.DecimalPlaces = 4;
            this.nu_posFeedForw1.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posFeedForw1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posFeedForw1.Location = new System.Drawing.Point(224, 84);
            this.nu_posFeedForw1.Name = "nu_posFeedForw1";
            this.nu_posFeedForw1.Size = new System.Drawing.Size(92, 20);
            // 
            // cB_ctrlSet1
            // 
            this.cB_ctrlSet1.Appearance = System.Windows.Forms.Appearance.Button;
            this.cB_ctrlSet1.BackColor = System.Drawing.Color.DarkGray;
            this.cB_ctrlSet1.Text = "Inactive";
            this.cB_ctrlSet1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cB_ctrlSet1.UseVisualStyleBackColor = false;
            this.cB_ctrlSet1.Location = new System.Drawing.Point(6, 112);
            this.cB_ctrlSet1.Name = "cB_ctrlSet1";
            this.cB_ctrlSet1.Size = new System.Drawing.Size(120, 28);
            this.cB_ctrlSet1.CheckedChanged += new System.EventHandler(this.cB_ctrlSet1_CheckedChanged);
            // 
            // btn_updateCtrlSet1
            // 
            this.btn_updateCtrlSet1.Text = "Update parameters";
            this.btn_updateCtrlSet1.UseVisualStyleBackColor = true;
            this.btn_updateCtrlSet1.Location = new System.Drawing.Point(196, 112);
            this.btn_updateCtrlSet1.Name = "btn_updateCtrlSet1";
            this.btn_updateCtrlSet1.Size = new System.Drawing.Size(120, 28);
            this.btn_updateCtrlSet1.Click += new System.EventHandler(this.btn_updateCtrlSet1_Click);
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Text = "Vel. P:";
            this.label40.Location = new System.Drawing.Point(6, 9);
            this.label40.Name = "label40";
            // 
            // nu_velProp2
            // 
            this.nu_velProp2.DecimalPlaces = 4;
            this.nu_velProp2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velProp2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velProp2.Location = new System.Drawing.Point(70, 6);
            this.nu_velProp2.Name = "nu_velProp2";
            this.nu_velProp2.Size = new System.Drawing.Size(84, 20);
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Text = "Vel. I:";
            this.label41.Location = new System.Drawing.Point(6, 35);
            this.label41.Name = "label41";
            // 
            // nu_velInt2
            // 
            this.nu_velInt2.DecimalPlaces = 4;
            this.nu_velInt2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velInt2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velInt2.Location = new System.Drawing.Point(70, 32);
            this.nu_velInt2.Name = "nu_velInt2";
            this.nu_velInt2.Size = new System.Drawing.Size(84, 20);
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Text = "Vel. filter:";
            this.label42.Location = new System.Drawing.Point(6, 61);
            this.label42.Name = "label42";
            // 
            // nu_velIn2
            // 
            this.nu_velIn2.DecimalPlaces = 4;
            this.nu_velIn2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velIn2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velIn2.Location = new System.Drawing.Point(70, 58);
            this.nu_velIn2.Name = "nu_velIn2";
            this.nu_velIn2.Size = new System.Drawing.Size(84, 20);
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Text = "Vel. D:";
            this.label43.Location = new System.Drawing.Point(6, 87);
            this.label43.Name = "label43";
            // 
            // nu_velDer2
            // 
            this.nu_velDer2.DecimalPlaces = 4;
            this.nu_velDer2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_velDer2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_velDer2.Location = new System.Drawing.Point(70, 84);
            this.nu_velDer2.Name = "nu_velDer2";
            this.nu_velDer2.Size = new System.Drawing.Size(84, 20);
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Text = "Pos. P:";
            this.label44.Location = new System.Drawing.Point(164, 9);
            this.label44.Name = "label44";
            // 
            // nu_posProp2
            // 
            this.nu_posProp2.DecimalPlaces = 4;
            this.nu_posProp2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posProp2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posProp2.Location = new System.Drawing.Point(224, 6);
            this.nu_posProp2.Name = "nu_posProp2";
            this.nu_posProp2.Size = new System.Drawing.Size(92, 20);
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Text = "Pos. D:";
            this.label45.Location = new System.Drawing.Point(164, 35);
            this.label45.Name = "label45";
            // 
            // nu_posDer2
            // 
            this.nu_posDer2.DecimalPlaces = 4;
            this.nu_posDer2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posDer2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posDer2.Location = new System.Drawing.Point(224, 32);
            this.nu_posDer2.Name = "nu_posDer2";
            this.nu_posDer2.Size = new System.Drawing.Size(92, 20);
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Text = "Pos. I:";
            this.label46.Location = new System.Drawing.Point(164, 61);
            this.label46.Name = "label46";
            // 
            // nu_posInt2
            // 
            this.nu_posInt2.DecimalPlaces = 4;
            this.nu_posInt2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posInt2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posInt2.Location = new System.Drawing.Point(224, 58);
            this.nu_posInt2.Name = "nu_posInt2";
            this.nu_posInt2.Size = new System.Drawing.Size(92, 20);
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Text = "Pos. FF:";
            this.label47.Location = new System.Drawing.Point(164, 87);
            this.label47.Name = "label47";
            // 
            // nu_posFeedForw2
            // 
            this.nu_posFeedForw2.DecimalPlaces = 4;
            this.nu_posFeedForw2.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nu_posFeedForw2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_posFeedForw2.Location = new System.Drawing.Point(224, 84);
            this.nu_posFeedForw2.Name = "nu_posFeedForw2";
            this.nu_posFeedForw2.Size = new System.Drawing.Size(92, 20);
            // 
            // cB_ctrlSet2
            // 
            this.cB_ctrlSet2.Appearance = System.Windows.Forms.Appearance.Button;
            this.cB_ctrlSet2.BackColor = System.Drawing.Color.DarkGray;
            this.cB_ctrlSet2.Text = "Inactive";
            this.cB_ctrlSet2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cB_ctrlSet2.UseVisualStyleBackColor = false;
            this.cB_ctrlSet2.Location = new System.Drawing.Point(6, 112);
            this.cB_ctrlSet2.Name = "cB_ctrlSet2";
            this.cB_ctrlSet2.Size = new System.Drawing.Size(120, 28);
            this.cB_ctrlSet2.CheckedChanged += new System.EventHandler(this.cB_ctrlSet2_CheckedChanged);
            // 
            // btn_updateCtrlSet2
            // 
            this.btn_updateCtrlSet2.Text = "Update parameters";
            this.btn_updateCtrlSet2.UseVisualStyleBackColor = true;
            this.btn_updateCtrlSet2.Location = new System.Drawing.Point(196, 112);
            this.btn_updateCtrlSet2.Name = "btn_updateCtrlSet2";
            this.btn_updateCtrlSet2.Size = new System.Drawing.Size(120, 28);
            this.btn_updateCtrlSet2.Click += new System.EventHandler(this.btn_updateCtrlSet2_Click);
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Text = "Active profile:";
            this.label48.Location = new System.Drawing.Point(6, 9);
            this.label48.Name = "label48";
            // 
            // cb_camActiveProfile
            // 
            this.cb_camActiveProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_camActiveProfile.Location = new System.Drawing.Point(110, 6);
            this.cb_camActiveProfile.Name = "cb_camActiveProfile";
            this.cb_camActiveProfile.Size = new System.Drawing.Size(100, 21);
            // 
            // btn_camChangeProfile
            // 
            this.btn_camChangeProfile.Text = "Change profile";
            this.btn_camChangeProfile.UseVisualStyleBackColor = true;
            this.btn_camChangeProfile.Location = new System.Drawing.Point(216, 4);
            this.btn_camChangeProfile.Name = "btn_camChangeProfile";
            this.btn_camChangeProfile.Size = new System.Drawing.Size(100, 24);
            this.btn_camChangeProfile.Click += new System.EventHandler(this.btn_camChangeProfile_Click);
            // 
            // cb_camChangeImmediately
            // 
            this.cb_camChangeImmediately.Text = "Change immediately";
            this.cb_camChangeImmediately.UseVisualStyleBackColor = true;
            this.cb_camChangeImmediately.Location = new System.Drawing.Point(6, 32);
            this.cb_camChangeImmediately.Name = "cb_camChangeImmediately";
            this.cb_camChangeImmediately.Size = new System.Drawing.Size(140, 20);
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Text = "Control parameters:";
            this.label49.Location = new System.Drawing.Point(6, 59);
            this.label49.Name = "label49";
            // 
            // cb_camCtrlParamSrc
            // 
            this.cb_camCtrlParamSrc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_camCtrlParamSrc.Items.AddRange(new object[] { "Drive", "CAM profile" });
            this.cb_camCtrlParamSrc.Location = new System.Drawing.Point(110, 56);
            this.cb_camCtrlParamSrc.Name = "cb_camCtrlParamSrc";
            this.cb_camCtrlParamSrc.Size = new System.Drawing.Size(100, 21);
            // 
            // cb_camBlending
            // 
            this.cb_camBlending.Text = "Blending";
            this.cb_camBlending.UseVisualStyleBackColor = true;
            this.cb_camBlending.Location = new System.Drawing.Point(6, 82);
            this.cb_camBlending.Name = "cb_camBlending";
            this.cb_camBlending.Size = new System.Drawing.Size(100, 20);
            this.cb_camBlending.CheckedChanged += new System.EventHandler(this.cb_camBlending_CheckedChanged);
            // 
            // nu_minBlendingDistance
            // 
            this.nu_minBlendingDistance.DecimalPlaces = 4;
            this.nu_minBlendingDistance.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nu_minBlendingDistance.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_minBlendingDistance.Location = new System.Drawing.Point(110, 82);
            this.nu_minBlendingDistance.Name = "nu_minBlendingDistance";
            this.nu_minBlendingDistance.Size = new System.Drawing.Size(90, 20);
            // 
            // lbl_minBlendingDistanceUnit
            // 
            this.lbl_minBlendingDistanceUnit.AutoSize = true;
            this.lbl_minBlendingDistanceUnit.Text = "rev (min. distance)";
            this.lbl_minBlendingDistanceUnit.Location = new System.Drawing.Point(206, 85);
            this.lbl_minBlendingDistanceUnit.Name = "lbl_minBlendingDistanceUnit";
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Text = "Master offset:";
            this.label50.Location = new System.Drawing.Point(6, 111);
            this.label50.Name = "label50";
            // 
            // nu_camMasterOffset
            // 
            this.nu_camMasterOffset.DecimalPlaces = 4;
            this.nu_camMasterOffset.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nu_camMasterOffset.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.nu_camMasterOffset.Location = new System.Drawing.Point(110, 108);
            this.nu_camMasterOffset.Name = "nu_camMasterOffset";
            this.nu_camMasterOffset.Size = new System.Drawing.Size(90, 20);
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Text = "rev";
            this.label51.Location = new System.Drawing.Point(206, 111);
            this.label51.Name = "label51";
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Text = "Slave offset:";
            this.label52.Location = new System.Drawing.Point(6, 137);
            this.label52.Name = "label52";
            // 
            // nu_camSlaveOffset
            // 
            this.nu_camSlaveOffset.DecimalPlaces = 4;
            this.nu_camSlaveOffset.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nu_camSlaveOffset.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.nu_camSlaveOffset.Location = new System.Drawing.Point(110, 134);
            this.nu_camSlaveOffset.Name = "nu_camSlaveOffset";
            this.nu_camSlaveOffset.Size = new System.Drawing.Size(90, 20);
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Text = "rev";
            this.label53.Location = new System.Drawing.Point(206, 137);
            this.label53.Name = "label53";
            // 
            // btn_camEnterMode
            // 
            this.btn_camEnterMode.Text = "Enter CAM mode";
            this.btn_camEnterMode.UseVisualStyleBackColor = true;
            this.btn_camEnterMode.Location = new System.Drawing.Point(6, 160);
            this.btn_camEnterMode.Name = "btn_camEnterMode";
            this.btn_camEnterMode.Size = new System.Drawing.Size(100, 28);
            this.btn_camEnterMode.Click += new System.EventHandler(this.btn_camEnterMode_Click);
            // 
            // btn_camSetProfile
            // 
            this.btn_camSetProfile.Text = "Start profile";
            this.btn_camSetProfile.UseVisualStyleBackColor = true;
            this.btn_camSetProfile.Location = new System.Drawing.Point(112, 160);
            this.btn_camSetProfile.Name = "btn_camSetProfile";
            this.btn_camSetProfile.Size = new System.Drawing.Size(100, 28);
            this.btn_camSetProfile.Click += new System.EventHandler(this.btn_camSetProfile_Click);
            // 
            // btn_camManageProfiles
            // 
            this.btn_camManageProfiles.Text = "Manage profiles";
            this.btn_camManageProfiles.UseVisualStyleBackColor = true;
            this.btn_camManageProfiles.Location = new System.Drawing.Point(218, 160);
            this.btn_camManageProfiles.Name = "btn_camManageProfiles";
            this.btn_camManageProfiles.Size = new System.Drawing.Size(100, 28);
            this.btn_camManageProfiles.Click += new System.EventHandler(this.btn_camManageProfiles_Click);
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Text = "Command:";
            this.label54.Location = new System.Drawing.Point(6, 201);
            this.label54.Name = "label54";
            // 
            // cb_camCmd
            // 
            this.cb_camCmd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_camCmd.Location = new System.Drawing.Point(110, 198);
            this.cb_camCmd.Name = "cb_camCmd";
            this.cb_camCmd.Size = new System.Drawing.Size(206, 21);
            this.cb_camCmd.SelectedIndexChanged += new System.EventHandler(this.cb_camCmd_SelectedIndexChanged);
            // 
            // lbl_camCmdParam1
            // 
            this.lbl_camCmdParam1.AutoSize = true;
            this.lbl_camCmdParam1.Text = "";
            this.lbl_camCmdParam1.Location = new System.Drawing.Point(6, 227);
            this.lbl_camCmdParam1.Name = "lbl_camCmdParam1";
            // 
            // cb_camCmdParam1
            // 
            this.cb_camCmdParam1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_camCmdParam1.Visible = false;
            this.cb_camCmdParam1.Location = new System.Drawing.Point(110, 224);
            this.cb_camCmdParam1.Name = "cb_camCmdParam1";
            this.cb_camCmdParam1.Size = new System.Drawing.Size(206, 21);
            this.cb_camCmdParam1.SelectedIndexChanged += new System.EventHandler(this.cb_camCmdParam1_SelectedIndexChanged);
            // 
            // nu_camCmdParam1
            // 
            this.nu_camCmdParam1.DecimalPlaces = 0;
            this.nu_camCmdParam1.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nu_camCmdParam1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_camCmdParam1.Visible = false;
            this.nu_camCmdParam1.Location = new System.Drawing.Point(110, 224);
            this.nu_camCmdParam1.Name = "nu_camCmdParam1";
            this.nu_camCmdParam1.Size = new System.Drawing.Size(90, 20);
            this.nu_camCmdParam1.ValueChanged += new System.EventHandler(this.nu_camCmdParam1_ValueChanged);
            // 
            // lbl_camCmdParam2
            // 
            this.lbl_camCmdParam2.AutoSize = true;
            this.lbl_camCmdParam2.Text = "";
            this.lbl_camCmdParam2.Location = new System.Drawing.Point(6, 253);
            this.lbl_camCmdParam2.Name = "lbl_camCmdParam2";
            // 
            // nu_camCmdParam2
            // 
            this.nu_camCmdParam2.DecimalPlaces = 0;
            this.nu_camCmdParam2.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nu_camCmdParam2.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nu_camCmdParam2.Visible = false;
            this.nu_camCmdParam2.Location = new System.Drawing.Point(110, 250);
            this.nu_camCmdParam2.Name = "nu_camCmdParam2";
            this.nu_camCmdParam2.Size = new System.Drawing.Size(90, 20);
            this.nu_camCmdParam2.ValueChanged += new System.EventHandler(this.nu_camCmdParam2_ValueChanged);
            // 
            // btn_camSendCmd
            // 
            this.btn_camSendCmd.Text = "Send command";
            this.btn_camSendCmd.UseVisualStyleBackColor = true;
            this.btn_camSendCmd.Location = new System.Drawing.Point(216, 248);
            this.btn_camSendCmd.Name = "btn_camSendCmd";
            this.btn_camSendCmd.Size = new System.Drawing.Size(100, 24);
            this.btn_camSendCmd.Click += new System.EventHandler(this.btn_camSendCmd_Click);
            // 
            // tb_status
            // 
            this.tb_status.Multiline = true;
            this.tb_status.ReadOnly = true;
            this.tb_status.Location = new System.Drawing.Point(6, 280);
            this.tb_status.Name = "tb_status";
            this.tb_status.Size = new System.Drawing.Size(310, 58);
            // 
            // DriveControlSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(664, 612);
            this.Controls.Add(this.gb_state);
            this.Controls.Add(this.gb_actual);
            this.Controls.Add(this.gb_additional);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DriveControlSubtool";
            this.Text = "Drive Control";
            this.Load += new System.EventHandler(this.DriveControlSubtool_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nuPv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_ProfileAcc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_profileDec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuQSD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuDeg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuDeg2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_tgtVelocity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_tgtVelocity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxVelocitySpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_tgtTorque)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_tgtTorque)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_torqueSlope)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxTorqueSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_appTorqueLimit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_gearRatioNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_gearRatioDenom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterStartDistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_masterSyncPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_slaveSyncPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_ZeroPointVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_VoltageNominalSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_TorqueStabilizerGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_TorqueStabilizerFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velProp1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velInt1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velIn1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velDer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posProp1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posDer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posInt1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posFeedForw1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velProp2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velInt2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velIn2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_velDer2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posProp2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posDer2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posInt2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_posFeedForw2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_minBlendingDistance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camMasterOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camSlaveOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camCmdParam1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_camCmdParam2)).EndInit();
            this.gb_state.ResumeLayout(false);
            this.gb_state.PerformLayout();
            this.gb_actual.ResumeLayout(false);
            this.gb_actual.PerformLayout();
            this.gb_additional.ResumeLayout(false);
            this.gb_additional.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tp_position.ResumeLayout(false);
            this.tp_position.PerformLayout();
            this.tp_velocity.ResumeLayout(false);
            this.tp_velocity.PerformLayout();
            this.tp_torque.ResumeLayout(false);
            this.tp_torque.PerformLayout();
            this.tp_homing.ResumeLayout(false);
            this.tp_homing.PerformLayout();
            this.tp_gear.ResumeLayout(false);
            this.tp_gear.PerformLayout();
            this.tp_uf.ResumeLayout(false);
            this.tp_uf.PerformLayout();
            this.tp_ctrlSet1.ResumeLayout(false);
            this.tp_ctrlSet1.PerformLayout();
            this.tp_ctrlSet2.ResumeLayout(false);
            this.tp_ctrlSet2.PerformLayout();
            this.tp_cam.ResumeLayout(false);
            this.tp_cam.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gb_state;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_driveState;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_driveMode;
        private System.Windows.Forms.Button btn_enable;
        private System.Windows.Forms.Button btn_switchOff;
        private System.Windows.Forms.Button btn_resetError;
        private System.Windows.Forms.CheckBox cb_Halt;
        private System.Windows.Forms.GroupBox gb_actual;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tb_actPos;
        private System.Windows.Forms.Label lbl_actPosUnit;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tb_actVel;
        private System.Windows.Forms.Label lbl_actVelUnit;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tb_actTorque;
        private System.Windows.Forms.GroupBox gb_additional;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown nuPv;
        private System.Windows.Forms.Label lbl_pvRpm;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown nu_ProfileAcc;
        private System.Windows.Forms.Label lbl_ProfAccRpmSec;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown nu_profileDec;
        private System.Windows.Forms.Label lbl_ProfDecRpmSec;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown nuQSD;
        private System.Windows.Forms.Label lbl_QSDRpmSec;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tb_haltOptCode;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox tb_posOptCode;
        private System.Windows.Forms.Button btn_editPosOpt;
        private System.Windows.Forms.CheckBox cb_transferWithSetPoint;
        private System.Windows.Forms.Button btn_updateAdditionalParams;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tp_position;
        private System.Windows.Forms.TabPage tp_velocity;
        private System.Windows.Forms.TabPage tp_torque;
        private System.Windows.Forms.TabPage tp_homing;
        private System.Windows.Forms.TabPage tp_gear;
        private System.Windows.Forms.TabPage tp_uf;
        private System.Windows.Forms.TabPage tp_ctrlSet1;
        private System.Windows.Forms.TabPage tp_ctrlSet2;
        private System.Windows.Forms.TabPage tp_cam;
        private System.Windows.Forms.RadioButton rb_absMotion;
        private System.Windows.Forms.RadioButton rb_relMotion;
        private System.Windows.Forms.RadioButton rb_revMotion;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown nuDeg;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.NumericUpDown nuDeg2;
        private System.Windows.Forms.Button btn_SetSetPt;
        private System.Windows.Forms.TrackBar tb_tgtVelocity;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown nu_tgtVelocity;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown nu_maxVelocitySpeed;
        private System.Windows.Forms.Button btn_velocityModeTransferSetPoint;
        private System.Windows.Forms.TrackBar tb_tgtTorque;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown nu_tgtTorque;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.NumericUpDown nu_torqueSlope;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.NumericUpDown nu_maxTorqueSpeed;
        private System.Windows.Forms.Label lbl_torqueMaxSpeedUnit;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown nu_appTorqueLimit;
        private System.Windows.Forms.Button btn_torqueModeTransferSetPoint;
        private Dorrevia.Toolbox.ExtensionSet500.HomingModeControl homingModeControl;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.NumericUpDown nu_gearRatioNum;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.NumericUpDown nu_gearRatioDenom;
        private System.Windows.Forms.Label lbl_gearRatio;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.NumericUpDown nu_masterStartDistance;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ComboBox cb_syncMode;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.NumericUpDown nu_masterSyncPos;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.ComboBox cb_syncDirection;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.NumericUpDown nu_slaveSyncPos;
        private System.Windows.Forms.Button btn_startUpdateGearMode;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.NumericUpDown nu_ZeroPointVoltage;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.NumericUpDown nu_VoltageNominalSpeed;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.NumericUpDown nu_TorqueStabilizerGain;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.NumericUpDown nu_TorqueStabilizerFreq;
        private System.Windows.Forms.Button btn_UfModeTransferParams;
        private System.Windows.Forms.Button btn_UfMode_CalcDefaultValues;
        private System.Windows.Forms.Button btn_UfModeSaveParams;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.NumericUpDown nu_velProp1;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.NumericUpDown nu_velInt1;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.NumericUpDown nu_velIn1;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.NumericUpDown nu_velDer1;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.NumericUpDown nu_posProp1;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.NumericUpDown nu_posDer1;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.NumericUpDown nu_posInt1;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.NumericUpDown nu_posFeedForw1;
        private System.Windows.Forms.CheckBox cB_ctrlSet1;
        private System.Windows.Forms.Button btn_updateCtrlSet1;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.NumericUpDown nu_velProp2;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.NumericUpDown nu_velInt2;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.NumericUpDown nu_velIn2;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.NumericUpDown nu_velDer2;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.NumericUpDown nu_posProp2;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.NumericUpDown nu_posDer2;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.NumericUpDown nu_posInt2;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.NumericUpDown nu_posFeedForw2;
        private System.Windows.Forms.CheckBox cB_ctrlSet2;
        private System.Windows.Forms.Button btn_updateCtrlSet2;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.ComboBox cb_camActiveProfile;
        private System.Windows.Forms.Button btn_camChangeProfile;
        private System.Windows.Forms.CheckBox cb_camChangeImmediately;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.ComboBox cb_camCtrlParamSrc;
        private System.Windows.Forms.CheckBox cb_camBlending;
        private System.Windows.Forms.NumericUpDown nu_minBlendingDistance;
        private System.Windows.Forms.Label lbl_minBlendingDistanceUnit;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.NumericUpDown nu_camMasterOffset;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.NumericUpDown nu_camSlaveOffset;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.Button btn_camEnterMode;
        private System.Windows.Forms.Button btn_camSetProfile;
        private System.Windows.Forms.Button btn_camManageProfiles;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.ComboBox cb_camCmd;
        private System.Windows.Forms.Label lbl_camCmdParam1;
        private System.Windows.Forms.ComboBox cb_camCmdParam1;
        private System.Windows.Forms.NumericUpDown nu_camCmdParam1;
        private System.Windows.Forms.Label lbl_camCmdParam2;
        private System.Windows.Forms.NumericUpDown nu_camCmdParam2;
        private System.Windows.Forms.Button btn_camSendCmd;
        private System.Windows.Forms.TextBox tb_status;
    }
}
