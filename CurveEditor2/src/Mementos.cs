using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using GenericUndoRedo;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Undo step for a curve added to the project: removes it, and returns the step that adds it
    /// again.
    /// </summary>
    class AddCurveMemento : CurveMemento
    {
        private readonly Curve m_curve;

        public AddCurveMemento(CurveEditor2 editor, Curve curve) : base(editor)
        {
            m_curve = curve;
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            m_curve.Remove();
            target.Editor.CloseCurveWindow(m_curve);
            StaticManagement.GetManager(target.Editor).TreeViewNeedsUpdate = true;
            return new RemoveCurveMemento(target.Editor, m_curve);
        }
    }

    /// <summary>
    /// Undo step for a curve removed from the project: adds it back, and returns the step that
    /// removes it again.
    /// </summary>
    class RemoveCurveMemento : CurveMemento
    {
        private readonly Curve m_curve;

        public RemoveCurveMemento(CurveEditor2 editor, Curve curve) : base(editor)
        {
            m_curve = curve;
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            m_curve.Add(target);
            target.Editor.OpenCurveWindow(m_curve);
            StaticManagement.GetManager(target.Editor).TreeViewNeedsUpdate = true;
            StaticManagement.GetManager(target.Editor).ToBeSelected = m_curve;
            return new AddCurveMemento(target.Editor, m_curve);
        }
    }

    /// <summary>
    /// Undo step for a segment added to a curve: removes it, and returns the step that adds it
    /// again.
    /// </summary>
    class AddSegmentMemento : CurveMemento
    {
        private readonly string m_curveName;
        private readonly Segment m_segment;

        public AddSegmentMemento(CurveEditor2 editor, string curveName, Segment segment) : base(editor)
        {
            m_curveName = curveName;
            m_segment = segment;
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            // Built before the removal, while the segment still knows its time nodes.
            IMemento<CurveEditorProject> redo = new RemoveSegmentMemento(target.Editor, m_curveName, m_segment);
            m_segment.Remove();
            StaticManagement.GetManager(target.Editor).ToBeSelected = target.CurveContainer[m_curveName];
            return redo;
        }
    }

    /// <summary>
    /// Undo step for a property changed in the property grid: sets the old value again, and
    /// returns the step that sets the new one.
    /// </summary>
    class ChangePropertyMemento : CurveMemento
    {
        private readonly GridItem m_item;
        private readonly object m_target;
        private readonly object m_oldValue;
        private readonly object m_newValue;

        /// <summary>
        /// Raised after a restore so the tree shows the changed element.
        /// </summary>
        public event NeedsTreeViewSelectionEvent selectElement;

        public ChangePropertyMemento(CurveEditor2 editor, GridItem item, object target, object oldValue, object newValue)
            : base(editor)
        {
            m_item = item;
            m_target = target;
            m_oldValue = oldValue;
            m_newValue = newValue;
        }

        public override bool IsSupported
        {
            get { return m_item.PropertyDescriptor != null; }
        }

        public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            PropertyDescriptor descriptor = m_item.PropertyDescriptor;
            object owner = OwnerOf(m_item) ?? m_target;
            descriptor.SetValue(owner, m_oldValue);

            ChangePropertyMemento redo = new ChangePropertyMemento(editor, m_item, m_target, m_newValue, m_oldValue);
            redo.selectElement = selectElement;
            selectElement?.Invoke(m_target as Element, m_item);
            StaticManagement.GetManager(target.Editor).TreeViewNeedsUpdate = true;
            return redo;
        }

        /// <summary>
        /// The object the changed property belongs to: the selected object for a top-level
        /// entry, the value of the parent entry for a nested one.
        /// </summary>
        private static object OwnerOf(GridItem item)
        {
            GridItem parent = item.Parent;
            if (parent == null || parent.GridItemType != GridItemType.Property)
            {
                return null;
            }
            return parent.Value;
        }
    }

    /// <summary>
    /// Undo step for a block added to a labeling curve: takes it out of the curve (and out of
    /// the curve's labeling window), and returns the step that adds it again.
    /// </summary>
    class AddBlockMemento : CurveMemento
    {
        private readonly string m_curveName;
        private readonly Block m_block;

        public AddBlockMemento(CurveEditor2 editor, string curveName, Block block) : base(editor)
        {
            m_curveName = curveName;
            m_block = block;
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            if (m_block.BlockData != null)
            {
                m_block.Remove(m_block.BlockData.RelatedCurve);
            }
            target.CurveContainer[m_curveName].RemoveBlock(m_block.Name);
            StaticManagement.GetManager(target.Editor).TreeViewNeedsUpdate = true;
            return new RemoveBlockMemento(target.Editor, m_curveName, m_block);
        }
    }

    /// <summary>
    /// Undo step for a block removed from a labeling curve: puts it back (and draws it in the
    /// curve's labeling window), and returns the step that removes it again.
    /// </summary>
    class RemoveBlockMemento : CurveMemento
    {
        private readonly string m_curveName;
        private readonly Block m_block;

        public RemoveBlockMemento(CurveEditor2 editor, string curveName, Block block) : base(editor)
        {
            m_curveName = curveName;
            m_block = block;
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            target.CurveContainer[m_curveName].AddBlock(m_block.Name, m_block);
            LabelingCurveWindow window = target.Editor.MdiChildren.OfType<LabelingCurveWindow>().FirstOrDefault(w => w.CurveName == m_curveName);
            if (window != null)
            {
                window.AddBlock(m_block);
            }
            StaticManagement.GetManager(target.Editor).TreeViewNeedsUpdate = true;
            return new AddBlockMemento(target.Editor, m_curveName, m_block);
        }
    }

    /// <summary>
    /// Undo step for a block moved or resized: puts it back to the placement it had, and returns
    /// the step that moves it to the placement it has now.
    /// </summary>
    class RelocateBlockMemento : CurveMemento
    {
        private readonly Block m_block;
        private readonly BlockParameters m_parameters;

        public RelocateBlockMemento(CurveEditor2 editor, Block block, BlockParameters parameters) : base(editor)
        {
            m_block = block;
            m_parameters = parameters;
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            RelocateBlockMemento redo = new RelocateBlockMemento(target.Editor, m_block, m_block.GetParameters());
            m_block.SetParameters(m_parameters);
            StaticManagement.GetManager(target.Editor).TreeViewNeedsUpdate = true;
            return redo;
        }
    }
}
