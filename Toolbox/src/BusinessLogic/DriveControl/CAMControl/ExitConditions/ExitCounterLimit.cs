using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
    /// <summary>
    /// Exit Counter Limit Represent a counter based exit condition.
    /// </summary>
    public class ExitCounterLimit : AdvancedCamExitCondition
    {
        /// <summary>
        /// Exit Counter Limit Constructor
        /// </summary>
        /// <param name="exitId">
        /// Exit ID to put the new exit condition. Index dictates the order of exit condition.
        /// </param>
        public ExitCounterLimit(ushort exitId) : base(AdvancedCamExitType.CounterExceedsLimits, exitId, new Parameters())
        {
        }

        /// <summary>
        /// Represent the counter limit parameters exit condition.
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// The field starts at 0, a value the Input setter refuses, so it stays out of the 1..2
            /// range until ResetToDefault or the setter runs.
            /// </summary>
            private byte m_input;
            private float m_threshold;


            #region Public Interface

            /// <summary>
            /// Input: Selects if the first or the second digital input counter is affected.
            /// </summary>
            [PropertyOrder(1)]
            [Description("Selects if the first or the second digital input counter is affected.")]
            public byte Input
            {
                get { return m_input; }
                set
                {
                    // Only 1 and 2 are accepted, one for each digital input counter; 0 and
                    // anything above 2 throw before the field changes.
                    if (value < 1 || value > 2)
                    {
                        throw new ArgumentException("The input value can only be set to 1 or 2.");
                    }

                    m_input = value;
                }
            }

            /// <summary>
            /// Threshold: Defines the threshold value for the counter (greater or equal).
            /// </summary>
            [PropertyOrder(2)]
            [Description("Defines the threshold of the counter (greater or equal).")]
            public float Threshold
            {
                get { return m_threshold; }
                // Threshold is stored unchecked, so negative or fractional values pass through to
                // the counter comparison.
                set { m_threshold = value; }
            }

            /// <summary>
            /// Names of members defined by Counter Limit Parameters class.
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    // Names and Values are read in step, so any added member must go into both at
                    // the same position.
                    yield return "Input";
                    yield return "Threshold";
                }
            }

            /// <summary>
            /// Parameter member values.
            /// </summary>
            public override IEnumerable<object> Values
            {
                get
                {
                    yield return Input;
                    yield return Threshold;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // Input must be set through the validating setter; 1 selects the first counter and
                // passes the range check.
                Input = 1;
                Threshold = 500;
            }
            #endregion

        }
    }
}
