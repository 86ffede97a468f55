/*
 * Builds the main window's device list, its status label and its Network, Device and Options
 * menus, and keeps them in step with the BusManager and DeviceManager singletons.
 * InitializeDeviceJobs creates the controls and menus, subscribes to both managers' events and
 * unsubscribes on FormClosed. Menu actions go through SelectBusType, Connect, Disconnect,
 * SearchDevices and the device methods. These change the managers and then call RefreshBusState or
 * RefreshDeviceList. Manager events that may arrive on other threads are passed to the UI thread
 * with BeginInvoke before those refreshes run, and the selected list row is the device for every
 * Device menu action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.DeviceEnvironment;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.Properties;

namespace Dorrevia.Toolbox
{
    /// <summary>
    /// The main window's device jobs: fieldbus and network, device search, the device list,
    /// online/offline, the device environment, device information, options and the emergency
    /// dialog.
    /// </summary>
    public partial class MainForm
    {
        private ListView lv_devices;
        private Splitter splitter_devices;
        private ToolStripStatusLabel lbl_busState;

        partial void InitializeDeviceJobs()
        {
            // EmergencyDialog gets this form before any EmergencyReceived handler is attached
            // below.
            EmergencyDialog.MainForm = this;

            // Device list on the left of the dock panel.
            lv_devices = new ListView();
            lv_devices.Dock = DockStyle.Left;
            lv_devices.Width = 260;
            lv_devices.View = View.Details;
            lv_devices.FullRowSelect = true;
            lv_devices.HideSelection = false;
            lv_devices.MultiSelect = false;
            lv_devices.Columns.Add("Device", 120);
            lv_devices.Columns.Add("Firmware", 70);
            lv_devices.Columns.Add("State", 60);
            // OpenDeviceEnvironment does nothing for a null device, so a double-click with no row
            // selected is harmless.
            lv_devices.DoubleClick += (sender, e) => OpenDeviceEnvironment(SelectedDevice);
            splitter_devices = new Splitter();
            splitter_devices.Dock = DockStyle.Left;

            StatusStrip statusStrip = new StatusStrip();
            lbl_busState = new ToolStripStatusLabel();
            statusStrip.Items.Add(lbl_busState);

            Controls.Add(splitter_devices);
            Controls.Add(lv_devices);
            Controls.Add(statusStrip);
            // Docking goes from the last control to the first: the menu and the status bar span
            // the window, the device list and its splitter take the left, the dock panel the rest.
            lv_devices.BringToFront();
            splitter_devices.BringToFront();
            dockPanel.BringToFront();
            statusStrip.SendToBack();
            menuStrip.SendToBack();

            // Network menu
            ToolStripMenuItem networkMenu = new ToolStripMenuItem("&Network");
            ToolStripMenuItem fieldbusMenu = new ToolStripMenuItem("&Fieldbus");
            // Each bus type except None gets an entry whose Tag holds the value, so the shared
            // click lambda reads the chosen bus from its sender.
            foreach (enumBusType busType in Enum.GetValues(typeof(enumBusType)).Cast<enumBusType>().Where(b => b != enumBusType.None))
            {
                ToolStripMenuItem item = new ToolStripMenuItem(busType.ToString()) { Tag = busType };
                item.Click += (sender, e) => SelectBusType((enumBusType)((ToolStripItem)sender).Tag);
                fieldbusMenu.DropDownItems.Add(item);
            }
            // Check marks are set on each opening, because the current bus can also change outside
            // this menu.
            fieldbusMenu.DropDownOpening += (sender, e) =>
            {
                foreach (ToolStripMenuItem item in fieldbusMenu.DropDownItems)
                    { item.Checked = (enumBusType)item.Tag == BusManager.Instance.CurrentBusType; }
            };

            ToolStripMenuItem connectMenu = new ToolStripMenuItem("&Connect");
            // A disabled placeholder. FillNetworks rebuilds the entries each time the submenu
            // opens, so the list follows the bus manager's current networks.
            connectMenu.DropDownItems.Add(new ToolStripMenuItem("(no networks)") { Enabled = false });
            connectMenu.DropDownOpening += (sender, e) => FillNetworks(connectMenu);

            ToolStripMenuItem disconnectItem = new ToolStripMenuItem("&Disconnect", null, (sender, e) => Disconnect());
            // Cyclic mode (the Toolbox as fieldbus master, process data every cycle) is chosen
            // before connecting: EtherCAT and POWERLINK read the flag when they connect.
            ToolStripMenuItem cyclicItem = new ToolStripMenuItem("C&yclic mode", null, (sender, e) => CyclicCommunication = !CyclicCommunication);
            // POWERLINK only: reach the devices through the PLC (X20) gateway or directly.
            ToolStripMenuItem x20Item = new ToolStripMenuItem("Communication over &X20", null, (sender, e) =>
                BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20 = !BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20);
            // Both switches are refreshed on opening and locked while online. X20 applies only on
            // POWERLINK, and cyclic mode only on EtherCAT or POWERLINK.
            networkMenu.DropDownOpening += (sender, e) =>
            {
                x20Item.Checked = BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20;
                x20Item.Enabled = BusManager.Instance.OnlineState != OnlineState.online && BusManager.Instance.CurrentBusType == enumBusType.EplBus;
                cyclicItem.Checked = CyclicCommunication;
                cyclicItem.Enabled = BusManager.Instance.OnlineState != OnlineState.online
                    && (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus || BusManager.Instance.CurrentBusType == enumBusType.EplBus);
            };
            ToolStripMenuItem searchItem = new ToolStripMenuItem("&Search devices...", null, (sender, e) => SearchDevices());
            ToolStripMenuItem offlineMenu = new ToolStripMenuItem("Add &offline device");
            offlineMenu.DropDownItems.Add(new ToolStripMenuItem("(no device descriptions)") { Enabled = false });
            offlineMenu.DropDownOpening += (sender, e) => FillOfflineDevices(offlineMenu);
            // Each click opens a new modeless window owned by this form.
            ToolStripMenuItem topologyItem = new ToolStripMenuItem("POWERLINK network &topology...", null, (sender, e) => new EplNetworkTopologyForm(this).Show(this));
            ToolStripMenuItem idAssignmentItem = new ToolStripMenuItem("CAN &ID assignment...", null, (sender, e) => new IdAssignmentForm().Show(this));
            ToolStripMenuItem pdoMappingItem = new ToolStripMenuItem("EtherCAT &PDO mapping...", null, (sender, e) => new EcPdoMappingMultiForm().Show(this));
            networkMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                fieldbusMenu, cyclicItem, x20Item, connectMenu, disconnectItem, new ToolStripSeparator(),
                searchItem, offlineMenu, new ToolStripSeparator(),
                topologyItem, idAssignmentItem, pdoMappingItem
            });

            // Device menu, also the device list's context menu
            ToolStripMenuItem deviceMenu = new ToolStripMenuItem("&Device");
            // Called twice because a ToolStripItem can sit on only one strip; adding the same
            // items to the context menu would take them out of the Device menu.
            deviceMenu.DropDownItems.AddRange(CreateDeviceMenuItems());
            ContextMenuStrip deviceContextMenu = new ContextMenuStrip();
            deviceContextMenu.Items.AddRange(CreateDeviceMenuItems());
            lv_devices.ContextMenuStrip = deviceContextMenu;

            ToolStripMenuItem optionsMenu = new ToolStripMenuItem("&Options");
            optionsMenu.DropDownItems.Add(new ToolStripMenuItem("&Options...", null, (sender, e) => ShowOptions()));

            // Network and Device go right after the menu strip's first item, and Options goes
            // last.
            menuStrip.Items.Insert(1, networkMenu);
            menuStrip.Items.Insert(2, deviceMenu);
            menuStrip.Items.Add(optionsMenu);

            DeviceManager.Instance.DeviceAdded += DeviceManager_DeviceAdded;
            // Removals and online-state changes only need the list redrawn, so both share one
            // handler.
            DeviceManager.Instance.DeviceRemoved += DeviceManager_DeviceChanged;
            DeviceManager.Instance.DeviceOnlineStateChanged += DeviceManager_DeviceChanged;
            BusManager.Instance.Connected += BusManager_Changed;
            BusManager.Instance.Disconnected += BusManager_Changed;

            // Devices present now get the emergency handler here; devices added later get it in
            // DeviceManager_DeviceAdded.
            foreach (Device device in DeviceManager.Instance.Devices)
                { device.EmergencyReceived += Device_EmergencyReceived; }

            this.Shown += (sender, e) =>
            {
                if (Settings.Default.ShowOptionsOnStart)
                    { ShowOptions(); }
            };
            // The managers are singletons that outlive this form; without this, their events would
            // keep calling handlers of a closed form.
            this.FormClosed += (sender, e) =>
            {
                DeviceManager.Instance.DeviceAdded -= DeviceManager_DeviceAdded;
                DeviceManager.Instance.DeviceRemoved -= DeviceManager_DeviceChanged;
                DeviceManager.Instance.DeviceOnlineStateChanged -= DeviceManager_DeviceChanged;
                BusManager.Instance.Connected -= BusManager_Changed;
                BusManager.Instance.Disconnected -= BusManager_Changed;
            };

            // Fills the list and the status label from the state the managers already hold.
            RefreshDeviceList();
            RefreshBusState();
        }

        /// <summary>
        /// Builds a new set of items on each call. Each action reads SelectedDevice when it is
        /// clicked, not when the items are built.
        /// </summary>
        private ToolStripItem[] CreateDeviceMenuItems()
        {
            return new ToolStripItem[]
            {
                new ToolStripMenuItem("Go &online", null, (sender, e) => GoOnline(SelectedDevice)),
                new ToolStripMenuItem("Go o&ffline", null, (sender, e) => GoOffline(SelectedDevice)),
                new ToolStripSeparator(),
                new ToolStripMenuItem("Device &environment", null, (sender, e) => OpenDeviceEnvironment(SelectedDevice)),
                new ToolStripMenuItem("Device &information", null, (sender, e) => ShowDeviceInfo(SelectedDevice)),
                new ToolStripSeparator(),
                new ToolStripMenuItem("&Remove", null, (sender, e) => RemoveDevice(SelectedDevice)),
            };
        }

        /// <summary>
        /// Leaves device as passed in when no row is selected; a row's Tag holds the Device it
        /// shows.
        /// </summary>
        partial void GetSelectedDevice(ref Device device)
        {
            if (lv_devices.SelectedItems.Count > 0)
                { device = lv_devices.SelectedItems[0].Tag as Device; }
        }

        #region Fieldbus and network

        /// <summary>
        /// Afterwards the bus manager holds either busType or, if that was refused, the bus it had,
        /// and the status label shows which.
        /// </summary>
        internal void SelectBusType(enumBusType busType)
        {
            enumBusType current = BusManager.Instance.CurrentBusType;
            // The bus manager may refuse the new type, so reading it back tells whether the change
            // took.
            BusManager.Instance.CurrentBusType = busType;
            if (BusManager.Instance.CurrentBusType != busType)
            {
                // A refused bus has swapped the bus manager's worker all the same: the bus it had is
                // set again, so its connection and networks stay as they were.
                BusManager.Instance.CurrentBusType = current;
                // The refusal goes to the output window, and the bus stays as it was.
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "The fieldbus {0} is not available.", busType);
            }
            else if (busType != current)
            {
                // The device set belongs to one network: the bus it had is disconnected and its
                // devices go.
                BusManager.Instance.CurrentBusType = current;
                // Runs with the old type set back so the disconnect reaches the bus that was in
                // use. For example, with CAN connected and EtherCAT chosen, the CAN connection is
                // closed and its devices cleared, and only then does EtherCAT become current.
                // Choosing the bus that is already current skips all of this.
                Disconnect();
                BusManager.Instance.CurrentBusType = busType;
            }

            RefreshBusState();
        }

        /// <summary>
        /// The cyclic communication flag of the current fieldbus; false on the others.
        /// </summary>
        private bool CyclicCommunication
        {
            get
            {
                switch (BusManager.Instance.CurrentBusType)
                {
                    case enumBusType.EtherCATBus:
                        return BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication;
                    case enumBusType.EplBus:
                        return BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication;
                    default:
                        return false;
                }
            }
            set
            {
                // On other buses the value is dropped and the getter keeps returning false.
                if (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus)
                    { BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication = value; }
                else if (BusManager.Instance.CurrentBusType == enumBusType.EplBus)
                    { BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication = value; }
                // The status label shows the new flag at once.
                RefreshBusState();
            }
        }

        private void FillNetworks(ToolStripMenuItem connectMenu)
        {
            connectMenu.DropDownItems.Clear();
            // A null Networks is read as an empty list, which leaves only the placeholder added
            // below.
            List<INetworkDescriptor> networks = BusManager.Instance.Networks ?? new List<INetworkDescriptor>();
            foreach (INetworkDescriptor network in networks)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(network.NetName) { Tag = network };
                // Only the network in use while online is checked, matched by name.
                item.Checked = BusManager.Instance.OnlineState == OnlineState.online && BusManager.Instance.CurrentNetName == network.NetName;
                item.Click += (sender, e) => Connect((INetworkDescriptor)((ToolStripItem)sender).Tag);
                connectMenu.DropDownItems.Add(item);
            }

            if (connectMenu.DropDownItems.Count == 0)
                { connectMenu.DropDownItems.Add(new ToolStripMenuItem("(no networks)") { Enabled = false }); }
        }

        internal bool Connect(INetworkDescriptor network)
        {
            // One connection at a time: an open one is closed first, which also clears its devices
            // and windows.
            if (BusManager.Instance.OnlineState == OnlineState.online)
                { Disconnect(); }

            bool connected = BusManager.Instance.ConnectToNet(network);
            // CurrentNetwork changes only on success, so after a failure this method leaves it as
            // it was.
            if (connected)
                { BusManager.Instance.CurrentNetwork = network; }
            StandardOutput.WriteLine(connected ? OutputType.Information : OutputType.Error, LoggingLevel.HighLevel,
                connected ? "Connected to {0}." : "Could not connect to {0}.", network.NetName);
            RefreshBusState();
            return connected;
        }

        internal void Disconnect()
        {
            // Tool windows of devices that go away with the network are closed first, and so are
            // their device environments.
            ExtensionEnvironment.Instance.CloseAllExtensions();
            // ToList copies the windows first, because closing one changes dockPanel.Contents
            // while it is being walked.
            foreach (ExtensionForm environment in dockPanel.Contents.OfType<DeviceEnvironment.DeviceEnvironment>().ToList())
                { environment.Close(); }
            BusManager.Instance.DisconnectFromNet();
            // The devices go with it: a search on the next connection creates them anew (on EtherCAT a
            // node's bus, kept while a device holds it, is made for the connection's mode).
            DeviceManager.Instance.CleanUp();
            RefreshBusState();
        }

        private void BusManager_Changed(object sender, EventArgs e)
        {
            // Bus events may come from another thread. The handler posts itself to the UI thread
            // and returns, and that second call does the refresh.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => BusManager_Changed(sender, e)));
                return;
            }
            RefreshBusState();
        }

        private void RefreshBusState()
        {
            // Online on POWERLINK in cyclic mode shows "EplBus: connected to" followed by the net
            // name and " (cyclic)"; offline EtherCAT with the flag set shows "EtherCATBus: not
            // connected (cyclic mode)".
            lbl_busState.Text = BusManager.Instance.OnlineState == OnlineState.online
                ? string.Format("{0}: connected to {1}{2}", BusManager.Instance.CurrentBusType, BusManager.Instance.CurrentNetName, CyclicCommunication ? " (cyclic)" : "")
                : string.Format("{0}: not connected{1}", BusManager.Instance.CurrentBusType, CyclicCommunication ? " (cyclic mode)" : "");
        }

        #endregion

        #region Devices

        /// <summary>
        /// Searches the connected network for devices (IDs 1 to 239) while the search dialog
        /// shows the progress; the devices found are added to the device manager.
        /// </summary>
        internal List<Device> SearchDevices()
        {
            // Returns null without searching when not online; null also comes back when the search
            // returns no list.
            if (BusManager.Instance.OnlineState != OnlineState.online)
            {
                MessageBox.Show(this, "Connect to a network first.", "Device search", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            List<Device> found = null;
            using (DeviceSearchForm dialog = new DeviceSearchForm())
            {
                // The worker sets done once the search has ended, whether it succeeded or not.
                ManualResetEvent done = new ManualResetEvent(false);
                // The search runs on a pool thread while ShowDialog keeps the UI responsive, and
                // dialog.UpdateState receives the progress reports.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // Gives the dialog time to show before the first progress report.
                    Thread.Sleep(200);
                    try
                    {
                        found = BusManager.Instance.SearchForConnectedDevices(1, 239, dialog.UpdateState, false);
                    }
                    finally
                    {
                        done.Set();
                        // done is already set at this point, so the UI thread may have disposed
                        // the dialog, and the exception BeginInvoke then raises is swallowed.
                        try { dialog.BeginInvoke((MethodInvoker)dialog.Close); } catch { /* the dialog is closed already */ }
                    }
                });

                dialog.ShowDialog(this);
                // If the user closes the dialog early, this waits for the search to end, so found
                // is final and the worker has finished using the dialog before it is disposed.
                done.WaitOne();
            }

            if (found != null)
            {
                // One device per node id: a device listed already stays, the one found again is
                // dropped (on EtherCAT both share the node's bus, which serves the first).
                for (int i = 0; i < found.Count; i++)
                {
                    Device listed = DeviceManager.Instance.Devices.FirstOrDefault(d => d.ID == found[i].ID);
                    // For example, if ID 5 is listed already and found again, the new device is
                    // disposed and found keeps the listed one in its place.
                    if (listed != null && listed != found[i])
                        { found[i].Dispose(); found[i] = listed; }
                }
                // Only devices not yet in the manager are added. Because found now holds the
                // listed devices in their places, the count logged includes devices that were
                // listed already.
                DeviceManager.Instance.Add(found.Where(d => !DeviceManager.Instance.Devices.Contains(d)).ToList());
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Device search: {0} device(s) found.", found.Count);
            }

            return found;
        }

        /// <summary>
        /// One entry per application type and firmware described in the Config folder; a click
        /// asks for the ID and adds the device offline.
        /// </summary>
        private void FillOfflineDevices(ToolStripMenuItem offlineMenu)
        {
            offlineMenu.DropDownItems.Clear();
            // The types are read anew on each opening, so the menu follows the current
            // descriptions.
            DeviceManager.Instance.ReadApplicationAndSoftwareTypes();

            foreach (ushort appTypeCode in ApplicationTypes.ApplicationTypeCodes)
            {
                enumDeviceType deviceType = ApplicationTypes.GetDeviceType(appTypeCode);
                foreach (FirmwareVersion firmware in DeviceManager.Instance.AvailableFirmwareDefinitions(deviceType, new[] { appTypeCode }))
                {
                    // The application type is stored on the firmware object kept in Tag, so a
                    // click creates the device for this entry's application type.
                    firmware.ApplicationTypeCode = appTypeCode;
                    ToolStripMenuItem item = new ToolStripMenuItem(string.Format("{0} (firmware {1})", ApplicationTypes.GetPreciseDeviceType(appTypeCode), firmware.Major));
                    item.Tag = firmware;
                    item.Click += (sender, e) => AddOfflineDevice((FirmwareVersion)((ToolStripItem)sender).Tag, null);
                    offlineMenu.DropDownItems.Add(item);
                }
            }

            if (offlineMenu.DropDownItems.Count == 0)
                { offlineMenu.DropDownItems.Add(new ToolStripMenuItem("(no device descriptions)") { Enabled = false }); }
        }

        /// <summary>
        /// Creates a device from its Config description without a network and adds it to the
        /// device manager; without an ID given the user is asked for one.
        /// </summary>
        internal Device AddOfflineDevice(FirmwareVersion firmware, byte? id)
        {
            if (id == null)
            {
                using (SetOfflineId dialog = new SetOfflineId())
                {
                    dialog.Text = "Add offline device";
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                        { return null; }
                    // The dialog keeps the ID within 1 to 239, so the cast to byte loses nothing.
                    // No Device is set on the dialog, so the ID is compared with every visible
                    // device.
                    id = (byte)dialog.ChosenId;
                }
            }

            // For a Drive the name passed becomes "firmware_drive". A null from CreateDevice is
            // returned without anything being added.
            Device device = Device.CreateDevice(BusManager.Instance.CurrentBaudRate, firmware, id.Value,
                "firmware_" + firmware.DeviceType.ToString().ToLower(), Path.Combine(ApplicationFolder, "Config"), false);
            if (device != null)
                { DeviceManager.Instance.Add(device); }

            return device;
        }

        private void RemoveDevice(Device device)
        {
            if (device == null)
                { return; }

            // The device's tool windows are closed before it leaves the manager.
            ExtensionEnvironment.Instance.CloseAllExtensions(device.ToolboxId);
            DeviceManager.Instance.Remove(device);
        }

        internal bool GoOnline(Device device)
        {
            if (device == null)
                { return false; }

            bool online = DeviceManager.Instance.TryGoOnline(device, false);
            // The list is redrawn whether or not the switch succeeded, and the result is passed
            // on.
            RefreshDeviceList();
            return online;
        }

        internal bool GoOffline(Device device)
        {
            if (device == null)
                { return false; }

            // The same holds going offline: null gives false, and the list is redrawn either way.
            bool offline = DeviceManager.Instance.TryGoOffline(device);
            RefreshDeviceList();
            return offline;
        }

        internal ExtensionForm OpenDeviceEnvironment(Device device)
        {
            if (device == null)
                { return null; }

            return ExtensionEnvironment.Instance.LoadAndShowExtension(DeviceEnvironmentFactory.Instance.DeviceEnvironmentExtensionType, device);
        }

        /// <summary>
        /// Opens the information dialog that fits the device's fieldbus and kind.
        /// </summary>
        internal void ShowDeviceInfo(Device device)
        {
            if (device == null)
                { return; }

            // On CAN, drives, CBox and EBox devices use DeviceInfo410, and other CAN devices use
            // DeviceInfo. Buses not listed here also use DeviceInfo.
            switch (device.Bus.BusType)
            {
                case enumBusType.EplBus:
                    DeviceInfo500.ShowInfo(device, this);
                    break;
                case enumBusType.EtherCATBus:
                    DeviceInfo500Ecat.ShowInfo(device, this);
                    break;
                case enumBusType.ProfiNetBus:
                    DeviceInfo500Pn.ShowInfo(device, this);
                    break;
                case enumBusType.CanBus:
                    if (device.DeviceType == enumDeviceType.Drive || device.DeviceType == enumDeviceType.CBox || device.DeviceType == enumDeviceType.EBox)
                        { DeviceInfo410.ShowInfo(device, this); }
                    else
                        { DeviceInfo.ShowInfo(device, this); }
                    break;
                default:
                    DeviceInfo.ShowInfo(device, this);
                    break;
            }
        }

        private void ShowOptions()
        {
            using (OptionsForm options = new OptionsForm())
            {
                options.ShowDialog(this);
            }
        }

        private void DeviceManager_DeviceAdded(object sender, DeviceManager.DeviceEventArgs e)
        {
            // The new device is wired for emergencies before the list is redrawn with it.
            e.device.EmergencyReceived += Device_EmergencyReceived;
            DeviceManager_DeviceChanged(sender, e);
        }

        private void DeviceManager_DeviceChanged(object sender, DeviceManager.DeviceEventArgs e)
        {
            // StateChanged is set before the thread check, so it is set on the raising thread even
            // when the redraw is posted.
            StateChanged = true;
            if (InvokeRequired)
            {
                // Device events may arrive off the UI thread, so the list is redrawn there through
                // BeginInvoke.
                BeginInvoke((MethodInvoker)RefreshDeviceList);
                return;
            }
            RefreshDeviceList();
        }

        private void Device_EmergencyReceived(object sender, EmergencyReceivedEventArgs e)
        {
            // Runs on whichever thread raised the event and passes the device, its code and its
            // message on.
            EmergencyDialog.Show((Device)sender, e.ErrorCode, e.ErrorMessage);
        }

        private void RefreshDeviceList()
        {
            // The selection is read before Clear removes it, and it is restored below by matching
            // the same Device object.
            Device selected = SelectedDevice;
            // BeginUpdate holds repainting until EndUpdate, so the list is not redrawn for each
            // row.
            lv_devices.BeginUpdate();
            lv_devices.Items.Clear();
            // Hidden devices are left out, and the rows are sorted by ID.
            foreach (Device device in DeviceManager.Instance.Devices.Where(d => d.Visible).OrderBy(d => d.ID))
            {
                ListViewItem item = new ListViewItem(new[] { device.ToString(), device.FirmwareVersion.VersionString, device.State.ToString() });
                item.Tag = device;
                item.Selected = device == selected;
                lv_devices.Items.Add(item);
            }
            lv_devices.EndUpdate();
        }

        #endregion
    }
}
