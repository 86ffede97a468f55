/*
 * Shows a modal window of details for one EtherCAT device and keeps at most one such window per
 * device in a static map. ShowInfo creates the window or reuses an open one. The Load event then
 * runs DisplayInfo, which fills the controls from the device's firmware data and from the slave
 * entry that matches the device ID.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.DDEI;
using Dorrevia.Toolbox.Properties;
using Dorrevia.Toolbox.Util;
using WeifenLuo.WinFormsUI.Docking;

#endregion

namespace Dorrevia.Toolbox.Dialogs
{
    internal partial class DeviceInfo500Ecat : Form
    {

        /// <summary>
        /// An entry is added when a window opens and removed by that window's FormClosed handler,
        /// so a device maps to a window only while the window is open.
        /// </summary>
        private static Dictionary<Device, DeviceInfo500Ecat> m_openInfos = new Dictionary<Device, DeviceInfo500Ecat>();

        private Device m_device;
        public DeviceInfo500Ecat()
        {
            InitializeComponent();
        }

        public static void ShowInfo(Device device, MainForm parentForm)
        {
            
            DeviceInfo500Ecat info;
            if (m_openInfos.ContainsKey(device))
            {
                info = m_openInfos[device];
            }
            else
            {
                // m_device must be set before ShowDialog, because the Load event reads it through
                // DisplayInfo.
                info = new DeviceInfo500Ecat() { m_device = device };
                info.FormClosed += delegate(object sender, FormClosedEventArgs e) { m_openInfos.Remove(device); };
                m_openInfos.Add(device, info);
                info.ShowDialog(parentForm);
            }

            if (!info.Focused)
                info.Activate();
        }

        private void DisplayInfo()
        {
            lbl_deviceAlias.Text = m_device.ToString()+":";
            // The product family comes from the application type code. A family that no case
            // matches leaves pictureBox1 with no image, since the designer assigns none.
            byte productFamily = ApplicationTypes.ProductFamily(m_device.FirmwareVersion.ApplicationTypeCode);
            switch (productFamily)
            {
                case (byte)Device.ProductFamilyType.ISD:
                    pictureBox1.Image = Resources.ISD510_180x130;
                    break;
                case (byte)Device.ProductFamilyType.SAB:
                    pictureBox1.Image = Resources.SAB_180x130;
                    break;
                case (byte)Device.ProductFamilyType.DSD:
                    pictureBox1.Image = Resources.DSD_180x130;
                    break;
                
            }
            
            // The firmware data is refreshed before the type name and version are read, so the
            // labels show the refreshed values.
            if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && !m_device.FirmwareVersion.IsFullValid)
                m_device.FirmwareVersion.UpdateFromDevice(m_device, false);

            lbl_deviceType.Text = m_device.FirmwareVersion.ApplicationTypeName;
            lbl_firmwareVer.Text = m_device.FirmwareVersion.VersionString;

            DDEISlave slave;
            // If no slave matches the ID, the boxes keep their placeholder text and the feature
            // icons stay empty.
            if (BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.GetSlave((ushort)m_device.ID, out slave))
            {
                tb_devName.Text = slave.Name;
                tb_slaveIndex.Text = slave.SlaveIndex.ToString();
                tb_configAddr.Text = slave.ConfigAddress.ToString();
                pb_coe.Image = slave.SupportsCoE ? Resources.accept : Resources.error;
                pb_foe.Image = slave.SupportsFoE ? Resources.accept : Resources.error;
                pb_eoe.Image = slave.SupportsEoE ? Resources.accept : Resources.error;
                pb_dc.Image = slave.SupportsDC ? Resources.accept : Resources.error;
            }
        }

        private void DeviceInfo500Ecat_Load(object sender, EventArgs e)
        {
            DisplayInfo();
        }
    }
}
