using System;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment
{
    /// <summary>
    /// Event argument carrying the guide segment kind chosen on the first page.
    /// </summary>
    public class GuideSegmentTypeArgs : EventArgs
    {
        public GuideSegmentTypeArgs(enumGuideSegmentType type)
        {
            SegmentType = type;
        }

        public enumGuideSegmentType SegmentType { get; set; }
    }
}
