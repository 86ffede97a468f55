/*
 * Defines the DAM device state machine as a fixed set of DamState singletons, each holding a
 * status-word bit mask and the commands that leave that state. The field initializers of
 * DamStatesInternal create the instances, and its static constructor then fills the masks and
 * commands. Lookups go either from a numeric state ID through GetState or from a status word
 * through GetDamStateFromStatusWord, which tests the masks in turn. DamStates exposes the same
 * instances publicly as IDeviceState, so states are compared by reference.
 */
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BusinessLogic.DamControl
{     
    /// <summary>
    /// Instances are built only inside DamStatesInternal because the constructor is private. Masks
    /// and commands are filled once there, and commands are exposed only read-only afterwards.
    /// </summary>
    internal class DamState : StateMachine.IDeviceState
    {
        internal static class DamStatesInternal
        {
            /// <summary>
            /// These IDs become StateId values. UNDEFINED_STATE_ID is what GetStateIdFromStatusWord
            /// yields when no mask matches.
            /// </summary>
            private const uint UNDEFINED_STATE_ID = 0xFFFFFFFF;
            private const uint INIT_STATE_ID = 0x00000000;
            private const uint UAUX_DISABLED_STATE_ID = 0x00008000;
            private const uint STANDBY_STATE_ID = 0x00000001;
            private const uint INITIALIZING_STATE_ID = 0x00000013U;
            private const uint OPERATION_ENABLED_STATE_ID = 0x00000007;
            private const uint FAULT_STATE_ID = 0x00000008;
            private const uint FAULT_REACTION_ACTIVE_STATE_ID = 0x0000000F;
            private const uint DEVICE_NOT_READY_STATE_ID = 0x00000020;

            /// <summary>
            /// Undefined and UAuxDisabled get no mask in the static constructor, and neither is
            /// tested in GetDamStateFromStatusWord. An empty mask would make MatchesStatusWord
            /// return true for every word.
            /// </summary>
            public static readonly DamState Undefined = new DamState()
            {
                StateId = UNDEFINED_STATE_ID,
                Name = "Unknown",
                StateColor = System.Drawing.Color.Transparent
            };

            public static readonly DamState Init = new DamState()
            {
                StateId = INIT_STATE_ID,
                Name = "Init",
                StateColor = System.Drawing.Color.Gray
            };

            /// <summary>
            /// Has no bit pattern and no ID mapping.
            /// </summary>
            public static readonly DamState UAuxDisabled = new DamState()
            {
                StateId = UAUX_DISABLED_STATE_ID,
                Name = "UAux Disabled",
                StateColor = System.Drawing.Color.Orange
            };

            public static readonly DamState Standby = new DamState()
            {
                StateId = STANDBY_STATE_ID,
                Name = "Standby",
                StateColor = System.Drawing.Color.LightGreen
            };

            public static readonly DamState Initializing = new DamState()
            {
                StateId = INITIALIZING_STATE_ID,
                Name = "Power Up",
                StateColor = System.Drawing.Color.Blue
            };

            public static readonly DamState OperationEnabled = new DamState()
            {
                StateId = OPERATION_ENABLED_STATE_ID,
                Name = "Operation enabled",
                StateColor = System.Drawing.Color.Green
            };

            public static readonly DamState Error = new DamState()
            {
                StateId = FAULT_STATE_ID,
                Name = "Fault",
                StateColor = System.Drawing.Color.Red
            };

            public static readonly DamState FaultReactionActive = new DamState()
            {
                StateId = FAULT_REACTION_ACTIVE_STATE_ID,
                Name = "Fault Reaction Active",
                StateColor = System.Drawing.Color.Red
            };

            public static readonly DamState DeviceNotReady = new DamState()
            {
                StateId = DEVICE_NOT_READY_STATE_ID,
                Name = "Device Not Ready",
                StateColor = System.Drawing.Color.Yellow
            };

            /// <summary>
            /// Runs after all the static field initializers above, so every state instance exists
            /// before the masks and transitions refer to it. Each mask fixes bits 6, 3, 2, 1 and 0,
            /// and any other status-word bit is ignored. Adding the same bit twice to one mask
            /// would throw from Dictionary.Add and fail type initialization.
            /// </summary>
            static DamStatesInternal()
            {
                Init.m_statusWordMask.Add(6, false);
                Init.m_statusWordMask.Add(3, false);
                Init.m_statusWordMask.Add(2, false);
                Init.m_statusWordMask.Add(1, false);
                Init.m_statusWordMask.Add(0, false);

                Standby.m_statusWordMask.Add(6, false);
                Standby.m_statusWordMask.Add(3, false);
                Standby.m_statusWordMask.Add(2, false);
                Standby.m_statusWordMask.Add(1, false);
                Standby.m_statusWordMask.Add(0, true);

                Initializing.m_statusWordMask.Add(6, false);
                Initializing.m_statusWordMask.Add(3, false);
                Initializing.m_statusWordMask.Add(2, false);
                Initializing.m_statusWordMask.Add(1, true);
                Initializing.m_statusWordMask.Add(0, true);

                // Example: a status word with bits 0, 1 and 2 set and bits 3 and 6 clear matches
                // only OperationEnabled. With bit 3 also set, it matches FaultReactionActive
                // instead.
                OperationEnabled.m_statusWordMask.Add(6, false);
                OperationEnabled.m_statusWordMask.Add(3, false);
                OperationEnabled.m_statusWordMask.Add(2, true);
                OperationEnabled.m_statusWordMask.Add(1, true);
                OperationEnabled.m_statusWordMask.Add(0, true);

                FaultReactionActive.m_statusWordMask.Add(6, false);
                FaultReactionActive.m_statusWordMask.Add(3, true);
                FaultReactionActive.m_statusWordMask.Add(2, true);
                FaultReactionActive.m_statusWordMask.Add(1, true);
                FaultReactionActive.m_statusWordMask.Add(0, true);

                // Error requires bit 3 alone among the five checked bits, which keeps it apart
                // from FaultReactionActive, where bits 0 to 3 are all set.
                Error.m_statusWordMask.Add(6, false);
                Error.m_statusWordMask.Add(3, true);
                Error.m_statusWordMask.Add(2, false);
                Error.m_statusWordMask.Add(1, false);
                Error.m_statusWordMask.Add(0, false);

                DeviceNotReady.m_statusWordMask.Add(6, true);
                DeviceNotReady.m_statusWordMask.Add(3, false);
                DeviceNotReady.m_statusWordMask.Add(2, false);
                DeviceNotReady.m_statusWordMask.Add(1, false);
                DeviceNotReady.m_statusWordMask.Add(0, false);

                // The same SwitchOn control word serves three transitions. Which state follows
                // depends on the command's input state, not on the word itself.
                Standby.m_availableCommands.Add(new DamCommand()
                {
                    ControlWord = DamControl.DamControlWords.SwitchOn,
                    Name = "Power up",
                    Transition = new StateMachine.TransitionImpl() { InputState = Standby, ResultingState = Initializing }
                });

                Initializing.m_availableCommands.Add(new DamCommand()
                {
                    ControlWord = DamControl.DamControlWords.SwitchOn,
                    Name = "Cancel Power Up",
                    Transition = new StateMachine.TransitionImpl() { InputState = Initializing, ResultingState = DeviceNotReady }
                });

                OperationEnabled.m_availableCommands.Add(new DamCommand()
                {
                    ControlWord = DamControl.DamControlWords.SwitchOn,
                    Name = "Power down",
                    Transition = new StateMachine.TransitionImpl() { InputState = OperationEnabled, ResultingState = DeviceNotReady }
                });

                // ClearError is offered only from Error and leads to Init.
                Error.m_availableCommands.Add(new DamCommand()
                {
                    ControlWord = DamControl.DamControlWords.ClearError,
                    Name = "Clear Errors",
                    Transition = new StateMachine.TransitionImpl() { InputState = Error, ResultingState = Init }
                });
            }

            /// <summary>
            /// Maps a raw state ID to its instance. UAUX_DISABLED_STATE_ID has no case, so it and
            /// any unlisted value give Undefined.
            /// </summary>
            public static StateMachine.IDeviceState GetState(uint stateId)
            {
                switch (stateId)
                {
                    case INIT_STATE_ID:
                        return Init;
                    case DEVICE_NOT_READY_STATE_ID:
                        return DeviceNotReady;
                    case STANDBY_STATE_ID:
                        return Standby;
                    case INITIALIZING_STATE_ID:
                        return Initializing;
                    case OPERATION_ENABLED_STATE_ID:
                        return OperationEnabled;
                    case FAULT_STATE_ID:
                        return Error;
                    case FAULT_REACTION_ACTIVE_STATE_ID:
                        return FaultReactionActive;
                    default:
                        return Undefined;
                }
            }
            
            /// <summary>
            /// The seven masks are distinct patterns over the same five bits, so at most one can
            /// match and the test order does not change the result. A word that matches none yields
            /// Undefined.
            /// </summary>
            public static StateMachine.IDeviceState GetDamStateFromStatusWord(DamControl.StatusWord word)
            {
                if(Init.MatchesStatusWord(word))
                {
                    return Init;
                }
                else if(DeviceNotReady.MatchesStatusWord(word))
                {
                    return DeviceNotReady;
                }
                else if(Standby.MatchesStatusWord(word))
                {
                    return Standby;
                }
                else if(Initializing.MatchesStatusWord(word))
                {
                    return Initializing;
                }
                else if (OperationEnabled.MatchesStatusWord(word))
                {
                    return OperationEnabled;
                }
                else if (Error.MatchesStatusWord(word))
                {
                    return Error;
                }
                else if (FaultReactionActive.MatchesStatusWord(word))
                {
                    return FaultReactionActive;
                }
                else
                {
                    return Undefined;
                }
            }

            /// <summary>
            /// GetDamStateFromStatusWord returns an instance on every path, so the result is the
            /// matched state's ID, or 0xFFFFFFFF through Undefined.
            /// </summary>
            public static uint GetStateIdFromStatusWord(DamControl.StatusWord word)
            {
                StateMachine.IDeviceState state = GetDamStateFromStatusWord(word);
                return state == null ? UNDEFINED_STATE_ID : state.StateId;
            }

        }

        /// <summary>
        /// Commands leaving this state, filled only in the static constructor.
        /// </summary>
        private List<StateMachine.ICommand> m_availableCommands;
        /// <summary>
        /// Each key is a status-word bit index, and its value is the level that bit must have for
        /// this state to match.
        /// </summary>
        private Dictionary<int, bool> m_statusWordMask;

        private DamState()
        {
            m_availableCommands = new List<StateMachine.ICommand>();
            m_statusWordMask = new Dictionary<int, bool>();
        }

        public uint StateId { get; private set; }

        public string Name { get; private set; }
        
        /// <summary>
        /// Wrapped with AsReadOnly so callers cannot add commands to the shared singleton.
        /// </summary>
        public IEnumerable<StateMachine.ICommand> AvailableCommands { get { return m_availableCommands.AsReadOnly(); } }

        /// <summary>
        /// Lazily yields each command's resulting state in insertion order. States without
        /// commands, such as Init or DeviceNotReady, yield nothing.
        /// </summary>
        public IEnumerable<StateMachine.IDeviceState> AdjacentStates
        {
            get
            {
                foreach (var cmd in AvailableCommands)
                {
                    yield return cmd.Transition.ResultingState;
                }
            }
        }
        
        /// <summary>
        /// Compares resulting states by reference and returns the first matching command, or null
        /// when the target cannot be reached in one step. For example,
        /// Standby.GetCommand(Initializing) gives "Power up" and
        /// Standby.GetCommand(OperationEnabled) gives null.
        /// </summary>
        public StateMachine.ICommand GetCommand(StateMachine.IDeviceState targetState)
        {
            foreach(var cmd in m_availableCommands)
            {
                if(cmd.Transition.ResultingState == targetState)
                {
                    return cmd;
                }
            }
            return null;
        }

        /// <summary>
        /// Every mask entry must agree with the word, and the first mismatch ends the check. The
        /// IStatusWord overload below repeats the same logic, so a change to one must be made to
        /// both.
        /// </summary>
        public bool MatchesStatusWord(DamControl.StatusWord word)
        {
            foreach (var kvp in m_statusWordMask)
            {
                if(word[kvp.Key] != kvp.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public bool MatchesStatusWord(StateMachine.IStatusWord word)
        {
            foreach (var kvp in m_statusWordMask)
            {
                if (word[kvp.Key] != kvp.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Display color. Error and FaultReactionActive share red, and Undefined is transparent.
        /// </summary>
        public System.Drawing.Color StateColor { get; private set; }
    }

    /// <summary>
    /// Public facade returning the internal singletons typed as IDeviceState, so callers outside
    /// the assembly can use and compare states without access to the internal DamState type.
    /// </summary>
    public static class DamStates
    {
        public static StateMachine.IDeviceState Undefined
        {
            get
            {
                return DamState.DamStatesInternal.Undefined;
            }
        }
        public static StateMachine.IDeviceState Init
        {
            get
            {
                return DamState.DamStatesInternal.Init;
            }
        }
        public static StateMachine.IDeviceState UAuxDisabled
        {
            get
            {
                return DamState.DamStatesInternal.UAuxDisabled;
            }
        }
        public static StateMachine.IDeviceState Standby
        {
            get
            {
                return DamState.DamStatesInternal.Standby;
            }
        }
        public static StateMachine.IDeviceState Initializing
        {
            get
            {
                return DamState.DamStatesInternal.Initializing;
            }
        }
        public static StateMachine.IDeviceState OperationEnabled
        {
            get
            {
                return DamState.DamStatesInternal.OperationEnabled;
            }
        }
        public static StateMachine.IDeviceState Error
        {
            get
            {
                return DamState.DamStatesInternal.Error;
            }
        }
        public static StateMachine.IDeviceState FaultReactionActive
        {
            get
            {
                return DamState.DamStatesInternal.FaultReactionActive;
            }
        }
        public static StateMachine.IDeviceState DeviceNotReady
        {
            get
            {
                return DamState.DamStatesInternal.DeviceNotReady;
            }
        }

    }
}
