// Stand-in for the WPF TreeListView control library (namespace and assembly TreeListView), whose
// TreeListView control the backup picker's tree (DeviceBackup/
// BackupTreeListView.xaml) shows; the library is not served here. Only what that XAML and its
// code-behind use: a WPF tree with ItemsSource, SelectedItemChanged, MouseDoubleClick and
// PreviewMouseWheel, all of which the WPF TreeView it derives from does itself.
namespace TreeListView
{
    public class TreeListView : System.Windows.Controls.TreeView
    {
    }
}
