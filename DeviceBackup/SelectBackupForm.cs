/*
 * Dialog for picking a backup, either from a tree list or through a Browse file dialog. On load,
 * the tree is filled with every readable *.bck file under the configured default folder,
 * subfolders included. Choosing an entry in the tree sets SelectedBackup and enables OK only for
 * successful backups. A browsed non-Multi backup that did not fail closes the dialog with OK at
 * once, while a browsed Multi backup replaces the tree roots so a further selection can be made
 * there. The form implements the observer interface and hands itself to the hosted tree control at
 * construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Dorrevia.Toolbox.DeviceBackup.Properties;
using System.Windows.Input;

namespace Dorrevia.Toolbox.DeviceBackup
{
    public partial class SelectBackupForm : Form, IBackupTreeListObserver
    {
        internal Backup SelectedBackup { get; private set; }

        public SelectBackupForm()
        {
            InitializeComponent();

            // treeListControl only exists after InitializeComponent, so this call has to come
            // after it.
            this.treeListControl.SetWindowsFormsControl(this);
        }

        internal void LoadBackups()
        {
            var roots = new ObservableCollection<Backup>();

            var wildcard = "*.bck";
            // When the folder setting is empty or the directory does not exist, the tree simply
            // receives an empty collection instead of an error.
            if (System.IO.Directory.Exists(Settings.Default.DefaultBackupFolder))
            {
                foreach (var backupFile in System.IO.Directory.GetFiles(Settings.Default.DefaultBackupFolder, wildcard, System.IO.SearchOption.AllDirectories))
                {
                    Backup backup;
                    // Files that ReadFromFile rejects are skipped without notice; only backups
                    // that were read successfully become roots.
                    if (BackupUtil.ReadFromFile(backupFile, out backup, true))
                    {
                        roots.Add(backup);
                    }
                }
            }

            // Roots is replaced as a whole, so each reload discards the earlier roots, including a
            // Multi backup opened through Browse.
            this.treeListControl.Roots = roots;
            this.treeListControl.RefreshTreeView();
        }

        private void btn_Browse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "Backup Files|*.bck|Configuration Data|*.dat";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Backup backup;
                if (!BackupUtil.ReadFromFile(dlg.FileName, out backup, true))
                {
                    MessageBox.Show("Error reading backup file.", "Read backup file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // A Multi backup is not returned directly: it becomes the only tree root, and OK
                // stays disabled until a selection in the tree enables it.
                if (backup.Type == enumBackupType.Multi)
                {
                    ObservableCollection<Backup> roots = new ObservableCollection<Backup>();
                    roots.Add(backup);
                    this.treeListControl.Roots = roots;
                    this.btn_Ok.Enabled = false;
                }
                else if (backup.Result != enumBackupResult.Failed)
                {
                    // Any non-Multi backup whose result is Success or Expand is accepted here, a
                    // wider rule than the tree's. DialogResult is set before Close so the caller
                    // can read SelectedBackup.
                    this.SelectedBackup = backup;

                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    MessageBox.Show(
                    string.Format(
                        "Cannot restore the selected backup.\n\n" +
                        "Please, choose a valid backup file and retry.",
                        new object[] { }
                    ),
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                }
            }
        }

        public void BackupTreeList_SelectionChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // The cast assumes every tree node is a Backup; a null new value clears
            // SelectedBackup.
            SelectedBackup = (e.NewValue != null) ? (Backup)e.NewValue : null;
            // Only Success enables OK here, so an Expand or Failed entry, or a cleared selection,
            // leaves OK disabled.
            bool enableOk = SelectedBackup != null && SelectedBackup.Result == enumBackupResult.Success;

            this.btn_Ok.Enabled = enableOk;
        }

        private void btn_Ok_Click(object sender, EventArgs e)
        {

        }

        private void SelectBackupForm_Load(object sender, EventArgs e)
        {
            this.LoadBackups();
        }

        public void BackupTreeList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditBackupItem();
        }

        private void EditBackupItem()
        {
            // A double-click with no selected backup does nothing.
            if (SelectedBackup != null)
            {
                new EditBackup(this, SelectedBackup.Name,
                    SelectedBackup.Description).ShowDialog();
            }
        }

        private void SetEditableAttributes(string name, string description)
        {
            if (SelectedBackup != null)
            {
                // Only the in-memory Backup object changes; nothing in this method writes it back
                // to its file.
                SelectedBackup.Name = name;
                SelectedBackup.Description = description;
            }
        }

        /// <summary>
        /// The explicit interface members forward to the private and internal methods, so code
        /// outside the assembly reaches them only through the interface.
        /// </summary>
        void IBackupTreeListObserver.SetEditableAttributes(string name, string description)
        {
            this.SetEditableAttributes(name, description);
        }

        void IBackupTreeListObserver.LoadBackups()
        {
            this.LoadBackups();
        }
    }
}
