/*
 * Holds a mutable pair of integers, GMin and GMax, and formats them as text.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class UDUGuideValueFactor
    {
        /// <summary>
        /// Chains to the two-argument constructor, so both values start at zero.
        /// </summary>
        public UDUGuideValueFactor()
            : this(0, 0)
        {
        }

        /// <summary>
        /// Stores the values as given, with no check on their order.
        /// </summary>
        public UDUGuideValueFactor(int gMin, int gMax)
        {
            this.GMin = gMin;
            this.GMax = gMax;
        }

        public int GMin
        {
            get;
            set;
        }

        public int GMax
        {
            get;
            set;
        }

        /// <summary>
        /// For example, GMin 3 and GMax 7 give "(3, 7)".
        /// </summary>
        public override string ToString()
        {
            return String.Format("({0}, {1})", this.GMin, this.GMax);
        }
    }
}
