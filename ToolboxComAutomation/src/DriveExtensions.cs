/*
 * Drives a DS402 drive from its current state up to Operation Enabled, one state-machine
 * transition at a time. It first makes sure the status word has a value, reading it from the
 * device if the cached one is invalid, then pauses so configuration can settle. Each requested
 * transition is followed by a wait of up to five seconds for the drive control's StateChanged
 * event, and a timeout ends the sequence without error. The static flag is set for the duration
 * and cleared in the finally block, along with the event handler.
 */
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.ComAutomation
{
    static class DriveExtensions
    {
        public static void DoAutoStartup(this DriveDevice device)
        {
            var driveControl = DriveControlDs402.GetDriveControl(device);

            ODMultiplexer statusWordParameter = new ODMultiplexer((ushort)0x6041);
            ODEBasic result;
            device.TryGetParameter(statusWordParameter, out result);

            if (!result.IsValid)
            {
                ushort statusWord;
                device.ReadSync(statusWordParameter, out statusWord);
            }

            // Give the device configuration time to initialize; some parameters
            // may be available before all of them are.
            Thread.Sleep(1500);

            m_autoStartupInitiated = true;

            AutoResetEvent stateChanged = new AutoResetEvent(false);
            // Signals the waiting loop; AutoResetEvent resets after each WaitOne, so every step
            // waits for a fresh state change.
            StateChangedEventHandler stateChangedHandler = (sender, e) => 
            {
                stateChanged.Set();
            };

            try
            {
                driveControl.StateChanged += stateChangedHandler;
                
                // Returns false in any state outside the three-step chain, such as Operation
                // Enabled itself, which stops the loop.
                GotoNextAutoState needToDoMoreStuff = () =>
                {
                    if (driveControl.CurrentState == DriveStates.SwitchOnDisabled)
                    {
                        driveControl.TransitionToState(DriveStates.ReadyToSwitchOn);
                        return true;
                    }
                    if (driveControl.CurrentState == DriveStates.ReadyToSwitchOn)
                    {
                        driveControl.TransitionToState(DriveStates.SwitchedOn);
                        return true;
                    }
                    if (driveControl.CurrentState == DriveStates.SwitchedOn)
                    {
                        driveControl.TransitionToState(DriveStates.OperationEnabled);
                        return true;
                    }
                    return false;
                };

                while (needToDoMoreStuff())
                {
                    
                    // A 5000 ms timeout returns early, but the finally block still runs.
                    if (!stateChanged.WaitOne(5000))
                    {
                        return;
                    }
                }
            }
            finally
            {
                driveControl.StateChanged -= stateChangedHandler;
                m_autoStartupInitiated = false;
            }
        }

        delegate bool GotoNextAutoState();

        internal static volatile bool m_autoStartupInitiated;
    }
}
