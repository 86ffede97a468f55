/*
 * Models the drive's device states as a fixed set of shared DriveState instances. Each instance
 * holds a display name and colour, a numeric id, the commands that leave it, and a mask of
 * status-word bits that identify it. The nested DriveStatesInternal class creates every instance
 * in its field initialisers. Its static constructor then initialises Command.Commands and fills in
 * each state's commands and mask. Callers classify a live status word by testing each state's mask
 * in turn, or look a state up by id, and move between states through the commands' transitions.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using StateMachine;

    /// <summary>
    /// One node of the state graph. Instances are created only inside DriveStatesInternal, because
    /// the constructor is private, and their commands and masks are filled in once there.
    /// </summary>
    internal class DriveState : IDeviceState
    {
        /// <summary>
        /// Outgoing commands in the order they were assigned; GetCommand and AdjacentStates both
        /// walk them in this order.
        /// </summary>
        private List<ICommand> m_availableCommands;

        /// <summary>
        /// Maps a status-word bit index to the value that bit must have for this state; bits that
        /// are not keys here are ignored by MatchesStatusWord.
        /// </summary>
        private Dictionary<int, bool> m_statusWordMask;

        /// <summary>
        /// Several states share a colour: Fault and FaultReactionActive are both red, and Undefined
        /// and NotReadyToSwitchOn are both transparent.
        /// </summary>
        public Color StateColor { get; private set; }

        /// <summary>
        /// Both collections start empty, so a state the static constructor never configures has no
        /// commands and an empty mask.
        /// </summary>
        private DriveState()
        {
            m_availableCommands = new List<ICommand>();
            m_statusWordMask = new Dictionary<int, bool>();
        }

        public IEnumerable<ICommand> AvailableCommands
        {
            get
            {
                // Returns a read-only wrapper, so callers cannot add or remove commands through
                // this property.
                return m_availableCommands.AsReadOnly();
            }

            // Appends rather than replaces, so assigning twice would accumulate both sets of
            // commands.
            private set
            {
                m_availableCommands.AddRange(value);
            }
        }

        public IEnumerable<IDeviceState> AdjacentStates
        {
            get
            {
                // Evaluated lazily on each enumeration. A state with no commands, such as
                // NotReadyToSwitchOn or Undefined, yields nothing, and two commands leading to the
                // same state would yield it twice.
                foreach (var command in AvailableCommands)
                {
                    yield return command.Transition.ResultingState;
                }
            }
        }

        /// <summary>
        /// Finds the first command whose transition ends at targetState, comparing by reference, so
        /// targetState must be one of the shared instances. Returns null when no command leads
        /// there; for example, SwitchOnDisabled asked for OperationEnabled gives null.
        /// </summary>
        public ICommand GetCommand(IDeviceState targetState)
        {
            foreach (var command in m_availableCommands)
            {
                if (command.Transition.ResultingState == targetState)
                    return command;
            }

            return null;
        }

        public uint StateId { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Checks only the masked bits. ReadyToSwitchOn's mask is bit 6 false, 5 true, 3, 2 and 1
        /// false, and 0 true, so a word with only bits 0, 4 and 5 set matches, because bit 4 is not
        /// in the mask. An empty mask, as on Undefined, matches every word.
        /// </summary>
        public bool MatchesStatusWord(IStatusWord word)
        {
            foreach (var key in m_statusWordMask.Keys)
            {
                if (word[key] != m_statusWordMask[key])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Holds the single instance of each state. Being nested gives it access to DriveState's
        /// private constructor, private setters and mask field.
        /// </summary>
        internal static class DriveStatesInternal
        {
            /// <summary>
            /// Fallback state with no name, commands or mask. Its id UInt32.MaxValue is what
            /// GetState and the status-word lookups return for unrecognised input.
            /// </summary>
            public static readonly IDeviceState Undefined = new DriveState()
            {
                StateId = UInt32.MaxValue,
                StateColor = Color.Transparent
            };

            /// <summary>
            /// Has a mask but no commands, so AdjacentStates is empty and GetCommand always returns
            /// null for this state.
            /// </summary>
            public static readonly IDeviceState NotReadyToSwitchOn = new DriveState()
            {
                StateId = 0x00,
                Name = "Not ready to switch on",
                StateColor = Color.Transparent
            };

            public static readonly IDeviceState SwitchOnDisabled = new DriveState()
            {
                StateId = 0x40,
                Name = "Switch on disabled",
                StateColor = Color.LightGreen
            };

            public static readonly IDeviceState ReadyToSwitchOn = new DriveState()
            {
                StateId = 0x21,
                Name = "Ready to switch on",
                StateColor = Color.Turquoise
            };

            public static readonly IDeviceState SwitchedOn = new DriveState()
            {
                StateId = 0x23,
                Name = "Switched on",
                StateColor = Color.Blue
            };

            public static readonly IDeviceState OperationEnabled = new DriveState()
            {
                StateId = 0x27,
                Name = "Operation enabled",
                StateColor = Color.Green
            };

            public static readonly IDeviceState QuickStopActive = new DriveState()
            {
                StateId = 0x07,
                Name = "Quick stop active",
                StateColor = Color.Yellow
            };

            public static readonly IDeviceState Fault = new DriveState()
            {
                StateId = 0x08,
                Name = "Fault",
                StateColor = Color.Red
            };

            public static readonly IDeviceState FaultReactionActive = new DriveState()
            {
                StateId = 0x0F,
                Name = "Fault Reaction Active",
                StateColor = Color.Red
            };

            /// <summary>
            /// The field initialisers above run before this body, so every instance already exists
            /// when its commands and mask are added here. The casts succeed because each field
            /// holds a DriveState.
            /// </summary>
            static DriveStatesInternal()
            {
                // Must ensure that commands are initialised before AvailableCommands is created
                // If not, the array will contain null values
                Command.Commands.Initialize();

                (NotReadyToSwitchOn as DriveState).m_statusWordMask.Add(6, false);
                (NotReadyToSwitchOn as DriveState).m_statusWordMask.Add(3, false);
                (NotReadyToSwitchOn as DriveState).m_statusWordMask.Add(2, false);
                (NotReadyToSwitchOn as DriveState).m_statusWordMask.Add(1, false);
                (NotReadyToSwitchOn as DriveState).m_statusWordMask.Add(0, false);


                (SwitchOnDisabled as DriveState).AvailableCommands = new ICommand[] {
                    Command.Commands.Command((int)DriveCommand.Shutdown)
                };

                (SwitchOnDisabled as DriveState).m_statusWordMask.Add(6, true);
                (SwitchOnDisabled as DriveState).m_statusWordMask.Add(3, false);
                (SwitchOnDisabled as DriveState).m_statusWordMask.Add(2, false);
                (SwitchOnDisabled as DriveState).m_statusWordMask.Add(1, false);
                (SwitchOnDisabled as DriveState).m_statusWordMask.Add(0, false);

                (ReadyToSwitchOn as DriveState).AvailableCommands = new ICommand[] {
                    Command.Commands.Command((int)DriveCommand.SwitchOn),
                    Command.Commands.Command((int)DriveCommand.DisableVoltage)
                };

                (ReadyToSwitchOn as DriveState).m_statusWordMask.Add(6, false);
                (ReadyToSwitchOn as DriveState).m_statusWordMask.Add(5, true);
                (ReadyToSwitchOn as DriveState).m_statusWordMask.Add(3, false);
                (ReadyToSwitchOn as DriveState).m_statusWordMask.Add(2, false);
                (ReadyToSwitchOn as DriveState).m_statusWordMask.Add(1, false);
                (ReadyToSwitchOn as DriveState).m_statusWordMask.Add(0, true);


                (SwitchedOn as DriveState).AvailableCommands = new ICommand[] {
                    Command.Commands.Command((int)DriveCommand.EnableOperation),
                    Command.Commands.Command((int)DriveCommand.Shutdown_Alt),
                    Command.Commands.Command((int)DriveCommand.DisableVoltage_Alt2)
                };

                (SwitchedOn as DriveState).m_statusWordMask.Add(6, false);
                (SwitchedOn as DriveState).m_statusWordMask.Add(5, true);
                (SwitchedOn as DriveState).m_statusWordMask.Add(3, false);
                (SwitchedOn as DriveState).m_statusWordMask.Add(2, false);
                (SwitchedOn as DriveState).m_statusWordMask.Add(1, true);
                (SwitchedOn as DriveState).m_statusWordMask.Add(0, true);


                (OperationEnabled as DriveState).AvailableCommands = new ICommand[] {
                    Command.Commands.Command((int)DriveCommand.DisableOperation),
                    Command.Commands.Command((int)DriveCommand.Shutdown_Alt2),
                    Command.Commands.Command((int)DriveCommand.DisableVoltage_Alt),
                    Command.Commands.Command((int)DriveCommand.QuickStop)
                };

                (OperationEnabled as DriveState).m_statusWordMask.Add(6, false);
                (OperationEnabled as DriveState).m_statusWordMask.Add(5, true);
                (OperationEnabled as DriveState).m_statusWordMask.Add(3, false);
                (OperationEnabled as DriveState).m_statusWordMask.Add(2, true);
                (OperationEnabled as DriveState).m_statusWordMask.Add(1, true);
                (OperationEnabled as DriveState).m_statusWordMask.Add(0, true);


                (QuickStopActive as DriveState).AvailableCommands = new ICommand[] {
                    Command.Commands.Command((int)DriveCommand.DisableVoltage_Alt3)
                };

                (QuickStopActive as DriveState).m_statusWordMask.Add(6, false);
                (QuickStopActive as DriveState).m_statusWordMask.Add(5, false);
                (QuickStopActive as DriveState).m_statusWordMask.Add(3, false);
                (QuickStopActive as DriveState).m_statusWordMask.Add(2, true);
                (QuickStopActive as DriveState).m_statusWordMask.Add(1, true);
                (QuickStopActive as DriveState).m_statusWordMask.Add(0, true);


                (Fault as DriveState).AvailableCommands = new ICommand[] {
                    Command.Commands.Command((int)DriveCommand.FaultReset)
                };

                (Fault as DriveState).m_statusWordMask.Add(6, false);
                (Fault as DriveState).m_statusWordMask.Add(3, true);
                (Fault as DriveState).m_statusWordMask.Add(2, false);
                (Fault as DriveState).m_statusWordMask.Add(1, false);
                (Fault as DriveState).m_statusWordMask.Add(0, false);

                (FaultReactionActive as DriveState).AvailableCommands = new ICommand[] {
                    Command.Commands.Command((int)DriveCommand.FaultReset_Alt)
                };

                (FaultReactionActive as DriveState).m_statusWordMask.Add(6, false);
                (FaultReactionActive as DriveState).m_statusWordMask.Add(3, true);
                (FaultReactionActive as DriveState).m_statusWordMask.Add(2, true);
                (FaultReactionActive as DriveState).m_statusWordMask.Add(1, true);
                (FaultReactionActive as DriveState).m_statusWordMask.Add(0, true);
            }

            /// <summary>
            /// Maps an id back to its shared instance, using the same values as each state's
            /// StateId. Any other id, including UInt32.MaxValue, gives Undefined. 0xF here is the
            /// same value as FaultReactionActive's 0x0F.
            /// </summary>
            public static IDeviceState GetState(uint stateId)
            {
                switch (stateId)
                {
                    case 0x00:
                        return NotReadyToSwitchOn;

                    case 0x40:
                        return SwitchOnDisabled;

                    case 0x21:
                        return ReadyToSwitchOn;

                    case 0x23:
                        return SwitchedOn;

                    case 0x27:
                        return OperationEnabled;

                    case 0x07:
                        return QuickStopActive;

                    case 0x08:
                        return Fault;

                    case 0xF:
                        return FaultReactionActive;

                    default:
                        return Undefined;
                }
            }

            /// <summary>
            /// Returns the first state whose mask matches, in the order tested below. Every mask
            /// here covers bits 6, 3, 2, 1 and 0. OperationEnabled and QuickStopActive agree on
            /// those bits but differ on bit 5. So no word matches two states, and reordering the
            /// tests does not change the result. A word with bits 6 and 3 both set matches none and
            /// yields Undefined.
            /// </summary>
            public static IDeviceState GetDriveStateFromStatusWord(IStatusWord word)
            {
                // A device can be in multiple states during reset/commount/downloads etc
                // It is not assumed to be a stable state
                if (NotReadyToSwitchOn.MatchesStatusWord(word))
                {
                    return NotReadyToSwitchOn;
                }
                else if (SwitchOnDisabled.MatchesStatusWord(word))
                {
                    return SwitchOnDisabled;
                }
                else if (ReadyToSwitchOn.MatchesStatusWord(word))
                {
                    return ReadyToSwitchOn;
                }
                else if (SwitchedOn.MatchesStatusWord(word))
                {
                    return SwitchedOn;
                }
                else if (OperationEnabled.MatchesStatusWord(word))
                {
                    return OperationEnabled;
                }
                else if (QuickStopActive.MatchesStatusWord(word))
                {
                    return QuickStopActive;
                }
                else if (FaultReactionActive.MatchesStatusWord(word))
                {
                    return FaultReactionActive;
                }
                else if (Fault.MatchesStatusWord(word))
                {
                    return Fault;
                }
                else
                {
                    return Undefined;
                }
            }

            /// <summary>
            /// Reduces a status word to a state id, for example 0x27 for a word matching
            /// OperationEnabled. An unmatched word classifies as Undefined and so gives
            /// UInt32.MaxValue.
            /// </summary>
            public static uint GetStateIdFromStatusWord(IStatusWord word)
            {
                var state = GetDriveStateFromStatusWord(word);

                if (state != null)
                    return state.StateId;
                else
                    return UInt32.MaxValue;
            }
        }
    }
}
