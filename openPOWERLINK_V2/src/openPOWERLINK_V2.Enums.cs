// Enumerations of the managed openPOWERLINK API that the structs of this library and the Toolbox use. The
// library that declared them is not here; they are written from their callers, with the values of the
// openPOWERLINK stack's own enumerations (tEplNmtState, tEplKernel, ...). A member that the Toolbox calls by
// another name carries that name instead of the stack's.
namespace openPOWERLINK_V2
{
    /// <summary>NMT states (tEplNmtState).</summary>
    public enum EplNmtState : ushort
    {
        /// <summary>
        /// Zero is the enum's default value, so an unset EplNmtState field reads as NMT_GS_OFF.
        /// </summary>
        NMT_GS_OFF = 0x0000,
        kEplNmtGsInitialising = 0x0019,
        kEplNmtGsResetApplication = 0x0029,
        NMT_GS_RESET_COMMUNICATION = 0x0039,
        kEplNmtGsResetConfiguration = 0x0079,
        /// <summary>
        /// Every CN state from here to kEplNmtCsBasicEthernet has the 0x0100 bit set, so (state
        /// &amp; NMT_CS_EPLMODE) != 0 matches all of them.
        /// </summary>
        kEplNmtCsNotActive = 0x011C,
        kEplNmtCsPreOperational1 = 0x011D,
        kEplNmtCsStopped = 0x014D,
        kEplNmtCsPreOperational2 = 0x015D,
        kEplNmtCsReadyToOperate = 0x016D,
        kEplNmtCsOperational = 0x01FD,
        kEplNmtCsBasicEthernet = 0x011E,
        /// <summary>
        /// The MS states have 0x0200 set but not 0x0100, so the NMT_CS_EPLMODE test does not match
        /// them, nor the GS states below 0x0100.
        /// </summary>
        kEplNmtMsNotActive = 0x021C,
        kEplNmtMsPreOperational1 = 0x021D,
        kEplNmtMsPreOperational2 = 0x025D,
        kEplNmtMsReadyToOperate = 0x026D,
        kEplNmtMsOperational = 0x02FD,
        kEplNmtMsBasicEthernet = 0x021E,
        /// <summary>The CN super-state bit: any CN state of the POWERLINK mode.</summary>
        NMT_CS_EPLMODE = 0x0100
    }

    /// <summary>NMT events (tEplNmtEvent).</summary>
    public enum EplNmtEvent : byte
    {
        /// <summary>
        /// The events use 0x21–0x24 and 0x28–0x2E; 0x25–0x27, 0x2C and 0x2D have no member, and
        /// casting such a value gives an unnamed enum value without throwing.
        /// </summary>
        kEplNmtEventNoEvent = 0x00,
        kEplNmtEventStartNode = 0x21,
        kEplNmtEventStopNode = 0x22,
        EnterPreOperational2 = 0x23,
        kEplNmtEventEnableReadyToOperate = 0x24,
        kEplNmtEventResetNode = 0x28,
        kEplNmtEventResetCom = 0x29,
        kEplNmtEventResetConfig = 0x2A,
        kEplNmtEventEnterPreOperational1 = 0x2B,
        kEplNmtEventSwReset = 0x2E
    }

    /// <summary>Events the MN reports about a CN (tEplNmtNodeEvent).</summary>
    public enum EplNmtNodeEvent : byte
    {
        kEplNmtNodeEventFound = 0x00,
        kEplNmtNodeEventUpdtSwInfo = 0x01,
        kEplNmtNodeEventUpdtSw = 0x02,
        kEplNmtNodeEventCheckConf = 0x03,
        kEplNmtNodeEventUpdtConf = 0x04,
        kEplNmtNodeEventExtCfg = 0x05,
        kEplNmtNodeEventReadyToStart = 0x06,
        kEplNmtNodeEventNmtState = 0x07,
        kEplNmtNodeEventNodeState = 0x08,
        kEplNmtNodeEventError = 0x09
    }

    /// <summary>
    /// Zero is the boot-step-1 member, so an unset field of this type reads as that event.
    /// </summary>
    public enum EplNmtBootEvent : byte
    {
        kEplNmtBootEventBootStep1Finish = 0x00,
        kEplNmtBootEventBootStep2Finish = 0x01,
        kEplNmtBootEventCheckComFinish = 0x02,
        kEplNmtBootEventOperational = 0x03,
        kEplNmtBootEventError = 0x04
    }

    /// <summary>
    /// No member has the value 0, so default(EplNmtNodeCommand) names no command.
    /// </summary>
    public enum EplNmtNodeCommand : byte
    {
        kEplNmtNodeCommandBoot = 0x01,
        kEplNmtNodeCommandSwOk = 0x02,
        kEplNmtNodeCommandSwUpdated = 0x03,
        kEplNmtNodeCommandConfOk = 0x04,
        kEplNmtNodeCommandConfRestored = 0x05,
        kEplNmtNodeCommandConfReset = 0x06,
        kEplNmtNodeCommandConfErr = 0x07,
        kEplNmtNodeCommandStartIdent = 0x08
    }

    public enum EplLedType : byte
    {
        kEplLedTypeStatus = 0x00,
        kEplLedTypeError = 0x01
    }

    /// <summary>
    /// Values 0x0C–0x0E have no member; kEplEventSinkApi stands apart at 0x0F.
    /// </summary>
    public enum EplEventSink : byte
    {
        kEplEventSinkSync = 0x00,
        kEplEventSinkNmtk = 0x01,
        kEplEventSinkDllk = 0x02,
        kEplEventSinkDlluCal = 0x03,
        kEplEventSinkDllkCal = 0x04,
        kEplEventSinkPdok = 0x05,
        kEplEventSinkNmtu = 0x06,
        kEplEventSinkErrk = 0x07,
        kEplEventSinkErru = 0x08,
        kEplEventSinkSdoAsySeq = 0x09,
        kEplEventSinkNmtMnu = 0x0A,
        kEplEventSinkLedu = 0x0B,
        kEplEventSinkApi = 0x0F
    }

