/*
 * Static helpers for the commissioning sequence: a confirmation prompt before the drive is
 * enabled, control word sending over a mapped PDO or a synchronous write, detection of cyclic
 * status word mapping, and aborting a running procedure. The abort checks the device, its drive
 * control and the active mode in turn, then clears control word bit 4, sends it, waits and
 * switches the drive off.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Threading;

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
    public static class CommissioningUtil
    {
        public static readonly ODMultiplexer controlWordMux = new ODMultiplexer(0x6040);
        public static readonly ODMultiplexer statusWordMux = new ODMultiplexer(0x6041);

        /// <summary>
        /// Delays in milliseconds between control word writes; the acyclic path waits longer
        /// because each write is a synchronous object access.
        /// </summary>
        public const int WAIT_TIME_ACYCLIC = 200;
	    public const int WAIT_TIME_CYCLIC = 35;
        public static bool PromptOnCalibrationStart(IWin32Window owner, string caption, string text)
        {
            // The title and message depends on the type of measurement that requires commissioning.
            // If no text is supplied, the default message will be shown.
            if (text == string.Empty)
            {
                text = "The commissioning procedure will now start. Please note that" +
                    " the drive will be enabled and the shaft will rotate.";
            }

            // Cancel is the default button, so pressing Enter declines; only an explicit OK
            // returns true.
            var dialogResult = MessageBox.Show(owner, text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            return dialogResult == DialogResult.OK;
        }

        public static void SendControlWord(DriveDevice device, DriveControlDs402 driveControl, IControlWord controlWord)
        {
            // If the control word is mapped in either PDO set, it goes out cyclically; otherwise
            // it is written directly to the object.
            if (device.CsPdoIsMapped(controlWordMux, true) || device.UserPdoIsMapped(controlWordMux, true))
            {
                driveControl.UpdateViaPdo(new[] { new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer(0x6040), controlWord.ToODValue()) });
            }
            else
            {
                device.WriteSync(controlWordMux, controlWord.ToODValue());
            }
        }

        public static bool CyclicMode(Device device)
        {
            return device.CsPdoIsMapped(statusWordMux, false) || device.UserPdoIsMapped(statusWordMux, false);
        }

        /// <summary>
        /// Returns false without sending anything on a null device, no drive control or another
        /// active mode; otherwise returns the SwitchOff result.
        /// </summary>
        public static bool AbortCommissioningProcedure(DriveDevice device, enumModesOfOperation commissioningMode)
        {
            if (device == null)
            {
                return false;
            }

            var driveControl = DriveControlDs402.GetDriveControl(device);
            if (driveControl == null)
            {
                return false;
            }

            if (driveControl.CurrentMode.ModeId != commissioningMode)
            {
                return false;
            }

            IControlWord controlWord;

            if (!CyclicMode(device))
            {
                device.ReadSync(controlWordMux, out ushort controlWordValue);
            }
            
            controlWord = driveControl.CurrentControlWord;
            // Clearing bit 4 undoes the false-then-true edge that RunCommissioning sends to start
            // the procedure.
            controlWord[4] = false;
            SendControlWord(device, driveControl, controlWord);

            // The acyclic delay is used in both modes, giving the drive time to act on the cleared
            // bit before switch-off.
            Thread.Sleep(WAIT_TIME_ACYCLIC);

            return device.SwitchOff();
        }
    }
}
