/*
 * Converts a static alignment block into a cam profile with one guide polynomial per alternative
 * plate angle, all spanning the same two guide nodes. Node IDs follow the BlockBuilder base count;
 * segment IDs are read from the block, one per alternative.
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
    /// Class used for convert StaticAlignmentBlock to cam profile
    /// </summary>
    internal sealed class StaticAlignmentBuilder : BlockBuilder
    {       
        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
           // Check of type and requirements on id's
           if (block.BlockType != Isd510BlockType.StaticAlignmentBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds())
              return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            this.block = block;
            GuidePoly poly;
            StaticAlignmentBlock statBlock = block as StaticAlignmentBlock;
            // Create all needed nodes
            AddNode(NodeIds[0], block.StartGuideValue);
            AddNode(NodeIds[1], block.StartGuideValue + block.DeltaGuideValue);
            // Create and add segments
            for (int i = 0; i < statBlock.NumOfAlternatives; i++)
            {
                // Plate angles are in degrees and are converted to revolutions, e.g. 90 gives
                // 0.25.
                poly = new GuidePoly(statBlock.SegmentIds[i], NodeIds[1], NodeIds[0]
                    , actions, actions)
                {
                    Default = false,
                    DeltaAngleRev = statBlock.PlateAngles[i] / 360.0,
                    StartPositionRev = 0.0,
                    StartVel = statBlock.StartVel,
                    EndVel = statBlock.EndVel,
                    StartAcc = statBlock.StartAcc,
                    EndAcc = statBlock.EndAcc,
                };
                // Add corresponding guide segment
                if (type == enumBlockMovementType.Absolute)
                {
                   // Absolute movement fixes the start position; relative movement leaves it
                   // unspecified.
                   poly.Type = PolyType.absolute;
                   poly.StartPosSpecified = true;
                }
                else
                {
                   poly.Type = PolyType.relative;
                   poly.StartPosSpecified = false;
                }
                profile.AddSegment(poly);
            }

            // The profile returned holds every alternative as a non-default segment between the
            // same pair of nodes.
            return profile;
        }

    }
}
