using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Linq;
using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>Describes a segment that ramps the velocity down to a stop within a brake distance.</summary>
    public class FlyingStopSegment : Isd510GuideSegment, IFlyingStopSegment
	{
        /// <summary>The coefficients of the polynomial.</summary>
        private List<float> m_coefficients = new List<float>();
        /// <summary>Gets the coefficients of the fractional polynomial.</summary>
		public ReadOnlyCollection<float> Coefficients 
        {
            // Returns a wrapper over the current list. Changes made after a later SetCoefficients
            // call are visible through it.
            get { return m_coefficients.AsReadOnly(); }
            // Copies the given values, so later changes to the source collection do not reach this
            // segment.
            internal set { m_coefficients = new List<float>(value); }      
        }        

		/// <summary>Gets a value indicating whether the absolute start position should be considered or not.</summary>
		/// <value><c>true</c> if the absolute start position should be considered; otherwise, <c>false</c>.</value>
		public bool StartPosSpecified { get; set; }

		/// <summary>Gets the start position of the segment.</summary>
		/// <value>The absolute start position in revolutions.</value>
		public double StartPositionRev {get; set;}
		
		/// <summary>Gets the order of the polynomial.</summary>
		/// <value>The order of the polynomial.</value>
		public ushort OrderOfPolynomial
		{
			// Fixed at 5 no matter how many coefficients are stored.
			get { return 5; }
		}

		/// <summary>Gets the start velocity of the segment.</summary>
		public double StartVel {get; set;}

        /// <summary>The distance from the segment boundary to where the flyingstop ramp must start.</summary>
        private double m_brakeDist = 0.1f;
        /// <summary>Gets/sets the brake distance in revolutions.</summary>
		/// <value>The brake distance.</value>
        public double BrakeDist 
        { 
            get 
            { 
                return m_brakeDist; 
            } 
            set 
            { 
                // Clamped to at least 1e-9, so the brake distance is never zero or negative. For
                // example, 0 or -2 becomes 1e-9, while 0.3 stays 0.3.
                m_brakeDist = Math.Max(1e-9, value); 
            } 
        }

        /// <summary>The distance to hold a constant velocity before the ramp.</summary>
        private double m_maxConstDistance = 1.0f;
        /// <summary>the distance to hold a constant velocity before the ramp in rotor revolutions.</summary>
        /// <value>The distance.</value>
        public double MaxConstDistanceRev 
        { 
            get 
            { 
                return m_maxConstDistance; 
            } 
            set 
            { 
                // Clamped to at least 1e-4. For example, 0 becomes 0.0001 and 2.5 stays 2.5.
                m_maxConstDistance = Math.Max(1e-4, value); 
            } 
        }

        /// <summary>
        /// The distance to hold a constant ramp in rotor revolutions
        /// </summary>
        public double BrakeLength { get; set; }

        /// <summary>
        /// The representation of the segment. 
        /// </summary>
        public SegmentRepresentation Representation { get; private set; }
		/// <summary>Initializes a new instance of the <see cref="FlyingStopSegment"/> class.</summary>
		/// <param name="segmentId">The unique identifier of the segment.</param>
		/// <param name="succeedingNodeId">The id of the node at the end of the segment.</param>
		/// <param name="precedingNodeId">The id of the node at the start of the segment.</param>
		/// <param name="startActionIds">The start action ids.</param>
		/// <param name="endActionIds">The end action ids.</param>
		/// <param name="maxConstDist">The distance to hold a constant velocity before the ramp.</param>
		/// <param name="brakeLength">The brake length.</param>
		public FlyingStopSegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
			IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds, float maxConstDist, float brakeLength)
			: base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
        {            
            // Assigned through the property so the constructor argument is clamped as well.
            MaxConstDistanceRev = maxConstDist;
            // BrakeLength is stored as given, with no lower bound.
            BrakeLength = brakeLength;
            Representation = SegmentRepresentation.StartEndPoint;
		}

        /// <summary>Sets the start/end points.</summary>
        internal void SetStartEndPoints(float startVel, float brakeDist)
        {
            // StartVel is stored unchecked. BrakeDist on the next line goes through the clamping
            // setter.
            StartVel = startVel;
            BrakeDist = brakeDist;
            // Setting coefficients never changes Representation, so it stays StartEndPoint for
            // this segment.
            Representation = SegmentRepresentation.StartEndPoint;
        }

        /// <summary>Sets the coefficients.</summary>
        /// <param name="coefficients">The coefficients of the polynome (list has to contain exactly 5 coefficients).</param>
        public void SetCoefficients(params float[] coefficients)
        {
            // Exactly five values are required. Any other count throws before anything changes.
            if (coefficients.Length != 5)
            {
                throw new ArgumentException();
            }
            
            // The count is validated before clearing, so a rejected call keeps the previous
            // coefficients.
            m_coefficients.Clear();
            
            m_coefficients.Add(coefficients[0]);
            m_coefficients.Add(coefficients[1]);
            m_coefficients.Add(coefficients[2]);
            m_coefficients.Add(coefficients[3]);
            m_coefficients.Add(coefficients[4]);           
           
        }

        /// <summary>Sets the coefficients.</summary>
        /// <param name="coefficients">The coefficients of the polynome (list has to contain exactly 5 coefficients).</param>
        public void SetCoefficients(params double[] coefficients)
        {
            if (coefficients.Length != 5)
            {
                throw new ArgumentException();
            }
            m_coefficients.Clear();

            // Each double is rounded to float precision. A value beyond the float range becomes
            // infinity.
            m_coefficients.Add((float)coefficients[0]);
            m_coefficients.Add((float)coefficients[1]);
            m_coefficients.Add((float)coefficients[2]);
            m_coefficients.Add((float)coefficients[3]);
            m_coefficients.Add((float)coefficients[4]);           
           
        }      

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // G9 with the invariant culture prints nine significant digits with a dot as
            // separator, whatever the user's locale. For example, 1.23456789012 becomes
            // "1.23456789".
            return string.Format("FlyingStopSegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
	}
}
