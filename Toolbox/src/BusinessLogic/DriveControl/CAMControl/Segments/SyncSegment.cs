using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Describes a segment where the synchronization between the guide segment and the motor drive will be done.
    /// 
    /// </summary>
    public class SyncSegment : Isd510EventSegment
    {
        /// <summary>
        /// Gets/sets the velocity ratio based on the acceleration/deceleration matching.
        /// 
        /// </summary>
        public float VelocityRatio { get; set; }

        /// <summary>
        /// Gets/sets the acceleration matching value [U/s^2]. If set to '0' no acceleration matching will be applied.
        /// 
        /// </summary>
        public float Acceleration { get; set; }

        /// <summary>
        /// Gets/sets the deceleration matching value [U/s^2]. Maybe set to '0' if no deceleration matching should be applied or if the guide timeout is used.
        /// 
        /// </summary>
        public float Deceleration { get; set; }

        /// <summary>
        /// Gets/sets the torque limit that will be applied during syncronisation.
        /// 
        /// </summary>
        public float TorqueLimit { get; set; }
         /// <summary>
        /// Type of segment initialization
        /// 
        /// </summary>
        public  override PolyType Type { get { return PolyType.relative; } set  { /* do nothing. */ } }
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncSegment"/> class.
        /// </summary>
        /// <param name="segmentId">The unique identifier of the segment.</param>
        /// <param name="succeedingNodeId">The id of the node at the end of the segment.</param>
        /// <param name="precedingNodeId">The id of the node at the start of the segment.</param>
        /// <param name="startActionIds">The start action ids.</param>
        /// <param name="endActionIds">The end action ids.</param>
        public SyncSegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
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
            // StartPositionRev is inherited. It is printed with nine significant digits and a dot
            // separator on every locale.
            return string.Format("SyncSegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
    }
}
