using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
    /// <summary>
    /// Exit condition that is checked if a threshold in rotor distance was exceeded.
    /// 
    /// </summary>
    public class ExitCheckDistanceLimit : AdvancedCamExitCondition
    {
        /// <summary>
        /// Parameters for the exit condition.
        /// 
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// The currently selected threshold.
            /// 
            /// </summary>
            private float m_threshold;
            /// <summary>
            /// Gets/sets the selected threshold.
            /// 
            /// </summary>
            [Description("Distance threshold to be exceeded. Given in revolutions of rotor position.")]
            [PropertyOrder(1)]
            public float Threshold
            {
                get
                {
                    return this.m_threshold;
                }
                set
                {
                    // Any value is stored, including zero and negative numbers. No range is
                    // checked here.
                    m_threshold = value;
                }
            }
            /// <summary>
            /// Gets the names of the parameters.
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    // Names and Values are paired by position, so a new parameter must be added to
                    // both at the same place.
                    yield return "Threshold";
                }
            }
            /// <summary>
            /// Gets the values.
            /// 
            /// </summary>
            public override IEnumerable<object> Values
            {
                get
                {
                    yield return Threshold;
                }
            }
            /// <summary>
            /// Resets the object value to the default value specified in the DDEI Base Schema .
            /// 
            /// </summary>
            public override void ResetToDefault()
            {
                // 500 revolutions of rotor position, following the unit in the description.
                Threshold = 500;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ExitCheckDistanceLimit"/> class.
        /// 
        /// </summary>
        /// <param name="exitId">
        /// The exit Id.
        /// 
        /// </param>
        public ExitCheckDistanceLimit(ushort exitId)
            : base(AdvancedCamExitType.DistanceAboveLimit, exitId, new Parameters())
        { }
    }
}
