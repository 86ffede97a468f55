/*
 * Adds a sensor input number and a signal threshold to a constant-speed block, forwarding both to
 * the toolbox block seen as ISensorAlignmentBlock. Unlike the AlignmentBlock setters, these
 * setters write straight through and do not call UpdateData. Both constructors pass everything
 * except the block type to the ConstantSpeedBlock base, then store the type and refresh the name.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel; //For PropertyOrder

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    [Serializable]
    public class SensorAlignmentBlock : ConstantSpeedBlock
    {
        #region public Properties
        [Browsable(false)]
        public ISensorAlignmentBlock ToolboxSensorAlignmentBlock
        {
            get
            {
                // Returns null when the toolbox block is not an ISensorAlignmentBlock, so Input
                // and Threshold then throw NullReferenceException.
                return ToolboxBlock as ISensorAlignmentBlock;
            }
            set
            {
                ToolboxBlock = value;
            }
        }

        #region parameters
        /// <summary>Specifies the first or second input that is used.</summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Input")]
        [Description("Specifies the first or second input that is used.")]
        [Browsable(true)]
        [PropertyOrder(10)]
        public ushort Input
        {
            get
            {
                return ToolboxSensorAlignmentBlock.Input;
            }
            set
            {
                ToolboxSensorAlignmentBlock.Input = value;
            }
        }

        /// <summary>Specifies the threshold for sensor signal. Negative value is used for inverse mark polarity. Only needed for analogue sensors.</summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Threshold")]
        [Description("Specifies the threshold for sensor signal. Negative value is used for inverse mark polarity. Only needed for analogue sensors.")]
        [Browsable(true)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(11)]
        public float Threshold
        {
            get
            {
                return ToolboxSensorAlignmentBlock.Threshold;
            }
            set
            {
                // The value is stored as given; a negative threshold passes through unchanged, and
                // no range check is made on this side.
                ToolboxSensorAlignmentBlock.Threshold = value;
            }
        }
        #endregion
        #endregion


        #region Constructors
        #region Special
        protected SensorAlignmentBlock(CurveEditor2 editor, Curve relatedCurve, enumBlockType blockType, string blockName, ushort blockId) :
            base(editor, relatedCurve, blockName, blockId)
        {
            // The base constructor takes no block type, so m_blockType is set here, before
            // UpdateName, so the name refresh sees the type passed in.
            m_blockType = blockType;

            UpdateName();
        }

        protected SensorAlignmentBlock(CurveEditor2 editor, Curve relatedCurve, enumBlockType blockType, string blockName, ushort blockId, ISensorAlignmentBlock toolboxBlock) :
            base(editor, relatedCurve, blockName, blockId, toolboxBlock)
        {
            m_blockType = blockType;

            UpdateName();
        }
        #endregion
        #endregion
    }
}
