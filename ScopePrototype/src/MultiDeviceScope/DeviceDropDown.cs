/*
 * A drop-down that lists a copied set of Device objects, shows each by its NameString, only allows
 * picking from the list, and returns the selected Device or null.
 */
using Dorrevia.Toolbox.BusinessLogic;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.MultiDeviceScope
{
    class DeviceDropDown : ComboBox
    {
        #region Public Properties

        public Device SelectedDevice {
            get {
                if(this.SelectedIndex >=0) {
                   return this.SelectedItem as Device;
                }
                return null;
            }
        }
        #endregion
        public DeviceDropDown()
            :base()
        {

            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public void SetDevices(IEnumerable<Device> devices)
        {
            // The sequence is copied into a List because a DataSource must be a list, not a plain
            // sequence.
            this.DataSource = new List<Device>( devices);
            this.DisplayMember = nameof(Device.NameString);
        }
    }
}
