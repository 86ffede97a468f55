using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Describes a segment where no motion demand will be generated.
    /// 
    /// </summary>
    public class ReturnSegment : Isd510GuideSegment, IReturnSegment
    {
        /// <summary>
        /// The revolutions that are still need to be performed for the return segment.
        /// 
        /// </summary>
        private uint m_revolutions;
        /// <summary>
        /// Should the position of this segment be specified absolutely?
        /// 
        /// </summary>
        public bool StartPosSpecified { get; set; }

        /// <summary>
        /// Segment starting position
        /// </summary>
        public double StartPositionRev { get; set; }

        /// <summary>
        /// The start partition of the segment.
        /// </summary>
        public ushort Partition { get; set; }

        /// <summary>
        /// The revolution of the segment.
        /// </summary>
        public uint Revolutions
        {
            get
            {
                // The getter returns at least 1, because both the constructor and the setter keep
                // zero out. For example, Partition 3, Revolutions 4 and OffsetRev 0.1 give an
                // EndRotorAngle of 0.75 + 0.1 = 0.85.
                return this.m_revolutions;
            }
            set
            {
                // A value of 0 becomes 1, so the division in EndRotorAngle never divides by zero.
                this.m_revolutions = Math.Max(1, value);
            }
        }

        /// <summary>
        /// The offset in rev of the return segment.
        /// 
        /// </summary>
        public double OffsetRev { get; set; }

        /// <summary>
        /// The angle for how much of a revolution it is required to return.
        /// 
        /// </summary>
        public double EndRotorAngle { get { return ((Partition / (float)Revolutions) + OffsetRev); } set{} }

        /// <summary>
        /// 	Initializes a new instance of the <see cref="ReturnSegment"/> class.
        /// </summary>
        /// <param name="segmentId">The unique identifier of the segment.</param>
        /// <param name="succeedingNodeId">The id of the node at the end of the segment.</param>
        /// <param name="precedingNodeId">The id of the node at the start of the segment.</param>
        /// <param name="startActionIds">The start action ids.</param>
        /// <param name="endActionIds">The end action ids.</param>
        public ReturnSegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
            IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds) : 
            base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
        {
            // The field is set directly to the same minimum the setter enforces. A uint defaults
            // to 0, which would make EndRotorAngle divide by zero.
            m_revolutions = 1;
        }


        /// <summary>
        /// Returns a string that represents the current object.
        /// 
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Nine significant digits with a dot separator, independent of the current culture.
            return string.Format("ReturnSegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
    }
}
