/*
 * Shows the backup files found under the folder stored in Settings.Default.DefaultBackupFolder as
 * a tree, with text filtering, and raises RestoreBackup for the chosen backup. The Home(Device)
 * constructor builds the controls, wires the column and tree delegates, makes sure the default
 * backup folder exists, and keeps the device. Home_Load then reads the .bck files and sorts them
 * newest first. Each selection change enables Restore or not, based on the Disabled flag, the
 * backup's result and whether it fits that device. A Restore click stores SelectedBackup before
 * raising the event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;

using BrightIdeasSoftware;

using Dorrevia.Toolbox;
using Dorrevia.Toolbox.BusinessLogic;

using Dorrevia.Toolbox.DeviceBackup;

namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    using OutputWindow;
    using DeviceBackup = Dorrevia.Toolbox.DeviceBackup.DeviceBackup;

    /// <summary>
    /// Form listing the backups from the backup folder and raising RestoreBackup for the selected
    /// one.
    /// </summary>
    public class Home : Form
    {
        /// <summary>
        /// Raised only through OnRestoreBackup; handlers find the chosen backup in SelectedBackup.
        /// </summary>
        public event EventHandler RestoreBackup;

        private static string homeFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        /// <summary>
        /// Static initializers run in the order they are written, so homeFolder is already set when
        /// this path is combined from it.
        /// </summary>
        private static readonly string DEFAULT_BACKUP_FOLDER = Path.Combine(homeFolder, @"Dorrevia Drives\VLT Servo Toolbox\Backup\");

        /// <summary>
        /// When true, every later selection change turns Restore off; setting it does not change
        /// the button until the selection changes.
        /// </summary>
        internal bool Disabled { get; set; }
        /// <summary>
        /// Written only by btn_Restore_Click.
        /// </summary>
        internal DeviceBackup SelectedBackup { get; private set; }

        /// <summary>
        /// Set only by Home(Device); treeListView1_SelectionChanged reads it for the compatibility
        /// check.
        /// </summary>
        private Device m_Device;

        private IContainer components;
        private TreeListView treeListView1;
        private OLVColumn col_Device;
        private OLVColumn col_Id;
        private OLVColumn col_Name;
        private OLVColumn col_Description;
        private OLVColumn col_Created;
        private OLVColumn col_Type;
        private OLVColumn col_Result;
        private Button btn_Restore;
        private TextBox tB_Filter;
        private GroupBox groupBox12;
        private Label label1;

        List<Backup> backups = new List<Backup>();

        /// <summary>
        /// Builds only the controls; the getters, the folder check and m_Device come from the
        /// Home(Device) overload.
        /// </summary>
        public Home()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The call to this() must come first, because InitializeTreeViewControl uses the
        /// treeListView1 created by InitializeComponent.
        /// </summary>
        internal Home(Device device)
            : this()
        {
            // The tree getters are set up before the backups are loaded in Home_Load.
            InitializeTreeViewControl();
            SetDefaultBackupFolder();

            m_Device = device;
        }

        private void SetDefaultBackupFolder()
        {
            try
            {
                // GetDirectoryName drops only the trailing separator here, so "...\Backup\" yields
                // "...\Backup" and the Backup folder itself is checked and created.
                if (!Directory.Exists(Path.GetDirectoryName(DEFAULT_BACKUP_FOLDER)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(DEFAULT_BACKUP_FOLDER));

                    // The setting is written only when the folder did not exist yet; an existing
                    // folder leaves whatever path is already stored.
                    Settings.Default.DefaultBackupFolder = DEFAULT_BACKUP_FOLDER;
                    Settings.Default.Save();
                }
            }
            catch
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.LowLevel,
                    string.Format("Could not create the user profile directory: {0}.", Path.GetDirectoryName(DEFAULT_BACKUP_FOLDER)));
            }
        }

        /// <summary>
        /// The null check lets the event fire safely when nothing has subscribed.
        /// </summary>
        public void OnRestoreBackup(EventArgs e)
        {
            if (RestoreBackup != null)
                RestoreBackup(this, e);
        }

        /// <summary>
        /// Runs on the form's Load event, so the list is read from disk when the form is first
        /// shown.
        /// </summary>
        private void Home_Load(object sender, EventArgs e)
        {
            LoadBackups();

            // Selecting the first row raises SelectionChanged, which sets the Restore button
            // state.
            if (treeListView1.Items.Count > 0)
            {
                treeListView1.SelectedIndex = 0;
            }

            treeListView1.AutoResizeColumns();
            // After the auto-resize, the tree column gets 2 more pixels, so a width of 120 becomes
            // 122.
            col_Device.Width = col_Device.Width + 2;

            // Newest backups are listed first.
            treeListView1.Sort(col_Created, SortOrder.Descending);
        }

        private void InitializeTreeViewControl()
        {
            treeListView1.HierarchicalCheckboxes = false;

            SetupColumns();

            // Setup the delegate to determine if a node can expand
            this.treeListView1.CanExpandGetter = delegate(object x)
            {
                // Only multi-device backups expand; ChildrenGetter casts such items to
                // MultiDeviceBackup.
                return ((Backup)x).Type == enumBackupType.Multi; ;
            };

            // Setup the delegate to extract the children of a branch
            this.treeListView1.ChildrenGetter = delegate(object x)
            {
                try
                {
                    return ((MultiDeviceBackup)x).Backups;
                }
                    catch (System.UnauthorizedAccessException e)
                {
                  // BeginInvoke defers the collapse and the message until this getter has
                  // returned, so the branch is not collapsed while it is still being expanded.
                  this.BeginInvoke((MethodInvoker)delegate()
                  {
                      treeListView1.Collapse(x);
                      MessageBox.Show(this, e.Message, "Backup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                  });

                    // An empty list lets the expansion finish with no children instead of
                    // propagating the access error.
                    return new System.Collections.ArrayList();
                }
            };

            // The renderer draws the branch lines of the tree column as thin dotted lines.
            TreeListView.TreeRenderer renderer = treeListView1.TreeColumnRenderer;
            renderer.LinePen = new Pen(Color.Firebrick, 0.5f);
            renderer.LinePen.DashStyle = DashStyle.Dot;

        }

        private void SetupColumns()
        {
            // The helper turns each backup file's path into an index in the system image list, so
            // every row shows its file's icon.
            SysImageListHelper helper = new SysImageListHelper(this.treeListView1);
            
            col_Device.ImageGetter = delegate(object x)
            {
                return helper.GetImageIndex(((Backup)x).Path);
            };

            col_Device.AspectGetter = delegate(object x)
            {
                return ((Backup)x).DeviceType;
            };

            col_Id.AspectGetter = delegate(object x)
            {
                return ((Backup)x).Id;
            };

            col_Name.AspectGetter = delegate(object x)
            {
                return ((Backup)x).Name;
            };

            col_Description.AspectGetter = delegate(object x)
            {
                return ((Backup)x).Description;
            };

            // This Timestamp value is also the key for the newest-first sort in Home_Load.
            col_Created.AspectGetter = delegate(object x)
            {
                return ((Backup)x).Timestamp;
            };

            col_Type.AspectGetter = delegate(object x)
            {
                return ((Backup)x).Type;
            };

            col_Result.AspectGetter = delegate(object x)
            {
                return ((Backup)x).Result;
            };
        }

        /// <summary>
        /// Directory.GetFiles is not wrapped in a try block here, so a missing or unreadable folder
        /// throws to the caller.
        /// </summary>
        internal void LoadBackups()
        {
            System.Collections.ArrayList backups = new System.Collections.ArrayList();
            // Only files with the .bck extension are read.
            string fileType = "*.bck";

            // Subfolders are searched too; files that ReadFromFile rejects are skipped without
            // notice.
            foreach (string file in Directory.GetFiles(Settings.Default.DefaultBackupFolder, fileType, SearchOption.AllDirectories))
            {
                Backup backup;

                if (BackupUtil.ReadFromFile(file, out backup, true))
                    backups.Add(backup);
            }

            // Assigning Roots replaces the whole list, so calling this again reloads from disk.
            treeListView1.Roots = backups;
        }

        /// <summary>
        /// Selection changes come from the user and from Home_Load, which selects the first row.
        /// </summary>
        private void treeListView1_SelectionChanged(object sender, EventArgs e)
        {
            // With no selection the button keeps its previous state.
            if (treeListView1.SelectedObject == null)
                return;

            Backup backup = (treeListView1.SelectedObject as Backup);

            string x = m_Device.DeviceType.ToString();

            // This if-statement is to fix TOL-864
            if (Disabled)
            {
                btn_Restore.Enabled = false;
                return;
            }

            // Restore is offered only for a backup that did not fail and fits the connected
            // device.
            if (backup.Result == enumBackupResult.Failed || !backup.IsCompatibleWith(m_Device))
            {
                // Example: a backup whose Result is Failed keeps Restore disabled, even when it
                // fits the device.
                btn_Restore.Enabled = false;
                return;
            }

            btn_Restore.Enabled = true;
        }

        /// <summary>
        /// The selected row is read only at click time, so it reflects the selection the button
        /// state was based on.
        /// </summary>
        private void btn_Restore_Click(object sender, EventArgs e)
        {
            // The "as" cast leaves SelectedBackup null when the selected row is not a
            // DeviceBackup.
            SelectedBackup = treeListView1.SelectedObject as DeviceBackup;
            // SelectedBackup is assigned first so handlers of RestoreBackup can read it.
            OnRestoreBackup(new EventArgs());
        }

        /// <summary>
        /// Subscribed in InitializeComponent; runs each time a multi-device branch opens.
        /// </summary>
        private void treeListView1_Expanded(object sender, TreeBranchExpandedEventArgs e)
        {
            treeListView1.AutoResizeColumns();
            // Expanding can change column content, so the auto-resize and the 2 pixel widening are
            // repeated.
            col_Device.Width = col_Device.Width + 2;
        }

        /// <summary>
        /// The list is filtered again on every keystroke, always with a contains match.
        /// </summary>
        private void textBoxFilter_TextChanged(object sender, EventArgs e)
        {
            Filter(this.treeListView1, ((TextBox)sender).Text);
        }

        /// <summary>
        /// Do a |contains| match over the whole width of the control
        /// </summary>
        /// <param name="txt"></param>
        public void Filter(ObjectListView olv, string txt)
        {
            Filter(olv, txt, 0);
        }

        /// <summary>
        /// Do a match over the whole width of the control
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="matchKind">0=contains, 1=prefix, 2=regex</param>
        public void Filter(ObjectListView olv, string txt, int matchKind)
        {
            // Empty text or an unknown matchKind leaves filter null, which clears any active
            // filter.
            TextMatchFilter filter = null;
            if (!String.IsNullOrEmpty(txt))
                switch (matchKind)
                {
                    case 0:
                        filter = TextMatchFilter.Contains(olv, txt);
                        break;
                    case 1:
                        filter = TextMatchFilter.Prefix(olv, txt);
                        break;
                    case 2:
                        filter = TextMatchFilter.Regex(olv, txt);
                        break;
                }

            // Setup a default renderer to draw the filter matches
            if (olv.DefaultRenderer == null)
                olv.DefaultRenderer = new HighlightTextRenderer(filter);

            olv.AdditionalFilter = filter;
        }

        /// <summary>
        /// components holds the container made in InitializeComponent; the base call then disposes
        /// the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// UseFiltering is set to true here, which AdditionalFilter in Filter needs. VirtualMode is
        /// on, and Restore starts disabled until a selection change turns it on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeListView1 = new BrightIdeasSoftware.TreeListView();
            this.col_Device = new BrightIdeasSoftware.OLVColumn();
            this.col_Id = new BrightIdeasSoftware.OLVColumn();
            this.col_Name = new BrightIdeasSoftware.OLVColumn();
            this.col_Description = new BrightIdeasSoftware.OLVColumn();
            this.col_Created = new BrightIdeasSoftware.OLVColumn();
            this.col_Type = new BrightIdeasSoftware.OLVColumn();
            this.col_Result = new BrightIdeasSoftware.OLVColumn();
            this.btn_Restore = new System.Windows.Forms.Button();
            this.tB_Filter = new System.Windows.Forms.TextBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.treeListView1)).BeginInit();
            this.groupBox12.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeListView1
            // 
            this.treeListView1.AllColumns.Add(this.col_Device);
            this.treeListView1.AllColumns.Add(this.col_Id);
            this.treeListView1.AllColumns.Add(this.col_Name);
            this.treeListView1.AllColumns.Add(this.col_Description);
            this.treeListView1.AllColumns.Add(this.col_Created);
            this.treeListView1.AllColumns.Add(this.col_Type);
            this.treeListView1.AllColumns.Add(this.col_Result);
            this.treeListView1.CellEditUseWholeCell = false;
            this.treeListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col_Device,
            this.col_Id,
            this.col_Name,
            this.col_Description,
            this.col_Created,
            this.col_Type,
            this.col_Result});
            this.treeListView1.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeListView1.EmptyListMsg = "No backups available.";
            this.treeListView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.treeListView1.FullRowSelect = true;
            this.treeListView1.GridLines = true;
            this.treeListView1.HideSelection = false;
            this.treeListView1.Location = new System.Drawing.Point(13, 52);
            this.treeListView1.MultiSelect = false;
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.SelectAllOnControlA = false;
            this.treeListView1.ShowCommandMenuOnRightClick = true;
            this.treeListView1.ShowGroups = false;
            this.treeListView1.Size = new System.Drawing.Size(651, 341);
            this.treeListView1.TabIndex = 6;
            this.treeListView1.UseAlternatingBackColors = true;
            this.treeListView1.UseCompatibleStateImageBehavior = false;
            this.treeListView1.UseFilterIndicator = true;
            this.treeListView1.UseFiltering = true;
            this.treeListView1.UseHotItem = true;
            this.treeListView1.View = System.Windows.Forms.View.Details;
            this.treeListView1.VirtualMode = true;
            this.treeListView1.Expanded += new System.EventHandler<BrightIdeasSoftware.TreeBranchExpandedEventArgs>(this.treeListView1_Expanded);
            this.treeListView1.SelectionChanged += new System.EventHandler(this.treeListView1_SelectionChanged);
            // 
            // col_Device
            // 
            this.col_Device.ButtonSizing = BrightIdeasSoftware.OLVColumn.ButtonSizingMode.CellBounds;
            this.col_Device.Text = "Device";
            // 
            // col_Id
            // 
            this.col_Id.Text = "ID";
            // 
            // col_Name
            // 
            this.col_Name.Text = "Name";
            // 
            // col_Description
            // 
            this.col_Description.Text = "Description";
            this.col_Description.Width = 79;
            // 
            // col_Created
            // 
            this.col_Created.Text = "Created";
            // 
            // col_Type
            // 
            this.col_Type.Text = "Type";
            // 
            // col_Result
            // 
            this.col_Result.Text = "Result";
            // 
            // btn_Restore
            // 
            this.btn_Restore.Enabled = false;
            this.btn_Restore.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btn_Restore.Location = new System.Drawing.Point(589, 411);
            this.btn_Restore.Name = "btn_Restore";
            this.btn_Restore.Size = new System.Drawing.Size(75, 23);
            this.btn_Restore.TabIndex = 7;
            this.btn_Restore.Text = "Restore";
            this.btn_Restore.UseVisualStyleBackColor = true;
            this.btn_Restore.Click += new System.EventHandler(this.btn_Restore_Click);
            // 
            // tB_Filter
            // 
            this.tB_Filter.Location = new System.Drawing.Point(564, 21);
            this.tB_Filter.Name = "tB_Filter";
            this.tB_Filter.Size = new System.Drawing.Size(100, 22);
            this.tB_Filter.TabIndex = 0;
            this.tB_Filter.TextChanged += new System.EventHandler(this.textBoxFilter_TextChanged);
            // 
            // groupBox12
            // 
            this.groupBox12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox12.BackColor = System.Drawing.Color.Transparent;
            this.groupBox12.Controls.Add(this.label1);
            this.groupBox12.Controls.Add(this.btn_Restore);
            this.groupBox12.Controls.Add(this.tB_Filter);
            this.groupBox12.Controls.Add(this.treeListView1);
            this.groupBox12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.groupBox12.Location = new System.Drawing.Point(12, 19);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new System.Drawing.Size(676, 446);
            this.groupBox12.TabIndex = 31;
            this.groupBox12.TabStop = false;
            this.groupBox12.Text = "Backups";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(518, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 9;
            this.label1.Text = "Filter:";
            // 
            // Home
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(700, 486);
            this.Controls.Add(this.groupBox12);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Home";
            this.Text = "Home";
            this.Load += new System.EventHandler(this.Home_Load);
            ((System.ComponentModel.ISupportInitialize)(this.treeListView1)).EndInit();
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
