/*
 * Adds the transfer items to the Drive menu and implements them. A curve's profile is
 * sanity-checked and sent to the drive, or a profile is read from the drive into a new curve. Both
 * paths reach the CAM control of the editor's device through GetCamControl and report to the
 * output pane. The menu items always use profile 1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// The editor's commands that send profiles to the drive and read them back.
    /// </summary>
    public partial class CurveEditor2
    {
        /// <summary>
        /// Implements the partial method declared in the main editor file; these items follow
        /// Sanity check in the Drive menu.
        /// </summary>
        partial void AddDriveCommands(ToolStripMenuItem driveMenu)
        {
            driveMenu.DropDownItems.Add("Send to &drive", null, (s, e) => SendSelectedCurveToDrive());
            driveMenu.DropDownItems.Add("&Read from drive", null, (s, e) => ReadFromDrive(1));
        }

        private CamControl GetCamControl()
        {
            DriveDevice drive = Device as DriveDevice;
            if (drive == null)
            {
                // Any device that is not a DriveDevice ends here, so each transfer command throws
                // instead of sending or reading.
                throw new InvalidOperationException("The editor's device is no drive.");
            }
            return CamControl.GetCamControl(DriveControlDs402.GetDriveControl(drive));
        }

        /// <summary>
        /// Checks curve and, if it passes, sends its profile to the drive under profileIndex.
        /// </summary>
        public bool SendToDrive(Curve curve, int profileIndex)
        {
            List<SanityCheckEntry> entries;
            // A failed check sends nothing; the check has already written its entries to the
            // output pane.
            if (!PerformSanityCheck(curve, out entries))
            {
                return false;
            }
            // The progress callback answers true on every report.
            bool ok = GetCamControl().TransmitCamProfileFile((CamProfile)curve.IsdCurve, profileIndex, percent => true);
            outputWin.OutputText = string.Format("Sending {0} to profile {1}: {2}.\n", curve.Name, profileIndex, ok ? "done" : "failed");
            return ok;
        }

        /// <summary>
        /// Reads the drive's profile profileIndex into a new curve of the project.
        /// </summary>
        public Curve ReadFromDrive(int profileIndex)
        {
            CamProfile profile;
            // Either a false result or a null profile counts as a failed read.
            if (!GetCamControl().GetCamProfileFile(profileIndex, out profile) || profile == null)
            {
                outputWin.OutputText = string.Format("ERROR: profile {0} could not be read from the drive.\n", profileIndex);
                ShowOutputWindow();
                return null;
            }
            if (string.IsNullOrEmpty(profile.Name))
            {
                // An unnamed profile is named after its index, for example "Drive_001" for index
                // 1.
                profile.Name = string.Format("Drive_{0:D3}", profileIndex);
            }
            // AddProfile records the undo step, marks the curve for selection and opens its chart
            // window.
            return AddProfile(profile);
        }

        private void SendSelectedCurveToDrive()
        {
            Curve curve = CurrentCurve;
            if (curve != null)
            {
                SendToDrive(curve, 1);
            }
        }

    }
}
