using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control static alignment block.
    /// Inherits from Isd510AlignmentBlock.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class StaticAlignmentBlock : Isd510AlignmentBlock, IStaticAlignmentBlock
    {
        /// <summary>
        /// Value is expected to be between 0 (inclusive) and 255 (inclusive).
        /// </summary>
        private const ushort DEF_NODEID = 0;

        /// <summary>
        /// Value is expected to be between 1 and 8 (inclusive).
        /// </summary>
        public static ushort NUM_OF_ALTERNATIVES_LOWER_BOUND = 1;

        /// <summary>
        /// Value is expected to be between 1 and 8 (inclusive).
        /// </summary>
        public static ushort NUM_OF_ALTERNATIVES_UPPER_BOUND = 8;

        /// <summary>
        /// Value is expected to be between 1 and 8 (inclusive).
        /// </summary>
        private ushort m_numOfAlternatives;

        /// <summary>
        /// List containing the SegmentIds of corresponding SegmentPositioningBlocks, upper bound is specified in SD510 documentation.
        /// </summary>
        public List<ushort> SegmentIds { get; set; }

        /// <summary>
        /// List containing the plate angles that are associated with the SegmentIds list.
        /// </summary>
        public List<double> PlateAngles { get; set; }

        /// <summary>
        /// Adds a segmentId to SegmentIds if not already contained.
        /// </summary>
        /// <param name="segmentId"></param>
        /// <returns>Returns if item was added or not.</returns>
        public Boolean AddSegmentId(ushort segmentId)
        {
            if (this.SegmentIds.Contains(segmentId))
            {
                return false;
            }

            this.SegmentIds.Add(segmentId);
            return true;
        }

        /// <summary>
        /// Removes a segmentId.
        /// </summary>
        /// <param name="segmentId"></param>
        public void RemoveSegmentId(ushort segmentId)
        {

            // Removes every occurrence. Stepping i back after RemoveAt makes the next pass recheck
            // the element that shifted into slot i.
            for (int i = 0; i < SegmentIds.Count; i++)
            {
                if (SegmentIds[i] == segmentId)
                {
                    SegmentIds.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Removes all SegmentIds.
        /// </summary>
        public void ClearSegmentIds()
        {
            // Only SegmentIds is cleared. PlateAngles is left as it is.
            this.SegmentIds.Clear();
        }

        /// <summary>
        /// NodeID of the alignment, value is expected to be between 0 (inclusive) and 255 (inclusive).
        /// </summary>
        public ushort NodeID { get; set; }

        /// <summary>
        /// Value is expected to be between 1 and 8 (inclusive).
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ushort NumOfAlternatives
        {
            get
            {
                return this.m_numOfAlternatives;
            }

            set
            {
                // Both ends are inclusive, so 1 to 8 is accepted and 0 throws.
                if (value < NUM_OF_ALTERNATIVES_LOWER_BOUND || value > NUM_OF_ALTERNATIVES_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(String.Format("{0} must be between {1} and {2}.", "value", NUM_OF_ALTERNATIVES_LOWER_BOUND, NUM_OF_ALTERNATIVES_UPPER_BOUND));
                }

                this.m_numOfAlternatives = value;
            }
        }

        /// <summary>
        /// Constructor to create a CAM Control static alignment block.
        /// </summary>
        /// <param name="startGuideValue"></param>
        /// <param name="deltaGuideValue"></param>
        /// <param name="startVel"></param>
        /// <param name="endVel"></param>
        /// <param name="startAcc"></param>
        /// <param name="endAcc"></param>
        /// <param name="nodeID">Value is expected to be between 0 (inclusive) and 255 (inclusive).</param>
        /// <param name="numOfAlternatives">Value is expected to be between 1 and 8 (inclusive).</param>
        /// <param name="segmentIds"></param>
        /// <param name="plateAngles"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public StaticAlignmentBlock(double startGuideValue, double deltaGuideValue, double startVel, double endVel, double startAcc, double endAcc,
                                    ushort nodeID, ushort numOfAlternatives, IEnumerable<ushort> segmentIds, IEnumerable<double> plateAngles)
            : base(startGuideValue, deltaGuideValue, startVel, endVel, startAcc, endAcc)
        {
            // NodeID is not range-checked, so values above 255 are stored.
            this.NodeID = nodeID;
            this.NumOfAlternatives = numOfAlternatives;
            // Both inputs are copied into new lists, so later changes to the caller's sequences
            // have no effect here. A null argument throws.
            this.SegmentIds = new List<ushort>(segmentIds);
            this.PlateAngles = new List<double>(plateAngles);

            this.BlockType = Isd510BlockType.StaticAlignmentBlock;
        }

        /// <summary>
        /// Constructors to create a default CAM Control static alignment block.
        /// </summary>
        public StaticAlignmentBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE,
            DEF_VELOCITY, DEF_VELOCITY, DEF_ACCELERATION, DEF_ACCELERATION,
            DEF_NODEID, NUM_OF_ALTERNATIVES_LOWER_BOUND, new List<ushort>(), new List<double>())
        {
            // no implementation needed.
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            // Segment ids and plate angles are left out of the text, which the "..." marks.
            return String.Format("StaticAlignmentBlock [StartGuideValue={0}, DeltaGuideValue={1}, NodeID={2}, NumOfAlternatives={3}, ...]",
                        this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                        this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                        this.NodeID,
                        this.NumOfAlternatives);
        }
    }
}
