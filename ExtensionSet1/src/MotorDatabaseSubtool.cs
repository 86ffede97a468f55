/*
 * Builds a tree of motors from two XML database files: a predefined one that the UI only lets you
 * copy from, and a user one that can be edited and written back. Loading walks Category and Motor
 * elements recursively into tree nodes, tags each node "category" or "entry", and stores a motor's
 * parameters as "name=value" lines in its tooltip text. Saving walks the user subtree back into
 * XML using the same tags and lines. Node keys are the full path plus a trailing slash, and saving
 * finds the user root by that key, so LoadDatabases must have run first. Copy, cut and paste share
 * the last copied node and a pending-cut flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    /// <summary>
    /// Shows the motor database: the predefined motors shipped in Config\MotorPredefinedDatabase.dat
    /// and the user's own motors, which can be arranged in categories, copied from the predefined
    /// ones and saved. A database file is XML: nested Category elements holding Motor elements, each
    /// with Parameter elements (Name, Value).
    /// </summary>
    public class MotorDatabaseSubtool : ExtensionForm
    {
        /// <summary>
        /// Each root text is also the first segment of every FullPath below it, which IsUserNode
        /// tests to tell user nodes from predefined ones.
        /// </summary>
        private const string PREDEFINED_ROOT = "Predefined motors";
        private const string USER_ROOT = "User defined motors";

        private ToolStrip toolStrip1;
        private ToolStripButton copyToolStripButton;
        private ToolStripButton cutToolStripButton;
        private ToolStripButton pasteToolStripButton;
        private ToolStripButton addCategoryToolStripButton;
        private ToolStripButton removeToolStripButton;
        private ToolStripButton saveToolStripButton;
        private SplitContainer splitContainer1;
        private MotorDbTreeView treeView1;
        private ListView lvParameters;
        private ColumnHeader colName;
        private ColumnHeader colValue;

        public MotorDatabaseSubtool()
        {
            InitializeComponent();
            // The predefined file sits below the application folder.
            PredefinedDatabasePath = Path.Combine(MainForm.ApplicationFolder, "Config", "MotorPredefinedDatabase.dat");
            // The folder MotorDBHelper installs the user database to.
            UserDatabasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                                            "Dorrevia Drives", "VLT Servo Toolbox", "Config", "MotorUserDefinedDatabase.dat");
        }

        internal string PredefinedDatabasePath { get; set; }

        internal string UserDatabasePath { get; set; }

        internal MotorDbTreeView Tree
        {
            get { return treeView1; }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            // The help file path is relative, so it is resolved against the application folder.
            provider.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, HelpNamespace);
            provider.SetShowHelp(this, true);
        }

        protected override string HelpNamespace
        {
            get { return @"Help\ExtensionSet1.chm"; }
        }

        protected override string HelpKeyword
        {
            get { return "Motor Database"; }
        }

        protected override void OnSetDevice()
        {
            // The device name is appended to the title before both databases are loaded.
            Text += string.Format(" - {0}", Device.ToString());
            LoadDatabases();
        }

        /// <summary>
        /// Fills the tree from both database files; a missing file gives an empty category.
        /// </summary>
        internal void LoadDatabases()
        {
            // BeginUpdate and EndUpdate hold off repainting while the tree is rebuilt, and
            // clearing first makes a repeated call replace the roots rather than add a second set.
            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();
            AddRoot(PREDEFINED_ROOT, PredefinedDatabasePath);
            AddRoot(USER_ROOT, UserDatabasePath);
            treeView1.EndUpdate();
        }

        private void AddRoot(string name, string path)
        {
            // The key is the name plus "/", for example "User defined motors/", which
            // SaveUserDatabase uses to find the root again. The root is added before the file
            // check, so both roots exist even when a file is missing or cannot be parsed.
            TreeNode root = treeView1.Nodes.Add(name + "/", name);
            root.Tag = "category";

            if (!File.Exists(path))
                return;

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(path);
            }
            catch (XmlException ex)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Warning, LoggingLevel.HighLevel,
                    "The motor database {0} could not be read: {1}", path, ex.Message);
                return;
            }
            // Elements are added and the root expanded only when the file parsed.
            AddChildren(root, doc.DocumentElement);
            root.Expand();
        }

        private static void AddChildren(TreeNode parent, XmlElement element)
        {
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                // Any other element is skipped together with everything inside it.
                if (child.Name != "Category" && child.Name != "Motor")
                    continue;

                string text = child.GetAttribute("Name");
                // Keys follow the parent's FullPath: a motor "M1" in category "Servo" under the
                // user root gets the key "User defined motors/Servo/M1/".
                TreeNode node = parent.Nodes.Add(parent.FullPath + "/" + text + "/", text);
                if (child.Name == "Category")
                {
                    node.Tag = "category";
                    // Categories recurse, so any depth of nesting is read, while a Motor's
                    // children are read only as parameters.
                    AddChildren(node, child);
                }
                else
                {
                    node.Tag = "entry";
                    // The parameters travel with the node as "name=value" lines.
                    node.ToolTipText = string.Join(Environment.NewLine, child.ChildNodes.OfType<XmlElement>()
                        .Where(p => p.Name == "Parameter")
                        .Select(p => p.GetAttribute("Name") + "=" + p.GetAttribute("Value")));
                }
            }
        }

        /// <summary>
        /// Writes the user defined motors to the user database file.
        /// </summary>
        internal bool SaveUserDatabase()
        {
            // The user root is found by the key AddRoot gave it.
            TreeNode userRoot = treeView1.Nodes[USER_ROOT + "/"];
            XmlDocument doc = new XmlDocument();
            XmlElement rootElement = doc.CreateElement("MotorDatabase");
            doc.AppendChild(rootElement);
            // The whole file is rebuilt from the tree, so it holds exactly the current user
            // subtree, and the predefined root is never written.
            WriteChildren(doc, rootElement, userRoot);

            try
            {
                // The folder is created first so that saving works on a first run; any exception
                // while creating or saving is logged and reported as false.
                Directory.CreateDirectory(Path.GetDirectoryName(UserDatabasePath));
                doc.Save(UserDatabasePath);
                return true;
            }
            catch (Exception ex)
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel,
                    "The motor database {0} could not be saved: {1}", UserDatabasePath, ex.Message);
                return false;
            }
        }

        private static void WriteChildren(XmlDocument doc, XmlElement element, TreeNode parent)
        {
            foreach (TreeNode node in parent.Nodes)
            {
                // Any tag other than "entry", including null, becomes a Category.
                bool isEntry = (string)node.Tag == "entry";
                XmlElement child = doc.CreateElement(isEntry ? "Motor" : "Category");
                child.SetAttribute("Name", node.Text);
                element.AppendChild(child);

                if (isEntry)
                {
                    // Each tooltip line becomes one Parameter; blank lines are dropped and a null
                    // tooltip gives none.
                    foreach (string line in (node.ToolTipText ?? string.Empty).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // The split is at the first '=', so "Mode=a=b" gives Name "Mode" and Value
                        // "a=b", the same split AfterSelect uses for display.
                        int separator = line.IndexOf('=');
                        XmlElement parameter = doc.CreateElement("Parameter");
                        parameter.SetAttribute("Name", line.Substring(0, separator));
                        parameter.SetAttribute("Value", line.Substring(separator + 1));
                        child.AppendChild(parameter);
                    }
                }
                else
                {
                    WriteChildren(doc, child, node);
                }
            }
        }

        private bool IsUserNode(TreeNode node)
        {
            // The test also accepts the user root itself, which is why callers add Level > 0
            // before allowing a cut or removal.
            return node != null && node.FullPath.StartsWith(USER_ROOT);
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The list is cleared on every selection, so a selected category shows no parameters.
            lvParameters.Items.Clear();
            if ((string)e.Node.Tag == "entry")
            {
                foreach (string line in (e.Node.ToolTipText ?? string.Empty).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int separator = line.IndexOf('=');
                    lvParameters.Items.Add(new ListViewItem(new[] { line.Substring(0, separator), line.Substring(separator + 1) }));
                }
            }

            // Only the user's own motors can be changed; the predefined ones can only be copied.
            bool userNode = IsUserNode(e.Node);
            // Cut applies only to user motors, remove to any user node below the root, paste to
            // any user node including the root, and a new category only under a user category.
            cutToolStripButton.Enabled = userNode && e.Node.Level > 0 && (string)e.Node.Tag == "entry";
            removeToolStripButton.Enabled = userNode && e.Node.Level > 0;
            pasteToolStripButton.Enabled = userNode;
            addCategoryToolStripButton.Enabled = userNode && (string)e.Node.Tag == "category";
        }

        private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label editing is switched off again each time an edit ends.
            treeView1.LabelEdit = false;
            // A null label means the edit was cancelled, and the node keeps its key.
            if (e.Label == null)
                return;
            // The key is rebuilt from the parent's path so that it follows the new text, the same
            // way keys are built at load time.
            e.Node.Name = e.Node.Parent.FullPath + "/" + e.Label + "/";
        }

        // The motor last copied or cut. Mono's clipboard gives a node back with its text only (no
        // name, no parameters), so the pasted motor takes its parameters from it and a cut removes it.
        private TreeNode m_copiedNode;

        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null && (string)treeView1.SelectedNode.Tag == "entry")
            {
                // The original node is kept so that paste can take its parameters and a cut can
                // remove it.
                m_copiedNode = treeView1.SelectedNode;
                // The clipboard gets a clone under the TreeNode type's full name, leaving the node
                // in the tree untouched.
                Clipboard.SetData(typeof(TreeNode).FullName, m_copiedNode.Clone());
            }
            // Any copy, even one that finds no motor selected, cancels a pending cut.
            m_cutPending = false;
        }

        private bool m_cutPending;

        private void cutToolStripButton_Click(object sender, EventArgs e)
        {
            copyToolStripButton_Click(sender, e);
            // The flag is set only after the copy, because the copy clears it.
            m_cutPending = true;
        }

        private void pasteToolStripButton_Click(object sender, EventArgs e)
        {
            // Parameters are carried over only when PasteMotorType reports success, and the
            // selected node is then taken as the pasted motor.
            if (treeView1.PasteMotorType(false))
            {
                if (m_copiedNode != null)
                {
                    treeView1.SelectedNode.ToolTipText = m_copiedNode.ToolTipText;
                    // After a cut, the original motor is removed once the pasted one has its
                    // parameters.
                    if (m_cutPending)
                        m_copiedNode.Remove();
                }
                // Clearing the flag makes later pastes of the same motor copies rather than moves.
                m_cutPending = false;
            }
        }

        private void addCategoryToolStripButton_Click(object sender, EventArgs e)
        {
            treeView1.AddSubCategory("New category");
        }

        private void removeToolStripButton_Click(object sender, EventArgs e)
        {
            // The test that enables the button is repeated here, so the predefined tree and the
            // roots are never removed.
            if (IsUserNode(treeView1.SelectedNode) && treeView1.SelectedNode.Level > 0)
                treeView1.RemoveSelectedNode();
        }

        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            // The result is not shown here; SaveUserDatabase logs a failure itself.
            SaveUserDatabase();
        }

        public override InternalExtensionState CaptureInternalState()
        {
            // The tool keeps no state of its own to capture.
            return EmptyExtensionState.Instance;
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return typeof(MotorDatabaseSubtool).AssemblyQualifiedName;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.cutToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.pasteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.addCategoryToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new Dorrevia.Toolbox.ExtensionSet1.MotorDbTreeView();
            this.lvParameters = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripButton,
            this.cutToolStripButton,
            this.pasteToolStripButton,
            this.addCategoryToolStripButton,
            this.removeToolStripButton,
            this.saveToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(584, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Text = "Copy";
            this.copyToolStripButton.Click += new System.EventHandler(this.copyToolStripButton_Click);
            // 
            // cutToolStripButton
            // 
            this.cutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cutToolStripButton.Enabled = false;
            this.cutToolStripButton.Name = "cutToolStripButton";
            this.cutToolStripButton.Text = "Cut";
            this.cutToolStripButton.Click += new System.EventHandler(this.cutToolStripButton_Click);
            // 
            // pasteToolStripButton
            // 
            this.pasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.pasteToolStripButton.Enabled = false;
            this.pasteToolStripButton.Name = "pasteToolStripButton";
            this.pasteToolStripButton.Text = "Paste";
            this.pasteToolStripButton.Click += new System.EventHandler(this.pasteToolStripButton_Click);
            // 
            // addCategoryToolStripButton
            // 
            this.addCategoryToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.addCategoryToolStripButton.Enabled = false;
            this.addCategoryToolStripButton.Name = "addCategoryToolStripButton";
            this.addCategoryToolStripButton.Text = "New category";
            this.addCategoryToolStripButton.Click += new System.EventHandler(this.addCategoryToolStripButton_Click);
            // 
            // removeToolStripButton
            // 
            this.removeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.removeToolStripButton.Enabled = false;
            this.removeToolStripButton.Name = "removeToolStripButton";
            this.removeToolStripButton.Text = "Remove";
            this.removeToolStripButton.Click += new System.EventHandler(this.removeToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Text = "Save";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel2.Controls.Add(this.lvParameters);
            this.splitContainer1.Size = new System.Drawing.Size(584, 387);
            this.splitContainer1.SplitterDistance = 300;
            this.splitContainer1.TabIndex = 1;
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Name = "treeView1";
            this.treeView1.PathSeparator = "/";
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
            // 
            // lvParameters
            // 
            this.lvParameters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colValue});
            this.lvParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvParameters.FullRowSelect = true;
            this.lvParameters.Name = "lvParameters";
            this.lvParameters.TabIndex = 0;
            this.lvParameters.UseCompatibleStateImageBehavior = false;
            this.lvParameters.View = System.Windows.Forms.View.Details;
            // 
            // colName
            // 
            this.colName.Text = "Parameter";
            this.colName.Width = 160;
            // 
            // colValue
            // 
            this.colValue.Text = "Value";
            this.colValue.Width = 100;
            // 
            // MotorDatabaseSubtool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 412);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "MotorDatabaseSubtool";
            this.Text = "Motor Database";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
