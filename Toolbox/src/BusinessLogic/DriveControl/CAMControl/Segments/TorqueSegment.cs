using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Describes a segment where the torque of the drive will be set to a target torque.
    /// 
    /// </summary>
    public class TorqueSegment : Isd510EventSegment
    {
        /// <summary>
        /// Gets/sets the target torque
        /// 
        /// </summary>
        public short Torque { get; set; }
        /// <summary>
        /// Gets/sets the torque slew rate
        /// 
        /// </summary>
        public int TorqueRamp { get; set; }
        /// <summary>
        /// Gets/sets the velocity limit
        /// 
        /// </summary>
        public double VelocityLimit { get; set; }
         
        /// <summary>
        /// Type of segment initialization
        /// 
        /// </summary>
        public  override PolyType Type { get { return PolyType.relative; } set  { /* do nothing. */ } }
        /// <summary>
        /// Initializes a new instance of the <see cref="TorqueSegment"/> class.
        /// 
        /// </summary>
        /// <param name="segmentId">
        /// The unique identifier of the segment.
        /// 
        /// </param>
        /// <param name="succeedingNodeId">
        /// The id of the node at the end of the segment.
        /// 
        /// </param>
        /// <param name="precedingNodeId">
        /// The id of the node at the start of the segment.
        /// 
        /// </param>
        /// <param name="startActionIds">
        /// The start action ids.
        /// 
        /// </param>
        /// <param name="endActionIds">
        /// The end action ids.
        /// 
        /// </param>
        public TorqueSegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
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
            // StartPositionRev comes from the base class. Torque, TorqueRamp and VelocityLimit are
            // not part of this text.
            return string.Format("TorqueSegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
    }
}
