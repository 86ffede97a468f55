namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// State diagram of the DAM. Its states and their layout are the ones of the ACM diagram.
    /// </summary>
    public class DamStateMachineControl : AcmStateMachineControl
    {
    }
}
