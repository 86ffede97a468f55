/*
 * Drive control for one drive type that adds three monitored objects to the DS402 base behaviour
 * and turns their updates into log lines. The base class calls AddSpecificListeners and
 * RemoveSpecificListeners to attach and detach them, OnValueUpdatedSpecific when one of them
 * reports a value, and OnChangeState on state transitions. The cached flag m_ProfileDS402_Active
 * is set in the constructor and refreshed on index 0x4050 updates, and it gates both the warning
 * and the alarm logging. Entering a fault state requests the error code from the device, and
 * leaving one resets the local error code.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.OutputWindow;
using System.Drawing;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.DriveControlImpl
{
    internal class DriveControlIsd500 : DriveControlDs402
    {
        public override Color StatusColor
        {
            // The status colour follows the current state's colour, so it changes with every state
            // transition.
            get { return CurrentState.StateColor; }
        }

        public DriveControlIsd500(DriveDevice device)
            : base(device)
        {
            // Caching the flag here means updates that arrive before any 0x4050 update are gated
            // by the value read at construction.
            m_ProfileDS402_Active = ProfileDS402_Active;
        }

        protected override void AddSpecificListeners()
        {
            // Registering this instance for these multiplexers is what routes their updates to
            // OnValueUpdatedSpecific; RemoveSpecificListeners must unregister the same three, or
            // updates keep arriving after detach.
            Device.AddEventListener(errorCodeMux, this);
            Device.AddEventListener(warningCodeMux, this);
            Device.AddEventListener(deviceProfileMux, this);
        }

        protected override void RemoveSpecificListeners()
        {
            Device.RemoveEventListener(errorCodeMux, this);
            Device.RemoveEventListener(warningCodeMux, this);
            Device.RemoveEventListener(deviceProfileMux, this);
        }

        protected override void OnValueUpdatedSpecific<T>(object sender, ODEventArgs<T> e)
        {
            // check for new warning
            switch (e.Multiplexer.Index)
            {
                case 0x5FFE:
                    ODEventArgs<ushort> warningCodeargs = e as ODEventArgs<ushort>;
                    // A value of zero means no warning. "X4" pads the code to four hex digits, so
                    // a value of 10 is logged as "0x000A"; {1} is the device text and {2} its
                    // emergency code definition.
                    if (warningCodeargs.Value > 0 && m_ProfileDS402_Active)
                    {
                        StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "Warning on {1}: 0x{0} - {2}.",
                            warningCodeargs.Value.ToString("X4"), Device.ToString(), Device.GetEmergencyCodeDefinition(warningCodeargs.Value));
                    }
                    break;
                case 0x603F:
                    // Error codes are only logged while the drive is in Fault or
                    // FaultReactionActive, so a nonzero code seen in any other state stays silent.
                    if (CurrentState.StateId == DriveStates.Fault.StateId ||
                        CurrentState.StateId == DriveStates.FaultReactionActive.StateId)
                    {
                        ODEventArgs<ushort> errorCodeArgs = e as ODEventArgs<ushort>;
                        if (errorCodeArgs.Value > 0 && m_ProfileDS402_Active)
                        {
                            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Alarm on {1}: 0x{0} - {2}.",
                                errorCodeArgs.Value.ToString("X4"), Device.ToString(), Device.GetEmergencyCodeDefinition(errorCodeArgs.Value));
                        }
                    }
                    break;
                case 0x4050:
                    // Re-read the profile flag when index 0x4050 changes, so later warnings and
                    // alarms use the current value.
                    m_ProfileDS402_Active = ProfileDS402_Active;
                    break;
            }
        }

        protected override void OnChangeState(IDeviceState oldState, IDeviceState newState)
        {
            // Transitions with a null old or new state do nothing.
            if (oldState != null && newState != null)
            {
                if (newState.StateId == DriveStates.Fault.StateId ||
                    newState.StateId == DriveStates.FaultReactionActive.StateId)
                {
                    // On entering a fault state, request the error code from the device at
                    // subindex 0 so its value is current while the fault lasts.
                    Device.Read(errorCodeMux, 0);
                }
                else
                {
                    // Every non-fault state resets the stored error code to its default, so an old
                    // code is not kept once the fault is left.
                    Device.ResetToDefaultValue(errorCodeMux);
                }
            }
        }
    }
}
