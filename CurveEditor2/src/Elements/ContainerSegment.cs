/*
 * Wraps a toolbox container segment object so the curve editor can treat a group of time nodes and
 * time segments as one guide segment between two guide nodes. Every add, remove or clear on the
 * editor-side lists is repeated on the toolbox container returned by ToolboxContainerSegment. The
 * first constructor rebuilds the editor objects from an existing toolbox container. The other
 * constructors start an empty container with a new starting time node. When a guide node is
 * swapped, RemoveToRestore detaches the container and its children and AddAndRestore attaches them
 * again. GetShortestPathsFromStart searches the time segments for routes outward from
 * FirstTimeNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Linq;

using Chart2DLib;

using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.Util.ComponentModel;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using CamSegments = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Guide segment whose content is a sub-graph of time nodes connected by time segments, with
    /// one time node marked as the starting node.
    /// </summary>
    [Serializable]
    public class ContainerSegment : GuideSegment
    {
        /// <summary>
        /// Cached starting node. The FirstTimeNode getter fills it lazily from the toolbox
        /// StartingNode id when it is still null.
        /// </summary>
        TimeNode m_firstTimeNode;
        /// <summary>
        /// Editor-side time nodes of this container. They are kept in step with the toolbox
        /// container through AddTimeNode, RemoveTimeNode and ClearTimeNodes.
        /// </summary>
        List<TimeNode> m_timeNodeList;
        List<TimeSegment> m_timeSegmentList;

        /// <summary>
        /// The base ToolboxSegment viewed as IContainerSegment. The 'as' cast yields null when the
        /// base holds no toolbox segment or one of another type, so callers in this class check for
        /// null where that can happen.
        /// </summary>
        [Browsable(false)]
        public IContainerSegment ToolboxContainerSegment
        {
            get => ToolboxSegment as IContainerSegment;
            private set => ToolboxSegment = value;
        }

        #region Methods
        /// <summary>
        /// List&lt;T&gt;.Add does no duplicate check, so adding the same node twice stores it twice
        /// in the local list.
        /// </summary>
        public void AddTimeNode(TimeNode node)
        {
            m_timeNodeList.Add(node);
            ToolboxContainerSegment.AddTimeNode(node.ToolboxTimeNode);
        }
        /// <summary>
        /// List&lt;T&gt;.Remove drops only the first matching entry, and silently does nothing if
        /// the node is absent.
        /// </summary>
        public void RemoveTimeNode(TimeNode node)
        {
            m_timeNodeList.Remove(node);
            ToolboxContainerSegment.RemoveTimeNode(node.ToolboxTimeNode);
        }
        public bool ContainsTimeNode(TimeNode nodeValue)
        {
            return m_timeNodeList.Contains(nodeValue);
        }
        /// <summary>
        /// A null or empty name returns false without scanning. Otherwise the names are compared
        /// with ordinal string equality.
        /// </summary>
        public bool ContainsTimeNode(string nodeName)
        {
            if (String.IsNullOrEmpty(nodeName))
                return false;

            foreach (TimeNode node in m_timeNodeList)
                if (node.Name == nodeName)
                    return true;

            return false;
        }
        public void ClearTimeNodes()
        {
            m_timeNodeList.Clear();
            ToolboxContainerSegment.ClearTimeNodes();
        }

        /// <summary>
        /// Mirrors AddTimeNode for segments: the local list and the toolbox container are updated
        /// together, local list first.
        /// </summary>
        public void AddTimeSegment(TimeSegment segment)
        {
            m_timeSegmentList.Add(segment);
            ToolboxContainerSegment.AddTimeSegment(segment.ToolboxTimeSegment);
        }
        public void RemoveTimeSegment(TimeSegment segment)
        {
            m_timeSegmentList.Remove(segment);
            ToolboxContainerSegment.RemoveTimeSegment(segment.ToolboxTimeSegment);
        }
        public bool ContainsTimeSegment(TimeSegment segmentValue)
        {
            return m_timeSegmentList.Contains(segmentValue);
        }
        /// <summary>
        /// Same lookup rule as ContainsTimeNode(string): a null or empty name returns false,
        /// otherwise the method scans for an exact name match.
        /// </summary>
        public bool ContainsTimeSegment(string segmentName)
        {
            if (String.IsNullOrEmpty(segmentName))
                return false;

            foreach (TimeSegment seg in m_timeSegmentList)
                if (seg.Name == segmentName)
                    return true;

            return false;
        }
        public void ClearTimeSegments()
        {
            m_timeSegmentList.Clear();
            ToolboxContainerSegment.ClearTimeSegments();
        }
        #endregion

        #region CustomProperty
        /// <summary>
        /// A container has no motion profile of its own, so its start position is simply the
        /// preceding guide node's Y position in revolutions.
        /// </summary>
        protected internal override double ResultingStartPosRev
        {
            get { return PrecedingNode.PositionYRev; }
        }

        /// <summary>
        /// Derived from the first time segment in list order (insertion order, not graph order) and
        /// 0 when the list is empty. The setter discards the value.
        /// </summary>
        [Browsable(false)]
        public override double StartVelocity
        {
            get
            {
                if (m_timeSegmentList.Count > 0)
                    return m_timeSegmentList.First().StartVelocity;

                return 0;
            }
            set { }
        }

        /// <summary>
        /// Taken from the last time segment in list order, or 0 when there are none. Assignments
        /// have no effect.
        /// </summary>
        [Browsable(false)]
        public override double EndVelocity
        {
            get
            {
                if (m_timeSegmentList.Count > 0)
                    return m_timeSegmentList.Last().EndVelocity;

                return 0;
            }
            set { }
        }

        #endregion CustomProperty


        /// <summary>
        /// Rebuilds the editor side from an existing toolbox container. Each toolbox time node is
        /// resolved through the curve and linked to this container, and the one whose Id equals
        /// StartingNode becomes FirstTimeNode.
        /// </summary>
        public ContainerSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName,
                                 GuideNode precNode, GuideNode succNode, IContainerSegment toolboxSegment)
                     : base(editor, relatedCurve, enumGuideSegmentType.ContainerSegment,
                            segmentName, precNode, succNode, toolboxSegment)
        {
            m_timeNodeList = new List<TimeNode>();
            m_timeSegmentList = new List<TimeSegment>();

            foreach (ITimeNode tNode in ToolboxContainerSegment.TimeNodes)
            {
                TimeNode node = relatedCurve.GetOrCreateTimeNode(tNode);
                node.Add(this);
                if (node.Id == ToolboxContainerSegment.StartingNode)
                    FirstTimeNode = node;
            }
            // Setzen des TimeNodes mit einem maximalen Y-Wert.
            SucceedingNode.PositionY = TimeNodes.Max(n => n.PositionY);

  
            // Each toolbox time segment is first looked up on the curve. Only for
            // Isd510AdvancedCamProfile curves is a missing one created here. The editor wrapper is
            // chosen by the toolbox runtime type, in the order listed, and gets the name
            // "SEGMENT_000" and the time nodes resolved from the stored node ids.
            foreach (ITimeSegment seg in ToolboxContainerSegment.TimeSegments)
            {
                TimeSegment cSeg = relatedCurve.GetTimeSegment(seg);

                if (cSeg == null && relatedCurve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                {
                    ushort precId = (seg as Isd510EventSegment).PrecedingNodeId;
                    ushort succId = (seg as Isd510EventSegment).SucceedingNodeId;
                    if (seg is CamSegments.TimePoly)
                        cSeg = new TimePoly(editor, relatedCurve, "SEGMENT_000",
                                                    relatedCurve.GetTimeNode(precId), relatedCurve.GetTimeNode(succId),
                                                    seg as ITimePoly);
                    else if (seg is CamSegments.VelocitySegment)
                        cSeg = new VelocitySegment(editor, relatedCurve, "SEGMENT_000",
                                                    relatedCurve.GetTimeNode(precId), relatedCurve.GetTimeNode(succId),
                                                    seg as CamSegments.VelocitySegment);
                    else if (seg is CamSegments.TorqueSegment)
                        cSeg = new TorqueSegment(editor, relatedCurve, "SEGMENT_000",
                                                    relatedCurve.GetTimeNode(precId), relatedCurve.GetTimeNode(succId),
                                                    seg as CamSegments.TorqueSegment);
                    else if (seg is CamSegments.SyncSegment)
                        cSeg = new SyncSegment(editor, relatedCurve, "SEGMENT_000",
                                                    relatedCurve.GetTimeNode(precId), relatedCurve.GetTimeNode(succId),
                                                    seg as CamSegments.SyncSegment);
                    else if (seg is CamSegments.PwmOffSegment)
                        cSeg = new PwmOffSegment(editor, relatedCurve, "SEGMENT_000",
                                                    relatedCurve.GetTimeNode(precId), relatedCurve.GetTimeNode(succId),
                                                    seg as CamSegments.PwmOffSegment);
                    else if (seg is CamSegments.FrictionSegment)
                        cSeg = new FrictionSegment(editor, relatedCurve, "SEGMENT_000",
                                                    relatedCurve.GetTimeNode(precId), relatedCurve.GetTimeNode(succId),
                                                    seg as CamSegments.FrictionSegment);
                }

                // Registers the resolved segment without the tree view update that the
                // guide-segment Add(bool) flag controls.
                cSeg.Add(false);
            }
        }

        /// <summary>
        /// Starts a new container with no toolbox segment passed to the base. The starting time
        /// node is placed at X = 0 and at the preceding guide node's height and speed.
        /// FirstTimeNode is assigned before the lists exist, which works because its setter touches
        /// only the node and the null-guarded toolbox container.
        /// </summary>
        public ContainerSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName,
                                GuideNode precNode, GuideNode succNode, string firstNodeName)
            : base(editor, relatedCurve, enumGuideSegmentType.ContainerSegment, segmentName, precNode, succNode, null)
        {

            FirstTimeNode = new AdvancedCamTimeNode(editor, relatedCurve, firstNodeName, new Point(0, precNode.PositionY), precNode.Speed);
            m_timeNodeList = new List<TimeNode>();
            m_timeSegmentList = new List<TimeSegment>();
        }

        /// <summary>
        /// Names the starting time node after the preceding guide node.
        /// </summary>
        public ContainerSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName,
                                            GuideNode precNode, GuideNode succNode)
            : this(editor, relatedCurve, segmentName, precNode, succNode, precNode.Name)
        {

        }

        /// <summary>
        /// Creates a toolbox container with a fresh segment id from the curve and empty time-node
        /// and time-segment id lists. The succeeding node id is passed before the preceding node
        /// id.
        /// </summary>
        protected override void CreateToolboxSegment()
        {
            var id = RelatedCurve.GetOrCreateSegmentId();
            ToolboxSegment = new EventSegmentContainer(id,
                                    SuccNode.ToolboxNode.Id,
                                    PrecNode.ToolboxNode.Id, Enumerable.Empty<ushort>(), Enumerable.Empty<ushort>());
        }

        /// <summary>
        /// Starting node of the internal time graph. It is the root used by
        /// GetShortestPathsFromStart and the node that Add links to this container.
        /// </summary>
        [Category("​​​Parameters")]
        [Description("Specifies the starting TimeNode of this ContainerSegment.")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public TimeNode FirstTimeNode
        {
            // The getter resolves lazily by matching the toolbox StartingNode id against the
            // stored time nodes. It stays null if no node matches or there is no toolbox
            // container.
            get
            {
                if (m_firstTimeNode == null && ToolboxContainerSegment != null)
                {
                    foreach (TimeNode node in m_timeNodeList)
                        if (node.Id == ToolboxContainerSegment.StartingNode)
                        {
                            m_firstTimeNode = node;
                            break;
                        }
                }

                return m_firstTimeNode;
            }

            // The setter requires a non-null value. The node-id handler is moved from the old node
            // to the new one, so only the current starting node pushes id changes into the toolbox
            // StartingNode.
            private set
            {
                // eventhandler muss entfernt, sowie hinzugefügt werden.
                if (m_firstTimeNode != null)
                {
                    m_firstTimeNode.RaiseChangedNodeIdEvent -= new EventHandler(HandleChangedNodeIdEvent);
                }
                m_firstTimeNode = value;
                m_firstTimeNode.IsStartingNode = enumStartingNodeState.IsStartingNode;
                m_firstTimeNode.RaiseChangedNodeIdEvent += new EventHandler(HandleChangedNodeIdEvent);

                if (ToolboxContainerSegment != null)
                {
                    ToolboxContainerSegment.StartingNode = m_firstTimeNode.Id;
                }
            }
        }

        /// <summary>
        /// Setting true also marks every contained time segment, so their data series are rebuilt
        /// together with the container's. Setting false does not propagate.
        /// </summary>
        protected internal override bool dsNeedsUpdate
        {
            get { return base.dsNeedsUpdate; }
            set
            {
                base.dsNeedsUpdate = value;
                if (value)
                {
                    foreach (TimeSegment segment in TimeSegments)
                        segment.dsNeedsUpdate = true;
                }
            }
        }


        [Category("​​​Parameters")]
        [Browsable(false)]
        public List<TimeSegment> TimeSegments => m_timeSegmentList;

        /// <summary>
        /// A real change of preceding node detaches the container with all its children, rewires
        /// the node and the toolbox id, and re-attaches everything. dsNeedsUpdate is raised even
        /// when the same node is assigned again.
        /// </summary>
        [Category("​​​Relations")]
        [Description("The starting node of this segment.")]
        [DisplayName("Preceding node")]
        [TypeConverter(typeof(ConnectedNodeConverter))]
        [PropertyOrder(1)]
        public override GuideNode PrecedingNode
        {
            set
            {
                if (PrecNode != value)
                {
                    RemoveToRestore();
                    PrecNode = value;
                    (ToolboxSegment as Isd510Segment).PrecedingNodeId = PrecNode.ToolboxNode.Id;
                    AddAndRestore();
                }
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Follows the same detach, rewire and re-attach sequence as PrecedingNode, but for the
        /// succeeding node and the toolbox SucceedingNodeId.
        /// </summary>
        [Category("​​​Relations")]
        [Description("The ending node of this segment.")]
        [DisplayName("Succeeding node")]
        [TypeConverter(typeof(ConnectedNodeConverter))]
        [PropertyOrder(2)]
        public override GuideNode SucceedingNode
        {
            set
            {
                if (SuccNode != value)
                {
                    RemoveToRestore();
                    SuccNode = value;
                    ToolboxSegment.SucceedingNodeId = SucceedingNode.ToolboxNode.Id;
                    AddAndRestore();
                }
                dsNeedsUpdate = true;
            }
        }

        [Category("​​​Parameters")]
        [Browsable(false)]
        public List<TimeNode> TimeNodes
        {
            get { return m_timeNodeList; }
        }

        #region TimeSegment Geometry

        /// <summary>
        /// The container ends at the succeeding guide node's height. The constructors and
        /// AddAndRestore set that height to the highest time node.
        /// </summary>
        [Browsable(false)]
        public override double EndRotorAngle => SucceedingNode.PositionY;

        #endregion

        /// <summary>
        /// Dijkstra search from FirstTimeNode over the time segments. A default segment costs 0 and
        /// any other costs 1, so Cost counts the non-default segments on a route, while CostMs only
        /// sums Duration along the route that was chosen. Example: S to A default (10 ms), S to B
        /// non-default (5 ms), B to A default. A gets Cost 0 via S to A with CostMs 10, and B gets
        /// Cost 1 with CostMs 5.
        /// </summary>
        internal Dictionary<TimeNode, Route> GetShortestPathsFromStart()
        {
            Dictionary<TimeNode, Route> result = new Dictionary<TimeNode, Route>();
            List<TimeNode> processed = new List<TimeNode>();

            foreach (var item in TimeNodes)
            {
                result.Add(item, new Route());
            }

            // Requires FirstTimeNode to be in TimeNodes. Otherwise the dictionary indexer throws
            // KeyNotFoundException.
            result[FirstTimeNode].Cost = 0;
            result[FirstTimeNode].CostMs = 0;

            while (processed.Count != TimeNodes.Count)
            {
                TimeNode nodeToProcess = null;

                foreach (var item in result.OrderBy(s => s.Value.Cost).Select(s => s.Key).ToList())
                {
                    if (!processed.Contains(item))
                    {
                        // Reached when the cheapest unprocessed node is unreachable. Those nodes
                        // keep Cost int.MaxValue and an empty Segments list.
                        if (result[item].Cost == int.MaxValue)
                        {
                            // if this item with lowest cost is infinity that's mean the rest are too -- nothing to do
                            return result;
                        }

                        nodeToProcess = item;
                        break;
                    }
                }

                // Only outgoing segments of the node just picked are relaxed. Each segment's
                // succeeding node must also be in TimeNodes, or the indexer throws.
                foreach (var ts in TimeSegments.Where(ts => ts.PrecedingNode == nodeToProcess))
                {
                    int tentativeCost = ts.Default ? 0 : 1;

                    // The picked node's cost is finite at this point, so adding 0 or 1 cannot
                    // overflow. The strict comparison keeps the first-found route on equal cost.
                    if (result[ts.SucceedingNode].Cost > tentativeCost + result[ts.PrecedingNode].Cost)
                    {
                        // update values
                        result[ts.SucceedingNode].Segments.Clear();
                        // The preceding route's segments are copied rather than shared, so later
                        // updates to one node's route do not alter another's.
                        result[ts.SucceedingNode].Segments.AddRange(result[ts.PrecedingNode].Segments);
                        result[ts.SucceedingNode].Segments.Add(ts);
                        result[ts.SucceedingNode].Cost = tentativeCost + result[ts.PrecedingNode].Cost;
                        result[ts.SucceedingNode].CostMs = ts.Duration + result[ts.PrecedingNode].CostMs;
                    }
                }
                processed.Add(nodeToProcess);
            }
            return result;
        }

        /// <summary>
        /// Result entry of GetShortestPathsFromStart. Segments runs from the starting node to the
        /// target in order, and int.MaxValue in Cost and CostMs means not reached.
        /// </summary>
        internal class Route
        {
            public int Cost { get; set; }
            public List<TimeSegment> Segments { get; }
            public int CostMs { get; set; }

            public Route()
            {
                Cost = int.MaxValue;
                CostMs = int.MaxValue;
                Segments = new List<TimeSegment>();
            }
        }

        #region Add/Remove
        /// <summary>
        /// After the base registration, the starting time node is linked to this container and its
        /// id written to the toolbox. FirstTimeNode must be set by then.
        /// </summary>
        public override void Add(bool updateTreeView)
        {
            base.Add(updateTreeView);


            /*** Neue Aufrufe für die k-route-Zuweisung - 27.01.10 ***/
            FirstTimeNode.Add(this);
            ToolboxContainerSegment.StartingNode = FirstTimeNode.Id;
        }
        /// <summary>
        /// Counterpart of RemoveToRestore. It re-adds the container, then each remembered time node
        /// and segment to the curve and the toolbox. Finally it lifts the succeeding guide node to
        /// the highest time node, e.g. time nodes at Y 10, 40 and 25 give Y 40. Max throws on an
        /// empty node list.
        /// </summary>
        internal void AddAndRestore()
        {
            base.Add(true);

            foreach (TimeNode node in m_timeNodeList)
            {
                node.Add(this);
                ToolboxContainerSegment.AddTimeNode(node.ToolboxTimeNode);
            }

            foreach (TimeSegment seg in m_timeSegmentList)
            {
                seg.Add(true);
                ToolboxContainerSegment.AddTimeSegment(seg.ToolboxTimeSegment);
            }

            // Setzen des TimeNodes mit einem maximalen Y-Wert.
            SuccNode.PositionY = TimeNodes.Max(n => n.PositionY);
        }


        /// <summary>
        /// Removes this container's time segments before its time nodes, then the guide segment and
        /// its links. Both loops run from the last index down, so removals from the curve's
        /// collections during a loop do not shift entries not yet visited. Throws when no curve is
        /// assigned, and otherwise returns true.
        /// </summary>
        public override bool Remove()
        {
            StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            if (RelatedCurve == null)
                throw new NullReferenceException("ContainerSegment is not assigned to a curve.");

            for (int i = RelatedCurve.TimeSegmentCount - 1; i >= 0; --i)
            {
                if (RelatedCurve.GetTimeSegmentAt(i).RelatedContainer == this)
                    RelatedCurve.GetTimeSegmentAt(i).Remove();
            }

            FirstTimeNode.IsStartingNode = enumStartingNodeState.Released;

            for (int i = RelatedCurve.TimeNodeCount - 1; i >= 0; --i)
            {
                TimeNode cNode = RelatedCurve.GetTimeNodeAt(i);
                if (cNode.RelatedContainer == this)
                {
                    cNode.Remove();
                }
            }

            this.RelatedCurve.RemoveGuideSegment(this.Name);

            this.PrecedingNode.SucceedingSegments.Remove(this);
            // If this was the preceding node's default segment, the default passes to its first
            // remaining succeeding segment, or to null when none are left.
            if (this.PrecedingNode.DefaultSegment == this)
            {
                if (this.PrecedingNode.SucceedingSegments.Count == 0)
                {
                    this.PrecedingNode.DefaultSegment = null;
                }
                else
                {
                    this.PrecedingNode.DefaultSegment = this.PrecedingNode.SucceedingSegments[0];
                }
            }
            this.SucceedingNode.PrecedingSegments.Remove(this);

            return true;
        }

        /// <summary>
        /// Collects every curve time node and time segment owned by this container into the local
        /// lists and the toolbox before Remove deletes them from the curve, so AddAndRestore has
        /// something to re-add.
        /// </summary>
        internal void RemoveToRestore()
        {
            StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            foreach (TimeNode node in RelatedCurve.TimeNodeValues)
                if (node.RelatedContainer == this)
                    AddTimeNode(node);

            foreach (TimeSegment seg in RelatedCurve.TimeSegmentValues)
                if (seg.RelatedContainer == this)
                    AddTimeSegment(seg);

            Remove();
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Copies a changed node id into the matching toolbox field. Preceding, succeeding and
        /// starting node are checked in that order, and other senders are ignored.
        /// </summary>
        protected override void HandleChangedNodeIdEvent(object sender, EventArgs a)
        {
            EventSegmentContainer toolboxObj = m_toolboxSegment as EventSegmentContainer;

            Node cNode = (Node)sender;
            if (cNode == PrecedingNode)
            {
                toolboxObj.PrecedingNodeId = PrecedingNode.Id;
            }
            else if (cNode == SucceedingNode)
            {
                toolboxObj.SucceedingNodeId = SucceedingNode.Id;
            }
            else if (cNode == FirstTimeNode)
            {
                toolboxObj.StartingNode = FirstTimeNode.Id;
            }

        }
        #endregion

        #region Drawing
        /// <summary>
        /// Draws the container as a closed rectangle from the preceding to the succeeding guide
        /// node's X, starting at the lower Y. Example: preceding (0,10), succeeding (100,40) gives
        /// (0,10),(0,40),(100,40),(100,10),(0,10),(100,10). The last point retraces the bottom
        /// edge. xDiff and encoderSpeed play no part here.
        /// </summary>
        public override void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
                ds = new DataSeries();

            ds.Clear();
            ds.SeriesName = Name;
            double startPos = PrecedingNode.PositionX;
            double endPos = SucceedingNode.PositionX;

            if (SucceedingNode.PositionY >= PrecedingNode.PositionY)
            {
                // Rechtecke für normalen Motor werden gezoichnet
                ds.AddPoint(new Point(startPos, PrecedingNode.PositionY));
                ds.AddPoint(new Point(startPos, SucceedingNode.PositionY));
                ds.AddPoint(new Point(endPos, SucceedingNode.PositionY));
                ds.AddPoint(new Point(endPos, PrecedingNode.PositionY));
                ds.AddPoint(new Point(startPos, PrecedingNode.PositionY));

                // undsichtbare Linie in die andere Richtung zum eventuellen verschieben des Containers.
                ds.AddPoint(new Point(endPos, PrecedingNode.PositionY));
            }
            else
            {
                // Rechtecke für reversen Motorlauf wird gezeichnet.
                ds.AddPoint(new Point(startPos, SucceedingNode.PositionY));
                ds.AddPoint(new Point(startPos, PrecedingNode.PositionY));
                ds.AddPoint(new Point(endPos, PrecedingNode.PositionY));
                ds.AddPoint(new Point(endPos, SucceedingNode.PositionY));
                ds.AddPoint(new Point(startPos, SucceedingNode.PositionY));

                // undsichtbare Linie in die andere Richtung zum eventuellen verschieben des Containers.
                ds.AddPoint(new Point(endPos, SucceedingNode.PositionY));
            }
        }

        /// <summary>
        /// A container contributes no speed curve of its own. The series is only reset and named,
        /// so an earlier plot of this segment is cleared.
        /// </summary>
        public override void GetSpeedData(ref DataSeries ds, double xDiff, double encoderSpeedRpm)
        {
            if (ds == null)
                ds = new DataSeries();

            ds.Clear();
            ds.SeriesName = Name;
        }
        /// <summary>
        /// Acceleration gets the same treatment: an empty, named series.
        /// </summary>
        public override void GetAccData(ref DataSeries ds, double xDiff, double encoderSpeedRpm)
        {
            if (ds == null)
                ds = new DataSeries();

            ds.Clear();
            ds.SeriesName = Name;
        }
        /// <summary>
        /// Jerk gets the same treatment: an empty, named series.
        /// </summary>
        public override void GetJerkData(ref DataSeries ds, double xDiff, double encoderSpeedRpm)
        {
            if (ds == null)
                ds = new DataSeries();

            ds.Clear();
            ds.SeriesName = Name;
        }

        #endregion Drawing
    }
}
