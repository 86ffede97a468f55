/*
 * Turns an absolute positioning block into two guide nodes and one guide polynomial. The
 * polynomial moves the plate from the block's start angle to its end angle and carries the block's
 * boundary velocities and accelerations.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    internal sealed class AbsolutePositioningBuilder : BlockBuilder
    {

        #region Overrides of BlockBuilder

        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
            // Any other block type, or id arrays that do not hold exactly two nodes and one
            // segment, yields a new empty profile and leaves the builder's profile untouched.
            if (block.BlockType != Isd510BlockType.AbsolutePositioningBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() ||
                SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds())
            {
                return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            }
            AddNode(NodeIds[0], block.StartGuideValue);
            AddNode(NodeIds[1], block.StartGuideValue + block.DeltaGuideValue);
            GuidePoly segment = new GuidePoly(SegmentIds[0], NodeIds[1], NodeIds[0], actions, actions);
            AbsolutePositioningBlock posBlock = block as AbsolutePositioningBlock;
            segment.Default = false;
            segment.StartPositionRev = posBlock.StartPlateAngleRev;
            // Stored as a difference: a start of 0.25 rev and an end of 0.75 rev give 0.5 rev.
            segment.DeltaAngleRev = posBlock.EndPlateAngleRev - posBlock.StartPlateAngleRev;
            // Absolute mode fixes the start position; relative mode leaves it open.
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
            segment.StartVel = posBlock.StartVel;
            segment.EndVel = posBlock.EndVel;
            segment.StartAcc = posBlock.StartAcc;
            segment.EndAcc = posBlock.EndAcc;
            profile.AddSegment(segment);
            return profile;
        }
        #endregion
    }
}
