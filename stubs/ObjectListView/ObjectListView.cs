// Stand-in for ObjectListView (namespace BrightIdeasSoftware), the list/tree view library the backup
// page Home (ExtensionSet1/src/DeviceBackup/Home.cs) uses; the library is not served
// here. Only the members Home calls, written from that caller: a ListView that shows model objects
// through per-column aspect getters, as a tree (roots, expandable children), sorted, and filtered by
// text. Drawing is left to the plain ListView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public delegate object AspectGetterDelegate(object rowObject);

    public delegate object ImageGetterDelegate(object rowObject);

    /// <summary>
    /// A column that takes its text (and image) from the row's model object.
    /// </summary>
    public class OLVColumn : ColumnHeader
    {
        public enum ButtonSizingMode
        {
            FixedBounds,
            CellBounds,
            TextBounds
        }

        public AspectGetterDelegate AspectGetter { get; set; }

        public ImageGetterDelegate ImageGetter { get; set; }

        public ButtonSizingMode ButtonSizing { get; set; }

        public string GetStringValue(object rowObject)
        {
            object aspect = AspectGetter != null ? AspectGetter(rowObject) : null;
            return aspect == null ? string.Empty : aspect.ToString();
        }
    }

    /// <summary>
    /// Decides whether a model object is shown.
    /// </summary>
    public interface IModelFilter
    {
        bool Filter(object modelObject);
    }

    /// <summary>
    /// Shows the rows where the text of any column contains, starts with or matches the text.
    /// </summary>
    public class TextMatchFilter : IModelFilter
    {
        private readonly ObjectListView m_ListView;
        private readonly Func<string, bool> m_Match;

        private TextMatchFilter(ObjectListView olv, Func<string, bool> match)
        {
            m_ListView = olv;
            m_Match = match;
        }

        public static TextMatchFilter Contains(ObjectListView olv, string text)
        {
            return new TextMatchFilter(olv, s => s.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        public static TextMatchFilter Prefix(ObjectListView olv, string text)
        {
            return new TextMatchFilter(olv, s => s.StartsWith(text, StringComparison.CurrentCultureIgnoreCase));
        }

        public static TextMatchFilter Regex(ObjectListView olv, string pattern)
        {
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            return new TextMatchFilter(olv, s => regex.IsMatch(s));
        }

        public bool Filter(object modelObject)
        {
            return m_ListView.AllColumns.Any(column => m_Match(column.GetStringValue(modelObject)));
        }
    }

    public interface IRenderer
    {
    }

    public class BaseRenderer : IRenderer
    {
    }

    /// <summary>
    /// The renderer that marks the text matched by a filter; the stand-in keeps the filter only.
    /// </summary>
    public class HighlightTextRenderer : BaseRenderer
    {
        public HighlightTextRenderer(TextMatchFilter filter)
        {
            Filter = filter;
        }

        public TextMatchFilter Filter { get; set; }
    }

    /// <summary>
    /// Gives each kind of file (by extension) an image in the list view's small image list.
    /// </summary>
    public class SysImageListHelper
    {
        private readonly ObjectListView m_ListView;

        public SysImageListHelper(ObjectListView olv)
        {
            m_ListView = olv;

            if (m_ListView.SmallImageList == null)
            {
                m_ListView.SmallImageList = new ImageList();
            }
        }

        public int GetImageIndex(string path)
        {
            string key = string.IsNullOrEmpty(path) ? string.Empty : System.IO.Path.GetExtension(path).ToLowerInvariant();
            ImageList images = m_ListView.SmallImageList;

            if (!images.Images.ContainsKey(key))
            {
                // Each new extension gets a blank 16×16 bitmap in this stub, and files with no
                // extension or an empty path share the "" key. The library's helper takes each
                // file type's icon from the Windows shell image list instead.
                images.Images.Add(key, new Bitmap(16, 16));
            }

            return images.Images.IndexOfKey(key);
        }
    }

    public class TreeBranchExpandedEventArgs : EventArgs
    {
        public TreeBranchExpandedEventArgs(object model, ListViewItem item)
        {
            Model = model;
            Item = item;
        }

        public object Model { get; private set; }

        public ListViewItem Item { get; private set; }
    }

    /// <summary>
    /// A list view whose rows are model objects, shown through the columns' aspect getters.
    /// </summary>
    public class ObjectListView : ListView, ISupportInitialize
    {
        private bool m_Initializing;
        private OLVColumn m_SortColumn;
        private SortOrder m_SortOrder = SortOrder.None;

        public ObjectListView()
        {
            AllColumns = new List<OLVColumn>();
            View = View.Details;
        }

        public event EventHandler SelectionChanged;

        public List<OLVColumn> AllColumns { get; private set; }

        /// <summary>
        /// This stub only stores CellEditUseWholeCell, EmptyListMsg, SelectAllOnControlA,
        /// ShowCommandMenuOnRightClick, UseFilterIndicator and UseHotItem, and setting them changes
        /// nothing. In the library they take effect: for example, an empty list shows EmptyListMsg,
        /// Ctrl+A selects every row, and the row under the mouse is highlighted.
        /// </summary>
        public bool CellEditUseWholeCell { get; set; }

        public string EmptyListMsg { get; set; }

        public bool SelectAllOnControlA { get; set; }

        public bool ShowCommandMenuOnRightClick { get; set; }

        public bool UseAlternatingBackColors { get; set; }

        public bool UseFilterIndicator { get; set; }

        public bool UseFiltering { get; set; }

        public bool UseHotItem { get; set; }

        /// <summary>
        /// Rows are always built as plain items here.
        /// </summary>
        public new bool VirtualMode { get; set; }

        public IRenderer DefaultRenderer { get; set; }

        public IModelFilter AdditionalFilter
        {
            get { return m_AdditionalFilter; }
            set
            {
                m_AdditionalFilter = value;
                BuildList();
            }
        }
        private IModelFilter m_AdditionalFilter;

        public object SelectedObject
        {
            get { return SelectedItems.Count > 0 ? SelectedItems[0].Tag : null; }
        }

        public int SelectedIndex
        {
            get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
            set
            {
                SelectedIndices.Clear();

                if (value >= 0 && value < Items.Count)
                {
                    Items[value].Selected = true;
                }
            }
        }

        public void AutoResizeColumns()
        {
            AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        public void Sort(OLVColumn column, SortOrder order)
        {
            m_SortColumn = column;
            m_SortOrder = order;
            BuildList();
        }

        public void BeginInit()
        {
            m_Initializing = true;
        }

        public void EndInit()
        {
            m_Initializing = false;
            BuildList();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // This stub raises the event on every SelectedIndexChanged, so one user action can
            // raise it several times. For example, BuildList clears the items and then reselects
            // the model. The library raises it once per user action that changes the selection.
            SelectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The models to show, in display order, with their tree level.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<object, int>> GetRows()
        {
            return Enumerable.Empty<KeyValuePair<object, int>>();
        }

        protected IEnumerable<object> SortModels(IEnumerable models)
        {
            IEnumerable<object> list = models.Cast<object>();

            if (m_SortColumn != null && m_SortOrder == SortOrder.Ascending)
            {
                // Rows are ordered by their displayed text in this stub, so an aspect of 10 sorts
                // before 9. The library compares the aspect values themselves.
                list = list.OrderBy(model => m_SortColumn.GetStringValue(model), StringComparer.CurrentCulture);
            }
            else if (m_SortColumn != null && m_SortOrder == SortOrder.Descending)
            {
                list = list.OrderByDescending(model => m_SortColumn.GetStringValue(model), StringComparer.CurrentCulture);
            }

            return list.ToList();
        }

        protected virtual string GetFirstColumnPrefix(object model, int level)
        {
            return string.Empty;
        }

        /// <summary>
        /// Rebuilds the items from the models, keeping the selected model selected.
        /// </summary>
        protected void BuildList()
        {
            if (m_Initializing)
            {
                return;
            }

            object selected = SelectedObject;
            OLVColumn[] columns = Columns.OfType<OLVColumn>().ToArray();

            BeginUpdate();
            Items.Clear();

            foreach (KeyValuePair<object, int> row in GetRows())
            {
                if (UseFiltering && m_AdditionalFilter != null && !m_AdditionalFilter.Filter(row.Key))
                {
                    continue;
                }

                ListViewItem item = new ListViewItem(columns.Select((column, i) =>
                    (i == 0 ? GetFirstColumnPrefix(row.Key, row.Value) : string.Empty) + column.GetStringValue(row.Key)).ToArray());
                item.Tag = row.Key;

                if (columns.Length > 0 && columns[0].ImageGetter != null)
                {
                    object image = columns[0].ImageGetter(row.Key);

                    if (image is int)
                    {
                        item.ImageIndex = (int)image;
                    }
                }

                if (UseAlternatingBackColors && Items.Count % 2 == 1)
                {
                    item.BackColor = Color.FromArgb(240, 240, 240);
                }

                Items.Add(item);
                item.Selected = ReferenceEquals(row.Key, selected);
            }

            EndUpdate();
        }
    }

    /// <summary>
    /// An object list view showing a tree: the roots, and the children of the expanded branches.
    /// Double-clicking a row expands or collapses it.
    /// </summary>
    public class TreeListView : ObjectListView
    {
        public delegate bool CanExpandGetterDelegate(object model);

        public delegate IEnumerable ChildrenGetterDelegate(object model);

        /// <summary>
        /// How the tree column is drawn; the stand-in keeps the pen only.
        /// </summary>
        public class TreeRenderer : BaseRenderer
        {
            public Pen LinePen { get; set; }
        }

        private readonly HashSet<object> m_Expanded = new HashSet<object>();
        private IEnumerable m_Roots = new ArrayList();

        public TreeListView()
        {
            TreeColumnRenderer = new TreeRenderer();
        }

        public event EventHandler<TreeBranchExpandedEventArgs> Expanded;

        public bool HierarchicalCheckboxes { get; set; }

        public CanExpandGetterDelegate CanExpandGetter { get; set; }

        public ChildrenGetterDelegate ChildrenGetter { get; set; }

        public TreeRenderer TreeColumnRenderer { get; set; }

        public IEnumerable Roots
        {
            get { return m_Roots; }
            set
            {
                m_Roots = value ?? new ArrayList();
                m_Expanded.Clear();
                BuildList();
            }
        }

        public bool CanExpand(object model)
        {
            return CanExpandGetter != null && CanExpandGetter(model);
        }

        public void Expand(object model)
        {
            if (CanExpand(model) && m_Expanded.Add(model))
            {
                BuildList();
                ListViewItem item = Items.Cast<ListViewItem>().FirstOrDefault(i => ReferenceEquals(i.Tag, model));
                Expanded?.Invoke(this, new TreeBranchExpandedEventArgs(model, item));
            }
        }

        public void Collapse(object model)
        {
            if (m_Expanded.Remove(model))
            {
                BuildList();
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            object model = SelectedObject;

            if (model != null)
            {
                if (m_Expanded.Contains(model))
                {
                    Collapse(model);
                }
                else
                {
                    Expand(model);
                }
            }
        }

        protected override IEnumerable<KeyValuePair<object, int>> GetRows()
        {
            List<KeyValuePair<object, int>> rows = new List<KeyValuePair<object, int>>();
            AddRows(rows, m_Roots, 0);
            return rows;
        }

        private void AddRows(List<KeyValuePair<object, int>> rows, IEnumerable models, int level)
        {
            foreach (object model in SortModels(models))
            {
                rows.Add(new KeyValuePair<object, int>(model, level));

                if (m_Expanded.Contains(model) && ChildrenGetter != null)
                {
                    AddRows(rows, ChildrenGetter(model) ?? new ArrayList(), level + 1);
                }
            }
        }

        protected override string GetFirstColumnPrefix(object model, int level)
        {
            string marker = CanExpand(model) ? (m_Expanded.Contains(model) ? "- " : "+ ") : string.Empty;
            // This stub draws the tree as text in the first column. Each level indents four
            // spaces, and an expandable row gets "+ " when collapsed or "- " when expanded, so a
            // collapsed branch at level 1 reads "    + " before its text. The library leaves the
            // text as it is and draws indentation, glyphs and lines with its tree renderer.
            return new string(' ', 4 * level) + marker;
        }
    }
}
