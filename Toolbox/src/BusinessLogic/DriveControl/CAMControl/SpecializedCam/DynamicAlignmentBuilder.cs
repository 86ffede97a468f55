/*
 * Converts a dynamic alignment block into a cam profile holding one move-distance segment between
 * the block's start and end guide values. Node IDs follow the BlockBuilder base count, while the
 * segment ID is taken from the block itself, so no segment IDs are checked.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    using Segments;
    using SynchronizedMotion;

    /// <summary>
    /// Class used for convert DynamicAlignmentBlock to cam profile
    /// </summary>
    internal sealed class DynamicAlignmentBuilder : BlockBuilder
    {       
        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
           // Check of type and requirements on id's
           if (block.BlockType != Isd510BlockType.DynamicAlignmentBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds())
              return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            this.block = block;
            MoveDistanceSegment segment;
            DynamicAlignmentBlock dynBlock = block as DynamicAlignmentBlock;
            // Create all needed nodes
            AddNode(NodeIds[0], block.StartGuideValue);
            AddNode(NodeIds[1], block.StartGuideValue + block.DeltaGuideValue);
            // Create and add segment
            segment = new MoveDistanceSegment(dynBlock.SegmentID, NodeIds[1], NodeIds[0]
                , actions, actions)
            {
                StartPositionRev = 0,
                Default = false,
                StartPosSpecified = (type == enumBlockMovementType.Absolute),
            };
            // The segment starts at position 0 with the block's start and end velocities and
            // accelerations; StartPosSpecified is true only for absolute movement.
            segment.SetStartEndPoints(segment.StartPositionRev, dynBlock.StartVel, dynBlock.EndVel,
                dynBlock.StartAcc, dynBlock.EndAcc);
            // Add corresponding guide segment
            profile.AddSegment(segment);
            // The inherited profile now holds the two guide nodes and this one segment.
            return profile;
        }

    }
}
