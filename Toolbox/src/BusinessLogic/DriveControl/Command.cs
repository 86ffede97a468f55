/*
 * Drive commands are modeled here as fixed patterns of control flags, each paired with the state
 * transition it drives, and turned into 16-bit control words on request. A nested static registry
 * builds every command once and stores it by the integer value of its DriveCommand key. Callers
 * then fetch commands by that id. Initialize has to run before any lookup, because until then the
 * dictionary is empty. GetControlWord copies the flags into their control word bits, then hands
 * the word to the drive mode for its own bits.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// Instances are created only inside the nested Commands class, since the constructor is
    /// private and Transition has a private setter.
    /// </summary>
    internal class Command : ICommand
    {
        /// <summary>
        /// Flags in a fixed order: fault reset, enable operation, quick stop, enable voltage,
        /// switch on. Only the first five entries are ever read, so the longer fault-reset arrays
        /// carry unread tail entries.
        /// </summary>
        private bool[] stateBits;
        public string Name { get; private set; }

        private Command(bool[] stateBits, string name)
        {
            this.stateBits = stateBits;
            this.Name = name;
        }

        /// <summary>
        /// Holds the state the drive must be in and the state it reaches; set once by the object
        /// initializer in Initialize.
        /// </summary>
        public ITransition Transition { get; private set; }


        /// <summary>
        /// Builds a fresh word per call, so callers may change the result without affecting the
        /// command. Example: Enable operation's flags set bits 0 to 3, giving 0x000F before the
        /// mode adds its bits.
        /// </summary>
        public IControlWord GetControlWord(IDeviceMode mode)
        {
            // The mode must be an IDriveMode; otherwise operMode is null and the
            // ConfigureControlWord call throws.
            var operMode = mode as IDriveMode;
            var result = new ControlWord();

            result[7] = stateBits[0]; // Fault reset
            result[3] = stateBits[1]; // Enable operation
            result[2] = stateBits[2]; // Quick stop
            result[1] = stateBits[3]; // Enable voltage
            result[0] = stateBits[4]; // Switch on
            result[10] = false;

            // Runs last, so any bit the mode writes, including those set above, ends up with the
            // mode's value.
            operMode.ConfigureControlWord(result);

            return result;
        }

        /// <summary>
        /// Several entries share a bit pattern and differ only in the transition's input state. For
        /// example, the three Shutdown entries all set bits 1 and 2 (0x0006), starting from
        /// SwitchOnDisabled, SwitchedOn and OperationEnabled.
        /// </summary>
        public static class Commands
        {
            /// <summary>
            /// Keyed by the DriveCommand value cast to int; filled only by Initialize.
            /// </summary>
            private static Dictionary<int, ICommand> commands = new Dictionary<int, ICommand>();
            private static bool initialized = false;

            internal static void Initialize()
            {
                // The guard makes repeated calls harmless; without it a second run's Add calls
                // would throw on the existing keys.
                if (initialized) return;

                // The flag is set before the entries are added, so a later call returns at once
                // even if this one stopped partway.
                initialized = true;

                commands.Add((int)DriveCommand.Shutdown,
                    new Command(new bool[] { false, false, true, true, false }, "Shutdown")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.SwitchOnDisabled,
                            ResultingState = DriveState.DriveStatesInternal.ReadyToSwitchOn,
                        }
                    });
                commands.Add((int)DriveCommand.SwitchOn,
                    new Command(new bool[] { false, false, true, true, true }, "Switch on")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.ReadyToSwitchOn,
                            ResultingState = DriveState.DriveStatesInternal.SwitchedOn
                        }
                    });
                commands.Add((int)DriveCommand.EnableOperation,
                    new Command(new bool[] { false, true, true, true, true }, "Enable operation")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.SwitchedOn,
                            ResultingState = DriveState.DriveStatesInternal.OperationEnabled
                        }
                    });
                commands.Add((int)DriveCommand.DisableOperation,
                    new Command(new bool[] { false, false, true, true, true }, "Disable operation")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.OperationEnabled,
                            ResultingState = DriveState.DriveStatesInternal.SwitchedOn
                        }
                    });
                commands.Add((int)DriveCommand.Shutdown_Alt,
                    new Command
                        (
                            new bool[] { false, false, true, true, false }, "Shutdown"
                        )
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.SwitchedOn,
                            ResultingState = DriveState.DriveStatesInternal.ReadyToSwitchOn
                        }
                    });
                // Clearing all flags sends 0x0000; the same pattern is registered under three more
                // ids for the other source states.
                commands.Add((int)DriveCommand.DisableVoltage,
                    new Command(new bool[] { false, false, false, false, false }, "Disable voltage / Quick stop")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.ReadyToSwitchOn,
                            ResultingState = DriveState.DriveStatesInternal.SwitchOnDisabled
                        }
                    });
                commands.Add((int)DriveCommand.Shutdown_Alt2,
                    new Command
                        (
                            new bool[] { false, false, true, true, false }, "Shutdown"
                        )
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.OperationEnabled,
                            ResultingState = DriveState.DriveStatesInternal.ReadyToSwitchOn
                        }
                    });
                commands.Add((int)DriveCommand.DisableVoltage_Alt,
                    new Command(new bool[] { false, false, false, false, false }, "Disable voltage")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.OperationEnabled,
                            ResultingState = DriveState.DriveStatesInternal.SwitchOnDisabled
                        }
                    });
                commands.Add((int)DriveCommand.DisableVoltage_Alt2,
                    new Command(new bool[] { false, false, false, false, false }, "Disable voltage / quick stop")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.SwitchedOn,
                            ResultingState = DriveState.DriveStatesInternal.SwitchOnDisabled
                        }
                    });
                // Only the enable-voltage flag stays set, giving 0x0002, which moves
                // OperationEnabled to QuickStopActive.
                commands.Add((int)DriveCommand.QuickStop,
                    new Command(new bool[] { false, false, false, true, false }, "Quick stop")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.OperationEnabled,
                            ResultingState = DriveState.DriveStatesInternal.QuickStopActive,
                        }
                    });
                commands.Add((int)DriveCommand.DisableVoltage_Alt3,
                    new Command(new bool[] { false, false, false, false, false }, "Disable voltage")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.QuickStopActive,
                            ResultingState = DriveState.DriveStatesInternal.SwitchOnDisabled
                        }
                    });
                // Only bit 7 is set (0x0080); both fault-reset entries lead to SwitchOnDisabled,
                // one from Fault and one from FaultReactionActive.
                commands.Add((int)DriveCommand.FaultReset,
                    new Command(new bool[] { true, false, false, false, false, false, false, false }, "Fault reset")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.Fault,
                            ResultingState = DriveState.DriveStatesInternal.SwitchOnDisabled
                        }
                    }
                    );
                commands.Add((int)DriveCommand.FaultReset_Alt,
                    new Command(new bool[] { true, false, false, false, false, false, false, false }, "Fault reset")
                    {
                        Transition = new TransitionImpl()
                        {
                            InputState = DriveState.DriveStatesInternal.FaultReactionActive,
                            ResultingState = DriveState.DriveStatesInternal.SwitchOnDisabled
                        }
                    });
            }

            /// <summary>
            /// Returns false with cmd null for any id never registered, including every id before
            /// Initialize runs.
            /// </summary>
            public static bool TryGetCommand(int id, out ICommand cmd)
            {
                return commands.TryGetValue(id, out cmd);
            }

            /// <summary>
            /// Unlike TryGetCommand, an unknown id is reported on the error output and yields null,
            /// so callers must check the result.
            /// </summary>
            public static ICommand Command(int id)
            {
                if (commands.ContainsKey(id))
                    return commands[id];
                else
                {
                    StandardOutput.WriteLine(OutputType.Error,
                        LoggingLevel.HighLevel, "Unknown command ID: {0}", id);
                    return null;
                }
            }
        }
    }
}
