/*
 * Turns a standstill block into two guide nodes and one guide polynomial with zero plate movement.
 * The plate holds still while the guide runs from the block's start value to the start plus the
 * delta.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    internal sealed class StandstillBlockBuilder : BlockBuilder
    {

        #region Overrides of BlockBuilder

        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
            // A mismatched block type or id count returns a new empty profile instead of the
            // builder's own.
            if (block.BlockType != Isd510BlockType.StandstillBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() ||
                SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds())
            {
                return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            }
            AddNode(NodeIds[0], block.StartGuideValue);
            AddNode(NodeIds[1], block.StartGuideValue + block.DeltaGuideValue);
            GuidePoly segment = new GuidePoly(SegmentIds[0], NodeIds[1], NodeIds[0], actions, actions);
            segment.Default = false;
            // No plate travel is set, and no velocities or accelerations are set either; only the
            // movement type and the start flag vary.
            segment.DeltaAngleRev = 0;
            segment.StartPositionRev = 0;
            if (type == enumBlockMovementType.Absolute)
            {
                segment.Type = PolyType.absolute;
                segment.StartPosSpecified = true;
            }
            else
            {
                segment.Type = PolyType.relative;
                segment.StartPosSpecified = false;
            }
            profile.AddSegment(segment);
            return profile;
        }
        #endregion
    }
}
