/*
 * Decides whether a guide segment, or the span between two guide nodes, may become an angle or
 * container segment, judged by curve type and the two node speeds. Each concrete precondition
 * fixes its target type in its constructors and supplies an Evaluate rule plus the message shown
 * when the check fails.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition
{
    abstract class GuideSegmentTransformPrecond : SegmentTransformPrecond<GuideSegment, GuideNode, enumGuideSegmentType>
    {
        public GuideSegmentTransformPrecond(GuideSegment segment, enumGuideSegmentType targetType) : base(segment, targetType)
        {
        }
        public GuideSegmentTransformPrecond(GuideNode precedingNode, GuideNode succeedingNode, enumGuideSegmentType targetType) : base(precedingNode, succeedingNode, targetType)
        {
        }

        /// <summary>
        /// The setter is protected, so only classes in this hierarchy can assign the result.
        /// </summary>
        public override bool IsMet { get; protected set; }
    }

    class PrecondGuideSegmentToAngleSegment : GuideSegmentTransformPrecond
    {
        public PrecondGuideSegmentToAngleSegment(GuideSegment segment) : base(segment, enumGuideSegmentType.AngleSegment)
        { }

        public PrecondGuideSegmentToAngleSegment(GuideNode precedingNode, GuideNode succeedingNode) : base(precedingNode, succeedingNode, enumGuideSegmentType.AngleSegment)
        { }

        protected override string FalseMessagePayload => "The preceding and succeeding node speeds must be zero.";

        protected override bool Evaluate()
        {
            // Reads the curve type from the preceding node even when built from a segment. Isd510
            // profiles need both speeds exactly zero (0.001 fails), Isd410 curves always pass, and
            // every other curve type is refused.
            switch (PrecedingNode.RelatedCurve.CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    return (PrecedingNode.Speed == 0.0 && SucceedingNode.Speed == 0.0);

                case IsdCurveType.Isd410Curve:
                    return true;

                default:
                    return false;
            }
        }
    }

    class PrecondGuideSegmentToContainerSegment : GuideSegmentTransformPrecond
    {
        public PrecondGuideSegmentToContainerSegment(GuideSegment segment) : base(segment, enumGuideSegmentType.ContainerSegment)
        { }

        public PrecondGuideSegmentToContainerSegment(GuideNode precedingNode, GuideNode succeedingNode) : base(precedingNode, succeedingNode, enumGuideSegmentType.ContainerSegment)
        { }

        /// <summary>
        /// Only Isd510 curves can fail, so the other curve types get a placeholder text.
        /// </summary>
        protected override string FalseMessagePayload => ((Segment == null ? PrecedingNode.RelatedCurve.CurveType : Segment.RelatedCurve.CurveType) == IsdCurveType.Isd510AdvancedCamProfile) ? "The preceding and succeeding node speeds must be zero." : "N/A";

        protected override bool Evaluate()
        {
            // Any non-Isd510 curve passes; an Isd510 curve passes only with both speeds exactly
            // zero. The segment's curve is used if present, otherwise the preceding node's.
            return ((Segment == null ? PrecedingNode.RelatedCurve.CurveType : Segment.RelatedCurve.CurveType) != IsdCurveType.Isd510AdvancedCamProfile || (PrecedingNode.Speed == 0.0 && SucceedingNode.Speed == 0.0));
        }
    }
}
