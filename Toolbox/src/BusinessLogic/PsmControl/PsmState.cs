using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System.Drawing;

namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    /// <summary>
    /// One node of the PSM state machine: its id, name, display colour, the commands that leave it,
    /// and the status word bits that identify it. Instances exist only as the shared objects in
    /// PsmStatesInternal, so states are compared by reference.
    /// </summary>
    internal class PsmState : IDeviceState
    {
        public uint StateId { get; private set; }
        public string Name { get; private set; }
        public IEnumerable<ICommand> AvailableCommands
        {
            get
            {
                return m_availableCommands.AsReadOnly();
            }
        }

        /// <summary>
        /// One entry per command, so a target reached by two commands appears twice.
        /// </summary>
        public IEnumerable<IDeviceState> AdjacentStates
        {
            get
            {
                foreach (ICommand cmd in AvailableCommands)
                {
                    yield return cmd.Transition.ResultingState;
                }
            }
        }

        /// <summary>
        /// Returns the first command leading to targetState, or null when none does; targets are
        /// compared by reference.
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

        /// <summary>
        /// Only the bits in the mask are tested. A word matches when each of them has the required
        /// value; all other bits are ignored.
        /// </summary>
        public bool MatchesStatusWord(Dorrevia.Toolbox.BusinessLogic.PsmControl.StatusWord word)
        {
            foreach (KeyValuePair<int, bool> kv in m_statusWordMask)
            {
                if (word[kv.Key] != kv.Value)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Same test as the StatusWord overload, for any IStatusWord implementation.
        /// </summary>
        public bool MatchesStatusWord(IStatusWord word)
        {
            foreach (KeyValuePair<int, bool> kv in m_statusWordMask)
            {
                if (word[kv.Key] != kv.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private List<ICommand> m_availableCommands;

        public Color StateColor { get; private set; }

        /// <summary>
        /// Dictionary containing the relevant mask for the status word for the specific device
        /// </summary>
        private Dictionary<int, bool> m_statusWordMask;

        /// <summary>
        /// Private constructor to enforce the use of predefined PSM state objects. Used implicitly when assigning custom initializer values to state objects.
        /// </summary>
        private PsmState()
        {
            m_availableCommands = new List<ICommand>();
            m_statusWordMask = new Dictionary<int, bool>();
        }

        #region Error State definition (new interface 28-11-2019)

        #region [Maintainer] Nested class PsmStatesInternal
        /// <summary>
        /// Internal states class is used by enclosing (outer) class to cache an instance of possible PSM states. Outer states class will return these values by reference.
        /// </summary>
        internal static class PsmStatesInternal
        {
            #region Error State constants (new interface 28-11-2019)

            /// <summary>
            /// The state ids, used by the state objects below, GetState and GetStateIdFromStatusWord.
            /// </summary>
            private const uint UNDEFINED_STATE_ID = 0xFFFFFFFF;

            private const uint INIT_STATE_ID = 0;

            private const uint UAUX_DISABLED_STATE_ID = 32768;

            private const uint STANDBY_STATE_ID = 1;

            private const uint INITIALIZING_STATE_ID = 19;

            private const uint OPERATION_ENABLED_STATE_ID = 7;

            private const uint FAULT_STATE_ID = 8;

            private const uint FAULT_REACTION_ACTIVE_STATE_ID = 15;

            private const uint DEVICE_NOT_READY_STATE_ID = 32;

            #endregion

            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>Undefined</c>.
            /// </remarks>
            public static readonly PsmState Undefined = new PsmState()
            {
                StateId = UNDEFINED_STATE_ID,
                Name = "Unknown",
                StateColor = Color.Transparent
            };
            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>Init</c>.
            /// </remarks>
            public static readonly PsmState Init = new PsmState()
            {
                StateId = INIT_STATE_ID,
                Name = "Init",
                StateColor = Color.Gray
            };

            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>UAuxDisabled</c>.
            /// </remarks>
            public readonly static PsmState UAuxDisabled = null;

            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>Standby</c>.
            /// </remarks>
            public readonly static PsmState Standby = new PsmState()
            {
                StateId = STANDBY_STATE_ID,
                Name = "Standby",
                StateColor = Color.LightGreen
            };
            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>Initializing</c>.
            /// </remarks>
            public readonly static PsmState Initializing = new PsmState()
            {
                StateId = INITIALIZING_STATE_ID,
                Name = "Power Up",
                StateColor = Color.Blue
            };

            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>OperationEnabled</c>.
            /// </remarks>
            public readonly static PsmState OperationEnabled = new PsmState()
            {
                StateId = OPERATION_ENABLED_STATE_ID,
                Name = "Operation enabled",
                StateColor = Color.Green
            };
            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>Error</c>.
            /// </remarks>
            public readonly static PsmState Error = new PsmState()
            {
                StateId = FAULT_STATE_ID,
                Name = "Fault",
                StateColor = Color.Red
            };
            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>FaultReactionActive</c>.
            /// </remarks>
            public readonly static PsmState FaultReactionActive = new PsmState()
            {
                StateId = FAULT_REACTION_ACTIVE_STATE_ID,
                Name = "Fault Reaction Active",
                StateColor = Color.Red
            };


            /// <remarks>
            /// Stores <see cref="PsmState"/> object of the device <c>DeviceNotReady</c>.
            /// </remarks>
            public readonly static PsmState DeviceNotReady = new PsmState()
            {
                StateId = DEVICE_NOT_READY_STATE_ID,
                Name = "Device Not Ready",
                StateColor = Color.Yellow
            };

            /// <summary>
            /// Runs after all the static field initializers, so every state referenced in these
            /// transitions already exists. UAuxDisabled is null and gets neither commands nor a
            /// mask.
            /// </summary>
            static PsmStatesInternal()
            {
                Standby.m_availableCommands.Add(new PsmCommand()
                {
                    ControlWord = PsmControlWords.SwitchOn,
                    Name = "Power up",
                    Transition = new TransitionImpl()
                    {
                            InputState = PsmState.PsmStatesInternal.Standby,
                            ResultingState = PsmState.PsmStatesInternal.Initializing
                    }
                });
                // Uses the same SwitchOn word as Power up; the transition recorded here is
                // Initializing to DeviceNotReady.
                Initializing.m_availableCommands.Add(new PsmCommand()
                {
                    ControlWord = PsmControlWords.SwitchOn,
                    Name = "Cancel Power Up",
                    Transition = new TransitionImpl()
                    {
                            InputState = PsmState.PsmStatesInternal.Initializing,
                            ResultingState = PsmState.PsmStatesInternal.DeviceNotReady
                    }
                });
                OperationEnabled.m_availableCommands.Add(new PsmCommand()
                {
                    ControlWord = PsmControlWords.SwitchOn,
                    Name = "Power down",
                    Transition = new TransitionImpl()
                    {
                            InputState = PsmState.PsmStatesInternal.OperationEnabled,
                            ResultingState = PsmState.PsmStatesInternal.DeviceNotReady
                    }
                });

                Error.m_availableCommands.Add(new PsmCommand()
                {
                    ControlWord = PsmControlWords.ClearError,
                    Name = "Clear Errors",
                    Transition = new TransitionImpl()
                    {
                            InputState = PsmState.PsmStatesInternal.Error,
                            ResultingState = PsmState.PsmStatesInternal.Init
                    }
                });

                #region Configure StatusWord for Init state

                // Each mask tests bits 0, 1, 2, 3 and 6. For example, bits 0 and 1 set with the
                // others clear match Initializing; all five clear match Init.
                PsmState.PsmStatesInternal.Init.m_statusWordMask.Add(6, false);
                PsmState.PsmStatesInternal.Init.m_statusWordMask.Add(3, false);
                PsmState.PsmStatesInternal.Init.m_statusWordMask.Add(2, false);
                PsmState.PsmStatesInternal.Init.m_statusWordMask.Add(1, false);
                // Adding the same bit twice throws ArgumentException from Dictionary.Add, which
                // would fail the type initializer and make every state unusable.
                PsmState.PsmStatesInternal.Init.m_statusWordMask.Add(0, false);

                #endregion

                #region Configure Statusword for Standby (DRIVE_PS_Standby) state

                PsmState.PsmStatesInternal.Standby.m_statusWordMask.Add(6, false);
                PsmState.PsmStatesInternal.Standby.m_statusWordMask.Add(3, false);
                PsmState.PsmStatesInternal.Standby.m_statusWordMask.Add(2, false);
                PsmState.PsmStatesInternal.Standby.m_statusWordMask.Add(1, false);
                PsmState.PsmStatesInternal.Standby.m_statusWordMask.Add(0, true);

                #endregion

                #region Configure Statusword for Initializing (DRIVE_PS_Initializing) state

                PsmState.PsmStatesInternal.Initializing.m_statusWordMask.Add(6, false);
                PsmState.PsmStatesInternal.Initializing.m_statusWordMask.Add(3, false);
                PsmState.PsmStatesInternal.Initializing.m_statusWordMask.Add(2, false);
                PsmState.PsmStatesInternal.Initializing.m_statusWordMask.Add(1, true);
                PsmState.PsmStatesInternal.Initializing.m_statusWordMask.Add(0, true);

                #endregion

                #region Configure Statusword for OperationEnabled state

                PsmState.PsmStatesInternal.OperationEnabled.m_statusWordMask.Add(6, false);
                PsmState.PsmStatesInternal.OperationEnabled.m_statusWordMask.Add(3, false);
                PsmState.PsmStatesInternal.OperationEnabled.m_statusWordMask.Add(2, true);
                PsmState.PsmStatesInternal.OperationEnabled.m_statusWordMask.Add(1, true);
                PsmState.PsmStatesInternal.OperationEnabled.m_statusWordMask.Add(0, true);

                #endregion

                #region Configure Statusword for FaultReactionActive state

                PsmState.PsmStatesInternal.FaultReactionActive.m_statusWordMask.Add(6, false);
                PsmState.PsmStatesInternal.FaultReactionActive.m_statusWordMask.Add(3, true);
                PsmState.PsmStatesInternal.FaultReactionActive.m_statusWordMask.Add(2, true);
                PsmState.PsmStatesInternal.FaultReactionActive.m_statusWordMask.Add(1, true);
                PsmState.PsmStatesInternal.FaultReactionActive.m_statusWordMask.Add(0, true);

                #endregion

                #region Configure StatusWord for Error state

                PsmState.PsmStatesInternal.Error.m_statusWordMask.Add(6, false);
                PsmState.PsmStatesInternal.Error.m_statusWordMask.Add(3, true);
                PsmState.PsmStatesInternal.Error.m_statusWordMask.Add(2, false);
                PsmState.PsmStatesInternal.Error.m_statusWordMask.Add(1, false);
                PsmState.PsmStatesInternal.Error.m_statusWordMask.Add(0, false);

                #endregion

                #region Configure StatusWord for DeviceNotReady state

                PsmState.PsmStatesInternal.DeviceNotReady.m_statusWordMask.Add(6, true);
                PsmState.PsmStatesInternal.DeviceNotReady.m_statusWordMask.Add(3, false);
                PsmState.PsmStatesInternal.DeviceNotReady.m_statusWordMask.Add(2, false);
                PsmState.PsmStatesInternal.DeviceNotReady.m_statusWordMask.Add(1, false);
                PsmState.PsmStatesInternal.DeviceNotReady.m_statusWordMask.Add(0, false);

                #endregion
            }

            /// <summary>
            /// Looks up and returns the internal representation of a indicated <see cref="IDeviceState"/> state object, based on the <paramref name="stateId"/> provided. In case no state object matches the <paramref name="stateId"/> provided the result will be the <c>Undefined</c> state.
            /// </summary>
            /// <param name="stateId">The <see cref="uint"/> identifier for the state object which should be looked up and returned, e.g. <c>0U</c> returns <see cref="IDeviceState"/> Init object, or <c>7U</c> to return <see cref="IDeviceState"/> object OperationEnabled.</param>
            /// <returns>The <see cref="IDeviceState"/> state object to return. In case no state matches the <paramref name="stateId"/> provided it will be the <c>Undefined</c> state.</returns>
            public static IDeviceState GetState(uint stateId)
            {
                // UAuxDisabled (32768) has no case here and maps to Undefined.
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
            /// Gets the internal representation of the state matching the <paramref name="word"/> provided. If no state matches the status word provided, the result will be the <c>Undefined</c> state.
            /// </summary>
            /// <param name="word">The status word to get the state mathcing.</param>
            /// <returns>The state matching the status word provided or the <c>Undefined</c> state.</returns>
            public static IDeviceState GetPsmStateFromStatusWord(StatusWord word)
            {
                // Order matters only if two masks ever overlap. As defined now, each mask differs
                // from every other in at least one tested bit, so at most one state matches.
                if (PsmState.PsmStatesInternal.Init.MatchesStatusWord(word))
                {
                    return PsmState.PsmStatesInternal.Init;
                }
                if (PsmState.PsmStatesInternal.DeviceNotReady.MatchesStatusWord(word))
                {
                    return PsmState.PsmStatesInternal.DeviceNotReady;
                }
                if (PsmState.PsmStatesInternal.Standby.MatchesStatusWord(word))
                {
                    return PsmState.PsmStatesInternal.Standby;
                }
                if (PsmState.PsmStatesInternal.Initializing.MatchesStatusWord(word))
                {
                    return PsmState.PsmStatesInternal.Initializing;
                }
                if (PsmState.PsmStatesInternal.OperationEnabled.MatchesStatusWord(word))
                {
                    return PsmState.PsmStatesInternal.OperationEnabled;
                }
                if (PsmState.PsmStatesInternal.Error.MatchesStatusWord(word))
                {
                    return PsmState.PsmStatesInternal.Error;
                }
                if (PsmState.PsmStatesInternal.FaultReactionActive.MatchesStatusWord(word))
                {
                    return PsmState.PsmStatesInternal.FaultReactionActive;
                }
                return PsmState.PsmStatesInternal.Undefined;
            }

            /// <summary>
            /// Gets the state id for the state that matches the <paramref name="word"/> provided. If no state matches the state word provided, the result will be <c>0xFFFFFFFF</c>.
            /// </summary>
            /// <param name="word">The status word to get the stateId mathcing.</param>
            /// <returns>The stateId matching the state word provided or <c>0xFFFFFFFF</c>.</returns>
            public static uint GetStateIdFromStatusWord(StatusWord word)
            {
                IDeviceState state = GetPsmStateFromStatusWord(word);
                // GetPsmStateFromStatusWord never returns null, so this branch is not reached; an
                // unmatched word gives Undefined, whose id is also 0xFFFFFFFF.
                if (state != null)
                {
                    return state.StateId;
                }
                return UNDEFINED_STATE_ID;
            }
        }
        #endregion         [Maintainer] Nested class PsmStatesInternal
        #endregion         Error State definition (new interface 28-11-2019)
    }
}
