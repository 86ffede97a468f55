/*
 * Describes a cam action that overwrites one of two control parameter sets with new controller
 * gains. The action gives its base class a Parameters object. That object keeps the chosen set as
 * a zero-based index but shows and validates it one-based, and it holds the result of Copy() on
 * the values passed in. Each editable property writes straight through to that ControlParameters
 * instance and then raises OnParameterChanged when a handler is attached. Names and Values list
 * the same nine entries in the same order, so a caller can pair them by position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions
{
    /// <summary>
    /// Manages changing control parameter set
    /// </summary>
	public sealed class ActionChangeCtrlParamSet : AdvancedCamAction
	{
        /// <summary>
        /// ActionChangeCtrlParamSet Constructor
        /// </summary>
        /// <param name="actionId">Action ID for sorting new action in list of actions</param>
        /// <param name="controlSetIndex">Control set index to be replaced</param>
        /// <param name="parameterValues">Value(s) of the control parameters to be replaced the parameter set with</param>
		public ActionChangeCtrlParamSet(ushort actionId, int controlSetIndex, ControlParameters parameterValues) : base(AdvancedCamActionType.ChangeCtrlParamSet, actionId, new Parameters(controlSetIndex, parameterValues))
		{
		}

        /// <summary>
        /// Parameters class for ChangeCtrlParamSet action.
        /// </summary>
		public class Parameters : AdvancedCamParameters
		{
            /// <summary>
            /// Zero-based form of the set number; only 0 or 1 can be stored, because every write
            /// goes through the ControlSetIndex setter.
            /// </summary>
            private int m_controlSetIndex;

            #region Public Interface

            /// <summary>
            /// Control Set Index: Index of the control set to manage.
            /// </summary>
            [PropertyOrder(0)]
            [DisplayName("Control parameter set")]
            [Description("The number of the control parameter set to change.")]
            public int ControlSetIndex
            {
                // Converts back to one-based on read: a stored 1 is shown as set 2.
                get { return m_controlSetIndex + 1; }
                set
                {
                    // Both bounds are checked before anything is stored, so a rejected value such
                    // as 0 or 3 leaves the field unchanged and raises no notification.
                    if (value < 1 || value > 2)
                    {
                        // This also fires during construction, so both the Parameters constructor
                        // and the action constructor fail for any index other than 1 or 2.
                        throw new ArgumentOutOfRangeException("The control set index has to be either 1 or 2");
                    }

                    // Stores the one-based input as zero-based, e.g. 2 becomes 1; the getter adds
                    // the 1 back.
                    m_controlSetIndex = value - 1;
                    // Notification comes after the store, so a handler reading ControlSetIndex
                    // sees the new value; with no handler attached nothing is called.
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// ActionChangeCtrlParamSet Parameters Constructor
            /// </summary>
            /// <param name="controlSetIndex">Control set index of new control parameter set</param>
            /// <param name="parameterValues">Value(s) of the control set</param>
            public Parameters(int controlSetIndex, ControlParameters parameterValues)
            {
                // The index is set first through the validating property, so an out-of-range
                // number throws before any parameter values are copied.
                ControlSetIndex = controlSetIndex;
                // Holds the result of Copy() rather than the argument itself; every property below
                // reads and writes this stored instance.
                ParameterValues = parameterValues.Copy();
            }

            /// <summary>
            /// ControlParameters: representation of set of control parameters
            /// </summary>
            [Browsable(false)]
            internal ControlParameters ParameterValues { get; set; }

            /// <summary>
            /// Speed Proportional
            /// </summary>
            [PropertyOrder(1)]
            [Description("Speed controller Proportional")]
            public float SpeedP
            {
                // These accessors rely on ParameterValues having been assigned by the constructor.
                get { return ParameterValues.SpeedP; }
                set
                {
                    ParameterValues.SpeedP = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Speed Integral
            /// </summary>
            [PropertyOrder(2)]
            [Description("Speed controller Integral")]
            public float SpeedI
            {
                get { return ParameterValues.SpeedI; }
                set
                {
                    ParameterValues.SpeedI = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Speed Differential
            /// </summary>
            [PropertyOrder(3)]
            [Description("Speed controller Differential")]
            public float SpeedD
            {
                get { return ParameterValues.SpeedD; }
                set
                {
                    ParameterValues.SpeedD = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Speed Controller Inertia
            /// </summary>
            [PropertyOrder(4)]
            [Description("Speed Controller Inertia")]
            public float Inertia
            {
                get { return ParameterValues.Inertia; }
                set
                {
                    ParameterValues.Inertia = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Position Proportional
            /// </summary>
            [PropertyOrder(5)]
            [Description("Position controller Proportional")]
            public float PositionP
            {
                get { return ParameterValues.PositionP; }
                set
                {
                    ParameterValues.PositionP = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Position Integral
            /// </summary>
            [PropertyOrder(6)]
            [Description("Position controller Integral")]
            public float PositionI
            {
                get { return ParameterValues.PositionI; }
                set
                {
                    ParameterValues.PositionI = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Position Differential
            /// </summary>
            [PropertyOrder(7)]
            [Description("Position controller Differential")]
            public float PositionD
            {
                get { return ParameterValues.PositionD; }
                set
                {
                    ParameterValues.PositionD = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Speed Feed Forward
            /// </summary>
            [PropertyOrder(8)]
            [Description("Velocity Feed Forward")]
            public float SpeedFFW
            {
                // Shown as speed feed-forward but kept in the set's PositionFeedForward field;
                // Values and ResetToDefault use the same field.
                get { return ParameterValues.PositionFeedForward; }
                set
                {
                    ParameterValues.PositionFeedForward = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Parameter Names
            /// </summary>
            public override IEnumerable<string> Names
            {
                // Iterator: the nine labels are produced again on each enumeration and line up
                // one-to-one with Values, starting with the set index.
                get
                {
                    yield return "Control set index";

                    yield return "Speed P";
                    yield return "Speed I";
                    yield return "Speed D";
                    yield return "Inertia";

                    yield return "Position P";
                    yield return "Position I";
                    yield return "PositionD";

                    yield return "SpeedFFW";
                }
            }

            /// <summary>
            /// Parameters values
            /// </summary>
            public override IEnumerable<object> Values
            {
                // Evaluated lazily, so the values reflect the state at enumeration time. The index
                // comes out one-based, and the gains are read from ParameterValues directly
                // without raising notifications.
                get
                {
                    yield return ControlSetIndex;

                    yield return ParameterValues.SpeedP;
                    yield return ParameterValues.SpeedI;
                    yield return ParameterValues.SpeedD;
                    yield return ParameterValues.Inertia;

                    yield return ParameterValues.PositionP;
                    yield return ParameterValues.PositionI;
                    yield return ParameterValues.PositionD;

                    yield return ParameterValues.PositionFeedForward;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // Each assignment goes through its setter, so a reset raises OnParameterChanged
                // once per field, eight times in all when a handler is attached; the control set
                // index is left as it was.
                SpeedP = 0.02f;
                SpeedI = 0.05f;
                SpeedD = 0f;
                Inertia = 0f;

                PositionP = 10f;
                PositionI = 0f;
                PositionD = 0f;

                SpeedFFW = 100f;
            }
            #endregion
        }
    }
}
