/*
 * Presents a DeviceConnectionState as an IAsyncResult: the state object doubles as AsyncState, no
 * wait handle is supplied, and completion (also reported as synchronous) depends only on the
 * state's current value.
 */
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public class DeviceConnectionStatusResult : System.MarshalByRefObject, System.IAsyncResult
    {
        internal DeviceConnectionStatusResult(DeviceConnectionState state)
        {
            State = state;
        }

        public object AsyncState
        {
            get
            {
                return State;
            }
        }

        public DeviceConnectionState State { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return null; }
        }

        public bool CompletedSynchronously
        {
            get
            {
                return IsCompleted;
            }
        }

        public bool IsCompleted
        {
            get
            {
                // Only Success and UserAbort count as finished; every other state value, including
                // failures, leaves IsCompleted false.
                return (State.State == enumDeviceConnectionState.Success)
                       || (State.State == enumDeviceConnectionState.UserAbort);
            }
        }
    }
}
