using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// Abstract precondition check of any task that involves <see cref="TimeSegment"/>s and <see cref="TimeNode"/>s.
    /// </summary>
    abstract class TimeSegmentTransformPrecond : SegmentTransformPrecond<TimeSegment, TimeNode, enumTimeSegmentType>
    {
        public TimeSegmentTransformPrecond(TimeSegment segment, enumTimeSegmentType targetType) : base(segment, targetType)
        {

        }

        public TimeSegmentTransformPrecond(TimeNode precedingNode, TimeNode succeedingNode, enumTimeSegmentType targetType) : base(precedingNode, succeedingNode, targetType)
        {
            
        }

        /// <summary>
        /// Overridden with a protected setter so derived classes can store the result of their
        /// check.
        /// </summary>
        public override bool IsMet { get; protected set; }
    }
}
