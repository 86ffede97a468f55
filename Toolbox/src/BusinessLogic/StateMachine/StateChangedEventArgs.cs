/*
 * Delegates and arguments for the state machine events: StateChanged carries the device with its
 * states before and after, and StatusWordReceived carries no data.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);

    /// <summary>
    /// Raised with EventArgs.Empty; handlers read the word from CurrentStatusWord of the sender.
    /// </summary>
    public delegate void StatusWordReceivedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// State change of one device: the state before and the state now.
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
        public Device Device { get; private set; }
        public IDeviceState OldState { get; private set; }
        public IDeviceState NewState { get; private set; }

        public StateChangedEventArgs(Device device, IDeviceState oldState, IDeviceState newState)
        {
            Device = device;
            OldState = oldState;
            NewState = newState;
        }
    }
}
