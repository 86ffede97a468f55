using System;
using System.Runtime.InteropServices;

namespace Dorrevia.Toolbox.ComAutomation
{
    /// <summary>
    /// Describes the state of a trace on a device, handed to the registered trace callbacks.
    /// State 3 means the trace finished and its data was loaded, 4 that it ended with an error.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TraceStateHandle
    {
        internal TraceStateHandle(byte deviceId, ushort state)
        {
            this.DeviceId = deviceId;
            this.State = state;
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        public byte DeviceId { get; private set; }

        /// <summary>
        /// Gets the trace state code.
        /// </summary>
        public ushort State { get; private set; }

        /// <summary>
        /// Returns True if the trace has ended, either successfully or with an error.
        /// </summary>
        public bool Finished => State >= 3;

        /// <summary>
        /// Returns True if the trace has ended successfully.
        /// </summary>
        public bool Success => State == 3;
    }
}
