/*
 * Models an event segment that joins a preceding and a succeeding time node and keeps its duration
 * and node IDs in a toolbox segment that it either creates or adopts. Node and duration setters
 * write through to that toolbox segment and set dsNeedsUpdate. Add gives the segment a free name,
 * links it into its nodes' segment lists and registers it with its curve and with the container of
 * its preceding node. Remove undoes those links in the reverse direction. Start and end velocity
 * are the speeds of the two nodes themselves.
 */
using System;
using System.ComponentModel;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// An event segment between two time nodes of one container segment.
    /// </summary>
    [Serializable]
    public abstract class TimeSegment : Segment
    {
        private readonly enumTimeSegmentType m_timeSegmentType;
        private TimeNode m_precNode;
        private TimeNode m_succNode;

        protected TimeSegment(CurveEditor2 editor, Curve relatedCurve, enumTimeSegmentType type, string segmentName,
            TimeNode precNode, TimeNode succNode, ITimeSegment toolboxSegment)
            : base(editor, relatedCurve, segmentName)
        {
            m_timeSegmentType = type;
            m_precNode = precNode;
            m_succNode = succNode;
            // When a toolbox segment is given, it is adopted and the segment is linked to its
            // nodes at once. Otherwise linking waits for Add, which calls Connect.
            if (toolboxSegment == null)
            {
                CreateToolboxSegment();
            }
            else
            {
                m_toolboxSegment = toolboxSegment;
                Connect();
            }
        }

        /// <summary>
        /// Links the segment into the segment lists of its nodes.
        /// </summary>
        private void Connect()
        {
            // The Contains checks make Connect idempotent, so the constructor and a later Add can
            // both call it without listing the segment twice in a node.
            if (m_precNode != null && !((System.Collections.IList)m_precNode.SucceedingSegments).Contains(this))
            {
                m_precNode.SucceedingSegments.Add(this);
            }
            if (m_succNode != null && !((System.Collections.IList)m_succNode.PrecedingSegments).Contains(this))
            {
                m_succNode.PrecedingSegments.Add(this);
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Type")]
        [Description("Kind of the event segment.")]
        [ReadOnly(true)]
        [PropertyOrder(3)]
        public enumTimeSegmentType TimeSegmentType
        {
            get { return m_timeSegmentType; }
        }

        [Browsable(false)]
        public override enumSegmentType SegmentType
        {
            get { return enumSegmentType.TimeSegment; }
        }

        [Browsable(false)]
        public ITimeSegment ToolboxTimeSegment
        {
            get { return m_toolboxSegment as ITimeSegment; }
        }

        [Category("\u200B\u200B\u200BRelations")]
        [DisplayName("Preceding node")]
        [PropertyOrder(1)]
        public virtual TimeNode PrecedingNode
        {
            get { return m_precNode; }
            set
            {
                m_precNode = value;
                // Only the field and the toolbox ID change here; the old and new nodes' segment
                // lists are not touched. The ID is written only when the toolbox segment is an
                // Isd510Segment.
                if (value != null && m_toolboxSegment is Isd510Segment)
                {
                    (m_toolboxSegment as Isd510Segment).PrecedingNodeId = value.Id;
                }
                dsNeedsUpdate = true;
            }
        }

        [Category("\u200B\u200B\u200BRelations")]
        [DisplayName("Succeeding node")]
        [PropertyOrder(2)]
        public virtual TimeNode SucceedingNode
        {
            get { return m_succNode; }
            set
            {
                m_succNode = value;
                if (value != null && m_toolboxSegment != null)
                {
                    m_toolboxSegment.SucceedingNodeId = value.Id;
                }
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// The container segment both nodes belong to.
        /// </summary>
        [Browsable(false)]
        public ContainerSegment RelatedContainer
        {
            // The container comes from the preceding node alone, so it is null whenever no
            // preceding node is set.
            get { return m_precNode == null ? null : m_precNode.RelatedContainer; }
        }

        /// <summary>
        /// Length of the segment in µs.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Duration")]
        [Description("Duration of the segment in µs.")]
        [PropertyOrder(4)]
        public int Duration
        {
            // The duration lives only in the toolbox segment, and this property reads and writes
            // it there.
            get { return ToolboxTimeSegment.Duration; }
            set
            {
                ToolboxTimeSegment.Duration = value;
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        public virtual double StartVelocity
        {
            // These velocities are the nodes' own speeds. Setting them also changes the value seen
            // by every other segment that shares the node.
            get { return PrecedingNode.Speed; }
            set { PrecedingNode.Speed = value; }
        }

        [Browsable(false)]
        public virtual double EndVelocity
        {
            get { return SucceedingNode.Speed; }
            set { SucceedingNode.Speed = value; }
        }

        protected override void OnNameChanged(string oldName)
        {
            if (RelatedCurve != null && RelatedCurve.CurveData is AdvancedCurveSpecificData)
            {
                AdvancedCurveSpecificData data = (AdvancedCurveSpecificData)RelatedCurve.CurveData;
                // The entry is moved to the new key only if the entry under the old name is this
                // very segment, so another segment that holds that name keeps its entry.
                if (data.TimeSegments.ContainsKey(oldName) && data.TimeSegments[oldName] == this)
                {
                    data.TimeSegments.Remove(oldName);
                    data.TimeSegments.Add(Name, this);
                }
            }
        }

        /// <summary>
        /// Adds the segment to its curve and to the container of its nodes.
        /// </summary>
        public override void Add(bool updateTreeView)
        {
            // The name is replaced first because the curve stores time segments keyed by name.
            // After this, the container check keeps the segment from being listed twice.
            Name = RelatedCurve.GetFreeSegmentName(Name);
            Connect();
            RelatedCurve.AddTimeSegment(Name, this);
            ContainerSegment container = RelatedContainer;
            if (container != null && !container.ContainsTimeSegment(this))
            {
                container.AddTimeSegment(this);
            }
            dsNeedsUpdate = true;
            if (updateTreeView && Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
        }

        public override bool Remove()
        {
            if (RelatedCurve == null)
            {
                throw new NullReferenceException("TimeSegment is not assigned to a curve.");
            }
            // Removal from the curve is keyed by the current Name, which must still match the key
            // used when the segment was added.
            ContainerSegment container = RelatedContainer;
            if (container != null && container.ContainsTimeSegment(this))
            {
                container.RemoveTimeSegment(this);
            }
            RelatedCurve.RemoveTimeSegment(Name);
            if (m_precNode != null)
            {
                m_precNode.SucceedingSegments.Remove(this);
            }
            if (m_succNode != null)
            {
                m_succNode.PrecedingSegments.Remove(this);
            }
            if (Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
            return true;
        }
    }
}
