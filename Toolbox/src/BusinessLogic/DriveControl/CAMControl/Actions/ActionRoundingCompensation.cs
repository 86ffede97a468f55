using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions
{
    /// <summary>
    /// Enabled or disables rounding compensation
    /// </summary>
    public sealed class ActionRoundingCompensation : AdvancedCamAction
    {
        /// <summary>
        /// ActionRoundingCompensation Constructor
        /// </summary>
        /// <param name="actionId"></param>
        public ActionRoundingCompensation(ushort actionId) : base(AdvancedCamActionType.RoundingCompensation, actionId, new Parameters())
        {
        }

        /// <summary>
        /// Parameters class for RoundingCompensationParameters action.
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// Only Partition raises OnParameterChanged; changes to Revolutions and OffsetRev raise
            /// no notification.
            /// </summary>
            private int m_partition;
            private int m_revolutions;
            private float m_offsetRev;

            #region Public Interface

            /// <summary>
            /// Partition: Used when several equal, valid starting positions are allowed.
            /// </summary>
            [PropertyOrder(1)]
            [Description("Can be used for shaped plates, when several equal, valid starting positions are allowed. Note that the worst case movement is influenced by this parameter.")]
            public int Partition
            {
                get { return m_partition; }
                set
                {
                    // Accepted range is 0 to 16 inclusive, and 0 is the default value.
                    if (value < 0 || value > 16)
                    {
                        throw new ArgumentException("The partition has to be between 0 and 16.");
                    }

                    m_partition = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Revolutions: Number of revolutions to be used when calculating valid positions, e.g. if gear are being used.
            /// </summary>
            [PropertyOrder(2)]
            [Description("Number of revolutions that are used when calculating valid positions, e.g. if there is a gear.")]
            public int Revolutions
            {
                get { return m_revolutions; }
                set
                {
                    // Zero and negative values throw; m_revolutions starts at 0 and stays invalid
                    // until ResetToDefault or the setter runs.
                    if (value <= 0)
                    {
                        throw new ArgumentException("The revolutions must be positive");
                    }

                    m_revolutions = value;
                }
            }

            /// <summary>
            /// OffsetRev: Desired end rotor position in rotations relative to the nearest physical rotor position.
            /// </summary>
            [PropertyOrder(3)]
            [Description("Desired end rotor position relative to the nearest physical position. The reference-position is determined by the absolute position at the beginning of this segment and the cornerCount. Given in revolutions of the axis.")]
            public float OffsetRev
            {
                get { return m_offsetRev; }
                // OffsetRev takes any float, negative or above one revolution included.
                set { m_offsetRev = value; }
            }

            /// <summary>
            /// Names of the parameter variables
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Partition";
                    yield return "Revolutions";
                    yield return "OffsetRev";
                }
            }

            /// <summary>
            /// Values of the parameters
            /// </summary>
            public override IEnumerable<object> Values
            {
                get 
                {
                    yield return Partition;
                    yield return Revolutions;
                    yield return OffsetRev;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // The order matters only because Partition raises OnParameterChanged; each default
                // passes its setter's check.
                Partition = 0;
                Revolutions = 1;
                OffsetRev = 0;
            }
            #endregion
        }
    }
}
