using System;
using System.ComponentModel;
using CurveSegments = Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Event segment of an ISD 410 curve that searches the sensor signal for a detection
    /// pattern, read from a filter file. The drive-side segment is the curve control's
    /// PatternSearchSegment; the search parameters are kept here.
    /// </summary>
    [Serializable]
    public class PatternSearchSegment : LinearTimeSegment
    {
        public PatternSearchSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode)
            : base(editor, relatedCurve, enumTimeSegmentType.PatternSearchSegment, segmentName, precNode, succNode, null)
        {
        }

        protected override void CreateToolboxSegment()
        {
            m_toolboxSegment = new CurveSegments.PatternSearchSegment(null, Name, NewSegmentId(), SucceedingNode.Id);
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Source")]
        public enumSourceType SourceID { get; set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Threshold")]
        public float Threshold { get; set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Sub sample")]
        public ushort SubSample { get; set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Check length")]
        public ushort CheckLength { get; set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Filter file")]
        public string FilterFile { get; set; }
    }

    /// <summary>
    /// Event segment of an ISD 410 curve that detects a rectangle mark in the sensor signal.
    /// The drive-side segment is the curve control's RectangleMarkSegment; the detection
    /// parameters are kept here.
    /// </summary>
    [Serializable]
    public class RectangleMarkSegment : LinearTimeSegment
    {
        public RectangleMarkSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode)
            : base(editor, relatedCurve, enumTimeSegmentType.RectangleMarkSegment, segmentName, precNode, succNode, null)
        {
        }

        protected override void CreateToolboxSegment()
        {
            m_toolboxSegment = new CurveSegments.RectangleMarkSegment(null, Name, NewSegmentId(), SucceedingNode.Id);
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Source")]
        public enumSourceType SourceID { get; set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Threshold")]
        public float Threshold { get; set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Minimum length")]
        public ushort MinLength { get; set; }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Maximum length")]
        public ushort MaxLength { get; set; }
    }
}
