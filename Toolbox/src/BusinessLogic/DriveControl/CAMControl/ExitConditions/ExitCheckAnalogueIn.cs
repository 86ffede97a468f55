using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
	/// <summary>
	/// Exit condition that is checked if the analogue input exceeded or underran a given threshold.
	/// 
	/// </summary>
	public class ExitCheckAnalogueIn : AdvancedCamExitCondition
	{
		/// <summary>
		/// Parameters of the exit condition.
		/// 
		/// </summary>
		public class Parameters : AdvancedCamParameters
		{
			/// <summary>
			/// The selected input.
			/// 
			/// </summary>
			private byte m_input;
			/// <summary>
			/// Gets/sets the selected input.
			/// Has to be within the range from 1 to 2.
			/// 
			/// </summary>
			[PropertyOrder(1)]
			[Description("Selects if the first or the second digital input counter is affected.")]
			public byte Input
			{
				get
				{
					return this.m_input;
				}
				set
				{
					// Only 1 and 2 are accepted. Any other value throws and keeps the previous
					// input, which is 0 until the first assignment or ResetToDefault.
					if (value < 1 || value > 2)
					{
						throw new ArgumentException("The input value can only be set to 1 or 2.");
					}
					m_input = value;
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
                    yield return "Input";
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
                    // This order must match Names: input, threshold, condition.
                    yield return Input;
                    yield return Threshold;
                    yield return Condition;
                }
            }
            /// <summary>
            /// The selected threshold.
            /// 
            /// </summary>
            private float m_threshold;
            /// <summary>
            /// Gets/sets the selected threshold.
            /// Has to be between 0 and 1.
            /// 
            /// </summary>
            [Description("Threshold to be exceeded or underrun. Scaled from 0 to 1.")]
            [PropertyOrder(2)]
            public float Threshold
            {
                get
                {
                    return this.m_threshold;
                }
                set
                {
                    // Both bounds are inclusive, so 0 and 1 are accepted and 1.01 throws. A
                    // rejected value leaves the previous threshold in place.
                    if (value < 0 || value > 1)
                    {
                        throw new ArgumentException("The threshold value should be between 0 and 1.");
                    }
                    m_threshold = value;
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
            [PropertyOrder(3)]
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
                // Defaults go through the property setters, so they must satisfy the same range
                // checks.
                Input = 1;
                // Mid-scale of the 0 to 1 range.
                Threshold = 0.5f;
                // The default exits once the input goes above the threshold.
                Condition = enumExitCondition.above;
            }
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="ExitCheckAnalogueIn"/> class.
        /// 
        /// </summary>
        /// <param name="exitId">
        /// The exit Id.
        /// 
        /// </param>
        public ExitCheckAnalogueIn(ushort exitId) : base(AdvancedCamExitType.CheckAnalogueInputEvent, exitId, new Parameters()) {}

	}
}
