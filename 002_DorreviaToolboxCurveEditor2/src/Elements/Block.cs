using System;
using System.ComponentModel;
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
    /// A block of a labeling CAM profile: a toolbox block placed on the guide axis, whose motion
    /// the block builder turns into advanced CAM data (BlockData) for drawing.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    public class Block : Element
    {
        private string m_name;
        private ushort m_id;
        private Curve m_relatedCurve;

        public Block(CurveEditor2 editor, Curve relatedCurve, string blockName, Isd510Block toolboxBlock)
            : base(enumElementType.Block, editor, relatedCurve)
        {
            ToolboxBlock = toolboxBlock;
            m_name = string.IsNullOrEmpty(blockName) ? ((enumBlockType)toolboxBlock.BlockType).ToString() : blockName;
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
            get { return (enumBlockType)ToolboxBlock.BlockType; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Start guide value")]
        [Description("Guide value at which the block starts.")]
        [PropertyOrder(3)]
        public double? StartGuideValue
        {
            get { return ToolboxBlock.StartGuideValue; }
            set
            {
                if (value != null)
                {
                    ToolboxBlock.StartGuideValue = value.Value;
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
            get { return ToolboxBlock.DeltaGuideValue; }
            set
            {
                ToolboxBlock.DeltaGuideValue = value;
                UpdateData();
            }
        }

        [Browsable(false)]
        public double EndGuideValue
        {
            get { return (ToolboxBlock.StartGuideValue + ToolboxBlock.DeltaGuideValue) % 360.0; }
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
        /// Rebuilds BlockData from the toolbox block.
        /// </summary>
        public void UpdateData()
        {
            if (RelatedCurve == null || !(RelatedCurve.IsdCurve is LabelingCamProfile))
            {
                return;
            }
            AdvancedCamProfile profile = BlockBuilder.getInstance(ToolboxBlock.BlockType)
                .Convert(ToolboxBlock, (RelatedCurve.IsdCurve as LabelingCamProfile).Type);
            BlockData = new Isd510AdvancedCamSpecificData(Editor, RelatedCurve, profile);
            BlockData.Initialize();
        }

        /// <summary>
        /// Adds the block to curve under a free name.
        /// </summary>
        public void Add(Curve curve)
        {
            RelatedCurve = curve;
            Name = curve.GetFreeBlockName(Name);
            Id = curve.GetOrCreateBlockId();
            curve.AddBlock(Name, this);
            UpdateData();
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
