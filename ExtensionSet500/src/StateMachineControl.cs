namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Helpers shared by the state machine subtools.
    /// </summary>
    internal static class StateMachineControl
    {
        /// <summary>
        /// Sets the indicator to the given bit of the new status word when that bit differs from
        /// the old status word.
        /// </summary>
        public static void CheckSingleStatusBit(ToolboxLed indicator, int oldValue, int newValue, int bit)
        {
            int mask = 1 << bit;
            if ((oldValue & mask) != (newValue & mask))
            {
                indicator.Value = (newValue & mask) != 0;
            }
        }
    }
}
