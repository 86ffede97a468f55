using System;
using System.ComponentModel;
using System.Windows;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// A node at a master (guide value) position. The master position is kept in the toolbox
    /// node; the node knows the guide segments that end and start at it.
    /// </summary>
    [Serializable]
    public abstract class GuideNode : Node
    {
        private IGuideNode m_toolboxGuideNode;
        private readonly GuideSegmentList m_precedingSegments = new GuideSegmentList();
        private readonly GuideSegmentList m_succeedingSegments = new GuideSegmentList();
        private GuideSegment m_defaultSegment;
        private string m_actionIdsOverview = string.Empty;

        /// <summary>
        /// Wraps an existing toolbox node; an empty name is replaced by the node's own.
        /// </summary>
        protected GuideNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, IGuideNode toolboxNode)
            : base(editor, relatedCurve, nodeName)
        {
            m_toolboxGuideNode = toolboxNode;
            if (string.IsNullOrEmpty(nodeName))
            {
                UpdateName();
            }
        }

        /// <summary>
        /// Creates a new toolbox node at point (master position X, slave position Y).
        /// </summary>
        protected GuideNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, Point point)
            : base(editor, relatedCurve, nodeName)
        {
            CreateToolboxNode();
            PositionX = point.X;
            PositionY = point.Y;
            if (string.IsNullOrEmpty(nodeName))
            {
                UpdateName();
            }
        }

        protected GuideNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, Point point, double speed)
            : this(editor, relatedCurve, nodeName, point)
        {
            Speed = speed;
        }

        /// <summary>
        /// Creates the toolbox node this element wraps (with a free ID of the curve).
        /// </summary>
        protected abstract void CreateToolboxNode();

        [Browsable(false)]
        public IGuideNode ToolboxGuideNode
        {
            get { return m_toolboxGuideNode; }
            protected set { m_toolboxGuideNode = value; }
        }

        [Browsable(false)]
        public override INode ToolboxNode
        {
            get { return m_toolboxGuideNode; }
        }

        [Browsable(false)]
        public override enumNodeType NodeType
        {
            get { return enumNodeType.GuideNode; }
        }

        /// <summary>
        /// Master position: UDU in UDU profiles, otherwise degrees.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Master position of this node.")]
        public override double PositionX
        {
            get
            {
                if (RelatedCurve != null && RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                {
                    return m_toolboxGuideNode.MasterPosUdu;
                }
                return m_toolboxGuideNode.MasterPosDeg;
            }
            set
            {
                if (RelatedCurve != null && RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                {
                    m_toolboxGuideNode.MasterPosUdu = (int)Math.Round(value);
                }
                else
                {
                    m_toolboxGuideNode.MasterPosDeg = value;
                }
                OnPositionChanged();
            }
        }

        [Browsable(false)]
        public virtual GuideSegmentList PrecedingSegments
        {
            get { return m_precedingSegments; }
        }

        [Browsable(false)]
        public virtual GuideSegmentList SucceedingSegments
        {
            get { return m_succeedingSegments; }
        }

        /// <summary>
        /// The succeeding segment the profile follows when no exit condition selects another.
        /// </summary>
        [Browsable(false)]
        public virtual GuideSegment DefaultSegment
        {
            get { return m_defaultSegment; }
            set
            {
                if (m_defaultSegment != null && m_defaultSegment.ToolboxSegment != null)
                {
                    m_defaultSegment.ToolboxSegment.Default = false;
                }
                m_defaultSegment = value;
                if (value != null && value.ToolboxSegment != null)
                {
                    value.ToolboxSegment.Default = true;
                }
            }
        }

        [Browsable(false)]
        public virtual string ActionIdsOverview
        {
            get { return m_actionIdsOverview; }
            set { m_actionIdsOverview = value ?? string.Empty; }
        }

        /// <summary>
        /// Keeps a slave position inside the UDU range of the curve.
        /// </summary>
        protected double ClampPositionY(double value)
        {
            if (RelatedCurve == null)
            {
                return value;
            }
            return Math.Min(Math.Max(value, RelatedCurve.UduMasterFactor.GMin), RelatedCurve.UduMasterFactor.GMax);
        }

        /// <summary>
        /// True when no other guide node of the curve sits at this master position.
        /// </summary>
        protected virtual bool IsFree()
        {
            foreach (GuideNode node in RelatedCurve.GuideNodeValues)
            {
                if (node != this && node.PositionX.AlmostEquals(PositionX, RelatedCurve.DataValueDiff / 2.0))
                {
                    return false;
                }
            }
            return true;
        }

        protected override void UpdateName()
        {
            Name = string.Format("[{0}]: Guide node", Id);
        }

        protected override void OnPositionChanged()
        {
            foreach (GuideSegment segment in m_precedingSegments)
            {
                segment.SetDirty();
            }
            foreach (GuideSegment segment in m_succeedingSegments)
            {
                segment.SetDirty();
            }
        }

        protected override void OnNameChanged(string oldName)
        {
            if (RelatedCurve != null && RelatedCurve.CurveData is AdvancedCurveSpecificData)
            {
                AdvancedCurveSpecificData data = (AdvancedCurveSpecificData)RelatedCurve.CurveData;
                if (data.GuideNodes.ContainsKey(oldName) && data.GuideNodes[oldName] == this)
                {
                    data.GuideNodes.Remove(oldName);
                    data.GuideNodes.Add(Name, this);
                }
            }
        }

        /// <summary>
        /// Joins the node to curve under a free name.
        /// </summary>
        public void Add(Curve curve)
        {
            RelatedCurve = curve;
            Name = curve.GetFreeNodeName(Name);
            curve.AddGuideNode(Name, this);
            if (Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Removes the node and the segments connected to it from its curve.
        /// </summary>
        public override bool Remove()
        {
            if (RelatedCurve == null)
            {
                throw new NullReferenceException("GuideNode is not assigned to a curve.");
            }
            for (int i = m_precedingSegments.Count - 1; i >= 0; i--)
            {
                m_precedingSegments[i].Remove();
            }
            for (int i = m_succeedingSegments.Count - 1; i >= 0; i--)
            {
                m_succeedingSegments[i].Remove();
            }
            RelatedCurve.RemoveGuideNode(Name, true);
            if (Editor != null)
            {
                StaticManagement.GetManager(Editor).TreeViewNeedsUpdate = true;
            }
            return true;
        }
    }
}
