// Temporary build bridge (helper "core"): the members of BusManager the device core calls, so the
// core compiles before src/BusinessLogic/BusManager.cs does. Removes.Core.props drops this file
// from the build as soon as BusManager.cs is compiled; delete it then.
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public sealed class BusManager
    {
        private static readonly BusManager s_instance = new BusManager();

        public static BusManager Instance
        {
            get { return s_instance; }
        }

        public OnlineState OnlineState { get; private set; }

        public enumBusType CurrentBusType { get; private set; }

        public enumBaudrate CurrentBaudRate { get; private set; }

        internal DeviceBus CreateDeviceBus(byte nodeId, enumBaudrate baudRate, ContextSensitivePdo.CsOdMap contextSensitiveMap, object tag)
        {
            return null;
        }

        internal bool SendMessage(byte nodeId, Message msg)
        {
            return false;
        }

        public void StartRemoteNode(byte nodeId)
        {
        }

        public void EnterPreOperational(byte nodeId)
        {
        }

        internal void GoOnlineBatch(IEnumerable<Device> devices, out List<Device> failedDevices, DeviceConnectionState state)
        {
            failedDevices = new List<Device>(devices);
        }
    }
}
