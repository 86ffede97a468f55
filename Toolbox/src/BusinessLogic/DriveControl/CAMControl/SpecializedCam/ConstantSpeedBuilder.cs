/*
 * Turns a constant-speed block into a cam profile: two guide nodes bound one event container whose
 * four chained time nodes carry three time polynomials for acceleration, constant-speed travel and
 * deceleration. Convert needs exactly six node IDs and four segment IDs, the counts the two
 * methods report, and uses the actions and profile held by the BlockBuilder base, adding the
 * finished container to that profile and returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    using Segments;
    using SynchronizedMotion;
    /// <summary>
    /// Class used for convert ConstantSpeedBlock to cam profile
    /// </summary>
    internal sealed class ConstantSpeedBuilder : BlockBuilder
    {
        /// <summary>
        /// Node IDs 0 and 1 are the guide nodes; IDs 2 to 5 are the time nodes.
        /// </summary>
        public override UInt16 GetNeededNumberOfNodeIds()
        {
           return 6;
        }

        /// <summary>
        /// Segment ID 0 names the event container; IDs 1 to 3 name the acceleration, constant and
        /// deceleration polynomials.
        /// </summary>
        public override UInt16 GetNeededNumberOfSegmentIds()
        {
           return 4;
        }
        
        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
           // Check of type and requirements on id's
            if (!(block is ConstantSpeedBlock) || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() || SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds() )
                return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            this.block = block;
            double a;
            double b;
            EventSegmentContainer segContainer;
            IConstantSpeedBlock constBlock = block as IConstantSpeedBlock;
            // Create all nodes
            AddNode(NodeIds[0], block.StartGuideValue);
            AddNode(NodeIds[1], block.StartGuideValue + block.DeltaGuideValue);
            // Create and add event container
            segContainer = new EventSegmentContainer(SegmentIds[0], NodeIds[1], NodeIds[0], actions, actions) { Default = false, StartingNode = NodeIds[2] };
            TimeNode tnode = new TimeNode(NodeIds[2], actions) { Signal = false };
            segContainer.AddTimeNode(tnode);
            // create TimeRelPoly for machine acceleration (from samples/ms to ODK/(s*s))
            double angVel = Math.Sign(constBlock.ConstPlateAngleRev) * constBlock.ConstPlateSpeedRps;
            a = 0.0;
            // With a = 0, 2 * b * AccTime equals angVel * 360 / 1000, the same value used as the
            // linear coefficient of the deceleration polynomial; e.g. speed 2 rps with a positive
            // angle and AccTime 10 gives 0.72 / 20 = 0.036.
            b = angVel * 360 / 1000 / (2 * constBlock.AccTime);
            TimePoly poly = new TimePoly(SegmentIds[1], NodeIds[3], NodeIds[2], actions, actions, new List<double> { a, b, 0, 0, 0 })
            {
                Duration = constBlock.AccTime, // (samples/ms)
                StartPositionRev = 0.0,
                Default = false
            };
            // Add corresponding time segment
            if (type == enumBlockMovementType.Absolute)
            {
               // Only the acceleration segment follows the movement type; the constant and
               // deceleration segments are always relative.
               poly.Type = PolyType.absolute;
               poly.StartPosSpecified = true;
            }
            else
            {
               poly.Type = PolyType.relative;
               poly.StartPosSpecified = false;
            }
            segContainer.AddTimeSegment(poly);
            // next time node
            tnode = new TimeNode(NodeIds[3], actions) { Signal = false, Time = constBlock.AccTime }; // absolute time
            segContainer.AddTimeNode(tnode);
            // create time poly for constant movement (movement at constant speed)
            double durationTime = Math.Abs(constBlock.ConstPlateAngleRev / constBlock.ConstPlateSpeedRps) * 1000;
            // Default is true only on this middle segment; Convert.ToInt32 rounds the duration to
            // the nearest whole number.
            poly = new TimePoly(SegmentIds[2], NodeIds[4], NodeIds[3], actions, actions)
            {
               Duration = System.Convert.ToInt32(durationTime),
               Type = PolyType.relative,
               StartPosSpecified = false,
               Default = true,
               DeltaAngle = constBlock.ConstPlateAngleRev,
               StartVel = Math.Abs(constBlock.ConstPlateSpeedRps),
               EndVel = Math.Abs(constBlock.ConstPlateSpeedRps)
            };
            // Add corresponding time segment
            segContainer.AddTimeSegment(poly);
            // next time node
            tnode = new TimeNode(NodeIds[4], actions) { Signal = false, Time = constBlock.AccTime + durationTime }; // absolute time
            segContainer.AddTimeNode(tnode);
            // create TimeRelPoly for machine deceleration (from samples/ms to ODK/(s*s))
            a = angVel * 360 / 1000;
            // b = -a / (2 * DecTime), so a + 2 * b * DecTime is zero; e.g. a = 0.72 and DecTime 12
            // give b = -0.03.
            b = (-1 * a) / (2 * constBlock.DecTime);
            TimePoly poly2 = new TimePoly(SegmentIds[3], NodeIds[5], NodeIds[4], actions, actions, new List<double> { a, b, 0, 0, 0 })
            {
                Duration = constBlock.DecTime,
                Type = PolyType.relative,
                StartPosSpecified = false,
                Default = false
            };
            // Add corresponding time segment
            segContainer.AddTimeSegment(poly2);
            // next time node
            tnode = new TimeNode(NodeIds[5], actions) { Signal = false, Time = constBlock.AccTime + durationTime + constBlock.DecTime }; // absolute time
            // The last three time nodes hold cumulative times: with AccTime 10, travel 1500 and
            // DecTime 12 they read 10, 1510 and 1522.
            segContainer.AddTimeNode(tnode);

            profile.AddSegment(segContainer);
            return profile;
        }
    }
}
