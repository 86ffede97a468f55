using System;
using System.Collections.Generic;
using System.Globalization;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Describes a segment where active friction compensation is done.
    /// </summary>   
    public class FrictionSegment : Isd510EventSegment
	{
        /// <summary>
        /// Gets/sets the lower velocity to use for friction compensation.
        /// </summary>
        public double VelocityLow { get; set; }
        /// <summary>
        /// Gets/sets the higher velocity to use for friction compensation. 
        /// This value has to be greater or equal to the low velocity.
        /// </summary>
        public double VelocityHigh { get; set; }
        /// <summary>
        /// Determines if the high velocity should be considered.
        /// </summary>
        public bool VelocityHighSpecified { get; set; }

        /// <summary>
        /// Selects if torque compensation should be effected by current friction compensation.
        /// </summary>
        public bool DoCompensation { get; set; }

        /// <summary>
        /// Gets/sets the acceleration to use for speed acceleration matching with the guide. 
        /// The unit in the ddei is U/s^2.
        /// </summary>
        public float Acceleration { get; set; }
        /// <summary>
        /// Gets/sets the deceleration to use for speed acceleration matching with the guide. 
        /// The unit in the ddei is U/s^2.
        /// </summary>
        public float Deceleration { get; set; }

        /// <summary>
        /// Gets/sets the timeout.
        /// The unit in the ddei is 1/s.
        /// </summary>
        public uint Timeout { get; set; }

        /// <summary>
        /// Gets/sets the guide value that should be applied, while the segment is active. 
        /// </summary>
        public float GuideValue
        {
            get { return m_guideValue; }
            // Keeps 0 up to but not including 1 as given. Values below 0 become 0, and values of 1
            // or more become 1.
            set 
            {
                // values outside of 0 to <1 are limited to 0 or 1
                if ((value < 0f) || (value >= 1f))
                {
                    // This branch only runs for values outside the range. Every negative value
                    // lands below 0.5 and every value of 1 or more lands above it. For example,
                    // -0.2 gives 0, 1.0 gives 1 and 3.7 gives 1.
                    if (value < 0.5f)
                    {
                        m_guideValue = 0f;
                    }
                    else
                    {
                        m_guideValue = 1f;
                    }
                }
                else
                {
                    // Values inside the range, such as 0.999, are stored unchanged.
                    m_guideValue = value;
                }
            }
        }
        /// <summary>
        /// Tupe of poly od the segment.
        /// 
        /// </summary>
        public  override PolyType Type { get { return PolyType.relative; } set  { /* do nothing. */ } }
		/// <summary>
		/// Initializes a new instance of the <see cref="FrictionSegment"/> class.
		/// </summary>
		/// <param name="segmentId">The unique identifier of the segment.</param>
		/// <param name="succeedingNodeId">The id of the node at the end of the segment.</param>
		/// <param name="precedingNodeId">The id of the node at the start of the segment.</param>
		/// <param name="startActionIds">The start action ids.</param>
		/// <param name="endActionIds">The end action ids.</param>
		public FrictionSegment(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
            IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds)
            : base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
		{
		}
        /// <summary>
        /// The guide that is applied during the segment.
        /// 
        /// </summary>
        private float m_guideValue;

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
            // separator, independent of culture.
            return string.Format("FrictionSegment: ID={0}, precNode={1}, succNode={2}, startPos={3}", Id, PrecedingNodeId, SucceedingNodeId, StartPositionRev.ToString("G9", CultureInfo.InvariantCulture));
        }
    }
}
