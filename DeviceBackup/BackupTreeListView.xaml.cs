/*
 * WPF user control that shows a collection of Backup roots in a tree list. It passes the inner
 * tree's selection, right-click and double-click events on through its own public events. It is
 * its own DataContext, so bindings resolve against Roots. Roots raises no change notification when
 * assigned, so Signal_PropertyChanged must be called after replacing it for bindings to refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorrevia.Toolbox.DeviceBackup
{
    /// <summary>
    /// Interaction logic for BackupTreeListView.xaml
    /// </summary>
    public partial class BackupTreeListView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        public event MouseButtonEventHandler BackupTreeList_PreviewMouseRightButtonDown;

        public event MouseButtonEventHandler BackupTreeList_MouseDoubleClick;

        internal BackupTreeListView()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public ObservableCollection<Backup> Roots { get; set; }

        public void Signal_PropertyChanged()
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs("Roots"));
        }

        private void TreeListView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (SelectedItemChanged != null)
                SelectedItemChanged(sender, e);
        }

        private void TreeListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (BackupTreeList_PreviewMouseRightButtonDown != null)
                BackupTreeList_PreviewMouseRightButtonDown(sender, e);
        }
        private void TreeListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (BackupTreeList_MouseDoubleClick != null)
                BackupTreeList_MouseDoubleClick(sender, e);
        }

        private void TreeListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var treeView = sender as TreeView;

            if (treeView != null && !e.Handled)
            {
                // Marking the preview event handled keeps the tree's own scroll viewer from
                // consuming the wheel. A new MouseWheel event raised on the parent then bubbles
                // up, so an enclosing scrollable container scrolls instead.
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                // Parent is the tree's logical parent and must be a UIElement for the event to be
                // raised on it.
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

    }
}
