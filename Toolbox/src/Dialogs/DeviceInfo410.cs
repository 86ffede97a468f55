/*
 * Shows a read-only information window for a device, at most one per device at a time. ShowInfo
 * looks the device up in the static m_openInfos table, creates and shows a window only when none
 * is open, and brings the window forward either way. The FormClosed handler removes the entry so
 * the next call builds a fresh window. Assigning Device fills the labels, picture and title from
 * the device's firmware version.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Properties;

namespace Dorrevia.Toolbox.Dialogs
{
    partial class DeviceInfo410 : Form
    {
        public static void ShowInfo(Dorrevia.Toolbox.BusinessLogic.Device device, MainForm parentForm)
        {
            DeviceInfo410 info;
            if (m_openInfos.ContainsKey(device))
            {
                info = m_openInfos[device];
            }
            else
            {
                info = new DeviceInfo410();
                info.Device = device;
                // Removing on close keeps the table from handing back a closed form.
                info.FormClosed += delegate { m_openInfos.Remove(device); };
                m_openInfos.Add(device, info);
                // Shown modeless and owned by parentForm, so ShowInfo returns at once.
                info.Show(parentForm);
            }

            if (!info.Focused)
            {
                info.Activate();
            }
        }

        /// <summary>
        /// Write-only; it writes into the designer's controls, so it must be set after
        /// InitializeComponent has run.
        /// </summary>
        Device Device
        {
            set
            {
                lbl_deviceAlias.Text = value.ToString() + ":";
                // Families other than the three listed leave pictureBox1 without an image.
                switch (ApplicationTypes.ProductFamily(value.FirmwareVersion.ApplicationTypeCode))
                {
                    case ApplicationTypes.ProductType.DeviceProfile:
                        pictureBox1.Image = Resources.ISD410_180x130;
                        break;
                    case ApplicationTypes.ProductType.ChargeBox:
                        pictureBox1.Image = Resources.CBOX_180x130;
                        break;
                    case ApplicationTypes.ProductType.Chopper:
                        pictureBox1.Image = Resources.EBOX_180x130;
                        break;
                }

                lbl_deviceType.Text = value.FirmwareVersion.ApplicationTypeName;
                if (value.FirmwareVersion.SoftwareType != null)
                {
                    lbl_swType.Text = value.FirmwareVersion.SoftwareType.SoftwareTypeName;
                }
                else
                {
                    lbl_swType.Text = "Unknown software type";
                }
                lbl_firmwareVer.Text = value.FirmwareVersion.VersionString;
                Text = string.Format("Device Information - {0} [ID={1}]", value.DeviceType.ToString(), value.ID);
                lbl_productCode.Text = value.FirmwareVersion.ApplicationTypeCode.ToString();
                lbl_productDescription.Text = value.FirmwareVersion.ApplicationTypeName;
            }
        }

        public DeviceInfo410()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Touched only by ShowInfo and the FormClosed handler it installs.
        /// </summary>
        private static Dictionary<Dorrevia.Toolbox.BusinessLogic.Device, DeviceInfo410> m_openInfos = new Dictionary<Dorrevia.Toolbox.BusinessLogic.Device, DeviceInfo410>();
    }
}
