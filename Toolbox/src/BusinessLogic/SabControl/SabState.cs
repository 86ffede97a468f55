/*
 * Defines the fixed set of device states used by this controller, each with an id, display name,
 * color, a status-word bit mask and the commands that leave it. The nested static class creates
 * every state instance once and fills the masks and transition commands in its static constructor.
 * It also maps an id or a status word back to one of these shared instances. A status word is
 * classified by testing the state masks in turn and taking the first whose listed bits all hold
 * the expected values; a word matching none gives Undefined.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Collections.Generic;
using System.Drawing;

namespace Dorrevia.Toolbox.BusinessLogic.SabControl
{
    internal class SabState : IDeviceState
    {
        /// <summary>
        /// Private so that only this class and its nested SabStatesInternal can create instances.
        /// Both collections start empty, so a state with nothing added has no commands and a mask
        /// that matches every word.
        /// </summary>
        private SabState()
        {
            m_availableCommands = new List<ICommand>();
            m_statusWordMask = new Dictionary<int, bool>();
        }

        /// <summary>
        /// Set only through the object initializers in SabStatesInternal, and GetState maps these
        /// same values back to the instances.
        /// </summary>
        public uint StateId { get; private set; }

        public string Name { get; private set; }

        public IEnumerable<ICommand> AvailableCommands
        {
            // Wrapped with AsReadOnly so callers cannot add or remove commands; only the nested
            // class fills the list directly.
            get { return m_availableCommands.AsReadOnly(); }
        }

        public IEnumerable<IDeviceState> AdjacentStates
        {
            get
            {
                // Yields lazily, one state per available command in list order, so a target
                // reached by two commands would appear twice and a state without commands yields
                // nothing.
                foreach (ICommand cmd in AvailableCommands)
                    yield return cmd.Transition.ResultingState;
            }
        }

        /// <summary>
        /// Returns the first command whose transition leads to targetState, compared by reference,
        /// or null when no command does. For example, Init has no commands at all, and Standby has
        /// none that leads to OperationEnabled.
        /// </summary>
        public ICommand GetCommand(IDeviceState targetState)
        {
            foreach (ICommand cmd in m_availableCommands)
            {
                if (cmd.Transition.ResultingState == targetState)
                {
                    return cmd;
                }
            }
            return null;
        }

        private List<ICommand> m_availableCommands;
        /// <summary>
        /// Maps a status-word bit index to the value that bit must have in this state; bits not
        /// listed are ignored.
        /// </summary>
        private Dictionary<int, bool> m_statusWordMask;

        /// <summary>
        /// Returns false at the first listed bit whose value differs, otherwise true, so an empty
        /// mask matches any word. Example: OperationEnabled requires bits 0 to 2 set and bits 3 and
        /// 4 clear, so a word with only bits 0, 1 and 2 set matches it, while one that also has bit
        /// 3 set does not.
        /// </summary>
        public bool MatchesStatusWord(SabControl.StatusWord word)
        {
            foreach (KeyValuePair<int, bool> kvp in m_statusWordMask)
            {
                if (word[kvp.Key] != kvp.Value)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same bit-by-bit test as the overload above, read through the IStatusWord indexer.
        /// </summary>
        public bool MatchesStatusWord(IStatusWord word)
        {
            foreach (KeyValuePair<int, bool> kvp in m_statusWordMask)
            {
                if (word[kvp.Key] != kvp.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public Color StateColor { get; private set; }

        /// <summary>
        /// Holds the single shared instance of each state. Static field initializers run in textual
        /// order before the static constructor body, so every state exists before the masks and the
        /// commands that refer to other states are added.
        /// </summary>
        internal static class SabStatesInternal
        {
            /// <summary>
            /// These ids are what StateId returns and what GetState accepts. Undefined uses 0,
            /// which is not among them, so GetState(0) reaches the default case and also yields
            /// Undefined.
            /// </summary>
            private const uint INIT_STATE_ID = 0x0001;
            private const uint UAUX_DISABLED_STATE_ID = 0x0002;
            private const uint STANDBY_STATE_ID = 0x0003;
            private const uint INITIALIZING_STATE_ID = 0x300;
            private const uint OPERATION_ENABLED_STATE_ID = 0x400;
            private const uint FAULT_STATE_ID = 0x3F0;


            /// <summary>
            /// Returned for unknown ids and for status words that match no mask; it has no mask
            /// entries and no commands.
            /// </summary>
            public static readonly SabState Undefined = new SabState
            {
                StateId = 0,
                Name = "Unknown",
                StateColor = Color.Transparent
            };

            public static readonly SabState Init = new SabState
            {
                StateId = INIT_STATE_ID,
                Name = "Init",
                StateColor = Color.Gray
            };

            public static readonly SabState UAuxDisabled = new SabState
            {
                StateId = UAUX_DISABLED_STATE_ID,
                Name = "U Aux Disabled",
                StateColor = Color.Yellow
            };

            public static readonly SabState Standby = new SabState
            {
                StateId = STANDBY_STATE_ID,
                Name = "Standby",
                StateColor = Color.LightGreen
            };

            public static readonly SabState Initializing = new SabState
            {
                StateId = INITIALIZING_STATE_ID,
                Name = "Power Up",
                StateColor = Color.Blue
            };

            public static readonly SabState OperationEnabled = new SabState
            {
                StateId = OPERATION_ENABLED_STATE_ID,
                Name = "Operation enabled",
                StateColor = Color.Green
            };

            public static readonly SabState Error = new SabState
            {
                StateId = FAULT_STATE_ID,
                Name = "Fault",
                StateColor = Color.Red
            };

            static SabStatesInternal()
            {
                // Every mask except Error's lists bits 0 to 4. Error alone requires bit 3 set
                // while all the others require it clear, and those five differ pairwise on bit 0,
                // 1, 2 or 4, so at most one state matches any word.
                Init.m_statusWordMask.Add(4, false);
                Init.m_statusWordMask.Add(3, false);
                Init.m_statusWordMask.Add(2, false);
                Init.m_statusWordMask.Add(1, false);
                Init.m_statusWordMask.Add(0, false);

                UAuxDisabled.m_statusWordMask.Add(4, false);
                UAuxDisabled.m_statusWordMask.Add(3, false);
                UAuxDisabled.m_statusWordMask.Add(2, false);
                UAuxDisabled.m_statusWordMask.Add(1, false);
                UAuxDisabled.m_statusWordMask.Add(0, true);

                Standby.m_statusWordMask.Add(4, false);
                Standby.m_statusWordMask.Add(3, false);
                Standby.m_statusWordMask.Add(2, false);
                Standby.m_statusWordMask.Add(1, true);
                Standby.m_statusWordMask.Add(0, true);

                Initializing.m_statusWordMask.Add(4, true);
                Initializing.m_statusWordMask.Add(3, false);
                Initializing.m_statusWordMask.Add(2, false);
                Initializing.m_statusWordMask.Add(1, true);
                Initializing.m_statusWordMask.Add(0, true);

                OperationEnabled.m_statusWordMask.Add(4, false);
                OperationEnabled.m_statusWordMask.Add(3, false);
                OperationEnabled.m_statusWordMask.Add(2, true);
                OperationEnabled.m_statusWordMask.Add(1, true);
                OperationEnabled.m_statusWordMask.Add(0, true);
            
                // Bit 4 is left out here, so a word with bit 3 set and bits 0 to 2 clear is Error
                // whatever bit 4 holds.
                Error.m_statusWordMask.Add(3, true);
                Error.m_statusWordMask.Add(2, false);
                Error.m_statusWordMask.Add(1, false);
                Error.m_statusWordMask.Add(0, false);

                // Each command's Transition names its own state as input and the state it leads
                // to, and these entries are what AvailableCommands, AdjacentStates and GetCommand
                // read. Init and Undefined get no commands, so they have no outgoing transitions.
                UAuxDisabled.m_availableCommands.Add(
                    new SabCommand
                    {
                        ControlWord = SabControl.SabControlWords.StandBy,
                        Name = "Standby",
                        Transition = new TransitionImpl
                        {
                            InputState = UAuxDisabled,
                            ResultingState = Standby
                        }                        
                    }
                );

                Standby.m_availableCommands.Add(
                    new SabCommand
                    {
                        ControlWord = SabControl.SabControlWords.DisableUAux,
                        Name = "Disable U Aux",
                        Transition = new TransitionImpl
                        {
                            InputState = Standby,
                            ResultingState = UAuxDisabled
                        }                        
                    }
                );

                Standby.m_availableCommands.Add(
                    new SabCommand
                    {
                        ControlWord = SabControl.SabControlWords.EnableUdc,
                        Name = "Power up",
                        Transition = new TransitionImpl
                        {
                            InputState = Standby,
                            ResultingState = Initializing
                        }                        
                    }
                );

                // The StandBy control word sent from UAuxDisabled and OperationEnabled is also
                // used here to cancel power up, so a control word alone does not identify a
                // transition.
                Initializing.m_availableCommands.Add(
                    new SabCommand
                        {
                            ControlWord = SabControl.SabControlWords.StandBy,
                            Name = "Cancel Power Up",
                            Transition = new TransitionImpl
                            {
                                InputState = Initializing,
                                ResultingState = Standby
                            }
                        }
                );

                Initializing.m_availableCommands.Add(
                    new SabCommand
                    {
                        ControlWord = SabControl.SabControlWords.DisableUAux,
                        Name = "Cancel Power Up and disable U Aux",
                        Transition = new TransitionImpl
                        {
                            InputState = Initializing,
                            ResultingState = UAuxDisabled
                        }
                    }
                );

                OperationEnabled.m_availableCommands.Add(
                    new SabCommand
                    {
                        ControlWord = SabControl.SabControlWords.StandBy,
                        Name = "Power down",
                        Transition = new TransitionImpl
                        {
                            InputState = OperationEnabled,
                            ResultingState = Standby
                        }                        
                    }
                );

                OperationEnabled.m_availableCommands.Add(
                    new SabCommand
                    {
                        ControlWord = SabControl.SabControlWords.DisableUAux,
                        Name = "Power down and disable U Aux",
                        Transition = new TransitionImpl
                        {
                            InputState = OperationEnabled,
                            ResultingState = UAuxDisabled
                        }
                    }
                );

                // This is the only command out of Error, and it leads to Init.
                Error.m_availableCommands.Add(
                    new SabCommand
                    {
                        ControlWord = SabControl.SabControlWords.ClearError,
                        Name = "Clear Errors",
                        Transition = new TransitionImpl
                        {
                            InputState = Error,
                            ResultingState = Init
                        }                        
                    }
                );
            }

            /// <summary>
            /// Maps an id from the constants above to its shared instance. Any other value,
            /// including 0, returns Undefined rather than null.
            /// </summary>
            public static IDeviceState GetState(uint stateId)
            {
                switch (stateId)
                {
                    case INIT_STATE_ID:
                        return Init;
                    case UAUX_DISABLED_STATE_ID:
                        return UAuxDisabled;
                    case STANDBY_STATE_ID:
                        return Standby;
                    case INITIALIZING_STATE_ID:
                        return Initializing;
                    case OPERATION_ENABLED_STATE_ID:
                        return OperationEnabled;
                    case FAULT_STATE_ID:
                        return Error;
                    default:
                        return Undefined;
                }
            }

            /// <summary>
            /// Tests the masks in a fixed order and returns the first match; because the masks
            /// exclude one another, the order does not change the result. Example: a word with only
            /// bits 0 and 2 set fails Init on bit 0, UAuxDisabled on bit 2, Standby, Initializing
            /// and OperationEnabled on bit 1, and Error on bit 3, so Undefined is returned.
            /// </summary>
            public static IDeviceState GetSabStateFromStatusWord(SabControl.StatusWord word)
            {
                if (Init.MatchesStatusWord(word))
                {
                    return Init;
                }
                else if (UAuxDisabled.MatchesStatusWord(word))
                {
                    return UAuxDisabled;
                }
                else if (Standby.MatchesStatusWord(word))
                {
                    return Standby;
                }
                else if (Initializing.MatchesStatusWord(word))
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
                else
                {
                    return Undefined;
                }
            }

            /// <summary>
            /// Returns the StateId of the classified state, so a word that matches no mask gives
            /// Undefined's id 0.
            /// </summary>
            public static uint GetStateIdFromStatusWord(SabControl.StatusWord word)
            {
                IDeviceState ret = GetSabStateFromStatusWord(word);
                return ret != null ? ret.StateId : uint.MaxValue;
            }
        }

    }
}
