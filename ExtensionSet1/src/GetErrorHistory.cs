/*
 * Reads the error history object at index 0x2017 from the attached device, decodes its raw bytes
 * by device type, and shows the entries in a read-only grid sorted newest first. OnSetDevice
 * registers the form as a listener for that object and tracks online/offline state. The read
 * button only starts the request; the reply arrives later through OnValueUpdated, which dispatches
 * to a per-type Parse method that builds a list of entries and hands it to the matching
 * UpdateErrorHistory overload. That overload moves to the UI thread and rebuilds the grid's
 * columns and rows. The wait cursor is cleared by the reply or by a ten-second background timer,
 * and the save button writes the grid to a semicolon-separated log file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Dorrevia.Toolbox;
using Dorrevia.Toolbox.BusinessLogic;

using WeifenLuo.WinFormsUI.Docking;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    public partial class GetErrorHistory : ExtensionForm, IOdeValueChangedEventListener
    {
        public GetErrorHistory()
        {
            InitializeComponent();
            // Keeps the clear button hidden whatever InitializeComponent leaves it as.
            ClearErrorsToolStripButton.Visible = false;
        }

        protected override void ConfigureHelpProvider(Dorrevia.Toolbox.ToolboxHelp.SubtoolHelpProvider provider)
        {
            // The help file path is resolved against the application folder, so help works
            // regardless of the current working directory.
            provider.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, "Help\\ExtensionSet1.chm");
            provider.SetShowHelp(this, true);
        }

        protected override String HelpNamespace
        {
            get { return "Help\\ExtensionSet1.chm"; }
        }

        protected override String HelpKeyword
        {
            get { return "Error History"; }
        }

        /// <summary>
        /// Runs once the Device is assigned. The device description is appended to the window
        /// title. Only the five listed device types register for error history updates on object
        /// 0x2017 subindex 0; other types get no listener, so no grid is ever filled for them.
        /// </summary>
        protected override void OnSetDevice()
        {
            this.Text += String.Format(" - {0}", this.Device.ToString());

            Device.GoneOnline += Device_GoneOnline;
            Device.GoneOffline += Device_GoneOffline;

            switch (this.Device.DeviceType)
            {
                case enumDeviceType.Drive:
                case enumDeviceType.Sab:
                case enumDeviceType.Psm:
                case enumDeviceType.Dam:
                case enumDeviceType.Acm:
                    this.Device.AddEventListener(new ODMultiplexer(0x2017, 0), this);
                    break;
                default:
                    break;
            }

            // Unhooks the listener and both connection handlers when the form closes, so the
            // device stops calling back into a closed form.
            this.FormClosed += (sender, e) =>
            {
                this.Device.RemoveEventListener(new ODMultiplexer(0x2017, 0), this);
                Device.GoneOnline -= Device_GoneOnline;
                Device.GoneOffline -= Device_GoneOffline;
            };
        }

        /// <summary>
        /// Connection events can arrive on a non-UI thread. In that case the handler re-posts
        /// itself with BeginInvoke and returns, so the button is only touched on the UI thread.
        /// Reading is disabled while the device is offline.
        /// </summary>
        void Device_GoneOffline(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { Device_GoneOffline(sender, e); });
                return;
            }

            this.readOutToolStripButton.Enabled = false;
        }

        /// <summary>
        /// Mirror of Device_GoneOffline: re-enables reading once the device is back online, using
        /// the same thread marshalling.
        /// </summary>
        void Device_GoneOnline(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { Device_GoneOnline(sender, e); });
                return;
            }

            this.readOutToolStripButton.Enabled = true;
        }

        /// <summary>
        /// The form has no state to persist, so the shared empty state instance is returned;
        /// InternalStateType must name the same type.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return ExtensionForm.EmptyExtensionState.Instance;
        }

        public override String InternalStateType()
        {
            return typeof(ExtensionForm.EmptyExtensionState).AssemblyQualifiedName;
        }

        public override String FormExtensionType()
        {
            return typeof(GetErrorHistory).AssemblyQualifiedName;
        }

        /// <summary>
        /// Starts an asynchronous read of object 0x2017 for supported device types. The decoded
        /// data comes back later through OnValueUpdated, not from this call.
        /// </summary>
        private void readOutToolStripButton_Click(object sender, EventArgs e)
        {
            switch (this.Device.DeviceType)
            {
                case enumDeviceType.Drive:
                case enumDeviceType.Sab:
                case enumDeviceType.Psm:
                case enumDeviceType.Dam:
                case enumDeviceType.Acm:
                    // The wait cursor marks a pending read; OnValueUpdated or the timer below
                    // clears it.
                    this.Cursor = Cursors.WaitCursor;
                    this.Device.Read(new ODMultiplexer(0x2017), 0);
                    // Fallback in case no reply ever arrives: a pool thread waits ten seconds and,
                    // if the cursor still shows waiting, posts a reset to the UI thread. Any
                    // exception is swallowed, for example BeginInvoke failing because the form was
                    // closed in the meantime.
                    ThreadPool.QueueUserWorkItem((o) =>
                    {
                        Thread.Sleep(10000);
                        try
                        {
                            if (this.Cursor == Cursors.WaitCursor)
                            {
                                this.BeginInvoke((MethodInvoker)delegate()
                                {
                                    this.Cursor = Cursors.Default;
                                });
                            }
                        }
                        catch
                        {
                        }
                    });
                    break;
                default:
                    break;
            }
            // Save becomes available after any click on the read button, whatever the device type.
            saveToolStripButton.Enabled = true;
        }

        /// <summary>
        /// One 16-byte drive record: error code at offset 0, timestamp at 4, raw table position at
        /// 8 (two bytes), wire temperature at 10, module temperature at 11, and a reserved word at
        /// 12.
        /// </summary>
        private struct DriveErrorHistoryEntry
        {
            public UInt32 errorCode;
            public UInt32 timeStamp;
            public float  tablePos; // This is actually an UInt16
            public byte   wireTemp;
            public byte   moduleTemp;
            public UInt32 reserved;
        }

        /// <summary>
        /// Walks the buffer in 16-byte steps. The loop bound means only whole records are read: a
        /// 40-byte buffer yields at most two records, and the last 8 bytes are ignored. An empty or
        /// short buffer yields an empty list, which still clears the grid. Multi-byte fields are
        /// read with BitConverter, so they use the machine's byte order.
        /// </summary>
        private void ParseDriveErrorHistory(byte[] val)
        {
            List<DriveErrorHistoryEntry> errorHistory = new List<DriveErrorHistoryEntry>();
            
            for (int i = 0 ; i <= val.Length - 16 ; i += 16)
            {
                DriveErrorHistoryEntry entry;

                entry.errorCode   = BitConverter.ToUInt32(val, i);
                if (entry.errorCode  == 0xFFFFFFFF)
                {
                    break;
                } // When error code == 0xFFFFFFFF, there are no more entries.
                
                entry.timeStamp   = BitConverter.ToUInt32(val, i +  4);

                {
                    UInt16 t = BitConverter.ToUInt16(val, i +  8);
                    // Scales the 16-bit position to degrees over a full turn. For example, 16384 /
                    // 65536 * 360 = 90.0, and 65535 gives about 359.99, so values always fall in
                    // [0, 360).
                    entry.tablePos = (float)(t / 65536.0 * 360.0);
                }

                entry.wireTemp    = val[i + 10];
                // The module temperature byte carries an offset of 128. A raw 153 gives 25 °C.
                // unchecked makes the byte subtraction wrap modulo 256 instead of throwing in a
                // checked build.
                entry.moduleTemp  = unchecked((byte)(val[i + 11] - 128));
                entry.reserved    = BitConverter.ToUInt32(val, i + 12);

                errorHistory.Add(entry);
            }

            UpdateErrorHistory(errorHistory);
        }

        /// <summary>
        /// Builds the drive layout with seven columns. When called from a non-UI thread it re-posts
        /// itself with BeginInvoke, so all grid work runs on the UI thread. Rows are cleared first,
        /// so each reply replaces the previous readout rather than appending to it.
        /// </summary>
        private void UpdateErrorHistory(List<DriveErrorHistoryEntry> errorHistory)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { UpdateErrorHistory(errorHistory); });
                return;
            }
            
            dataGridView1.SuspendLayout();

            dataGridView1.Rows.Clear();

            // Setting ColumnCount also removes surplus columns left by a wider earlier layout, or
            // adds missing ones.
            dataGridView1.ColumnCount = 7;

            // columns are named to be clear. Visible Column Header text is set as follows:
            dataGridView1.Columns[0].Name = "Timestamp";
            dataGridView1.Columns[1].Name = "Error Code";
            dataGridView1.Columns[2].Name = "Error Level";
            dataGridView1.Columns[3].Name = "Error Text";
            dataGridView1.Columns[4].Name = "Module temperature [°C]";
            dataGridView1.Columns[5].Name = "Wire temperature [°C]";
            dataGridView1.Columns[6].Name = "Guide value [°]";

            foreach (DriveErrorHistoryEntry entry in errorHistory)
            {
                // Only the low 16 bits are used to look up the error text.
                UInt16 errorCode = (UInt16)(entry.errorCode & 0xFFFFu);

                string errorCodeAsText;

                // Codes above 0xFFFF are shown in full with eight hex digits, for example
                // 0x00012345, even though the text lookup uses 0x2345. Smaller codes are shown
                // with four digits.
                if (entry.errorCode > 0xFFFFu)
                {
                    errorCodeAsText = string.Format("0x{0:X8}", entry.errorCode);
                }
                else
                {
                    errorCodeAsText = string.Format("0x{0:X4}", errorCode);
                }

                //Add a row to the DataGridView for each instance of the error
                string[] s = { entry.timeStamp.ToString(), errorCodeAsText, "Error", Device.GetEmergencyCodeDefinition(errorCode), entry.moduleTemp.ToString(), entry.wireTemp.ToString(), entry.tablePos.ToString() };
                dataGridView1.Rows.Add(s);
            }
            // The sort goes through dataGridView1_SortCompare, which compares the timestamp
            // strings as numbers. Without that, "9" would sort above "10" when descending.
            dataGridView1.Sort(dataGridView1.Columns[0], ListSortDirection.Descending);

            dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// SAB layout with six columns. It follows the same thread-marshal, clear, sort-descending
        /// sequence as the drive overload. The error code is cut to 16 bits for both display and
        /// text lookup.
        /// </summary>
        private void UpdateErrorHistory(List<SabErrorHistoryEntry> errorHistory)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { UpdateErrorHistory(errorHistory); });
                return;
            }
            
            dataGridView1.SuspendLayout();

            dataGridView1.Rows.Clear();

            dataGridView1.ColumnCount = 6;
            
            // columns are named to be clear. Visible Column Header text is set as follows:
            dataGridView1.Columns[0].Name = "Timestamp";
            dataGridView1.Columns[1].Name = "Error Code";
            dataGridView1.Columns[2].Name = "Error Text";
            dataGridView1.Columns[3].Name = "Temp Power Card [°C]";
            dataGridView1.Columns[4].Name = "Temp Control Card [°C]";
            dataGridView1.Columns[5].Name = "Temp SAB Card [°C]";
            foreach (SabErrorHistoryEntry entry in errorHistory)
            {
                //Add a row to the DataGridView for each instance of the error
                string[] s = { entry.timestamp.ToString(), string.Format("0x{0:X4}",(UInt16)entry.errorCode), Device.GetEmergencyCodeDefinition((UInt16)entry.errorCode), entry.powerCardTemp.ToString(), entry.controlCardTemp.ToString(), entry.sabCardTemp.ToString() };
                dataGridView1.Rows.Add(s);
            }
            dataGridView1.Sort(dataGridView1.Columns[0], ListSortDirection.Descending);

            dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// PSM layout: the same six-column scheme as SAB, except the last column holds the
        /// rectifier temperature.
        /// </summary>
        private void UpdateErrorHistory(List<PsmErrorHistoryEntry> errorHistory)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { UpdateErrorHistory(errorHistory); });
                return;
            }
            
            dataGridView1.SuspendLayout();

            dataGridView1.Rows.Clear();

            dataGridView1.ColumnCount = 6;
            
            // columns are named to be clear. Visible Column Header text is set as follows:
            dataGridView1.Columns[0].Name = "Timestamp";
            dataGridView1.Columns[1].Name = "Error Code";
            dataGridView1.Columns[2].Name = "Error Text";
            dataGridView1.Columns[3].Name = "Temp Power Card [°C]";
            dataGridView1.Columns[4].Name = "Temp Control Card [°C]";
            dataGridView1.Columns[5].Name = "Temp Rectifier [°C]";
            foreach (PsmErrorHistoryEntry entry in errorHistory)
            {
                //Add a row to the DataGridView for each instance of the error
                string[] s = { entry.timestamp.ToString(), string.Format("0x{0:X4}",(UInt16)entry.errorCode), Device.GetEmergencyCodeDefinition((UInt16)entry.errorCode), entry.powerCardTemp.ToString(), entry.controlCardTemp.ToString(), entry.rectifierTemp.ToString() };
                dataGridView1.Rows.Add(s);
            }
            dataGridView1.Sort(dataGridView1.Columns[0], ListSortDirection.Descending);

            dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// DAM layout with seven columns, with the two IGBT temperatures in the last two columns.
        /// Otherwise it works like the SAB overload.
        /// </summary>
        private void UpdateErrorHistory(List<DamErrorHistoryEntry> errorHistory)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { UpdateErrorHistory(errorHistory); });
                return;
            }
            
            dataGridView1.SuspendLayout();

            dataGridView1.Rows.Clear();

            dataGridView1.ColumnCount = 7;
            
            // columns are named to be clear. Visible Column Header text is set as follows:
            dataGridView1.Columns[0].Name = "Timestamp";
            dataGridView1.Columns[1].Name = "Error Code";
            dataGridView1.Columns[2].Name = "Error Text";
            dataGridView1.Columns[3].Name = "Temp Power Card [°C]";
            dataGridView1.Columns[4].Name = "Temp Control Card [°C]";
            dataGridView1.Columns[5].Name = "Temp Low Side IGBT [°C]";
            dataGridView1.Columns[6].Name = "Temp High Side IGBT [°C]";
            foreach (DamErrorHistoryEntry entry in errorHistory)
            {
                //Add a row to the DataGridView for each instance of the error
                string[] s = { entry.timestamp.ToString(), string.Format("0x{0:X4}",(UInt16)entry.errorCode), Device.GetEmergencyCodeDefinition((UInt16)entry.errorCode), entry.powerCardTemp.ToString(), entry.controlCardTemp.ToString(), entry.lowSideIgbtTemp.ToString(), entry.highSideIgbtTemp.ToString() };
                dataGridView1.Rows.Add(s);
            }
            dataGridView1.Sort(dataGridView1.Columns[0], ListSortDirection.Descending);

            dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// ACM layout with seven columns, with the two capacitor bank temperatures in the last two
        /// columns. Otherwise it works like the SAB overload.
        /// </summary>
        private void UpdateErrorHistory(List<AcmErrorHistoryEntry> errorHistory)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { UpdateErrorHistory(errorHistory); });
                return;
            }
            
            dataGridView1.SuspendLayout();

            dataGridView1.Rows.Clear();

            dataGridView1.ColumnCount = 7;
            
            // columns are named to be clear. Visible Column Header text is set as follows:
            dataGridView1.Columns[0].Name = "Timestamp";
            dataGridView1.Columns[1].Name = "Error Code";
            dataGridView1.Columns[2].Name = "Error Text";
            dataGridView1.Columns[3].Name = "Temp Power Card [°C]";
            dataGridView1.Columns[4].Name = "Temp Control Card [°C]";
            dataGridView1.Columns[5].Name = "Temp Capacitor Bank 1 [°C]";
            dataGridView1.Columns[6].Name = "Temp Capacitor Bank 2 [°C]";
            foreach (AcmErrorHistoryEntry entry in errorHistory)
            {
                //Add a row to the DataGridView for each instance of the error
                string[] s = { entry.timestamp.ToString(), string.Format("0x{0:X4}",(UInt16)entry.errorCode), Device.GetEmergencyCodeDefinition((UInt16)entry.errorCode), entry.powerCardTemp.ToString(), entry.controlCardTemp.ToString(), entry.capacitorBank1Temp.ToString(), entry.capacitorBank2Temp.ToString() };
                dataGridView1.Rows.Add(s);
            }
            dataGridView1.Sort(dataGridView1.Columns[0], ListSortDirection.Descending);

            dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// One 12-byte SAB record: error code at offset 0, timestamp at 4, then single-byte power
        /// card, control card and SAB card temperatures, and one reserved byte at 11.
        /// </summary>
        private struct SabErrorHistoryEntry
        {
            public UInt32 errorCode;
            public UInt32 timestamp;
            public byte   powerCardTemp;
            public byte   controlCardTemp;
            public byte   sabCardTemp;
            public byte   reserved;
        }

        /// <summary>
        /// Same scan as the drive parser but with a 12-byte stride. Parsing stops at the first
        /// 0xFFFFFFFF error code, and a trailing partial record is ignored. The temperature bytes
        /// are used as-is, with no offset applied.
        /// </summary>
        private void ParseSabErrorHistory(byte[] val)
        {
            List<SabErrorHistoryEntry> errorHistory = new List<SabErrorHistoryEntry>();

            for (int i = 0; i <= val.Length - 12; i += 12)
            {
                SabErrorHistoryEntry entry;

                entry.errorCode       = BitConverter.ToUInt32(val, i);
                if (entry.errorCode  == 0xFFFFFFFF)
                {
                    break;
                } // When error code == 0xFFFFFFFF, there are no more entries.
                
                entry.timestamp       = BitConverter.ToUInt32(val, i +  4);
                entry.powerCardTemp   = val[i +  8];
                entry.controlCardTemp = val[i +  9];
                entry.sabCardTemp     = val[i + 10];
                entry.reserved        = val[i + 11];

                errorHistory.Add(entry);
            }

            UpdateErrorHistory(errorHistory);
        }

        /// <summary>
        /// PSM record: the same 12-byte layout as SAB, with the rectifier temperature at offset 10.
        /// </summary>
        private struct PsmErrorHistoryEntry
        {
            public UInt32 errorCode;
            public UInt32 timestamp;
            public byte powerCardTemp;
            public byte controlCardTemp;
            public byte rectifierTemp;
            public byte reserved;
        }

        /// <summary>
        /// PSM parser with the same 12-byte stride and 0xFFFFFFFF end marker as
        /// ParseSabErrorHistory.
        /// </summary>
        private void ParsePsmErrorHistory(byte[] val)
        {
            List<PsmErrorHistoryEntry> errorHistory = new List<PsmErrorHistoryEntry>();

            for (int i = 0; i <= val.Length - 12; i += 12)
            {
                PsmErrorHistoryEntry entry;

                entry.errorCode       = BitConverter.ToUInt32(val, i);
                if (entry.errorCode  == 0xFFFFFFFF)
                {
                    break;
                } // When error code == 0xFFFFFFFF, there are no more entries.
                entry.timestamp       = BitConverter.ToUInt32(val, i + 4);
                entry.powerCardTemp   = val[i + 8];
                entry.controlCardTemp = val[i + 9];
                entry.rectifierTemp   = val[i + 10];
                entry.reserved        = val[i + 11];

                errorHistory.Add(entry);
            }

            UpdateErrorHistory(errorHistory);
        }

        /// <summary>
        /// DAM record: 12 bytes, with the low-side and high-side IGBT temperatures at offsets 10
        /// and 11 and no reserved byte.
        /// </summary>
        private struct DamErrorHistoryEntry
        {
            public UInt32 errorCode;
            public UInt32 timestamp;
            public byte powerCardTemp;
            public byte controlCardTemp;
            public byte lowSideIgbtTemp;
            public byte highSideIgbtTemp;
        }

        /// <summary>
        /// DAM parser with the same stride and end marker as the other 12-byte parsers.
        /// </summary>
        private void ParseDamErrorHistory(byte[] val)
        {
            List<DamErrorHistoryEntry> errorHistory = new List<DamErrorHistoryEntry>();

            for (int i = 0; i <= val.Length - 12; i += 12)
            {
                DamErrorHistoryEntry entry;

                entry.errorCode       = BitConverter.ToUInt32(val, i);
                if (entry.errorCode  == 0xFFFFFFFF)
                {
                    break;
                } // When error code == 0xFFFFFFFF, there are no more entries.
                entry.timestamp       = BitConverter.ToUInt32(val, i + 4);
                entry.powerCardTemp   = val[i + 8];
                entry.controlCardTemp = val[i + 9];
                entry.lowSideIgbtTemp = val[i + 10];
                entry.highSideIgbtTemp = val[i + 11];

                errorHistory.Add(entry);
            }

            UpdateErrorHistory(errorHistory);
        }

        /// <summary>
        /// ACM record: 12 bytes, with the capacitor bank temperatures at offsets 10 and 11.
        /// </summary>
        private struct AcmErrorHistoryEntry
        {
            public UInt32 errorCode;
            public UInt32 timestamp;
            public byte powerCardTemp;
            public byte controlCardTemp;
            public byte capacitorBank1Temp;
            public byte capacitorBank2Temp;
        }

        /// <summary>
        /// ACM parser with the same stride and end marker as the other 12-byte parsers.
        /// </summary>
        private void ParseAcmErrorHistory(byte[] val)
        {
            List<AcmErrorHistoryEntry> errorHistory = new List<AcmErrorHistoryEntry>();

            for (int i = 0; i <= val.Length - 12; i += 12)
            {
                AcmErrorHistoryEntry entry;

                entry.errorCode       = BitConverter.ToUInt32(val, i);
                if (entry.errorCode  == 0xFFFFFFFF)
                {
                    break;
                } // When error code == 0xFFFFFFFF, there are no more entries.
                entry.timestamp          = BitConverter.ToUInt32(val, i + 4);
                entry.powerCardTemp      = val[i + 8];
                entry.controlCardTemp    = val[i + 9];
                entry.capacitorBank1Temp = val[i + 10];
                entry.capacitorBank2Temp = val[i + 11];

                errorHistory.Add(entry);
            }

            UpdateErrorHistory(errorHistory);
        }

        /// <summary>
        /// Numeric comparison for every column sort. Cells starting with "0x" are parsed as hex and
        /// all others as decimal; "0x00FF" versus "0x0100" compares 255 with 256. If either cell
        /// fails to convert (error text, or a fractional guide value such as "90.5"), the exception
        /// is swallowed and Handled stays false, so the grid falls back to its default comparison
        /// for that pair.
        /// </summary>
        private void dataGridView1_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // As error codes are displayed as hex, they must be converted into UInt.
            try
            {
                UInt32 val1;
                if (e.CellValue1.ToString().StartsWith("0x"))
                {
                    val1 = Convert.ToUInt32(e.CellValue1.ToString(), 16);
                }
                else
                {
                    val1 = Convert.ToUInt32(e.CellValue1);
                }

                UInt32 val2;
                if (e.CellValue2.ToString().StartsWith("0x"))
                {
                    val2 = Convert.ToUInt32(e.CellValue2.ToString(), 16);
                }
                else
                {
                    val2 = Convert.ToUInt32(e.CellValue2);
                }

                e.SortResult = val1.CompareTo(val2);

                e.Handled = true;
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Exports the grid as it is shown, not a fresh readout. The default file name combines the
        /// precise device type, the device ID and today's date in yyyy-MM-dd form.
        /// </summary>
        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            string DeviceType = ApplicationTypes.GetPreciseDeviceType(this.Device);
            saveFileDialog.FileName = String.Format("{0}ErrorHistory_{1}_ID{2}_{3}.log", saveFileDialog.InitialDirectory, DeviceType, this.Device.ID, DateTime.Now.ToString("yyyy-MM-dd"));
            saveFileDialog.Filter = "*.log|*.log";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                TextWriter tw = new StreamWriter(saveFileDialog.FileName);

                string s = String.Empty;

                // Header line naming the device and the time of saving, followed by an empty line.
                s = String.Format("Error History Log for {0} with ID {1}   Readout of log: {2} - {3}{4}{4}", DeviceType, this.Device.ID, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), Environment.NewLine);
                tw.Write(s);

                s = string.Empty;
                
                // Column names are joined with ";   ". The length check skips the header row when
                // the grid has no columns.
                foreach (DataGridViewColumn col in dataGridView1.Columns)
                {
                    s += col.Name + ";   ";
                }
                if (s.Length > 2)
                {
                    s = s.Substring(0, (s.Length - 3)) + Environment.NewLine.ToString();
                    tw.Write(s);
                }

                s = string.Empty;
                
                // Each grid row becomes one line of cell values with the same separator. Null
                // cells are left out entirely, so they take no field in that line.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    foreach (DataGridViewCell col in row.Cells)
                    {
                        if (col.Value != null)
                        {
                            s += col.Value.ToString() + ";   ";
                        }
                    }
                    s += Environment.NewLine.ToString();
                    tw.Write(s);
                    s = string.Empty;
                }
                // Closing the writer flushes the buffered text to the file.
                tw.Close();
            }
        }

        private void ClearErrorsToolStripButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Callback from the device for every object this form listens to; only index 0x2017 is
        /// handled. The payload is treated as a byte array and passed to the parser chosen by the
        /// device type.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e.Multiplexer.Index == 0x2017)
            {
                switch (this.Device.DeviceType)
                {
                    case enumDeviceType.Drive:
                        ParseDriveErrorHistory((e as ODEventArgs<byte[]>).Value);
                        break;
                    case enumDeviceType.Sab:
                        ParseSabErrorHistory((e as ODEventArgs<byte[]>).Value);
                        break;
                    case enumDeviceType.Psm:
                        ParsePsmErrorHistory((e as ODEventArgs<byte[]>).Value);
                        break;
                    case enumDeviceType.Dam:
                        ParseDamErrorHistory((e as ODEventArgs<byte[]>).Value);
                        break;
                    case enumDeviceType.Acm:
                        ParseAcmErrorHistory((e as ODEventArgs<byte[]>).Value);
                        break;
                    default:
                        break;
                }
                // The reply may arrive on a non-UI thread, so the cursor reset is posted with
                // BeginInvoke. This cancels the wait cursor before the ten-second fallback fires.
                if (this.Cursor == Cursors.WaitCursor)
                {
                    this.BeginInvoke((MethodInvoker)delegate()
                    {
                        this.Cursor = Cursors.Default;
                    });
                }
            }
        }
    }
}
