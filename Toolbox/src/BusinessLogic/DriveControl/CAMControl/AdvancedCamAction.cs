using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Common base class for advanced cam profile actions
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces")]
    public abstract class AdvancedCamAction
    {
        private readonly AdvancedCamActionType m_type;
        private ushort m_actionId;

        /// <summary>
        /// Gets the <see cref="AdvancedCamActionType"/> for this <see cref="AdvancedCamAction"/>
        /// </summary>
        public AdvancedCamActionType Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Gets or sets the Id of this <see cref="AdvancedCamAction"/>
        /// </summary>
        public ushort ActionId
        {
            get { return m_actionId; }
            set
            {
                // The old Id is passed to the callback so the owning profile can locate the action
                // under its previous key and re-key it.
                ushort oldValue = m_actionId;
                m_actionId = value;
                // The callback is set only after the action has been added to a profile, so Id
                // changes made before that, including the one in the constructor, notify no one.
                if (OnIdChanged != null)
                {
                    OnIdChanged(this, oldValue);
                }
            }
        }

        internal Action<AdvancedCamAction, ushort> OnIdChanged { get; set; }

        /// <summary>
        /// Gets a string array of all parameter names
        /// </summary>
        public IEnumerable<string> ParameterNames { get { return ActionParameters.Names; } }
        /// <summary>
        /// Gets a string array of all parameter values
        /// </summary>
        public IEnumerable<object> ParameterValue { get { return ActionParameters.Values; } }

        /// <summary>
        /// Gets the parameters associated with this <see cref="AdvancedCamAction"/> instance.
        /// </summary>
        public AdvancedCamParameters ActionParameters { get; private set; }

        /// <summary>
        /// Initializes a new base class for <see cref="AdvancedCamAction"/> implementations.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="actionId"></param>
        /// <param name="parameters"></param>
        protected AdvancedCamAction(AdvancedCamActionType type, ushort actionId, AdvancedCamParameters parameters)
        {
            m_type = type;
            // The Id is assigned through the property, but OnIdChanged is still null at this
            // point, so constructing an action never triggers re-keying.
            ActionId = actionId;
            ActionParameters = parameters;
        }

        /// <summary>
        /// Creates an instance of an action for a specific profile
        /// </summary>
        /// <param name="type"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        public static AdvancedCamAction CreateForProfile(AdvancedCamActionType type, AdvancedCamProfile profile)
        {
            AdvancedCamAction action;

            switch (type)
            {
                case AdvancedCamActionType.ChangeCtrlParamSet:
                    // Every action is given the profile's next action Id before it is added, so
                    // its key is fixed at the moment AddAction stores it.
                    action = new Actions.ActionChangeCtrlParamSet(profile.GetNextActionId(), 1, new ControlParameters());
                    break;
                case AdvancedCamActionType.SelectCtrlParamSet:
                    action = new Actions.ActionSelectCtrlParamSet(profile.GetNextActionId(), 1);
                    break;
                case AdvancedCamActionType.SetDigitalOut:
                    action = new Actions.ActionSetDigitalOut(profile.GetNextActionId(), Actions.ActionSetDigitalOut.Parameters.SetDigitalOutValue.on);
                    break;
                case AdvancedCamActionType.RoundingCompensation:
                    action = new Actions.ActionRoundingCompensation(profile.GetNextActionId());
                    break;
                case AdvancedCamActionType.LogValue:
                    action = new Actions.ActionLogValue(profile.GetNextActionId());
                    break;
                case AdvancedCamActionType.DigitalInCounter:
                    action = new Actions.ActionDigitalInCounter(profile.GetNextActionId());
                    break;
                case AdvancedCamActionType.SetFollowSegment:
                    action = new Actions.ActionSetFollowSegment(profile.GetNextActionId());
                    break;



                // An unsupported type yields null, and so does a failed AddAction. Callers must
                // test the result for null; no exception is thrown.
                default:
                    action = null;
                    break;
            }

            if (action != null)
            {
                // The Id-change hook is attached only after a successful add, so an action that
                // was rejected never renumbers entries in the profile.
                if (profile.AddAction(action))
                {
                    action.OnIdChanged = profile.ChangeActionId;
                    return action;
                }
            }

            return null;
        }
    }
}
