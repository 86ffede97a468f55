/*
 * Builds single curve-control commands for one drive and sends each one as a PDO when it is
 * performed. Each static factory packs an action code and up to two 16-bit arguments into a
 * CurveControlWord and pairs it with a closure from GetPerformAction. The private constructor
 * stores both, along with a creation timestamp, and Perform only runs the closure. Value updates
 * are routed by object dictionary index, and ControlCode reports the action held.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    using System;
    using CanApi2;
    using Toolbox.BusinessLogic.DeviceImplementation;

    internal class CurveDownloadOperation : IOperation, IOdeValueChangedEventListener, ICurveOperation
    {
        /// <summary>
        /// These are 0x3800 and 0x3801, the only two indexes that OnValueUpdated accepts.
        /// </summary>
        private const ushort CONTROL_DATA_INDEX = 14336;
        private const ushort STATUS_DATA_INDEX = 14337;

        private CurveControlWord m_controlWord;

        /// <summary>
        /// Set once at construction. It captures the target device and control word, so every
        /// Perform resends the same command.
        /// </summary>
        private Action<DeviceBus> m_performAction;

        #region Constructor

        /// <summary>
        /// The message is built inside the closure, so its content is taken from cw when Perform
        /// runs, not when the operation is created.
        /// </summary>
        private static Action<DeviceBus> GetPerformAction(Device device, ControlWord cw)
        {
            return (DeviceBus db) =>
            {
                var data = cw.ToMessage(enumBusType.CanBus);
                TCANMsg tmsg = (TCANMsg)data.data;
                // Addresses the frame to 0x500 plus the drive's node ID. For example, node 3 gives
                // 0x503.
                tmsg.ID = 0x500u + device.ID;
                // Writes the changed message back into data so that the new ID is the one
                // SendPdoOperation sends.
                data.data = tmsg;
                var restoreOp = new SendPdoOperation(data, DateTime.Now);
                restoreOp.Perform(db);
            };
        }

        /// <summary>
        /// The mode is passed as the first argument and the corner count as the second.
        /// </summary>
        public static CurveDownloadOperation SetStartupModeOperation(DriveDevice device, CurveControlStartupMode mode, ushort cornerCount)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.SetStartupMode, (ushort)mode, cornerCount);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation TurnStopOperation(DriveDevice device)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.TurnStop, 0, 0);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation SetOriginOperation(DriveDevice device)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.SetOrigin, 0, 0);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation SetSegmentParamOperation(DriveDevice device, ushort segmentId, ushort parameter)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.SetSegmentParam, segmentId, parameter);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation SetTalkingOperation(DriveDevice device, ushort nodeId, bool talking)
        {
            // Booleans are sent as 1 for true and 0 for false, as in the other flag factories.
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.setTalking, nodeId, talking ? (ushort)1 : (ushort)0);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation SetFollowSegmentOperation(DriveDevice device, ushort nodeId, ushort segmentId)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.setFollowSegment, nodeId, segmentId);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation SetCurrentSegmentOperation(DriveDevice device, ushort segmentId)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.setCurrentSegment, segmentId, 0);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation TurnDeltaOperation(DriveDevice device, ushort angleDelta, ushort limitTorque)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.turnDelta, angleDelta, limitTorque);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation PresetModeOperation(DriveDevice device, bool value)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.presetMode, value ? (ushort)1 : (ushort)0, 0);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation SavePositionOperation(DriveDevice device)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.savePosition, 0, 0);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        public static CurveDownloadOperation SetCurveDebugOperation(DriveDevice device, bool value)
        {
            CurveControlWord cw = new CurveControlWord(CurveControlWordAction.SetCurveDebug, value ? (ushort)1 : (ushort)0, 0);
            return new CurveDownloadOperation(cw, GetPerformAction(device, cw));
        }

        /// <summary>
        /// Private, so instances come only from the factories above, each with a ready closure.
        /// </summary>
        private CurveDownloadOperation(CurveControlWord controlWord, Action<DeviceBus> performAction)
        {
            Timestamp = DateTime.Now;
            m_controlWord = controlWord;
            m_performAction = performAction;
        }

        #endregion

        #region IOperation interface methods

        public ODEBasic Ode { get { return null; } }

        public DateTime Timestamp { get; private set; }

        public int TimeDelay { get { return 0; } }

        /// <summary>
        /// Runs the closure built by the factory against the given bus.
        /// </summary>
        public void Perform(DeviceBus bus)
        {
            m_performAction(bus);
        }

        #endregion

        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            // Dispatches on the object dictionary index of the changed entry.
            switch (e.Multiplexer.Index)
            {
                case STATUS_DATA_INDEX:
                    var statusData = new CurveStatusData();
                    // This requires T to be ulong. For any other T the as-cast yields null and
                    // reading Value throws a NullReferenceException. The 64-bit value is split
                    // into a status code and three parameters by CurveStatusData.Parse.
                    statusData.Parse(((object)e as ODEventArgs<ulong>).Value);
                    break;

                case CONTROL_DATA_INDEX:
                    break;

                default:
                    // Any index other than the two above is refused with an ArgumentException.
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// The action of the held control word, as its raw ushort value.
        /// </summary>
        public ushort ControlCode
        {
            get { return (ushort)m_controlWord.Action; }
        }
    }
}
