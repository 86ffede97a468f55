/*
 * Fixed control words sent by the state commands; each unpacks a 16-bit value into bits, so 0x0002
 * sets only bit 1.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.CBoxControl
{
    public static class CBoxControlWords
    {
        public static readonly IControlWord ResetError = new CBoxControl.ControlWord(0x0001);
        public static readonly IControlWord SwitchOn = new CBoxControl.ControlWord(0x0002);
        public static readonly IControlWord SwitchOff = new CBoxControl.ControlWord(0x0003);
    }
}
