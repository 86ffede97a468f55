using System;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    /// <summary>
    /// The result of a precondition check: whether it is met and, if not, why.
    /// </summary>
    internal abstract class Precond
    {
        public abstract bool IsMet { get; protected set; }

        /// <summary>
        /// The reason shown when the precondition is not met.
        /// </summary>
        public string FalseMessage
        {
            get { return "The precondition is not met. " + FalseMessagePayload; }
        }

        protected abstract string FalseMessagePayload { get; }

        protected abstract bool Evaluate();
    }

    /// <summary>
    /// Precondition for turning a segment, or the pair of nodes a new segment would join, into a
    /// segment of the target type. The check runs when the object is built.
    /// </summary>
    internal abstract class SegmentTransformPrecond<TSegment, TNode, TType> : Precond
        where TSegment : Segment
        where TNode : Node
    {
        protected SegmentTransformPrecond(TSegment segment, TType targetType)
        {
            Segment = segment;
            TargetType = targetType;
            PrecedingNode = (TNode)segment.GetType().GetProperty("PrecedingNode").GetValue(segment, null);
            SucceedingNode = (TNode)segment.GetType().GetProperty("SucceedingNode").GetValue(segment, null);
            IsMet = Evaluate();
        }

        protected SegmentTransformPrecond(TNode precedingNode, TNode succeedingNode, TType targetType)
        {
            PrecedingNode = precedingNode;
            SucceedingNode = succeedingNode;
            TargetType = targetType;
            IsMet = Evaluate();
        }

        /// <summary>
        /// The segment to transform; null when a new segment between two nodes is checked.
        /// </summary>
        public TSegment Segment { get; private set; }

        public TNode PrecedingNode { get; private set; }

        public TNode SucceedingNode { get; private set; }

        public TType TargetType { get; private set; }
    }
}
