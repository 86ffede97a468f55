/*
 * Builds the CBox state machine as a fixed set of CBoxState singletons, each with an id, a display
 * name, a colour and the commands that leave it. A command's Transition names its InputState and
 * ResultingState and carries the control word to send. CBoxControl maps every received status word
 * through CBoxStates.GetFromStatusWord to one of these states. To move to a target state, it asks
 * the current state's GetCommand for the command whose ResultingState is that target. CBoxStates
 * is the public face and hands the internal singletons out as IDeviceState.
 */
using System.Collections.Generic;
using System.Drawing;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.CBoxControl
{
    class CBoxState : IDeviceState
    {
        #region internals
        #region lookup states
        /// <summary>
        /// All state objects are created first and commands are wired afterwards in the same static
        /// constructor. A command built before its target state existed would capture a null
        /// ResultingState.
        /// </summary>
        internal static class CBoxStatesInternal
        {
            public static readonly CBoxState Undefined;
            public static readonly CBoxState Init;
            public static readonly CBoxState VoltageDisabled;
            public static readonly CBoxState FaultDischarged;
            public static readonly CBoxState PowerUp;
            public static readonly CBoxState OperationEnabled;
            public static readonly CBoxState PowerDown;
            public static readonly CBoxState FaultCharged;
            public static readonly CBoxState OverVoltage;
            public static readonly CBoxState UnderVoltage;

            static CBoxStatesInternal()
            {

                // StateId 0 has no case in GetFromStatusWord, so any unrecognised status word
                // value lands here through the default branch. CBoxControl also starts in this
                // state.
                Undefined = new CBoxState
                {
                    StateId = 0x000,
                    Name = "Unknown",
                    StateColor = Color.Transparent
                };

                // Init, PowerDown, FaultCharged and Undefined get no commands below, so GetCommand
                // on them always returns null and a transition request from them fails.
                Init = new CBoxState
                {
                    StateId = 0x100,
                    Name = "Init",
                    StateColor = Color.Gray
                };

                VoltageDisabled = new CBoxState
                {
                    StateId = 0x200,
                    Name = "Voltage Disabled",
                    StateColor = Color.LightGreen
                };

                // Each StateId equals the status word value that GetFromStatusWord maps to this
                // state.
                FaultDischarged = new CBoxState
                {
                    StateId = 0x2F0,
                    Name = "Fault Discharged",
                    StateColor = Color.Red
                };

                PowerUp = new CBoxState
                {
                    StateId = 0x300,
                    Name = "Power Up",
                    StateColor = Color.Blue
                };

                OperationEnabled = new CBoxState
                {
                    StateId = 0x400,
                    Name = "Operation enabled",
                    StateColor = Color.Green
                };

                PowerDown = new CBoxState
                {
                    StateId = 0x310,
                    Name = "Power Down",
                    StateColor = Color.Blue
                };

                FaultCharged = new CBoxState
                {
                    StateId = 0x3F0,
                    Name = "Fault Charged",
                    StateColor = Color.Red
                };

                OverVoltage = new CBoxState
                {
                    StateId = 0x410,
                    Name = "Overvoltage",
                    StateColor = Color.Yellow
                };

                UnderVoltage = new CBoxState
                {
                    StateId = 0x420,
                    Name = "Undervoltage",
                    StateColor = Color.Yellow
                };


                #region prepare link availability

                // The private setter appends with AddRange rather than replacing, so each state's
                // command list is assigned exactly once here.
                VoltageDisabled.AvailableCommands = new ICommand[]
                {
                   new CBoxCommand
                    {
                        // From VoltageDisabled, requesting PowerUp selects this command, because
                        // GetCommand matches on ResultingState; it sends SwitchOn (0x0002).
                        Name = "Switch On",
                        Transition = new TransitionImpl
                        {
                                                    InputState = VoltageDisabled,
                                                    ResultingState = PowerUp

                        },
                        ControlWord = CBoxControlWords.SwitchOn

                    }
                };

                PowerUp.AvailableCommands = new ICommand[]
                {
                    new CBoxCommand
                    {
                        // Every Switch Off command below leads to PowerDown and sends SwitchOff
                        // (0x0003); each state needs its own instance because InputState differs.
                        Name = "Switch Off",
                        Transition = new TransitionImpl
                        {
                            InputState = PowerUp,
                            ResultingState = PowerDown
                        },
                        ControlWord = CBoxControlWords.SwitchOff
                    }
                };

                FaultDischarged.AvailableCommands = new ICommand[]
                {
                    new CBoxCommand
                    {
                        // Error Reset is the only command leaving FaultDischarged and leads back
                        // to Init with ResetError (0x0001).
                        Name = "Error Reset",
                        Transition = new TransitionImpl
                        {
                            InputState = FaultDischarged,
                            ResultingState = Init
                        },
                        ControlWord = CBoxControlWords.ResetError
                    }
                };

                OperationEnabled.AvailableCommands = new ICommand[]
                {
                    new CBoxCommand
                    {
                        Name = "Switch Off",
                        Transition = new TransitionImpl
                        {
                            InputState = OperationEnabled,
                            ResultingState = PowerDown
                        },
                        ControlWord = CBoxControlWords.SwitchOff
                    }
                };

                UnderVoltage.AvailableCommands = new ICommand[]
                {
                    new CBoxCommand
                    {
                        Name = "Switch Off",
                        Transition = new TransitionImpl
                        {
                            InputState = UnderVoltage,
                            ResultingState = PowerDown
                        },
                        ControlWord = CBoxControlWords.SwitchOff
                    }
                };

                OverVoltage.AvailableCommands = new ICommand[]
                {
                    new CBoxCommand
                    {
                        Name = "Switch Off",
                        Transition = new TransitionImpl
                        {
                            InputState = OverVoltage,
                            ResultingState = PowerDown
                        },
                        ControlWord = CBoxControlWords.SwitchOff
                    }
                };
                #endregion prepare link availability
            }


        }
        #endregion lookup states

        #endregion internals
        #region public IDeviceState implementation

        /// <summary>
        /// The private setters are written only by the object initializers in CBoxStatesInternal,
        /// which as a nested type can reach them.
        /// </summary>
        public uint StateId { get; private set; }

        public Color StateColor { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Holds the outgoing commands in assignment order; GetCommand and AdjacentStates both
        /// follow this order.
        /// </summary>
        List<ICommand> m_availableCommands;
        /// <summary>
        /// Maps a status word bit index to the value that bit must have for MatchesStatusWord to
        /// succeed.
        /// </summary>
        Dictionary<int, bool> m_statusWordMask;
        

        /// <summary>
        /// Private, so states can only be created inside this class, which keeps the set of states
        /// fixed.
        /// </summary>
        private CBoxState()
        {

            m_availableCommands = new List<ICommand>();
            m_statusWordMask = new Dictionary<int, bool>();

        }

        /// <summary>
        /// The getter returns a read-only wrapper, so callers can enumerate but not change the
        /// commands.
        /// </summary>
        public IEnumerable<ICommand> AvailableCommands
        {
            get
            {
                return m_availableCommands.AsReadOnly();
            }
            private set
            {
                m_availableCommands.AddRange(value);
            }
        }

        /// <summary>
        /// Lazily yields each command's ResultingState in command order; two commands leading to
        /// the same state yield it twice.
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
        /// Linear scan using reference equality on the state singletons; the first match wins. For
        /// example, PowerUp.GetCommand(PowerDown) returns Switch Off, while
        /// PowerUp.GetCommand(Init) returns null.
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
        /// Checks each masked bit index against the word and stops at the first mismatch. For
        /// example, a mask {3: true} rejects a word whose bit 3 is clear.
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

        #endregion public IDeviceState implementation
    }
    

    /// <summary>
    /// Exposes the internal singletons through properties, so callers compare against the same
    /// instances that GetFromStatusWord returns.
    /// </summary>
    public static class CBoxStates
    {
        public static IDeviceState Undefined { get { return CBoxState.CBoxStatesInternal.Undefined; } }
        public static IDeviceState Init { get { return CBoxState.CBoxStatesInternal.Init; } }
        public static IDeviceState VoltageDisabled { get { return CBoxState.CBoxStatesInternal.VoltageDisabled; } }
        public static IDeviceState FaultDischarged { get { return CBoxState.CBoxStatesInternal.FaultDischarged; } }
        public static IDeviceState PowerUp { get { return CBoxState.CBoxStatesInternal.PowerUp; } }
        public static IDeviceState OperationEnabled { get { return CBoxState.CBoxStatesInternal.OperationEnabled; } }
        public static IDeviceState PowerDown { get { return CBoxState.CBoxStatesInternal.PowerDown; } }
        public static IDeviceState FaultCharged { get { return CBoxState.CBoxStatesInternal.FaultCharged; } }
        public static IDeviceState OverVoltage { get { return CBoxState.CBoxStatesInternal.OverVoltage; } }
        public static IDeviceState UnderVoltage { get { return CBoxState.CBoxStatesInternal.UnderVoltage; } }

        /// <summary>
        /// The argument must be a CBoxControl.StatusWord; any other IStatusWord becomes null
        /// through the as-cast, and the ToODValue call then throws.
        /// </summary>
        public static IDeviceState GetFromStatusWord(IStatusWord statusWord)
        {
            CBoxControl.StatusWord word = statusWord as CBoxControl.StatusWord;

            // ToODValue packs the 16 bits back into a UInt16, and only exact values match. For
            // example, 0x2F0 gives FaultDischarged, but 0x2F1 falls to the default.
            switch (word.ToODValue())
            {

                case 0x100:

                    return Init;

                case 0x200:

                    return VoltageDisabled;

                case 0x2F0:

                    return FaultDischarged;

                case 0x300:

                    return PowerUp;

                case 0x310:

                    return PowerDown;

                case 0x3F0:

                    return FaultCharged;

                case 0x400:

                    return OperationEnabled;

                case 0x410:

                    return OverVoltage;

                case 0x420:

                    return UnderVoltage;

                // Covers 0 and any value not listed above.
                default:

                    return Undefined;

            }
        }

    }
}
