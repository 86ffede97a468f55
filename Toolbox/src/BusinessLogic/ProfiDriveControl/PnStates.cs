/*
 * Gives callers named, read-only access to the seven drive states that are built inside
 * ProfiDriveState.PnStatesInternal. Every getter returns the same shared instance on each call, so
 * states can be compared by reference and used as dictionary keys. The first read of any getter
 * makes the runtime run the PnStatesInternal static constructor, which builds all the states and
 * their transitions at once.
 */
namespace Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl
{
    public static class PnStates
    {
        

        /// <summary>
        /// Fallback state with an empty status word mask and no transitions.
        /// </summary>
        public static ProfiDriveState Undefined
        {
            get
            {
                return ProfiDriveState.PnStatesInternal.m_undefinedState;
            }
        }
        public static ProfiDriveState SwitchingOnInhibited
        {
            get
            {
                return ProfiDriveState.PnStatesInternal.m_switchingOnInhibitedState;
            }
        }
        public static ProfiDriveState ReadyForSwitchingOn
        {
            get
            {
                return ProfiDriveState.PnStatesInternal.m_readyForSwitchingOnState;
            }
        }
        public static ProfiDriveState SwitchedOn
        {
            get
            {
                return ProfiDriveState.PnStatesInternal.m_switchedOnState;
            }
        }
        public static ProfiDriveState Operation
        {
            get
            {
                return ProfiDriveState.PnStatesInternal.m_operationState;
            }
        }
        public static ProfiDriveState SwitchingOffRamp
        {
            get
            {
                return ProfiDriveState.PnStatesInternal.m_switchingOffRampState;
            }
        }
        public static ProfiDriveState SwitchingOffQuick
        {
            get
            {
                return ProfiDriveState.PnStatesInternal.m_switchingOffQuickState;
            }
        }

    }
}
