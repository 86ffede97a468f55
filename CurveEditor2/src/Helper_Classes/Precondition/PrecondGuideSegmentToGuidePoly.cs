/*
 * Lets any pair of guide nodes become a guide poly segment, because the check has no condition.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// Precondition for transforming any segment into a guide poly segment.
    /// </summary>
    class PrecondGuideSegmentToGuidePoly : GuideSegmentTransformPrecond
    {
        public PrecondGuideSegmentToGuidePoly(GuideSegment segment) : base(segment, enumGuideSegmentType.GuidePoly)
        {
            
        }

        public PrecondGuideSegmentToGuidePoly(GuideNode precedingNode, GuideNode succeedingNode) : base(precedingNode, succeedingNode, enumGuideSegmentType.GuidePoly)
        {

        }
        /// <summary>
        /// An empty message is enough because Evaluate below returns true for every node pair.
        /// </summary>
        protected override string FalseMessagePayload => string.Empty;
        protected override bool Evaluate()
        {
            return true;
        }
    }
}
