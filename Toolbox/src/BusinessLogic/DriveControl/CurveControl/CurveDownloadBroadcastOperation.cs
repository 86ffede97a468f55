/*
 * Sends one block of curve data to the online drives as a CANopen broadcast. The constructor
 * collects the IDs of drives that the device manager reports online and builds a
 * CCurveDownloadBroadcast over the CAN bus worker's interfaces. Perform then pads the block and
 * passes it on in one call.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    using System;
    using System.Linq;
    using CANopen;

    class CurveDownloadBroadcastOperation : IOperation, IOdeValueChangedEventListener
    {
        private CCurveDownloadBroadcast m_curveDownload;
        private byte[] m_data;
        private DateTime m_timestamp;

        public CurveDownloadBroadcastOperation(byte[] data)
        {
            // Null or empty data is rejected here, so Perform never sees an empty block.
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException();
            }

            m_data = data;
            m_timestamp = DateTime.Now;

            var drives = DeviceManager.Instance.DevicesOfType(enumDeviceType.Drive);
            var onlineDrives = drives.Where(d => DeviceManager.Instance.DeviceOnlineState(d) == OnlineState.online);
            var nodes = onlineDrives.Select(d => d.ID);

            m_curveDownload = new CCurveDownloadBroadcast(
                BusManager.CanBusManagerWorker.Instance.CanOpenInterface,
                BusManager.CanBusManagerWorker.Instance.CanOpenAsync,
                nodes);
        }

        public ODEBasic Ode
        {
            get { return null; }
        }

        public DateTime Timestamp
        {
            get { return m_timestamp; }
        }

        public int TimeDelay
        {
            get { return 0; }
        }

        public void Perform(DeviceBus bus)
        {
            // Pads the block with zero bytes up to a multiple of 6. For example, 10 bytes leave
            // remain 4 and grow to 12. The padded array replaces m_data, so a later call adds
            // nothing.
            int remain = m_data.Length % 6;
            if (remain != 0)
            {
                Array.Resize(ref m_data, m_data.Length + (6 - remain));
            }

            m_curveDownload.Transfer(m_data, m_data.Length);
        }

        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
        }
    }
}
