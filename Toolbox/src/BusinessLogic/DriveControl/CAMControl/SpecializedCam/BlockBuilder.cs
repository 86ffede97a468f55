/*
 * Abstract base for converters that turn one motion block into cam profile nodes and segments.
 * getInstance picks the concrete builder for a block type, and setParameters then supplies copies
 * of the node and segment ids. Convert checks those counts and adds its nodes and segments to the
 * profile field. That profile is created once per builder instance, so repeated successful Convert
 * calls on one instance accumulate into the same profile.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    public abstract class BlockBuilder
    {
        /// <summary>
        /// Empty list passed to every node and segment the builders create; each GuideNode made by
        /// AddNode keeps its own copy.
        /// </summary>
        protected List<UInt16> actions = new List<UInt16>();
        protected AdvancedCamProfile profile = new AdvancedCamProfile("", IsdCurveSubType.Standard);
        protected bool signal;
        protected IBlock block;

        public abstract AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type);

        public UInt16[] NodeIds { get; set; }
        public UInt16[] SegmentIds { get; set; }
        public UInt16 ExitId { get; set; }

        /// <summary>
        /// Two nodes and one segment unless overridden; Convert compares the id array lengths with
        /// these counts.
        /// </summary>
        public virtual UInt16 GetNeededNumberOfNodeIds()
        {
            return 2;
        }

        public virtual UInt16 GetNeededNumberOfSegmentIds()
        {
            return 1;
        }

        public static BlockBuilder getInstance(Isd510BlockType blockType)
        {
            switch (blockType)
            {
                case Isd510BlockType.InitBlock:
                    return new InitBlockBuilder();
                case Isd510BlockType.StandstillBlock:
                    return new StandstillBlockBuilder();
                case Isd510BlockType.RelativePositioningBlock:
                    return new RelativePositioningBuilder();
                case Isd510BlockType.AbsolutePositioningBlock:
                    return new AbsolutePositioningBuilder();
                case Isd510BlockType.ConstantSpeedBlock:
                    return new ConstantSpeedBuilder();
                case Isd510BlockType.ConstantGearBlock:
                    return new ConstantGearBuilder();
                case Isd510BlockType.StaticAlignmentBlock:
                    return new StaticAlignmentBuilder();
                case Isd510BlockType.DynamicAlignmentBlock:
                    return new DynamicAlignmentBuilder();
                case Isd510BlockType.MarkAlignmentBlock:
                    return new MarkAlignmentBuilder();
                case Isd510BlockType.PatternAlignmentBlock:
                    return new PatternAlignmentBuilder();

            }
            // Returns null for any other block type, so callers must check the result before
            // calling setParameters.
            return null;
        }

        public void setParameters(UInt16[] nodeIds, UInt16[] segmentIds, UInt16 exitId)
        {
            // Copies both arrays, so later changes to the caller's arrays do not reach the
            // builder; a null array throws here.
            this.NodeIds = new UInt16[nodeIds.Length];
            Array.Copy(nodeIds, this.NodeIds, nodeIds.Length);
            this.SegmentIds = new UInt16[segmentIds.Length];
            Array.Copy(segmentIds, this.SegmentIds, segmentIds.Length);
            ExitId = exitId;
        }

        protected void AddNode(UInt16 nodeId, double masterPos)
        {
            // masterPos is in revolutions and is stored as degrees through MasterPosRev, so 0.25
            // becomes 90.
            GuideNode node = new GuideNode(nodeId, actions);
            node.MasterPosRev = masterPos;
            node.Signal = signal;
            profile.AddNode(node);
        }

    }
}
