/*
 * Exposes the curve download operations as public static factory methods. Each one forwards its
 * arguments unchanged to the method of the same name on CurveDownloadOperation and returns the
 * ICurveOperation that method produces. None of them adds checks of its own on the device, IDs or
 * values, and none keeps any state, so calls can be made in any order and repeated freely.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    public static class CurveDownloadOperations
    {
        public static ICurveOperation SetStartupModeOperation(DriveDevice device, CurveControlStartupMode mode, ushort cornerCount)
        {
            return CurveDownloadOperation.SetStartupModeOperation(device, mode, cornerCount);
        }
        public static ICurveOperation TurnStopOperation(DriveDevice device)
        {
            return CurveDownloadOperation.TurnStopOperation(device);
        }
        public static ICurveOperation SetOriginOperation(DriveDevice device)
        {
            return CurveDownloadOperation.SetOriginOperation(device);
        }
        public static ICurveOperation SetSegmentParamOperation(DriveDevice device, ushort segmentId, ushort parameter)
        {
            return CurveDownloadOperation.SetSegmentParamOperation(device, segmentId, parameter);
        }
        public static ICurveOperation SetTalkingOperation(DriveDevice device, ushort nodeId, bool talking)
        {
            return CurveDownloadOperation.SetTalkingOperation(device, nodeId, talking);
        }
        /// <summary>
        /// Takes a node ID and then a segment ID, and passes them on in that same order.
        /// </summary>
        public static ICurveOperation SetFollowSegmentOperation(DriveDevice device, ushort nodeId, ushort segmentId)
        {
            return CurveDownloadOperation.SetFollowSegmentOperation(device, nodeId, segmentId);
        }
        public static ICurveOperation SetCurrentSegmentOperation(DriveDevice device, ushort segmentId)
        {
            return CurveDownloadOperation.SetCurrentSegmentOperation(device, segmentId);
        }
        /// <summary>
        /// The angle delta and torque limit are raw ushort values passed straight through; no
        /// scaling into physical units happens here.
        /// </summary>
        public static ICurveOperation TurnDeltaOperation(DriveDevice device, ushort angleDelta, ushort limitTorque)
        {
            return CurveDownloadOperation.TurnDeltaOperation(device, angleDelta, limitTorque);
        }
        public static ICurveOperation PresetModeOperation(DriveDevice device, bool value)
        {
            return CurveDownloadOperation.PresetModeOperation(device, value);
        }
        public static ICurveOperation SavePositionOperation(DriveDevice device)
        {
            return CurveDownloadOperation.SavePositionOperation(device);
        }
        public static ICurveOperation SetCurveDebugOperation(DriveDevice device, bool value)
        {
            return CurveDownloadOperation.SetCurveDebugOperation(device, value);
        }
    }
}
