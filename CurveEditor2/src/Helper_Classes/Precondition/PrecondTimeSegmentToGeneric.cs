/*
 * Checks the node pair for time segment kinds without their own precondition class, passing
 * TimePoly to the base as the target type.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    class PrecondTimeSegmentToGeneric : TimeSegmentTransformPrecond
    {
        public PrecondTimeSegmentToGeneric(TimeSegment segment) : base(segment, enumTimeSegmentType.TimePoly)
        {
            
        }

        public PrecondTimeSegmentToGeneric(TimeNode precedingNode, TimeNode succeedingNode) : base(precedingNode, succeedingNode, enumTimeSegmentType.TimePoly)
        {
            
        }

        protected override string FalseMessagePayload => "The succeeding time node must follow the preceding node\nand be related to the same container.";

        protected override bool Evaluate()
        {
            // Both nodes need the same non-null container and different ids, and the succeeding
            // node must lie more than 3.0 further along X: at 10.0 and 13.0 the check fails, at
            // 10.0 and 13.5 it passes.
            return SucceedingNode.RelatedContainer != null && PrecedingNode.RelatedContainer != null && PrecedingNode.RelatedContainer == SucceedingNode.RelatedContainer && PrecedingNode.Id != SucceedingNode.Id && PrecedingNode.PositionX < SucceedingNode.PositionX - 3.0;
        }
    }
}
