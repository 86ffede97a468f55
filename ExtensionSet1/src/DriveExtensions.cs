/*
 * Steps a DS402 drive from SwitchOnDisabled up to OperationEnabled. It requests each next
 * transition only after the drive reports a state change, and waits at most five seconds per step.
 * The static flag is true while a run is in progress.
 */
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceControl.ControlWord;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.UI.Actions;
using Dorrevia.Toolbox.Utilities;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    static class DriveExtensions
    {
        internal static volatile bool m_autoStartupInitiated;

        public static void DoAutoStartup(this DriveDevice device)
        {
            m_autoStartupInitiated = true;

            DriveControlDs402 dc = DriveControlDs402.GetDriveControl(device);

            AutoResetEvent are = new AutoResetEvent(false);

            StateChangedEventHandler stateChangedHandler = (sender, e) =>
            {
                are.Set();
            };

            try
            {
                // Subscribed before the first transition so a change reported at once still sets
                // the event; an AutoResetEvent stays signalled until the next WaitOne consumes it.
                dc.StateChanged += stateChangedHandler;

                GotoNextAutoState gotoNextAutoState = () =>
                {
                    if (dc.CurrentState == DriveStates.SwitchOnDisabled)
                    {
                        dc.TransitionToState(DriveStates.ReadyToSwitchOn);
                        return true;
                    }

                    if (dc.CurrentState == DriveStates.ReadyToSwitchOn)
                    {
                        dc.TransitionToState(DriveStates.SwitchedOn);
                        return true;
                    }

                    if (dc.CurrentState == DriveStates.SwitchedOn)
                    {
                        dc.TransitionToState(DriveStates.OperationEnabled);
                        return true;
                    }

                    return false;
                };

                // Each pass re-reads CurrentState, so any reported change wakes the loop; starting
                // from ReadyToSwitchOn this makes two transitions, then OperationEnabled or any
                // other state ends it.
                while (gotoNextAutoState())
                {
                    // No state change within 5000 ms abandons the sequence; the finally block
                    // still unsubscribes and clears the flag.
                    if (!are.WaitOne(5000))
                        return;
                }
            }
            finally
            {
                dc.StateChanged -= stateChangedHandler;
                m_autoStartupInitiated = false;
            }
        }

        private delegate bool GotoNextAutoState();
    }
}
