/*
 * Shows and edits the toolbox's persisted options in a modal tabbed dialog, reading from
 * Settings.Default and the GlobalSettings singleton and writing back only when OK is pressed. On
 * Load, each tab's Read method copies stored values into its controls; on OK, CommitChanges runs
 * the matching Commit methods in a fixed order and stops at the first one that returns false,
 * leaving the dialog open. Several Commit methods call Settings.Default.Save themselves, so groups
 * committed before a failing group are already saved when the failure is reported. The
 * default-value grid is linked to its settings only by row position, so the Read and Commit
 * methods for it must list the rows in the same order.
 */
using System;
using System.Windows.Forms;
using Dorrevia.Toolbox.Properties;
using static Dorrevia.Toolbox.BusinessLogic.DriveControl.FactorGroup;

namespace Dorrevia.Toolbox.Dialogs
{
    public partial class OptionsForm : Form
    {
        public OptionsForm()
        {
            InitializeComponent();
            // Keeps the watchlist resolution from going below 500 ms; with the designer's
            // Increment of 500, the spinner steps 500, 1000, 1500 and so on.
            watchListInterval.Minimum = 500;
        }

        #region Methods
        #region GUI-specific methods
        private void OptionsForm_Load(object sender, EventArgs e)
        {
            // Controls are filled on Load rather than in the constructor, so the values come from
            // whatever the settings hold when the dialog is shown.
            GetCurrentSettings();
        }                
        private void GetCurrentSettings()
        {
            ReadGeneralSettings();
            ReadWatchlistSettings();
            // Appends the grid rows, so this call must run once per form instance;
            // CommitDefaultValueSettings reads rows 0 to 13 by position.
            ReadDefaultValueSettings();
            // The bool results of the Read methods are not checked; a failed fieldbus read only
            // leaves some of that tab's controls at their designer values.
            ReadFieldbusSettings();
            ReadConfigParamSettings();
            ReadDriveUnitsSettings();
        }
        private bool CommitChanges()
        {
            // Each group is committed in turn, and the chain stops at the first false. Only the
            // default-value and drive-unit failures show a message here; the other groups have no
            // message of their own.
            if(CommitGeneralSettings() == false)
                return false;
            if(CommitWatchlistSettings() == false)
                return false;
            if (CommitDefaultValueSettings() == false)
            {
                MessageBox.Show("Invalid default value set. Please check your input.", "Default value settings", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            if (CommitFieldbusSettings() == false)
                return false;
            if (CommitConfigParamSettings() == false)
                return false;
            if (CommitDriveUnitsSettings() == false)
            {
                MessageBox.Show("Unable to set the drive units.", "Drive units settings", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }
        private void btnOk_Click(object sender, EventArgs e)
        {
           // On failure the form stays open so the user can correct the input; Cancel carries
           // DialogResult.Cancel and closes without committing.
           if (CommitChanges() == true)
               Close();
        }
        #endregion

        #region General tab settings
        private void ReadGeneralSettings()
        {
            cb_showOnStart.Checked = Settings.Default.ShowOptionsOnStart;
            try
            {
                // Index 0 is High, 1 Medium and 2 Low. A stored value above 2 makes SelectedIndex
                // throw, so the catch falls back to 1 (Medium).
                cmb_loggingLevel.SelectedIndex = Settings.Default.LoggingLevel;
            }
            catch
            {
                cmb_loggingLevel.SelectedIndex = 1;
            }
            try
            {
                // The spinner accepts only 500 to 2500. A stored 3000 or 100 throws
                // ArgumentOutOfRangeException, and the catch substitutes 1500.
                nu_maxOutputSize.Value = Settings.Default.OutputBufferSize;
            }
            catch
            {
                nu_maxOutputSize.Value = 1500;
            }
            cbox_askForDownload.Checked = Settings.Default.AskForObjectDictionaryDownload;
        }
        private bool CommitGeneralSettings()
        {
            Settings.Default.ShowOptionsOnStart = cb_showOnStart.Checked;
            // Stores the list position, not the text, so the order of the combo items defines the
            // meaning of LoggingLevel.
            Settings.Default.LoggingLevel = cmb_loggingLevel.SelectedIndex;
            Settings.Default.OutputBufferSize = (int)(nu_maxOutputSize.Value);
            Settings.Default.AskForObjectDictionaryDownload = cbox_askForDownload.Checked;
            Settings.Default.Save();
            return true;                
        }
        #endregion

        #region Watchlist tab settings
        private void ReadWatchlistSettings()
        {
            // No try block here, so a stored interval outside 500 to 60000 ms throws out of the
            // Load handler.
            watchListInterval.Value = Settings.Default.WatchlistInterval;

            string SepCfg = Settings.Default.WatchlistDecimalSeparator;
            if (string.IsNullOrEmpty(SepCfg))
            {
                // An empty setting falls back to the current culture, for example "," under de-DE
                // or "." under en-US.
                SepCfg = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
            cb_watchlistDecimalSeparator.Text = SepCfg;

            string DatCfg = Settings.Default.WatchlistDateFormat;
            if (string.IsNullOrEmpty(DatCfg))
            {
                // Builds the timestamp pattern around the culture's decimal separator, for example
                // "dd.MM.yyyy HH:mm:ss.fff" under en-US, matching one of the two combo items.
                DatCfg = string.Format("dd.MM.yyyy HH:mm:ss{0}fff", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }
            cb_timestampFormat.Text = DatCfg;
        }
        private bool CommitWatchlistSettings()
        {
            Settings.Default.WatchlistInterval = (int)watchListInterval.Value;
            // These combo boxes are editable, so Text may hold any typed string, not only a listed
            // item.
            Settings.Default.WatchlistDecimalSeparator = cb_watchlistDecimalSeparator.Text;
            Settings.Default.WatchlistDateFormat = cb_timestampFormat.Text;
            Settings.Default.Save();
            return true;
        }
        #endregion

        #region Default value settings        
        private void ReadDefaultValueSettings()
        {
            Settings s = Settings.Default;

            int profileVelocity;
            try
            {
                // ProfileVelocity is stored as a string. A null string converts to 0, and text
                // that is not a number throws and is caught, so the row shows 0.
                profileVelocity = Convert.ToInt32(s.ProfileVelocity);
            }
            catch
            {
                profileVelocity = 0;
            }

            // Columns are index, subindex, description, default value and unit; only the
            // default-value column (index 3) is editable. Row order here fixes the row numbers
            // read back on commit.
            dataGridView1.Rows.Add("0x6065", "0",                   "Following Error Window",       s.FollowingErrorWindow,     "");
            dataGridView1.Rows.Add("0x6066", "0",                   "Following Error Timeout",      s.FollowingErrorTimeout,    "ms");
            dataGridView1.Rows.Add("0x606D", "0",                   "Velocity  Window",             s.VelocityWindow,           "rpm");
            dataGridView1.Rows.Add("0x606E", "0",                   "Velocity  Window Time",        s.VelocityWindowTime,       "ms");
            dataGridView1.Rows.Add("0x606F", "0",                   "Velocity  Threshold",          s.VelocityThreshold,        "rpm");
            dataGridView1.Rows.Add("0x6070", "0",                   "Velocity  Threshold Time",     s.VelocityThresholdTime,    "ms");
            dataGridView1.Rows.Add("0x6072", "0",                   "Max Torque",                   s.MaxTorque,                "");
            dataGridView1.Rows.Add("0x607F", "0",                   "Max Profile Velocity",         s.MaxProfileVelocity,       "rpm");
            dataGridView1.Rows.Add("0x6081", "0",                   "Profile Velocity",             profileVelocity,            "rpm");
            dataGridView1.Rows.Add("0x6083", "0",                   "Profile Acceleration",         s.ProfileAcceleration,      "rpm/s");
            dataGridView1.Rows.Add("0x6084", "0",                   "Profile Deceleration",         s.ProfileDeceleration,      "rpm/s");
            dataGridView1.Rows.Add("0x6085", "0",                   "Quick Stop Deceleration",      s.QuickStopDeceleration,    "rpm/s");
            dataGridView1.Rows.Add("0x6087", "0",                   "Torque Slope",                 s.TorqueSlope,              "");
            dataGridView1.Rows.Add("0x60C5", "0",                   "Max Acceleration",             s.MaxAcceleration,          "rpm/s");
        }
        private bool CommitDefaultValueSettings()
        {
            Settings s = Settings.Default;
            // Each row is parsed on its own and the first failure returns false. Fields assigned
            // before the failing row stay changed in Settings.Default, but Save is not reached. A
            // null cell makes ToString throw, which is caught the same way.
            try
            {
                // Rows 0 and 1 parse as UInt32. The other numeric rows parse as UInt16, so "70000"
                // overflows and "-5" fails, both returning false.
                s.FollowingErrorWindow = UInt32.Parse(dataGridView1[3, 0].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.FollowingErrorTimeout = UInt32.Parse(dataGridView1[3, 1].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.VelocityWindow = UInt16.Parse(dataGridView1[3, 2].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.VelocityWindowTime = UInt16.Parse(dataGridView1[3, 3].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.VelocityThreshold = UInt16.Parse(dataGridView1[3, 4].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.VelocityThresholdTime = UInt16.Parse(dataGridView1[3, 5].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.MaxTorque = UInt16.Parse(dataGridView1[3, 6].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.MaxProfileVelocity = UInt16.Parse(dataGridView1[3, 7].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                // Profile velocity is stored as unparsed text, so any non-null entry is accepted
                // here.
                s.ProfileVelocity = dataGridView1[3, 8].Value.ToString();
            }
            catch
            {
                return false;
            }

            try
            {
                s.ProfileAcceleration = UInt16.Parse(dataGridView1[3, 9].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.ProfileDeceleration = UInt16.Parse(dataGridView1[3, 10].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.QuickStopDeceleration = UInt16.Parse(dataGridView1[3, 11].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.TorqueSlope = UInt16.Parse(dataGridView1[3, 12].Value.ToString());
            }
            catch
            {
                return false;
            }

            try
            {
                s.MaxAcceleration = UInt16.Parse(dataGridView1[3, 13].Value.ToString());
            }
            catch
            {
                return false;
            }

            Settings.Default.Save();
            return true;
        }
        #endregion

        #region Fieldbus-specific tab settings
        private bool ReadFieldbusSettings()
        {
            Settings s = Settings.Default;
            try
            {
                // A stored value outside the spinner's 10 to 10000 range throws. The method then
                // returns at once, and the later fieldbus controls keep their designer values.
                nu_sdoInitTimeoutX20.Value = s.SdoInitTimeoutX20;
            }
            catch
            {
                return false;
            }
            try
            {
                nu_sdoTransferTimeoutX20.Value = s.SdoTransferTimeoutX20;
            }
            catch
            {
                return false;
            }
            try
            {
                cb_ecatAutoPdoMapping.Checked = s.EcatAutoPdoMap;
            }
            catch
            {
                return false;
            }
            try
            {
                // Both switch-frequency combos are DropDownList, so assigning Text is meant to
                // select the item whose text matches.
                cB_EcatSwitchFrequency.Text  = s.EcatSwitchFrequency;
            }
            catch
            {
                return false;
            }
            try
            {
                cB_EplSwitchFrequency.Text = s.EplSwitchFrequency;
            }
            catch
            {
                return false;
            }
            return true;
        }
        private bool CommitFieldbusSettings()
        {
            Settings s = Settings.Default;
            try
            {
                // The casts truncate the decimal spinner values to int. This method does not call
                // Save itself.
                s.SdoInitTimeoutX20 = (int)nu_sdoInitTimeoutX20.Value;
            }
            catch
            {
                return false;
            }
            try
            {
                s.SdoTransferTimeoutX20 = (int)nu_sdoTransferTimeoutX20.Value;
            }
            catch
            {
                return false;
            }
            try
            {
                s.EcatAutoPdoMap = cb_ecatAutoPdoMapping.Checked;
            }
            catch
            {
                return false;
            }
            try
            {
                s.EcatSwitchFrequency = cB_EcatSwitchFrequency.Text;
            }
            catch
            {
                return false;
            }
            try
            {
                s.EplSwitchFrequency = cB_EplSwitchFrequency.Text;
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Configuration tab settings
        private bool ReadConfigParamSettings()
        {
            // The two check boxes are read and stored independently; nothing here links asking for
            // a PID calculation to the automatic option.
            cbox_AutoPID.Checked = Settings.Default.AutomaticPIDCalculation;
            cbox_AskForAutoPID.Checked = Settings.Default.AskForPIDCalculation;
            return true;
        }
        private bool CommitConfigParamSettings()
        {
            Settings.Default.AutomaticPIDCalculation = cbox_AutoPID.Checked;
            Settings.Default.AskForPIDCalculation = cbox_AskForAutoPID.Checked;
            return true;
        }
        #endregion

        #region Drive controls tab settings
        /// <summary>
        /// Read the drive units settings to show them in the UI
        /// </summary>
        private bool ReadDriveUnitsSettings()
        {
            // The enum value is used directly as the list position, so the combo items must follow
            // the enum numbering (position: deg, rad, rev). A value past the last item makes
            // SelectedIndex throw.
            cb_PositionUnit.SelectedIndex = (int)GlobalSettings.Instance.CurrentPositionUnit;
            cb_VelocityUnit.SelectedIndex = (int)GlobalSettings.Instance.CurrentVelocityUnit;
            cb_AccUnit.SelectedIndex = (int)GlobalSettings.Instance.CurrentAccelerationUnit;
            return true;
        }

        /// <summary>
        /// Set the drive units
        /// </summary>
        private bool CommitDriveUnitsSettings()
        {
            // Writes to the GlobalSettings singleton rather than Settings.Default. The hidden
            // jerk-unit combo is neither read nor committed.
            GlobalSettings.Instance.CurrentPositionUnit = (Dorrevia.Toolbox.BusinessLogic.DriveControl.PositionUnits)cb_PositionUnit.SelectedIndex;
            GlobalSettings.Instance.CurrentVelocityUnit = (Dorrevia.Toolbox.BusinessLogic.DriveControl.VelocityUnits)cb_VelocityUnit.SelectedIndex;
            GlobalSettings.Instance.CurrentAccelerationUnit = (Dorrevia.Toolbox.BusinessLogic.DriveControl.AccelerationUnits)cb_AccUnit.SelectedIndex;
            return true;
        }
        #endregion

        private void watchListInterval_ValueChanged(object sender, EventArgs e)
        {

        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }

        #endregion

        public void GoToDefaultValues()
        {
            // Lets a caller open the dialog directly on the default-value grid; selecting the tab
            // works before the form is shown.
            this.tabControl.SelectedTab = this.defaultValuesTabPage;
        }
    }
}
