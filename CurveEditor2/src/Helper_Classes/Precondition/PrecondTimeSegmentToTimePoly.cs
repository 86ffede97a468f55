/*
 * Checks whether two time nodes may bound a time poly segment, which depends only on their
 * container, ids and order along X, not on speed.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// The precondition for any task that involves a <see cref="TimePoly"/>.
    /// </summary>
    class PrecondTimeSegmentToTimePoly : TimeSegmentTransformPrecond
    {

        public PrecondTimeSegmentToTimePoly(TimeSegment segment) : base(segment, enumTimeSegmentType.TimePoly)
        {
            
        }

        public PrecondTimeSegmentToTimePoly(TimeNode precedingNode, TimeNode succeedingNode) : base(precedingNode, succeedingNode, enumTimeSegmentType.TimePoly)
        {
            
        }

        protected override string FalseMessagePayload => "The succeeding time node must be after the preceding node.";

        protected override bool Evaluate()
        {
            // Null containers are tested before the containers are compared, and the id test
            // rejects a node paired with itself. A succeeding node at PositionX 20.0 needs the
            // preceding node below 17.0.
            return SucceedingNode.RelatedContainer != null && PrecedingNode.RelatedContainer != null && PrecedingNode.RelatedContainer == SucceedingNode.RelatedContainer && PrecedingNode.Id != SucceedingNode.Id && PrecedingNode.PositionX < SucceedingNode.PositionX - 3.0;
        }
    }
}
