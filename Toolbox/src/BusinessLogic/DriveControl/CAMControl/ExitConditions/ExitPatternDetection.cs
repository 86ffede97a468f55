using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions
{
    /// <summary>
    /// ExitPatternDetection Represents an exit condition where the parameters are based on Pattern Detection.
    /// </summary>
    public class ExitPatternDetection : AdvancedCamExitCondition
    {
        /// <summary>
        /// ExitPatternDetection Constructor
        /// </summary>
        /// <param name="exitId">
        /// Exit ID to put the new exit condition. Index dictates the order of exit condition.
        /// </param>
        public ExitPatternDetection(ushort exitId) : base(AdvancedCamExitType.PatternDetection, exitId, new Parameters())
        {
        }

        /// <summary>
        /// Parameters class for the ExitPatternDetection class.
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// Input and Subsample start at 0, which Input rejects and Subsample accepts;
            /// ResetToDefault moves both to 1.
            /// </summary>
            private byte m_input;
            private float m_threshold;
            private byte m_subsample;
            /// <summary>
            /// Initialised to 1 because the setter refuses 0, so CheckLength never reads back a
            /// value the setter would reject.
            /// </summary>
            private ushort m_checkLength = 1;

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
            /// Threshold: Threshold for the sensor signal in %. Negative values are used for inverse mark polarity.
            /// </summary>
            [PropertyOrder(2)]
            [Description("Threshold for the sensor signal in %. Negative values are used for inverse mark polarity.")]
            public float Threshold
            {
                get { return m_threshold; }
                set
                {
                    // Accepted range is -100 to 100 inclusive; a negative threshold such as -50
                    // selects inverse mark polarity at 50 %.
                    if (value < -100 || value > 100)
                    {
                        throw new ArgumentException("Threshold out of range. Valid values are between -100 and 100.");
                    }

                    m_threshold = value;
                }
            }

            /// <summary>
            /// Subsample: Subsampling factor for sensor input.
            /// </summary>
            [PropertyOrder(3)]
            [DisplayName("Subsample")]
            [Description(@"Subsampling factor for sensor input.
1: 16kHz or 20kHz
2: 8kHz or 10 kHz
4: 4kHz or 5 kHz
8: 2kHz or 2.5  kHz
16: 1kHz or 1.25 kHz
")]
            public byte Subsample
            {
                get { return m_subsample; }
                set
                {
                    // The only check is an upper bound of 16, so 0 and values between the listed
                    // factors, such as 3, are stored as given.
                    if (value > 16)
                    {
                        throw new ArgumentException("Subsample out of range. Valid values are between 0 and 4.");
                    }

                    m_subsample = value;
                }
            }

            /// <summary>
            /// Check Length: Number of consecutive descending correlation samples after correlation maximum.
            /// </summary>
            [PropertyOrder(4)]
            [DisplayName("Check Length")]
            [Description("Number of consecutive descending correlation samples after correlation maximum.")]
            public ushort CheckLength
            {
                get { return m_checkLength; }
                set
                {
                    // Range is 1 to 1000 inclusive; 0 is refused, so at least one descending
                    // sample always follows the correlation maximum.
                    if (value < 1 || value > 1000)
                    {
                        throw new ArgumentException("Check Length out of range. Valid values are between 1 and 1000.");
                    }

                    m_checkLength = value;
                }
            }

            /// <summary>
            /// Names of members defined by ExitPatternDetection Parameters class.
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Input";
                    yield return "Threshold";
                    yield return "Subsample";
                    // This entry matches the DisplayName "Check Length", not the property name
                    // CheckLength, so any lookup by property name will not find it.
                    yield return "Check Length";
                }
            }

            /// <summary>
            /// Parameter member values.
            /// </summary>
            public override IEnumerable<object> Values
            {
                get
                {
                    // Values follow the order of Names: Input, Threshold, Subsample, then
                    // CheckLength.
                    yield return Input;
                    yield return Threshold;
                    yield return Subsample;
                    yield return CheckLength;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                Input = 1;
                // Every default lies inside its setter's range, so this reset cannot throw.
                Threshold = 50;
                Subsample = 1;
                CheckLength = 1;
            }
            #endregion
        }
    }
}
