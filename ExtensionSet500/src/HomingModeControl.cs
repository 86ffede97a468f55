/*
 * Lets the user choose a homing method for a drive, edit that method's parameters in a grid and
 * start homing. SetDevice must run first: it binds the HomingControl for the device, updates its
 * configuration and shows the dual analog input settings in six labels. Each click on the
 * drop-down reloads it with the methods available on the device. Picking one rebuilds the grid,
 * with each row tagged with its parameter so that cell validation can write edits back. The start
 * button switches the drive to homing mode, waits for that mode to be confirmed, rebuilds the grid
 * and then starts or continues homing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class HomingModeControl : UserControl
    {
        #region Public Members

        public decimal HomingOffset
        {
        	get
        	{
                return 0.0M;
            }
            set
            {
            	
            }
        }
        
        /// <summary>
        /// Returns null until SetDevice has set the homing control.
        /// </summary>
        public Toolbox.BusinessLogic.DeviceImplementation.DriveDevice Device
        {
            get
            {
                if (m_homingControl == null)
                {
                    return null;
                }
                return m_homingControl.Device;
            }
        }

        #endregion //Public Members

        private HomingControl m_homingControl = null;
        /// <summary>
        /// Dereferences m_homingControl without a check, so this can only be used after SetDevice.
        /// </summary>
        private DriveControlDs402 DriveControl { get { return m_homingControl.DriveControl; } }

        #region Contructors
        public HomingModeControl()
        {
            InitializeComponent();
        }
        #endregion //Contructors

        #region Device
        public void SetDevice(BusinessLogic.DeviceImplementation.DriveDevice device)
        {
            // The configuration is updated before the labels are filled, so the labels show the
            // values read after that update.
            m_homingControl = HomingControl.GetHomingControl(DriveControlDs402.GetDriveControl(device));
            m_homingControl.HomingConfiguration.UpdateConfig(true);
            UpdateDualAnalogUserInputs();
        }
        #endregion //Device

        #region Private Members
        private void UpdateDualAnalogUserInputs()
        {
            DualAnalogUserInputsConfig dai_cfg = m_homingControl.HomingConfiguration.DualAnalogUserInputs;
            lbl_fi1.Text = dai_cfg.FunctionInput1.ToString();
            lbl_d1.Text = dai_cfg.DebounceCount1.ToString();
            lbl_pi1.Text = dai_cfg.PolarityInput1.ToString();
            lbl_fi2.Text = dai_cfg.FunctionInput2.ToString();
            lbl_d2.Text = dai_cfg.DebounceCount2.ToString();
            lbl_pi2.Text = dai_cfg.PolarityInput2.ToString();
        }
        
        private List<HomingMethod> GetAvailableHomingMethods()
        {
            // Keeps only the methods that the current device reports as available, copied into a
            // new list for the ComboBox data source.
            return new List<HomingMethod>(m_homingControl.AllHomingMethods.Where(method => method.IsAvailableOnDrive(Device)));
        }
        
        private void UpdateAvailableHomingMethods()
        {
            List<HomingMethod> available_methods = GetAvailableHomingMethods();
            this.dd_homingMethod.DataSource = available_methods;
            this.dd_homingMethod.DisplayMember = "Name";
        }

        private void dd_homingMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the grid and disabling the button come first, so a method that is
            // unavailable leaves an empty grid and a disabled button.
            DisableHomingControl();
            if (dd_homingMethod.SelectedItem != null)
            {
                HomingMethod homingMethod = dd_homingMethod.SelectedItem as HomingMethod;
                if (homingMethod.IsAvailableOnDrive(Device))
                {
                    EnableHomingControl();
                    m_homingControl.CurrentHomingMethod = homingMethod;
                    foreach (IHomingParameter param in homingMethod.Parameters)
                    {
                        int rowIndex = dataGridView1.Rows.Add(param.Name, param.ScaledValue);
                        // The Tag holds the parameter object itself, and
                        // dataGridView1_CellValidating reads it back to store edited values.
                        dataGridView1.Rows[rowIndex].Tag = param;
                    }
                }
                else
                {
                    string message = string.Format("{0} is currently not available on {1}.", homingMethod.Name,
                        Device.ToString());
                    MessageBox.Show(this.ParentForm, message, "Homing method", MessageBoxButtons.OK);
                }
            }
        }
        
        private void DisableHomingControl()
        {
            dataGridView1.Rows.Clear();
            btn_startHoming.Enabled = false;
        }

        private void EnableHomingControl()
        {
            btn_startHoming.Enabled = true;
        }

        private void btn_startHoming_Click(object sender, EventArgs e)
        {
            if (EnterHomingMode())
            {
                HomingMethod method = dd_homingMethod.SelectedItem as HomingMethod;
                if (method != null && method.IsAvailableOnDrive(Device))
                {
                    // Re-running the selection handler after the mode switch rebuilds the grid
                    // from the current parameter values and re-enables the button before homing
                    // starts.
                    dd_homingMethod_SelectedIndexChanged(null, null);
                    m_homingControl.StartOrContinueHoming();
                }
            }
        }

        private bool EnterHomingMode()
        {
            // Writes the homing mode id as a signed byte to object 0x6060, the DS402 modes of
            // operation object.
            DriveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>[] { new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6060), (sbyte)DriveModes.HomingMode.ModeId) });
            // Wait to make sure the drive controller goes into homing mode instead of velocity mode
            // it will immediately sense if the velocity is 0 and go in homing mode
            // Or if we stay in for too long we can assume that the drive is spinning and is in velocity mode
            System.Threading.Thread.Sleep(300);
            // Polls every 100 ms for at most 20 rounds, so the UI thread blocks for up to about
            // 2.3 s including the first 300 ms. For example, if the mode is confirmed on the third
            // check, the method returns after about 500 ms. On timeout it returns false and homing
            // is not started.
            for (int timeout_ms = 2000; DriveControl.CurrentMode.ModeId != DriveModes.HomingMode.ModeId && timeout_ms > 0; timeout_ms -= 100)
            {
                System.Threading.Thread.Sleep(100);
            }
            return DriveControl.CurrentMode == DriveModes.HomingMode;
        }
        #endregion //Private Members

        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only the value column, index 1, is checked, because the parameter column is
            // read-only.
            if (e.ColumnIndex != 1)
            {
                return;
            }

            IHomingParameter param = dataGridView1.Rows[e.RowIndex].Tag as IHomingParameter;
            if (param == null)
            {
                return;
            }

            double val = 0;
            // If the text does not convert to a double, for example "abc", Cancel keeps the user
            // in the cell and the parameter keeps its old value.
            try
            {
                val = Convert.ToDouble(e.FormattedValue);
            }
            catch (Exception)
            {
                e.Cancel = true;
                return;
            }
            param.ScaledValue = val;
        }

        private void dd_homingMethod_Click(object sender, EventArgs e)
        {
            // Reloading on every click means the list reflects what the device offers when the
            // drop-down is opened.
            UpdateAvailableHomingMethods();
        }
    }
}
