/*
 * Reference status words, one per value that CBoxStates.GetFromStatusWord recognizes; each 16-bit
 * value matches a switch case there and the StateId of the state with the same name.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.CBoxControl
{
    public static class CBoxStatusWords
    {
        /// <summary>
        /// StatusWord.Equals compares type and ToODValue, so a received word holding 0x100 equals
        /// Init.
        /// </summary>
        public static readonly IStatusWord Init = new CBoxControl.StatusWord(0x100);
        
        public static readonly IStatusWord VoltageDisabled = new CBoxControl.StatusWord(0x200);

        public static readonly IStatusWord FaultDischarged = new CBoxControl.StatusWord(0x2F0);

        public static readonly IStatusWord PowerUp = new CBoxControl.StatusWord(0x300);

        public static readonly IStatusWord PowerDown = new CBoxControl.StatusWord(0x310);

        public static readonly IStatusWord FaultCharged = new CBoxControl.StatusWord(0x3F0);

        public static readonly IStatusWord OperationEnabled = new CBoxControl.StatusWord(0x400);

        public static readonly IStatusWord OverVoltage = new CBoxControl.StatusWord(0x410);

        public static readonly IStatusWord UnderVoltage = new CBoxControl.StatusWord(0x420);

    }

}
