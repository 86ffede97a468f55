using System;
using System.Runtime.InteropServices;

namespace Dorrevia.Toolbox.ComAutomation
{
    /// <summary>
    /// Describes the status of a firmware download for a device.
    /// It may be used to check up on the status of the firmware-download through the Progress, Finished and Success properties.
    /// 
    /// NOTE: If the calling application uses WindowsForms, WPF or another sort of single-threaded message pump model, it is recommended to set up a timer with a short timeout period (say 100 ms), and then check the state of this object
    /// when the 100 ms has passed, i.e. when the timer callback event occurs.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FirmwareDownloadStateHandle
    {
        /// <summary>
        /// Progress encodes the outcome as well as the percentage: values above 100.0 mean the
        /// download has ended, and exactly 101.0 marks success.
        /// </summary>
        internal FirmwareDownloadStateHandle( byte deviceId, string operation, double progress)
        {
            this.DeviceId = deviceId;
            this.Operation = operation;
            // Finished and Success are derived from this value on every read, so no other field
            // has to be kept in step with it.
            this.Progress = progress;
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>
        /// The device identifier.
        /// </value>
        public byte DeviceId { get; private set; }

        /// <summary>
        /// Gets the operation description.
        /// </summary>
        /// <value>
        /// The operation description.
        /// </value>
        public string Operation { get; private set; }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public double Progress { get; private set; }

        /// <summary>
        /// Returns True if the firmware download operation has completed, either successfully or with an error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [finished]; otherwise, <c>false</c>.
        /// </value>
        public bool Finished => Progress > 100.0;

        /// <summary>
        /// Returns True if the firmware has finished downloading successfully.
        /// </summary>
        /// <value>
        ///   <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public bool Success => Progress == 101.0;
    }
}
