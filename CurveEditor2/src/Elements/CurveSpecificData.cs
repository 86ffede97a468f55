/*
 * Keeps the editor, the related editor Curve and the wrapped toolbox curve behind one profile
 * body. Derived classes supply the guide node collection and how nodes are added and removed.
 * LastNode and the sorted node list are computed fresh on each call by ordering the nodes by
 * master position. AdvancedCurveSpecificData keeps nodes and segments in name-keyed sorted lists,
 * and each add or remove also updates the toolbox curve. Editor lists and toolbox curve stay in
 * step only if changes go through these methods. Segment names are kept unique across guide and
 * time segments together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// The editor side of one profile body: the wrapped toolbox curve, its display settings and
    /// its guide nodes. The derived classes hold the elements of their profile type.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public abstract class CurveSpecificData
    {
        protected IsdCurve m_curve;
        private GuideNode m_firstNode;

        protected CurveSpecificData(CurveEditor2 editor, Curve relatedCurve, IsdCurve curve)
        {
            Editor = editor;
            RelatedCurve = relatedCurve;
            m_curve = curve;
            // Only cam profiles get a display container here. Other curves leave Display null
            // unless a derived class sets it through the protected setter.
            if (curve is CamProfile)
            {
                Display = new CamDisplayContainer(curve as CamProfile);
            }
        }

        [Browsable(false)]
        public CurveEditor2 Editor { get; private set; }

        [Browsable(false)]
        public Curve RelatedCurve { get; set; }

        /// <summary>
        /// The toolbox curve this data wraps.
        /// </summary>
        [Browsable(false)]
        public IsdCurve Curve
        {
            get { return m_curve; }
        }

        [Browsable(false)]
        public string Name
        {
            get { return m_curve.Name; }
        }

        [Browsable(true)]
        [DisplayName("Display")]
        [Description("Settings used to display the CAM profile.")]
        [PropertyOrder(100)]
        public DisplayContainer Display { get; protected set; }

        /// <summary>
        /// The node the profile starts with. Setting it calls OnSetFirstNode with the last and
        /// first node before the change.
        /// </summary>
        [Browsable(false)]
        public virtual GuideNode FirstNode
        {
            get { return m_firstNode; }
            set
            {
                // LastNode is virtual, so both old values are read before the assignment;
                // OnSetFirstNode always receives the state from before the change.
                GuideNode previousLastNode = LastNode;
                GuideNode previousFirstNode = m_firstNode;
                m_firstNode = value;
                OnSetFirstNode(previousLastNode, previousFirstNode);
            }
        }

        [Browsable(false)]
        public virtual GuideNode LastNode
        {
            get
            {
                List<GuideNode> sorted = GetSortedGuideNodes();
                // Null when there are no guide nodes. Otherwise it is the node with the largest
                // PositionX.
                return sorted.Count == 0 ? null : sorted[sorted.Count - 1];
            }
        }

        [Browsable(false)]
        public abstract IEnumerable<GuideNode> GuideNodeValues { get; }

        protected virtual void OnSetFirstNode(GuideNode previousLastNode, GuideNode previousFirstNode)
        {
        }

        public abstract void AddGuideNode(string nodeName, GuideNode node);

        public abstract void RemoveGuideNode(string nodeName);

        /// <summary>
        /// The guide nodes ordered by their master position.
        /// </summary>
        public List<GuideNode> GetSortedGuideNodes()
        {
            // OrderBy is stable, so nodes with equal PositionX keep the order of GuideNodeValues,
            // which for advanced profiles is name order.
            return GuideNodeValues.OrderBy(n => n.PositionX).ToList();
        }

        /// <summary>
        /// Brings the nodes in line with the segments between them; what that means depends on
        /// the profile type. updateTreeView asks for the project tree to be rebuilt.
        /// </summary>
        public virtual void ConnectSucceedingGuideNodes(bool updateTreeView)
        {
            foreach (GuideNode node in GuideNodeValues)
            {
                // A node with no preceding segment keeps its Y position. Otherwise it takes the
                // end rotor angle of its first preceding segment; for example, a segment ending at
                // 90 sets the node's Y from 90.
                if (node.PrecedingSegments.Count > 0)
                {
                    node.SetPositionYFromSegment(node.PrecedingSegments[0].EndRotorAngle);
                }
            }
            if (updateTreeView && Editor != null)
            {
                // This only raises a flag on the editor's manager; the tree is rebuilt elsewhere.
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Display settings of a cam profile.
    /// </summary>
    public sealed class CamDisplayContainer : DisplayContainer
    {
        public CamDisplayContainer(CamProfile profile) : base(profile)
        {
        }
    }

    /// <summary>
    /// Data of a profile made of guide nodes, time (event) nodes and the segments between them.
    /// </summary>
    public abstract class AdvancedCurveSpecificData : CurveSpecificData
    {
        /// <summary>
        /// Keys are element names. SortedList.Add throws on a duplicate key, and the editor list is
        /// always updated before the toolbox curve, so a duplicate name throws before the toolbox
        /// curve is touched.
        /// </summary>
        protected SortedList<string, GuideNode> m_guideNodes = new SortedList<string, GuideNode>();
        protected SortedList<string, TimeNode> m_timeNodes = new SortedList<string, TimeNode>();
        protected SortedList<string, GuideSegment> m_guideSegments = new SortedList<string, GuideSegment>();
        protected SortedList<string, TimeSegment> m_timeSegments = new SortedList<string, TimeSegment>();

        protected AdvancedCurveSpecificData(CurveEditor2 editor, Curve relatedCurve, IsdCurve curve)
            : base(editor, relatedCurve, curve)
        {
        }

        [Browsable(false)]
        public SortedList<string, GuideNode> GuideNodes
        {
            get { return m_guideNodes; }
        }

        [Browsable(false)]
        public SortedList<string, TimeNode> TimeNodes
        {
            get { return m_timeNodes; }
        }

        [Browsable(false)]
        public SortedList<string, GuideSegment> GuideSegments
        {
            get { return m_guideSegments; }
        }

        [Browsable(false)]
        public SortedList<string, TimeSegment> TimeSegments
        {
            get { return m_timeSegments; }
        }

        [Browsable(false)]
        public override IEnumerable<GuideNode> GuideNodeValues
        {
            get { return m_guideNodes.Values; }
        }

        public override void AddGuideNode(string nodeName, GuideNode node)
        {
            m_guideNodes.Add(nodeName, node);
            m_curve.AddNode(node.ToolboxNode);
        }

        public override void RemoveGuideNode(string nodeName)
        {
            GuideNode node;
            // An unknown name is ignored.
            if (m_guideNodes.TryGetValue(nodeName, out node))
            {
                m_guideNodes.Remove(nodeName);
                m_curve.RemoveNode(node.ToolboxNode, null);
                if (FirstNode == node)
                {
                    // Clearing goes through the FirstNode setter, so OnSetFirstNode still runs
                    // when the first node is removed.
                    FirstNode = null;
                }
            }
        }

        public void AddEventNode(string nodeName, TimeNode node)
        {
            m_timeNodes.Add(nodeName, node);
            m_curve.AddNode(node.ToolboxNode);
        }

        public void RemoveEventNode(string nodeName)
        {
            TimeNode node;
            if (m_timeNodes.TryGetValue(nodeName, out node))
            {
                m_timeNodes.Remove(nodeName);
                m_curve.RemoveNode(node.ToolboxNode, null);
            }
        }

        /// <summary>
        /// Adds segment under segmentName, renumbered while another segment holds that name (the
        /// curve leaves names of advanced profiles as given); the segment takes the key as name.
        /// </summary>
        public void AddGuideSegment(string segmentName, GuideSegment segment)
        {
            // The possibly renamed key is written back to the segment, so its name always matches
            // its key.
            segmentName = FreeSegmentKey(segmentName);
            segment.Name = segmentName;
            m_guideSegments.Add(segmentName, segment);
            m_curve.AddSegment(segment.ToolboxSegment);
        }

        public void RemoveGuideSegment(string segmentName)
        {
            GuideSegment segment;
            if (m_guideSegments.TryGetValue(segmentName, out segment))
            {
                m_guideSegments.Remove(segmentName);
                m_curve.RemoveSegment(segment.ToolboxSegment, null);
            }
        }

        public void AddTimeSegment(string segmentName, TimeSegment segment)
        {
            segmentName = FreeSegmentKey(segmentName);
            segment.Name = segmentName;
            m_timeSegments.Add(segmentName, segment);
            m_curve.AddSegment(segment.ToolboxSegment);
        }

        private string FreeSegmentKey(string segmentName)
        {
            // Both lists are checked, so a guide segment and a time segment never share a name.
            // Helper.Rename is repeated until the name is free in both.
            while (m_guideSegments.ContainsKey(segmentName) || m_timeSegments.ContainsKey(segmentName))
            {
                Helper.Rename(ref segmentName);
            }
            return segmentName;
        }

        public void RemoveTimeSegment(string segmentName)
        {
            TimeSegment segment;
            if (m_timeSegments.TryGetValue(segmentName, out segment))
            {
                m_timeSegments.Remove(segmentName);
                m_curve.RemoveSegment(segment.ToolboxSegment, null);
            }
        }
    }
}
