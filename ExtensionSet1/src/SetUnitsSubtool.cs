/*
 * Shows a drive's unit choices and its conversion factor objects in a dialog and writes the edited
 * values back when OK is pressed. OnSetDevice fills the controls: it takes decimal places and unit
 * selections from the drive control's factor group, reads the two shaft revolution counts from
 * object 0x6091 when the device is online, and loads the numerator and divisor pairs of objects
 * 0x6096 and 0x6097. If either object of a pair is missing, its group box is disabled. The
 * spinners' ValueChanged handlers keep the ratio labels current. btnOk_Click stores the units in
 * the global factor settings and writes only the pairs whose group is still enabled. The captured
 * internal state carries no data.
 */
#pragma warning disable
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.ToolboxHelp;
using System;
using System.IO;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    internal partial class SetUnitsSubtool : ExtensionForm
    {
        /// <summary>
        /// Set in OnSetDevice and read only there, for the factor group's current units and decimal
        /// places.
        /// </summary>
        private DriveControlDs402 m_driveControl;

        public SetUnitsSubtool()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Help comes from ExtensionSet1.chm in the Help folder under the application folder, and
        /// is switched on for this form.
        /// </summary>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, @"Help\ExtensionSet1.chm");
            provider.SetShowHelp(this, true); 
        }

        protected override string HelpNamespace { get { return @"Help\ExtensionSet1.chm"; } }

        protected override string HelpKeyword { get { return "Set Units"; } }

        protected override void OnSetDevice()
        {        
            Text = string.Format("Set units [ID = {0}]", this.Device.ID);

            m_driveControl = BusinessLogic.DriveControl.DriveControlDs402.GetDriveControl(this.Device as DriveDevice);

            nu_DecimalPlaces.Value = m_driveControl.FactorGroup.DecimalPlaces;
            // The combo index is the enum's integer value, so each enum's order must match the
            // item order set in the designer. The position list has three items, so a position
            // unit value of 3 or more would make SelectedIndex throw ArgumentOutOfRangeException.
            cb_PositionUnit.SelectedIndex = (int)m_driveControl.FactorGroup.CurrentPositionUnit;
            cb_VelocityUnit.SelectedIndex = (int)m_driveControl.FactorGroup.CurrentVelocityUnit;
            cb_AccUnit.SelectedIndex = (int)m_driveControl.FactorGroup.CurrentAccelerationUnit;
            // The jerk combo is hidden but still holds the current value, so btnOk_Click writes
            // the same jerk unit back.
            cb_jerkUnit.SelectedIndex = (int)m_driveControl.FactorGroup.CurrentJerkUnit;

            // Read drive values...
            if (DeviceManager.Instance.DeviceOnlineState(this.Device) == OnlineState.online)
            {
                // Motor and driving shaft revolutions
                uint motorShaftRev, drivingShaftRev;

                this.Device.ReadSync<uint>(new ODMultiplexer(0x6091, 0x01), out motorShaftRev);
                this.Device.ReadSync<uint>(new ODMultiplexer(0x6091, 0x02), out drivingShaftRev);
                // NumericUpDown rejects values outside Minimum..Maximum, here 1..100 because the
                // designer sets no Maximum. A read of 0 or of 250 throws, and the catch falls back
                // to 1.
                try {
                    nu_MotorShaftRev.Value = motorShaftRev; 
                } catch { nu_MotorShaftRev.Value = nu_MotorShaftRev.Minimum; }
                try {
                    nu_DrivingShaftRev.Value = drivingShaftRev; 
                } catch { nu_DrivingShaftRev.Value = nu_DrivingShaftRev.Minimum; }
            }

            // Velocity factor
            ODEBasic velNum, velDiv;
            // Both subindexes must exist. Because of the short-circuit, the divisor is only looked
            // up once the numerator has been found.
            if (this.Device.TryGetParameter(new ODMultiplexer(0x6096, 0x01), out velNum) && this.Device.TryGetParameter(new ODMultiplexer(0x6096, 0x02), out velDiv))
            {
                // A valid entry supplies its cached value. Otherwise the value is read from the
                // device.
                if (velNum.IsValid)
                {
                    nu_velNum.Value = (velNum as ObjectDictionaryEntry<int>).Value;
                }
                else
                {
                    int value;
                    // Being offline skips the read, and a nonzero ReadSync result counts as a
                    // failed read. Either case uses 1, which is the spinner's minimum.
                    if (this.Device.State != OnlineState.online || this.Device.ReadSync<int>(velNum.Multiplexer, out value) != 0)
                        value = 1;
                    nu_velNum.Value = value;
                }

                if (velDiv.IsValid)
                {
                    nu_velDiv.Value = (velDiv as ObjectDictionaryEntry<int>).Value;
                }
                else
                {
                    int value;
                    if (this.Device.State != OnlineState.online || this.Device.ReadSync<int>(velDiv.Multiplexer, out value) != 0)
                        value = 1;
                    nu_velDiv.Value = value;
                }

                // Called directly because ValueChanged only fires on an actual change. If both
                // spinners keep their default of 1, no event fires and the label would stay " = ".
                OnVelocityFactorChanged();
            }
            else
            {
                // A disabled group also tells btnOk_Click not to write this pair.
                gb_velFactor.Enabled = false; // We do not have the right objects.
            }

            // Acceleration factor
            ODEBasic accNum, accDiv;
            // Same loading rules as the velocity pair, applied to object 0x6097.
            if (this.Device.TryGetParameter(new ODMultiplexer(0x6097, 0x01), out accNum) && this.Device.TryGetParameter(new ODMultiplexer(0x6097, 0x02), out accDiv))
            {
                if (accNum.IsValid)
                {
                    nu_accNum.Value = (accNum as ObjectDictionaryEntry<int>).Value;
                }
                else
                {
                    int value;
                    if (this.Device.State != OnlineState.online || this.Device.ReadSync<int>(accNum.Multiplexer, out value) != 0)
                        value = 1;
                    nu_accNum.Value = value;
                }

                if (accDiv.IsValid)
                {
                    nu_accDiv.Value = (accDiv as ObjectDictionaryEntry<int>).Value;
                }
                else
                {
                    int value;
                    if (this.Device.State != OnlineState.online || this.Device.ReadSync<int>(accDiv.Multiplexer, out value) != 0)
                        value = 1;
                    nu_accDiv.Value = value;
                }

                OnAccelerationFactorChanged();
            }
            else
            {
                gb_accFactor.Enabled = false; // We do not have the right objects.
            }
        }        
       
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            int decimalPlaces = (int)nu_DecimalPlaces.Value;

            // The units go to the global settings instance, not to m_driveControl's factor group.
            // Each cast relies on the combo order matching the enum order.
            FactorGroup.GlobalSettings.Instance.CurrentPositionUnit = (PositionUnits)cb_PositionUnit.SelectedIndex;
            FactorGroup.GlobalSettings.Instance.CurrentVelocityUnit = (VelocityUnits)cb_VelocityUnit.SelectedIndex;
            FactorGroup.GlobalSettings.Instance.CurrentAccelerationUnit = (AccelerationUnits)cb_AccUnit.SelectedIndex;
            FactorGroup.GlobalSettings.Instance.CurrentJerkUnit = (JerkUnits)cb_jerkUnit.SelectedIndex;

            // These are written whether or not they were read at load. If the device was offline
            // then, the spinners still hold the designer default of 1, and that is sent.
            this.Device.Write(new ODMultiplexer(0x6091, 0x01), (uint)nu_MotorShaftRev.Value);
            this.Device.Write(new ODMultiplexer(0x6091, 0x02), (uint)nu_DrivingShaftRev.Value);

            // Enabled was set in OnSetDevice, depending on whether both objects of the pair exist.
            if (gb_velFactor.Enabled)
            {
                this.Device.Write(new ODMultiplexer(0x6096, 0x01), (int)nu_velNum.Value);
                this.Device.Write(new ODMultiplexer(0x6096, 0x02), (int)nu_velDiv.Value);
            }

            if (gb_accFactor.Enabled)
            {
                this.Device.Write(new ODMultiplexer(0x6097, 0x01), (int)nu_accNum.Value);
                this.Device.Write(new ODMultiplexer(0x6097, 0x02), (int)nu_accDiv.Value);
            }

            this.Close();
        }

        /// <summary>
        /// The state holds nothing: Parse ignores its input and DumpState returns an empty string.
        /// </summary>
        public override InternalExtensionState CaptureInternalState()
        {
            var state = new SetUnitsInternalState();
            return state;
        }

        public override string InternalStateType()
        {
            return (typeof(SetUnitsInternalState).AssemblyQualifiedName);
        }

        public override string FormExtensionType()
        {
            return (typeof(SetUnitsSubtool).AssemblyQualifiedName);
        }

        private void OnVelocityFactorChanged()
        {
            // The divisor's minimum of 1 rules out division by zero. The format shows one to four
            // decimals: 3/2 gives "= 1.5", 1/1 gives "= 1.0", and 1/3 gives "= 0.3333".
            decimal factor = (decimal)nu_velNum.Value / (decimal)nu_velDiv.Value;
            lbl_velFactor.Text = "= " + factor.ToString("###0.0###");
        }

        private void OnAccelerationFactorChanged()
        {
            decimal factor = (decimal)nu_accNum.Value / (decimal)nu_accDiv.Value;
            lbl_accFactor.Text = "= " + factor.ToString("###0.0###");
        }

        /// <summary>
        /// Wired in the designer to both velocity spinners, so editing either side refreshes the
        /// ratio.
        /// </summary>
        private void nu_velNum_ValueChanged(object sender, EventArgs e)
        {
            OnVelocityFactorChanged();
        }

        private void nu_velDiv_ValueChanged(object sender, EventArgs e)
        {
            OnVelocityFactorChanged();
        }

        /// <summary>
        /// Wired in the designer to both acceleration spinners, so editing either side refreshes
        /// the ratio.
        /// </summary>
        private void nu_accNum_ValueChanged(object sender, EventArgs e)
        {
            OnAccelerationFactorChanged();
        }

        private void nu_accDiv_ValueChanged(object sender, EventArgs e)
        {
            OnAccelerationFactorChanged();
        }
        
        #region Private classes
        
        /// <summary>
        /// Serialized type for this form's saved state. It has no fields, so nothing is restored.
        /// </summary>
        private class SetUnitsInternalState : InternalExtensionState
        {
            public override void Parse(string dump)
            {
                // Nothing to parse
            }

            public override string DumpState()
            {
                string result = "";

                return result;
            }
        }

        #endregion
    }
}
#pragma warning restore
