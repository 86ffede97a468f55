using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    /// <summary>
    /// Control words of the power supply module. The device reacts to SwitchOn according to its
    /// state (power up, cancel power up, power down).
    /// </summary>
    public static class PsmControlWords
    {
        public static readonly IControlWord SwitchOn = new ModuleControlWord(0x0001);

        public static readonly IControlWord ClearError = new ModuleControlWord(0x0080);
    }

    /// <summary>
    /// Status word 0x4041 of the power supply module.
    /// </summary>
    public class StatusWord : ModuleStatusWord
    {
        public StatusWord(ushort value)
            : base(value)
        {
        }
    }
}
