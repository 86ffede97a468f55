/*
 * Lets the user pick where the bus guide value comes from, either the built-in encoder simulator
 * or an online device, and shows the current guide position and velocity. On load it sets the
 * Enabled/Disabled transmission buttons from the provider state, fills the device list on a
 * thread-pool thread, and subscribes to the BusManager position and velocity events, which it
 * removes again on closing. The simulation page writes max speed, current speed and position into
 * the simulator in the unit chosen in cb_unit. Checking cb_simulationEnabled makes the simulator
 * the provider, while the device page's confirm button installs and starts the selected device's
 * provider. Updates that arrive on other threads are passed to the UI thread with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.Util;
using Dorrevia.Toolbox.ExtensionSet1;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.BusinessLogic.GuideValueProviders;
#pragma warning disable 0108







namespace Dorrevia.Toolbox.BroadcastSubTools
{
    /// <summary>
    /// Summary description for GuideValueManagementSubtool.
    /// </summary>
    internal class GuideValueManagementSubtool : ExtensionForm
    {
        /// <summary>
        /// A single static pen shared by all instances, used only to outline the selected tile in
        /// lv_devices_DrawItem.
        /// </summary>
        private static Pen p = new Pen(Brushes.DarkGray, 1.5f);

        private System.Windows.Forms.TextBox tb_velGuideValue;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tb_posGuideValue;
        private System.Windows.Forms.Label label3;
        
        private ExtensionSet1.PositionVis positionVis1;

        private System.Windows.Forms.TabControl tabControl_src;
        private System.Windows.Forms.TabPage tp_simulation;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.ListView lv_devices;
        private System.Windows.Forms.Button btn_refresh;
        private System.Windows.Forms.Button btn_setDevice;
        private System.Windows.Forms.Label lbl_availableDevs;
        private System.Windows.Forms.NumericUpDown nu_currentPosition;
        private System.Windows.Forms.NumericUpDown nu_currentSpeed;
        private System.Windows.Forms.Label lbl_currentPosition;
        private System.Windows.Forms.Label lbl_currentSpeed;
        private System.Windows.Forms.ComboBox cb_unit;
        private System.Windows.Forms.NumericUpDown nu_maxSpeed;
        private System.Windows.Forms.Label lbl_maxSpeed;
        private System.Windows.Forms.TrackBar tb_simSpeed;
        private System.Windows.Forms.Label lblSpeed;
        private System.Windows.Forms.Label lblPosition;
        private System.Windows.Forms.CheckBox cb_simulationEnabled;
        private System.Windows.Forms.TabPage tp_device;

        /// <summary>
        /// The handler delegates are kept in fields so the exact same instances can be removed from
        /// the BusManager events in FormClosing.
        /// </summary>
        private Dorrevia.Toolbox.BusinessLogic.GuideValueProviders.PositionUpdatedEventHandler m_posUpdatedHdlr;
        private Dorrevia.Toolbox.BusinessLogic.GuideValueProviders.VelocityUpdatedEventHandler m_velUpdatedHdlr;

        /// <summary>
        /// Re-entry guard for nu_currentPosition_ValueChanged; it stays true only while the
        /// simulator's position is being written.
        /// </summary>
        private volatile bool m_breakPosRecursion = false;
        /// <summary>
        /// Re-entry guard for cb_simulationEnabled_CheckedChanged; the button caption is still
        /// updated before this flag is checked.
        /// </summary>
        private volatile bool m_breakSimRecursion = false;


        /// <summary>
        /// Setting cb_unit.SelectedIndex here raises cb_unit_SelectedIndexChanged, which loads the
        /// simulator's max and current speed into the controls in millihertz. This happens before
        /// Load runs. EncoderSim is looked up again on each access, so the null test reflects the
        /// bus type at construction time.
        /// </summary>
        public GuideValueManagementSubtool()
        {
            this.InitializeComponent();
            // GetEncoderSimulator has no simulator for an acyclic bus (CAN): the guide value
            // then comes from a device, and the simulation page goes.
            if (EncoderSim != null)
                cb_unit.SelectedIndex = 0;
            else
                tabControl_src.TabPages.Remove(tp_simulation);
        }


        protected override string HelpKeyword
        {
            get
            {
                return "Guide Value Management";
            }
        }

        protected override string HelpNamespace
        {
            get
            {
                return "Help\\Toolbox.chm";
            }
        }

        /// <summary>
        /// Left empty, so the provider gets no extra setup beyond the keyword and namespace above.
        /// </summary>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        #region ExtensionForm Interface

        /// <summary>
        /// No per-form state is saved; LoadInternalState ignores whatever it is given, and
        /// InternalStateType names the matching empty state type.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return EmptyExtensionState.Instance;
        }

        public override void LoadInternalState(ExtensionForm.InternalExtensionState state)
        {
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return this.GetType().AssemblyQualifiedName;
        }

        #endregion ExtensionForm Interface

        #region Form Designer Code

        /// <summary>
        /// The list view groups are added in a fixed order (0 SAB, 1 ISD, 2 Encoder Box, 3 External
        /// Encoder), and LoadDevices picks groups by these indices. nu_currentSpeed starts at
        /// ±32768, where the last int of the decimal constructor holds the sign flag.
        /// nu_currentPosition runs from 0 to 360 with three decimals. tb_simSpeed keeps its -10 to
        /// 10 range until nu_maxSpeed_ValueChanged resets it. lv_devices is owner-drawn as tiles.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.tb_velGuideValue = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_posGuideValue = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tabControl_src = new System.Windows.Forms.TabControl();
            this.tp_simulation = new System.Windows.Forms.TabPage();
            this.cb_simulationEnabled = new System.Windows.Forms.CheckBox();
            this.lblSpeed = new System.Windows.Forms.Label();
            this.lblPosition = new System.Windows.Forms.Label();
            this.nu_currentPosition = new System.Windows.Forms.NumericUpDown();
            this.nu_currentSpeed = new System.Windows.Forms.NumericUpDown();
            this.lbl_currentPosition = new System.Windows.Forms.Label();
            this.lbl_currentSpeed = new System.Windows.Forms.Label();
            this.cb_unit = new System.Windows.Forms.ComboBox();
            this.nu_maxSpeed = new System.Windows.Forms.NumericUpDown();
            this.lbl_maxSpeed = new System.Windows.Forms.Label();
            this.tb_simSpeed = new System.Windows.Forms.TrackBar();
            this.tp_device = new System.Windows.Forms.TabPage();
            this.lbl_availableDevs = new System.Windows.Forms.Label();
            this.btn_setDevice = new System.Windows.Forms.Button();
            this.btn_refresh = new System.Windows.Forms.Button();
            this.lv_devices = new System.Windows.Forms.ListView();
            this.positionVis1 = new Dorrevia.Toolbox.ExtensionSet1.PositionVis();
            this.groupBox1.SuspendLayout();
            this.tabControl_src.SuspendLayout();
            this.tp_simulation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_simSpeed)).BeginInit();
            this.tp_device.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Location = new System.Drawing.Point(16, 240);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(335, 54);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Transmission";
            // 
            // radioButton2
            // 
            this.radioButton2.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButton2.Location = new System.Drawing.Point(165, 19);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(99, 29);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = "Disabled";
            this.radioButton2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // radioButton1
            // 
            this.radioButton1.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButton1.Location = new System.Drawing.Point(60, 19);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(99, 29);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.Text = "Enabled";
            this.radioButton1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // tb_velGuideValue
            // 
            this.tb_velGuideValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_velGuideValue.Location = new System.Drawing.Point(475, 274);
            this.tb_velGuideValue.Name = "tb_velGuideValue";
            this.tb_velGuideValue.ReadOnly = true;
            this.tb_velGuideValue.Size = new System.Drawing.Size(80, 20);
            this.tb_velGuideValue.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(368, 277);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(105, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "Velocity guide value:";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(368, 251);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Position guide value:";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(558, 251);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "deg";
            // 
            // tb_posGuideValue
            // 
            this.tb_posGuideValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_posGuideValue.Location = new System.Drawing.Point(475, 248);
            this.tb_posGuideValue.Name = "tb_posGuideValue";
            this.tb_posGuideValue.ReadOnly = true;
            this.tb_posGuideValue.Size = new System.Drawing.Size(80, 20);
            this.tb_posGuideValue.TabIndex = 14;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(559, 277);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(21, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "rps";
            // 
            // tabControl_src
            // 
            this.tabControl_src.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl_src.Controls.Add(this.tp_simulation);
            this.tabControl_src.Controls.Add(this.tp_device);
            this.tabControl_src.Location = new System.Drawing.Point(12, 12);
            this.tabControl_src.Name = "tabControl_src";
            this.tabControl_src.SelectedIndex = 0;
            this.tabControl_src.Size = new System.Drawing.Size(343, 222);
            this.tabControl_src.TabIndex = 19;
            // 
            // tp_simulation
            // 
            this.tp_simulation.Controls.Add(this.cb_simulationEnabled);
            this.tp_simulation.Controls.Add(this.lblSpeed);
            this.tp_simulation.Controls.Add(this.lblPosition);
            this.tp_simulation.Controls.Add(this.nu_currentPosition);
            this.tp_simulation.Controls.Add(this.nu_currentSpeed);
            this.tp_simulation.Controls.Add(this.lbl_currentPosition);
            this.tp_simulation.Controls.Add(this.lbl_currentSpeed);
            this.tp_simulation.Controls.Add(this.cb_unit);
            this.tp_simulation.Controls.Add(this.nu_maxSpeed);
            this.tp_simulation.Controls.Add(this.lbl_maxSpeed);
            this.tp_simulation.Controls.Add(this.tb_simSpeed);
            this.tp_simulation.Location = new System.Drawing.Point(4, 22);
            this.tp_simulation.Name = "tp_simulation";
            this.tp_simulation.Padding = new System.Windows.Forms.Padding(3);
            this.tp_simulation.Size = new System.Drawing.Size(335, 196);
            this.tp_simulation.TabIndex = 0;
            this.tp_simulation.Text = "Toolbox Simulation";
            this.tp_simulation.UseVisualStyleBackColor = true;
            // 
            // cb_simulationEnabled
            // 
            this.cb_simulationEnabled.Appearance = System.Windows.Forms.Appearance.Button;
            this.cb_simulationEnabled.FlatAppearance.CheckedBackColor = System.Drawing.Color.PaleGreen;
            this.cb_simulationEnabled.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cb_simulationEnabled.Location = new System.Drawing.Point(118, 9);
            this.cb_simulationEnabled.Name = "cb_simulationEnabled";
            this.cb_simulationEnabled.Size = new System.Drawing.Size(104, 38);
            this.cb_simulationEnabled.TabIndex = 24;
            this.cb_simulationEnabled.Text = "Stopped";
            this.cb_simulationEnabled.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cb_simulationEnabled.UseVisualStyleBackColor = true;
            this.cb_simulationEnabled.CheckedChanged += new System.EventHandler(this.cb_simulationEnabled_CheckedChanged);
            // 
            // lblSpeed
            // 
            this.lblSpeed.Location = new System.Drawing.Point(263, 141);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new System.Drawing.Size(54, 23);
            this.lblSpeed.TabIndex = 23;
            // 
            // lblPosition
            // 
            this.lblPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPosition.Location = new System.Drawing.Point(262, 167);
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(67, 23);
            this.lblPosition.TabIndex = 22;
            this.lblPosition.Text = "°";
            // 
            // nu_currentPosition
            // 
            this.nu_currentPosition.DecimalPlaces = 3;
            this.nu_currentPosition.Location = new System.Drawing.Point(168, 170);
            this.nu_currentPosition.Maximum = new decimal(new int[] {
            360, 
            0, 
            0, 
            0});
            this.nu_currentPosition.Name = "nu_currentPosition";
            this.nu_currentPosition.Size = new System.Drawing.Size(89, 20);
            this.nu_currentPosition.TabIndex = 21;
            this.nu_currentPosition.ValueChanged += new System.EventHandler(this.nu_currentPosition_ValueChanged);
            // 
            // nu_currentSpeed
            // 
            this.nu_currentSpeed.Location = new System.Drawing.Point(168, 144);
            this.nu_currentSpeed.Maximum = new decimal(new int[] {
            32768, 
            0, 
            0, 
            0});
            this.nu_currentSpeed.Minimum = new decimal(new int[] {
            32768, 
            0, 
            0, 
            -2147483648});
            this.nu_currentSpeed.Name = "nu_currentSpeed";
            this.nu_currentSpeed.Size = new System.Drawing.Size(89, 20);
            this.nu_currentSpeed.TabIndex = 20;
            this.nu_currentSpeed.ValueChanged += new System.EventHandler(this.nu_currentSpeed_ValueChanged);
            // 
            // lbl_currentPosition
            // 
            this.lbl_currentPosition.AutoSize = true;
            this.lbl_currentPosition.Location = new System.Drawing.Point(79, 172);
            this.lbl_currentPosition.Name = "lbl_currentPosition";
            this.lbl_currentPosition.Size = new System.Drawing.Size(83, 13);
            this.lbl_currentPosition.TabIndex = 19;
            this.lbl_currentPosition.Text = "Current position:";
            // 
            // lbl_currentSpeed
            // 
            this.lbl_currentSpeed.AutoSize = true;
            this.lbl_currentSpeed.Location = new System.Drawing.Point(86, 146);
            this.lbl_currentSpeed.Name = "lbl_currentSpeed";
            this.lbl_currentSpeed.Size = new System.Drawing.Size(76, 13);
            this.lbl_currentSpeed.TabIndex = 18;
            this.lbl_currentSpeed.Text = "Current speed:";
            // 
            // cb_unit
            // 
            this.cb_unit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_unit.FormattingEnabled = true;
            this.cb_unit.Items.AddRange(new object[] {
            "mHz",
            "rps",
            "rpm"});
            this.cb_unit.Location = new System.Drawing.Point(262, 89);
            this.cb_unit.Name = "cb_unit";
            this.cb_unit.Size = new System.Drawing.Size(67, 21);
            this.cb_unit.TabIndex = 16;
            this.cb_unit.SelectedIndexChanged += new System.EventHandler(this.cb_unit_SelectedIndexChanged);
            // 
            // nu_maxSpeed
            // 
            this.nu_maxSpeed.Location = new System.Drawing.Point(166, 89);
            this.nu_maxSpeed.Maximum = new decimal(new int[] {
            32768, 
            0, 
            0, 
            0});
            this.nu_maxSpeed.Name = "nu_maxSpeed";
            this.nu_maxSpeed.Size = new System.Drawing.Size(89, 20);
            this.nu_maxSpeed.TabIndex = 15;
            this.nu_maxSpeed.ValueChanged += new System.EventHandler(this.nu_maxSpeed_ValueChanged);
            // 
            // lbl_maxSpeed
            // 
            this.lbl_maxSpeed.AutoSize = true;
            this.lbl_maxSpeed.Location = new System.Drawing.Point(48, 92);
            this.lbl_maxSpeed.Name = "lbl_maxSpeed";
            this.lbl_maxSpeed.Size = new System.Drawing.Size(114, 13);
            this.lbl_maxSpeed.TabIndex = 14;
            this.lbl_maxSpeed.Text = "Max. simulation speed:";
            // 
            // tb_simSpeed
            // 
            this.tb_simSpeed.Location = new System.Drawing.Point(3, 6);
            this.tb_simSpeed.Minimum = -10;
            this.tb_simSpeed.Name = "tb_simSpeed";
            this.tb_simSpeed.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.tb_simSpeed.Size = new System.Drawing.Size(45, 184);
            this.tb_simSpeed.TabIndex = 13;
            this.tb_simSpeed.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tb_simSpeed_MouseUp);
            // 
            // tp_device
            // 
            this.tp_device.Controls.Add(this.lbl_availableDevs);
            this.tp_device.Controls.Add(this.btn_setDevice);
            this.tp_device.Controls.Add(this.btn_refresh);
            this.tp_device.Controls.Add(this.lv_devices);
            this.tp_device.Location = new System.Drawing.Point(4, 22);
            this.tp_device.Name = "tp_device";
            this.tp_device.Padding = new System.Windows.Forms.Padding(3);
            this.tp_device.Size = new System.Drawing.Size(335, 196);
            this.tp_device.TabIndex = 1;
            this.tp_device.Text = "Device";
            this.tp_device.UseVisualStyleBackColor = true;
            // 
            // lbl_availableDevs
            // 
            this.lbl_availableDevs.AutoSize = true;
            this.lbl_availableDevs.Location = new System.Drawing.Point(119, 9);
            this.lbl_availableDevs.Name = "lbl_availableDevs";
            this.lbl_availableDevs.Size = new System.Drawing.Size(93, 13);
            this.lbl_availableDevs.TabIndex = 13;
            this.lbl_availableDevs.Text = "Available devices:";
            // 
            // btn_setDevice
            // 
            this.btn_setDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_setDevice.Image = global::Dorrevia.Toolbox.Properties.Resources.base_checkmark_32;
            this.btn_setDevice.Location = new System.Drawing.Point(132, 172);
            this.btn_setDevice.Name = "btn_setDevice";
            this.btn_setDevice.Size = new System.Drawing.Size(68, 24);
            this.btn_setDevice.TabIndex = 12;
            this.btn_setDevice.Text = " ";
            this.btn_setDevice.UseVisualStyleBackColor = true;
            this.btn_setDevice.Click += new System.EventHandler(this.btn_setDevice_Click);
            // 
            // btn_refresh
            // 
            this.btn_refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_refresh.Image = global::Dorrevia.Toolbox.Properties.Resources._112_RefreshArrow_Blue_16x16_72;
            this.btn_refresh.Location = new System.Drawing.Point(311, 172);
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new System.Drawing.Size(24, 24);
            this.btn_refresh.TabIndex = 11;
            this.btn_refresh.Text = " ";
            this.btn_refresh.UseVisualStyleBackColor = true;
            this.btn_refresh.Click += new System.EventHandler(this.btn_refresh_Click);
            // 
            // lv_devices
            // 
            var lvg_sab = new ListViewGroup("SAB", HorizontalAlignment.Left);
            lvg_sab.Header = "SAB";
            lvg_sab.Name = "lvg_sab";
            var lvg_drive = new ListViewGroup("ISD", HorizontalAlignment.Left);
            lvg_drive.Header = "ISD";
            lvg_drive.Name = "lvg_drive";
            var lvg_ebox = new ListViewGroup("Encoder Box", HorizontalAlignment.Left);
            lvg_ebox.Header = "Encoder Box";
            lvg_ebox.Name = "lvg_ebox";
            var lvg_extEnc = new ListViewGroup("External Encoder", HorizontalAlignment.Left);
            lvg_extEnc.Header = "External Encoder";
            lvg_extEnc.Name = "lvg_extEnc";
            this.lv_devices.Groups.AddRange(new ListViewGroup[] { lvg_sab, lvg_drive, lvg_ebox, lvg_extEnc });
            this.lv_devices.Location = new System.Drawing.Point(0, 26);
            this.lv_devices.MultiSelect = false;
            this.lv_devices.Name = "lv_devices";
            this.lv_devices.OwnerDraw = true;
            this.lv_devices.Size = new System.Drawing.Size(335, 145);
            this.lv_devices.TabIndex = 0;
            this.lv_devices.TileSize = new System.Drawing.Size(140, 40);
            this.lv_devices.UseCompatibleStateImageBehavior = false;
            this.lv_devices.View = System.Windows.Forms.View.Tile;
            this.lv_devices.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.lv_devices_DrawItem);
            // 
            // positionVis1
            // 
            this.positionVis1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.positionVis1.Location = new System.Drawing.Point(393, 43);
            this.positionVis1.Name = "positionVis1";
            this.positionVis1.Position = 0;
            this.positionVis1.Size = new System.Drawing.Size(162, 162);
            this.positionVis1.TabIndex = 12;
            // 
            // GuideValueManagementSubtool
            // 
            this.ClientSize = new System.Drawing.Size(592, 306);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.tabControl_src);
            this.Controls.Add(this.tb_velGuideValue);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tb_posGuideValue);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.positionVis1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "GuideValueManagementSubtool";
            this.ShowInTaskbar = false;
            this.Text = "Guide Value Management";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GuideValueManagementSubtool_FormClosing);
            this.Load += new System.EventHandler(this.GuideValueManagementSubtool_Load);
            this.groupBox1.ResumeLayout(false);
            this.tabControl_src.ResumeLayout(false);
            this.tp_simulation.ResumeLayout(false);
            this.tp_simulation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_currentSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_maxSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_simSpeed)).EndInit();
            this.tp_device.ResumeLayout(false);
            this.tp_device.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion Form Designer Code

        #region Notification callbacks

        /// <summary>
        /// Only radioButton1 is wired up. Because both buttons sit in groupBox1, checking
        /// radioButton2 unchecks radioButton1 and brings control here. The font swap always
        /// happens, but BusManager is written only after Load has finished.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                radioButton1.Font = new Font(radioButton1.Font, FontStyle.Bold);
                radioButton2.Font = new Font(radioButton2.Font, FontStyle.Regular);
                if (initializing)
                    return;
                BusManager.Instance.GuideValueTransmission = true;
            }
            else
            {
                radioButton1.Font = new Font(radioButton1.Font, FontStyle.Regular);
                radioButton2.Font = new Font(radioButton2.Font, FontStyle.Bold);
                if (initializing)
                    return;
                BusManager.Instance.GuideValueTransmission = false;
            }
        }
        #endregion Notification callbacks

        /// <summary>
        /// Starts true so that any Checked change made while the form is being set up only restyles
        /// the buttons.
        /// </summary>
        private bool initializing = true;

        private void GuideValueManagementSubtool_Load(object sender, EventArgs e)
        {
            initializing = true;
            // When radioButton1 is already unchecked, checking radioButton2 raises no event on
            // radioButton1, so the fonts are set here by hand.
            if (BusManager.Instance.GuideValueProvider.State == Dorrevia.Toolbox.BusinessLogic.GuideValueProviders.GuideValueProviderState.stopped)
            {
                radioButton2.Checked = true;
                radioButton1.Font = new Font(radioButton1.Font, FontStyle.Regular);
                radioButton2.Font = new Font(radioButton2.Font, FontStyle.Bold);
            }
            else
            {
                // This raises radioButton1_CheckedChanged, which makes the font bold and then
                // returns early because initializing is still true.
                radioButton1.Checked = true;
            }
            // The list fills asynchronously, so it may still be empty when Load returns.
            LoadDevices();
            this.m_posUpdatedHdlr = new PositionUpdatedEventHandler(OnPositionUpdated);
            this.m_velUpdatedHdlr = new VelocityUpdatedEventHandler(OnVelocityUpdated);
            BusManager.Instance.GuideValuePositionUpdated += this.m_posUpdatedHdlr;
            BusManager.Instance.GuideValueVelocityUpdated += this.m_velUpdatedHdlr;

            // The max is set first so that the Maximum of nu_currentSpeed already allows 100. With
            // max 1000 the trackbar range becomes -1000 to 1000 with ticks every 100. When there
            // is no simulator, cb_unit stays at -1, so neither handler writes to a simulator and
            // only the trackbar is updated.
            nu_maxSpeed.Value = 1000;
            nu_currentSpeed.Value = 100;
            initializing = false;
        }

        /// <summary>
        /// Walks DeviceManager.Instance.OnlineDevices on a thread-pool thread. For SAB, drive and
        /// external-encoder devices it gets a provider through
        /// DeviceGuideValueProvider&lt;T&gt;.GetProvider. Each item is built on the worker thread
        /// and added on the UI thread with BeginInvoke. Tag holds the provider, which drawing and
        /// btn_setDevice_Click rely on. Group 2 is never assigned here.
        /// </summary>
        private void LoadDevices()
        {
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                {
                    
                    foreach (var dev in DeviceManager.Instance.OnlineDevices)
                    {
                        Dorrevia.Toolbox.BusinessLogic.GuideValueProviders.IGuideValueProvider provider = null;
                        ListViewGroup group = null;
                        switch (dev.DeviceType)
                        {
                            case enumDeviceType.Sab:
                                provider = DeviceGuideValueProvider<SabDevice>.GetProvider(dev as SabDevice);
                                group = lv_devices.Groups[0];
                                break;
                            case enumDeviceType.Drive:
                                provider = DeviceGuideValueProvider<DriveDevice>.GetProvider(dev as DriveDevice);
                                group = lv_devices.Groups[1];
                                break;
                            case enumDeviceType.Encoder:
                                provider = DeviceGuideValueProvider<ExternalEncoderDevice>.GetProvider(dev as ExternalEncoderDevice);
                                group = lv_devices.Groups[3];
                                break;
                            default:
                                provider = null;
                                group = null;
                                break;
                        }
                        // Devices of other types, and devices for which GetProvider returned null,
                        // get no tile.
                        if (provider != null)
                        {
                            
                            ListViewItem lvi = new ListViewItem();
                            lvi.Tag = provider;
                            lvi.Text = dev.NameString;
                            lvi.Group = group;
                            this.BeginInvoke(new MethodInvoker(() =>
                            {
                                lv_devices.Items.Add(lvi);
                            }));

                        }
                    }
                });
        }

        /// <summary>
        /// The list is emptied at once and refilled later by the worker, so for a moment it shows
        /// no devices.
        /// </summary>
        private void RefreshDevices()
        {
            lv_devices.Clear();
            LoadDevices();
        }

        private void btn_refresh_Click(object sender, EventArgs e)
        {
            RefreshDevices();
        }

        /// <summary>
        /// The current provider's tile is filled pale green, and a selected tile that is not the
        /// current provider is filled gray. A selected tile is also outlined. The item text is then
        /// drawn centred with word wrap, and the provider's Source description is drawn in a
        /// 20-pixel strip at the bottom. For that strip, a tile at left 0 and width 140 with a
        /// 60-pixel-wide label gives x = 0 + 70 - 30 = 40.
        /// </summary>
        private void lv_devices_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            var devProvider = e.Item.Tag as Dorrevia.Toolbox.BusinessLogic.GuideValueProviders.IGuideValueProvider;
            bool isCurrentProvider = BusManager.Instance.GuideValueProvider == devProvider;
            if (isCurrentProvider)
            {
                e.Graphics.FillRectangle(Brushes.PaleGreen, e.Bounds.Left + 1, e.Bounds.Top, e.Bounds.Width - 5, e.Bounds.Height);
            }
            if (lv_devices.SelectedIndices.Count == 1 && e.ItemIndex == lv_devices.SelectedIndices[0])
            {
                if (!isCurrentProvider)
                {
                    e.Graphics.FillRectangle(Brushes.Gainsboro, e.Bounds.Left + 1, e.Bounds.Top, e.Bounds.Width - 5, e.Bounds.Height);
                }
                e.Graphics.DrawRectangle(p, e.Bounds.Left + 1, e.Bounds.Top, e.Bounds.Width - 5, e.Bounds.Height - 1);
            }
            e.DrawText(TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);
            string sourceLabel = Dorrevia.Toolbox.Util.EnumHelper.GetDescription(devProvider.Source);
            var x = e.Item.Bounds.Left + e.Item.Bounds.Width / 2 - (int)e.Graphics.MeasureString(sourceLabel, e.Item.Font).Width / 2;
            e.Graphics.DrawString(sourceLabel, e.Item.Font, Brushes.Black, new Rectangle(x, e.Bounds.Bottom - 20, e.Item.Bounds.Width, 20));
        }

        /// <summary>
        /// MultiSelect is off, so a selection has at most one item. Unchecking the simulation box
        /// first stops the simulator through its handler. The list is refreshed before Start so the
        /// green highlight moves to the new provider.
        /// </summary>
        private void btn_setDevice_Click(object sender, EventArgs e)
        {
            if (lv_devices.SelectedIndices.Count == 1)
            {
                this.cb_simulationEnabled.Checked = false;
                BusManager.Instance.GuideValueProvider = lv_devices.Items[lv_devices.SelectedIndices[0]].Tag as Dorrevia.Toolbox.BusinessLogic.GuideValueProviders.IGuideValueProvider;                
                RefreshDevices();
                BusManager.Instance.GuideValueProvider.Start();
            }
        }

        /// <summary>
        /// Returns while the form is being disposed. On a foreign thread it re-posts this same
        /// method to the UI thread, and any exception from BeginInvoke is ignored. The "##0.0##"
        /// format keeps one to three decimals, so 12.34567 shows as 12.346 and 5 shows as 5.0.
        /// </summary>
        private void OnPositionUpdated(object sender, double positionDeg, uint positionRaw)
        {
            if (this.Disposing || this.IsDisposed)
                return;
            if (InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new MethodInvoker(() => { this.OnPositionUpdated(sender, positionDeg, positionRaw); }));
                }
                catch
                {
                }
            }
            else
            {
                positionVis1.Position = positionDeg;
                tb_posGuideValue.Text = positionDeg.ToString("##0.0##");
            }
        }

        /// <summary>
        /// Handles velocity the same way as OnPositionUpdated, in rps.
        /// </summary>
        private void OnVelocityUpdated(object sender, float velocityRps)
        {
            if (this.Disposing || this.IsDisposed)
                return;
            if (InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new MethodInvoker(() => { this.OnVelocityUpdated(sender, velocityRps); }));
                }
                catch
                {
                }
            }
            else
            {
                tb_velGuideValue.Text = velocityRps.ToString("##0.0##");
            }
        }

        /// <summary>
        /// Removes the same delegate instances that Load added, so the BusManager singleton no
        /// longer calls into this closed form.
        /// </summary>
        private void GuideValueManagementSubtool_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            BusManager.Instance.GuideValuePositionUpdated -= this.m_posUpdatedHdlr;
            BusManager.Instance.GuideValueVelocityUpdated -= this.m_velUpdatedHdlr;
            this.m_posUpdatedHdlr = null;
            this.m_velUpdatedHdlr = null;
        }

        /// <summary>
        /// Returns null on a bus type that has no simulator, so callers other than the constructor
        /// rely on the simulation page being present.
        /// </summary>
        private EncoderSimulator EncoderSim { get { return EncoderSimulator.GetEncoderSimulator(BusManager.Instance.CurrentBusType); } }
        
        /// <summary>
        /// Switch the simulator to the selected unit and recalc the max and current speed
        /// </summary>
        private void cb_unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The current speed is read before the unit is switched, because setting nu_maxSpeed
            // runs its handler, which may clamp nu_currentSpeed and overwrite the simulator's
            // speed. Writing the saved value back then sends it to the simulator in the new unit.
            // Only rps shows decimals.
            switch (cb_unit.SelectedIndex)
            {
                case 0: // mHz
                    nu_currentSpeed.DecimalPlaces = 0;
                    double mHz = EncoderSim.CurrentSpeedMillihertz; // remember the old speed
                    EncoderSim.Unit = Dorrevia.Toolbox.BusinessLogic.DriveControl.VelocityUnits.DegreesPerSecond;
                    nu_maxSpeed.Value = (decimal)EncoderSim.MaxSpeedMillihertz;
                    nu_currentSpeed.Value = (decimal)mHz; // restore the saved speed
                    break;
                case 1: // rps
                    nu_currentSpeed.DecimalPlaces = 3;
                    double rps = EncoderSim.CurrentSpeedRps; // remember the old speed
                    EncoderSim.Unit = Dorrevia.Toolbox.BusinessLogic.DriveControl.VelocityUnits.Rps;
                    nu_maxSpeed.Value = (decimal)EncoderSim.MaxSpeedRps;
                    nu_currentSpeed.Value = (decimal)rps; // restore the saved speed
                    break;
                case 2: // rpm
                    nu_currentSpeed.DecimalPlaces = 0;
                    double rpm = EncoderSim.CurrentSpeedRpm;
                    EncoderSim.Unit = Dorrevia.Toolbox.BusinessLogic.DriveControl.VelocityUnits.Rpm;
                    nu_maxSpeed.Value = (decimal)EncoderSim.MaxSpeedRpm;
                    nu_currentSpeed.Value = (decimal)rpm; // restore the saved speed
                    break;
            }
            // Shows the chosen unit name next to the current speed field.
            lblSpeed.Text = cb_unit.Text;
        }

        /// <summary>
        /// Update the MaxSpeed prop in the encoder simulator
        /// </summary>
        private void nu_maxSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Writes the max in the selected unit; with no unit selected (-1), nothing is written
            // to the simulator.
            if (cb_unit.SelectedIndex == 0) // mHz
            {
                EncoderSim.MaxSpeedMillihertz = (double)nu_maxSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 1) // rps
            {
                EncoderSim.MaxSpeedRps = (double)nu_maxSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 2) // rpm
            {
                EncoderSim.MaxSpeedRpm = (double)nu_maxSpeed.Value;
            }

            // The trackbar is set to a symmetric range, truncated to int, before the speed is
            // clamped, so the clamped value fits when nu_currentSpeed_ValueChanged sets
            // tb_simSpeed.Value. For example, lowering the max from 1000 to 50 with a current
            // speed of 100 gives a range of -50 to 50 and a speed of 50.
            tb_simSpeed.Minimum = -1 * (int)nu_maxSpeed.Value;
            tb_simSpeed.Maximum = (int)nu_maxSpeed.Value;
            tb_simSpeed.TickFrequency = tb_simSpeed.Maximum / 10;
            if (nu_currentSpeed.Value > nu_maxSpeed.Value)
            {
                nu_currentSpeed.Value = nu_maxSpeed.Value;
            }
            if (nu_currentSpeed.Value < -1 * nu_maxSpeed.Value)
            {
                nu_currentSpeed.Value = -1 * nu_maxSpeed.Value;
            }
            nu_currentSpeed.Maximum = nu_maxSpeed.Value;
            nu_currentSpeed.Minimum = -1 * nu_maxSpeed.Value;
        }

        /// <summary>
        /// Update the CurrentSpeed prop in the encoder simulator
        /// </summary>
        private void nu_currentSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (cb_unit.SelectedIndex == 0) // mHz
            {
                EncoderSim.CurrentSpeedMillihertz = (double)nu_currentSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 1) // rps
            {
                EncoderSim.CurrentSpeedRps = (double)nu_currentSpeed.Value;
            }
            else if (cb_unit.SelectedIndex == 2) // rpm
            {
                EncoderSim.CurrentSpeedRpm = (double)nu_currentSpeed.Value;
            }
            // The upper bound is capped here, while the lower bound relies on
            // nu_currentSpeed.Minimum being minus the max. The int cast truncates, so 2.75 rps
            // puts the trackbar at 2.
            tb_simSpeed.Value = Math.Min((int)nu_currentSpeed.Value, (int)nu_maxSpeed.Value);
        }

        /// <summary>
        /// Update the CurrentPosition prop in the encoder simulator
        /// </summary>
        private void nu_currentPosition_ValueChanged(object sender, EventArgs e)
        {
            // Any nested ValueChanged raised while the simulator position is being written returns
            // at once, instead of writing the position again.
            if (m_breakPosRecursion)
                return;
            m_breakPosRecursion = true;
            EncoderSim.CurrentPosition = (double)nu_currentPosition.Value;
            m_breakPosRecursion = false;
        }

        /// <summary>
        /// Update the nu_currentSpeed with the trackbar value
        /// </summary>
        private void tb_simSpeed_MouseUp(object sender, MouseEventArgs e)
        {
            // The trackbar only takes effect on mouse release, so a drag sends one speed, and
            // changes made with the keyboard are not applied.
            nu_currentSpeed.Value = tb_simSpeed.Value;
        }

        /// <summary>
        /// When checked, the simulator becomes the provider and is started, and the list is
        /// refreshed so no device tile stays green. When unchecked, the simulator is stopped but
        /// stays the provider. btn_setDevice_Click unchecks this box before installing a device
        /// provider.
        /// </summary>
        private void cb_simulationEnabled_CheckedChanged(object sender, EventArgs e)
        {
            cb_simulationEnabled.Text = cb_simulationEnabled.Checked ? "Active" : "Stopped"; 
            if (m_breakSimRecursion)
                return;
            m_breakSimRecursion = true;
            if (cb_simulationEnabled.Checked)
            {
                BusManager.Instance.GuideValueProvider = this.EncoderSim;
                EncoderSim.Start();
                RefreshDevices();
                
            }
            else 
            {
                EncoderSim.Stop();
            }
            m_breakSimRecursion = false;            
        }
    }
}
