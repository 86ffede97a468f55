using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// The placement of a block on the guide axis, kept to move it back (undo).
    /// </summary>
    public class BlockParameters
    {
        public BlockParameters(double startGuideValue, double deltaGuideValue)
        {
            StartGuideValue = startGuideValue;
            DeltaGuideValue = deltaGuideValue;
        }

        public double StartGuideValue { get; private set; }

        public double DeltaGuideValue { get; private set; }
    }

    /// <summary>
    /// A block of a labeling CAM profile: a toolbox block placed on the guide axis (in degrees
    /// here, in revolutions in the toolbox block), whose motion the block builder turns into
    /// advanced CAM data (BlockData). In a labeling window the block's nodes and segments are
    /// drawn in the window's advanced curve: Add and Remove put them there and take them out.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    public class Block : Element
    {
        private string m_name;
        private bool m_nameGiven;
        private ushort m_id;
        private Curve m_relatedCurve;
        protected enumBlockType m_blockType;

        /// <summary>
        /// While false, changed parameters only go to the toolbox block; BlockData is not rebuilt.
        /// </summary>
        protected bool advDataNeedsUpdate = true;

        /// <summary>
        /// A new block of blockType with the toolbox block's default parameters.
        /// </summary>
        public Block(CurveEditor2 editor, Curve relatedCurve, enumBlockType blockType, string blockName, ushort blockId)
            : this(editor, relatedCurve, blockType, blockName, blockId, CreateToolboxBlock(blockType))
        {
        }

        public Block(CurveEditor2 editor, Curve relatedCurve, enumBlockType blockType, string blockName, ushort blockId, IBlock toolboxBlock)
            : base(enumElementType.Block, editor, relatedCurve)
        {
            RelatedCurve = relatedCurve;
            ToolboxBlock = toolboxBlock;
            m_blockType = blockType;
            m_id = blockId;
            m_nameGiven = !string.IsNullOrEmpty(blockName);
            m_name = blockName;
            UpdateName();
        }

        private static IBlock CreateToolboxBlock(enumBlockType blockType)
        {
            switch (blockType)
            {
                case enumBlockType.InitBlock:
                    return new InitBlock();
                case enumBlockType.StandstillBlock:
                    return new StandstillBlock();
                case enumBlockType.RelativePositioningBlock:
                    return new RelativePositioningBlock();
                case enumBlockType.AbsolutePositioningBlock:
                    return new AbsolutePositioningBlock();
                case enumBlockType.ConstantSpeedBlock:
                    return new BusinessLogic.DriveControl.CAMControl.ConstantSpeedBlock();
                case enumBlockType.ConstantGearBlock:
                    return new ConstantGearBlock();
                case enumBlockType.StaticAlignmentBlock:
                    return new StaticAlignmentBlock();
                case enumBlockType.DynamicAlignmentBlock:
                    return new DynamicAlignmentBlock();
                case enumBlockType.MarkAlignmentBlock:
                    return new MarkAlignmentBlock();
                default:
                    return new PatternAlignmentBlock();
            }
        }

        /// <summary>
        /// A block given no name is named after its type and ID, which no other block of the
        /// curve has.
        /// </summary>
        protected void UpdateName()
        {
            if (!m_nameGiven)
            {
                m_name = string.Format("{0}_{1:D3}", m_blockType, m_id);
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [Description("Name of the element.")]
        [PropertyOrder(1)]
        public override string Name
        {
            get { return m_name; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    m_name = value;
                }
            }
        }

        [Browsable(false)]
        public override ushort Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        [Browsable(false)]
        public override Curve RelatedCurve
        {
            get { return m_relatedCurve; }
            protected set { m_relatedCurve = value; }
        }

        [Browsable(false)]
        public IBlock ToolboxBlock { get; protected set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Type")]
        [ReadOnly(true)]
        [PropertyOrder(2)]
        public enumBlockType BlockType
        {
            get { return m_blockType; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Start guide value")]
        [Description("Guide value at which the block starts.")]
        [PropertyOrder(3)]
        public double? StartGuideValue
        {
            get { return ToolboxBlock.StartGuideValue * 360.0; }
            set
            {
                if (value != null)
                {
                    ToolboxBlock.StartGuideValue = value.Value / 360.0;
                    UpdateData();
                }
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Length")]
        [Description("Guide value range the block takes.")]
        [PropertyOrder(4)]
        public double DeltaGuideValue
        {
            get { return ToolboxBlock.DeltaGuideValue * 360.0; }
            set
            {
                ToolboxBlock.DeltaGuideValue = value / 360.0;
                UpdateData();
            }
        }

        [Browsable(false)]
        public double EndGuideValue
        {
            get { return (ToolboxBlock.StartGuideValue + ToolboxBlock.DeltaGuideValue) * 360.0 % 360.0; }
        }

        [Browsable(false)]
        public virtual double StartVel
        {
            get { return 0.0; }
            set { }
        }

        [Browsable(false)]
        public virtual double EndVel
        {
            get { return 0.0; }
            set { }
        }

        /// <summary>
        /// The motion of this block as advanced CAM data.
        /// </summary>
        [Browsable(false)]
        public Isd510AdvancedCamSpecificData BlockData { get; set; }

        [Browsable(false)]
        public Block PrecedingBlock { get; set; }

        [Browsable(false)]
        public Block SucceedingBlock { get; set; }

        /// <summary>
        /// When true, TryUpdateParameters keeps the block's length and only moves its start.
        /// </summary>
        [Browsable(false)]
        public bool FreezeDelta { get; set; }

        [Browsable(false)]
        public SortedList<string, GuideNode> GuideNodes
        {
            get { return BlockData != null ? BlockData.GuideNodes : new SortedList<string, GuideNode>(); }
        }

        [Browsable(false)]
        public SortedList<string, TimeNode> TimeNodes
        {
            get { return BlockData != null ? BlockData.TimeNodes : new SortedList<string, TimeNode>(); }
        }

        [Browsable(false)]
        public SortedList<string, GuideSegment> GuideSegments
        {
            get { return BlockData != null ? BlockData.GuideSegments : new SortedList<string, GuideSegment>(); }
        }

        [Browsable(false)]
        public SortedList<string, TimeSegment> TimeSegments
        {
            get { return BlockData != null ? BlockData.TimeSegments : new SortedList<string, TimeSegment>(); }
        }

        [Browsable(false)]
        public PositionDisplay PositionUnit
        {
            set
            {
                foreach (Segment segment in GuideSegments.Values.Cast<Segment>().Concat(TimeSegments.Values))
                {
                    segment.PositionUnit = value;
                }
            }
        }

        [Browsable(false)]
        public VelocityDisplay VelocityUnit
        {
            set
            {
                foreach (Segment segment in GuideSegments.Values.Cast<Segment>().Concat(TimeSegments.Values))
                {
                    segment.VelocityUnit = value;
                }
            }
        }

        [Browsable(false)]
        public AccelerationDisplay AccelerationUnit
        {
            set
            {
                foreach (Segment segment in GuideSegments.Values.Cast<Segment>().Concat(TimeSegments.Values))
                {
                    segment.AccelerationUnit = value;
                }
            }
        }

        [Browsable(false)]
        public JerkDisplay JerkUnit
        {
            set
            {
                foreach (Segment segment in GuideSegments.Values.Cast<Segment>().Concat(TimeSegments.Values))
                {
                    segment.JerkUnit = value;
                }
            }
        }

        public bool ContainsGuideNode(string name)
        {
            return GuideNodes.Values.Any(n => n.Name == name);
        }

        public bool ContainsTimeNode(string name)
        {
            return TimeNodes.Values.Any(n => n.Name == name);
        }

        public bool ContainsGuideSegment(string name)
        {
            return GuideSegments.Values.Any(seg => seg.Name == name);
        }

        public bool ContainsTimeSegment(string name)
        {
            return TimeSegments.Values.Any(seg => seg.Name == name);
        }

        /// <summary>
        /// True when this block and other share a part of the guide value cycle; blocks that only
        /// touch do not overlap.
        /// </summary>
        public bool OverlapsWith(Block other)
        {
            const double tolerance = 1e-6;
            double toOther = ((other.StartGuideValue.Value - StartGuideValue.Value) % 360.0 + 360.0) % 360.0;
            double fromOther = ((StartGuideValue.Value - other.StartGuideValue.Value) % 360.0 + 360.0) % 360.0;
            return toOther < DeltaGuideValue - tolerance || fromOther < other.DeltaGuideValue - tolerance;
        }

        /// <summary>
        /// Takes the block's start and length from where its guide nodes were moved to (the
        /// first node by ID is the start, the farthest node the end; with FreezeDelta the length
        /// stays) and rebuilds it. Returns false, changing nothing, when the nodes give no valid
        /// block.
        /// </summary>
        public bool TryUpdateParameters()
        {
            if (GuideNodes.Count == 0)
            {
                return false;
            }
            GuideNode startNode = GuideNodes.Values.OrderBy(n => n.Id).First();
            double delta = FreezeDelta ? DeltaGuideValue : GuideNodes.Values.Max(n => n.PositionX) - startNode.PositionX;
            double start = (startNode.PositionX % 360.0 + 360.0) % 360.0;
            BlockParameters old = GetParameters();
            try
            {
                ToolboxBlock.StartGuideValue = start / 360.0;
                ToolboxBlock.DeltaGuideValue = delta / 360.0;
            }
            catch (ArgumentOutOfRangeException)
            {
                ToolboxBlock.StartGuideValue = old.StartGuideValue;
                ToolboxBlock.DeltaGuideValue = old.DeltaGuideValue;
                return false;
            }
            UpdateData();
            return true;
        }

        public BlockParameters GetParameters()
        {
            return new BlockParameters(ToolboxBlock.StartGuideValue, ToolboxBlock.DeltaGuideValue);
        }

        /// <summary>
        /// Moves the block back to the placement stored in parameters.
        /// </summary>
        public void SetParameters(BlockParameters parameters)
        {
            ToolboxBlock.StartGuideValue = parameters.StartGuideValue;
            ToolboxBlock.DeltaGuideValue = parameters.DeltaGuideValue;
            UpdateData();
        }

        /// <summary>
        /// Rebuilds BlockData from the toolbox block; a block drawn in a labeling window's curve
        /// gets its nodes and segments there anew, under free IDs.
        /// </summary>
        public void UpdateData()
        {
            if (RelatedCurve == null || !(RelatedCurve.IsdCurve is LabelingCamProfile))
            {
                return;
            }
            Curve drawnCurve = BlockData != null ? BlockData.RelatedCurve : null;
            if (drawnCurve != null && drawnCurve != RelatedCurve)
            {
                Remove(drawnCurve);
                BlockBuilder builder = BlockBuilder.getInstance(ToolboxBlock.BlockType);
                AdvancedCamProfile drawnProfile = drawnCurve.CurveData.Curve as AdvancedCamProfile;
                builder.setParameters(drawnProfile.GetFreeNodeIds(builder.GetNeededNumberOfNodeIds()),
                    drawnProfile.GetFreeSegmentIds(builder.GetNeededNumberOfSegmentIds(), Global.MinSegmentID), drawnCurve.GetFreeExitId());
                BlockData = new Isd510AdvancedCamSpecificData(Editor, drawnCurve, builder.Convert(ToolboxBlock, (RelatedCurve.IsdCurve as LabelingCamProfile).Type));
                Add(drawnCurve);
                return;
            }
            AdvancedCamProfile profile = BlockBuilder.getInstance(ToolboxBlock.BlockType)
                .Convert(ToolboxBlock, (RelatedCurve.IsdCurve as LabelingCamProfile).Type);
            BlockData = new Isd510AdvancedCamSpecificData(Editor, RelatedCurve, profile);
            BlockData.Initialize();
        }

        /// <summary>
        /// Puts the nodes and segments of BlockData into curve (the advanced curve a labeling
        /// window draws), making them from BlockData's profile first if it has none yet.
        /// </summary>
        public void Add(Curve curve)
        {
            if (BlockData.GuideNodes.Count == 0 && BlockData.TimeNodes.Count == 0)
            {
                BlockData.Initialize();
            }
            foreach (GuideNode node in GuideNodes.Values)
            {
                curve.AddGuideNode(node.Name, node);
            }
            foreach (TimeNode node in TimeNodes.Values)
            {
                curve.AddTimeNode(node.Name, node);
            }
            foreach (GuideSegment segment in GuideSegments.Values.ToList())
            {
                curve.AddGuideSegment(segment.Name, segment);
            }
            foreach (TimeSegment segment in TimeSegments.Values.ToList())
            {
                curve.AddTimeSegment(segment.Name, segment);
            }
        }

        /// <summary>
        /// Takes this block's nodes and segments out of curve again, with the time nodes and
        /// segments its containers put there.
        /// </summary>
        public void Remove(Curve curve)
        {
            foreach (GuideSegment segment in GuideSegments.Values.Where(seg => curve.ContainsGuideSegment(seg)).ToList())
            {
                foreach (TimeSegment inner in curve.TimeSegmentValues.Where(ts => ts.RelatedContainer == segment).ToList())
                {
                    curve.RemoveTimeSegment(inner.Name);
                }
                foreach (TimeNode inner in curve.TimeNodeValues.Where(tn => tn.RelatedContainer == segment).ToList())
                {
                    curve.RemoveTimeNode(inner.Name);
                }
                curve.RemoveGuideSegment(segment.Name);
            }
            foreach (TimeSegment segment in TimeSegments.Values.Where(seg => curve.ContainsTimeSegment(seg)).ToList())
            {
                curve.RemoveTimeSegment(segment.Name);
            }
            foreach (GuideNode node in GuideNodes.Values.Where(n => curve.ContainsGuideNode(n)).ToList())
            {
                curve.RemoveGuideNode(node.Name, true);
            }
            foreach (TimeNode node in TimeNodes.Values.Where(n => curve.ContainsTimeNode(n)).ToList())
            {
                curve.RemoveTimeNode(node.Name);
            }
        }

        public override bool Remove()
        {
            if (RelatedCurve == null)
            {
                throw new NullReferenceException("Block is not assigned to a curve.");
            }
            RelatedCurve.RemoveBlock(Name);
            return true;
        }
    }
}
