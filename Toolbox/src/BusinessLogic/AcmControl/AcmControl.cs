using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.AcmControl
{
    /// <summary>
    /// Control words of the ACM. The device reacts to SwitchOn according to its state (power up,
    /// cancel power up, power down).
    /// </summary>
    public static class AcmControlWords
    {
        public static readonly IControlWord SwitchOn = new ModuleControlWord(0x0001);

        public static readonly IControlWord ClearError = new ModuleControlWord(0x0080);
    }

    /// <summary>
    /// Status word 0x4041 of the ACM.
    /// </summary>
    public class StatusWord : ModuleStatusWord
    {
        public StatusWord(ushort value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// A transition of the ACM state machine and the control word that triggers it.
    /// </summary>
    internal class AcmCommand : ICommand
    {
        public ITransition Transition { get; set; }

        public IControlWord ControlWord { private get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Hands out a copy, so changes made by a caller do not reach the command.
        /// </summary>
        public IControlWord GetControlWord(IDeviceMode mode)
        {
            return WordOperations.Clone(ControlWord) as IControlWord;
        }
    }

    /// <summary>
    /// State machine of an ACM; one instance per device, dropped when the device is removed.
    /// </summary>
    public class AcmControl : ModuleControl
    {
        private static readonly ModuleControlRegistry<AcmDevice, AcmControl> registry;

        static AcmControl()
        {
            registry = new ModuleControlRegistry<AcmDevice, AcmControl>(device => new AcmControl(device));
        }

        public static AcmControl GetAcmControl(AcmDevice device)
        {
            return registry.Get(device);
        }

        private AcmControl(AcmDevice device)
            : base(device, AcmStates.Undefined, new StatusWord(0))
        {
            Device = device;
        }

        public AcmDevice Device { get; private set; }

        protected override IDeviceState StateFromStatusWord(IWord word)
        {
            return AcmState.AcmStatesInternal.GetAcmStateFromStatusWord((StatusWord)word);
        }

        protected override IDeviceState ErrorState
        {
            get { return AcmStates.Error; }
        }
    }
}
