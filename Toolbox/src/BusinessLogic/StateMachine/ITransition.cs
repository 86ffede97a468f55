/*
 * Links the state a transition starts from to the state it produces.
 */
namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    public interface ITransition
    {
        IDeviceState InputState { get; }
        IDeviceState ResultingState { get; }
    }
}
