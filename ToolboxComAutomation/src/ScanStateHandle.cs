using System;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic;
using System.Runtime.InteropServices;

namespace Dorrevia.Toolbox.ComAutomation
{
    /// <summary>
    /// Describes the status of a network scan.
    /// It may be used to check up on the status of the scan, using the ScanComplete and Cancel fields,
    /// and the Progress, FoundDevices and AdditionalInfoString fields.
    /// 
    /// NOTE: If the calling application uses WindowsForms, WPF or another sort of single-threaded message pump model,
    /// it is recommended to set up a timer with a short timeout period (say 100 ms) and check the state of this object
    /// when the 100 ms has passed, i.e. when the timer callback event occurs.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ScanStateHandle
    {
        /// <summary>
        /// A null state means the scan has ended, and every property below falls back to a fixed
        /// completed answer.
        /// </summary>
        private DeviceConnectionState m_state;

        /// <summary>
        /// A null state is accepted and yields a handle that already reports a completed scan.
        /// </summary>
        internal ScanStateHandle(DeviceConnectionState state)
        {
            m_state = state;
        }

        /// <summary>
        /// This field should be checked repeatedly to see when the scan has completed, as it enables continuously checking up on the progress of the scanning
        /// </summary>
        public bool ScanComplete => m_state is null;

        /// <summary>
        /// This field is used to abort an ongoing scan.
        /// </summary>
        public bool Cancel
        {
            // Once the scan is complete, Cancel always reads false.
            get { return (m_state is null) ? false : m_state.Cancel; }
            // Setting Cancel after completion is silently ignored, so a late cancel from a timer
            // callback does no harm.
            set { if (!(m_state is null)) m_state.Cancel = value;  }
        }

        /// <summary>
        /// This field is the scan progress percent, from 0 to 100.
        /// </summary>
        public int Progress => (m_state is null) ? 100 : m_state.Progress;

        /// <summary>
        /// This field is an informational string describing the detailed status of the progress. 
        /// Suggested usage is to display it in the UI to show the scan status to the end user.
        /// </summary>
        public string AdditionalInfoString => (m_state is null) ? "Scan completed." : m_state.AdditionalInfoString;

        /// <summary>
        /// This field contains the DeviceIds of the devices which have answered back to the network scan.
        /// </summary>
        public byte[] FoundDevices => (m_state is null) ? new byte[0] : m_state.SuccessfulIds.ToArray();
    }
}
