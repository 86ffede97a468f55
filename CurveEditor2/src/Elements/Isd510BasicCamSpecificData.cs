/*
 * Wraps a basic CAM profile for the editor. It holds the data point elements and guide segments,
 * each keyed by name, and the property grid containers built over the profile. Initialize wraps
 * the points the profile already has and registers their IDs. AddGuideNode and RemoveGuideNode
 * keep the element list and the profile in step and maintain FirstNode, whose setter writes
 * through to the profile. ConnectSucceedingGuideNodes discards every guide segment and builds a
 * closed ring of GuidePoly objects over the sorted nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.CurveEditor2.Elements.BasicCam;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Data of a basic CAM profile: data points, joined in master order by the guide polynomials
    /// the editor builds between them (the profile itself holds only the points).
    /// </summary>
    [Browsable(true)]
    [TypeConverter(typeof(PropertySorter))]
    public class Isd510BasicCamSpecificData : CurveSpecificData
    {
        /// <summary>
        /// Keyed by element name, so adding a name twice throws ArgumentException.
        /// </summary>
        private readonly SortedList<string, BasicCamDataPointElement> m_dataPointElements = new SortedList<string, BasicCamDataPointElement>();
        private readonly SortedList<string, GuideSegment> m_guideSegments = new SortedList<string, GuideSegment>();

        public Isd510BasicCamSpecificData(CurveEditor2 editor, Curve relatedCurve, BasicCamProfile camProfile)
            : base(editor, relatedCurve, camProfile)
        {
            // ControlParameters must exist before FollowingError, which is built on it.
            ControlParameters = new ControlParameterContainer(camProfile);
            FollowingError = new FollowingErrorContainer(ControlParameters);
            Scaling = new ScalingContainer(camProfile);
            MasterFactorGroup = new MasterFactorGroupContainer(this, camProfile);
        }

        private BasicCamProfile CamProfile
        {
            get { return m_curve as BasicCamProfile; }
        }

        [Browsable(true)]
        [DisplayName("Control parameters")]
        [Description("Defines the control parameter settings for the CAM profile.")]
        public ControlParameterContainer ControlParameters { get; private set; }

        [Browsable(true)]
        [DisplayName("Following Error")]
        [Description("Defines the following error settings for the CAM profile.")]
        public FollowingErrorContainer FollowingError { get; private set; }

        [Browsable(true)]
        [DisplayName("Scaling")]
        [Description("Defines the scaling settings for the CAM profile.")]
        public ScalingContainer Scaling { get; private set; }

        [Browsable(true)]
        [DisplayName("Master factor group")]
        [Description("Defines the UDU guide value and modulo range of the CAM profile.")]
        public MasterFactorGroupContainer MasterFactorGroup { get; private set; }

        [Browsable(false)]
        public SortedList<string, BasicCamDataPointElement> DataPointElements
        {
            get { return m_dataPointElements; }
        }

        [Browsable(false)]
        public SortedList<string, GuideSegment> GuideSegments
        {
            get { return m_guideSegments; }
        }

        [Browsable(false)]
        public override IEnumerable<GuideNode> GuideNodeValues
        {
            // A lazy view over the live values, so later adds and removes show up when it is
            // enumerated.
            get { return m_dataPointElements.Values.Cast<GuideNode>(); }
        }

        /// <summary>
        /// Wraps the profile's data points; the profile's first node becomes the first node.
        /// </summary>
        public virtual void Initialize()
        {
            // Each point is wrapped under an empty name, and its ID is registered with the
            // profile. FirstNode is set only to the element whose ID matches the profile's first
            // node; if the profile has none, it stays unset.
            foreach (BasicCamDataPoint dataPoint in CamProfile.dataPoints)
            {
                BasicCamDataPointElement element = new BasicCamDataPointElement(Editor, RelatedCurve, string.Empty, dataPoint);
                m_dataPointElements.Add(element.Name, element);
                CamProfile.AddExistingNodeId(dataPoint.Id);
                if (CamProfile.FirstNode != null && CamProfile.FirstNode.Id == dataPoint.Id)
                {
                    FirstNode = element;
                }
            }
        }

        [Browsable(false)]
        public override GuideNode FirstNode
        {
            get { return base.FirstNode; }
            set
            {
                base.FirstNode = value;
                // Writes the wrapped toolbox point back into the profile. A null node, or a
                // toolbox node that is not a BasicCamDataPoint, clears it.
                CamProfile.FirstNode = value == null ? null : value.ToolboxGuideNode as BasicCamDataPoint;
            }
        }

        /// <summary>
        /// Only data points are taken.
        /// </summary>
        public override void AddGuideNode(string nodeName, GuideNode node)
        {
            // Nodes other than data point elements are ignored without error.
            BasicCamDataPointElement element = node as BasicCamDataPointElement;
            if (element == null)
            {
                return;
            }
            // A duplicate name throws here before the profile is changed.
            m_dataPointElements.Add(nodeName, element);
            CamProfile.AddNode(element.ToolboxGuideNode);
            // The first node added to an empty profile becomes its first node.
            if (FirstNode == null)
            {
                FirstNode = element;
            }
        }

        public override void RemoveGuideNode(string nodeName)
        {
            BasicCamDataPointElement element;
            if (m_dataPointElements.TryGetValue(nodeName, out element))
            {
                m_dataPointElements.Remove(nodeName);
                CamProfile.RemoveNode(element.ToolboxGuideNode, null);
                if (FirstNode == element)
                {
                    // When the first node is removed, the first remaining sorted node replaces it,
                    // or null when none remain.
                    FirstNode = m_dataPointElements.Count == 0 ? null : GetSortedGuideNodes()[0];
                }
            }
        }

        /// <summary>
        /// Rebuilds the guide polynomials: one from each data point to the next in master order,
        /// and one from the last back to the first over the end of the turn.
        /// </summary>
        public override void ConnectSucceedingGuideNodes(bool updateTreeView)
        {
            // Iterates over a copy, so Remove calls that change m_guideSegments do not break the
            // enumeration.
            foreach (GuideSegment segment in m_guideSegments.Values.ToList())
            {
                segment.Remove();
            }
            List<GuideNode> sorted = GetSortedGuideNodes();
            if (sorted.Count > 1)
            {
                // Index i + 1 wraps to 0 at the end. With nodes A, B and C this builds SEGMENT_000
                // A→B, SEGMENT_001 B→C and SEGMENT_002 C→A. With zero or one node, no segment is
                // built.
                for (int i = 0; i < sorted.Count; i++)
                {
                    BasicCamDataPointElement prec = (BasicCamDataPointElement)sorted[i];
                    BasicCamDataPointElement succ = (BasicCamDataPointElement)sorted[(i + 1) % sorted.Count];
                    GuidePoly poly = new GuidePoly(Editor, RelatedCurve, string.Format("SEGMENT_{0:D3}", i), prec, succ,
                        (float)prec.Acceleration, (float)succ.Acceleration);
                    // Each segment asks for no tree update, so that the tree is updated once below
                    // instead.
                    poly.Add(false);
                }
            }
            if (updateTreeView && Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
        }

        public override string ToString()
        {
            return "DDS basic CAM profile";
        }
    }
}
