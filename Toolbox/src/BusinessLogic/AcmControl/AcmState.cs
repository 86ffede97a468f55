/*
 * Models the activation controller's device states as a fixed set of shared AcmState instances. A
 * static constructor builds them once, each with a display name, colour, numeric id, status-word
 * bit pattern and the commands that lead out of it. Incoming status words are classified by
 * testing each state's bit pattern in turn, and numeric ids are mapped back to the same instances,
 * so callers can compare states by reference. Each command carries a transition whose resulting
 * state forms the state graph exposed through AdjacentStates and GetCommand. The public AcmStates
 * class hands these instances out as IDeviceState while the AcmState type itself stays internal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.AcmControl
{
    /// <summary>
    /// Activation Controller Module States
    /// </summary>
    internal class AcmState : IDeviceState
    {
        #region private constructor
        /// <summary>
        /// Private so that only the nested AcmStatesInternal can create states; being nested, it
        /// can also set the private setters through object initializers and fill the private
        /// collections directly.
        /// </summary>
        private AcmState()
        {
            m_availableCommands = new List<ICommand>();
            m_statusWordMask = new Dictionary<int, bool>();
        }
        #endregion

        #region inner class with constants
        /// <summary>
        /// Holds the single instance of each state. Reading any of its fields, directly or through
        /// AcmStates, runs the static constructor first, so states and commands are complete before
        /// they are used.
        /// </summary>
        internal static class AcmStatesInternal
        {
            private const uint UNDEFINED_STATE_ID = 0xFFFFFFFF;
            private const uint INIT_STATE_ID = 0;
            private const uint UAUX_DISABLED_STATE_ID = 0x8000;
            private const uint STANDBY_STATE_ID = 1;
            private const uint INITIALIZING_STATE_ID = 19;
            private const uint OPERATION_ENABLED_STATE_ID = 7;
            private const uint FAULT_STATE_ID = 8;
            private const uint FAULT_REACTION_ACTIVE_STATE_ID = 15;
            private const uint DEVICE_NOT_READY_STATE_ID = 32;

            public static readonly AcmState Undefined;
            public static readonly AcmState Init;
            public static readonly AcmState UAuxDisabled;
            public static readonly AcmState Standby;
            public static readonly AcmState Initializing;
            public static readonly AcmState OperationEnabled;
            public static readonly AcmState Error;
            public static readonly AcmState FaultReactionActive;
            public static readonly AcmState DeviceNotReady;

            static AcmStatesInternal()
            {
                // Undefined has an empty mask, so MatchesStatusWord would accept any word; it is
                // therefore never tested when classifying and serves only as the fallback result.
                Undefined = new AcmState { StateId = UNDEFINED_STATE_ID, Name = "Unknown", StateColor = Color.Transparent };

                // Every other state constrains the same five bits: 0, 1, 2, 3 and 6. Bits outside
                // that set are ignored when matching. The seven patterns all differ on these bits,
                // so at most one state matches any given word.
                Init = new AcmState { StateId = INIT_STATE_ID, Name = "Init", StateColor = Color.Gray };
                Init.m_statusWordMask.Add(6, false);
                Init.m_statusWordMask.Add(3, false);
                Init.m_statusWordMask.Add(2, false);
                Init.m_statusWordMask.Add(1, false);
                Init.m_statusWordMask.Add(0, false);

                Standby = new AcmState { StateId = STANDBY_STATE_ID, Name = "Standby", StateColor = Color.LightGreen };
                Standby.m_statusWordMask.Add(6, false);
                Standby.m_statusWordMask.Add(3, false);
                Standby.m_statusWordMask.Add(2, false);
                Standby.m_statusWordMask.Add(1, false);
                Standby.m_statusWordMask.Add(0, true);

                Initializing = new AcmState { StateId = INITIALIZING_STATE_ID, Name = "Power Up", StateColor = Color.Blue };
                Initializing.m_statusWordMask.Add(6, false);
                Initializing.m_statusWordMask.Add(3, false);
                Initializing.m_statusWordMask.Add(2, false);
                Initializing.m_statusWordMask.Add(1, true);
                Initializing.m_statusWordMask.Add(0, true);

                OperationEnabled = new AcmState { StateId = OPERATION_ENABLED_STATE_ID, Name = "Operation enabled", StateColor = Color.Green };
                OperationEnabled.m_statusWordMask.Add(6, false);
                OperationEnabled.m_statusWordMask.Add(3, false);
                OperationEnabled.m_statusWordMask.Add(2, true);
                OperationEnabled.m_statusWordMask.Add(1, true);
                OperationEnabled.m_statusWordMask.Add(0, true);

                FaultReactionActive = new AcmState { StateId = FAULT_REACTION_ACTIVE_STATE_ID, Name = "Fault Reaction Active", StateColor = Color.Red };
                FaultReactionActive.m_statusWordMask.Add(6, false);
                FaultReactionActive.m_statusWordMask.Add(3, true);
                FaultReactionActive.m_statusWordMask.Add(2, true);
                FaultReactionActive.m_statusWordMask.Add(1, true);
                FaultReactionActive.m_statusWordMask.Add(0, true);

                Error = new AcmState { StateId = FAULT_STATE_ID, Name = "Fault", StateColor = Color.Red };
                Error.m_statusWordMask.Add(6, false);
                Error.m_statusWordMask.Add(3, true);
                Error.m_statusWordMask.Add(2, false);
                Error.m_statusWordMask.Add(1, false);
                Error.m_statusWordMask.Add(0, false);

                DeviceNotReady = new AcmState { StateId = DEVICE_NOT_READY_STATE_ID, Name = "Device Not Ready", StateColor = Color.Yellow };
                DeviceNotReady.m_statusWordMask.Add(6, true);
                DeviceNotReady.m_statusWordMask.Add(3, false);
                DeviceNotReady.m_statusWordMask.Add(2, false);
                DeviceNotReady.m_statusWordMask.Add(1, false);
                DeviceNotReady.m_statusWordMask.Add(0, false);

                // Commands are added only after all states exist, because each transition refers
                // to both its input and its resulting state instance. Standby, Initializing,
                // OperationEnabled and Error get one command each; the other states get none, so
                // their AvailableCommands and AdjacentStates are empty.
                Standby.m_availableCommands.Add(new AcmCommand
                {   ControlWord = AcmControlWords.SwitchOn,
                    Name = "Power up",
                    Transition = new TransitionImpl { InputState = Standby, ResultingState = Initializing }
                });
                // Uses the same SwitchOn control word as the power-up command; only the target
                // state recorded in the transition differs.
                Initializing.m_availableCommands.Add(new AcmCommand
                {   ControlWord = AcmControlWords.SwitchOn,
                    Name = "Cancel Power Up",
                    Transition = new TransitionImpl { InputState = Initializing, ResultingState = DeviceNotReady }
                });
                OperationEnabled.m_availableCommands.Add(new AcmCommand
                {   ControlWord = AcmControlWords.SwitchOn,
                    Name = "Power down",
                    Transition = new TransitionImpl { InputState = OperationEnabled, ResultingState = DeviceNotReady }
                });
                // The Fault state's only exit leads back to Init through the ClearError control
                // word.
                Error.m_availableCommands.Add(new AcmCommand
                {   ControlWord = AcmControlWords.ClearError,
                    Name = "Clear Errors",
                    Transition = new TransitionImpl { InputState = Error, ResultingState = Init }
                });

            }

            /// <summary>
            /// Maps a numeric state id to its shared instance; any id without a case yields
            /// Undefined rather than null.
            /// </summary>
            public static IDeviceState GetState(uint stateId)
            {
                switch (stateId)
                {
                    case INIT_STATE_ID: return Init;
                    case DEVICE_NOT_READY_STATE_ID: return DeviceNotReady;
                    case STANDBY_STATE_ID: return Standby;
                    case INITIALIZING_STATE_ID: return Initializing;
                    case OPERATION_ENABLED_STATE_ID: return OperationEnabled;
                    case FAULT_STATE_ID: return Error;
                    case FAULT_REACTION_ACTIVE_STATE_ID: return FaultReactionActive;

                    default: return Undefined;
                }

            }

            /// <summary>
            /// Tries each state's bit pattern in a fixed order and returns the first match.
            /// Example: a word with bits 0, 1 and 2 set and bits 3 and 6 clear fails Init,
            /// DeviceNotReady, Standby and Initializing, then matches OperationEnabled. A word with
            /// bits 0 and 6 both set matches none and yields Undefined.
            /// </summary>
            public static IDeviceState GetAcmStateFromStatusWord(StatusWord word)
            {
                if (Init.MatchesStatusWord(word))
                    return Init;
                   
                if (DeviceNotReady.MatchesStatusWord(word))
                    return DeviceNotReady;

                if (Standby.MatchesStatusWord(word))
                    return Standby;

                if (Initializing.MatchesStatusWord(word))
                    return Initializing;

                if (OperationEnabled.MatchesStatusWord(word))
                    return OperationEnabled;

                if (Error.MatchesStatusWord(word))
                    return Error;

                if (FaultReactionActive.MatchesStatusWord(word))
                    return FaultReactionActive;

                return Undefined;
            }

            /// <summary>
            /// Example: for the OperationEnabled word above this returns 7; for an unmatched word
            /// it returns Undefined's id.
            /// </summary>
            public static uint GetStateIdFromStatusWord(StatusWord word)
            {
                IDeviceState state = GetAcmStateFromStatusWord(word);
                return state != null ? state.StateId : UNDEFINED_STATE_ID;
            }

        }
        #endregion

        #region private fields and properties
        /// <summary>
        /// Filled only from the static constructor; exposed to callers read-only through
        /// AvailableCommands.
        /// </summary>
        private List<ICommand> m_availableCommands;
        /// <summary>
        /// Maps a status-word bit index to the value that bit must have for a word to count as this
        /// state.
        /// </summary>
        private Dictionary<int, bool> m_statusWordMask;
        #endregion

        #region public properties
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
        /// Returns List of commands supported by state
        /// </summary>
        public IEnumerable<ICommand> AvailableCommands
        {
            get
            {
                // The read-only wrapper stops callers from adding or removing commands in the
                // shared state instance.
                return m_availableCommands.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets list of adjacent states, based on AvailableCommands
        /// </summary>
        public IEnumerable<IDeviceState> AdjacentStates
        {
            get
            {
                // Yields lazily, one resulting state per command, in the order the commands were
                // added.
                foreach (ICommand command in AvailableCommands)
                    yield return command.Transition.ResultingState;
            }
        }
        /// <summary>
        /// Returns commnand defined to transit from this state to given one, or null, if target state unreachable from this state
        /// </summary>
        /// <param name="targetState">Target state</param>
        /// <returns>Command, or Null</returns>
        public ICommand GetCommand(IDeviceState targetState)
        {
            // Compares with ==, which for the interface type is reference equality; this matches
            // because each state exists as one shared instance. If several commands shared a
            // target, the first one added would be returned.
            foreach (var command in m_availableCommands)
            {
                if (command.Transition.ResultingState == targetState)
                    return command;
            }

            return null;
        }
        /// <summary>
        /// Checks whether status word matches status mask
        /// </summary>
        /// <param name="word">Status word to check</param>
        /// <returns>True it it is equals to masked state</returns>
        public bool MatchesStatusWord(StatusWord word)
        {
            // Every mask entry must agree with the word's bit at that index. The first mismatch
            // returns false, and an empty mask returns true.
            foreach (var c in m_statusWordMask)
            {
                bool value = word[c.Key];
                if (value != c.Value)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Checks whether status word matches status mask
        /// </summary>
        /// <param name="word">Status word to check</param>
        /// <returns>True it it is equals to masked state</returns>
        public bool MatchesStatusWord(IStatusWord word)
        {
            // Same check as the StatusWord overload, applied to any IStatusWord implementation.
            foreach (var c in m_statusWordMask)
            {
                bool value = word[c.Key];
                if (value != c.Value)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region state color
        public Color StateColor
        {
            get;
            private set;
        }
        #endregion
    }


    /// <summary>
    /// Public read-only facade over the internal instances, typed as IDeviceState so that AcmState
    /// stays internal to the assembly.
    /// </summary>
    public static class AcmStates
    {
        public static IDeviceState Undefined
        {
             get { return AcmState.AcmStatesInternal.Undefined; }
        }

        public static IDeviceState Init
        {
             get { return AcmState.AcmStatesInternal.Init; }
        }
        public static IDeviceState Standby
        {
             get { return AcmState.AcmStatesInternal.Standby ; }
        }

        public static IDeviceState Initializing
        {
             get { return AcmState.AcmStatesInternal.Initializing ; }
        }

        public static IDeviceState OperationEnabled
        {
             get { return AcmState.AcmStatesInternal.OperationEnabled ; }
        }

        public static IDeviceState Error
        {
             get { return AcmState.AcmStatesInternal.Error ; }
        }

        public static IDeviceState FaultReactionActive
        {
             get { return AcmState.AcmStatesInternal.FaultReactionActive ; }
        }
       
        public static IDeviceState DeviceNotReady
        {
             get { return AcmState.AcmStatesInternal.DeviceNotReady ; }
        }

    }

}
