/*
 * Holds a profile as named blocks instead of guide nodes. For that reason the guide node members
 * return nothing, throw, or do nothing. A block ID counter hands out IDs and is raised past IDs
 * already in use. Isd510LabelingCamSpecificData wraps a LabelingCamProfile and mirrors block adds
 * and removes into it. It also converts its blocks on demand into an advanced profile data object
 * for the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Data of a profile made of blocks on the guide axis.
    /// </summary>
    public abstract class LabelingCurveSpecificData : CurveSpecificData
    {
        private readonly SortedList<string, Block> m_blocks = new SortedList<string, Block>();
        /// <summary>
        /// Starts at 0; GetOrCreateBlockId and AddExistingBlockId move it forward.
        /// </summary>
        private ushort m_nextBlockId;

        protected LabelingCurveSpecificData(CurveEditor2 editor, Curve relatedCurve, IsdCurve curve)
            : base(editor, relatedCurve, curve)
        {
        }

        [Browsable(false)]
        public SortedList<string, Block> Blocks
        {
            get { return m_blocks; }
        }

        [Browsable(false)]
        public override IEnumerable<GuideNode> GuideNodeValues
        {
            get { return new GuideNode[0]; }
        }

        public override void AddGuideNode(string nodeName, GuideNode node)
        {
            // Labeling profiles take blocks through AddBlock, not guide nodes.
            throw new NotSupportedException();
        }

        public override void RemoveGuideNode(string nodeName)
        {
        }

        public virtual void AddBlock(string blockName, Block block)
        {
            // A duplicate block name throws ArgumentException.
            m_blocks.Add(blockName, block);
        }

        public virtual void RemoveBlock(string blockName)
        {
            m_blocks.Remove(blockName);
        }

        /// <summary>
        /// The next block ID after the highest one handed out or met.
        /// </summary>
        public ushort GetOrCreateBlockId()
        {
            // Returns the current value, then increments it, so the first call gives 0.
            return m_nextBlockId++;
        }

        public void AddExistingBlockId(ushort blockId)
        {
            // Example: with the counter at 3, ID 7 raises it to 8, while ID 2 leaves it at 3.
            if (blockId >= m_nextBlockId)
            {
                m_nextBlockId = (ushort)(blockId + 1);
            }
        }
    }

    /// <summary>
    /// Data of a labeling CAM profile: its blocks, and the advanced profile built from them.
    /// </summary>
    [Browsable(true)]
    [TypeConverter(typeof(PropertySorter))]
    public class Isd510LabelingCamSpecificData : LabelingCurveSpecificData
    {
        public Isd510LabelingCamSpecificData(CurveEditor2 editor, Curve relatedCurve, LabelingCamProfile camProfile)
            : base(editor, relatedCurve, camProfile)
        {
            // ControlParameters must be set first because FollowingError is built on it.
            ControlParameters = new ControlParameterContainer(camProfile);
            FollowingError = new FollowingErrorContainer(ControlParameters);
            Scaling = new ScalingContainer(camProfile);
        }

        [Browsable(false)]
        public LabelingCamProfile CamProfile
        {
            get { return m_curve as LabelingCamProfile; }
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

        /// <summary>
        /// The blocks converted into one advanced profile, as the chart window edits it.
        /// </summary>
        [Browsable(false)]
        public Isd510AdvancedCamSpecificData AdvancedProfileSpecificData
        {
            get
            {
                // Each read converts the blocks anew and initializes the result, so every read
                // returns a new object.
                Isd510AdvancedCamSpecificData data = CamDataConverter.Convert(Editor, this);
                data.Initialize();
                return data;
            }
        }

        /// <summary>
        /// Wraps the profile's blocks.
        /// </summary>
        public virtual void Initialize()
        {
            foreach (Isd510Block toolboxBlock in CamProfile.BlockList)
            {
                // Every wrapped block gets the next counter value as its ID.
                Block block = new Block(Editor, RelatedCurve, (enumBlockType)toolboxBlock.BlockType, string.Empty, GetOrCreateBlockId(), toolboxBlock);
                string name = block.Name;
                int i = 0;
                // Duplicate names get a numbered suffix: a second "Block" becomes "Block_001", and
                // a third becomes "Block_002".
                while (Blocks.ContainsKey(name))
                {
                    name = string.Format("{0}_{1:D3}", block.Name, ++i);
                }
                block.Name = name;
                // Adds to Blocks directly rather than through AddBlock, because the toolbox block
                // already belongs to the profile's BlockList.
                Blocks.Add(name, block);
                block.UpdateData();
            }
        }

        public override void AddBlock(string blockName, Block block)
        {
            // The base add runs first, so a duplicate name throws before the profile is changed.
            base.AddBlock(blockName, block);
            CamProfile.AddBlock(block.ToolboxBlock);
        }

        public override void RemoveBlock(string blockName)
        {
            Block block;
            // Removes the block from the profile only when the name is known. The base removal
            // then does nothing for an unknown name.
            if (Blocks.TryGetValue(blockName, out block))
            {
                CamProfile.RemoveBlock(block.ToolboxBlock);
            }
            base.RemoveBlock(blockName);
        }

        public override string ToString()
        {
            return "DDS labeling CAM profile";
        }
    }
}
