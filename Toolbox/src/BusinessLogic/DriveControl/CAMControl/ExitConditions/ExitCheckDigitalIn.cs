using System;
using System.ComponentModel;
using System.Collections.Generic;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
	/// <summary>
	/// Exit condition that is checked after a digital input changes state.
	/// 
	/// </summary>
	public class ExitCheckDigitalIn : AdvancedCamExitCondition
	{
		/// <summary>
		/// Parameters of the exit condition.
		/// 
		/// </summary>
		public class Parameters : AdvancedCamParameters
		{
			/// <summary>
			/// Selected input.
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
                    yield return "Value";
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
                    // This order must match Names: input, then value.
                    yield return Input;
                    yield return Value;
                }
            }
            /// <summary>
            /// The condition of the exit condition.
            /// 
            /// </summary>
            private DigitalInExitEventType m_value;
            /// <summary>
            /// Gets/sets the current selected condition.
            /// 
            /// </summary>
            [PropertyOrder(2)]
            [Description("Switches the digital output on, off or changes the current state.")]
            public DigitalInExitEventType Value
            {
                get
                {
                    return this.m_value;
                }
                set
                {
                    m_value = value;
                }
            }

            /// <summary>
            /// Resets the object value to the default value specified in the DDEI Base Schema .
            /// 
            /// </summary>
            public override void ResetToDefault()
            {
                // Assigned through the setter, so the default must stay within 1 to 2.
                Input = 1;
                // A new instance holds "on", the first enum member, until this reset sets "off".
                Value = DigitalInExitEventType.off;
            }
		}
        /// <summary>
        /// Type of what should happen with digital input
        /// 
        /// </summary>
        public enum DigitalInExitEventType { on, off, toggle }
        /// <summary>
        /// Initializes a new instance of the <see cref="ExitCheckDigitalIn"/> class.
        /// 
        /// </summary>
        /// <param name="exitId">
        /// The exit id.
        /// 
        /// </param>
        public ExitCheckDigitalIn(ushort exitId)
            : base(AdvancedCamExitType.CheckDigitalInputEvent, exitId, new Parameters())
        {}
	}
}
