/*
 * Pairs a named command with its transition and builds the control word for a given device mode.
 */
namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    public interface ICommand
    {
        ITransition Transition { get; }
        IControlWord GetControlWord(IDeviceMode mode);
        string Name { get; }
    }
}