    /// <summary>
    /// No member is 0, and 0x09–0x0F are unused between kEplEventSourceErrk and
    /// kEplEventSourceDllu.
    /// </summary>
    public enum EplEventSource : byte
    {
        kEplEventSourceDllk = 0x01,
        kEplEventSourceNmtk = 0x02,
        kEplEventSourceObdk = 0x03,
        kEplEventSourcePdok = 0x04,
        kEplEventSourceTimerk = 0x05,
        kEplEventSourceEventk = 0x06,
        kEplEventSourceSyncCb = 0x07,
        kEplEventSourceErrk = 0x08,
        kEplEventSourceDllu = 0x10,
        kEplEventSourceNmtu = 0x11,
        kEplEventSourceNmtCnu = 0x12,
        kEplEventSourceNmtMnu = 0x13,
        kEplEventSourceObdu = 0x14,
        kEplEventSourceSdoUdp = 0x15,
        kEplEventSourceSdoAsnd = 0x16,
        kEplEventSourceSdoAsySeq = 0x17,
        kEplEventSourceSdoCom = 0x18,
        kEplEventSourceTimeru = 0x19,
        kEplEventSourceCfgMau = 0x1A,
        kEplEventSourceEventu = 0x1B,
        kEplEventSourceEplApi = 0x1C
    }

    /// <summary>
    /// The members are listed out of numeric order; only the explicit values count, so reordering
    /// the lines changes nothing.
    /// </summary>
    public enum EplObdEvent : byte
    {
        kEplObdEvCheckExist = 0x06,
        kEplObdEvPreRead = 0x00,
        kEplObdEvPostRead = 0x01,
        kEplObdEvWrStringDomain = 0x07,
        kEplObdEvInitWrite = 0x04,
        kEplObdEvPreWrite = 0x02,
        kEplObdEvPostWrite = 0x03,
        kEplObdEvPostDefault = 0x08
    }

    public enum EplSdoAccessType : byte
    {
        kEplSdoAccessTypeRead = 0x00,
        kEplSdoAccessTypeWrite = 0x01
    }

    public enum EplSdoComConState : byte
    {
        /// <summary>
        /// Zero, the default, means no transfer is active.
        /// </summary>
        kEplSdoComTransferNotActive = 0x00,
        kEplSdoComTransferRunning = 0x01,
        kEplSdoComTransferTxAborted = 0x02,
        kEplSdoComTransferRxAborted = 0x03,
        /// <summary>
        /// Finished is the only completed state; 0x02, 0x03 and 0x05 are the aborted ends.
        /// </summary>
        Finished = 0x04,
        kEplSdoComTransferLowerLayerAbort = 0x05
    }

    /// <summary>SDO transport.</summary>
    public enum EplSdoType : byte
    {
        /// <summary>
        /// Zero, the default, is the automatic choice of transport.
        /// </summary>
        kEplSdoTypeAuto = 0x00,
        Udp = 0x01,
        Asnd = 0x02,
        kEplSdoTypePdo = 0x03
    }

    /// <summary>Result codes of the stack (tEplKernel).</summary>
    public enum EplKernel : uint
    {
        /// <summary>
        /// Zero, the default, is Success, so an EplKernel field that was never assigned reads as
        /// success.
        /// </summary>
        Success = 0x0000,
        kEplNoResource = 0x000A,
        ErrnoResultError = 0x0012,
        /// <summary>
        /// The object-dictionary results run from 0x0030 to 0x0036 with no member at 0x0035.
        /// </summary>
        kEplObdIndexNotExist = 0x0030,
        kEplObdSubindexNotExist = 0x0031,
        kEplObdReadViolation = 0x0032,
        kEplObdWriteViolation = 0x0033,
        kEplObdAccessViolation = 0x0034,
        kEplObdValueLengthError = 0x0036,
        /// <summary>
        /// 0x0141 has no member between ErrnoReadWait and kEplApiInvalidParam.
        /// </summary>
        ErrnoReadWait = 0x0140,
        kEplApiInvalidParam = 0x0142,
        kEplApiNoObdInitRam = 0x0143,
        kEplApiSdoBusyIntern = 0x0144,
        kEplApiPIAlreadyAllocated = 0x0145,
        kEplApiPIOutOfMemory = 0x0146,
        kEplApiPISizeExceeded = 0x0147,
        kEplApiPINotAllocated = 0x0148,
        kEplApiPIJustMapped = 0x0149,
        kEplApiPIMapError = 0x014A,
        ApiPiSdoCmdProgHandlerEntryBusy = 0x0150,
        ApiPiSdoAsndHandlerEntryBusy = 0x0151,
        /// <summary>
        /// The SDO results are spread from 0x0315 to 0x036A, so a range test has to follow these
        /// listed values.
        /// </summary>
        kEplSdoUdpNoFreeHandle = 0x0315,
        kEplSdoAsndNoFreeHandle = 0x0321,
        ErrnoResultMaxSdoSeq = 0x0330,
        SdoSeqMaxtimeReached = 0x0336,
        kEplSdoComNoFreeHandle = 0x0362,
        kEplSdoComHandleBusy = 0x0364,
        SdoBusy = 0x0368,
        SdoQueueFull = 0x036A
    }
}
