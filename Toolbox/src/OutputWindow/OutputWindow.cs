#region Using directives

using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting.Contexts;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Properties;

#endregion

namespace Dorrevia.Toolbox.OutputWindow
{
	/// <summary>
	/// Dockable window listing messages, warnings and errors.
	/// </summary>
	internal class OutputWindow : ExtensionForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputWindow"/> class.
        /// </summary>
        public OutputWindow()
        {
            InitializeComponent();

            // Setup the datatable.
            table = new DataTable();
            table.Columns.Add("img", typeof(Bitmap));
            table.Columns.Add("nr", typeof(int));
            table.Columns.Add("msg", typeof(string));
            table.Columns.Add("time", typeof(string));
            // The type column is hidden from the grid but remains available to the row filter in
            // ApplyFilter.
            table.Columns.Add("tp", typeof (int)).ColumnMapping =
                                                        MappingType.Hidden;
            dataGridView1.DataSource = table;

            dataGridView1.Columns[0].HeaderText = string.Empty;
            dataGridView1.Columns[0].AutoSizeMode =
                                            DataGridViewAutoSizeColumnMode.None;
            dataGridView1.Columns[0].Width = 25;

            dataGridView1.Columns[1].HeaderText = string.Empty;
            dataGridView1.Columns[1].AutoSizeMode =
                                            DataGridViewAutoSizeColumnMode.None;
            dataGridView1.Columns[1].Width = 50;

            dataGridView1.Columns[3].HeaderText = "Timestamp";
            dataGridView1.Columns[3].AutoSizeMode =
                                            DataGridViewAutoSizeColumnMode.None;
            dataGridView1.Columns[3].Width = 150;

            dataGridView1.Columns[2].HeaderText = "Message";
            dataGridView1.Columns[2].AutoSizeMode =
                                            DataGridViewAutoSizeColumnMode.None;
            // The message column takes the width left over after the other three columns and a
            // margin.
            dataGridView1.Columns[2].Width = dataGridView1.Width -
                                            dataGridView1.Columns[0].Width -
                                            dataGridView1.Columns[1].Width -
                                            dataGridView1.Columns[3].Width - 10;
        }

        private void dataGridView1_Resize(object sender, EventArgs e)
        {
            // This uses a margin of 20 where the constructor uses 10, so the message column is
            // narrower after the first resize.
            // A grid narrower than the other columns (while the dock panel lays out) keeps the
            // message column at its minimum width, which a smaller value would make throw.
            dataGridView1.Columns[2].Width = Math.Max(dataGridView1.Columns[2].MinimumWidth,
                                            dataGridView1.Width -
                                            dataGridView1.Columns[0].Width -
                                            dataGridView1.Columns[1].Width -
                                            dataGridView1.Columns[3].Width - 20);
        }


        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        protected override string HelpNamespace
        {
            // This is a relative path, so it is resolved against the current directory, unlike
            // MainFormHelpProvider, which uses the application folder.
            get { return @"Help\Toolbox.chm"; }
        }

        protected override string HelpKeyword
        {
            get { return "Output Window"; }
        }

