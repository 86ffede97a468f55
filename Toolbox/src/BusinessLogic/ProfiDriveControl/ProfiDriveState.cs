/*
 * Models the drive state machine: each ProfiDriveState holds a status word bit mask that
 * identifies it and a table of the commands that lead to each neighbouring state. The nested
 * PnStatesInternal class builds the seven shared instances once, in its static constructor. It
 * fills in their masks and then links them with ProfiDriveCommand objects whose control words come
 * from GetControlwordForState. GetDriveStateFromStatusWord classifies incoming status words by
 * testing the masks and falls back to the undefined state. Callers then ask the current state for
 * AvailableCommands, or for the command that reaches a chosen target through GetCommand or
 * GetAllCommands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Drawing;

namespace Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl
{
    /// <summary>
    /// Only this class can configure an instance, because the property setters and AddAdjacentState
    /// are private. Outside code can create a state through the public constructor but cannot give
    /// it a name, mask or transitions.
    /// </summary>
    public class ProfiDriveState : IDeviceState
    {
        /// <summary>
        /// The C# runtime runs this class's static constructor once, before the first read of any
        /// of its fields, so PnStates and AllStates always see fully linked states.
        /// </summary>
        internal static class PnStatesInternal
        {
            /// <summary>
            /// Private keys that GetControlwordForState turns into ControlWord values for the
            /// transition commands built below.
            /// </summary>
            private enum ControlWordState
            {
                S1,
                S1fromS2,
                S1fromS2Quick,
                S1fromS3,
                S1fromS3Quick,
                S1fromS4,
                S1fromS51,
                S1fromS52,
                S1fromS52Disable,
                S2,
                S3,
                S4,
                S51,
                S51Quick,
                S52,
            }

            internal static ProfiDriveState m_undefinedState;
            internal static ProfiDriveState m_switchingOnInhibitedState;
            internal static ProfiDriveState m_readyForSwitchingOnState;
            internal static ProfiDriveState m_switchedOnState;
            internal static ProfiDriveState m_operationState;
            internal static ProfiDriveState m_switchingOffRampState;
            internal static ProfiDriveState m_switchingOffQuickState;

            /// <summary>
            /// Builds all states first and links them afterwards, because AddAdjacentState uses the
            /// target state as a dictionary key, and linking to a field that is still null would
            /// throw ArgumentNullException. Each mask entry maps a status word bit index to the
            /// value that bit must have. Bits not listed are ignored, so, for example, the warning
            /// bit 7 never affects which state matches.
            /// </summary>
            static PnStatesInternal()
            {

                // Its StateId, UInt32.MaxValue, differs from every other id here. Its mask stays
                // empty, so MatchesStatusWord on it returns true for every word;
                // GetDriveStateFromStatusWord therefore never tests it and returns it only after
                // all six masks fail.
                m_undefinedState = new ProfiDriveState()
                {
                    Name = "Undefined",
                    StateId = UInt32.MaxValue,
                    StateColor = Color.Transparent
                };

                m_switchingOnInhibitedState = new ProfiDriveState()
                {
                    Name = "Switching On Inhibited",
                    StateId = 1,
                    StateColor = Color.LightGreen
                };

                // Switching on inhibited requires bit 6 set and bits 0, 1, 2 and 14 clear; every
                // other mask requires bit 6 clear, which separates this state from all of them.
                m_switchingOnInhibitedState.m_statusWordMask.Add(6, true);
                m_switchingOnInhibitedState.m_statusWordMask.Add(14, false);
                m_switchingOnInhibitedState.m_statusWordMask.Add(2, false);
                m_switchingOnInhibitedState.m_statusWordMask.Add(1, false);
                m_switchingOnInhibitedState.m_statusWordMask.Add(0, false);

                m_readyForSwitchingOnState = new ProfiDriveState()
                {
                    Name = "Ready For Switching On",
                    StateId = 2,
                    StateColor = Color.Turquoise
                };

                // Ready for switching on differs from switching on inhibited only in bits 0 and 6,
                // and from switched on only in bit 1.
                m_readyForSwitchingOnState.m_statusWordMask.Add(0, true);
                m_readyForSwitchingOnState.m_statusWordMask.Add(14, false);
                m_readyForSwitchingOnState.m_statusWordMask.Add(6, false);
                m_readyForSwitchingOnState.m_statusWordMask.Add(2, false);
                m_readyForSwitchingOnState.m_statusWordMask.Add(1, false);

                m_switchedOnState = new ProfiDriveState()
                {
                    Name = "Switched On",
                    StateId = 3,
                    StateColor = Color.Blue
                };

                m_switchedOnState.m_statusWordMask.Add(1, true);
                m_switchedOnState.m_statusWordMask.Add(0, true);
                m_switchedOnState.m_statusWordMask.Add(14, false);
                m_switchedOnState.m_statusWordMask.Add(6, false);
                m_switchedOnState.m_statusWordMask.Add(2, false);

                m_operationState = new ProfiDriveState()
                {
                    Name = "Operation",
                    StateId = 4,
                    StateColor = Color.Green
                };

                // Operation is the only mask that requires bit 2, operation enabled, to be set.
                // The two switching-off masks require it clear, which keeps all three apart even
                // though they share bits 0, 1 and 14.
                m_operationState.m_statusWordMask.Add(14, true);
                m_operationState.m_statusWordMask.Add(2, true);
                m_operationState.m_statusWordMask.Add(1, true);
                m_operationState.m_statusWordMask.Add(0, true);
                m_operationState.m_statusWordMask.Add(6, false);

                m_switchingOffRampState = new ProfiDriveState()
                {
                    Name = "Switching Off Ramp Stop",
                    StateId = 51,
                    StateColor = Color.Yellow
                };

                // The two switching-off states differ only in bit 5, which the status word layout
                // marks as 1 when no quick stop is active: the bit is set here for ramp stop and
                // clear for quick stop.
                m_switchingOffRampState.m_statusWordMask.Add(14, true);
                m_switchingOffRampState.m_statusWordMask.Add(1, true);
                m_switchingOffRampState.m_statusWordMask.Add(0, true);
                m_switchingOffRampState.m_statusWordMask.Add(6, false);
                m_switchingOffRampState.m_statusWordMask.Add(5, true);
                m_switchingOffRampState.m_statusWordMask.Add(2, false);

                m_switchingOffQuickState = new ProfiDriveState()
                {
                    Name = "Switching Off Quick Stop",
                    StateId = 52,
                    StateColor = Color.Yellow
                };

                m_switchingOffQuickState.m_statusWordMask.Add(14, true);
                m_switchingOffQuickState.m_statusWordMask.Add(5, false);
                m_switchingOffQuickState.m_statusWordMask.Add(1, true);
                m_switchingOffQuickState.m_statusWordMask.Add(0, true);
                m_switchingOffQuickState.m_statusWordMask.Add(6, false);
                m_switchingOffQuickState.m_statusWordMask.Add(2, false);
                
                // Every ProfiDriveCommand below gets a TransitionImpl whose InputState and
                // ResultingState repeat the source and target of its AddAdjacentState call, so the
                // command alone tells where it leads. Switching on inhibited has only this one
                // outgoing transition.
                m_switchingOnInhibitedState.AddAdjacentState(m_readyForSwitchingOnState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S2),
                        Name = "OFF",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchingOnInhibitedState,
                            ResultingState = m_readyForSwitchingOnState
                        }
                    });

                m_readyForSwitchingOnState.AddAdjacentState(m_switchedOnState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S3),
                        Name = "ON",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_readyForSwitchingOnState,
                            ResultingState = m_switchedOnState
                        }
                    });

                // Two commands lead from ready for switching on back to switching on inhibited,
                // and both go into the same list in this order. GetCommand for that target
                // therefore returns Coast Stop, and Quick Stop is reachable only through
                // GetAllCommands or AvailableCommands.
                m_readyForSwitchingOnState.AddAdjacentState(m_switchingOnInhibitedState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S1fromS2),
                        Name = "Coast Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_readyForSwitchingOnState,
                            ResultingState = m_switchingOnInhibitedState,
                        }
                    });

                m_readyForSwitchingOnState.AddAdjacentState(m_switchingOnInhibitedState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S1fromS2Quick),
                        Name = "Quick Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_readyForSwitchingOnState,
                            ResultingState = m_switchingOnInhibitedState
                        }
                    });

                m_switchedOnState.AddAdjacentState(m_readyForSwitchingOnState, 
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S2),
                        Name = "OFF",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchedOnState,
                            ResultingState = m_readyForSwitchingOnState
                        }
                    });

                // This follows the same pattern as ready for switching on: GetCommand towards
                // switching on inhibited returns this Coast Stop, and the Quick Stop added next
                // comes second.
                m_switchedOnState.AddAdjacentState(m_switchingOnInhibitedState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S1fromS3),
                        Name = "Coast Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchedOnState,
                            ResultingState = m_switchingOnInhibitedState,
                        }
                    });

                m_switchedOnState.AddAdjacentState(m_switchingOnInhibitedState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S1fromS3Quick),
                        Name = "Quick Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchedOnState,
                            ResultingState = m_switchingOnInhibitedState
                        }
                    });

                m_switchedOnState.AddAdjacentState(m_operationState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S4),
                        Name = "Enable Operation",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchedOnState,
                            ResultingState = m_operationState
                        }
                    });

                // Disable Operation and the ON command from ready for switching on both use the S3
                // label, so a transition is identified by its source state and command, not by the
                // control word alone.
                m_operationState.AddAdjacentState(m_switchedOnState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S3),
                        Name = "Disable Operation",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_operationState,
                            ResultingState = m_switchedOnState
                        }
                    });

                m_operationState.AddAdjacentState(m_switchingOnInhibitedState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S1fromS4),
                        Name = "Coast Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_operationState,
                            ResultingState = m_switchingOnInhibitedState,
                        }
                    });

                // From operation, Quick Stop leads to the quick stop switching-off state rather
                // than to switching on inhibited, unlike its counterparts from ready for switching
                // on and switched on.
                m_operationState.AddAdjacentState(m_switchingOffQuickState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S52),
                        Name = "Quick Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_operationState,
                            ResultingState = m_switchingOffQuickState
                        }
                    });

                m_operationState.AddAdjacentState(m_switchingOffRampState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S51),
                        Name = "OFF",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_operationState,
                            ResultingState = m_switchingOffRampState
                        }
                    });
                
                // The ramp stop state can go back to operation with the same S4 label that Enable
                // Operation uses from switched on.
                m_switchingOffRampState.AddAdjacentState(m_operationState, 
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S4),
                        Name = "ON",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchingOffRampState,
                            ResultingState = m_operationState
                        }
                    });

                m_switchingOffRampState.AddAdjacentState(m_readyForSwitchingOnState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S2),
                        Name = "Disable Operation",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchingOffRampState,
                            ResultingState = m_readyForSwitchingOnState
                        }
                    });

                m_switchingOffRampState.AddAdjacentState(m_switchingOffQuickState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S51Quick),
                        Name = "Quick Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchingOffRampState,
                            ResultingState = m_switchingOffQuickState
                        }
                    });

                // GetCommand from quick stop towards switching on inhibited returns this Coast
                // Stop; the Disable Operation command added after it comes second in the list.
                m_switchingOffQuickState.AddAdjacentState(m_switchingOnInhibitedState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S1fromS52),
                        Name = "Coast Stop",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchingOffQuickState,
                            ResultingState = m_switchingOnInhibitedState,
                        }
                    });

                m_switchingOffQuickState.AddAdjacentState(m_switchingOnInhibitedState,
                    new ProfiDriveCommand()
                    {
                        ControlWord = GetControlwordForState(ControlWordState.S1fromS52Disable),
                        Name = "Disable Operation",
                        Transition = new TransitionImpl()
                        {
                            InputState = m_switchingOffQuickState,
                            ResultingState = m_switchingOnInhibitedState
                        }
                    });

            }

            /// <summary>
            /// Tests the six masks in a fixed order and returns the first match. The masks are
            /// pairwise exclusive, since every pair disagrees on at least one listed bit, so the
            /// order does not change the result. Example: a word with bits 0, 1, 2, 5 and 14 set
            /// fails the first three masks on bits 0, 1 and 14, then matches operation. Clearing
            /// bit 2 in that word gives the ramp stop state instead.
            /// </summary>
            public static IDeviceState GetDriveStateFromStatusWord(StatusWord word)
            {
                if (m_switchingOnInhibitedState.MatchesStatusWord(word))
                {
                    return m_switchingOnInhibitedState;
                }
                else if (m_readyForSwitchingOnState.MatchesStatusWord(word))
                {
                    return m_readyForSwitchingOnState;
                }
                else if (m_switchedOnState.MatchesStatusWord(word))
                {
                    return m_switchedOnState;
                }
                else if (m_operationState.MatchesStatusWord(word))
                {
                    return m_operationState;
                }
                else if (m_switchingOffRampState.MatchesStatusWord(word))
                {
                    return m_switchingOffRampState;
                }
                else if (m_switchingOffQuickState.MatchesStatusWord(word))
                {
                    return m_switchingOffQuickState;
                }
                // Reached when no mask fits. For example, a word with only bit 14 set fails
                // switching on inhibited because bit 14 is set, and fails every other mask because
                // bit 0 is clear.
                return m_undefinedState;
            }

            /// <summary>
            /// Maps each private label to a ControlWord with a direct switch; every one of the
            /// fifteen enum members has its own case.
            /// </summary>
            private static ControlWord GetControlwordForState(ControlWordState state)
            {
                switch (state)
                {
                    case ControlWordState.S1:
                        return ControlWord.S1Normal;
                    case ControlWordState.S1fromS3:
                        return ControlWord.S1FromS3;
                    case ControlWordState.S1fromS3Quick:
                        return ControlWord.S3QuickStop;
                    case ControlWordState.S1fromS2:
                        return ControlWord.S1FromS2;
                    case ControlWordState.S1fromS2Quick:
                        return ControlWord.S2QuickStop;
                    case ControlWordState.S1fromS4:
                        return ControlWord.S1FromS4;
                    case ControlWordState.S1fromS52:
                        return ControlWord.S1FromS52;
                    case ControlWordState.S1fromS52Disable:
                        return ControlWord.S2QuickStop;
                    case ControlWordState.S1fromS51:
                        return ControlWord.S1FromS51;
                    case ControlWordState.S2:
                        return ControlWord.S2Normal;
                    case ControlWordState.S3:
                        return ControlWord.S3Normal;
                    case ControlWordState.S4:
                        return ControlWord.S4Normal;
                    case ControlWordState.S51:
                        return ControlWord.S51Normal;
                    case ControlWordState.S51Quick:
                        return ControlWord.S51QuickStop;
                    case ControlWordState.S52:
                        return ControlWord.S52Normal;
                    // Reached only by a value cast from an integer outside the enum; the command
                    // would then carry a null control word.
                    default:
                        return null;
                }
            }

        }

        /// <summary>
        /// Commands grouped by target state. Keys compare by reference, because ProfiDriveState
        /// does not override Equals or GetHashCode, so lookups need the shared instances from
        /// PnStatesInternal.
        /// </summary>
        private Dictionary<IDeviceState, List<ICommand>> m_adjacentStates;

        /// <summary>
        /// Maps a status word bit index to the value that bit must hold; an empty mask matches any
        /// word.
        /// </summary>
        private Dictionary<int, bool> m_statusWordMask;

        #region Public interface
        public uint StateId
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Flattens the command lists of all neighbours, yielding them in dictionary enumeration
        /// order and, within one neighbour, in the order they were added. Evaluation is lazy, so
        /// each enumeration reads the current table.
        /// </summary>
        public IEnumerable<ICommand> AvailableCommands
        {
            get
            {
                foreach (KeyValuePair<IDeviceState, List<ICommand>> pair in m_adjacentStates)
                {
                    foreach (ICommand command in pair.Value)
                    {
                        yield return command;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the table's live key collection, with one entry per target state even when
        /// several commands lead there.
        /// </summary>
        public IEnumerable<IDeviceState> AdjacentStates
        {
            get
            {
                return m_adjacentStates.Keys;
            }
        }

        public Color StateColor
        {
            get;
            private set;
        }

        public ProfiDriveState()
        {
            m_adjacentStates = new Dictionary<IDeviceState, List<ICommand>>();
            m_statusWordMask = new Dictionary<int, bool>();
        }

        /// <summary>
        /// Returns the first command that was added for the target, or null when the target is not
        /// a neighbour. Example: from operation, the target switched on gives Disable Operation. A
        /// null target makes GetAllCommands throw.
        /// </summary>
        public ICommand GetCommand(IDeviceState targetState)
        {
            IEnumerable<ICommand> commands = GetAllCommands(targetState);
            if (commands.Count() == 0)
            {
                return null;
            }

            return commands.ElementAt(0);
        }

        /// <summary>
        /// Returns the stored list for a neighbour, or an empty array otherwise, so callers never
        /// receive null. A null state makes Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public IEnumerable<ICommand> GetAllCommands(IDeviceState state)
        {
            if (m_adjacentStates.ContainsKey(state))
            {
                return m_adjacentStates[state];
            }
            else
            {
                return new ICommand[] { };
            }
        }

        /// <summary>
        /// Checks every mask entry against the word and stops at the first bit that differs; bits
        /// outside the mask are never read. Every mask index used here is at most 14, which is
        /// within the default 16-bit word, so the indexer's range check does not trip.
        /// </summary>
        public bool MatchesStatusWord(StatusWord word)
        {
            foreach (var pair in m_statusWordMask)
            {
                if (word[pair.Key] != pair.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies a general status word into a fresh 16-bit StatusWord, whose bits all start false,
        /// by ORing it in with WordOperations.OR, then reuses the StatusWord check above.
        /// </summary>
        public bool MatchesStatusWord(IStatusWord word)
        {
            StatusWord swWord = new StatusWord();
            WordOperations.OR(swWord, word);

            return MatchesStatusWord(swWord);
        }
        #endregion

        #region Internal implementation
        /// <summary>
        /// Appends the command to the list for the target state, creating the list on first use.
        /// Duplicates are not filtered, and the result is always true.
        /// </summary>
        private bool AddAdjacentState(ProfiDriveState state, ICommand command)
        {
            if (!m_adjacentStates.ContainsKey(state))
            {
                m_adjacentStates.Add(state, new List<ICommand>());
            }
            m_adjacentStates[state].Add(command);

            return true;
        }
        #endregion

        /// <summary>
        /// Yields all seven shared states in a fixed order, undefined first. Reading this property
        /// triggers the PnStatesInternal static constructor if it has not run yet.
        /// </summary>
        public static IEnumerable<IDeviceState> AllStates
        {
            get
            {
                yield return PnStatesInternal.m_undefinedState;
                yield return PnStatesInternal.m_switchingOnInhibitedState;
                yield return PnStatesInternal.m_readyForSwitchingOnState;
                yield return PnStatesInternal.m_switchedOnState;
                yield return PnStatesInternal.m_operationState;
                yield return PnStatesInternal.m_switchingOffRampState;
                yield return PnStatesInternal.m_switchingOffQuickState;
            }
        }
    }
}
