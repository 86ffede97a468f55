using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2
{
    namespace Elements
    {
        /// <summary>
        /// Common interface to all Curve types that have a SlaveScaling numerator and denominator.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public interface ISlaveScalingNumDenom
        {
            /// <summary>
            /// Nullable, so an implementing curve may leave the slave scaling numerator without a
            /// value.
            /// </summary>
            int? SlaveScalingNumerator { get; set; }

            /// <summary>
            /// Nullable like the numerator.
            /// </summary>
            int? SlaveScalingDenominator { get; set; }
        }
    }
}
