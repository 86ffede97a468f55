using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Progress of a device search or batch connection, shared between the worker that runs it
    /// and the user interface that shows it and may cancel it.
    /// </summary>
    public class DeviceConnectionState : System.MarshalByRefObject
    {
        private readonly List<byte> m_successfulIds = new List<byte>();

        public DeviceConnectionState()
        {
            State = enumDeviceConnectionState.Running;
            Operation = enumDeviceIdOperation.none;
            AdditionalInfoString = string.Empty;
            OperationTypeMessage = string.Empty;
        }

        public enumDeviceConnectionState State { get; set; }

        public enumDeviceIdOperation Operation { get; set; }

        /// <summary>
        /// Progress in percent.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Set by the user interface to ask the worker to stop.
        /// </summary>
        public bool Cancel { get; set; }

        public int LineIndex { get; set; }

        public string AdditionalInfoString { get; set; }

        public string OperationTypeMessage { get; set; }

        /// <summary>
        /// Ids of the devices found or connected so far.
        /// </summary>
        public IEnumerable<byte> SuccessfulIds
        {
            get
            {
                lock (m_successfulIds)
                {
                    return m_successfulIds.ToArray();
                }
            }
        }

        public void AddSuccessfulId(byte id)
        {
            lock (m_successfulIds)
            {
                if (!m_successfulIds.Contains(id))
                {
                    m_successfulIds.Add(id);
                }
            }
        }
    }
}
