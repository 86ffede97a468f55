using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Common base class for advanced cam profile exit conditions
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces")]
    public abstract class AdvancedCamExitCondition
    {
        private readonly AdvancedCamExitType m_type;
        private ushort m_exitId;

        /// <summary>
        /// Gets the <see cref="AdvancedCamExitType"/> for this <see cref="AdvancedCamExitCondition"/>
        /// </summary>
        public AdvancedCamExitType Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Gets or sets the Id of this <see cref="AdvancedCamExitCondition"/>
        /// </summary>
        public ushort ExitId
        {
            get { return m_exitId; }
            set
            {
                // The previous Id is kept so the owning profile can re-key this exit condition
                // when the Id changes.
                ushort oldValue = m_exitId;
                m_exitId = value;
                // Until the exit condition has been added to a profile, this callback is null and
                // setting the Id has no side effect.
                if (OnIdChanged != null)
                {
                    OnIdChanged(this, oldValue);
                }
            }
        }

        internal Action<AdvancedCamExitCondition, ushort> OnIdChanged { get; set; }

        /// <summary>
        /// Gets a string array of all parameter names
        /// </summary>
        public IEnumerable<string> ParameterNames { get { return ExitParameters.Names; } }
        /// <summary>
        /// Gets a string array of all parameter values
        /// </summary>
        public IEnumerable<object> ParameterValue { get { return ExitParameters.Values; } }

        /// <summary>
        /// Gets the parameters associated with this <see cref="AdvancedCamExitCondition"/> instance.
        /// </summary>
        public AdvancedCamParameters ExitParameters { get; private set; }

        /// <summary>
        /// Initializes a new base class for <see cref="AdvancedCamExitCondition"/> implementations.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="exitId"></param>
        /// <param name="parameters"></param>
        protected AdvancedCamExitCondition(AdvancedCamExitType type, ushort exitId, AdvancedCamParameters parameters)
        {
            m_type = type;
            // The Id is set through the property while OnIdChanged is still unset, so construction
            // notifies no one.
            ExitId = exitId;
            ExitParameters = parameters;
        }

        /// <summary>
        /// Creates an instance of an exit condition for a specific profile
        /// </summary>
        /// <param name="type"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        public static AdvancedCamExitCondition CreateForProfile(AdvancedCamExitType type, AdvancedCamProfile profile)
        {
            AdvancedCamExitCondition exit;

            switch (type)
            {
                case AdvancedCamExitType.RectangleMarkDetection:
                    // Each new exit condition takes the profile's next exit Id, which becomes its
                    // key in the profile's exit collection.
                    exit = new ExitRectangleMarkDetection(profile.GetNextExitId());
                    break;
                case AdvancedCamExitType.PatternDetection:
                    exit = new ExitPatternDetection(profile.GetNextExitId());
                    break;
                case AdvancedCamExitType.CheckDigitalInputEvent:
                    exit = new ExitCheckDigitalIn(profile.GetNextExitId());
                    break;
                case AdvancedCamExitType.CounterExceedsLimits:
                    exit = new ExitCounterLimit(profile.GetNextExitId());
                    break;
                case AdvancedCamExitType.CheckAnalogueInputEvent:
                    exit = new ExitCheckAnalogueIn(profile.GetNextExitId());
                    break;
                case AdvancedCamExitType.VelocityBelowLimit:
                    exit = new ExitCheckVelocityLimit(profile.GetNextExitId());
                    break;
                case AdvancedCamExitType.TorqueBelowOrAboveLimit:
                    exit = new ExitCheckTorqueLimit(profile.GetNextExitId());
                    break;
                case AdvancedCamExitType.DistanceAboveLimit:
                    exit = new ExitCheckDistanceLimit(profile.GetNextExitId());
                    break;
                // An unknown exit type produces null rather than an exception.
                default:
                    exit = null;
                    break;
            }

            if (exit != null)
            {
                // The renumbering hook is attached only after AddExit succeeds. If the add fails,
                // null is returned and the new object is discarded.
                if (profile.AddExit(exit))
                {
                    exit.OnIdChanged = profile.ChangeExitId;
                    return exit;
                }
            }


            return null;
        }
    }
}
