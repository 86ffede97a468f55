using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2
{
    namespace Elements
    {
        /// <summary>
        /// Common interface to all Curve types that have a MasterScaling numerator and denominator.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public interface IMasterScalingNumDenom
        {
            //property for MasterScaling
            int? MasterScalingNumerator { get; set; }
            //property for MasterScaling
            int? MasterScalingDenominator { get; set; }
        }
    }
}
