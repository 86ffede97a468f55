/*
 * Exposes the drive states publicly by forwarding to the instances held in the internal
 * DriveState.DriveStatesInternal. Callers therefore compare against the same objects that
 * GetCommand, GetState and the status-word lookups return.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    using StateMachine;

    /// <summary>
    /// The first access to any property here runs DriveStatesInternal's static constructor. That
    /// constructor initialises Command.Commands and fills in every state's commands and mask before
    /// the state is handed out.
    /// </summary>
    public static class DriveStates
    {
        public static IDeviceState Undefined
        {
            get
            {
                // Undefined's Name is never set, so code that displays Name must allow for a
                // missing value.
                return DriveState.DriveStatesInternal.Undefined;
            }
        }

        public static IDeviceState NotReadyToSwitchOn
        {
            get
            {
                return DriveState.DriveStatesInternal.NotReadyToSwitchOn;
            }
        }

        public static IDeviceState SwitchOnDisabled
        {
            get
            {
                return DriveState.DriveStatesInternal.SwitchOnDisabled;
            }
        }

        public static IDeviceState ReadyToSwitchOn
        {
            get
            {
                return DriveState.DriveStatesInternal.ReadyToSwitchOn;
            }
        }

        public static IDeviceState SwitchedOn
        {
            get
            {
                return DriveState.DriveStatesInternal.SwitchedOn;
            }
        }

        public static IDeviceState OperationEnabled
        {
            get
            {
                return DriveState.DriveStatesInternal.OperationEnabled;
            }
        }

        public static IDeviceState QuickStopActive
        {
            get
            {
                return DriveState.DriveStatesInternal.QuickStopActive;
            }
        }

        public static IDeviceState Fault
        {
            get
            {
                return DriveState.DriveStatesInternal.Fault;
            }
        }

        public static IDeviceState FaultReactionActive
        {
            get
            {
                return DriveState.DriveStatesInternal.FaultReactionActive;
            }
        }
    }    
}
