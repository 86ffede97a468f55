using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Describes a segment whose motion is defined by a time based polynomial.
    /// 
    /// </summary>
    public class TimePoly : Isd510EventSegment, ITimePoly
    {
        /// <summary>
        /// The representation of the segment. 
        /// </summary>
        public SegmentRepresentation Representation { get; private set; }

        /// <summary>
        /// The coefficients of the polynomial.
        /// 
        /// </summary>
        private List<double> m_coefficients = new List<double>();
		/// <summary>
		/// Gets the coefficients of the fractional polynomial.
		/// 
		/// </summary>
        public ReadOnlyCollection<double> Coefficients
        {
            // Returns a wrapper over the current list. It reflects a later SetCoefficients call.
            get { return m_coefficients.AsReadOnly(); }
            // Copies the given values into a new list, unlike the six-argument constructor, which
            // keeps the caller's list.
            internal set { m_coefficients = new List<double>(value); }
        }
		/// <summary>
		/// Gets the order of the polynomial.
		/// 
		/// </summary>
		/// <returns>
		/// The order of the polynomial.
		/// 
		/// </returns>
		public ushort OrderOfPolynomial
        {
            // Fixed at 5 no matter how many coefficients are stored.
            get { return 5; }
        }

        /// <summary>
        /// The change in position during this segment.
        /// 
        /// </summary>
        public double DeltaAngle { get; set; }

        /// <summary>
        /// The start velocity of the segment in rotor revolutions.
        /// 
        /// </summary>
        public double StartVel { get; set; }

        /// <summary>
        /// The end velocity of the segment in rotor revolutions.
        /// 
        /// </summary>
        public double EndVel { get; set; }

        /// <summary>
        /// The start acceleration of the segment in rotor revolutions.
        /// 
        /// </summary>
        public double StartAcc { get; set; }

        /// <summary>
        /// The end acceleration of the segment in rotor revolutions.
        /// 
        /// </summary>
        public double EndAcc { get; set; }

		/// <summary>
		/// Type of segment inicialization 
		/// 
		/// </summary>
		public override PolyType Type { get; set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="TimePoly"/> class.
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
		public TimePoly(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
            IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds)
            : this(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds, new List<double>())
        {
            // The chained constructor runs first and sets Coefficient. This line then overrides
            // it, so this form ends up as StartEndPoint.
            Representation = SegmentRepresentation.StartEndPoint;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="TimePoly"/> class.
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
		/// <param name="coefficients">
		/// The coefficients of the polynomial.
		/// 
		/// </param>
		public TimePoly(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
            IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds, List<double> coefficients)
            : base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
        {
            // Keeps the caller's list itself, not a copy. Later changes to that list show in
            // Coefficients, and SetCoefficients clears and refills it.
            m_coefficients = coefficients;
            // A segment built from coefficients is marked Coefficient. Only the shorter
            // constructor changes this afterwards.
            Representation = SegmentRepresentation.Coefficient;
        }

        /// <summary>
        /// Sets the coefficients.
        /// 
        /// </summary>
        /// <param name="coefficients">
        /// The coefficients of the polynome (list has to contain exactly 5 coefficients).
        /// 
        /// </param>
        public void SetCoefficients(params double[] coefficients)
        {
            // Exactly five values are required. Any other count throws before anything changes.
            if (coefficients.Length != 5)
            {
                throw new ArgumentException();
            }

            // Validation comes first, so a rejected call keeps the previous coefficients.
            m_coefficients.Clear();
            // Stored as doubles without rounding, unlike the float coefficients of the guide
            // segments.
            m_coefficients.AddRange(coefficients);
        }

        /// <summary>
        /// Sets the start/end points.
        /// 
        /// </summary>
        /// <param name="startPosRev">
        /// The start position in revolutions.
        /// 
        /// </param>
        /// <param name="deltaAngle">
        /// The change in position.
        /// 
        /// </param>
        /// <param name="startVel">
        /// The start velocity.
        /// 
        /// </param>
        /// <param name="endVel">
        /// The end velocity.
        /// 
        /// </param>
        /// <param name="startAcc">
        /// The start acceleration.
        /// 
        /// </param>
        /// <param name="endAcc">
        /// The end acceleration.
        /// 
        /// </param>
        internal void SetStartEndPoints(float startPosRev, float deltaAngle, float startVel, float endVel, float startAcc, float endAcc)
        {
            // StartPositionRev is inherited. The float arguments are widened to double without
            // loss.
            StartPositionRev = startPosRev;
            DeltaAngle = deltaAngle;
            StartVel = startVel;
            EndVel = endVel;
            StartAcc = startAcc;
            EndAcc = endAcc;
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
            // Nine significant digits with a dot separator, so the output is the same on every
            // locale.
            return string.Format("TimePoly: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
    }
}
