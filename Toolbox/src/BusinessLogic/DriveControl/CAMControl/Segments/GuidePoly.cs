using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
	/// <summary>
	/// Describes a segment where the guide is used as the master,
	/// </summary>
	public class GuidePoly : Isd510GuideSegment, IGuidePoly
	{
        /// <summary>The coefficients of the polynomial.</summary>
        private List<float> m_coefficients = new List<float>();

        /// <summary>Whether the start position of a relative segment should be considered.</summary>
        private bool m_startPosSpecified = true;

        /// <summary>Gets the coefficients of the fractional polynomial.</summary>
		public ReadOnlyCollection<float> Coefficients 
        {
            // Returns a wrapper over the current list, not a snapshot.
            get { return m_coefficients.AsReadOnly(); }
            // Copies the given values into a new list, so the source can change afterwards without
            // effect.
            internal set { m_coefficients = new List<float>(value); }
        }       
            
		/// <summary>Gets/sets the start position of the segment in degrees.</summary>
		/// <value>The absolute start position in degrees. A rotor revolution equals 360 degrees.</value>
		public double StartPositionDeg {get; set;}

		/// <summary>Gets/sets the start position of the segment in rotor revolutions.</summary>
		/// <value>The absolute start position in rotor revolutions.</value>
		public double StartPositionRev 
        {
            // Only degrees are stored. Revolutions are derived from them, so 720 degrees reads as
            // 2.
            get { return StartPositionDeg / 360; }
            // Stored as degrees, so 1.5 revolutions becomes 540 degrees.
            set { StartPositionDeg = value * 360; }
        }

		/// <summary>Gets/sets the start position of the segment in revolutions.</summary>
		/// <value>The absolute start position in revolutions.</value>
		public int StartPositionUdu
		{
			// The cast truncates toward zero. 540 degrees reads as 1, and -540 degrees reads as
			// -1.
			get { return (int)(StartPositionDeg / 360); }
            // The product is computed in single precision before it is stored in the double degree
            // value.
            set { StartPositionDeg = value * 360f; }
		}

		/// <summary>Gets the order of the polynomial.</summary>
		/// <value>The order of the polynomial.</value>
		public ushort OrderOfPolynomial
		{
			// Fixed at 5 no matter how many coefficients are stored.
			get { return 5; }
		}

        /// <summary>
        /// The representation of the segment. 
        /// </summary>
        public SegmentRepresentation Representation { get; internal set; }
            
		/// <summary>Gets/sets the delta angle in rotor revolutions.</summary>
		/// <value>The delta angle in rotor revolutions.</value>
		public double DeltaAngleRev { get; set; }

		/// <summary>Gets/sets the delta angle in udu.</summary>
		/// <value>The delta angle in udu.</value>
		public int DeltaAngleUdu { get; set; }

		/// <summary>Gets/sets the start velocity.</summary>
		/// <value>The start velocity.</value>
		public double StartVel { get; set; }

		/// <summary>Gets/sets the end velocity.</summary>
		/// <value>The end velocity.</value>
		public double EndVel { get; set; }

		/// <summary>Gets/sets the start acceleration.</summary>
		/// <value>The start acceleration.</value>
		public double StartAcc { get; set; }

		/// <summary>Gets/sets the end acceleration.</summary>
		/// <value>The end acceleration.</value>
		public double EndAcc { get; set; }

		/// <summary>Gets/sets a value indicating whether the absolute start position should be considered or not.</summary>
		/// <value><c>true</c> if the absolute start position should be considered; otherwise, <c>false</c>.</value>
		public bool StartPosSpecified 
        {
            get { 
                    // An absolute poly always reports true, whatever flag is stored.
                    if (Type == PolyType.absolute)
					{
						return true;
					}
					// For other types the stored flag is returned. It starts as true.
					return m_startPosSpecified;
            }
            set
            {
                    // The value is kept only while Type is relative, and assignments made
                    // otherwise are dropped. Set Type first: a flag set while absolute is lost,
                    // and switching back to relative reveals the earlier stored value.
                    if (Type == PolyType.relative)
                    {
                        m_startPosSpecified = value;
                    }
            }
        }       

		/// <summary>
		/// Represent difference between absolut and relative poly 
		/// </summary>
		public PolyType Type { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="GuidePoly"/> class.
		/// </summary>
		/// <param name="segmentId">The unique identifier of the segment.</param>
		/// <param name="succeedingNodeId">The id of the node at the end of the segment.</param>
		/// <param name="precedingNodeId">The id of the node at the start of the segment.</param>
		/// <param name="startActionIds">The start action ids.</param>
		/// <param name="endActionIds">The end action ids.</param>
		public GuidePoly(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
			IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds)
			: base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
		{
            // SetCoefficients does not change Representation: the curve editor hands its computed
            // coefficients to every segment through it. The parser marks a segment read from its
            // coefficients as Coefficient.
            Representation = SegmentRepresentation.StartEndPoint;
		}

        /// <summary>Sets the coefficients.</summary>
        /// <param name="coefficients">The coefficients of the polynome (list has to contain exactly 5 coefficients).</param>
        public void SetCoefficients(params float[] coefficients)
        {
            // Exactly five values are required. Any other count throws before the coefficients are
            // touched.
            if (coefficients.Length != 5)
            {
                throw new ArgumentException();
            }

            // Five float arguments bind to the internal five-parameter overload, which is
            // preferred over the expanded params form, so this call does not recurse.
            SetCoefficients(coefficients[0], coefficients[1], coefficients[2], coefficients[3], coefficients[4]);           
            
        }

        /// <summary>Sets the coefficients.</summary>
        /// <param name="coefficients">The coefficients of the polynome (list has to contain exactly 5 coefficients).</param>
        public void SetCoefficients(params double[] coefficients)
        {
            if (coefficients.Length != 5)
            {
                throw new ArgumentException();
            }

            // The casts to float make this bind to the five-float overload. Five double arguments
            // would bind to this same params method again.
            SetCoefficients((float)coefficients[0], (float)coefficients[1], (float)coefficients[2], (float)coefficients[3], (float)coefficients[4]);
            
        }

        /// <summary>Sets the coefficients.</summary>
        /// <param name="a1">The a1.</param>
        /// <param name="a2">The a2.</param>
        /// <param name="a3">The a3.</param>
        /// <param name="a4">The a4.</param>
        /// <param name="a5">The a5.</param>
        internal void SetCoefficients(float a1, float a2, float a3, float a4, float a5)
        {
            // There is no count check here. Callers pass exactly five values by signature.
            m_coefficients.Clear();

            m_coefficients.Add(a1);
            m_coefficients.Add(a2);
            m_coefficients.Add(a3);
            m_coefficients.Add(a4);
            m_coefficients.Add(a5);       
        }


        /// <summary>
        /// Sets the start/end points.
        /// </summary>
        /// <param name="startPosRev">The start position in revolutions.</param>
        /// <param name="deltaAngle">The delta angle in revolutions.</param>
        /// <param name="startVel">The start velocity.</param>
        /// <param name="endVel">The end velocity.</param>
        /// <param name="startAcc">The start acceleration.</param>
        /// <param name="endAcc">The end acceleration.</param>
        internal void SetStartEndPoints(float startPosRev, float deltaAngle, float startVel, float endVel, float startAcc, float endAcc)
        {
            // Stored through StartPositionRev, so it ends up as degrees: 0.25 revolutions becomes
            // 90 degrees.
            StartPositionRev = startPosRev;
            // Only DeltaAngleRev is set. DeltaAngleUdu is a separate property and keeps its value.
            DeltaAngleRev = deltaAngle;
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
            // StartPositionRev is derived from the stored degrees, then printed with nine
            // significant digits and a dot separator.
            return string.Format("GuidePoly: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }

	}
}
