/*
 * Shared edit operations on the curve model. Each one is applied directly to the elements and
 * recorded in the editor's undo history as a memento. The memento is built before the change so
 * that it captures the old state. Recording is skipped while the history reports InUndoRedo, which
 * lets the nested memento classes call the same operations when restoring. Basic profiles relink
 * their guide nodes through ConnectSucceedingGuideNodes after nodes are added, removed or moved.
 * Segment type changes pass a precondition check and then go through ReplaceSegment, which records
 * the removal and the addition as one compound step.
 */
using System;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.BasicCam;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition;
using GenericUndoRedo;
using Point = System.Windows.Point;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Edits of the curves that the tree, the property grid, the chart windows and the wizards
    /// share; each one records its undo step unless the history is replaying.
    /// </summary>
    internal static class Command
    {
        /// <summary>
        /// Creates a guide node of the curve's kind (a data point for basic profiles) at pos and
        /// adds it; with recordHistory the step is recorded here, otherwise by the caller.
        /// </summary>
        public static GuideNode CreateGuideNode(CurveEditor2 editor, Curve curve, Point pos, double speed, bool recordHistory)
        {
            GuideNode node;
            // Basic profiles get a BasicCamDataPointElement and every other profile type an
            // AdvancedCamGuideNode; both receive an empty name.
            if (curve.ProfileType == Isd510CamProfileType.Basic)
            {
                node = new BasicCamDataPointElement(editor, curve, string.Empty, pos, speed);
            }
            else
            {
                node = new AdvancedCamGuideNode(editor, curve, string.Empty, pos, speed);
            }
            // The node is added to the curve before the step is recorded, so the memento refers to
            // a node that is already in place.
            node.Add(curve);
            if (curve.ProfileType == Isd510CamProfileType.Basic)
            {
                // Only basic profiles relink their guide nodes after the insertion.
                curve.CurveData.ConnectSucceedingGuideNodes(true);
            }

            StaticManagement manager = StaticManagement.GetManager(editor);
            // Recording is skipped when the caller records the step itself and while the history
            // is replaying a memento.
            if (recordHistory && !manager.history.InUndoRedo)
            {
                manager.history.Do(new AddNodeMemento(editor, curve.Name, null, node));
            }
            // The tree is flagged for an update whether or not the step was recorded.
            manager.TreeViewNeedsUpdate = true;
            return node;
        }

        /// <summary>
        /// Removes a node, segment or curve; with recordHistory the step is recorded. False for
        /// elements that cannot be removed here.
        /// </summary>
        public static bool DeleteElement(CurveEditor2 editor, Element element, bool recordHistory)
        {
            StaticManagement manager = StaticManagement.GetManager(editor);
            IMemento<CurveEditorProject> memento;

            // Each branch builds its memento before removing, while the element is still attached
            // to its curve.
            if (element is Curve)
            {
                memento = new RemoveCurveMemento(editor, (Curve)element);
                element.Remove();
                // A removed curve also loses its chart window.
                editor.CloseCurveWindow((Curve)element);
            }
            else if (element is Node)
            {
                Node node = (Node)element;
                // Only a time node with a related container passes that container's name; guide
                // nodes and time nodes without a container pass null.
                string containerName = node is TimeNode && ((TimeNode)node).RelatedContainer != null
                    ? ((TimeNode)node).RelatedContainer.Name : null;
                memento = new RemoveNodeMemento(editor, node.RelatedCurve.Name, containerName, node);
                // The curve is held in a local before Remove, so the basic-profile relinking below
                // still has it.
                Curve curve = node.RelatedCurve;
                node.Remove();
                if (curve.ProfileType == Isd510CamProfileType.Basic)
                {
                    curve.CurveData.ConnectSucceedingGuideNodes(true);
                }
            }
            else if (element is Segment)
            {
                memento = new RemoveSegmentMemento(editor, element.RelatedCurve.Name, (Segment)element);
                element.Remove();
            }
            else
            {
                // Any other element type is left alone: nothing is recorded and false is returned.
                return false;
            }

            if (recordHistory && !manager.history.InUndoRedo)
            {
                manager.history.Do(memento);
            }
            manager.TreeViewNeedsUpdate = true;
            return true;
        }

        /// <summary>
        /// Replaces a guide segment by one of type between the same nodes, if the precondition
        /// for that type holds.
        /// </summary>
        public static bool ChangeSegmentType(CurveEditor2 editor, GuideSegment segment, enumGuideSegmentType type, out GuideSegment newValue)
        {
            newValue = null;
            // Asking for the type the segment already has changes nothing and returns false.
            if (segment.GuideSegmentType == type)
            {
                return false;
            }
            // The precondition depends on the segment and the target type. If it fails, its
            // message is written to the output pane and the model is not touched.
            GuideSegmentTransformPrecond precondition = PreconditionCheck.CheckGuideSegmentPrecondition(segment, type);
            if (!precondition.IsMet)
            {
                editor.outputWin.OutputText = precondition.FalseMessage + "\n";
                return false;
            }

            // The new segment reuses the old one's curve, name and both nodes, so it takes the old
            // one's place between the same nodes.
            Curve curve = segment.RelatedCurve;
            GuideNode prec = segment.PrecedingNode;
            GuideNode succ = segment.SucceedingNode;
            string name = segment.Name;
            switch (type)
            {
                case enumGuideSegmentType.GuidePoly:
                    newValue = new GuidePoly(editor, curve, name, prec, succ);
                    break;
                case enumGuideSegmentType.AngleSegment:
                    newValue = MoveDistanceSegmentBase.Create(editor, curve, name, prec, succ);
                    break;
                case enumGuideSegmentType.ContainerSegment:
                    newValue = new ContainerSegment(editor, curve, name, prec, succ);
                    break;
                case enumGuideSegmentType.ReturnSegment:
                    newValue = new ReturnSegment(editor, curve, name, prec, succ, null);
                    break;
                case enumGuideSegmentType.FlyingStopSegment:
                    newValue = new FlyingStopSegment(editor, curve, name, prec, succ, 0.0, null);
                    break;
                // A type without a case returns false, and newValue stays null.
                default:
                    return false;
            }
            // The removal and the addition become one undo step; see ReplaceSegment.
            ReplaceSegment(editor, segment, newValue);
            return true;
        }

        /// <summary>
        /// Replaces an event segment by one of type between the same time nodes, if the
        /// precondition for that type holds.
        /// </summary>
        public static bool ChangeSegmentType(CurveEditor2 editor, TimeSegment segment, enumTimeSegmentType type, out TimeSegment newValue)
        {
            newValue = null;
            if (segment.TimeSegmentType == type)
            {
                return false;
            }
            // Only the two nodes and the target type are checked here, whereas the guide version
            // passes the segment itself.
            TimeSegmentTransformPrecond precondition = PreconditionCheck.CheckTimeSegmentPrecondition(segment.PrecedingNode, segment.SucceedingNode, type);
            if (!precondition.IsMet)
            {
                editor.outputWin.OutputText = precondition.FalseMessage + "\n";
                return false;
            }

            Curve curve = segment.RelatedCurve;
            TimeNode prec = segment.PrecedingNode;
            TimeNode succ = segment.SucceedingNode;
            string name = segment.Name;
            switch (type)
            {
                case enumTimeSegmentType.TimePoly:
                    newValue = new TimePoly(editor, curve, name, prec, succ, 0f, 0f);
                    break;
                case enumTimeSegmentType.VelocitySegment:
                    newValue = new VelocitySegment(editor, curve, name, prec, succ, null);
                    break;
                case enumTimeSegmentType.TorqueSegment:
                    newValue = new TorqueSegment(editor, curve, name, prec, succ, null);
                    break;
                case enumTimeSegmentType.SyncSegment:
                    newValue = new SyncSegment(editor, curve, name, prec, succ, null);
                    break;
                case enumTimeSegmentType.PwmOffSegment:
                    newValue = new PwmOffSegment(editor, curve, name, prec, succ, null);
                    break;
                case enumTimeSegmentType.FrictionSegment:
                    newValue = new FrictionSegment(editor, curve, name, prec, succ, null);
                    break;
                default:
                    return false;
            }
            ReplaceSegment(editor, segment, newValue);
            return true;
        }

        /// <summary>
        /// Removes oldSegment and adds newSegment as one undo step.
        /// </summary>
        private static void ReplaceSegment(CurveEditor2 editor, Segment oldSegment, Segment newSegment)
        {
            StaticManagement manager = StaticManagement.GetManager(editor);
            string curveName = oldSegment.RelatedCurve.Name;
            // Decided once, so the compound step is either both opened and closed or not touched
            // at all.
            bool record = !manager.history.InUndoRedo;
            if (record)
            {
                // The removal memento is made before Remove, so it captures the old segment while
                // it is still attached.
                manager.history.BeginCompoundDo();
                manager.history.Do(new RemoveSegmentMemento(editor, curveName, oldSegment));
            }
            oldSegment.Remove();
            newSegment.Add(true);
            if (record)
            {
                // The add is recorded after the new segment is in place; EndCompoundDo then closes
                // the step opened above.
                manager.history.Do(new AddSegmentMemento(editor, curveName, newSegment));
                manager.history.EndCompoundDo();
            }
            // The new segment becomes the element to select next.
            manager.ToBeSelected = newSegment;
        }

        /// <summary>
        /// Moves node to pos (and sets its velocity when given), recording the step.
        /// </summary>
        public static void RelocateNode(CurveEditor2 editor, Node node, Point pos, double? speed = null)
        {
            StaticManagement manager = StaticManagement.GetManager(editor);
            // Made before the change, so it stores the old X, Y and speed.
            RelocateNodeMemento memento = new RelocateNodeMemento(editor, node);
            node.PositionX = pos.X;
            node.PositionY = pos.Y;
            // Without a speed argument, the node keeps its current speed.
            if (speed != null)
            {
                node.Speed = speed.Value;
            }
            // Moving a guide node of a basic profile relinks the guide nodes, passing false where
            // insertion and removal pass true.
            if (node is GuideNode && node.RelatedCurve.ProfileType == Isd510CamProfileType.Basic)
            {
                node.RelatedCurve.CurveData.ConnectSucceedingGuideNodes(false);
            }
            // Unlike CreateGuideNode and DeleteElement there is no caller flag here: every move
            // made outside a replay is recorded.
            if (!manager.history.InUndoRedo)
            {
                manager.history.Do(memento);
            }
            manager.TreeViewNeedsUpdate = true;
        }

        /// <summary>
        /// Sets the end position of segment; its succeeding node follows. The step is recorded.
        /// </summary>
        public static void ChangeEndYOfSegment(CurveEditor2 editor, Segment segment, double end)
        {
            StaticManagement manager = StaticManagement.GetManager(editor);
            // Captures the end before it changes, so undo can restore it.
            ChangeEndYMemento memento = new ChangeEndYMemento(editor, segment, segment.EndRotorAngle);
            segment.EndRotorAngle = end;
            GuideSegment guideSegment = segment as GuideSegment;
            // Only a guide segment with a succeeding node carries the new end over to that node;
            // other segments change only their own end.
            if (guideSegment != null && guideSegment.SucceedingNode != null)
            {
                guideSegment.SucceedingNode.SetPositionYFromSegment(end);
            }
            segment.SetDirty();
            if (!manager.history.InUndoRedo)
            {
                manager.history.Do(memento);
            }
        }

        /// <summary>
        /// Undo step of a node move: puts the node back where it was.
        /// </summary>
        private class RelocateNodeMemento : CurveMemento
        {
            /// <summary>
            /// The node object itself is kept, not its name, so a restore acts on that same object.
            /// </summary>
            private readonly Node m_node;
            private readonly Point m_position;
            private readonly double m_speed;

            public RelocateNodeMemento(CurveEditor2 editor, Node node) : base(editor)
            {
                m_node = node;
                // Point is a struct, so the old position is stored as a value and later moves of
                // the node do not alter it.
                m_position = new Point(node.PositionX, node.PositionY);
                m_speed = node.Speed;
            }

            public override bool IsSupported
            {
                get { return true; }
            }

            public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
            {
                // Before the node is moved back, a new memento captures its current position; it
                // is returned as the step that redoes the move.
                RelocateNodeMemento redo = new RelocateNodeMemento(target.Editor, m_node);
                // RelocateNode skips recording while InUndoRedo is set, so this replay adds no
                // step of its own.
                RelocateNode(target.Editor, m_node, m_position, m_speed);
                return redo;
            }
        }

        /// <summary>
        /// Undo step of a changed segment end: sets the old end again.
        /// </summary>
        private class ChangeEndYMemento : CurveMemento
        {
            /// <summary>
            /// Like the node memento, it holds the segment object and the end value it had before
            /// the change.
            /// </summary>
            private readonly Segment m_segment;
            private readonly double m_end;

            public ChangeEndYMemento(CurveEditor2 editor, Segment segment, double end) : base(editor)
            {
                m_segment = segment;
                m_end = end;
            }

            public override bool IsSupported
            {
                get { return true; }
            }

            public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
            {
                // Same pattern as the node memento: the current end is saved for redo, then the
                // old end m_end is set again through ChangeEndYOfSegment.
                ChangeEndYMemento redo = new ChangeEndYMemento(target.Editor, m_segment, m_segment.EndRotorAngle);
                ChangeEndYOfSegment(target.Editor, m_segment, m_end);
                return redo;
            }
        }
    }
}
