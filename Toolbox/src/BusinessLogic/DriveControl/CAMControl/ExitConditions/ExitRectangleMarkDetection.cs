using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
    /// <summary>
    /// ExitRectangleMarkDetection Object represents an exit condition where parameters are dictating the Rectangle Mark Detection.
    /// </summary>
    public class ExitRectangleMarkDetection : AdvancedCamExitCondition
    {
        /// <summary>
        /// ExitRectangleMarkDetection Constructor
        /// </summary>
        /// <param name="exitId">
        /// Exit ID to put the new exit condition. Index dictates the order of exit condition.
        /// </param>
        public ExitRectangleMarkDetection(ushort exitId) : base(AdvancedCamExitType.RectangleMarkDetection, exitId, new Parameters())
        {
        }

        /// <summary>
        /// Modes of Rectangle Mark Detection
        /// </summary>
        public enum RectMarkDetModeParam { analogue, digital }

        /// <summary>
        /// Parameters class of the exit.
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// MinLength and MaxLength both start at 0, which meets the rule that MinLength never
            /// exceeds MaxLength.
            /// </summary>
            private byte m_input;
            private float m_threshold;
            private ushort m_minLength;
            private ushort m_maxLength;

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
                    if (value < 1 || value > 2)
                    {
                        throw new ArgumentException("The input value can only be set to 1 or 2.");
                    }

                    m_input = value;
                }
            }

            /// <summary>
            /// Mode: Specifies signal source. 
            /// </summary>
            [PropertyOrder(2)]
            [Description("Specifies the signal source.")]
            public RectMarkDetModeParam Mode { get; set; }

            /// <summary>
            /// Threshold: Threshold for the sensor signal in %. Negative values are used for inverse mark polarity.
            /// </summary>
            [PropertyOrder(3)]
            [Description("Threshold for the sensor signal in %. Negative values are used for inverse mark polarity.")]
            public float Threshold
            {
                // Same -100 to 100 rule as the pattern detection threshold, where a negative sign
                // means inverse mark polarity.
                get { return m_threshold; }
                set
                {
                    if (value < -100 || value > 100)
                    {
                        throw new ArgumentException("Threshold out of range. Valid values are between -100 and 100.");
                    }

                    m_threshold = value;
                }
            }

            /// <summary>
            /// MinLength: Minimum length of a mark in number of samples.
            /// </summary>
            [PropertyOrder(4)]
            [DisplayName("Minimum Length")]
            [Description("Specifies the minimum length that is recognized as a mark; Given in number of samples.")]
            public ushort MinLength
            {
                get { return m_minLength; }
                set
                {
                    // MinLength is clamped to the current MaxLength without any error, so it can
                    // never exceed it; for example, with MaxLength 400, setting 500 stores 400.
                    m_minLength = Math.Min(value, m_maxLength);
                }
            }

            /// <summary>
            /// MaxLength: Maximum length of a mark in number of samples.
            /// </summary>
            [PropertyOrder(5)]
            [DisplayName("Maximum Length")]
            [Description("Specifies the maximum length that is recognized as a mark; Given in number of samples.")]
            public ushort MaxLength
            {
                get { return m_maxLength; }
                set
                {
                    // Lowering MaxLength drags MinLength down with it, so the rule MinLength <=
                    // MaxLength holds after either setter runs.
                    m_maxLength = value;
                    if (m_minLength > m_maxLength)
                    {
                        m_minLength = m_maxLength;
                    }
                }
            }

            /// <summary>
            /// Names of members defined by RectangleMarkDetection Parameters class.
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Input";
                    // Mode is an auto property with no check, so any RectMarkDetModeParam value,
                    // including one cast from an int, is stored as given.
                    yield return "Mode";
                    yield return "Threshold";
                    yield return "Minimum Length";
                    yield return "Maximum Length";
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
                    yield return Mode;
                    yield return Threshold;
                    yield return MinLength;
                    yield return MaxLength;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                Input = 1;
                Mode = RectMarkDetModeParam.analogue;
                Threshold = 50;

                // MaxLength must be set before MinLength; with MaxLength still 0, MinLength 300
                // would be clamped to 0.
                MaxLength = (400);
                // With MaxLength already at 400, the value 300 is kept unchanged.
                MinLength = (300);

            }
            #endregion

        }
    }
}
