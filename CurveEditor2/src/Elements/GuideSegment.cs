/*
 * Guide segments join two guide nodes, keep themselves in those nodes' segment lists and keep the
 * toolbox segment's node IDs in step with the nodes. A wrapped toolbox segment is linked to its
 * nodes in the constructor, while a newly created one is linked only by Add, so Add must run once
 * for new segments. The PrecedingNode and SucceedingNode setters move the segment between node
 * lists and node ID event subscriptions. Start and end positions come from revolution properties
 * that subclasses override; the degree and UDU views derive from them, and StartPos and
 * EndRotorAngle pick one by PositionUnit.
 */
using System;
using System.ComponentModel;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// A segment between two guide nodes. A segment loaded from a profile is linked to its nodes
    /// when it is built; a new one when it is added to the curve. Positions are kept in
    /// revolutions (UDU in UDU profiles) and shown in the curve's unit.
    /// </summary>
    [Serializable]
    public abstract class GuideSegment : Segment
    {
        /// <summary>
        /// Fixed at construction and shown read-only in the property grid.
        /// </summary>
        private readonly enumGuideSegmentType m_guideSegmentType;
        private GuideNode m_precNode;
        private GuideNode m_succNode;

        protected GuideSegment(CurveEditor2 editor, Curve relatedCurve, enumGuideSegmentType type, string segmentName,
            GuideNode precNode, GuideNode succNode, ISegment toolboxSegment)
            : base(editor, relatedCurve, segmentName)
        {
            m_guideSegmentType = type;
            m_precNode = precNode;
            m_succNode = succNode;
            // Without a toolbox segment a new one is created and not linked yet; a given one is
            // linked to its nodes at once through Connect.
            if (toolboxSegment == null)
            {
                CreateToolboxSegment();
            }
            else
            {
                m_toolboxSegment = toolboxSegment;
                Connect();
            }
            // Subscribes to node ID changes so HandleChangedNodeIdEvent can keep the toolbox
            // segment's node IDs current.
            if (precNode != null)
            {
                precNode.RaiseChangedNodeIdEvent += HandleChangedNodeIdEvent;
            }
            if (succNode != null)
            {
                succNode.RaiseChangedNodeIdEvent += HandleChangedNodeIdEvent;
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Type")]
        [Description("Kind of the guide segment.")]
        [ReadOnly(true)]
        [PropertyOrder(3)]
        public enumGuideSegmentType GuideSegmentType
        {
            get { return m_guideSegmentType; }
        }

        [Browsable(false)]
        public override enumSegmentType SegmentType
        {
            get { return enumSegmentType.GuideSegment; }
        }

        /// <summary>
        /// Sets the field directly, without the list and event upkeep done by PrecedingNode.
        /// </summary>
        protected GuideNode PrecNode
        {
            get { return m_precNode; }
            set { m_precNode = value; }
        }

        protected GuideNode SuccNode
        {
            get { return m_succNode; }
            set { m_succNode = value; }
        }

        [Category("\u200B\u200B\u200BRelations")]
        [DisplayName("Preceding node")]
        [Description("The starting node of this segment.")]
        [PropertyOrder(1)]
        public virtual GuideNode PrecedingNode
        {
            get { return m_precNode; }
            set
            {
                // Only on a real change: leaves the old node's SucceedingSegments and event, then
                // joins the new node's. Assigning the same node only marks the series dirty.
                if (m_precNode != value)
                {
                    if (m_precNode != null)
                    {
                        m_precNode.SucceedingSegments.Remove(this);
                        m_precNode.RaiseChangedNodeIdEvent -= HandleChangedNodeIdEvent;
                    }
                    m_precNode = value;
                    if (value != null)
                    {
                        value.SucceedingSegments.Add(this);
                        value.RaiseChangedNodeIdEvent += HandleChangedNodeIdEvent;
                        // Only an Isd510Segment carries a preceding node ID here; the succeeding
                        // ID is written on any toolbox segment.
                        if (m_toolboxSegment is Isd510Segment)
                        {
                            (m_toolboxSegment as Isd510Segment).PrecedingNodeId = value.ToolboxNode.Id;
                        }
                    }
                }
                dsNeedsUpdate = true;
            }
        }

        [Category("\u200B\u200B\u200BRelations")]
        [DisplayName("Succeeding node")]
        [Description("The ending node of this segment.")]
        [PropertyOrder(2)]
        public virtual GuideNode SucceedingNode
        {
            get { return m_succNode; }
            set
            {
                // Mirror of PrecedingNode, working on the nodes' PrecedingSegments lists.
                if (m_succNode != value)
                {
                    if (m_succNode != null)
                    {
                        m_succNode.PrecedingSegments.Remove(this);
                        m_succNode.RaiseChangedNodeIdEvent -= HandleChangedNodeIdEvent;
                    }
                    m_succNode = value;
                    if (value != null)
                    {
                        value.PrecedingSegments.Add(this);
                        value.RaiseChangedNodeIdEvent += HandleChangedNodeIdEvent;
                        if (m_toolboxSegment != null)
                        {
                            m_toolboxSegment.SucceedingNodeId = value.ToolboxNode.Id;
                        }
                    }
                }
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Start position given in the segment, in revolutions; null when the segment starts where
        /// the preceding node is.
        /// </summary>
        protected virtual double? StartPosRev
        {
            // The base has no start position of its own and ignores writes, so
            // ResultingStartPosRev falls back to the preceding node.
            get { return null; }
            set { }
        }

        [Browsable(false)]
        public double? StartPosDeg
        {
            // Lifted arithmetic keeps null as null; otherwise 0.25 rev gives 90°.
            get { return StartPosRev * 360.0; }
            set { StartPosRev = value / 360.0; }
        }

        [Browsable(false)]
        protected internal virtual int? StartPosUdu
        {
            get
            {
                double? deg = StartPosDeg;
                // UDU is derived from degrees through Helper; a missing start stays null.
                return deg == null ? (int?)null : Helper.ConvertDegToUdu(deg.Value);
            }
            set { StartPosDeg = value == null ? (double?)null : Helper.ConvertUduToDeg(value.Value); }
        }

        /// <summary>
        /// Start position in the curve's position unit; null when not given.
        /// </summary>
        [Category("\u200B\u200BStart")]
        [DisplayName("Start position")]
        [Description("Rotor angle at the start of the segment. Leave blank to start at the preceding node's position.")]
        [PropertyOrder(5)]
        public double? StartPos
        {
            get
            {
                // rev and udu are mapped explicitly; every other unit is treated as degrees.
                switch (PositionUnit)
                {
                    case PositionDisplay.rev:
                        return StartPosRev;
                    case PositionDisplay.udu:
                        return StartPosUdu;
                    default:
                        return StartPosDeg;
                }
            }
            set
            {
                switch (PositionUnit)
                {
                    case PositionDisplay.rev:
                        StartPosRev = value;
                        break;
                    case PositionDisplay.udu:
                        // UDU input is rounded to an integer, e.g. 1234.6 becomes 1235.
                        StartPosUdu = value == null ? (int?)null : (int)Math.Round(value.Value);
                        break;
                    default:
                        StartPosDeg = value;
                        break;
                }
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// The position the segment starts at: its own start position or the preceding node's.
        /// </summary>
        protected internal virtual double ResultingStartPosRev
        {
            get
            {
                // The fallback reads PrecedingNode, so a segment without its own start needs a
                // preceding node here.
                double? start = StartPosRev;
                return start ?? PrecedingNode.PositionYRev;
            }
        }

        [Browsable(false)]
        public double ResultingStartPosDeg
        {
            get { return ResultingStartPosRev * 360.0; }
        }

        [Browsable(false)]
        public int ResultingStartPosUdu
        {
            get
            {
                // Uses the segment's start converted to UDU, otherwise the preceding node's UDU
                // position.
                int? start = StartPosUdu;
                return start ?? PrecedingNode.PositionYUdu;
            }
        }

        [Browsable(false)]
        protected virtual double EndRotorAngleRev
        {
            // By default the end is the succeeding node's position and writes are ignored, so
            // EndRotorAngle setters change nothing unless a subclass overrides this.
            get { return SucceedingNode.PositionYRev; }
            set { }
        }

        [Browsable(false)]
        public double EndRotorAngleDeg
        {
            get { return EndRotorAngleRev * 360.0; }
            set { EndRotorAngleRev = value / 360.0; }
        }

        [Browsable(false)]
        public virtual int EndRotorAngleUdu
        {
            // Recomputed from degrees on each read: 0.5 rev gives 180°, then Helper converts to
            // UDU.
            get { return Helper.ConvertDegToUdu(EndRotorAngleDeg); }
            set { EndRotorAngleDeg = Helper.ConvertUduToDeg(value); }
        }

        /// <summary>
        /// Position at the end of the segment in the curve's position unit.
        /// </summary>
        [Browsable(false)]
        public override double EndRotorAngle
        {
            get
            {
                switch (PositionUnit)
                {
                    case PositionDisplay.rev:
                        return EndRotorAngleRev;
                    case PositionDisplay.udu:
                        return EndRotorAngleUdu;
                    default:
                        return EndRotorAngleDeg;
                }
            }
            set
            {
                switch (PositionUnit)
                {
                    case PositionDisplay.rev:
                        EndRotorAngleRev = value;
                        break;
                    case PositionDisplay.udu:
                        // The UDU value is rounded before it goes to the integer property.
                        EndRotorAngleUdu = (int)Math.Round(value);
                        break;
                    default:
                        EndRotorAngleDeg = value;
                        break;
                }
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        public abstract double StartVelocity { get; set; }

        [Browsable(false)]
        public abstract double EndVelocity { get; set; }

        protected override void OnNameChanged(string oldName)
        {
            if (RelatedCurve == null)
            {
                return;
            }
            // The curve data type decides which list holds the segments; any other type leaves
            // list null and nothing is renamed.
            System.Collections.Generic.SortedList<string, GuideSegment> list = null;
            if (RelatedCurve.CurveData is AdvancedCurveSpecificData)
            {
                list = (RelatedCurve.CurveData as AdvancedCurveSpecificData).GuideSegments;
            }
            else if (RelatedCurve.CurveData is Isd510BasicCamSpecificData)
            {
                list = (RelatedCurve.CurveData as Isd510BasicCamSpecificData).GuideSegments;
            }
            // The entry is re-keyed only when the old name maps to this very segment.
            if (list != null && list.ContainsKey(oldName) && list[oldName] == this)
            {
                list.Remove(oldName);
                list.Add(Name, this);
            }
        }

        /// <summary>
        /// Updates the node IDs the toolbox segment refers to.
        /// </summary>
        protected override void HandleChangedNodeIdEvent(object sender, EventArgs a)
        {
            // The sender is matched by reference; when one node is both preceding and succeeding,
            // only the first branch runs.
            if (sender == PrecedingNode && m_toolboxSegment is Isd510Segment)
            {
                (m_toolboxSegment as Isd510Segment).PrecedingNodeId = PrecedingNode.Id;
            }
            else if (sender == SucceedingNode && m_toolboxSegment != null)
            {
                m_toolboxSegment.SucceedingNodeId = SucceedingNode.Id;
            }
        }

        /// <summary>
        /// Links the segment into the segment lists of its nodes; the first succeeding segment of
        /// a node becomes its default.
        /// </summary>
        private void Connect()
        {
            if (m_precNode != null)
            {
                m_precNode.SucceedingSegments.Add(this);
                // The segment becomes the default when the node has none yet or when its own
                // Default flag is already set; DefaultSegment also sets the toolbox Default flags.
                if (m_precNode.DefaultSegment == null || Default)
                {
                    m_precNode.DefaultSegment = this;
                }
            }
            if (m_succNode != null)
            {
                m_succNode.PrecedingSegments.Add(this);
            }
        }

        /// <summary>
        /// Adds the segment to its curve under a free name and links it to its nodes.
        /// </summary>
        public override void Add(bool updateTreeView)
        {
            // A unique name is chosen before registering, since the curve's segment list is keyed
            // by name.
            Name = RelatedCurve.GetFreeSegmentName(Name);
            Connect();
            RelatedCurve.AddGuideSegment(Name, this);
            dsNeedsUpdate = true;
            // The succeeding node sits where its (first) preceding segment ends.
            if (m_succNode != null)
            {
                // After Connect the list holds at least this segment, so index 0 exists; with
                // several incoming segments the first one linked decides.
                m_succNode.SetPositionYFromSegment(m_succNode.PrecedingSegments[0].EndRotorAngle);
            }
            if (updateTreeView && Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Removes the segment from its curve and from its nodes.
        /// </summary>
        public override bool Remove()
        {
            if (RelatedCurve == null)
            {
                throw new NullReferenceException("GuideSegment is not assigned to a curve.");
            }
            // The curve entry is removed first, by the current name.
            RelatedCurve.RemoveGuideSegment(Name);
            if (PrecedingNode != null)
            {
                PrecedingNode.SucceedingSegments.Remove(this);
                if (PrecedingNode.DefaultSegment == this)
                {
                    // The first remaining succeeding segment, or null, takes over; the
                    // DefaultSegment setter clears this segment's toolbox Default flag and sets
                    // the successor's.
                    PrecedingNode.DefaultSegment = PrecedingNode.SucceedingSegments.Count == 0
                        ? null : PrecedingNode.SucceedingSegments[0];
                }
            }
            if (SucceedingNode != null)
            {
                SucceedingNode.PrecedingSegments.Remove(this);
            }
            if (Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
            return true;
        }
    }
}
