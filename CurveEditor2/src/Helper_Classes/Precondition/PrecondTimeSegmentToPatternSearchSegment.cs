/*
 * Checks whether two time nodes may bound a pattern search segment, which needs a constant,
 * nonzero speed across the segment.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// The precondition for any task that involves a pattern search segment.
    /// </summary>
    class PrecondTimeSegmentToPatternSearchSegment : TimeSegmentTransformPrecond
    {

        public PrecondTimeSegmentToPatternSearchSegment(TimeSegment segment) : base(segment, enumTimeSegmentType.PatternSearchSegment)
        {
            
        }

        public PrecondTimeSegmentToPatternSearchSegment(TimeNode precedingNode, TimeNode succeedingNode) : base(precedingNode, succeedingNode, enumTimeSegmentType.PatternSearchSegment)
        {
            
        }

        protected override string FalseMessagePayload
        {
            get { return "The speed of the preceding node must be equal to the speed of the succeeding node and unequal zero."; }
        }

        protected override bool Evaluate()
        {
            // Only the preceding speed is tested against zero; the equality test then carries that
            // to the succeeding node. Speeds 2.0 and 2.0 pass, while 0.0 and 0.0 or 2.0 and 2.5
            // fail.
            return PrecedingNode.Speed != 0.0 && PrecedingNode.Speed == SucceedingNode.Speed;
        }
    }
}
