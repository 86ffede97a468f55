/*
 * Turns an init block into two guide nodes joined by one return segment. The segment takes the
 * block's partition, its revolution count, and its end plate angle as the offset.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    public sealed class InitBlockBuilder : BlockBuilder
    {

        #region Overrides of BlockBuilder

        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
            // A wrong block type, or id counts other than two nodes and one segment, returns a new
            // empty profile.
            if (block.BlockType != Isd510BlockType.InitBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() ||
                SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds())
            {
                return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            }
            AddNode(NodeIds[0], block.StartGuideValue);
            AddNode(NodeIds[1], block.StartGuideValue + block.DeltaGuideValue);
            ReturnSegment segment = new ReturnSegment(SegmentIds[0], NodeIds[1], NodeIds[0], actions, actions);
            InitBlock initBlock = block as InitBlock;
            segment.Partition = initBlock.Partition;
            segment.Revolutions = initBlock.Revolutions;
            segment.OffsetRev = initBlock.EndPlateAngleRev;
            segment.Default = false;
            segment.StartPositionRev = 0;
            // Only the start-position flag follows the movement type; no poly type is set on this
            // segment.
            segment.StartPosSpecified = (type == enumBlockMovementType.Absolute ? true : false);
            profile.AddSegment(segment);
            return profile;
        }
        #endregion
    }
}
