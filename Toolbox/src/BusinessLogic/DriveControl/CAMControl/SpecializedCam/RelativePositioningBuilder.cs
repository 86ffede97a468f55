/*
 * Turns a relative positioning block into two guide nodes, at the block's start and end guide
 * values, and one guide polynomial. The polynomial moves the plate by the block's plate angle and
 * copies the block's boundary velocities and accelerations.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    internal sealed class RelativePositioningBuilder : BlockBuilder
    {

        #region Overrides of BlockBuilder

        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
            // Returns a new empty profile when the block type differs or the id arrays do not hold
            // exactly two nodes and one segment.
            if (block.BlockType != Isd510BlockType.RelativePositioningBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() ||
                SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds())
            {
                return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            }
            AddNode(NodeIds[0], block.StartGuideValue);
            AddNode(NodeIds[1], block.StartGuideValue + block.DeltaGuideValue);
            GuidePoly segment = new GuidePoly(SegmentIds[0], NodeIds[1], NodeIds[0], actions, actions);
            RelativePositioningBlock posBlock = block as RelativePositioningBlock;
            segment.Default = false;
            // A move of PlateAngleRev from a start position of 0, whatever the movement type.
            segment.DeltaAngleRev = posBlock.PlateAngleRev;
            segment.StartPositionRev = 0;
            // Absolute mode marks the start position as specified; relative mode leaves it open.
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
