/*
 * Keeps a docked window's tree of curves, with their nodes, segments, blocks, actions and exit
 * conditions, in step with the editor's project, and shows the selected element in a property
 * grid. Grid edits become editor commands or undoable property mementos. UpdateTreeView rebuilds
 * the tree from the project only when the manager's TreeViewNeedsUpdate flag is set, and Paint
 * checks that flag on every repaint. FindElement maps a tree node back to an element by the names
 * along its path, and SelectTreeNode maps an element back to its tree node; selection can come
 * from the tree, from a grid double-click or from the manager's mySelectTreeViewNode event. Group
 * nodes carry ushort tags 2000 to 2003, so ElementNodeSorter keeps them in a fixed order, and the
 * code that indexes a curve's child groups by position relies on that order.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using Node = Dorrevia.Toolbox.CurveEditor2.Elements.Node;
using Segment = Dorrevia.Toolbox.CurveEditor2.Elements.Segment;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2
{
    public partial class PropertyWindow : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        /// <summary>
        /// Image index of Curve.ico. Initialize looks it up by key, so the tree does not depend on
        /// where the image sits in the list.
        /// </summary>
        private int icon_c;
        /// <summary>
        /// Image indices for node groups, segment groups, guide nodes, time nodes, exit conditions
        /// and actions. IndexOfKey gives -1 for a key that is not in the list. Segments and blocks
        /// reuse icon_gn and icon_tn.
        /// </summary>
        private int icon_n, icon_s, icon_gn, icon_tn, icon_ec, icon_a;

        /// <summary>
        /// Raised with an ElementSelectionEventArgs that carries the element and the modifier keys,
        /// so subscribers have to cast the EventArgs to read them.
        /// </summary>
        public event EventHandler ElementSelected;

        /// <summary>
        /// Does nothing when no handler is attached. The modifier keys are passed through
        /// unchanged, so a listener sees which of Ctrl, Shift or Alt was held during the click.
        /// </summary>
        protected void OnElementSelected(Element elem, Keys modifier)
        {
            if (ElementSelected != null)
                ElementSelected(this, new ElementSelectionEventArgs(elem, modifier));
        }

        /// <summary>
        /// Key for StaticManagement.GetManager and the first argument of every Command call. It
        /// stays null until Initialize runs.
        /// </summary>
        private CurveEditor2 editor;

        /// <summary>
        /// Builds only the designer controls; the editor, the icons and the grid hooks are bound
        /// later in Initialize.
        /// </summary>
        public PropertyWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Binds this window to one editor. It flags the tree for a rebuild, hooks into the
        /// property grid's internal view, subscribes to the manager's selection requests and
        /// resolves the icon indices by key.
        /// </summary>
        public void Initialize(CurveEditor2 editor)
        {
            this.editor = editor;

            // UpdateTreeView returns early while this flag is clear, so setting it makes the first
            // Paint fill the tree.
            StaticManagement.GetManager(editor).TreeViewNeedsUpdate = true;

            // The grid's inner view type is not public, so it is found by its full type name,
            // compared case-insensitively with the invariant culture.
            foreach (Control c in pG_PropWin.Controls)
            {
                if (string.Compare(c.GetType().FullName, "System.Windows.Forms.PropertyGridInternal.PropertyGridView", true,
                                    System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    // Reflection replaces the view's private serviceProvider field with a
                    // MyServiceProvider that wraps the grid. This depends on the field name used
                    // inside the WinForms PropertyGrid implementation in use.
                    c.GetType().GetField("serviceProvider", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(c, new MyServiceProvider(pG_PropWin));
                    // Mouse double-clicks arrive at the inner view rather than at the PropertyGrid
                    // itself, so the handler is attached to the inner control.
                    c.MouseDoubleClick += new MouseEventHandler(pG_PropWin_MouseDoubleClick);
                }
            }

            // Lets other parts of the editor, including undo mementos, ask this window to select
            // an element. A request with a null element is ignored.
            StaticManagement.GetManager(editor).mySelectTreeViewNode += new NeedsTreeViewSelectionEvent(this.SelectTreeNode);

            icon_c = imageList1.Images.IndexOfKey("Curve.ico");
            icon_n = imageList1.Images.IndexOfKey("Nodes.ico");
            icon_s = imageList1.Images.IndexOfKey("Segments.ico");
            icon_gn = imageList1.Images.IndexOfKey("GuideNode.ico");
            icon_tn = imageList1.Images.IndexOfKey("TimeNode.ico");
            icon_ec = imageList1.Images.IndexOfKey("Conditions.ico");
            icon_a = imageList1.Images.IndexOfKey("Actions.ico");
        }

        /// <summary>
        /// Runs on every repaint. The rebuild is skipped unless the manager flag is set, and
        /// autoSelect true picks the first curve when nothing is selected. Refresh redraws grid
        /// values that commands may have changed.
        /// </summary>
        private void PropertyWindow_Paint(object sender, PaintEventArgs e)
        {
            UpdateTreeView(true);
            pG_PropWin.Refresh();            
        }

        /// <summary>
        /// Raises ElementSelected for every element type, with the modifier keys read at the moment
        /// of the click. Group nodes (level 1) map to null and raise nothing.
        /// </summary>
        private void tV_PropWin_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            Element elem = this.FindElement(e.Node);
            if (elem != null)
                OnElementSelected(elem, ModifierKeys);
        }

        /// <summary>
        /// AfterSelect fires for mouse, keyboard and programmatic changes of SelectedNode,
        /// including those made in SelectTreeNode, and puts the element into the grid. Only curves
        /// raise ElementSelected here, so a click that moves the selection to a curve can raise it
        /// both here and in NodeMouseClick.
        /// </summary>
        private void tV_PropWin_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Element elem = this.FindElement(e.Node);
            if (elem != null)
            {
                pG_PropWin.SelectedObject = elem;
                if (elem.ElementType == enumElementType.Curve)
                    OnElementSelected(elem, ModifierKeys);
            }
        }

        /// <summary>
        /// Delete removes the element behind the selected tree node; a group node gives a null
        /// element to Command.DeleteElement. On success the grid is emptied, and invalidating the
        /// parent form with its children repaints this window, whose Paint rebuilds the tree if the
        /// manager flag was set.
        /// </summary>
        private void tV_PropWin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                var element = this.FindElement(tV_PropWin.SelectedNode);
                if (Command.DeleteElement(this.editor, element, true))
                {
                    this.Clear();
                    this.ParentForm.Invalidate(true);
                }
            }
        }

        // changes the value of a property in pG_PropWin
        private void pG_PropWin_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Stops early for category rows and for values that did not change. A null OldValue
            // makes Equals throw; the exception is logged and processing goes on as if the value
            // had changed.
            try
            {
                // if the category, don't do anything
                if (e.ChangedItem.GridItemType == GridItemType.Category)
                    return;

                if (e.OldValue.Equals(e.ChangedItem.Value)) // same values
                    return;
            }
            catch (Exception ex)
            {
                Console.WriteLine("!!!!!Exception inside pG_PropWin_PropertyValueChanged(1)");
                Console.WriteLine(ex);
            }

            // These cases route the edit through an editor command. Each writes the old value back
            // through the descriptor first, so the element still holds its previous state when the
            // command runs and applies the new one. Each branch returns, so no memento is recorded
            // for it.
            try
            {
                // handle segment type change
                if (e.ChangedItem.PropertyDescriptor.PropertyType == typeof(enumGuideSegmentType))
                {
                    // Keep the chosen type before the old value is written back over it.
                    object o = e.ChangedItem.Value;

                    // restore old value before issuing command
                    e.ChangedItem.PropertyDescriptor.SetValue(((PropertyGrid)s).SelectedObject, e.OldValue);

                    Dorrevia.Toolbox.CurveEditor2.Elements.GuideSegment newValue;
                    // ChangeSegmentType hands back a segment through newValue; on success the grid
                    // shows that object in place of the one it was editing. On failure the grid
                    // keeps the original segment, which now holds its old type again.
                    if (Command.ChangeSegmentType(editor, ((Dorrevia.Toolbox.CurveEditor2.Elements.GuideSegment)((PropertyGrid)s).SelectedObject),
                        (enumGuideSegmentType)o, out newValue))
                        pG_PropWin.SelectedObject = newValue;

                    this.ParentForm.Invalidate(true);
                    return;
                }
                else
                    if (e.ChangedItem.PropertyDescriptor.PropertyType == typeof(enumTimeSegmentType))
                    {
                        // Same flow as for guide segments, for a time segment's type.
                        object o = e.ChangedItem.Value;

                        // restore old value before issuing command
                        e.ChangedItem.PropertyDescriptor.SetValue(((PropertyGrid)s).SelectedObject, e.OldValue);

                        Dorrevia.Toolbox.CurveEditor2.Elements.TimeSegment newValue;
                        if (Command.ChangeSegmentType(editor, ((Dorrevia.Toolbox.CurveEditor2.Elements.TimeSegment)((PropertyGrid)s).SelectedObject),
                            (enumTimeSegmentType)o, out newValue))
                            pG_PropWin.SelectedObject = newValue;

                        this.ParentForm.Invalidate(true);
                        return;
                    }

                    else
                        if (e.ChangedItem.Label == "Speed")
                        {
                            // The new speed goes to RelocateNode as an extra argument, together
                            // with the node's unchanged position, so only the speed changes.
                            double o = (double)e.ChangedItem.Value;

                            // restore old value before issuing command
                            e.ChangedItem.PropertyDescriptor.SetValue(((PropertyGrid)s).SelectedObject, e.OldValue);
                            Node node = (Node)((PropertyGrid)s).SelectedObject;
                            Command.RelocateNode(editor, node, new System.Windows.Point(node.PositionX, node.PositionY), o);

                            this.ParentForm.Invalidate(true);
                            return;
                        }
                        else
                            if (e.ChangedItem.Label == "PositionX")
                            {
                                // Moves only along X. For a node at (10, 5) with X set to 12,
                                // RelocateNode receives the point (12, 5).
                                double o = (double)e.ChangedItem.Value;

                                // restore old value before issuing command
                                e.ChangedItem.PropertyDescriptor.SetValue(((PropertyGrid)s).SelectedObject, e.OldValue);

                                Node node = (Node)((PropertyGrid)s).SelectedObject;
                                Command.RelocateNode(editor, node, new System.Windows.Point(o, node.PositionY));

                                this.ParentForm.Invalidate(true);
                                return;
                            }
                            else
                                if (e.ChangedItem.Label == "PositionY")
                                {
                                    // Moves only along Y, keeping the node's current X.
                                    double o = (double)e.ChangedItem.Value;

                                    // restore old value before issuing command
                                    e.ChangedItem.PropertyDescriptor.SetValue(((PropertyGrid)s).SelectedObject, e.OldValue);
                                    Node node = (Node)((PropertyGrid)s).SelectedObject;
                                    Command.RelocateNode(editor, node, new System.Windows.Point(node.PositionX, o));

                                    this.ParentForm.Invalidate(true);
                                    return;
                                }
                            else
                                if (StaticManagement.GetManager(editor).IsLinked)
                                {
                                    // synchronize the end rotor angle
                                    if (e.ChangedItem.Label == "EndRotorAngle" || e.ChangedItem.Label == "DeltaRotorAngle" ||
                                        e.ChangedItem.Label == "Angle")
                                    {
                                        // In linked mode, edits to EndRotorAngle, DeltaRotorAngle
                                        // or Angle go through ChangeEndYOfSegment. When the
                                        // selected object is not a Segment, the window is only
                                        // redrawn and nothing is recorded.
                                        if (((PropertyGrid)s).SelectedObject is Segment)
                                        {
                                            Segment segment = (Segment)((PropertyGrid)s).SelectedObject;

                                            // Read while the edited value is still applied; after
                                            // the old value is put back, this end angle becomes
                                            // the target handed to the command.
                                            double end = segment.EndRotorAngle;

                                            // restore old value before issuing command
                                            e.ChangedItem.PropertyDescriptor.SetValue(((PropertyGrid)s).SelectedObject, e.OldValue);

                                            Command.ChangeEndYOfSegment(editor, segment, end);

                                        }

                                        // Reached for both the segment case and the non-segment
                                        // case; both return before the generic memento path.
                                        this.ParentForm.Invalidate(true);
                                        return;
                                    }
                                }
            }
            catch (Exception ex)
            {
                // A failure in any routed case is logged, and control then falls through to the
                // generic memento path below.
                Console.WriteLine("!!!!!Exception inside pG_PropWin_PropertyValueChanged(2)");
                Console.WriteLine(ex);
            }

            // Every edit not handled above becomes a history entry, except the three labels listed
            // here. For those three the grid has already written the value, and no undo entry is
            // made.
            if (e.ChangedItem.Label != "Segment ID" && e.ChangedItem.Label != "Plate angle" && e.ChangedItem.Label != "Alternative to remove")
            {
                // The memento keeps the grid item, the edited object and both values. Its
                // selectElement event is wired to SelectTreeNode so that undo and redo can bring
                // the element and the row back into view.
                ChangePropertyMemento cpm = new ChangePropertyMemento(editor, e.ChangedItem, ((PropertyGrid)s).SelectedObject, e.OldValue, e.ChangedItem.Value);
                cpm.selectElement += new NeedsTreeViewSelectionEvent(this.SelectTreeNode);
                // While history is replaying a change, grid updates caused by that replay are not
                // recorded a second time.
                if (!StaticManagement.GetManager(editor).history.InUndoRedo)
                    StaticManagement.GetManager(editor).history.Do(cpm);
            }

            // Refresh shows any values derived from the edit, and invalidation repaints the tree
            // and the editor views.
            pG_PropWin.Refresh();
            this.ParentForm.Invalidate(true);
        }

        /// <summary>
        /// Double-clicking a grid row whose value is a node or a segment jumps to that element in
        /// the tree. The type test uses the BaseType of the property's declared type, so it matches
        /// types that derive directly from Node or from the listed segment classes, not those
        /// classes themselves.
        /// </summary>
        private void pG_PropWin_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Find the curve's top node by name, then the child with the node's name inside
                // the first group, index 0.
                if (pG_PropWin.SelectedGridItem.PropertyDescriptor.PropertyType.BaseType == typeof(Node))
                {
                    // find curve
                    foreach (TreeNode curveTreeNode in tV_PropWin.Nodes)
                        if (curveTreeNode.Text == ((Node)(pG_PropWin.SelectedGridItem.Value)).RelatedCurve.Name)
                        {
                            // find guide node
                            foreach (TreeNode nc in curveTreeNode.Nodes[0].Nodes)
                                if (nc.Text == ((Node)(pG_PropWin.SelectedGridItem.Value)).Name)
                                {
                                    // Setting SelectedNode fires AfterSelect, which loads the node
                                    // into the grid in place of the current object.
                                    tV_PropWin.SelectedNode = nc;
                                    return;
                                }
                        }
                }

                // Segments sit in the second group, index 1, which exists only for advanced
                // profiles.
                if (pG_PropWin.SelectedGridItem.PropertyDescriptor.PropertyType.BaseType == typeof(GuideSegment) ||
                        pG_PropWin.SelectedGridItem.PropertyDescriptor.PropertyType.BaseType == typeof(TimeSegment) ||
                        pG_PropWin.SelectedGridItem.PropertyDescriptor.PropertyType.BaseType == typeof(Segment))
                {
                    // find curve
                    foreach (TreeNode curveTreeNode in tV_PropWin.Nodes)
                        if (curveTreeNode.Text == ((Segment)(pG_PropWin.SelectedGridItem.Value)).RelatedCurve.Name)
                        {
                            // find segment
                            foreach (TreeNode nc in curveTreeNode.Nodes[1].Nodes)
                                if (nc.Text == ((Segment)(pG_PropWin.SelectedGridItem.Value)).Name)
                                {
                                    tV_PropWin.SelectedNode = nc;
                                    return;
                                }
                        }
                }
            }
            catch (NullReferenceException n)
            {
                // A null selected row, descriptor or value ends here and is only logged; other
                // exception types propagate to the caller.
                Console.WriteLine("NullReferenceException inside pG_PropWin_MouseDoubleClick");
                Console.WriteLine(n);
            }


        }

        /// <summary>
        /// Rebuilds the whole tree from the project when the manager has flagged a change, keeping
        /// the expansion state and, if autoSelect is set, ensuring something is selected.
        /// </summary>
        private void UpdateTreeView(bool autoSelect)
        {
            // Returns at once when nothing has changed, which keeps the per-Paint call cheap.
            if (!StaticManagement.GetManager(editor).TreeViewNeedsUpdate)
                return; // no changes necessary
            // The sorter is set before nodes are added, so the groups come out in tag order: nodes
            // or blocks, segments, actions, exit conditions.
            tV_PropWin.TreeViewNodeSorter = ElementNodeSorter.Instance;
            // Expansion state is saved by position: expand[i] for the i-th curve, and
            // subExpand[i][j] for its j-th group.
            List<bool> expand = new List<bool>();
            Dictionary<int, List<bool>> subExpand = new Dictionary<int, List<bool>>();

            for (int i = 0; i < tV_PropWin.Nodes.Count; i++)
            {
                expand.Add(tV_PropWin.Nodes[i].IsExpanded);
                subExpand.Add(i, new List<bool>());
                for (int j = 0; j < tV_PropWin.Nodes[i].Nodes.Count; j++)
                {
                    subExpand[i].Add(tV_PropWin.Nodes[i].Nodes[j].IsExpanded);
                }
            }

            // Cleared before rebuilding, so a change that sets the flag again later causes another
            // rebuild on the next paint.
            StaticManagement.GetManager(editor).TreeViewNeedsUpdate = false;

            tV_PropWin.BeginUpdate();
            // Mono's Clear moves the selection to the next node while it removes them, which
            // would select (and activate) another curve; with no selection nothing moves.
            tV_PropWin.SelectedNode = null;
            tV_PropWin.Nodes.Clear();
            // Group nodes are drawn in italics to set them apart from element nodes.
            Font italic = new Font(this.tV_PropWin.Font, FontStyle.Italic);

            for (int i = 0; i < StaticManagement.GetManager(editor).project.CurveContainer.Count; i++)
            {
                Curve curve = StaticManagement.GetManager(editor).project.CurveContainer.Values[i];

                // Label of the curve's first group, chosen by curve type; FindElement matches the
                // same strings, so they have to stay in step.
                string description = "";
                switch (curve.CurveType)
                {
                    case IsdCurveType.Isd510BasicCamProfile : description = "Data Points"; break;
                    case IsdCurveType.Isd510AdvancedCamProfile: description = "Nodes"; break;
                    case IsdCurveType.Isd510LabelingCamProfile    : description = "Blocks"; break;
                }
                tV_PropWin.Nodes.Add(curve.Name);
                tV_PropWin.Nodes[i].ImageIndex = this.icon_c;
                tV_PropWin.Nodes[i].SelectedImageIndex = this.icon_c;

                // Basic and advanced profiles list their guide and time nodes together in one
                // group, tagged 2000 so it sorts first.
                if (curve.CurveType == IsdCurveType.Isd510BasicCamProfile || curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                {
                    TreeNode nGuideNode = new TreeNode(description);
                    nGuideNode.NodeFont = italic;
                    nGuideNode.ImageIndex = this.icon_n;
                    nGuideNode.SelectedImageIndex = this.icon_n;
                    nGuideNode.Tag = (ushort) 2000;
                    tV_PropWin.Nodes[i].Nodes.Add(nGuideNode);

                    // SortedList orders nodes by name across both kinds. Because SortedList.Add
                    // throws on a duplicate key, node names have to be unique across a curve's
                    // guide and time nodes.
                    SortedList<string, Node> subnodes = new SortedList<string, Node>();

                    foreach (Node n in curve.GuideNodeValues)
                        subnodes.Add(n.Name, n);

                    foreach (Node n in curve.TimeNodeValues)
                        subnodes.Add(n.Name, n);

                    for (int j = 0; j < subnodes.Count; j++)
                    {
                        Node n = subnodes.Values[j];
                        TreeNode t;
                        // The icon shows the node kind; the Tag keeps the node's Id.
                        if (n.NodeType == enumNodeType.GuideNode)
                            t = new TreeNode(subnodes.Keys[j], this.icon_gn, this.icon_gn);
                        else
                            t = new TreeNode(subnodes.Keys[j], this.icon_tn, this.icon_tn);
                        t.Tag = n.Id;
                        tV_PropWin.Nodes[i].Nodes[0].Nodes.Add(t);
                    }

                    // Only advanced profiles get a Segments group, tagged 2001 so it lands at
                    // index 1. Segment names have to be unique across guide and time segments for
                    // the same SortedList reason.
                    if (curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                    {
                        TreeNode nSegments = new TreeNode("Segments");
                        nSegments.NodeFont = italic;
                        nSegments.ImageIndex = this.icon_s;
                        nSegments.SelectedImageIndex = this.icon_s;
                        nSegments.Tag = (ushort) 2001;
                        tV_PropWin.Nodes[i].Nodes.Add(nSegments);

                        SortedList<string, Segment> subsegments = new SortedList<string, Segment>();
                        foreach (Segment s in curve.GuideSegmentValues)
                            subsegments.Add(s.Name, s);

                        foreach (Segment s in curve.TimeSegmentValues)
                            subsegments.Add(s.Name, s);

                        for (int j = 0; j < subsegments.Count; j++)
                        {
                            Segment s = subsegments.Values[j];
                            TreeNode t;
                            // SegmentType 0 gets the guide icon; any other value gets the time
                            // icon.
                            if (s.SegmentType == 0)
                                t = new TreeNode(subsegments.Keys[j], this.icon_gn, this.icon_gn);
                            else
                                t = new TreeNode(subsegments.Keys[j], this.icon_tn, this.icon_tn);
                            t.Tag = s.Id;
                            tV_PropWin.Nodes[i].Nodes[1].Nodes.Add(t);
                        }
                    }
                }
                else
                    {
                        // Any other curve type gets one group, tagged 2000, filled from
                        // BlockValues; every block type, including the default case, uses the
                        // guide-node icon.
                        TreeNode nBlocks = new TreeNode(description);
                        nBlocks.NodeFont = italic;
                        nBlocks.ImageIndex = this.icon_n;
                        nBlocks.SelectedImageIndex = this.icon_n;
                        nBlocks.Tag = (ushort) 2000;
                        tV_PropWin.Nodes[i].Nodes.Add(nBlocks);

                        foreach (Block b in curve.BlockValues)
                        {
                            TreeNode tnode;
                            switch (b.BlockType)
                            {
                                case enumBlockType.InitBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.StandstillBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.RelativePositioningBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.AbsolutePositioningBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.ConstantSpeedBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.ConstantGearBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.StaticAlignmentBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.DynamicAlignmentBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.MarkAlignmentBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                case enumBlockType.PatternAlignmentBlock:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                                default:
                                    tnode = new TreeNode(b.Name, this.icon_gn, this.icon_gn);
                                    break;
                            }
                            tnode.Tag = b.Id;
                            tV_PropWin.Nodes[i].Nodes[0].Nodes.Add(tnode);
                        }
                    }

                // Advanced profiles add Actions (tag 2002) and Exit Conditions (tag 2003), which
                // SelectTreeNode reaches as indices 2 and 3.
                if (curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                {
                    var isd510 = curve.CurveData as Isd510AdvancedCamSpecificData;

                    TreeNode nActions = new TreeNode("Actions");
                    nActions.NodeFont = italic;
                    nActions.ImageIndex = this.icon_a;
                    nActions.SelectedImageIndex = this.icon_a;
                    nActions.Tag = (ushort) 2002;
                    tV_PropWin.Nodes[i].Nodes.Add(nActions);

                    foreach (var a in isd510.Actions)
                    {
                        TreeNode t = new TreeNode(a.Name, this.icon_a, this.icon_a);
                        t.Tag = a.Id;
                        nActions.Nodes.Add(t);
                    }

                    TreeNode nExit = new TreeNode("Exit Conditions");
                    nExit.NodeFont = italic;
                    nExit.ImageIndex = this.icon_ec;
                    nExit.SelectedImageIndex = this.icon_ec;
                    nExit.Tag = (ushort) 2003;
                    tV_PropWin.Nodes[i].Nodes.Add(nExit);

                    foreach (var ec in isd510.ExitConditions)
                    {
                        TreeNode t = new TreeNode(ec.Name, this.icon_ec, this.icon_ec);
                        t.Tag = ec.Id;
                        nExit.Nodes.Add(t);
                    }
                }

                // restore expansion state
                if (expand.Count > i && expand[i] == true)
                {
                    try
                    {
                        // State is restored by position, so after curves are added, removed or
                        // renamed, the saved state can apply to whichever curve now sits at that
                        // index.
                        tV_PropWin.Nodes[i].Expand();

                        for (int j = 0; j < subExpand[i].Count; j++)
                        {
                            if (subExpand[i][j] == true)
                                tV_PropWin.Nodes[i].Nodes[j].Expand();
                        }
                    }
                    catch
                    { // may fail because trees may have changed
                    }
                }
            }

            // With an empty tree nothing stays selected; otherwise the grid's current object is
            // kept as the selection.
            Element selected;
            if (tV_PropWin.Nodes.Count == 0)
                selected = null;
            else
                selected = (Element)(pG_PropWin.SelectedObject);

            // With autoSelect and no current object, the first curve in the container is chosen,
            // as long as there is one.
            if (autoSelect && selected == null &&
                StaticManagement.GetManager(editor).project.CurveContainer.Count != 0)
            {
                selected = StaticManagement.GetManager(editor).project.CurveContainer.Values[0];
            }

            // EndUpdate comes before the selection, so the tree is drawn before SelectTreeNode
            // makes a node visible.
            tV_PropWin.EndUpdate();

            // A null selection returns at once in SelectTreeNode, so an empty project leaves the
            // tree unselected.
            if (autoSelect)
                this.SelectTreeNode(selected, null);

        }

        /// <summary>
        /// Resolves a tree node to its element by name. Curves sit at level 0 and elements at level
        /// 2; group nodes and null give null.
        /// </summary>
        private Element FindElement(TreeNode treenode)
        {
            if (treenode == null)
                return null;

            if (treenode.Level == 0)
            {
                // A top node's text is the curve name, which is also the container key.
                return StaticManagement.GetManager(editor).project.CurveContainer[treenode.Text];
            }
            else
                if (treenode.Level == 2)
                {
                    // FullPath is split into at most three parts, so a leaf name that contains the
                    // separator stays whole. For example, the path Curve1, Nodes, N3 splits into
                    // exactly those three parts. Global.TreeViewPathSeparator has to match the
                    // tree view's PathSeparator.
                    string[] p = new string[1];
                    p[0] = Global.TreeViewPathSeparator;

                    string[] fullname = new string[3];
                    fullname = treenode.FullPath.Split(p, 3, StringSplitOptions.None);

                    Curve curve;
                    if (StaticManagement.GetManager(editor).project.CurveContainer.TryGetValue(fullname[0], out curve))
                    {
                        // Both node-group labels are accepted. Guide nodes are checked before time
                        // nodes, so if a name exists in both, the guide node is returned.
                        if (fullname[1] == "Nodes" || fullname[1] == "Data Points")
                        {
                            if (curve.ContainsGuideNode(fullname[2]))
                                return curve.GetGuideNode(fullname[2]);

                            if (curve.ContainsTimeNode(fullname[2]))
                                return curve.GetTimeNode(fullname[2]);
                        }

                        if (fullname[1] == "Segments")
                        {
                            if (curve.ContainsGuideSegment(fullname[2]))
                                return curve.GetGuideSegment(fullname[2]);

                            if (curve.ContainsTimeSegment(fullname[2]))
                                return curve.GetTimeSegment(fullname[2]);
                        }
                        // Actions and exit conditions are wrapped in a new CamAction or CamExit on
                        // every call, so two lookups of the same tree node give different objects.
                        if (curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                        {
                            AdvancedCamAction action;
                            if (fullname[1] == "Actions" && (curve.CurveData as Isd510AdvancedCamSpecificData).ContainsAction(fullname[2], out action))
                                return new CamAction(action, editor, curve);

                            AdvancedCamExitCondition exit;
                            if (fullname[1] == "Exit Conditions" && (curve.CurveData as Isd510AdvancedCamSpecificData).ContainsExit(fullname[2], out exit))
                                return new CamExit(exit, editor, curve);
                        }

                        // Only the labeling group label "Blocks" reaches block lookup.
                        if (fullname[1] == "Blocks")
                        {
                            if (curve.ContainsBlock(fullname[2]))
                                return curve.GetBlock(fullname[2]);
                        }
                    }
                }

            // Level-1 group nodes, unknown curves and names that no longer exist end here.
            return null;
        }

        /// <summary>
        /// Shows an element in the tree and, through AfterSelect, in the grid. It can then focus
        /// the grid row whose label matches item. It is the target of the manager's
        /// mySelectTreeViewNode event and of the mementos' selectElement event.
        /// </summary>
        public void SelectTreeNode(Element elem, GridItem item)
        {
            if (elem == null)
                return;

            // Requests can still reach this window after it is disposed; in that case nothing is
            // touched.
            if (IsDisposed)
                return;
            try
            {
                if (elem == null)
                {
                    pG_PropWin.SelectedObject = null;
                    return;
                }

                // Rebuilds first if needed, so the element's node exists. false stops
                // UpdateTreeView from calling back into this method.
                UpdateTreeView(false);

                // Finds the curve's top node by name and then searches a group by position: index
                // 0 for nodes and blocks, 1 for segments, 2 for actions and 3 for exit conditions,
                // following the tag order the sorter keeps.
                switch (elem.ElementType)
                {
                    case enumElementType.Curve:
                        foreach (TreeNode nt in tV_PropWin.Nodes)
                        {
                            if (nt.Text == ((Dorrevia.Toolbox.CurveEditor2.Elements.Curve)elem).Name)
                            {
                                nt.EnsureVisible();
                                // Setting SelectedNode fires AfterSelect, which puts the element
                                // into the grid before the row search below.
                                tV_PropWin.SelectedNode = nt;
                                break;
                            }
                        }
                        break;
                    case enumElementType.Node:
                        foreach (TreeNode nt in tV_PropWin.Nodes)
                        {
                            if (nt.Text == ((Dorrevia.Toolbox.CurveEditor2.Elements.Node)elem).RelatedCurve.Name)
                            {
                                nt.EnsureVisible();
                                foreach (TreeNode ot in nt.Nodes[0].Nodes)
                                    if (ot.Text == ((Dorrevia.Toolbox.CurveEditor2.Elements.Node)elem).Name)
                                    {
                                        ot.EnsureVisible();
                                        tV_PropWin.SelectedNode = ot;
                                        break;
                                    }
                                break;
                            }
                        }
                        break;
                    case enumElementType.Segment:
                        foreach (TreeNode nt in tV_PropWin.Nodes)
                        {
                            if (nt.Text == ((Dorrevia.Toolbox.CurveEditor2.Elements.Segment)elem).RelatedCurve.Name)
                            {
                                nt.EnsureVisible();
                                foreach (TreeNode ot in nt.Nodes[1].Nodes)
                                    if (ot.Text == ((Dorrevia.Toolbox.CurveEditor2.Elements.Segment)elem).Name)
                                    {
                                        ot.EnsureVisible();
                                        tV_PropWin.SelectedNode = ot;
                                        break;
                                    }
                                break;
                            }
                        }
                        break;
                    case enumElementType.Action:
                        foreach (TreeNode nt in tV_PropWin.Nodes)
                        {
                            if (nt.Text == elem.RelatedCurve.Name)
                            {
                                nt.EnsureVisible();
                                foreach (TreeNode ot in nt.Nodes[2].Nodes)
                                    if (ot.Text == elem.Name)
                                    {
                                        ot.EnsureVisible();
                                        tV_PropWin.SelectedNode = ot;
                                        break;
                                    }
                            }
                        }
                        break;
                    case enumElementType.ExitCondition:
                        foreach (TreeNode nt in tV_PropWin.Nodes)
                        {
                            if (nt.Text == elem.RelatedCurve.Name)
                            {
                                nt.EnsureVisible();
                                foreach (TreeNode ot in nt.Nodes[3].Nodes)
                                    if (ot.Text == elem.Name)
                                    {
                                        ot.EnsureVisible();
                                        tV_PropWin.SelectedNode = ot;
                                        break;
                                    }
                            }
                        }
                        break;
                    case enumElementType.Block:
                        foreach (TreeNode nt in tV_PropWin.Nodes)
                        {
                            if (nt.Text == ((Dorrevia.Toolbox.CurveEditor2.Elements.Block)elem).RelatedCurve.Name)
                            {
                                nt.EnsureVisible();
                                foreach (TreeNode ot in nt.Nodes[0].Nodes)
                                    if (ot.Text == ((Dorrevia.Toolbox.CurveEditor2.Elements.Block)elem).Name)
                                    {
                                        ot.EnsureVisible();
                                        tV_PropWin.SelectedNode = ot;
                                        break;
                                    }
                                break;
                            }
                        }
                        break;
                }

                // item comes from an undo or redo memento; only its label is used, to find the
                // matching row in the newly shown object.
                if (item != null)
                {
                    // Climb to the root grid item so the search covers every category.
                    GridItem t = pG_PropWin.SelectedGridItem;
                    while (t.Parent != null) t = t.Parent;
                    foreach (GridItem gi in t.GridItems)
                        ParseGridItems(gi, item.Label);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception inside SelectTreeNode: ");
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Depth-first search for rows with the given label. Categories are searched recursively,
        /// and a match has all its parents expanded and becomes the selected row. When several rows
        /// share the label, the last one visited stays selected.
        /// </summary>
        void ParseGridItems(GridItem gi, string label)
        {
            if (gi.GridItemType == GridItemType.Category)
            {
                foreach (GridItem child in gi.GridItems)
                    ParseGridItems(child, label);
            }
            if (gi.Label == label)
            {
                GridItem tmp = gi;
                while (gi.Parent != null)
                {
                    gi.Parent.Expanded = true;
                    gi = gi.Parent;
                }
                pG_PropWin.SelectedGridItem = tmp;
            }
        }

        /// <summary>
        /// Empties the grid, for example after the element it showed has been deleted.
        /// </summary>
        internal void Clear()
        {
            pG_PropWin.SelectedObjects = null;
        }

        #region class ElementNodeSorter : IComparer

        /// <summary>
        /// Orders tree nodes. When both tags are ushort, the tag decides the order; in every other
        /// case node text is compared with culture-sensitive String.Compare.
        /// </summary>
        private class ElementNodeSorter : IComparer
        {
            public static readonly ElementNodeSorter Instance = new ElementNodeSorter();

            public int Compare(object x, object y)
            {
                TreeNode tx = x as TreeNode;
                TreeNode ty = y as TreeNode;

                // The difference of two ushort values always fits in an int. For example, the node
                // group (2000) against exit conditions (2003) gives -3, so the node group comes
                // first.
                if (tx.Tag != null && ty.Tag != null && tx.Tag.GetType() == typeof(ushort)
                    && ty.Tag.GetType() == typeof(ushort))
                    return (ushort)tx.Tag - (ushort)ty.Tag;
                else
                    return String.Compare(tx.Text, ty.Text);
            }
        }

        #endregion
    }
}
