using System;
using System.ComponentModel;
using System.Windows;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using ProfileTimeNode = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.TimeNode;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// An event node inside a container segment. Its X position is shown on the guide axis; the
    /// toolbox node keeps the time since the container's start, derived from X with the guide
    /// value velocity.
    /// </summary>
    [Serializable]
    public class TimeNode : Node
    {
        private ITimeNode m_toolboxTimeNode;
        private double m_positionX;
        private ContainerSegment m_relatedContainer;
        private readonly TimeSegmentList m_precedingSegments = new TimeSegmentList();
        private readonly TimeSegmentList m_succeedingSegments = new TimeSegmentList();

        public TimeNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, ITimeNode toolboxTimeNode)
            : base(editor, relatedCurve, nodeName)
        {
            m_toolboxTimeNode = toolboxTimeNode;
            if (string.IsNullOrEmpty(nodeName))
            {
                UpdateName();
            }
        }

        public TimeNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, Point point, double speed)
            : base(editor, relatedCurve, nodeName)
        {
            m_toolboxTimeNode = new ProfileTimeNode(relatedCurve.GetOrCreateNodeId(), new ushort[0]);
            m_positionX = point.X;
            PositionY = point.Y;
            Speed = speed;
            if (string.IsNullOrEmpty(nodeName))
            {
                UpdateName();
            }
        }

        [Browsable(false)]
        public ITimeNode ToolboxTimeNode
        {
            get { return m_toolboxTimeNode; }
        }

        [Browsable(false)]
        public override INode ToolboxNode
        {
            get { return m_toolboxTimeNode; }
        }

        [Browsable(false)]
        public override enumNodeType NodeType
        {
            get { return enumNodeType.TimeNode; }
        }

        /// <summary>
        /// The container segment the node belongs to.
        /// </summary>
        [Browsable(false)]
        public ContainerSegment RelatedContainer
        {
            get { return m_relatedContainer; }
        }

        [Browsable(false)]
        public enumStartingNodeState IsStartingNode { get; set; }

        /// <summary>
        /// The event segments that end at this node.
        /// </summary>
        [Browsable(false)]
        public TimeSegmentList PrecedingSegments
        {
            get { return m_precedingSegments; }
        }

        /// <summary>
        /// The event segments that start at this node.
        /// </summary>
        [Browsable(false)]
        public TimeSegmentList SucceedingSegments
        {
            get { return m_succeedingSegments; }
        }

        /// <summary>
        /// The succeeding event segment whose drive-side segment is marked as default; null when
        /// none is.
        /// </summary>
        [Browsable(false)]
        public TimeSegment DefaultSegment
        {
            get
            {
                foreach (TimeSegment segment in m_succeedingSegments)
                {
                    if (segment.ToolboxSegment != null && segment.ToolboxSegment.Default)
                    {
                        return segment;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Position on the guide axis; setting it also sets the node's time, counted from the
        /// container's preceding node at the curve's guide value velocity.
        /// </summary>
        [Browsable(false)]
        public override double PositionX
        {
            get { return m_positionX; }
            set
            {
                m_positionX = value;
                UpdateTime();
                OnPositionChanged();
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Time")]
        [Description("Time of the node after the start of its container segment, in s.")]
        public double Time
        {
            get { return m_toolboxTimeNode.Time; }
        }

        protected override void UpdateName()
        {
            Name = string.Format("[{0}]: Event node", Id);
        }

        protected override void OnPositionChanged()
        {
            if (RelatedCurve == null)
            {
                return;
            }
            foreach (TimeSegment segment in RelatedCurve.TimeSegmentValues)
            {
                if (segment.PrecedingNode == this || segment.SucceedingNode == this)
                {
                    segment.SetDirty();
                }
            }
        }

        protected override void OnNameChanged(string oldName)
        {
            if (RelatedCurve != null && RelatedCurve.CurveData is AdvancedCurveSpecificData)
            {
                AdvancedCurveSpecificData data = (AdvancedCurveSpecificData)RelatedCurve.CurveData;
                if (data.TimeNodes.ContainsKey(oldName) && data.TimeNodes[oldName] == this)
                {
                    data.TimeNodes.Remove(oldName);
                    data.TimeNodes.Add(Name, this);
                }
            }
        }

        /// <summary>
        /// Degrees of guide value per second at the curve's guide value velocity (rpm * 6).
        /// </summary>
        private void UpdateTime()
        {
            if (m_relatedContainer == null || RelatedCurve == null || RelatedCurve.CurveData == null)
            {
                return;
            }
            double degPerSecond = RelatedCurve.EncoderSpeedRpm * 6.0;
            double deltaX = Helper.xValueDifference(m_relatedContainer.PrecedingNode.PositionX, m_positionX);
            m_toolboxTimeNode.Time = degPerSecond > 0 ? deltaX / degPerSecond : 0.0;
        }

        /// <summary>
        /// Joins the node to container and to the container's curve under a free name.
        /// </summary>
        public void Add(ContainerSegment container)
        {
            m_relatedContainer = container;
            RelatedCurve = container.RelatedCurve;
            // A node the curve holds already (read with its profile) keeps its name, time and entry.
            if (RelatedCurve.GetTimeNode(m_toolboxTimeNode) != this)
            {
                Name = RelatedCurve.GetFreeNodeName(Name);
                UpdateTime();
                RelatedCurve.AddTimeNode(Name, this);
            }
            if (!container.ContainsTimeNode(this))
            {
                container.AddTimeNode(this);
            }
            if (Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Removes the node and the time segments connected to it.
        /// </summary>
        public override bool Remove()
        {
            if (RelatedCurve == null)
            {
                throw new NullReferenceException("TimeNode is not assigned to a curve.");
            }
            for (int i = RelatedCurve.TimeSegmentCount - 1; i >= 0; i--)
            {
                TimeSegment segment = RelatedCurve.GetTimeSegmentAt(i);
                if (segment.PrecedingNode == this || segment.SucceedingNode == this)
                {
                    segment.Remove();
                }
            }
            RelatedCurve.RemoveTimeNode(Name);
            if (m_relatedContainer != null && m_relatedContainer.ContainsTimeNode(this))
            {
                m_relatedContainer.RemoveTimeNode(this);
            }
            if (Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
            return true;
        }
    }
}
