/*
 * Checks whether a guide segment may become a flying stop segment, and supplies the message to
 * show when it may not.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// The precondition for a <see cref="FlyingStopSegment"/>.
    /// </summary>
    class PrecondGuideSegmentToFlyingStopSegment : GuideSegmentTransformPrecond
    {
        public PrecondGuideSegmentToFlyingStopSegment(GuideSegment segment) : base(segment, enumGuideSegmentType.FlyingStopSegment)
        {
            
        }

        public PrecondGuideSegmentToFlyingStopSegment(GuideNode precedingNode, GuideNode succeedingNode) : base(precedingNode, succeedingNode, enumGuideSegmentType.FlyingStopSegment)
        {
            
        }

        protected override string FalseMessagePayload
        {
            get
            {
                return "The preceding node speed must be zero, the succeeding node speed must be zero.";
            }
        }

        protected override bool Evaluate()
        {
            // Any curve other than Isd510AdvancedCamProfile passes. On that curve type the
            // preceding node's speed must be nonzero and the succeeding node's exactly zero:
            // speeds 5.0 then 0.0 pass, 0.0 then 0.0 fail.
            return PrecedingNode.RelatedCurve.CurveType != BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510AdvancedCamProfile || (PrecedingNode.Speed != 0.0 && SucceedingNode.Speed == 0.0);
        }
    }
}
