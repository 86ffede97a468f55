/*
 * Chooses and builds the precondition object for turning a node pair or a segment into a target
 * segment type. The untyped entry point dispatches on the runtime type of the target enum and on
 * the node classes, then hands off to the guide branch or the time branch. The segment overloads
 * take the segment's two end nodes and follow the same path. Each branch maps the target type to a
 * concrete precondition class through a switch. The branches differ on unmapped targets: guide
 * types throw, while time types fall back to a default precondition.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements;
using System;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    internal static class PreconditionCheck
    {

        /// <summary>
        /// Guide nodes are accepted only with a guide enum, and time nodes only with a time enum.
        /// Any other combination, such as time nodes with a guide target, falls through to the
        /// ArgumentException. A null target fails earlier, at GetType, with NullReferenceException.
        /// </summary>
        public static Precond CheckSegmentPrecondition(Node precedingNode, Node succeedingNode, Enum targetSegmentType)
        {
            if (targetSegmentType.GetType() == typeof(enumGuideSegmentType))
            {
                if (precedingNode is GuideNode && succeedingNode is GuideNode)
                {
                    // The is checks just above mean these as casts are never null.
                    return CheckGuideSegmentPrecondition(precedingNode as GuideNode, succeedingNode as GuideNode, (enumGuideSegmentType)targetSegmentType);
                }
            }
            else if (targetSegmentType.GetType() == typeof(enumTimeSegmentType))
            {
                if (precedingNode is TimeNode && succeedingNode is TimeNode)
                {
                    return CheckTimeSegmentPrecondition(precedingNode as TimeNode, succeedingNode as TimeNode, (enumTimeSegmentType)targetSegmentType);
                }
            }
            throw new ArgumentException();
        }

        public static GuideSegmentTransformPrecond CheckGuideSegmentPrecondition(GuideSegment segment, enumGuideSegmentType targetSegmentType)
        {
            // The segment must not be null; its two nodes are passed on as they are, without
            // checks.
            return CheckGuideSegmentPrecondition(segment.PrecedingNode, segment.SucceedingNode, targetSegmentType);
        }

        public static GuideSegmentTransformPrecond CheckGuideSegmentPrecondition(GuideNode precedingNode, GuideNode succeedingNode, enumGuideSegmentType targetSegmentType)
        {
            return _CheckGuideSegmentPrecondition(precedingNode, succeedingNode, targetSegmentType);
        }
        
        /// <summary>
        /// This segment form of the private builder takes the nodes exactly as the public segment
        /// overload does.
        /// </summary>
        private static GuideSegmentTransformPrecond _CheckGuideSegmentPrecondition(GuideSegment segment, enumGuideSegmentType targetSegmentType)
        {
            return _CheckGuideSegmentPrecondition(segment.PrecedingNode, segment.SucceedingNode, targetSegmentType);
        }

        private static GuideSegmentTransformPrecond _CheckGuideSegmentPrecondition(GuideNode precedingNode, GuideNode succeedingNode, enumGuideSegmentType targetSegmentType)
        {
            // Each of the five listed guide types gets its own precondition class; any other value
            // throws ArgumentOutOfRangeException that names the parameter.
            switch (targetSegmentType)
            {
                case enumGuideSegmentType.AngleSegment:
                    return new PrecondGuideSegmentToAngleSegment(precedingNode, succeedingNode);
                case enumGuideSegmentType.ContainerSegment:
                    return new PrecondGuideSegmentToContainerSegment(precedingNode, succeedingNode);
                case enumGuideSegmentType.FlyingStopSegment:
                    return new PrecondGuideSegmentToFlyingStopSegment(precedingNode, succeedingNode);
                case enumGuideSegmentType.GuidePoly:
                    return new PrecondGuideSegmentToGuidePoly(precedingNode, succeedingNode);
                case enumGuideSegmentType.ReturnSegment:
                    return new PrecondGuideSegmentToReturnSegment(precedingNode, succeedingNode);
                default:
                    throw new ArgumentOutOfRangeException(nameof(targetSegmentType));
            }
        }


        /// <summary>
        /// Goes through the public node overload, so both time entry points end in the same switch.
        /// </summary>
        public static TimeSegmentTransformPrecond CheckTimeSegmentPrecondition(TimeSegment timeSegment, enumTimeSegmentType targetSegmentType)
        {
            return CheckTimeSegmentPrecondition(timeSegment.PrecedingNode, timeSegment.SucceedingNode, targetSegmentType);
        }

        public static TimeSegmentTransformPrecond CheckTimeSegmentPrecondition(TimeNode precedingNode, TimeNode succeedingNode, enumTimeSegmentType targetSegmentType)
        {
            return _CheckTimeSegmentPrecondition(precedingNode, succeedingNode, targetSegmentType);
        }

        private static TimeSegmentTransformPrecond _CheckTimeSegmentPrecondition(TimeSegment segment, enumTimeSegmentType targetSegmentType)
        {
            return _CheckTimeSegmentPrecondition(segment.PrecedingNode, segment.SucceedingNode, targetSegmentType);
        }

        private static TimeSegmentTransformPrecond _CheckTimeSegmentPrecondition(TimeNode precedingNode, TimeNode succeedingNode, enumTimeSegmentType targetSegmentType)
        {
            switch (targetSegmentType)
            {
                case enumTimeSegmentType.PatternSearchSegment:
                    return new PrecondTimeSegmentToPatternSearchSegment(precedingNode, succeedingNode);
                case enumTimeSegmentType.RectangleMarkSegment:
                    return new PrecondTimeSegmentToRectangleMarkSegment(precedingNode, succeedingNode);
                case enumTimeSegmentType.TimePoly:
                    return new PrecondTimeSegmentToTimePoly(precedingNode, succeedingNode);
                // VelocitySegment, TorqueSegment, SyncSegment, PwmOffSegment and FrictionSegment
                // all share the generic check on container, ids and X spacing.
                case enumTimeSegmentType.VelocitySegment:
                case enumTimeSegmentType.TorqueSegment:
                case enumTimeSegmentType.SyncSegment:
                case enumTimeSegmentType.PwmOffSegment:
                case enumTimeSegmentType.FrictionSegment:
                    return new PrecondTimeSegmentToGeneric(precedingNode, succeedingNode);
                default:
                    // Unlike the guide branch, an unmapped time type does not throw; it gets a
                    // TimeSegmentTransformPrecondDefault built from the same nodes, with false as
                    // its third argument.
                    return new TimeSegmentTransformPrecondDefault(precedingNode, succeedingNode, false);
            }
        }
    }
}
