using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
    /// <summary>
    /// Exit Check Velocity Limit Represent a velocity based exit condition.
    /// </summary>
    public class ExitCheckVelocityLimit : AdvancedCamExitCondition
    {
        /// <summary>
        /// Exit Check Velocity Limit Constructor
        /// </summary>
        /// <param name="exitId"> Exit ID to put the new exit condition. Index dictates the order of exit condition.</param>
        public ExitCheckVelocityLimit(ushort exitId) : base(AdvancedCamExitType.VelocityBelowLimit, exitId, new Parameters())
        {
        }

        /// <summary>
        /// Represent the velocity limit exit condition.
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// Threshold has no range check here, so any float, negative values included, is stored
            /// as given.
            /// </summary>
            private float m_threshold;
            /// <summary>
            /// Not set by the constructor, so until ResetToDefault runs it holds the enum's zero
            /// value.
            /// </summary>
            private enumExitCondition m_condition;


            #region Public Interface

            /// <summary>
            /// Threshold:Threshold to be exceeded or underrun. Is given in rps.
            /// </summary>
            [PropertyOrder(1)]
            [Description("Velocity threshold to be exceeded or underrun. The velocity has to be given in rps.")]
            public float Threshold
            {
                get { return m_threshold; }
                set { m_threshold = value; }
            }

            /// <summary>
            /// Condition: Determines if the exit condition should leave when velocity is underrun or exceeded.
            /// </summary>
            [PropertyOrder(2)]
            [Description("Selects if the segment should left if the threshold has been exceeded or underrun.")]
            public enumExitCondition Condition
            {
                get { return m_condition; }
                set { m_condition = value; }
            }

            /// <summary>
            /// Names of members defined by Velocity Limit Parameters class.
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    // Names and Values must stay the same length and in the same order, because
                    // each name pairs with the value at the same position.
                    yield return "Threshold";
                    yield return "Condition";
                }
            }

            /// <summary>
            /// Parameter member values.
            /// </summary>
            public override IEnumerable<object> Values
            {
                get
                {
                    // Threshold goes out as a boxed float and Condition as a boxed
                    // enumExitCondition.
                    yield return Threshold;
                    yield return Condition;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // Defaults are 500 rps with leave-on-exceed; neither setter validates, so this
                // reset cannot throw.
                Threshold = 500;
                Condition = enumExitCondition.above;
            }
            #endregion
        }
    }
}
