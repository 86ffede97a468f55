/*
 * Exposes the start and end velocity and acceleration of an alignment block to the property grid.
 * Each property forwards to the toolbox block held by the base class, seen through
 * IAlignmentBlock. Each setter first writes the new value to that toolbox block, then calls
 * UpdateData when the inherited advDataNeedsUpdate flag is set. RebuildBlockData rebuilds the
 * block's cam data from scratch: it detaches the block from its curve, converts the toolbox block
 * with a BlockBuilder for its type, wraps the result and reattaches the block.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorrevia.Toolbox.Util.ComponentModel; //For PropertyOrder

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    [Serializable]
    public abstract class AlignmentBlock : Block
    {
        #region public Properties
        [Browsable(false)]
        public IAlignmentBlock ToolboxAlignmentBlock
        {
            get
            {
                // The as cast yields null when the stored toolbox block does not implement
                // IAlignmentBlock, and every property below then throws NullReferenceException on
                // access.
                return ToolboxBlock as IAlignmentBlock;
            }
            set
            {
                // No type check is made here; any IAlignmentBlock, including null, goes straight
                // into the base ToolboxBlock.
                ToolboxBlock = value;
            }
        }

        #region start
        /// <summary>Specifies the velocity of the axis at the beginning of this block.</summary>
        [Category("\u200B\u200BStart")]
        [DisplayName("Start velocity")]
        [Description("Specifies the velocity of the axis at the beginning of this block.")]
        [Browsable(true)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(6)]
        public override double StartVel
        {
            get
            {
                return ToolboxAlignmentBlock.StartVel;
            }
            set
            {
                // The value is stored before UpdateData runs, so the update reads the new
                // velocity; when the flag is clear, only the toolbox block changes.
                ToolboxAlignmentBlock.StartVel = value;
                if (advDataNeedsUpdate)
                {
                    UpdateData();
                }
            }
        }
        #endregion

        #region end
        /// <summary>Specifies the velocity of the axis at the end of this block.</summary>
        [Category("\u200BEnd")]
        [DisplayName("End velocity")]
        [Description("Specifies the velocity of the axis at the end of the block.")]
        [Browsable(true)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(7)]
        public override double EndVel
        {
            get
            {
                return ToolboxAlignmentBlock.EndVel;
            }
            set
            {
                ToolboxAlignmentBlock.EndVel = value;
                if (advDataNeedsUpdate)
                {
                    UpdateData();
                }
            }
        }

        /// <summary>Specifies the acceleration of the axis at the beginning of this block.</summary>
        [Category("\u200B\u200BStart")]
        [DisplayName("Start acceleration")]
        [Description("Specifies the acceleration of the axis at the beginning of this block.")]
        [Browsable(true)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(8)]
        public double StartAcc
        {
            get
            {
                return ToolboxAlignmentBlock.StartAcc;
            }
            set
            {
                // The acceleration setters keep the same order as the velocity setters: write to
                // the toolbox block, then update only if the flag asks for it.
                ToolboxAlignmentBlock.StartAcc = value;
                if (advDataNeedsUpdate)
                {
                    UpdateData();
                }
            }
        }

        /// <summary>Specifies the acceleration of the axis at the end of this block.</summary>
        [Category("\u200BEnd")]
        [DisplayName("End acceleration")]
        [Description("Specifies the acceleration of the axis at the end of this block.")]
        [Browsable(true)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(9)]
        public double EndAcc
        {
            get
            {
                return ToolboxAlignmentBlock.EndAcc;
            }
            set
            {
                ToolboxAlignmentBlock.EndAcc = value;
                if (advDataNeedsUpdate)
                {
                    UpdateData();
                }
            }
        }
        #endregion
        #endregion


        #region Constructors
        #region Special
        protected AlignmentBlock(CurveEditor2 editor, Curve relatedCurve, enumBlockType blockType, string blockName, ushort blockId) :
            base(editor, relatedCurve, blockType, blockName, blockId)
        {

        }
        protected AlignmentBlock(CurveEditor2 editor, Curve relatedCurve, enumBlockType blockType, string blockName, ushort blockId, IAlignmentBlock toolboxBlock) :
            base(editor, relatedCurve, blockType, blockName, blockId, toolboxBlock)
        {

        }
        #endregion
        #endregion


        #region internal Methods
        internal void RebuildBlockData()
        {
            // Detaching goes through the current BlockData, because BlockData is replaced below;
            // the same RelatedCurve object is carried into the new data and passed to Add at the
            // end.
            Remove(BlockData.RelatedCurve);
            BlockBuilder builder = BlockBuilder.getInstance(ToolboxBlock.BlockType);

            List<ushort> nodeIds = new List<ushort>();
            List<ushort> segmentIds = new List<ushort>();
            // Ids follow the enumeration order of the GuideNodes and GuideSegments collections; an
            // empty collection yields an empty array rather than null.
            foreach (GuideNode node in GuideNodes.Values)
            {
                nodeIds.Add(node.Id);
            }
            foreach (GuideSegment segment in GuideSegments.Values)
            {
                segmentIds.Add(segment.Id);
            }

            var nodeIdArr = nodeIds.ToArray();
            var segmentIdArr = segmentIds.ToArray();
            // The builder is configured before Convert runs, so the id arrays and the literal 0
            // third argument are in place when the profile is built.
            builder.setParameters(nodeIdArr, segmentIdArr, 0);

            // The curve's data must hold a LabelingCamProfile. Any other type makes the as cast
            // return null, and reading Type throws NullReferenceException after Remove has run but
            // before Add, so the block stays detached from the curve.
            AdvancedCamProfile camProfile = builder.Convert(ToolboxBlock, (RelatedCurve.CurveData.Curve as LabelingCamProfile).Type);
            // A new Isd510AdvancedCamSpecificData replaces the previous data object instead of
            // modifying it.
            BlockData = new Isd510AdvancedCamSpecificData(Editor, BlockData.RelatedCurve, camProfile);
            Add(BlockData.RelatedCurve);
        }
        #endregion
    }
}
