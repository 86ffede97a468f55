using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
	/// <summary>
	/// Describes a segment where the motion demand will be overwritten with the given velocity.
	/// 
	/// </summary>
	public class VelocitySegment : Isd510EventSegment
	{
		/// <summary>
		/// Gets/sets the velocity to apply [U/s].
		/// 
		/// </summary>
		public double Velocity {get; set;}
		/// <summary>
		/// Gets/sets the acceleration to apply [U/s^2].
		/// 
		/// </summary>
		public double Acceleration { get; set; }
		/// <summary>
		/// Gets/sets the deceleration to apply [U/s^2].
		/// 
		/// </summary>
		public double Deceleration {get; set;}
		/// <summary>
		/// Gets/sets the torque limit to apply.
		/// 
		/// </summary>
		public short TorqueLimit {get; set;}
		/// <summary>
		/// Type of segment initialization
		/// 
		/// </summary>
		public  override PolyType Type { get { return PolyType.relative; } set  { /* do nothing. */ } }
		/// <summary>
		/// Initializes a new instance of the <see cref="VelocitySegment"/> class.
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
		public VelocitySegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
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
            // StartPositionRev comes from the base class. Velocity and its ramps are not printed.
            // The invariant culture fixes a dot as separator.
            return string.Format("VelocitySegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
	}
}
