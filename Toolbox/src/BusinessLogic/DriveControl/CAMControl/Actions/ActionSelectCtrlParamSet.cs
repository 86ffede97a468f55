using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions
{
    /// <summary>
    /// Manages which control set to select
    /// </summary>
	public sealed class ActionSelectCtrlParamSet : AdvancedCamAction
	{
        /// <summary>
        /// ActionSelectCtrlParamSet Constructor
        /// </summary>
        /// <param name="actionId">Action ID for sorting new action in list of actions</param>
        /// <param name="controlSetIndex">Control set index to be selected</param>
		public ActionSelectCtrlParamSet(ushort actionId, int controlSetIndex) : base(AdvancedCamActionType.SelectCtrlParamSet, actionId, new Parameters() {ControlSetIndex = controlSetIndex})
		{
		}

        /// <summary>
        /// Parameters class for SelectCtrlParamSet action.
        /// </summary>
        public class Parameters : AdvancedCamParameters
		{
            /// <summary>
            /// Stored as the one-based set number 1 or 2, unlike ActionChangeCtrlParamSet, which
            /// stores its index zero-based.
            /// </summary>
            private int m_controlSetIndex;

            #region Public Interface

            /// <summary>
            /// Control Set Index: Index of the control set to manage.
            /// </summary>
            [DisplayName("Set")]
            [Description("Switches / selects control parameter set 1 or 2.")]
            public int ControlSetIndex
            {
                get { return m_controlSetIndex; }
                set
                {
                    // Any value other than 1 or 2 throws, so a constructor argument outside that
                    // range makes the object initializer throw.
                    if ((value != 1) && (value != 2))
                    {
                        throw new ArgumentOutOfRangeException("The index of the control set to use has to be either 1 or 2.");
                    }

                    m_controlSetIndex = value;
                    OnParameterChanged?.Invoke();
                }
            }

            /// <summary>
            /// Names of the member variables
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Control set index";
                }
            }

            /// <summary>
            /// Values of the member variables
            /// </summary>
            public override IEnumerable<object> Values
            {
                get
                {
                    yield return ControlSetIndex;
                }
            }

            /// <summary>
            /// Reset the parameters to the default value
            /// </summary>
            public override void ResetToDefault()
            {
                // Raises OnParameterChanged through the setter.
                ControlSetIndex = 1;
            }

            #endregion
        }

	}
}
