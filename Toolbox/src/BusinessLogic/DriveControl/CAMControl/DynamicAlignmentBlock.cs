using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control dynamic alignment block.
    /// Inherits from Isd510AlignmentBlock.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class DynamicAlignmentBlock : Isd510AlignmentBlock, IDynamicAlignmentBlock
    {
        /// <summary>
        /// Value is expected to be between 0 (inclusive) and 255 (inclusive).
        /// </summary>
        private const ushort DEF_SEGMENTID = 0;

        /// <summary>
        /// SegmentId of the alignment, value is expected to be between 0 (inclusive) and 255 (inclusive).
        /// </summary>
        public ushort SegmentID { get; set; }

        /// <summary>
        /// Constructor to create a CAM Control dynamic alignment block.
        /// </summary>
        /// <param name="startGuideValue"></param>
        /// <param name="deltaGuideValue"></param>
        /// <param name="startVel"></param>
        /// <param name="endVel"></param>
        /// <param name="startAcc"></param>
        /// <param name="endAcc"></param>
        /// <param name="segmentID">Value is expected to be between 0 (inclusive) and 255 (inclusive).</param>
        public DynamicAlignmentBlock(double startGuideValue, double deltaGuideValue, double startVel, double endVel, double startAcc, double endAcc, ushort segmentID)
            : base(startGuideValue, deltaGuideValue, startVel, endVel, startAcc, endAcc)
        {
            // SegmentID is not range-checked, so values above 255 are stored.
            this.SegmentID = segmentID;

            // The block type is fixed for this class.
            this.BlockType = Isd510BlockType.DynamicAlignmentBlock;
        }

        /// <summary>
        /// Constructors to create a defaul CAM Control dynamic alignment block.
        /// </summary>
        public DynamicAlignmentBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE,
            DEF_VELOCITY, DEF_VELOCITY, DEF_ACCELERATION, DEF_ACCELERATION, DEF_SEGMENTID)
        {
            // no implementation needed.
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            // The motion values are left out of the text, which the "..." marks.
            return String.Format("DynamicAlignmentBlock [StartGuideValue={0}, DeltaGuideValue={1}, SegmentID={2}, ...]",
                                    this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.SegmentID);
        }
    }
}
