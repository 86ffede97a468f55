/*
 * Turns a constant gear block into four guide nodes and three chained guide polynomials: an
 * acceleration ramp, a constant gear section and a deceleration ramp. The gear ratio is the
 * block's plate angle divided by its guide angle, and both ramp coefficients are derived from it.
 * Any computed value that comes out infinite or NaN, as with a zero guide or acceleration angle,
 * is replaced by 0.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    internal sealed class ConstantGearBuilder : BlockBuilder
    {
        #region Overrides of BlockBuilder

        /// <summary>
        /// The nodes sit at the start, after the acceleration, after the constant section, and at
        /// the end of the block.
        /// </summary>
        public override UInt16 GetNeededNumberOfNodeIds()
        {
            return 4;
        }

        public override UInt16 GetNeededNumberOfSegmentIds()
        {
            return 3;
        }

        public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
        {
            if (block.BlockType != Isd510BlockType.ConstantGearBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() ||
                SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds())
            {
                return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            }

            this.block = block;

            double coeffConstSpeed;
            double coeffDec;

            var constGearBlock = block as ConstantGearBlock;

            // start node
            AddNode(NodeIds[0], block.StartGuideValue);

            // end node of first poly
            AddNode(NodeIds[1], constGearBlock.StartGuideValue + constGearBlock.AccGuideAngleRev);

            coeffConstSpeed = 0;
            // The ratio divided by twice the acceleration guide angle in degrees: a plate angle of
            // 1 rev over a guide angle of 2 rev gives 0.5, and a 90 deg ramp gives 0.5 / 180 ≈
            // 0.00278.
            coeffDec = constGearBlock.ConstPlateAngleRev / constGearBlock.ConstGuideAngleRev / (2d * constGearBlock.AccGuideAngleDeg);

            if (double.IsInfinity(coeffDec) || double.IsNaN(coeffDec))
            {
                coeffDec = 0;
            }

            // first gear function (first segment)
            var segment = new GuidePoly(SegmentIds[0], NodeIds[1], NodeIds[0], actions, actions);
            segment.Default = false;
            segment.StartPositionRev = 0;
            segment.StartVel = 0;
            // Only this first segment follows the requested movement type; the two later segments
            // are always relative.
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

            segment.SetCoefficients(new[] { coeffConstSpeed, coeffDec, 0, 0, 0 });
            profile.AddSegment(segment);

            // end node second poly
            AddNode(NodeIds[2], constGearBlock.StartGuideValue + constGearBlock.AccGuideAngleRev + constGearBlock.ConstGuideAngleRev);

            var coeffPlate = constGearBlock.ConstPlateAngleRev / constGearBlock.ConstGuideAngleRev;

            if (double.IsInfinity(coeffPlate) || double.IsNaN(coeffPlate))
            {
                coeffPlate = 0;
            }

            // constant gear function 
            segment = new GuidePoly(SegmentIds[1], NodeIds[2], NodeIds[1], actions, actions);
            segment.Default = false;
            segment.Type = PolyType.relative;
            segment.StartPosSpecified = false;
            // Constant section: the plate turns its full constant angle, with start and end
            // velocity both equal to the ratio.
            segment.DeltaAngleRev = constGearBlock.ConstPlateAngleRev;
            segment.StartVel = coeffPlate;
            segment.EndVel = coeffPlate;
            profile.AddSegment(segment);

            // end node last poly
            AddNode(NodeIds[3], block.StartGuideValue + block.DeltaGuideValue);

            // Guide travel left for deceleration, in degrees: a delta of 3, an acceleration of
            // 0.25 and a constant section of 2 rev leave 0.75 rev, or 270 deg.
            var deltaGuide = (constGearBlock.DeltaGuideValue - constGearBlock.AccGuideAngleRev - constGearBlock.ConstGuideAngleRev) * 360d;
            coeffConstSpeed = constGearBlock.ConstPlateAngleRev / constGearBlock.ConstGuideAngleRev;
            // Negative ramp coefficient: with a ratio of 0.5 and 270 deg this is -0.5 / 540 ≈
            // -0.000926. It is computed before coeffConstSpeed is checked, and each value then
            // gets its own check.
            coeffDec = -1d * coeffConstSpeed / (2d * deltaGuide);

            if (double.IsInfinity(coeffConstSpeed) || double.IsNaN(coeffConstSpeed))
            {
                coeffConstSpeed = 0;
            }

            if (double.IsInfinity(coeffDec) || double.IsNaN(coeffDec))
            {
                coeffDec = 0;
            }

            // second gear function 
            segment = new GuidePoly(SegmentIds[2], NodeIds[3], NodeIds[2], actions, actions);
            segment.Default = false;
            segment.Type = PolyType.relative;
            segment.StartPosSpecified = false;
            // The deceleration segment ends at zero velocity, as the first segment starts at zero.
            segment.EndVel = 0;

            segment.SetCoefficients(new[] { coeffConstSpeed, coeffDec, 0, 0, 0 });
            profile.AddSegment(segment);

            return profile;
        }
        #endregion
    }
}
