/*
 * Checks whether a guide segment may become a return segment, which requires both end nodes to be
 * at rest.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// The precondition checking the transformation of any segment into a return segment.
    /// </summary>
    class PrecondGuideSegmentToReturnSegment : GuideSegmentTransformPrecond
    {
        public PrecondGuideSegmentToReturnSegment(GuideSegment segment) : base(segment, enumGuideSegmentType.ReturnSegment)
        {

        }

        public PrecondGuideSegmentToReturnSegment(GuideNode precedingNode, GuideNode succeedingNode) : base(precedingNode, succeedingNode, enumGuideSegmentType.ReturnSegment)
        {
            
        }

        protected override string FalseMessagePayload
        {
            get
            {
                return "The preceding and succeeding node speeds must be zero.";
            }
        }

        protected override bool Evaluate()
        {
            // The comparison is exact floating-point, so a leftover speed such as 1e-9 counts as
            // nonzero and fails; only when both speeds are exactly 0.0 does the check return true.
            return PrecedingNode.Speed == 0.0 && SucceedingNode.Speed == 0.0;
        }
    }
}
