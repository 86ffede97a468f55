using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    /// <summary>
    /// CIA 402 communication object 0x6041
    /// </summary>
    public enum CurveStatusCode : ushort
    {
        /// <summary>
        /// ID0 Curve has been activated (guide value of node 0 passed)
        /// This status word code is written when the synchronous operation has actually started. If this is filled with “yy”
        /// (start mode is delayed activation), then this will be written when the real synchronous operation of the curve
        /// has started. It can be used for synchronization purposes by e.g. system PLCs.
        /// </summary>
        [Description("Curve has been activated (guide value of node 0 passed)")]
        CurveActivated = 0,

        /// <summary>
        /// ID1: Result of dynamic alignment
        /// This code is written in the sub-index 6 of the status word operation result object as FIRST part of dual operation
        /// result, when the synchronous operation of a curve was finished through a dynamic alignment segment.
        /// The sub-index 7 will then contain the second code, which is the same code the curve download operation gives and described
        /// in Status Word ID 3.
        /// </summary>
        [Description("Result of dynamic alignment")]
        ResultOfDynamicAlignment = 1,

        /// <summary>
        /// ID3 Result of curve load
        /// This code corresponds to subindex 7 of the status word operation result object, which holds for this case the “status word code”.
        /// It is written to the result object when the operation is finished. This may be at the start of a curve download or at the end of a
        /// synchronous operation, when a dynamic alignment happened.
        /// </summary>
        [Description("Result of curve load")]
        ResultOfCurveDownload = 3,

        /// <summary>
        /// ID4 Lag error occured
        /// </summary>
        [Description("Lag error occured")]
        LagErrorOccured = 4,

        /// <summary>
        /// ID5 New segment activated
        /// </summary>
        [Description("New segment activated")]
        NewSegmentActivated = 5,

        /// <summary>
        /// ID6 Bad Parameter Sent
        /// </summary>
        /// <seealso cref="BadParameterSentCode"/>
        [Description("Bad parameter sent")]
        BadParameterSent = 6,

        /// <summary>
        /// ID7 (Time Sync Achieved)
        /// </summary>
        [Description("Time sync achieved")]
        TimeSyncAchieved = 7,

        /// <summary>
        /// ID8 (No More Time Sync)
        /// </summary>
        [Description("No more time sync")]
        NoMoreTimeSync = 8,

        /// <summary>
        /// ID10 (Correction Angle Indication)
        /// </summary>
        [Description("Correction angle indication")]
        CorrectionAngleIndication = 10,

        /// <summary>
        /// ID11 (Flying Stop Angle Indication)
        /// </summary>
        [Description("Flying stop angle indication")]
        FlyingStopAngle = 11,

        /// <summary>
        /// ID12 (Time Segment Aborted)
        /// </summary>
        [Description("Forced exit! TimeSegment did not finish")]
        TimeSegAborted = 12
    }
}
