using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Dorrevia.Toolbox.BroadcastSubTools;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.Util;

using WeifenLuo.WinFormsUI.Docking;

namespace Dorrevia.Toolbox
{
    /// <summary>
    /// The toolbox's main window: it hosts the tool windows in a dock panel, offers every
    /// registered tool type in the Tools menu and holds the device list.
    /// </summary>
    public partial class MainForm : Form
    {
        private readonly string[] m_arguments;
        private MainFormHelpProvider m_helpProvider;

        public MainForm()
            : this(new string[0])
        {
        }

        public MainForm(string[] arguments)
        {
            // A null argument list becomes empty, so MainForm_Load can pass it to ProcessArguments
            // without a check.
            m_arguments = arguments ?? new string[0];

            // The folder is static and may already be set before the form is built; only when it
            // is still unset does it fall back to the folder holding this assembly.
            if (string.IsNullOrEmpty(ApplicationFolder))
                { LoadApplicationFolder(string.Empty); }

            InitializeComponent();
            this.Text = "Dorrevia Toolbox " + ToolboxVersion;

            // The extension environment is given this form's method for showing tool windows, and
            // the factories get this form as parent, before any tool can be requested from the
            // menu.
            ExtensionEnvironment.Instance.LoadExtensionDel = LoadAndShowExtensionForm;
            OutputWindowFactory.Instance.ParentForm = this;
            NMTBroadcastFactory.Instance.ParentForm = this;
            FirmwareUpdateBroadcastFactory.Instance.ParentForm = this;
            CurveDownloadBroadcastFactory.Instance.ParentForm = this;

            FillToolsMenu();
            InitializeDeviceJobs();

            m_helpProvider = new MainFormHelpProvider();
            m_helpProvider.MainForm = this;
        }

        #region Application folder and version

        /// <summary>
        /// The folder the toolbox runs from; Config, Help and the extension DLLs are found here.
        /// </summary>
        public static string ApplicationFolder { get; private set; }

        /// <summary>
        /// Sets the application folder; an empty folder means the folder holding this assembly.
        /// </summary>
        public static void LoadApplicationFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                { folder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location); }

