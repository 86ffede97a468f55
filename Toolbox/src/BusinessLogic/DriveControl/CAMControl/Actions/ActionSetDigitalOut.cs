using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions
{
    /// <summary>
    /// Selects the digital out
    /// </summary>
	public sealed class ActionSetDigitalOut : AdvancedCamAction
	{
        /// <summary>
        /// ActionSetDigitalOut Constructor
        /// </summary>
        /// <param name="actionId">Action ID for sorting out new Exit action.</param>
        /// <param name="value">The digital output value</param>
		public ActionSetDigitalOut(ushort actionId, Parameters.SetDigitalOutValue value) : base(AdvancedCamActionType.SetDigitalOut, actionId, new Parameters() {Value = value })
		{
		}

        /// <summary>
        /// Parameters class for SetDigitalOut action.
        /// </summary>
        public class Parameters : AdvancedCamParameters
		{
			/// <summary>
			/// Digital output values.
			/// </summary>
			public enum SetDigitalOutValue : int
            {
                /// <summary>
                /// Value set on
                /// </summary>
                on = 0,

                /// <summary>
                /// Value set off
                /// </summary>
                off = 1,

                /// <summary>
                /// Toggle value
                /// </summary>
				toggle = 2,
			}

			/// <summary>
			/// The numbering is on = 0, off = 1, so a default enum value means on and not off.
			/// </summary>
			private SetDigitalOutValue m_value;

            #region Public Interface

            /// <summary>
            /// Digital Out value
            /// </summary>
            [Description("Switches the digital output on, off or changes the current state.")]
            public SetDigitalOutValue Value
            {
                get { return m_value; }
                // Any SetDigitalOutValue is stored without a check, including an int cast outside
                // the three named values.
                set { m_value = value; OnParameterChanged?.Invoke(); }
            }

            /// <summary>
            /// Names of the member variables
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Value";
                }
            }

            /// <summary>
            /// Digital Out value
            /// </summary>
            public override IEnumerable<object> Values
            {
                get 
                {
                    yield return Value;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // Setting on raises OnParameterChanged like any other change.
                Value = SetDigitalOutValue.on;
            }

            #endregion
        }

	}
}