        #region Visual Studio Generated Code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cb_msg = new System.Windows.Forms.CheckBox();
            this.cb_warnings = new System.Windows.Forms.CheckBox();
            this.cb_errors = new System.Windows.Forms.CheckBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.btn_clear = new System.Windows.Forms.Button();
            this.btn_saveLog = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            //
            // cb_msg
            //
            this.cb_msg.AutoSize = true;
            this.cb_msg.Checked = true;
            this.cb_msg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_msg.Location = new System.Drawing.Point(12, 5);
            this.cb_msg.Name = "cb_msg";
            this.cb_msg.Size = new System.Drawing.Size(74, 17);
            this.cb_msg.TabIndex = 1;
            this.cb_msg.Text = "Messages";
            this.cb_msg.UseVisualStyleBackColor = true;
            this.cb_msg.CheckedChanged += new System.EventHandler(this.cb_msg_CheckedChanged);
            //
            // cb_warnings
            //
            this.cb_warnings.AutoSize = true;
            this.cb_warnings.Checked = true;
            this.cb_warnings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_warnings.Location = new System.Drawing.Point(114, 5);
            this.cb_warnings.Name = "cb_warnings";
            this.cb_warnings.Size = new System.Drawing.Size(71, 17);
            this.cb_warnings.TabIndex = 2;
            this.cb_warnings.Text = "Warnings";
            this.cb_warnings.UseVisualStyleBackColor = true;
            this.cb_warnings.CheckedChanged += new System.EventHandler(this.cb_warnings_CheckedChanged);
            //
            // cb_errors
            //
            this.cb_errors.AutoSize = true;
            this.cb_errors.Checked = true;
            this.cb_errors.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_errors.Location = new System.Drawing.Point(213, 5);
            this.cb_errors.Name = "cb_errors";
            this.cb_errors.Size = new System.Drawing.Size(53, 17);
            this.cb_errors.TabIndex = 3;
            this.cb_errors.Text = "Errors";
            this.cb_errors.UseVisualStyleBackColor = true;
            this.cb_errors.CheckedChanged += new System.EventHandler(this.cb_errors_CheckedChanged);
            //
            // dataGridView1
            //
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.Location = new System.Drawing.Point(0, 31);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(592, 135);
            this.dataGridView1.TabIndex = 4;
            this.dataGridView1.Resize += new System.EventHandler(this.dataGridView1_Resize);
            //
            // btn_clear
            //
            this.btn_clear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_clear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_clear.Location = new System.Drawing.Point(505, 5);
            this.btn_clear.Name = "btn_clear";
            this.btn_clear.Size = new System.Drawing.Size(75, 23);
            this.btn_clear.TabIndex = 5;
            this.btn_clear.Text = "Clear";
            this.btn_clear.UseVisualStyleBackColor = true;
            this.btn_clear.Click += new System.EventHandler(this.btn_clear_Click);
            //
            // btn_saveLog
            //
            this.btn_saveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_saveLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_saveLog.Location = new System.Drawing.Point(424, 5);
            this.btn_saveLog.Name = "btn_saveLog";
            this.btn_saveLog.Size = new System.Drawing.Size(75, 23);
            this.btn_saveLog.TabIndex = 6;
            this.btn_saveLog.Text = "Save log";
            this.btn_saveLog.UseVisualStyleBackColor = true;
            this.btn_saveLog.Click += new System.EventHandler(this.btn_saveLog_Click);
            //
            // OutputWindow
            //
            this.ClientSize = new System.Drawing.Size(592, 166);
            this.Controls.Add(this.btn_saveLog);
            this.Controls.Add(this.btn_clear);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.cb_errors);
            this.Controls.Add(this.cb_warnings);
            this.Controls.Add(this.cb_msg);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.Float
                        | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Name = "OutputWindow";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Unknown;
            this.Text = "Output";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CheckBox cb_msg;
        private CheckBox cb_warnings;
        private CheckBox cb_errors;
        private DataGridView dataGridView1;
        private Button btn_clear;
        private Button btn_saveLog;

        #endregion Visual Studio Generated Code

        public bool ShowInformation
        {
            get { return cb_msg.Checked; }
        }
        public bool ShowWarnings
        {
            get { return cb_warnings.Checked; }
        }
        public bool ShowErrors
        {
            get { return cb_errors.Checked; }
        }

        public IEnumerable<string> Lines
        {
            get
            {
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    // Rows hidden by the type filter are left out.
                    if (row.Visible)
                    {
                        yield return row.Cells[3].Value.ToString() + " | " + row.Cells[2].Value.ToString();
                    }                    
                }                
            }
        }

        public string OutputText
        {
            get
            {
                string result = string.Empty;

                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (row.Visible)
                    {
                        // Each visible row is ended with a line break.
                        result += row.Cells[1].Value.ToString() + "\t" + row.Cells[2].Value.ToString() + "\t" + row.Cells[3].Value.ToString() + Environment.NewLine;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// A list of outputs, and their respective types.
        /// </summary>
        public Dictionary<int, OutputType> outputTypes = new Dictionary<int, OutputType>();

        /// <summary>
        /// Writes an empty line of the given type to the OutputWindow
        /// </summary>
        /// <param name="outputType">The typeof the output.</param>
        public void WriteLine(OutputType outputType)
        {
            WriteLine(string.Empty, outputType);
        }

        public void WriteLine(string text, OutputType outputType)
        {
            Write(text + "\n", outputType);
        }

        public void WriteLine(OutputType outputType, string format, params object[] args)
        {
            WriteLine(string.Format(format, args), outputType);
        }

        public void Write(string text, OutputType outputType)
		{
            // If we are not on the UI thread, marshal the call to it
            if (InvokeRequired)
            {
                // Using BeginInvoke to avoid losing messages during DLL communication.
                // Using invoke results in application lock.
                BeginInvoke((MethodInvoker)delegate { Write(text, outputType); });
                return;
            }

            // Select the icon
            Bitmap icon;

            switch (outputType)
            {
                case OutputType.Information:
                    icon = Resources.info;
                    break;
                case OutputType.Error:
                    icon = Resources.error;
                    break;
                case OutputType.Warning:
                    icon = Resources.Warning;
                    break;
                default:
                    // Any other output type is dropped and never shown.
                    return;
            }

            // The counter wraps before it reaches the top of uint, so the index written out after
            // the reset starts at 1 again.
            if (m_currentOutputIndex == UInt32.MaxValue - 1)
            {
                // Reset output index 
                m_currentOutputIndex = 0;
            }            
            // This timestamp uses a 24-hour clock.
            table.Rows.Add(new object[] { icon, ++m_currentOutputIndex, text, DateTime.Now.ToString(@"dd.MM.yyyy   HH:mm:ss.fff"), (int)outputType });

            // We need to flush the older outputs, otherwise we end up with an excessive amount
            // of logged warnings, which will slow down the application over time.
            while (table.Rows.Count > StandardOutput.OutputBufferSize)
            {
                table.Rows.RemoveAt(0);
            }

            if (dataGridView1.Rows.Count > 0)
            {
                try
                {
                    // Scrolling to the newest row can throw while the grid is busy or hidden, and
                    // that exception is ignored.
                    dataGridView1.FirstDisplayedCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[0];
                }
                catch { /* This exception is ignored */ }
            }

            // If the output is an error, activate the outputwindow (anti-spam functionality applied)
            if (outputType == OutputType.Error)
            {
                DateTime now = DateTime.Now;
                // Activate at most once every 20 seconds (in case we have error storms)
                if (now.Subtract(m_lastErrActivation).TotalSeconds > 20)
                {                    
                    m_lastErrActivation = now;
                    Activate();
                }
            }           
		}

        /// <summary>
        /// Clears all of the outputs in the output window.
        /// </summary>
        public void Clear()
        {
            // If we are not on the UI thread, marshal the call to it
            if (InvokeRequired)
            {
                // Using BeginInvoke to avoid losing messages during DLL communication.
                // Using invoke results in application lock.
                BeginInvoke((MethodInvoker)delegate { Clear(); });
                return;
            }
            
            table.Rows.Clear();
            // This dictionary is only emptied here and is never filled by the code in this window.
            outputTypes.Clear();
        }

        /// <summary>
        /// Generates a filter to the results. When one or more output types are
        /// unchecked, they are no longer visible. Ex.: If the checkbox for messages,
        /// is unchecked, the messages will no longer be visible.
        /// </summary>
        private void ApplyFilter()
        {
            List<string> updateList = new List<string>();
            // Each checked type adds one clause, and the clauses are joined with OR.
            if (ShowWarnings) updateList.Add("tp = '" + ((int)OutputType.Warning).ToString() + "'");
            if (ShowInformation) updateList.Add("tp = '" + ((int)OutputType.Information).ToString() + "'");
            if (ShowErrors) updateList.Add("tp = '" + ((int)OutputType.Error).ToString() + "'");
            string res = String.Join(" OR ", updateList.ToArray());
            // When nothing is checked, type 99 stands in so that no row matches, since an empty
            // filter would show every row.
            if (res.Length == 0) res = "tp = '99'";
            table.DefaultView.RowFilter = res;
        }

        /// <summary>
        /// Occurs when the warning check box has been changed. Causes the
        /// output window to be re-filtered, as the visibility of output may change.
        /// </summary>
        /// <param name="sender">The CheckBox that was changed.</param>
        /// <param name="e">The redundant arguments of the event handler.</param>
        private void cb_warnings_CheckedChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// Occurs when the warning checkbox for information messages is changed, causing
        /// the output to be filtered again, as the visibility of output messages may change.
        /// </summary>
        /// <param name="sender">The CheckBox that was changed.</param>
        /// <param name="e">The redundant arguments of the event-handler.</param>
        private void cb_msg_CheckedChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        private void cb_errors_CheckedChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        private void btn_clear_Click(object sender, EventArgs e)
        {
            Clear();
        }

        private void btn_saveLog_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;        
                // This saves StandardOutput's lines rather than the grid, so the type filter does
                // not affect the file. With no lines, no dialog is shown.
                string[] data = StandardOutput.Lines;
                if (data == null || data.Length == 0)
                    return;

                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Filter = "*.log|*.log|*.csv|*.csv";
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            using (StreamWriter writer = new StreamWriter(dialog.FileName))
                            {
                                writer.WriteLine(@"====== Dorrevia Toolbox log ======");
                                writer.WriteLine(@"====== " + DateTime.Now.ToString() + " ======");
                                writer.WriteLine();

                                foreach (string line in data)
                                {
                                    writer.WriteLine(line);
                                }

                                writer.WriteLine();
                                writer.WriteLine(@"====== End of log ======");
                            }
                        }
                        catch (Exception)
                        {
                            // After a failed save the dialog closes, and the finally block resets
                            // the cursor again.
                            Cursor = Cursors.Default;
                            MessageBox.Show(@"Error saving file: """ + dialog.FileName + @"""", "Output window error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }        

        /// <summary>
        /// The index used for enumerating output messages.
        /// </summary>
        private uint m_currentOutputIndex;

        /// <summary>
        /// Holds the timestamp for the latest activation of the output window as a
        /// result of a new output error.
        /// </summary>
        private DateTime m_lastErrActivation = DateTime.MinValue;

        /// <summary>
        /// Holds the icons, indices, messages, timestamps and types shown in the DatagridView.
        /// </summary>
        private DataTable table;
    }

    [Synchronization]
    internal class OutputWindowFactory : IExtensionFactory
    {
        public static OutputWindowFactory Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Collection of all the extensions that we can create
        /// </summary>
        private FormExtensionType[] m_extensions = new FormExtensionType[]
        {
            new FormExtensionType(
                typeof(OutputWindow),
                BusinessLogic.enumExtensionClass.log,
                "Output",
                "Output Window",
                1,
                true,
                false,
                new BusinessLogic.enumDeviceType[0],
                new ushort[0]
                ),
        };

        /// <summary>
        /// Returns the form extension type for the Output Window
        /// </summary>
        public FormExtensionType OutputWindowExtensionType
        {
            get { return m_extensions[0]; }
        }

        /// <summary>
        /// Sets the parent form
        /// </summary>
        public MainForm ParentForm
        { private get; set; }

        /// <summary>
        /// Gets the extension types this factory can create.
        /// </summary>
        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            get { return m_extensions; }
        }

        /// <summary>
        /// Creates a new output window instance.
        /// </summary>
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            // Unlike the watchlist factory, this one builds a new window on every call.
            if (extensionType.RuntimeType != typeof(OutputWindow))
            {
                // We assume that the type is correct, as it is defined in our own const
                throw new ArgumentException("wrong type");
            }

            OutputWindow result = new OutputWindow();
            result.InitializeHelp();
            return result;
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            get { return new ICustomArgsLoader[0]; }
        }

        private static readonly OutputWindowFactory m_instance = new OutputWindowFactory();
    }
}
