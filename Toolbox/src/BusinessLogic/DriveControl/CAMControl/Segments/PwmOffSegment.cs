using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Describes a segment where the PWM of the drive will be turned off.
    /// </summary>
    public class PwmOffSegment : Isd510EventSegment
    {
        /// <summary>
        /// Type of segment initialization
        /// 
        /// </summary>
        public override PolyType Type { get { return PolyType.relative; } set { /* do nothing. */ } }
        /// <summary>
        /// Initializes a new instance of the <see cref="PwmOffSegment"/> class.
        /// </summary>
        /// <param name="segmentId">The unique identifier of the segment.</param>
        /// <param name="succeedingNodeId">The id of the node at the end of the segment.</param>
        /// <param name="precedingNodeId">The id of the node at the start of the segment.</param>
        /// <param name="startActionIds">The start action ids.</param>
        /// <param name="endActionIds">The end action ids.</param>
        public PwmOffSegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
            IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds)
            : base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
        {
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
            // StartPositionRev comes from the base class. The invariant culture keeps the decimal
            // separator a dot on every locale.
            return string.Format("PwmOffSegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
    }
}
