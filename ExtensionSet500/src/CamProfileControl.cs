/*
 * Manages one cam-profile slot of a drive from a WinForms panel. It can load a .cam XML file, run
 * two sanity checks on it, transmit it, read back the stored profile, ask the drive to parse it,
 * read or write the three-flag slot configuration, save the profile to a file, or open it in the
 * CAM editor. Button handlers run on the UI thread. RefreshProfile and UpdateConfig move device
 * reads to the thread pool and return results to the controls through BeginInvoke. The shared
 * state is m_profileIndex and Device, which gate the drive accessors, plus the cached
 * m_loadedProfile and the status text box. ProfileIndex and Device must be set, and the handle
 * created, before the buttons are used.
 */
namespace Dorrevia.Toolbox.ExtensionSet500
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;


    using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
    using Dorrevia.Toolbox.BusinessLogic.DriveControl;
    using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
    using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
    using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck;
    using Dorrevia.Toolbox.CurveEditor2;
    using Dorrevia.Toolbox.CurveEditor2.Elements;
    using Dorrevia.Toolbox.CurveEditor2.SanityCheck;
    using Dorrevia.Toolbox.OutputWindow;
    using Dorrevia.Toolbox.Util;

    using Resources = Dorrevia.Toolbox.ExtensionSet500.Properties.Resources;

    /// <summary>
    /// Panel for one cam-profile slot. It stays inert until ProfileIndex is in range and Device is
    /// set.
    /// </summary>
    public class CamProfileControl : UserControl
    {
        /// <summary>
        /// Only builds the child controls. m_profileIndex starts at -1 from its field initializer,
        /// so Initialized stays false until both ProfileIndex and Device are assigned.
        /// </summary>
        public CamProfileControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Wraps the status text box, so access it only on the UI thread.
        /// </summary>
        public string ParsingState
        {
            // Reads the same text box that Error and Information write, so it returns whichever
            // message was set last.
            get { return this.tb_status.Text; }
            set { this.tb_status.Text = value; }
        }

        /// <summary>
        /// Zero-based slot number. Invalid values read back as -1, so setting 8 and then reading
        /// gives -1.
        /// </summary>
        public int ProfileIndex
        {
            get
            {
                return this.m_profileIndex;
            }

            set
            {
                // Slots 0 to 7 are the only valid indexes. Any other value stores -1, which makes
                // Initialized false, so the drive accessors return null.
                if (value >= 0 && value < 8)
                {
                    this.m_profileIndex = value;
                }
                else
                {
                    this.m_profileIndex = -1;
                }
            }
        }

        /// <summary>
        /// Set from outside but only read inside. Drive access goes through DriveControl and
        /// CamControl.
        /// </summary>
        internal DriveDevice Device { private get; set; }

        /// <summary>
        /// The drive control currently used by this extension.
        /// </summary>
        private DriveControlDs402 DriveControl
        {
            // Evaluated on every access, so a new Device or index takes effect at once; this
            // control caches nothing.
            get { return this.Initialized ? DriveControlDs402.GetDriveControl(this.Device) : null; }
        }

        private CamControl CamControl
        {
            // Built from DriveControl each time, so it is null whenever DriveControl is null.
            get { return this.Initialized ? CamControl.GetCamControl(this.DriveControl) : null; }
        }

        /// <summary>
        /// Public read, private write; in this control only UpdateProfileFileInfo assigns it.
        /// </summary>
        public CamProfile LoadedProfile
        {
            get
            {
                return this.m_loadedProfile;
            }

            private set
            {
                this.m_loadedProfile = value;
                // The value is stored at once, but the buttons update later through BeginInvoke.
                // This lets the setter run on a worker thread, as UpdateProfileFileInfo does.
                // BeginInvoke needs the control's handle to exist.
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                        {
                            // The field is read when the queued delegate runs, so the buttons
                            // follow the latest value, not the one passed to this call.
                            if (this.m_loadedProfile != null)
                            {
                                this.btn_showInCamEditor.Enabled = true;
                                this.btn_parseExisting.Enabled = true;
                                this.btn_downloadToFile.Enabled = true;
                            }
                            else
                            {
                                this.btn_showInCamEditor.Enabled = false;
                                this.btn_parseExisting.Enabled = false;
                                this.btn_downloadToFile.Enabled = false;
                            }
                        }));
            }
        }

        /// <summary>
        /// Repeats the 0 to 7 range of the ProfileIndex setter, so both must change together if the
        /// slot count changes.
        /// </summary>
        public bool Initialized
        {
            get
            {
                // DriveControl and CamControl return null unless this holds. Only the send handler
                // checks it; the other paths call CamControl directly.
                return this.m_profileIndex >= 0 && this.m_profileIndex < 8 && this.Device != null;
            }
        }

        /// <summary>
        /// Write-only; each assignment replaces the status text and logs the message as an error,
        /// prefixed with the device.
        /// </summary>
        private string Error
        {
            // Writes the text box directly, so set this only on the UI thread.
            set
            {
                this.tb_status.Text = value;
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0} CAM Control Error: {1}", this.Device, value);
            }
        }

        /// <summary>
        /// Write-only like Error, but it logs as information at medium level and may be set from
        /// any thread.
        /// </summary>
        private string Information
        {
            set
            {
                // Worker threads also set this, through ProgressCallback and the parse path. The
                // UI write is marshalled, and the lock keeps each text-box update and log line
                // together.
                lock (this.m_informationLock)
                {
                    // Update the UI
                    if (this.InvokeRequired)
                    {
                        // BeginInvoke returns at once, so the text changes after the lock is
                        // released; the lock only keeps the queued updates in the same order as
                        // the log lines.
                        this.BeginInvoke(new MethodInvoker(() => { this.tb_status.Text = value; }));
                    }
                    else
                    {
                        this.tb_status.Text = value;
                    }

                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "{0} CAM Control: {1}", this.Device, value);
                }
            }
        }

        private void btn_sendFile_Click(object sender, EventArgs e)
        {
            if (!this.Initialized)
            {
                this.Error = "CAM control not initialized.";
                return;
            }

            // The dialog is disposed when the using block ends.
            using (OpenFileDialog ofd = new OpenFileDialog { Filter = "DDS CAM profiles (*.cam)|*.cam" })
            {
                // Cancelling the dialog leaves the slot and the status text unchanged.
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Device control objects
                    CamControl camControl = this.CamControl;

                    // Convert to profile
                    CamProfile profile = null;
                    // Load and parse failures are both swallowed and leave profile null, so every
                    // bad file gives the same message.
                    try
                    {
                        var doc = new XmlDocument();
                        doc.Load(ofd.FileName);
                        // Only a non-null result matters here; the discarded out value is not used
                        // further.
                        profile = CamProfile.Parse(doc, true, out _);
                    }
                    catch
                    {
                    }

                    if (profile == null)
                    {
                        this.Error = "Issue detected while parsing. The file was not sent to the drive. Please, use CAM editor and export to device.";
                        return;
                    }

                    // Do sanity check
                    ReadOnlyCollection<SanityCheckEntry> slaveWarnings = null;
                    ReadOnlyCollection<SanityCheckEntry> masterWarnings = null;

                    // The curve check runs only if the profile check passed. When the first check
                    // fails, masterWarnings stays null, which is why it is tested before merging.
                    var ret = Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck.SanityCheck.PerformSanityCheck(profile, true, out slaveWarnings);
                    if (ret)
                    {
                        // The curve check works on a Curve built from the same profile, and its
                        // result replaces ret, so ret ends false if either check fails.
                        ret = Dorrevia.Toolbox.CurveEditor2.SanityCheck.SanityCheck.PerformSanityCheck(new Curve(profile), true, out masterWarnings);
                    }

                    // The list starts from the first check's warnings, and the curve warnings are
                    // appended after them.
                    List<SanityCheckEntry> warnings = new List<SanityCheckEntry>(slaveWarnings);

                    if (masterWarnings != null)
                    {
                        warnings.AddRange(masterWarnings);
                    }

                    // Check errors
                    if (!ret)
                    {
                        // Get the error itself
                        IEnumerable<SanityCheckEntry> errors = warnings.Where(m => m.EntryType == SanityCheckEntryType.Error);

                        // Show the error
                        string errMsg = string.Join(
                            "\r\n",
                            errors
                            .First().ToString())
                            + "\r\nThe file was not sent to the drive.";

                        // Only the first error entry is shown, followed by the not-sent notice.
                        // For example, one error "X" gives "X", a line break, then "The file was
                        // not sent to the drive.".
                        this.Error = errMsg;
                        return;
                    }

                    // Sending the file
                    this.Cursor = Cursors.WaitCursor;
                    // On success the wait cursor stays on. RefreshProfile restores it once its
                    // worker finishes. The failure branch must reset it here.
                    if (camControl.TransmitCamProfileFile(profile, this.ProfileIndex, this.ProgressCallback))
                    {
                        // Passing true makes the drive parse the newly uploaded file after the
                        // slot info is read back.
                        this.RefreshProfile(true);
                    }
                    else
                    {
                        // Any progress text posted during the transfer is replaced by this
                        // message.
                        this.Error = "Failed to transfer the CAM profile. The device may be offline or unreachable.";
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current radio-button selection on the UI thread.
        /// </summary>
        private void btn_writeConfig_Click(object sender, EventArgs e)
        {
            this.SendConfig();
        }

        private void btn_refresh_Click(object sender, EventArgs e)
        {
            // Unlike the send path, this refresh does not ask the drive to parse.
            this.RefreshProfile();
        }

        /// <summary>
        /// Runs on the thread pool. The order is fixed: slot info, then the optional parse, then
        /// config. UpdateConfig queues its own work item, so the radio buttons may update after the
        /// cursor is restored.
        /// </summary>
        private void RefreshProfile(bool sendParseCmd = false)
        {
            // Setting the UI waiting state.
            this.Cursor = Cursors.WaitCursor;

            // Fetching the new information.
            ThreadPool.QueueUserWorkItem(
                (o) =>
                    {
                        // The stored profile is read first, so LoadedProfile and the info text
                        // reflect the slot before parsing is requested.
                        this.UpdateProfileFileInfo();
                        if (sendParseCmd)
                        {
                            // Here the 500 ms wait inside SendParseCommand runs on the worker, not
                            // on the UI thread.
                            this.SendParseCommand();
                        }

                        // Queues another work item and returns at once.
                        this.UpdateConfig();

                        // Restoring cursor
                        this.BeginInvoke(new MethodInvoker(() => { this.Cursor = Cursors.Default; }));
                    });
        }

        /// <summary>
        /// Runs SendParseCommand on the UI thread, so its 500 ms wait holds the panel for that
        /// time.
        /// </summary>
        private void btn_parseExisting_Click(object sender, EventArgs e)
        {
            this.SendParseCommand();
        }

        /// <summary>
        /// The button is enabled only while LoadedProfile is set, and ShowInCamEditor also checks
        /// for null itself.
        /// </summary>
        private void btn_showInCamEditor_Click(object sender, EventArgs e)
        {
            this.ShowInCamEditor();
        }

        /// <summary>
        /// Saves the profile cached at the last refresh; the drive is not read again.
        /// </summary>
        private void btn_downloadToFile_Click(object sender, EventArgs e)
        {
            this.DownloadToFile();
        }

        /// <summary>
        /// Runs on a worker thread, and every control update goes through BeginInvoke.
        /// </summary>
        private void UpdateProfileFileInfo()
        {
            // The slot is read on the calling worker thread. Success and failure each update the
            // UI through their own queued delegate.
            if (this.CamControl.GetCamProfileFile(this.ProfileIndex, out var profile))
            {
                // The setter queues the button update before the info-text delegate below is
                // queued, so both run on the UI thread in that order.
                this.LoadedProfile = profile;
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                            {
                                // A curve type of 0 means the slot holds no valid profile. Any
                                // type not listed leaves the previous text in place.
                                switch (this.LoadedProfile.CurveType)
                                {
                                    case IsdCurveType.Isd510AdvancedCamProfile:
                                        this.tb_loadedProfileInfo.Text = "Advanced CAM profile loaded.";
                                        break;
                                    case IsdCurveType.Isd510BasicCamProfile:
                                        this.tb_loadedProfileInfo.Text = "Basic CAM profile loaded.";
                                        break;
                                    case IsdCurveType.Isd510LabelingCamProfile:
                                        this.tb_loadedProfileInfo.Text = "Labeling CAM profile loaded.";
                                        break;
                                    // A constant 0 converts to any enum type, so this case
                                    // compares the curve type directly with zero.
                                    case 0:
                                        this.tb_loadedProfileInfo.Text = "No valid CAM profile is loaded at this position.";
                                        break;
                                }

                                // The "UDU " prefix is added only to a real profile whose subtype
                                // is Uncertain. For example, a Basic profile shows "UDU Basic CAM
                                // profile loaded.".
                                if (this.LoadedProfile.CurveType != 0
                                    && this.LoadedProfile.CurveSubType == IsdCurveSubType.Udu)
                                {
                                    this.tb_loadedProfileInfo.Text = "UDU " + this.tb_loadedProfileInfo.Text;
                                }

                                // Clears the status text. A parse requested afterward posts its
                                // state later, so in the send path the parse result stays visible.
                                this.ParsingState = string.Empty;
                            }));
            }
            else
            {
                this.BeginInvoke(
                    new MethodInvoker(
                        () =>
                            {
                                // This runs on the UI thread. The setter then queues the button
                                // update one more time.
                                this.LoadedProfile = null;
                                this.tb_loadedProfileInfo.Text = "No valid CAM profile is loaded at this position.";
                                this.ParsingState = string.Empty;
                            }));
            }
        }

        /// <summary>
        /// Values up to 100 are reported as progress, 101 means the transfer is complete, and
        /// anything above 101 is ignored. This always returns true.
        /// </summary>
        private bool ProgressCallback(int progress)
        {
            // Negative values also pass this test and are reported as they are; 42, for example,
            // shows "CAM profile transmission progress: 42".
            if (progress <= 100)
            {
                this.Information = "CAM profile transmission progress: " + progress;
            }
            else if (progress == 101)
            {
                this.Information = "CAM profile transmission complete.";
            }

            return true;
        }

        /// <summary>
        /// Runs on whatever thread calls it. From the parse button that is the UI thread; from
        /// RefreshProfile it is a worker.
        /// </summary>
        private void SendParseCommand()
        {
            // Both cursor changes are queued, and the finally restores the cursor even if a device
            // call throws.
            try
            {
                // Setting the UI waiting state.
                this.BeginInvoke(new MethodInvoker(() => { this.Cursor = Cursors.WaitCursor; }));

                // The whole configuration is read and written back, so only ParseCamData changes
                // and the cyclic and relative settings stay as they were.
                if (this.CamControl.GetConfiguration(this.ProfileIndex, out var config))
                {
                    config.ParseCamData = true;
                    // The result of the write is not checked, so the wait and the state read
                    // happen either way. If GetConfiguration fails, nothing is shown.
                    this.CamControl.SetConfiguration(config, this.ProfileIndex);

                    // Waiting for it to parse.
                    Thread.Sleep(500);

                    // The parsing state is read once, after a fixed 500 ms wait, with no retry.
                    this.UpdateProfileParsingState();
                }
            }
            finally
            {
                // Restoring cursor.
                this.BeginInvoke(new MethodInvoker(() => { this.Cursor = Cursors.Default; }));
            }
        }

        /// <summary>
        /// Builds the configuration from the current radio buttons and writes it on the calling
        /// thread.
        /// </summary>
        private void SendConfig()
        {
            // Only the cyclic, master-relative and slave-relative buttons are read. Non-cyclic and
            // absolute follow from these being unchecked, because the radio buttons in each group
            // box exclude each other.
            CamProfileConfiguration config = new CamProfileConfiguration(
                false,
                this.rb_execCyclic.Checked,
                this.rb_masterRel.Checked,
                this.rb_slaveRel.Checked);

            // A failed write shows no message.
            if (this.CamControl.SetConfiguration(config, this.ProfileIndex))
            {
                // SendConfig runs from the button handler on the UI thread, so Information sets
                // the text box directly here.
                this.Information = "CAM configuration has been successfully written to device.";
            }
        }

        /// <summary>
        /// The read runs on its own pool item, so callers do not wait for it. If the read fails,
        /// the radio buttons keep their previous state.
        /// </summary>
        private void UpdateConfig()
        {
            ThreadPool.QueueUserWorkItem(
                (o) =>
                    {
                        if (this.CamControl.GetConfiguration(this.ProfileIndex, out var config))
                        {
                            this.BeginInvoke(
                                new MethodInvoker(
                                    () =>
                                        {
                                            // Checking one radio button clears its partner in the
                                            // same group box, so setting one button per pair is
                                            // enough.
                                            if (config.Cyclic)
                                            {
                                                this.rb_execCyclic.Checked = true;
                                            }
                                            else
                                            {
                                                this.rb_execNonCyclic.Checked = true;
                                            }

                                            if (config.MasterRelative)
                                            {
                                                this.rb_masterRel.Checked = true;
                                            }
                                            else
                                            {
                                                this.rb_masterAbs.Checked = true;
                                            }

                                            if (config.SlaveRelative)
                                            {
                                                this.rb_slaveRel.Checked = true;
                                            }
                                            else
                                            {
                                                this.rb_slaveAbs.Checked = true;
                                            }
                                        }));
                        }
                    });
        }

        /// <summary>
        /// In this control it is called only from SendParseCommand after the wait. A failed read
        /// leaves the status text unchanged.
        /// </summary>
        private void UpdateProfileParsingState()
        {
            if (this.CamControl.GetParsingState(this.ProfileIndex, out var state))
            {
                // The status code is shown as its description text, not as a number.
                this.Information = EnumHelper.GetDescription(state.StatusCode);
            }
        }

        /// <summary>
        /// Works from the profile cached at the last refresh. The editor imports from a path, so
        /// the profile goes through a temp file.
        /// </summary>
        private void ShowInCamEditor()
        {
            if (this.LoadedProfile == null)
            {
                return;
            }

            // The temp file name uses the 1-based slot number, so index 0 gives Profile1.cam. The
            // same file is overwritten each time.
            var filePath = Path.Combine(Path.GetTempPath(), "Profile" + (this.ProfileIndex + 1) + ".cam");
            try
            {
                this.LoadedProfile.Serialize().Save(filePath);
            }
            catch (Exception)
            {
                // This failure is reported through Information, so it is logged at information
                // level, not as an error.
                this.Information = "Error displaying the loaded CAM file on the drive";
                return;
            }

            // The CAM editor is the second extension type of the curve editor's factory.
            var widgetCurveEditor = ExtensionEnvironment.Instance.LoadAndShowExtension(Dorrevia.Toolbox.CurveEditor2.ExtensionFactory.Instance.ExtensionTypes.ElementAt(1), this.Device);
            (widgetCurveEditor as CurveEditor2).ImportCam(filePath);
        }

        /// <summary>
        /// Does nothing when no profile has been loaded.
        /// </summary>
        private void DownloadToFile()
        {
            if (this.LoadedProfile != null)
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Filter = @"*.cam|*.cam";
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            this.LoadedProfile.Serialize().Save(sfd.FileName);
                        }
                        catch
                        {
                            // Any exception from serializing or saving ends here, and the success
                            // message is skipped.
                            this.Error = $"Error saving the profile to {sfd.FileName}";
                            return;
                        }

                        // The message uses the 1-based slot number, the same numbering as the temp
                        // file name.
                        this.Information = $"CAM profile {this.ProfileIndex + 1} was saved to {sfd.FileName}";
                    }
                }
            }
        }

        /// <summary>
        /// components holds the tooltip. The base class disposes the child controls through the
        /// Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the info box and five action buttons along the top, a configuration group with
        /// three two-way radio groups and a write button, and the status box at the bottom. The
        /// parse, editor and download buttons start disabled. The defaults are cyclic, master
        /// absolute and slave absolute.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tb_status = new System.Windows.Forms.TextBox();
            this.lbl_status = new System.Windows.Forms.Label();
            this.gb_masterPos = new System.Windows.Forms.GroupBox();
            this.rb_masterRel = new System.Windows.Forms.RadioButton();
            this.rb_masterAbs = new System.Windows.Forms.RadioButton();
            this.gb_slavePos = new System.Windows.Forms.GroupBox();
            this.rb_slaveRel = new System.Windows.Forms.RadioButton();
            this.rb_slaveAbs = new System.Windows.Forms.RadioButton();
            this.gb_execution = new System.Windows.Forms.GroupBox();
            this.rb_execNonCyclic = new System.Windows.Forms.RadioButton();
            this.rb_execCyclic = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btn_downloadToFile = new System.Windows.Forms.Button();
            this.btn_parseExisting = new System.Windows.Forms.Button();
            this.btn_refresh = new System.Windows.Forms.Button();
            this.btn_sendFile = new System.Windows.Forms.Button();
            this.btn_showInCamEditor = new System.Windows.Forms.Button();
            this.btn_writeConfig = new System.Windows.Forms.Button();
            this.gb_config = new System.Windows.Forms.GroupBox();
            this.tb_loadedProfileInfo = new System.Windows.Forms.TextBox();
            this.gb_masterPos.SuspendLayout();
            this.gb_slavePos.SuspendLayout();
            this.gb_execution.SuspendLayout();
            this.gb_config.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb_status
            // 
            this.tb_status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_status.Location = new System.Drawing.Point(0, 195);
            this.tb_status.Multiline = true;
            this.tb_status.Name = "tb_status";
            this.tb_status.ReadOnly = true;
            this.tb_status.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_status.Size = new System.Drawing.Size(504, 85);
            this.tb_status.TabIndex = 0;
            // 
            // lbl_status
            // 
            this.lbl_status.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_status.AutoSize = true;
            this.lbl_status.Location = new System.Drawing.Point(3, 173);
            this.lbl_status.Name = "lbl_status";
            this.lbl_status.Size = new System.Drawing.Size(53, 13);
            this.lbl_status.TabIndex = 1;
            this.lbl_status.Text = "CAM info:";
            // 
            // gb_masterPos
            // 
            this.gb_masterPos.Controls.Add(this.rb_masterRel);
            this.gb_masterPos.Controls.Add(this.rb_masterAbs);
            this.gb_masterPos.Location = new System.Drawing.Point(139, 19);
            this.gb_masterPos.Name = "gb_masterPos";
            this.gb_masterPos.Size = new System.Drawing.Size(93, 69);
            this.gb_masterPos.TabIndex = 2;
            this.gb_masterPos.TabStop = false;
            this.gb_masterPos.Text = "Master position";
            // 
            // rb_masterRel
            // 
            this.rb_masterRel.AutoSize = true;
            this.rb_masterRel.Location = new System.Drawing.Point(6, 42);
            this.rb_masterRel.Name = "rb_masterRel";
            this.rb_masterRel.Size = new System.Drawing.Size(59, 17);
            this.rb_masterRel.TabIndex = 1;
            this.rb_masterRel.Text = "relative";
            this.rb_masterRel.UseVisualStyleBackColor = true;
            // 
            // rb_masterAbs
            // 
            this.rb_masterAbs.AutoSize = true;
            this.rb_masterAbs.Checked = true;
            this.rb_masterAbs.Location = new System.Drawing.Point(6, 19);
            this.rb_masterAbs.Name = "rb_masterAbs";
            this.rb_masterAbs.Size = new System.Drawing.Size(65, 17);
            this.rb_masterAbs.TabIndex = 0;
            this.rb_masterAbs.TabStop = true;
            this.rb_masterAbs.Text = "absolute";
            this.rb_masterAbs.UseVisualStyleBackColor = true;
            // 
            // gb_slavePos
            // 
            this.gb_slavePos.Controls.Add(this.rb_slaveRel);
            this.gb_slavePos.Controls.Add(this.rb_slaveAbs);
            this.gb_slavePos.Location = new System.Drawing.Point(238, 19);
            this.gb_slavePos.Name = "gb_slavePos";
            this.gb_slavePos.Size = new System.Drawing.Size(93, 69);
            this.gb_slavePos.TabIndex = 3;
            this.gb_slavePos.TabStop = false;
            this.gb_slavePos.Text = "Slave position";
            // 
            // rb_slaveRel
            // 
            this.rb_slaveRel.AutoSize = true;
            this.rb_slaveRel.Location = new System.Drawing.Point(6, 42);
            this.rb_slaveRel.Name = "rb_slaveRel";
            this.rb_slaveRel.Size = new System.Drawing.Size(59, 17);
            this.rb_slaveRel.TabIndex = 1;
            this.rb_slaveRel.Text = "relative";
            this.rb_slaveRel.UseVisualStyleBackColor = true;
            // 
            // rb_slaveAbs
            // 
            this.rb_slaveAbs.AutoSize = true;
            this.rb_slaveAbs.Checked = true;
            this.rb_slaveAbs.Location = new System.Drawing.Point(6, 19);
            this.rb_slaveAbs.Name = "rb_slaveAbs";
            this.rb_slaveAbs.Size = new System.Drawing.Size(65, 17);
            this.rb_slaveAbs.TabIndex = 0;
            this.rb_slaveAbs.TabStop = true;
            this.rb_slaveAbs.Text = "absolute";
            this.rb_slaveAbs.UseVisualStyleBackColor = true;
            // 
            // gb_execution
            // 
            this.gb_execution.Controls.Add(this.rb_execNonCyclic);
            this.gb_execution.Controls.Add(this.rb_execCyclic);
            this.gb_execution.Location = new System.Drawing.Point(6, 19);
            this.gb_execution.Name = "gb_execution";
            this.gb_execution.Size = new System.Drawing.Size(93, 69);
            this.gb_execution.TabIndex = 4;
            this.gb_execution.TabStop = false;
            this.gb_execution.Text = "Execution";
            // 
            // rb_execNonCyclic
            // 
            this.rb_execNonCyclic.AutoSize = true;
            this.rb_execNonCyclic.Location = new System.Drawing.Point(6, 42);
            this.rb_execNonCyclic.Name = "rb_execNonCyclic";
            this.rb_execNonCyclic.Size = new System.Drawing.Size(73, 17);
            this.rb_execNonCyclic.TabIndex = 1;
            this.rb_execNonCyclic.Text = "non-cyclic";
            this.rb_execNonCyclic.UseVisualStyleBackColor = true;
            // 
            // rb_execCyclic
            // 
            this.rb_execCyclic.AutoSize = true;
            this.rb_execCyclic.Checked = true;
            this.rb_execCyclic.Location = new System.Drawing.Point(6, 19);
            this.rb_execCyclic.Name = "rb_execCyclic";
            this.rb_execCyclic.Size = new System.Drawing.Size(52, 17);
            this.rb_execCyclic.TabIndex = 0;
            this.rb_execCyclic.TabStop = true;
            this.rb_execCyclic.Text = "cyclic";
            this.rb_execCyclic.UseVisualStyleBackColor = true;
            // 
            // btn_downloadToFile
            // 
            this.btn_downloadToFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_downloadToFile.Enabled = false;
            this.btn_downloadToFile.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.Download;
            this.btn_downloadToFile.Location = new System.Drawing.Point(449, 7);
            this.btn_downloadToFile.Name = "btn_downloadToFile";
            this.btn_downloadToFile.Size = new System.Drawing.Size(24, 24);
            this.btn_downloadToFile.TabIndex = 12;
            this.btn_downloadToFile.Text = " ";
            this.toolTip1.SetToolTip(this.btn_downloadToFile, "Download the CAM profile from the drive to a file");
            this.btn_downloadToFile.UseVisualStyleBackColor = true;
            this.btn_downloadToFile.Click += new System.EventHandler(this.btn_downloadToFile_Click);
            // 
            // btn_parseExisting
            // 
            this.btn_parseExisting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_parseExisting.Enabled = false;
            this.btn_parseExisting.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.OpenFile;
            this.btn_parseExisting.Location = new System.Drawing.Point(385, 7);
            this.btn_parseExisting.Name = "btn_parseExisting";
            this.btn_parseExisting.Size = new System.Drawing.Size(24, 24);
            this.btn_parseExisting.TabIndex = 11;
            this.btn_parseExisting.Text = " ";
            this.toolTip1.SetToolTip(this.btn_parseExisting, "Parse current file");
            this.btn_parseExisting.UseVisualStyleBackColor = true;
            this.btn_parseExisting.Click += new System.EventHandler(this.btn_parseExisting_Click);
            // 
            // btn_refresh
            // 
            this.btn_refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_refresh.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources._112_RefreshArrow_Blue_16x16_72;
            this.btn_refresh.Location = new System.Drawing.Point(361, 7);
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new System.Drawing.Size(24, 24);
            this.btn_refresh.TabIndex = 10;
            this.btn_refresh.Text = " ";
            this.toolTip1.SetToolTip(this.btn_refresh, "Refresh");
            this.btn_refresh.UseVisualStyleBackColor = true;
            this.btn_refresh.Click += new System.EventHandler(this.btn_refresh_Click);
            // 
            // btn_sendFile
            // 
            this.btn_sendFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_sendFile.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.AddFile_16x16_72;
            this.btn_sendFile.Location = new System.Drawing.Point(424, 7);
            this.btn_sendFile.Name = "btn_sendFile";
            this.btn_sendFile.Size = new System.Drawing.Size(24, 24);
            this.btn_sendFile.TabIndex = 9;
            this.btn_sendFile.Text = " ";
            this.toolTip1.SetToolTip(this.btn_sendFile, "Open a CAM profile and send it to the drive");
            this.btn_sendFile.UseVisualStyleBackColor = true;
            this.btn_sendFile.Click += new System.EventHandler(this.btn_sendFile_Click);
            // 
            // btn_showInCamEditor
            // 
            this.btn_showInCamEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_showInCamEditor.Enabled = false;
            this.btn_showInCamEditor.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.CamEditorLogo_16;
            this.btn_showInCamEditor.Location = new System.Drawing.Point(474, 7);
            this.btn_showInCamEditor.Name = "btn_showInCamEditor";
            this.btn_showInCamEditor.Size = new System.Drawing.Size(24, 24);
            this.btn_showInCamEditor.TabIndex = 7;
            this.btn_showInCamEditor.Text = " ";
            this.toolTip1.SetToolTip(this.btn_showInCamEditor, "Get the CAM profile from the drive and show it in the CAM editor");
            this.btn_showInCamEditor.UseVisualStyleBackColor = true;
            this.btn_showInCamEditor.Click += new System.EventHandler(this.btn_showInCamEditor_Click);
            // 
            // btn_writeConfig
            // 
            this.btn_writeConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_writeConfig.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.table_go;
            this.btn_writeConfig.Location = new System.Drawing.Point(468, 19);
            this.btn_writeConfig.Name = "btn_writeConfig";
            this.btn_writeConfig.Size = new System.Drawing.Size(24, 24);
            this.btn_writeConfig.TabIndex = 5;
            this.toolTip1.SetToolTip(this.btn_writeConfig, "Send the configuration to the drive");
            this.btn_writeConfig.UseVisualStyleBackColor = true;
            this.btn_writeConfig.Click += new System.EventHandler(this.btn_writeConfig_Click);
            // 
            // gb_config
            // 
            this.gb_config.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_config.Controls.Add(this.btn_writeConfig);
            this.gb_config.Controls.Add(this.gb_execution);
            this.gb_config.Controls.Add(this.gb_slavePos);
            this.gb_config.Controls.Add(this.gb_masterPos);
            this.gb_config.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.gb_config.Location = new System.Drawing.Point(6, 54);
            this.gb_config.Name = "gb_config";
            this.gb_config.Size = new System.Drawing.Size(498, 100);
            this.gb_config.TabIndex = 6;
            this.gb_config.TabStop = false;
            this.gb_config.Text = "Configuration";
            // 
            // tb_loadedProfileInfo
            // 
            this.tb_loadedProfileInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_loadedProfileInfo.Location = new System.Drawing.Point(6, 7);
            this.tb_loadedProfileInfo.Multiline = true;
            this.tb_loadedProfileInfo.Name = "tb_loadedProfileInfo";
            this.tb_loadedProfileInfo.ReadOnly = true;
            this.tb_loadedProfileInfo.Size = new System.Drawing.Size(349, 21);
            this.tb_loadedProfileInfo.TabIndex = 8;
            this.tb_loadedProfileInfo.Text = "Click on Refresh to update the status.";
            // 
            // CamProfileControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn_downloadToFile);
            this.Controls.Add(this.btn_parseExisting);
            this.Controls.Add(this.btn_refresh);
            this.Controls.Add(this.btn_sendFile);
            this.Controls.Add(this.tb_loadedProfileInfo);
            this.Controls.Add(this.btn_showInCamEditor);
            this.Controls.Add(this.gb_config);
            this.Controls.Add(this.lbl_status);
            this.Controls.Add(this.tb_status);
            this.Name = "CamProfileControl";
            this.Size = new System.Drawing.Size(507, 280);
            this.gb_masterPos.ResumeLayout(false);
            this.gb_masterPos.PerformLayout();
            this.gb_slavePos.ResumeLayout(false);
            this.gb_slavePos.PerformLayout();
            this.gb_execution.ResumeLayout(false);
            this.gb_execution.PerformLayout();
            this.gb_config.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Backing store for LoadedProfile, written from worker threads and the UI thread.
        /// </summary>
        private CamProfile m_loadedProfile;


        /// <summary>
        /// CAM profile index in the drive.
        /// </summary>
        private int m_profileIndex = -1;


        /// <summary>
        /// Lock object for the <see cref="Information"/> property.
        /// </summary>
        private readonly object m_informationLock = new object();

        /// <summary>
        /// Owns the tooltip, so it is disposed together with the control.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Read-only multiline box shared by ParsingState, Error and Information.
        /// </summary>
        private TextBox tb_status;

        private Label lbl_status;

        private GroupBox gb_masterPos;

        /// <summary>
        /// Read by SendConfig; its absolute partner is only ever set by UpdateConfig.
        /// </summary>
        private RadioButton rb_masterRel;

        private RadioButton rb_masterAbs;

        private GroupBox gb_slavePos;

        /// <summary>
        /// Read by SendConfig; its absolute partner is only ever set by UpdateConfig.
        /// </summary>
        private RadioButton rb_slaveRel;

        private RadioButton rb_slaveAbs;

        private GroupBox gb_execution;

        private RadioButton rb_execNonCyclic;

        /// <summary>
        /// Read by SendConfig; the non-cyclic partner is only ever set by UpdateConfig.
        /// </summary>
        private RadioButton rb_execCyclic;

        private Button btn_writeConfig;

        private ToolTip toolTip1;

        private GroupBox gb_config;

        private Button btn_showInCamEditor;

        /// <summary>
        /// Starts with a prompt to refresh, and UpdateProfileFileInfo replaces it after each read
        /// of the slot.
        /// </summary>
        private TextBox tb_loadedProfileInfo;

        private Button btn_sendFile;

        private Button btn_refresh;

        private Button btn_parseExisting;

        private Button btn_downloadToFile;
    }
}