            ApplicationFolder = folder;
        }

        public static string ToolboxVersion
        {
            get { return typeof(MainForm).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Set whenever the device set changes; the automation interface clears it.
        /// </summary>
        public bool StateChanged { get; set; }

        #endregion

        internal void ConfigureHelpProvider(MainFormHelpProvider provider)
        {
            provider.SetHelpNavigator(this, HelpNavigator.TableOfContents);
            // Help is switched on only when a help file is named and exists, so F1 never points at
            // a missing file.
            provider.SetShowHelp(this, !string.IsNullOrEmpty(provider.HelpNamespace) && File.Exists(provider.HelpNamespace));
        }

        #region Tool windows

        /// <summary>
        /// Creates the tool window through the extension environment and shows it in the dock
        /// panel. At the instance limit the open window is brought to front instead.
        /// </summary>
        private ExtensionForm LoadAndShowExtensionForm(FormExtensionType extensionType, Device device)
        {
            // The delegate can be called from other threads; the window must be created and shown
            // on the thread that owns the dock panel, and Invoke waits there for the form to
            // return.
            if (InvokeRequired)
            {
                return (ExtensionForm)Invoke((Func<ExtensionForm>)(() => LoadAndShowExtensionForm(extensionType, device)));
            }

            // A null form is logged and passed back as null, so callers must check the result.
            ExtensionForm form = ExtensionEnvironment.Instance.LoadExtensionForm(extensionType, device);
            if (form == null)
            {
                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "The tool {0} could not be opened{1}.",
                    extensionType.Name, device == null ? string.Empty : " for " + device.ToString());
                return null;
            }

            if (form is OutputWindow.OutputWindow)
                { StandardOutput.Window = (OutputWindow.OutputWindow)form; }

            // The curve download goes to the drives the toolbox holds.
            if (form is ISDCurveDownloadBroadcast)
                { ((ISDCurveDownloadBroadcast)form).SetDevices(DeviceManager.Instance.Devices); }

            // A form that already has a DockPanel is already open and is only activated. External
            // tools open as separate top-level windows with this form in their Tag.
            if (form.DockPanel == null && extensionType.IsExternalTool)
                { form.Tag = this; form.Show(); }
            else if (form.DockPanel == null && (form.ShowHint == DockState.Float || form.DockAreas == DockAreas.Float))
                // A floating tool window opens at the size its form was laid out for.
                { form.Show(dockPanel, new Rectangle(dockPanel.PointToScreen(new Point(40, 40)), form.Size)); }
            else if (form.DockPanel == null)
                { form.Show(dockPanel); }
            else
                { form.Activate(); }

            return form;
        }

        public void ActivateOutputWindow()
        {
            LoadAndShowExtensionForm(OutputWindowFactory.Instance.OutputWindowExtensionType, null);
        }

        /// <summary>
        /// One menu entry per registered tool type, built-in and from the extension DLLs, grouped
        /// by the tool class.
        /// </summary>
        private void FillToolsMenu()
        {
            // Groups follow the order of their ExtensionClass keys, and tools within a group are
            // sorted by name.
            foreach (var group in ExtensionEnvironment.Instance.Extensions
                                        .GroupBy(ext => ext.ExtensionClass)
                                        .OrderBy(g => g.Key))
            {
                ToolStripMenuItem groupItem = new ToolStripMenuItem(EnumHelper.GetDescription(group.Key));
                foreach (FormExtensionType extensionType in group.OrderBy(ext => ext.Name))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(extensionType.Name);
                    item.ToolTipText = extensionType.Description;
                    item.Tag = extensionType;
                    item.Click += toolItem_Click;
                    groupItem.DropDownItems.Add(item);
                }
                toolsToolStripMenuItem.DropDownItems.Add(groupItem);
            }
        }

        private void toolItem_Click(object sender, EventArgs e)
        {
            // The Tag holds the FormExtensionType set in FillToolsMenu.
            FormExtensionType extensionType = (FormExtensionType)((ToolStripItem)sender).Tag;
            Device device = SelectedDevice;

            // Tools naming device types work on one device, which must be selected and supported.
            if (extensionType.SupportedDeviceTypes.Count > 0)
            {
                if (device == null || !extensionType.SupportsFirmware(device.FirmwareVersion))
                {
                    MessageBox.Show(this, string.Format("Select a device supported by the tool \"{0}\" first.", extensionType.Name),
                        extensionType.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else
            {
                // A tool that names no device types never gets a device, even when one is
                // selected.
                device = null;
            }

            ExtensionEnvironment.Instance.LoadAndShowExtension(extensionType, device);
        }

        #endregion

        #region Arguments

        /// <summary>
        /// Each argument goes to the first argument loader of the extensions that supports it.
        /// </summary>
        private void ProcessArguments(IEnumerable<string> arguments)
        {
            foreach (string argument in arguments)
            {
                // When several loaders support an argument, the order of CustomArgumentsLoaders
                // decides which one handles it.
                ICustomArgsLoader loader = ExtensionEnvironment.Instance.CustomArgumentsLoaders
                                                .FirstOrDefault(l => l.SupportsArgument(argument));
                if (loader == null)
                {
                    StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "The argument \"{0}\" is not supported.", argument);
                    continue;
                }

                if (!loader.ProcessArgument(argument))
                    { StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0}: \"{1}\" could not be loaded.", loader.Name, argument); }
            }
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<ICustomArgsLoader> loaders = ExtensionEnvironment.Instance.CustomArgumentsLoaders.Where(l => l.IsOpenFileLoader).ToList();

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // Each loader's SupportedArgs are joined with "|", so each entry must be a whole
                // description|pattern pair, e.g. "Project (*.prj)|*.prj", or the dialog rejects
                // the filter.
                dialog.Filter = string.Join("|", loaders.SelectMany(l => l.SupportedArgs).ToArray());
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    { ProcessArguments(new[] { dialog.FileName }); }
            }
        }

        #endregion

        /// <summary>
        /// The device jobs of the main window hook in here.
        /// </summary>
        partial void InitializeDeviceJobs();

        private Device SelectedDevice
        {
            get
            {
                // If no part of the class implements GetSelectedDevice, the call is removed by the
                // compiler and this is always null.
                Device device = null;
                GetSelectedDevice(ref device);
                return device;
            }
        }

        partial void GetSelectedDevice(ref Device device);

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The Output window opens first so that the start message and any argument errors are
            // shown in it.
            ActivateOutputWindow();
            StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "Dorrevia Toolbox {0} started.", ToolboxVersion);
            ProcessArguments(m_arguments);
        }

        /// <summary>
        /// The tool windows close with the main window, so the extension environment counts them
        /// as closed and StandardOutput no longer writes to the Output window.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The contents are copied first because closing a window removes it from
            // dockPanel.Contents during the loop.
            foreach (IDockContent content in dockPanel.Contents.ToArray())
                { content.DockHandler.Close(); }

            StandardOutput.Window = null;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip
            //
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(1024, 24);
            this.menuStrip.TabIndex = 0;
            //
            // fileToolStripMenuItem
            //
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            //
            // openToolStripMenuItem
            //
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            //
            // exitToolStripMenuItem
            //
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            //
            // toolsToolStripMenuItem
            //
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Text = "&Tools";
            //
            // dockPanel
            //
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.TabIndex = 1;
            this.dockPanel.Theme = new ToolboxDockTheme();
            //
            // MainForm
            //
            this.ClientSize = new System.Drawing.Size(1024, 700);
            this.Controls.Add(this.dockPanel);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;

        #endregion
    }
}
