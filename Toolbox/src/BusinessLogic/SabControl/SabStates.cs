/*
 * Public access to the internal state instances. Each property returns the same shared object held
 * in SabState.SabStatesInternal, so states obtained here compare by reference with those from
 * GetState, from status-word classification or from command transitions.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.SabControl
{
    public static class SabStates
    {
        public static IDeviceState Undefined
        {
            // Also what unknown ids and unmatched status words map to, so callers test against
            // this value rather than null.
            get { return SabState.SabStatesInternal.Undefined; }
        }

        public static IDeviceState Init
        {
            get { return SabState.SabStatesInternal.Init; }
        }

        public static IDeviceState UAuxDisabled
        {
            get { return SabState.SabStatesInternal.UAuxDisabled; }
        }

        public static IDeviceState Standby
        {
            get { return SabState.SabStatesInternal.Standby; }
        }

        public static IDeviceState Initializing
        {
            get { return SabState.SabStatesInternal.Initializing; }
        }

        public static IDeviceState OperationEnabled
        {
            get { return SabState.SabStatesInternal.OperationEnabled; }
        }

        public static IDeviceState Error
        {
            get { return SabState.SabStatesInternal.Error; }
        }
    }
}
