using System.Collections.ObjectModel;
using System.Windows.Forms.Integration;

namespace Dorrevia.Toolbox.DeviceBackup
{
    /// <summary>
    /// Windows Forms host of the WPF backup tree (BackupTreeListView): it hands the tree's
    /// selection and double-click events to the observing form and passes the backups to show.
    /// </summary>
    internal class HostingControl : ElementHost
    {
        private readonly BackupTreeListView m_TreeListView;

        public HostingControl()
        {
            m_TreeListView = new BackupTreeListView();
            this.Child = m_TreeListView;
        }

        internal ObservableCollection<Backup> Roots
        {
            get { return m_TreeListView.Roots; }
            set { m_TreeListView.Roots = value; }
        }

        internal void SetWindowsFormsControl(IBackupTreeListObserver observer)
        {
            m_TreeListView.SelectedItemChanged += observer.BackupTreeList_SelectionChanged;
            m_TreeListView.BackupTreeList_MouseDoubleClick += observer.BackupTreeList_MouseDoubleClick;
        }

        internal void RefreshTreeView()
        {
            m_TreeListView.Signal_PropertyChanged();
        }
    }
}
