namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    /// <summary>
    /// Plain transition between two states, filled when the state tables are built.
    /// </summary>
    public class TransitionImpl : ITransition
    {
        public IDeviceState InputState { get; set; }
        public IDeviceState ResultingState { get; set; }
    }
}
