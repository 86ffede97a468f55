/*
 * Hosts a firmware update window for one device. It loads a firmware package by the Open button or
 * by drag and drop, checks it against the device, mirrors the package and device details into the
 * controls and starts the download on a thread-pool worker. Feedback comes back through the shared
 * FirmwareDownload.CurrentState.StateChanged event, which is filtered to this form's device and
 * marshalled onto the UI thread. The m_loadedImage, m_downloadStarted and m_continueDownloadStatus
 * fields are the state these paths share: they gate the buttons, block closing and stop the
 * spinning indicator. OnSetDevice and the Load handler wire up the events, and FormClosed removes
 * them.
 */
using System;
using Dorrevia.Toolbox.ToolboxHelp;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Dorrevia.Toolbox.BusinessLogic.FirmwareDownload;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    /// <summary>
    /// FirmwareDownloadTool - a window for downloading firmware updates to attached devices.
    /// </summary>
    internal partial class FirmwareDownloadTool : ExtensionForm
    {
        /// <summary>
        /// Configures the help provider for F1 help for this specific form.
        /// </summary>
        /// <param name="provider">The provider to be configured.</param>
        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            // The help file path is built under the application folder, so F1 help does not depend
            // on the process working directory.
            provider.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, "Help\\ExtensionSet1.chm");
            provider.SetShowHelp(this, true);
        }

        /// <summary>
        /// The package currently accepted for download. OpenFile sets it to null whenever a
        /// compatibility check rejects the parsed image, and btn_open_Click clears it before each
        /// new pick.
        /// </summary>
        private BusinessLogic.FirmwareDownload.FirmwareImage m_loadedImage = null;

        /// <summary>
        /// True from the moment a download is queued or a progress report at or below 1.0 arrives,
        /// until a report of exactly 2.0 arrives. While set, it blocks closing the form, accepting
        /// drops and starting a second download.
        /// </summary>
        private bool m_downloadStarted = false;
        /// <summary>
        /// Keeps the spinner loop in UpdateDownloadProc running. The download worker clears it once
        /// FirmwareDownload.DownloadFirmware returns.
        /// </summary>
        private bool m_continueDownloadStatus = false;

        private bool IsImageLoaded
        {
            // An image counts as loaded only if it is non-null and reports itself valid.
            get { return m_loadedImage != null && m_loadedImage.IsValid; }
        }

        /// <summary>
        /// New instance of the download tool.
        /// </summary>
        public FirmwareDownloadTool()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Captures the current set of extension state in an internal format that PreserveState can use. This could also contain a counter and other
        /// aspects of state that can never be serialized.
        /// </summary>
        /// <returns>An internal state object with any unnecessary state fields filled in.</returns>
        public override InternalExtensionState CaptureInternalState()
        {
            // This form keeps nothing that must be restored, so an empty state object is returned.
            return new EmptyExtensionState();
        }

        /// <summary>
        /// Returns the type code of the internalStateType object.
        /// </summary>
        /// <returns></returns>
        public override string InternalStateType()
        {
            // Must name the same type that CaptureInternalState returns.
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        /// <summary>
        /// Returns the type code for this extension used to recreate that extension. Uses the assembly qualified name of the type.
        /// </summary>
        /// <returns>The form extension type.</returns>
        public override string FormExtensionType()
        {
            return typeof(FirmwareDownloadTool).AssemblyQualifiedName;
        }

        /// <summary>
        /// Help file used by this extension.
        /// </summary>
        protected override string HelpNamespace
        {
            get { return @"Help\ExtensionSet1.chm"; }
        }

        /// <summary>
        /// Name of the for the help file.
        /// </summary>
        protected override string HelpKeyword
        {
            get { return "Firmware Update"; }
        }

        /// <summary>
        /// Initialization method fired by OnSetDevice in the parent class.
        /// </summary>
        protected override void OnSetDevice()
        {
            // When the device type is unknown, the later package checks cannot compare device
            // types. The user must accept that risk here, or the form closes before any UI is
            // filled in.
            if (this.Device.DeviceType == enumDeviceType.Unknown)
            {
                if (MessageBox.Show(this, "The device type is unknown; Toolbox cannot check if the package fits the device type." + Environment.NewLine +
                                            "Do you whant to use the firmware update anyway?", "Firmware update warning.",
                                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    Close(); //quit execution and free memory after Open dialog is closed
                    return;
                }
            }
            
            // The window title gets the device description appended, so several update windows can
            // be told apart.
            Text += string.Format(" - {0}", this.Device.ToString());
            tb_device.Text = this.Device.FirmwareVersion.ApplicationTypeName;
            // The fieldbus logo comes from the image list by index: 0 for EtherCAT, 1 for
            // POWERLINK, 2 for PROFINET. Any other bus type leaves the picture box empty.
            switch (ApplicationTypes.FieldBusType(this.Device.FirmwareVersion.ApplicationTypeCode))
            {
                case enumBusType.EtherCATBus:
                    pb_deviceFieldbus.Image = ilFieldbus.Images[0];
                    break;
                case enumBusType.EplBus:
                    pb_deviceFieldbus.Image = ilFieldbus.Images[1];
                    break;
                case enumBusType.ProfiNetBus:
                    pb_deviceFieldbus.Image = ilFieldbus.Images[2];
                    break;
                default:
                    break;
                // No fieldbus. No image
            }

            // The firmware version is read from the device again before its version string is
            // shown, so the version text reflects the device as it is now.
            Device.ReadFirmwareVersion();
            tb_deviceVersion.Text = Device.FirmwareVersion.VersionString;
            pb_downloadProgress.Visible = false;
            SetUiValues();
            // The handler is attached to a state object that reports every device's download.
            // CurrentState_StateChanged therefore filters by device, and FormClosed detaches it.
            FirmwareDownload.CurrentState.StateChanged += new FirmwareDownloadState.StateChangedEventHandler(CurrentState_StateChanged);
        }

        void CurrentState_StateChanged(object sender, FirmwareDownloadState.FirmwareDownloadStateEventArgs e)
        {
            // Events for other devices' downloads are ignored, so several update windows can run
            // side by side.
            if (e.Device != Device)
            {
                return;
            }
            // The event may be raised from a download thread. The same handler is re-queued on the
            // UI thread with the original arguments.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() => CurrentState_StateChanged(sender, e)));
                return;
            }
            lbl_downloadProgress.Text = e.Operation;
            // Red marks an error and dark green marks the completion value 2.0. All other reports
            // reset the label to black.
            if (e.Error)
            {
                lbl_downloadProgress.ForeColor = System.Drawing.Color.Red;
            }
            else if (e.Progress == 2.0)
            {
                lbl_downloadProgress.ForeColor = System.Drawing.Color.DarkGreen;
            }
            else
            {
                lbl_downloadProgress.ForeColor = System.Drawing.Color.Black;
            }
            // Progress is a fraction here. For example, 0.374 becomes a bar value of 37, because
            // the cast truncates. Values above 1.0 other than exactly 2.0 leave the bar and the
            // started flag unchanged.
            if (e.Progress <= 1.0)
            {
                m_downloadStarted = true;
                pb_downloadProgress.Visible = true;
                pb_downloadProgress.Value = (int)(e.Progress * 100.0);
            }
            else if (e.Progress == 2.0)
            {
                pb_downloadProgress.Value = 0;
                pb_downloadProgress.Visible = false;
                m_downloadStarted = false;
            }
            // The buttons follow the started flag only. Once no download is running, both are
            // enabled again whether or not an image is still loaded.
            if (m_downloadStarted)
            {
                btn_flash.Enabled = false;
                btn_open.Enabled = false;
            }
            else
            {
                btn_flash.Enabled = true;
                btn_open.Enabled = true;
            }
        }

        private void btn_open_Click(object sender, EventArgs e)
        {
            OpenFileDialog open_file_dlg = new OpenFileDialog();
            // The filter offers .bin and .hex entries. The chosen file is then handed to
            // FirmwareIO.ParseZipFile in OpenFile.
            open_file_dlg.Filter = "*.bin|*.bin|*.hex|*.hex";
            if (FirmwareIO.LastFirmwareFolder != string.Empty)
            {
                open_file_dlg.InitialDirectory = FirmwareIO.LastFirmwareFolder;
            }
            if (open_file_dlg.ShowDialog() == DialogResult.OK)
            {
                // The previous image is dropped before parsing, so a rejected or failed load never
                // leaves an older package active.
                m_loadedImage = null;
                OpenFile(open_file_dlg.FileName);
            }
        }

        private bool OpenFile(string filename)
        {
            // The return value reports only whether parsing succeeded. A parsed image that fails a
            // later check still returns true, but leaves m_loadedImage null.
            bool result = FirmwareIO.ParseZipFile(filename, out m_loadedImage);
            if (result)
            {
                // The device type name is derived from the image's application type code. It is
                // used in the confirmation prompt and the mismatch message.
                var preciseImageDeviceType = ApplicationTypes.GetPreciseDeviceType(m_loadedImage.FirmwareVersion.ApplicationTypeCode);

                // With an unknown device type, the only safeguard is the user's confirmation.
                // Answering No discards the image.
                if (this.Device.DeviceType == enumDeviceType.Unknown)
                {
                    if (MessageBox.Show(this, String.Format("Are you sure the device type is {0}?", preciseImageDeviceType), "Firmware update warning.",
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        m_loadedImage = null;
                    }
                }
                else if (m_loadedImage.FirmwareVersion.DeviceType != this.Device.DeviceType) // Check if image is for correct device
                {
                    // This branch runs when the image's device type differs from the device's
                    // known type. Both types are resolved to precise names for the error text.
                    string string_shortCutImageType = preciseImageDeviceType; //Image device type
                    string string_shortCutDeviceType = ApplicationTypes.GetPreciseDeviceType(this.Device); // Drive device type

                    MessageBox.Show(string.Format("The firmware image ({0}) does not match the current device type ({1}).",
                        string_shortCutImageType, string_shortCutDeviceType),
                        "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    m_loadedImage = null;

                }
                else
                {
                    // Drive productProductfamilyname
                    string string_shortCutDriveProductFamilyNameImage =
                        ApplicationTypes.ProductFamilyName(m_loadedImage.FirmwareVersion);
                    // The product family name must match exactly, by case-sensitive string
                    // equality, before the application type bits are compared.
                    string string_shortCutDriveProductFamilyNameDrive =
                        ApplicationTypes.ProductFamilyName(this.Device.FirmwareVersion);

                    if (!string_shortCutDriveProductFamilyNameImage.Equals(string_shortCutDriveProductFamilyNameDrive))
                    {
                        MessageBox.Show(string.Format("The firmware device family ({0}) does not match the current device one ({1}).",
                            string_shortCutDriveProductFamilyNameImage,
                            string_shortCutDriveProductFamilyNameDrive),
                            "Firmware Update",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);

                        m_loadedImage = null;
                    }
                    else
                    {
                        // Check if Application Type matches
                        // Fieldbus = Lower 3 bits of application type
                        // Device type = Bit 3
                        // KEEP in mind: ApplicationType from Firmware Image is retrieved from (1) ApplicationTypeName, if present; or (2) ReleaseNom, if ApplicationTypeName not present
                        if ((m_loadedImage.FirmwareVersion.ApplicationTypeCode & 0x07) !=
                            (this.Device.FirmwareVersion.ApplicationTypeCode & 0x07))
                        {
                            // Only the low three bits of the application type codes are compared.
                            // For example, image code 0x0B and device code 0x03 both give 3 and
                            // pass. Code 0x0A gives 2 and is rejected.
                            MessageBox.Show(string.Format("The firmware image application type \n\n({0}) \n\ndoes not match the current device application type \n\n({1}).",
                                m_loadedImage.FirmwareVersion.ApplicationTypeName, this.Device.FirmwareVersion.ApplicationTypeName),
                                "Firmware Update",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            m_loadedImage = null;
                        }
                        // --> Additional check if selected app image supports DSL functionality (device supports it, but package is without this option or vice-versa)
                        else if ((m_loadedImage.FirmwareVersion.ApplicationTypeCode & 0x08) == 0x08)
                        {
                            // When bit 0x08 of the image's code is set, the device is asked
                            // whether its hardware has the DSL option. An empty error string means
                            // the query succeeded. Any other text is shown, and the image is
                            // discarded.
                            string errMsg;
                            bool deviceSupportsDslOption;
                            errMsg = FirmwareDownload.CheckForDSLSupport(this.Device, out deviceSupportsDslOption);
                            if (errMsg.Equals(String.Empty))
                            {
                                if (!deviceSupportsDslOption)
                                {
                                    MessageBox.Show(string.Format("The selected firmware package is for DSL devices.\n\nCurrent device's hardware does not support this feature."),
                                        "Firmware Update",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                                    m_loadedImage = null;
                                }
                            }
                            else
                            {
                                MessageBox.Show(string.Format(errMsg),
                                    "Firmware Update",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                m_loadedImage = null;
                            }
                        }
                    }
                }
            }
            else
            {
                // On a parse failure the UI is still refreshed below, and IsImageLoaded decides
                // what is shown from whatever ParseZipFile left in m_loadedImage.
                MessageBox.Show("Error loading the firmware image. The file may be corrupt.",
                    "Firmware Update",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            // The controls are refreshed after every outcome, so a rejected image clears the
            // package fields again.
            SetUiValues();
            return result;
        }

        private void SetUiValues()
        {
            // SetUiValues rebuilds the package section from m_loadedImage alone, so any path that
            // changes the image can call it. The device section depends on the bus state.
            lbl_downloadProgress.ForeColor = System.Drawing.Color.Black;
            // Firmware file-related settings
            if (IsImageLoaded)
            {
                // what is inside image
                tb_filename.Text = Path.GetFileName(m_loadedImage.Filename);
                // A new Font is derived from the current one on each call, switching between
                // regular style for a loaded file and italic style for the placeholder text.
                tb_filename.Font = new System.Drawing.Font(tb_filename.Font, System.Drawing.FontStyle.Regular);
                tb_tgtDevice.Enabled = true;
                tb_tgtDevice.Text = m_loadedImage.FirmwareVersion.ApplicationTypeName;
                pb_packageFieldbus.Visible = true;
                switch (ApplicationTypes.FieldBusType(m_loadedImage.FirmwareVersion.ApplicationTypeCode))
                {
                    case enumBusType.EtherCATBus:
                        pb_packageFieldbus.Image = ilFieldbus.Images[0];
                        break;
                    case enumBusType.EplBus:
                        pb_packageFieldbus.Image = ilFieldbus.Images[1];
                        break;
                    case enumBusType.ProfiNetBus:
                        pb_packageFieldbus.Image = ilFieldbus.Images[2];
                        break;
                    default:
                        break;
                    // No fieldbus. No image
                }

                tb_version.Enabled = true;
                tb_version.Text = m_loadedImage.Version;
                tb_additionalInfo.Enabled = true;
                // Integer division truncates the size. For example, 150000 bytes gives 146KB.
                string string_lengthText = string.Format("{0}KB", m_loadedImage.LengthInBytes / 1024);
                string string_uidText = string.Format("UID: {0}", m_loadedImage.FirmwareVersion.UniqueId);
                // An image without a date (DateTime.MinValue) gives an empty first field, so the
                // info line then starts with a comma. InvariantCulture keeps month names
                // independent of the user's locale.
                string string_dateText =
                    m_loadedImage.Date == DateTime.MinValue
                    ? string.Empty
                    : string.Format("{0}",
                        m_loadedImage.Date.ToString("d MMM yyyy", CultureInfo.InvariantCulture));
                tb_additionalInfo.Text = string.Format("{0}, {1}, {2}", string_dateText, string_lengthText, string_uidText);
                // The fieldbus confirmation checkbox is offered only when the package's bus type
                // differs from the device's. DownloadFirmware then requires it to be ticked.
                cb_fieldbus.Enabled = ApplicationTypes.FieldBusType(m_loadedImage.FirmwareVersion.ApplicationTypeCode) !=
                                      ApplicationTypes.FieldBusType(Device.FirmwareVersion.ApplicationTypeCode); //Can change bus type
                // Update is enabled only while the device is online. Device_GoneOffline and
                // CheckAvailability disable it again later.
                btn_flash.Enabled = DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online;
                lbl_downloadProgress.Text = "Ready";
            }
            else
            {
                tb_filename.Text = "No firmware file loaded";
                tb_filename.Font = new System.Drawing.Font(tb_filename.Font, System.Drawing.FontStyle.Italic);
                tb_tgtDevice.Enabled = false;
                tb_tgtDevice.Text = String.Empty;
                tb_version.Enabled = false;
                tb_version.Text = String.Empty;
                tb_additionalInfo.Enabled = false;
                tb_additionalInfo.Text = String.Empty;
                cb_fieldbus.Enabled = false;
                btn_flash.Enabled = false;
            }

            // Device-related settings
            string driverNotSupportedMsg;
            // If the bus state rules out firmware download, its reason replaces the status text,
            // and the Open button keeps whatever state it had.
            if (!BusManager.Instance.StateSupportsFirmwareDownload(out driverNotSupportedMsg))
            {
                lbl_downloadProgress.Text = driverNotSupportedMsg;
            }
            else
            {
                btn_open.Enabled = true;
            }
        }

        private void btn_flash_Click(object sender, EventArgs e)
        {
            // CheckAvailability shows its message and disables the buttons when the bus, online
            // state or control state forbids a download.
            if (CheckAvailability(true))
            {
                DownloadFirmware();
            }
        }

        private void btn_loadToRam_Click(object sender, EventArgs e)
        {
            if (CheckAvailability(true))
            {
                DownloadFirmware();
            }
        }

        private void DownloadFirmware()
        {
            // The message in the else branch is shown whenever either condition fails, including a
            // loaded image on a device that is offline.
            if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && IsImageLoaded)
            {
                // Both this form's flag and the global DownloadProcessing flag are checked, so a
                // download started from another window also blocks this one.
                if (m_downloadStarted || FirmwareDownload.DownloadProcessing)
                {
                    MessageBox.Show("A firmware update is already started", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // When the package changes the fieldbus type, the download does not start
                    // until the checkbox is ticked.
                    if (cb_fieldbus.Enabled && !cb_fieldbus.Checked)
                    {
                        MessageBox.Show("Please confirm the change of the fieldbus type!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    btn_flash.Enabled = false;
                    btn_open.Enabled = false;
                    m_downloadStarted = true;
                    m_continueDownloadStatus = false;
                    // The flags and buttons are set before queueing, so the form cannot be closed
                    // or a second download started while the worker runs.
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        // The download runs to completion on this pool thread. Progress reaches
                        // the form only through StateChanged events.
                        FirmwareDownload.DownloadFirmware(m_loadedImage, new Device[] { Device });
                        m_continueDownloadStatus = false;
                        // After a 2000 ms pause, one object is read from the device: index 0x6041
                        // for drives and 0x4041 for other types, sub-index 0. The result is not
                        // used here.
                        Thread.Sleep(2000);
                        if (Device.DeviceType == enumDeviceType.Drive) Device.Read(new ODMultiplexer(0x6041), 0);
                        else Device.Read(new ODMultiplexer(0x4041), 0);
                    });

                    // The spinner flag is raised only after the download worker is queued. The
                    // spinner thread then polls this flag every 60 ms.
                    m_continueDownloadStatus = true;
                    gb_status.Visible = true;
                    ThreadPool.QueueUserWorkItem(z => UpdateDownloadProc());
                }
            }
            else
            {
                MessageBox.Show("No image file loaded", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FirmwareDownloadTool_FormClosed(object sender, FormClosedEventArgs e)
        {
            // These handlers are removed with new delegate instances. C# event removal matches on
            // target and method, so the handlers attached in Load and OnSetDevice are the ones
            // detached.
            Device.GoneOffline -= new Device.GoneOfflineEventHandler(Device_GoneOffline);
            Device.GoneOnline -= new Device.GoneOnlineEventHandler(Device_GoneOnline);
            FirmwareDownload.CurrentState.StateChanged -= new FirmwareDownloadState.StateChangedEventHandler(CurrentState_StateChanged);
        }

        void Device_GoneOnline(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(x =>
            {
                // A 200 ms delay on a pool thread comes before the UI work. The IsDisposed check
                // avoids BeginInvoke on a form that has already closed.
                Thread.Sleep(200);
                if (!this.IsDisposed)
                {
                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        SetUiValues();
                        // The online state is polled every 100 ms. The loop stops when the device
                        // reports online or after 51 sleeps, when the timeout reaches -100.
                        // Timeout at or above zero therefore means online was reached.
                        int timeout = 5000;
                        while (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online && timeout >= 0)
                        {
                            Thread.Sleep(100);
                            timeout -= 100;
                        }

                        if (timeout >= 0) // if not timed out
                        {
                            if (IsImageLoaded)
                            {
                                lbl_downloadProgress.Text = "Ready";
                            }
                            else
                            {
                                lbl_downloadProgress.Text = "No image loaded";
                            }
                        }

                        // The check runs silently here. If it fails, it disables both buttons and
                        // marks the file box as unavailable.
                        if (!CheckAvailability(false))
                        {
                            btn_flash.Enabled = false;
                        }
                    }));
                }
            });
        }

        void Device_GoneOffline(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(x =>
            {
                // The same 200 ms delay and disposal check as in Device_GoneOnline. Going offline
                // only disables Update and shows "Offline".
                Thread.Sleep(200);
                if (!this.IsDisposed)
                {
                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        btn_flash.Enabled = false;
                        lbl_downloadProgress.ForeColor = System.Drawing.Color.Black;
                        lbl_downloadProgress.Text = "Offline";
                    }));
                }
            });
        }

        private void FirmwareDownloadTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while a download is running. The flag clears when a progress
            // report of 2.0 arrives.
            if (m_downloadStarted)
            {
                e.Cancel = true;
            }
        }

        private void FirmwareDownloadTool_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                Array files = (Array)e.Data.GetData(DataFormats.FileDrop);
                if (files != null)
                {
                    // Only the first dropped file is used. Any others are ignored.
                    string droppedFile = files.GetValue(0).ToString();
                    // The open is queued with BeginInvoke, so parsing and any message boxes run
                    // after the drag-drop handler has returned. Activate brings this window to the
                    // front.
                    this.BeginInvoke((MethodInvoker)(() => this.OpenFile(droppedFile)));
                    this.Activate();
                }
            }
            catch
            {
                // Any failure while reading the dropped data is only logged as a warning. No
                // message box is shown.
                StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.HighLevel, "Error opening opening firmware file via drag and drop.");
            }
        }

        private void FirmwareDownloadTool_DragEnter(object sender, DragEventArgs e)
        {
            // Drops are refused during a download. Otherwise only file-list data is accepted, as a
            // copy.
            if (m_downloadStarted)
            {
                e.Effect = DragDropEffects.None;
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void FirmwareDownloadTool_Load(object sender, EventArgs e)
        {
            // This event fires before the Device property is set so any handlers for these get lost. Need to do them here instead.
            Device.GoneOffline += new Device.GoneOfflineEventHandler(Device_GoneOffline);
            Device.GoneOnline += new Device.GoneOnlineEventHandler(Device_GoneOnline);

            // This check needs the Device property to be set so it has to run here instead of the constructor. It's almost anticlimactic to close because there wasn't anything open yet.
            if (!CheckAvailability(true))
            {
                // Close is queued rather than called directly, so it runs after the Load handler
                // has finished.
                this.BeginInvoke((MethodInvoker)this.Close);
            }
        }

        /// <summary>
        /// Checks to see if the drive is in a state it doesn't support downloads for.
        /// </summary>
        /// <returns>True, if the state is okay for downloading, false otherwise.</returns>
        public bool CheckControlState()
        {
            // The result starts as allowed. Each device type check below can only turn it to
            // false, and types not listed stay allowed.
            bool state_ok = true;
            // We only care about whether the drive is in OperationEnabled
            if (Device.DeviceType == enumDeviceType.Drive)
            {
                // A drive may be controlled through DS402 or through ProfiDrive. Either controller
                // in its operating state forbids the download, and a null controller raises no
                // objection.
                BusinessLogic.DriveControl.DriveControlDs402 control = Dorrevia.Toolbox.BusinessLogic.DriveControl.DriveControlDs402.GetDriveControl(Device as BusinessLogic.DeviceImplementation.DriveDevice);
                BusinessLogic.ProfiDriveControl.ProfiDriveControl control_pd = Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl.ProfiDriveControl.GetDriveControl(Device as BusinessLogic.DeviceImplementation.DriveDevice);
                if (control != null && control.CurrentState == BusinessLogic.DriveControl.DriveStates.OperationEnabled)
                {
                    state_ok = false;
                }
                if (control_pd != null && control_pd.CurrentState == BusinessLogic.ProfiDriveControl.ProfiDriveState.PnStatesInternal.m_operationState)
                {
                    state_ok = false;
                }
            }
            // PSM, DAM and ACM devices follow the same rule: an OperationEnabled state on a
            // non-null controller blocks the download.
            if (Device.DeviceType == enumDeviceType.Psm)
            {
                BusinessLogic.PsmControl.PsmControl control = BusinessLogic.PsmControl.PsmControl.GetPsmControl(Device as BusinessLogic.DeviceImplementation.PsmDevice);
                if (control != null && control.CurrentState == BusinessLogic.PsmControl.PsmStates.OperationEnabled)
                {
                    state_ok = false;
                }
            }
            if (Device.DeviceType == enumDeviceType.Dam)
            {
                BusinessLogic.DamControl.DamControl control = BusinessLogic.DamControl.DamControl.GetDamControl(Device as BusinessLogic.DeviceImplementation.DamDevice);
                if (control != null && control.CurrentState == BusinessLogic.DamControl.DamStates.OperationEnabled)
                {
                    state_ok = false;
                }
            }
            if (Device.DeviceType == enumDeviceType.Acm)
            {
                BusinessLogic.AcmControl.AcmControl control = BusinessLogic.AcmControl.AcmControl.GetAcmControl(Device as BusinessLogic.DeviceImplementation.AcmDevice);
                if (control != null && control.CurrentState == BusinessLogic.AcmControl.AcmStates.OperationEnabled)
                {
                    state_ok = false;
                }
            }

            // False means the device is in an enabled operating state. CheckAvailability then
            // refuses the download.
            return state_ok;
        }

        private bool CheckAvailability(bool displayMessageOnError)
        {
            string message;
            // The bus state is checked first, then the online state. The out message from the bus
            // check is also appended to the control state message below.
            if (!BusManager.Instance.StateSupportsFirmwareDownload(out message) ||
                DeviceManager.Instance.DeviceOnlineState(this.Device) != OnlineState.online)
            {
                if (displayMessageOnError)
                {
                    MessageBox.Show(string.Format("The current fieldbus state does not support the firmware update functionality.\n\n{0}", message), "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Every failure leaves the same UI state: both buttons disabled and the file box
                // showing "Unavailable".
                btn_open.Enabled = false;
                btn_flash.Enabled = false;
                tb_filename.Text = "Unavailable";
                return false;
            }

            // The control state check runs only once the bus and online checks have passed.
            if (!CheckControlState())
            {
                if (displayMessageOnError)
                {
                    MessageBox.Show(string.Format("The Control State of Device (Operation Enabled) \ndoes not support the firmware update functionality.\n\n{0}", message), "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                btn_open.Enabled = false;
                btn_flash.Enabled = false;
                tb_filename.Text = "Unavailable";
                return false;
            }
            return true;
        }

        #region DownloadIndicator StatusBar
        // Display some indicator which shows progress of firmware update
        private char m_currentPosMsgTsIndicator = ' ';
        /// <summary>
        /// Runs on a pool thread. It advances the spinner about every 60 ms until the download
        /// worker clears m_continueDownloadStatus, then blanks the indicator.
        /// </summary>
        private void UpdateDownloadProc()
        {
            // The flag is read without locking. The loop stops on the first pass after the worker
            // clears it.
            while (m_continueDownloadStatus)
            {
                UpdateDownloadIndicator();
                Thread.Sleep(60);
            }
            // The indicator is cleared once on exit, so no leftover character remains after the
            // download.
            HideDownloadIndicator();
        }

        private void UpdateDownloadIndicator()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    this.UpdateDownloadIndicator();
                }));
                return;
            }
            // The indicator cycles | / - \ and then returns to | through the default case. The
            // blank start state also goes to |. A full turn takes four ticks, about 240 ms.
            switch (m_currentPosMsgTsIndicator)
            {
                case '/':
                    m_currentPosMsgTsIndicator = '-';
                    lbl_posMsgTs.Text = "-";
                    break;
                case '-':
                    m_currentPosMsgTsIndicator = '\\';
                    lbl_posMsgTs.Text = "\\";
                    break;
                case '|':
                    m_currentPosMsgTsIndicator = '/';
                    lbl_posMsgTs.Text = "/";
                    break;
                case ' ':
                default:
                    m_currentPosMsgTsIndicator = '|';
                    lbl_posMsgTs.Text = "|";
                    break;
            }
        }
        /// <summary>
        /// Hide any UI indicator after download,
        /// so simple animation 
        /// which shows device is in progress of download firmware.
        /// </summary>
        private void HideDownloadIndicator()
        {
            // This may be called from the spinner's pool thread, so it re-queues itself on the UI
            // thread before touching the label.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    this.HideDownloadIndicator();
                }));
                return;
            }
            // The label is emptied, not hidden. The next download starts drawing again from its
            // current character.
            lbl_posMsgTs.Text = string.Empty;
        }
        #endregion

    }
}
