/*
 * Extension methods that bring a DS402 or ProfiDrive drive through its switch-on state sequence
 * into operation, reset a fault or alarm, and switch the drive off. Startup takes one of two
 * paths. If the control word object 0x6040 is mapped into a CS or user PDO, it asks the
 * drive-control object for each transition. Otherwise it derives the control word from the state
 * machine's command and writes it with WriteSync. A shared dictionary, guarded by syncLock, marks
 * devices with a startup in progress so that a second concurrent startup on the same device
 * returns false. Every startup path removes that mark when it ends. Startup waits up to 5 s per
 * step for a StateChanged event, while reset and switch-off poll the current state every 50 ms.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public static class DriveExtensions
    {
        /// <summary>
        /// Each call requests at most one state transition and returns whether it did; the startup
        /// loops stop as soon as it returns false.
        /// </summary>
        private delegate bool GotoNextAutoState();

        /// <summary>
        /// Per-device startup-in-progress flag; only true is ever stored, and an entry is removed
        /// when its startup ends, so absence means no startup is running.
        /// </summary>
        static Dictionary<DriveDevice, bool> autoStartupState = new Dictionary<DriveDevice, bool>();
        static Object syncLock = new Object();

        /// <summary>
        /// Multiplexer for object dictionary index 0x6040, the DS402 control word; it is used both
        /// for the PDO-mapping checks and for acyclic writes.
        /// </summary>
        static ODMultiplexer controlWordMux = new ODMultiplexer(0x6040);

        /// <summary>
        /// TryGetValue leaves started at false when the device has no entry, so unknown devices
        /// report no startup in progress.
        /// </summary>
        public static Boolean AutoStartupInitiated(DriveDevice drive)
        {
            lock (syncLock)
            {
                bool started = false;
                autoStartupState.TryGetValue(drive, out started);
                return started;
            }
        }

        /// <summary>
        /// Returns true only if the chosen path leaves the drive in its operation state.
        /// </summary>
        public static bool DoAutoStartup(this DriveDevice device)
        {
            if (device.CsPdoIsMapped(controlWordMux, true) || device.UserPdoIsMapped(controlWordMux, true))
                return DoAutoStartupCyclic(device);
            else
                return DoAutoStartupAcyclic(device);
        }

        /// <summary>
        /// If switching to the DS402 profile fails, it returns false without attempting startup.
        /// </summary>
        public static bool DoAutoStartupDS402(this DriveDevice device)
        {
            // Make sure that we are in DS402 mode (also for ProfiDrive devices)
            if (!device.SetProfileSync(enumDriveProfile.Ds402)) // FAILED
                return false;

            return DoAutoStartup(device);
        }

        private static bool DoAutoStartupCyclic(this DriveDevice device)
        {
            // Make sure same auto startup request is not issued twice
            lock (syncLock)
            {
                // A second request while the flag is true returns false here, before the try
                // block, so it leaves the first caller's entry in place.
                if (autoStartupState.ContainsKey(device))
                {
                    if (autoStartupState[device] == false)
                        autoStartupState[device] = true;
                    else
                        return false;
                }
                else
                    autoStartupState.Add(device, true);
            }

            DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl(device);
            // The finally block below is not reached on this early exit, so the mark is cleared
            // here by hand.
            if (driveControl == null)
            {
                lock (syncLock)
                {
                    autoStartupState.Remove(device);
                }
                return false;
            }

            // An AutoResetEvent releases one WaitOne per Set and then resets, so each step waits
            // for a state change that follows it.
            AutoResetEvent eventWaitHandle = new AutoResetEvent(false);
            // Steps SwitchOnDisabled to ReadyToSwitchOn to SwitchedOn to OperationEnabled. Any
            // other state, including OperationEnabled or Fault, returns false and ends the loop.
            // The result of TransitionToState is not checked here.
            GotoNextAutoState gotoNextAutoState = delegate()
            {
                if (driveControl.CurrentState == DriveStates.SwitchOnDisabled)
                {
                    driveControl.TransitionToState(DriveStates.ReadyToSwitchOn);
                    return true;
                }
                else if (driveControl.CurrentState == DriveStates.ReadyToSwitchOn)
                {
                    driveControl.TransitionToState(DriveStates.SwitchedOn);
                    return true;
                }
                else if (driveControl.CurrentState == DriveStates.SwitchedOn)
                {
                    driveControl.TransitionToState(DriveStates.OperationEnabled);
                    return true;
                }
                else
                    return false;
            };

            StateChangedEventHandler onStateChanged = delegate(object sender, StateChangedEventArgs e)
            {
                eventWaitHandle.Set();
            };

            try
            {
                // The handler is subscribed before the first transition is requested, so the first
                // state change cannot be missed.
                driveControl.StateChanged += onStateChanged;

                // Starting from SwitchOnDisabled, there are three transitions and three waits,
                // then the delegate returns false in OperationEnabled and the method returns true.
                // Starting in Fault, the loop never runs and the method returns false.
                while (gotoNextAutoState())
                {
                    // Each step gets 5000 ms. On timeout the finally block still unsubscribes the
                    // handler and clears the device mark.
                    if (!eventWaitHandle.WaitOne(5000))
                        return false; // TIMEOUT
                }
                return (driveControl.CurrentState == DriveStates.OperationEnabled);
            }
            finally
            {
                driveControl.StateChanged -= onStateChanged;

                lock (syncLock)
                {
                    autoStartupState.Remove(device);
                }
            }
        }

        /// <summary>
        /// This method sets the in-progress mark, and the profile-specific method it calls is
        /// responsible for removing it.
        /// </summary>
        private static bool DoAutoStartupAcyclic(this DriveDevice device)
        {
            // Make sure same auto startup request is not issued twice
            lock (syncLock)
            {
                if (autoStartupState.ContainsKey(device))
                {
                    if (autoStartupState[device] == false)
                        autoStartupState[device] = true;
                    else
                        return false;
                }
                else
                    autoStartupState.Add(device, true);
            }
            // Any profile other than DS402 is handled as ProfiDrive.
            if (device.DriveProfile == enumDriveProfile.Ds402)
                return DoAutoStartupAcyclicDs402(device);
            else
                return DoAutoStartupAcyclicProfiDrive(device);
        }
        /// <summary>
        /// Transitions go through the ProfiDrive control object, and here a step only counts if
        /// TransitionToState returns true.
        /// </summary>
        private static bool DoAutoStartupAcyclicProfiDrive(DriveDevice device)
        {
            ProfiDriveControl driveControl = ProfiDriveControl.GetDriveControl(device);
            if (driveControl == null)
            {
                lock (syncLock)
                {
                    autoStartupState.Remove(device);
                }
                return false;
            }

            AutoResetEvent eventWaitHandle = new AutoResetEvent(false);
            StateChangedEventHandler onStateChanged = delegate(object sender, StateChangedEventArgs e)
            {
                eventWaitHandle.Set();
            };

            try
            {
                driveControl.StateChanged += onStateChanged;

                GotoNextAutoState gotoNextAutoState = delegate()
                {
                    // Steps SwitchingOnInhibited to ReadyForSwitchingOn to SwitchedOn to
                    // Operation; any other state returns false.
                    return driveControl.CurrentState == PnStates.SwitchingOnInhibited ? driveControl.TransitionToState(PnStates.ReadyForSwitchingOn)
                        : driveControl.CurrentState == PnStates.ReadyForSwitchingOn ? driveControl.TransitionToState(PnStates.SwitchedOn)
                        : driveControl.CurrentState == PnStates.SwitchedOn ? driveControl.TransitionToState(PnStates.Operation)
                        : false;
                };

                while (gotoNextAutoState())
                {
                    if (!eventWaitHandle.WaitOne(5000))
                        return false; // TIMEOUT
                }
                return driveControl.CurrentState == PnStates.Operation;
            }
            finally
            {
                driveControl.StateChanged -= onStateChanged;

                lock (syncLock)
                {
                    autoStartupState.Remove(device);
                }
            }
        }

        /// <summary>
        /// Without a mapped PDO, each step's control word is computed and written acyclically
        /// instead of requested through TransitionToState.
        /// </summary>
        private static bool DoAutoStartupAcyclicDs402(DriveDevice device)
        {
            DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl(device);
            if (driveControl == null)
            {
                lock (syncLock)
                {
                    autoStartupState.Remove(device);
                }
                return false;
            }

            AutoResetEvent eventWaitHandle = new AutoResetEvent(false);
            StateChangedEventHandler onStateChanged = delegate(object sender, StateChangedEventArgs e)
            {
                eventWaitHandle.Set();
            };

            try
            {
                driveControl.StateChanged += onStateChanged;

                GotoNextAutoState gotoNextAutoState = delegate()
                {
                    ushort controlWord;

                    // The && short-circuit means a write is attempted only when a control word was
                    // found, and a step counts only if WriteSync returns 0.
                    return driveControl.CurrentState == DriveStates.SwitchOnDisabled ? GetControlWord(driveControl, DriveStates.SwitchOnDisabled, DriveStates.ReadyToSwitchOn, out controlWord) && device.WriteSync(controlWordMux, controlWord) == 0
                        : driveControl.CurrentState == DriveStates.ReadyToSwitchOn ? GetControlWord(driveControl, DriveStates.ReadyToSwitchOn, DriveStates.SwitchedOn, out controlWord) && device.WriteSync(controlWordMux, controlWord) == 0
                        : driveControl.CurrentState == DriveStates.SwitchedOn ? GetControlWord(driveControl, DriveStates.SwitchedOn, DriveStates.OperationEnabled, out controlWord) && device.WriteSync(controlWordMux, controlWord) == 0
                        : false;
                };

                while (gotoNextAutoState())
                {
                    if (!eventWaitHandle.WaitOne(5000))
                        return false; // TIMEOUT
                }

                return driveControl.CurrentState == DriveStates.OperationEnabled;
            }
            finally
            {
                driveControl.StateChanged -= onStateChanged;

                lock (syncLock)
                {
                    autoStartupState.Remove(device);
                }
            }
        }

        /// <summary>
        /// Looks up the state machine command from one state to another and turns it into the
        /// control word for the drive control's current mode. It returns false and a control word
        /// of 0 when there is no such command or no control word for that mode.
        /// </summary>
        private static bool GetControlWord(DeviceControl driveControl, IDeviceState from, IDeviceState to, out ushort controlWord)
        {
            ICommand command = from.GetCommand(to);
            if (command == null)
            {
                controlWord = 0;
                return false;
            }

            // Any control object that is not DriveControlDs402 is taken as a ProfiDriveControl
            // here.
            IControlWord ctrlWord = driveControl is DriveControlDs402 ? command.GetControlWord((driveControl as DriveControlDs402).CurrentMode)
                                                                      : command.GetControlWord((driveControl as ProfiDriveControl).CurrentMode);
            if (ctrlWord == null)
            {
                controlWord = 0;
                return false;
            }

            // ToODValue gives the numeric form written to object 0x6040.
            controlWord = ctrlWord.ToODValue();
            return true;
        }

        /// <summary>
        /// Profile dispatch works as in acyclic startup: DS402 goes one way, and every other
        /// profile goes to ProfiDrive.
        /// </summary>
        public static bool ResetError(this DriveDevice device)
        {
            if (device.DriveProfile == enumDriveProfile.Ds402)
                return ResetErrorDs402(device);
            else
                return ResetErrorProfiDrive(device);
        }

        private static bool ResetErrorProfiDrive(DriveDevice device)
        {
            ProfiDriveControl driveControl = ProfiDriveControl.GetDriveControl(device);
            if (driveControl == null) // CANT FIND DRIVE CONTROL
                return false;

            // Returns true whether or not an alarm was present, and it does not wait for the alarm
            // to clear.
            if (driveControl.HasAlarm)
                driveControl.ResetAlarm();
            return true;
        }

        private static bool ResetErrorDs402(DriveDevice device)
        {
            DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl(device);
            if (driveControl == null) // CANT FIND DRIVE CONTROL
                return false;

            // A drive that is not in Fault counts as already reset. The reset request then follows
            // the same cyclic-or-acyclic choice as startup.
            if (driveControl.CurrentState != DriveStates.Fault)
                return true;
            // Reset Fault/Fault Reaction
            if (device.CsPdoIsMapped(controlWordMux, true) || device.UserPdoIsMapped(controlWordMux, true))
                driveControl.TransitionToState(DriveStates.SwitchOnDisabled);
            else
            {
                ushort controlWord;
                GetControlWord(driveControl, DriveStates.Fault, DriveStates.SwitchOnDisabled, out controlWord);
                // A non-zero WriteSync result counts as failure, and the method returns before any
                // polling.
                if (device.WriteSync(controlWordMux, controlWord) != 0)
                    return false;
            }

            // The timeout counts down from 5000 to 0 in steps of 50, giving 101 checks and at most
            // about 5050 ms of sleeping. Success means only that the drive left Fault, not that it
            // reached a particular state.
            for (int timeout = 5000; timeout >= 0; timeout -= 50)
            {
                if (driveControl.CurrentState != DriveStates.Fault)
                    return true;

                Thread.Sleep(50);
            }

            return false;
        }

        public static bool SwitchOff(this DriveDevice device)
        {
            if (device.DriveProfile == enumDriveProfile.Ds402)
                return DoSwitchOffDs402(device);
            else
                return DoSwitchOffProfiDrive(device);
        }

        /// <summary>
        /// Switch-off always writes the control word acyclically, whatever the PDO mapping. The
        /// command is looked up from the current state to SwitchingOnInhibited.
        /// </summary>
        private static bool DoSwitchOffProfiDrive(DriveDevice device)
        {
            ProfiDriveControl driveControl = ProfiDriveControl.GetDriveControl(device);
            if (driveControl == null) // CANT FIND DRIVE CONTROL
                return false;

            ushort controlWord;
            if (!GetControlWord(driveControl, driveControl.CurrentState, PnStates.SwitchingOnInhibited, out controlWord))
                return false;

            if (device.WriteSync(controlWordMux, controlWord) != 0)
                return false;

            // Polls the same way as the DS402 paths, up to 101 checks 50 ms apart, for
            // SwitchingOnInhibited.
            for (int timeout = 5000; timeout >= 0; timeout -= 50)
            {
                if (driveControl.CurrentState == PnStates.SwitchingOnInhibited)
                    return true;

                Thread.Sleep(50);
            }

            return false;
        }

        private static bool DoSwitchOffDs402(DriveDevice device)
        {
            DriveControlDs402 driveControl = DriveControlDs402.GetDriveControl(device);
            if (driveControl == null) // CANT FIND DRIVE CONTROL
                return false;

            // A drive in Fault is reported as switched off, and no command is sent.
            if (driveControl.CurrentState == DriveStates.Fault)
                return true;

            // On the cyclic path the result of TransitionToState is not checked; the polling below
            // decides the outcome.
            if (device.CsPdoIsMapped(controlWordMux, true) || device.UserPdoIsMapped(controlWordMux, true))
                driveControl.TransitionToState(DriveStates.SwitchOnDisabled);
            else
            {
                ushort controlWord;
                // The command is looked up from the current state, so the method fails when the
                // state machine has no direct command from that state to SwitchOnDisabled.
                if (!GetControlWord(driveControl, driveControl.CurrentState, DriveStates.SwitchOnDisabled, out controlWord))
                    return false;

                if (device.WriteSync(controlWordMux, controlWord) != 0)
                    return false;
            }

            // Success requires reaching SwitchOnDisabled within about 5 s. Otherwise the method
            // returns false.
            for (int timeout = 5000; timeout >= 0; timeout -= 50)
            {
                if (driveControl.CurrentState == DriveStates.SwitchOnDisabled)
                    return true;

                Thread.Sleep(50);
            }

            return false;
        }
    }
}
