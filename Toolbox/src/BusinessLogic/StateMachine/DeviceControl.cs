using System;
using System.Drawing;

namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    /// <summary>
    /// Base of the device state machines (drives, supply modules, ...): the current state and the
    /// last control and status words. A derived class turns a command into its control word and
    /// sends it (ExecuteCommand). Each derived class raises its own StateChanged and
    /// StatusWordReceived events.
    /// </summary>
    public abstract class DeviceControl : IDisposable
    {
        public IDeviceState CurrentState { get; protected set; }
        public IControlWord CurrentControlWord { get; protected set; }
        public IWord CurrentStatusWord { get; protected set; }
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Colour of the current state; transparent while no state is known.
        /// </summary>
        public virtual Color StatusColor
        {
            get
            {
                return CurrentState != null ? CurrentState.StateColor : Color.Transparent;
            }
        }

        public void Execute(ICommand cmd)
        {
            ExecuteCommand(cmd);
        }

        protected abstract void ExecuteCommand(ICommand cmd);

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }
}
