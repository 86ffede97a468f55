using System;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    /// <summary>
    /// Holds the latest firmware download state and notifies listeners of each change.
    /// </summary>
    public class FirmwareDownloadState
    {
        /// <summary>
        /// Delegate to handle changes of the current download state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void StateChangedEventHandler(object sender, FirmwareDownloadStateEventArgs e);

        public class FirmwareDownloadStateEventArgs : EventArgs
        {
            public FirmwareDownloadStateEventArgs(Device device, string operation, double progress, bool error)
            {
                this.Device = device;
                this.Operation = operation;
                this.Progress = progress;
                this.Error = error;
            }

            public Device Device { get; set; }

            public string Operation { get; set; }
            public double Progress { get; set; }

            public bool Error { get; set; }
        }

        /// <summary>
        /// The StateChanged event triggers when we change state
        /// </summary>
        public event StateChangedEventHandler StateChanged;

        /// <summary>
        /// Indicate state has changed
        /// </summary>
        /// <param name="currentDevice">The device which current state has changed</param>
        /// <param name="currentOperation">The current operation</param>
        /// <param name="progress">The current progress</param>
        /// <param name="error">True if an error occurred in last operation</param>
        internal void Change(Device currentDevice, string currentOperation, double progress, bool error)
        {
            // The properties are updated synchronously, so readers polling CurrentOperation or
            // Progress see the new values before the event fires.
            m_currentOperation = currentOperation;
            m_progress = progress;
            this.Device = currentDevice;

            // Signal we have changed state
            ThreadPool.QueueUserWorkItem(o =>   // Fire asynchronously
                {
                    if (StateChanged != null)
                    {
                        // The arguments come from the captured parameters, not the fields, so each
                        // event carries the values of its own Change call even if a later call has
                        // overwritten the fields.
                        StateChanged(this, new FirmwareDownloadStateEventArgs(currentDevice, currentOperation, progress, error));
                    }
                }
            );
        }

        /// <summary>
        /// The operation of the firmware download
        /// </summary>
        private string m_currentOperation = string.Empty;
        /// <summary>
        /// The operation of the firmware download
        /// </summary>
        public string CurrentOperation
        {
            get
            {
                return m_currentOperation;
            }
        }

        /// <summary>
        /// The progress of the firmware download
        /// </summary>
        private double m_progress;
        /// <summary>
        /// The progress of the firmware download
        /// </summary>
        public double Progress
        {
            get
            {
                return m_progress;
            }
        }

        /// <summary>
        /// The device for current firmware progress
        /// </summary>
        public Device Device { get; private set; }
        
        /// <summary>
        /// Const status strings
        /// </summary>
        public const string STATE_STRING_SUCCESSFUL = "Firmware update is complete.";
        /// <summary>
        /// Operation strings for the final outcome; listeners can compare CurrentOperation against
        /// these.
        /// </summary>
        public const string STATE_STRING_UNSUCCESSFUL = "Firmware update failed.";

    }
}
