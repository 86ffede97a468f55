/*
 * Defines two panel widths as enum values, and the callbacks a backup tree list's host implements
 * for selection changes, double-clicks, attribute edits and reload requests.
 */
namespace Dorrevia.Toolbox.DeviceBackup
{
    internal enum PanelWidth { NARROW = 42, WIDE = 200 };

    internal interface IBackupTreeListObserver
    {
        void BackupTreeList_SelectionChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e);
        void BackupTreeList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e);
        void SetEditableAttributes(string name, string description);
        void LoadBackups();
    }
}
