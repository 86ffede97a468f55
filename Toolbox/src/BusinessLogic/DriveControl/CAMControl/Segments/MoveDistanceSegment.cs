using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
	/// <summary>
	/// Describes a segment with a rising path.
	/// </summary>
	public class MoveDistanceSegment : Isd510GuideSegment, IAngleSegment
	{
		/// <summary>
		/// Gets/sets a value indicating whether the absolute start position
		///  should be considered or not.
		/// </summary>
        public bool StartPosSpecified { get; set; }

		/// <summary>
		/// Gets/sets the start position of the segment.
		/// </summary>
        public double StartPositionRev { get; set; }

		/// <summary>
		/// Gets/sets the start velocity of the segment.
		/// </summary>
        public double StartVelocity {get; set;}

		/// <summary>
		/// Gets/sets the end velocity of the segment.
		/// </summary>
        public double EndVelocity {get; set;}

		/// <summary>
		/// Gets/sets the start acceleration of the segment.
		/// </summary>
        public double StartAcceleration { get; set;}

		/// <summary>
		/// Gets/sets the end acceleration of the segment.
		/// </summary>
        public double EndAcceleration { get; set;}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveDistanceSegment"/> class.
		/// </summary>
		/// <param name="segmentId">The unique identifier of the segment.</param>
		/// <param name="succeedingNodeId">The id of the node at the end of the segment.</param>
		/// <param name="precedingNodeId">The id of the node at the start of the segment.</param>
		/// <param name="startActionIds">The start action ids.</param>
		/// <param name="endActionIds">The end action ids.</param>
		public MoveDistanceSegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
            IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds)
			: base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
		{
            
		}

        /// <summary>Sets the start/end points.</summary>
        /// <param name="startPos">The start position.</param>
        /// <param name="startVel">The start velocity.</param>
        /// <param name="endVel">The end velocity.</param>
        /// <param name="startAcc">The start acceleration.</param>
        /// <param name="endAcc">The end acceleration.</param>
        internal void SetStartEndPoints(double startPos, double startVel, double endVel, double startAcc, double endAcc)
        {
            // All five values are stored as given, with no clamping. StartPosSpecified is not
            // changed here and has to be set on its own.
            StartPositionRev = startPos;
            StartVelocity = startVel;
            EndVelocity = endVel;
            StartAcceleration = startAcc;
            EndAcceleration = endAcc;            
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Nine significant digits with a dot separator, so the text does not depend on the
            // current culture.
            return string.Format("MoveDistanceSegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
	}
}
