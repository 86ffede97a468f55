using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// The precondition for any task that involves a rectangle mark segment: like the pattern
    /// search, the mark is looked for while the axis runs at one constant speed.
    /// </summary>
    class PrecondTimeSegmentToRectangleMarkSegment : TimeSegmentTransformPrecond
    {
        public PrecondTimeSegmentToRectangleMarkSegment(TimeSegment segment) : base(segment, enumTimeSegmentType.RectangleMarkSegment)
        {
        }

        public PrecondTimeSegmentToRectangleMarkSegment(TimeNode precedingNode, TimeNode succeedingNode) : base(precedingNode, succeedingNode, enumTimeSegmentType.RectangleMarkSegment)
        {
        }

        protected override string FalseMessagePayload
        {
            get { return "The speed of the preceding node must be equal to the speed of the succeeding node and unequal zero."; }
        }

        protected override bool Evaluate()
        {
            return PrecedingNode.Speed != 0.0 && PrecedingNode.Speed == SucceedingNode.Speed;
        }
    }

    /// <summary>
    /// Precondition for a time segment type no check is known for; its result is given.
    /// </summary>
    class TimeSegmentTransformPrecondDefault : TimeSegmentTransformPrecond
    {
        public TimeSegmentTransformPrecondDefault(TimeNode precedingNode, TimeNode succeedingNode, bool isMet)
            : base(precedingNode, succeedingNode, default(enumTimeSegmentType))
        {
            IsMet = isMet;
        }

        protected override string FalseMessagePayload
        {
            get { return "This segment type cannot be created here."; }
        }

        protected override bool Evaluate()
        {
            return false;
        }
    }
}
