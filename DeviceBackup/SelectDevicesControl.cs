/*
 * User control with two list views, for free and for selected devices, between which device items
 * are moved by the four arrow buttons or from code. AddDevices clears both lists, creates a
 * matching group for each device type in each list, and fills only the free list, storing each
 * Device in its item's Tag. SelectDevices then highlights the matching free items and moves them
 * across. Every move goes through MoveItems, which puts each item into the same-named group of its
 * new list, resizes the columns and raises SelectedDevicesChanged. SelectedDevices and Devices
 * rebuild their results from the item Tags on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.DeviceBackup
{
    internal enum enumSelection { ALL, SELECTED }

    public partial class DeviceSelection : UserControl
    {
        /// <summary>
        /// Raised after AddDevices and after every move, even a move in which nothing was selected.
        /// </summary>
        public event EventHandler SelectedDevicesChanged;

        public DeviceSelection()
        {
            InitializeComponent();
        }

        public IEnumerable<Device> SelectedDevices
        {
            get
            {
                // A new list is built on each read, so callers get a snapshot that later moves
                // leave unchanged; an item whose Tag is not a Device yields a null entry.
                return new List<Device>(lv_SelectedDevices.Items.Cast<ListViewItem>().Select(item => item.Tag as Device));
            }
        }

        public IEnumerable<Device> Devices
        {
            get
            {
                // Free devices come first, then selected ones, which together are every device
                // added by the last AddDevices.
                var devices = new List<Device>(lv_FreeDevices.Items.Cast<ListViewItem>().Select(item => item.Tag as Device));
                devices.AddRange(this.SelectedDevices);
                return devices;
            }
        }

        /// <summary>
        /// This property is write-only and changes only the free list's MultiSelect. The all-items
        /// buttons are shown only when multi-selection is on.
        /// </summary>
        public bool MultiSelection
        {
            set
            {
                this.lv_FreeDevices.MultiSelect = value;
                this.btn_SelectAll.Visible = value;
                this.btn_UnselectAll.Visible = value;
            }
        }

        public void Clear()
        {
            lv_FreeDevices.Items.Clear();
            lv_SelectedDevices.Items.Clear();
            // Groups are cleared as well, so AddDevices can recreate them without duplicates.
            lv_FreeDevices.Groups.Clear();
            lv_SelectedDevices.Groups.Clear();
        }

        /// <summary>
        /// Add the provided devices to the free device list
        /// </summary>
        /// <param name="deviceList">list of devices to add</param>
        public void AddDevices(Dictionary<enumDeviceType, List<Device>> deviceList)
        {
            this.Clear();

            foreach (enumDeviceType deviceType in deviceList.Keys)
            {
                // Both lists get a group with the same Name, the enum name, so MoveItems can find
                // the matching group in the target list. The header is upper-cased, so a type
                // named Foo shows as FOO.
                ListViewGroup listViewGroupFree = new ListViewGroup(deviceType.ToString(), deviceType.ToString().ToUpper());
                ListViewGroup listViewGroupSelected = new ListViewGroup(deviceType.ToString(), deviceType.ToString().ToUpper());
                this.lv_FreeDevices.Groups.Add(listViewGroupFree);
                this.lv_SelectedDevices.Groups.Add(listViewGroupSelected);

                foreach (Device dev in deviceList[deviceType])
                {
                    // The columns show the device ID and the firmware's application type name, and
                    // the Device itself is kept in Tag for later lookup.
                    var item = new ListViewItem(new string[] { dev.ID.ToString(), dev.FirmwareVersion.ApplicationTypeName }, listViewGroupFree);
                    item.Tag = dev;
                    this.lv_FreeDevices.Items.Add(item);
                }
            }

            this.lv_FreeDevices.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            // Raised even when the dictionary was empty, so listeners see the cleared state.
            this.OnSelectedDevicesChanged(new EventArgs());
        }

        /// <summary>
        /// Select matching devices in free device list.
        /// </summary>
        /// <param name="devices">list of devices</param>
        public void SelectDevices(IEnumerable<Device> devices)
        {
            // Matching is by ID, not by reference, and a device missing from the free list is
            // ignored. Free items already highlighted before the call are moved too, because
            // MoveItems takes the whole SelectedItems set.
            foreach (var device in devices)
            {
                foreach (ListViewItem item in this.lv_FreeDevices.Items)
                {
                    if ((item.Tag as Device).ID == device.ID)
                    {
                        item.Selected = true;
                    }
                }
            }

            this.MoveItems(enumSelection.SELECTED, this.lv_FreeDevices, this.lv_SelectedDevices);
        }

        /// <summary>
        /// Move Item(s) from fromList List to toList List
        /// </summary>
        /// <param name="selection">SELECTED to move selected items only, ALL to move all items</param>
        /// <param name="fromList">source list view</param>
        /// <param name="toList">target list view</param>
        private void MoveItems(enumSelection selection, ListView fromList, ListView toList)
        {
            var groupName = string.Empty;
            var items = (selection == enumSelection.SELECTED) ? (System.Collections.ICollection)fromList.SelectedItems
                                                              : fromList.Items;

            foreach (ListViewItem item in items)
            {
                // The group name is read before the item is removed, so it can be placed into the
                // target list's group of the same name.
                groupName = item.Group.Name;
                fromList.Items.Remove(item);
                toList.Items.Add(item);
                item.Group = toList.Groups[groupName];
            }

            // Both lists are resized, because one lost rows and the other gained them.
            fromList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            toList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

            this.OnSelectedDevicesChanged(new EventArgs());
        }

        private void OnSelectedDevicesChanged(EventArgs e)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            this.SelectedDevicesChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The four buttons differ only in scope (ALL or SELECTED) and in direction: the first two
        /// move from the free list to the selected list, and the last two move back.
        /// </summary>
        private void btn_SelectAll_Click(object sender, EventArgs e)
        {
            this.MoveItems(enumSelection.ALL, this.lv_FreeDevices, this.lv_SelectedDevices);
        }

        private void btn_SelectDevice_Click(object sender, EventArgs e)
        {
            MoveItems(enumSelection.SELECTED, this.lv_FreeDevices, this.lv_SelectedDevices);
        }
        private void btn_UnselectDevice_Click(object sender, EventArgs e)
        {
            this.MoveItems(enumSelection.SELECTED, this.lv_SelectedDevices, this.lv_FreeDevices);
        }

        private void btn_UnselectAll_Click(object sender, EventArgs e)
        {
            this.MoveItems(enumSelection.ALL, this.lv_SelectedDevices, this.lv_FreeDevices);
        }
    }
}
