/*
 * Records a segment removal for undo and reverses it. The constructor keeps the segment and curve
 * name, and for a container segment also collects the time nodes and time segments tied to it, as
 * the curve holds them at that moment. Restore re-adds the segment and then those children, marks
 * it for selection, and returns an AddSegmentMemento as its inverse.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.CurveEditor2
{
    class RemoveSegmentMemento : CurveMemento
    {
        private Segment removed;
        private string curveName;

        private List<TimeNode> removed_tn;
        private List<TimeSegment> removed_ts;

        public RemoveSegmentMemento(CurveEditor2 editor, string curveName, Segment removed) : base(editor)
        {
            this.curveName = curveName;
            this.removed = removed;
            // Other segment types leave both lists null, which Restore checks.
            if (removed is ContainerSegment)
            {
                removed_tn = new List<TimeNode>();
                removed_ts = new List<TimeSegment>();
                foreach (TimeNode tn in removed.RelatedCurve.TimeNodeValues)
                    if (tn.RelatedContainer == removed)
                        removed_tn.Add(tn);
                foreach (TimeSegment ts in removed.RelatedCurve.TimeSegmentValues)
                    if (ts.RelatedContainer == removed)
                        removed_ts.Add(ts);
            }
        }

        /// <summary>
        /// Restoring is supported only when the curve type is not Unknown.
        /// </summary>
        public override bool IsSupported => !(removed.RelatedCurve.CurveType == BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Unknown);

        public override GenericUndoRedo.IMemento<CurveEditorProject> Restore(CurveEditorProject target)
        {
            // The inverse is created before the segment is re-added.
            GenericUndoRedo.IMemento<CurveEditorProject> undoMemento = new AddSegmentMemento(target.Editor, curveName, removed);
            // The container goes back first so its children can be attached to it.
            removed.Add(true);
            if (removed_tn != null)
            {
                foreach (TimeNode tn in removed_tn)
                    tn.Add((ContainerSegment)removed);
            }
            if (removed_ts != null)
            {
                foreach (TimeSegment ts in removed_ts)
                    ts.Add(true);
            }

            StaticManagement.GetManager(target.Editor).ToBeSelected = removed;
            return undoMemento;
        }
    }
} // Dorrevia.Toolbox.CurveEditor2
