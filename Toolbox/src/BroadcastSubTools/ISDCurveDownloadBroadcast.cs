/*
 * A Windows Forms tool window loads a curve from a .trj file through TrjParser and sends it to
 * drives. Open parses the file and enables the other three buttons. Download sends the curve by
 * SDO to each stored device that is online. Broadcast sends the curve's bytes to every node on a
 * newly created bus. Create translation file writes the curve's nodes and segments as
 * semicolon-separated lines. Before either download, the file's current last-write time is
 * compared with the one recorded at parse time, and the user may reload the file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
    public class ISDCurveDownloadBroadcast : ExtensionForm
    {
        /// <summary>
        /// Filled only by SetDevices, without duplicates; its order is the order in which
        /// btn_download_Click visits the devices.
        /// </summary>
        private List<Device> m_devices;
        /// <summary>
        /// Written through TryParse's out argument; DataLoaded depends only on whether it is null.
        /// </summary>
        private CurveData m_loadedData;

        private System.ComponentModel.IContainer components = null;
        private Button btn_open;
        private Button btn_download;
        private GroupBox gb_status;
        private TextBox tb_statusInfo;
        private TextBox lbl_path;
        private Button btn_broadcastDownload;
        private Button btn_createTranslationFile;

        private bool DataLoaded
        {
            get { return !(m_loadedData == null); }
        }

        /// <summary>
        /// Path and write time from the last successful parse; CheckForFileChanges compares the
        /// file against them, and an empty path means no parse has succeeded yet.
        /// </summary>
        private String m_lastFilePath = String.Empty;
        private DateTime m_lastFileChangeTime = DateTime.MinValue;

        public ISDCurveDownloadBroadcast() 
        {
            InitializeComponent();
        }

        protected override void ConfigureHelpProvider(Toolbox.ToolboxHelp.SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        protected override string HelpNamespace
        {
            get { return "Help\\Toolbox.chm"; }
        }

        protected override string HelpKeyword
        {
            get { return "Curve Download Broadcast"; }
        }

        /// <summary>
        /// Merges into the existing list instead of replacing it, so calling it twice keeps devices
        /// from both calls; Contains decides duplicates by Device equality.
        /// </summary>
        public void SetDevices(IEnumerable<Device> devices)
        {
            if (m_devices == null)
                m_devices = new List<Device>();

            foreach (Device drive in devices)
            {
                if (!m_devices.Contains(drive))
                    m_devices.Add(drive);
            }
        }

        private void btn_open_Click(object sender, EventArgs e)
        {
            // A cancelled or failed open leaves the buttons as they were, so an earlier successful
            // open keeps them enabled.
            if(OpenFile())
            {
                btn_broadcastDownload.Enabled = true;
                btn_createTranslationFile.Enabled = true;
                btn_download.Enabled = true;
            }
        }

        private void btn_download_Click(object sender, EventArgs e)
        {
            if (DataLoaded)
            {
                CheckForFileChanges();
                // Checked again because a reload inside CheckForFileChanges reassigns m_loadedData
                // through the parser.
                if (!DataLoaded)
                    return;
                
                foreach (Device device in m_devices)
                {
                    // The method returns at the first non-drive, so drives earlier in the list
                    // have already received the curve and later ones receive nothing.
                    if (device.DeviceType != enumDeviceType.Drive)
                    {
                        MessageBox.Show("Selecting a device other than a drive is not supported for this tool. The download was aborted.");
                        return;
                    }

                    //If the device is online, download to it.
                    if (DeviceManager.Instance.DeviceOnlineState(device) == OnlineState.online)
                    {
                        // Devices that are not online are skipped without any message.
                        BusinessLogic.DriveControl.DriveControl driveControl = BusinessLogic.DriveControl.DriveControl.GetDriveControl(device as DriveDevice);
                        driveControl.PerformSdoCurveDownload(m_loadedData);
                    }
                }
            }
        }

        private Boolean OpenFile() 
        {
            Boolean Result = false;

            // Ask the user for the path to the trj file
            OpenFileDialog LFileSelectionDialog = new OpenFileDialog();
            LFileSelectionDialog.Filter = "*.trj|*.trj";

            //Set the initial direcory if and only if it is set.
            if (!String.IsNullOrEmpty(TrjParser.CurrentTrjFilepath))
            {
                // Any error from setting the start folder is ignored, and the dialog opens at its
                // default location.
                try
                {
                    LFileSelectionDialog.InitialDirectory = TrjParser.CurrentTrjFilepath;
                }
                catch { }
            }

            // On Cancel, Result stays false and no field or control changes.
            if (LFileSelectionDialog.ShowDialog() == DialogResult.OK)
            {
                if (OpenTrjFile(LFileSelectionDialog.FileName))
                {
                    tb_statusInfo.Text = "Curve parsed successfully";
                    lbl_path.Text = LFileSelectionDialog.FileName;
                    Result = true;
                }
                else
                {
                    // Only the displayed status is reset; m_lastFilePath still names the
                    // previously loaded file.
                    MessageBox.Show(String.Format("Error parsing {0}. The file may be corrupt", LFileSelectionDialog.FileName), "Curve data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tb_statusInfo.Text = "Curve parse error";
                    lbl_path.Text = " - ";
                    Result = false;
                }
            }
            return Result;
        }

        private Boolean OpenTrjFile(String fileName)
        {
            // m_loadedData is assigned whatever the parser returns, but the path and write time
            // are updated only on success, so a failed parse keeps the previous file's status.
            Boolean LRes = TrjParser.TryParse(fileName, out m_loadedData);
            if (LRes)
            {
                //Update the filestatus variables
                System.IO.FileInfo currentFile = new System.IO.FileInfo(fileName); 
                m_lastFileChangeTime = currentFile.LastWriteTime;
                m_lastFilePath = fileName;
            }
            return LRes;
        }

        private void CheckForFileChanges()
        {
            if (DataLoaded && !m_lastFilePath.Equals(String.Empty))
            {
                System.IO.FileInfo currentFile = new System.IO.FileInfo(m_lastFilePath);
                // If the file no longer exists, no prompt appears and the cached curve is used as
                // loaded.
                if (currentFile.Exists)
                {
                    // Any difference counts, older or newer, so a file replaced by an older copy
                    // also triggers the prompt.
                    int cmpRes = currentFile.LastWriteTime.CompareTo(m_lastFileChangeTime);
                    if (cmpRes != 0)
                    {
                        // Answering No leaves m_lastFileChangeTime unchanged, so the same prompt
                        // appears on the next download.
                        DialogResult res = MessageBox.Show(this.MdiParent, String.Format("The file {0} has been modified or replaced outside of the toolbox. Do you want to reload it?", m_lastFilePath), "Curve data", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                        if (res == DialogResult.Yes)
                        {
                            // A failed reload clears the path display, but m_lastFilePath keeps
                            // its value, so the next check tries the same file again.
                            if(!OpenTrjFile(m_lastFilePath))
                            {
                                MessageBox.Show(String.Format("Error parsing {0}. The file may be corrupt", m_lastFilePath), "Curve data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                lbl_path.Text = " - ";
                            }
                        }
                    }
                }
            }
        }

        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            // The form keeps no state to restore, so an empty state object is returned.
            return new EmptyExtensionState();
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return typeof(ISDCurveDownloadBroadcast).AssemblyQualifiedName;
        }

        /// <summary>
        /// Downloads a curve broadcast to all the devices on the bus.
        /// </summary>
        private void btn_broadcastDownload_Click(object sender, EventArgs e)
        {
            //Broadcasting data to all the nodes on the network.
            if (DataLoaded)
            {
                string warningMsg = "When performing a curve download broadcast the new curve will be downloaded to every device on the network, even if it is not online in the Toolbox.\n\nAre you sure you want to proceed?";
                DialogResult result = MessageBox.Show(warningMsg, "Curve download broadcast", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    // The file check runs only after the user confirms, so cancelling the warning
                    // never triggers a reload prompt.
                    CheckForFileChanges();
                    if (!DataLoaded)
                        return;

                    // m_devices plays no part here; the byte form of the curve goes to a bus
                    // created with 0 and Baud500K.
                    CurveDownloadBroadcastOperation broadcastOp = new CurveDownloadBroadcastOperation(m_loadedData.GetBytes());
                    broadcastOp.Perform(BusManager.Instance.CreateDeviceBus(0, enumBaudrate.Baud500K));
                }
            }
        }

        /// <summary>
        /// Exports the nodes and segments of the curve to a file.
        /// </summary>
        private void btn_createTranslationFile_Click(object sender, EventArgs e)
        {
            if (!DataLoaded)
            {
                MessageBox.Show("No curve data has been loaded.", "Translation file", MessageBoxButtons.OK);
                return;
            }

            //Create the lines that will be written to the file
            List<string> lines = new List<string>();
            lines.Add(";ISD Curve translation;");
            lines.Add(String.Format("File name:;{0}", m_lastFilePath));
            // WriteLine adds its own line break after the two embedded ones, giving blank
            // separator lines in the output.
            lines.Add("\n\n");
            lines.Add("Node ID; Node name; Succeeding segments IDs");
            foreach (Isd410Node node in m_loadedData.NodeList)
            {
                StringBuilder formatter = new StringBuilder();
                formatter.AppendFormat("{0};{1};", node.Id, node.NodeName);
                // Each segment ID is followed by a comma, and the last character is then removed.
                // For example, node 3 named A followed by segments 5 and 7 gives "3;A;5,7". With
                // no segments, the removed character is the semicolon after the name, giving
                // "3;A".
                foreach (ushort succSegId in node.SegmentIdsToFollow)
                {
                    formatter.AppendFormat("{0},", succSegId);
                }
                //Remove the comma at the end.
                formatter.Remove(formatter.Length - 1, 1);
                lines.Add(formatter.ToString());
            }

            lines.Add("\n\nSegment ID; Segment name; Succeeding node ID");
            foreach (Isd410Segment segment in m_loadedData.SegmentList)
            {
                // These columns are separated by a semicolon and a space, unlike the node rows.
                lines.Add(String.Format("{0}; {1}; {2}", segment.Id, segment.Name, segment.SucceedingNodeId));
            }
            lines.Add("\n\n;End of file;");

            //Save the lines to a file.
            SaveFileDialog saveFile = new SaveFileDialog();
            // The finally block disposes the dialog whether the save succeeds, fails or is
            // cancelled.
            try
            {
                saveFile.Filter = saveFile.Filter = "*.csv|*.csv";
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Passing false overwrites an existing file instead of appending to it.
                        using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(saveFile.FileName, false))
                        {
                            foreach (string line in lines)
                            {
                                outfile.WriteLine(line);
                            }
                        }
                        MessageBox.Show(String.Format("The curve translation was successfully saved to {0}", saveFile.FileName));
                    }
                    catch (Exception exception)
                    {
                        // Write errors are reported to the user and not rethrown, so the form
                        // stays open.
                        MessageBox.Show(String.Format("Could not save the translation data to {0}:\n{1}", saveFile.FileName, exception.Message), "Create translation file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                if (saveFile != null)
                    saveFile.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose; the base call
            // releases the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code: Download, Broadcast download and Create translation file start
        /// disabled until btn_open_Click enables them.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_open = new System.Windows.Forms.Button();
            this.btn_download = new System.Windows.Forms.Button();
            this.gb_status = new System.Windows.Forms.GroupBox();
            this.tb_statusInfo = new System.Windows.Forms.TextBox();
            this.lbl_path = new System.Windows.Forms.TextBox();
            this.btn_broadcastDownload = new System.Windows.Forms.Button();
            this.btn_createTranslationFile = new System.Windows.Forms.Button();
            this.gb_status.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_open
            // 
            this.btn_open.Location = new System.Drawing.Point(76, 12);
            this.btn_open.Name = "btn_open";
            this.btn_open.Size = new System.Drawing.Size(75, 23);
            this.btn_open.TabIndex = 0;
            this.btn_open.Text = "Open";
            this.btn_open.UseVisualStyleBackColor = true;
            this.btn_open.Click += new System.EventHandler(this.btn_open_Click);
            // 
            // btn_download
            // 
            this.btn_download.Enabled = false;
            this.btn_download.Location = new System.Drawing.Point(12, 41);
            this.btn_download.Name = "btn_download";
            this.btn_download.Size = new System.Drawing.Size(298, 23);
            this.btn_download.TabIndex = 1;
            this.btn_download.Text = "Download";
            this.btn_download.UseVisualStyleBackColor = true;
            this.btn_download.Click += new System.EventHandler(this.btn_download_Click);
            // 
            // gb_status
            // 
            this.gb_status.Controls.Add(this.tb_statusInfo);
            this.gb_status.Location = new System.Drawing.Point(12, 96);
            this.gb_status.Name = "gb_status";
            this.gb_status.Size = new System.Drawing.Size(298, 64);
            this.gb_status.TabIndex = 5;
            this.gb_status.TabStop = false;
            this.gb_status.Text = "Status Information";
            // 
            // tb_statusInfo
            // 
            this.tb_statusInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_statusInfo.Location = new System.Drawing.Point(6, 17);
            this.tb_statusInfo.Multiline = true;
            this.tb_statusInfo.Name = "tb_statusInfo";
            this.tb_statusInfo.ReadOnly = true;
            this.tb_statusInfo.Size = new System.Drawing.Size(286, 41);
            this.tb_statusInfo.TabIndex = 6;
            this.tb_statusInfo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lbl_path
            // 
            this.lbl_path.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_path.Location = new System.Drawing.Point(12, 70);
            this.lbl_path.Name = "lbl_path";
            this.lbl_path.ReadOnly = true;
            this.lbl_path.Size = new System.Drawing.Size(298, 20);
            this.lbl_path.TabIndex = 6;
            this.lbl_path.Text = " - ";
            this.lbl_path.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btn_broadcastDownload
            // 
            this.btn_broadcastDownload.Enabled = false;
            this.btn_broadcastDownload.Location = new System.Drawing.Point(12, 166);
            this.btn_broadcastDownload.Name = "btn_broadcastDownload";
            this.btn_broadcastDownload.Size = new System.Drawing.Size(298, 23);
            this.btn_broadcastDownload.TabIndex = 7;
            this.btn_broadcastDownload.Text = "Broadcast download";
            this.btn_broadcastDownload.UseVisualStyleBackColor = true;
            this.btn_broadcastDownload.Click += new System.EventHandler(this.btn_broadcastDownload_Click);
            // 
            // btn_createTranslationFile
            // 
            this.btn_createTranslationFile.Enabled = false;
            this.btn_createTranslationFile.Location = new System.Drawing.Point(157, 12);
            this.btn_createTranslationFile.Name = "btn_createTranslationFile";
            this.btn_createTranslationFile.Size = new System.Drawing.Size(113, 23);
            this.btn_createTranslationFile.TabIndex = 8;
            this.btn_createTranslationFile.Text = "Create translation file";
            this.btn_createTranslationFile.UseVisualStyleBackColor = true;
            this.btn_createTranslationFile.Click += new System.EventHandler(this.btn_createTranslationFile_Click);
            // 
            // ISDCurveDownloadBroadcast
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 197);
            this.Controls.Add(this.btn_createTranslationFile);
            this.Controls.Add(this.btn_broadcastDownload);
            this.Controls.Add(this.lbl_path);
            this.Controls.Add(this.gb_status);
            this.Controls.Add(this.btn_download);
            this.Controls.Add(this.btn_open);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ISDCurveDownloadBroadcast";
            this.Text = "ISD Curve Download Broadcast Tool";
            this.gb_status.ResumeLayout(false);
            this.gb_status.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
