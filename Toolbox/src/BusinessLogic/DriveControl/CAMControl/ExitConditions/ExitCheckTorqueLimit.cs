using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
	/// <summary>
	/// Exit condition that is checked if a torque threshold is exceeded or underrun.
	/// 
	/// </summary>
	public class ExitCheckTorqueLimit : AdvancedCamExitCondition
	{
		/// <summary>
		/// Parameters for the exit condition.
		/// 
		/// </summary>
		public class Parameters : AdvancedCamParameters
		{
			/// <summary>
			/// Selected torque threshold.
			/// 
			/// </summary>
			private float m_threshold;
			/// <summary>
			/// Gets/sets the selected torque threshold in mNm.
			/// 
			/// </summary>
			[Description("Torque threshold to be exceeded or underrun. The torque has to be given in mNm.")]
			[PropertyOrder(1)]
			public float Threshold
			{
				get
				{
					return this.m_threshold;
				}
				set
				{
					// Any value is stored without a range check, including negative torques.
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
                    // Names and Values are paired by position, so both lists must keep the same
                    // order and length.
                    yield return "Threshold";
                    yield return "Condition";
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
                    // This order must match Names: threshold, then condition.
                    yield return Threshold;
                    yield return Condition;
                }
            }
            /// <summary>
            /// The selected condition.
            /// 
            /// </summary>
            private enumExitCondition m_condition;
            /// <summary>
            /// Gets/sets the current selected condition.
            /// 
            /// </summary>
            [Description("Selects if the segment should left if the threshold has been exceeded or underrun.")]
            [PropertyOrder(2)]
            public enumExitCondition Condition
            {
                get
                {
                    return this.m_condition;
                }
                set
                {
                    m_condition = value;
                }
            }
            /// <summary>
            /// Resets the object value to the default value specified in the DDEI Base Schema .
            /// 
            /// </summary>
            public override void ResetToDefault()
            {
                // 500 mNm, following the unit in the description.
                Threshold = 500;
                // The default exits once the torque goes above the threshold.
                Condition = enumExitCondition.above;
            }
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="ExitCheckTorqueLimit"/> class.
        /// 
        /// </summary>
        /// <param name="exitId">
        /// The exit Id.
        /// 
        /// </param>
        public ExitCheckTorqueLimit(ushort exitId) : base(AdvancedCamExitType.TorqueBelowOrAboveLimit, exitId, new Parameters()) {}
	}
}
