/*
 * Defines plain value types that carry data about state changes, errors, node and boot events, SDO
 * transfers, object-dictionary access, LEDs and configuration progress. Each struct keeps private
 * fields behind get/set properties that pass values straight through, with no checks, conversion
 * or side effects. Some structs nest others: EPL_InternalError holds an EPL_InternalError_Arg,
 * which holds an EplEventObdError; EPL_ErrHistoryEntry holds an EplNetTime; EPL_Sdo holds an
 * EPL_SdoComConHdl. The types have no methods, no shared state and no required call order. Because
 * they are structs, assignment copies the field values, and a default instance has every field
 * zeroed or null.
 */
namespace openPOWERLINK_V2
{
  /// <summary>
  /// Holds the states before and after a transition and the event that caused it. Nothing links the
  /// three values, so NewNmtState may equal OldNmtState if a caller sets it that way.
  /// </summary>
  public struct EPL_NMT_StateChange
  {
    private EplNmtState newNmtState;
    private EplNmtState oldNmtState;
    private EplNmtEvent nmtEvent;
    public EplNmtState NewNmtState
    {
      get
      {
        return this.newNmtState;
      }
      set
      {
        this.newNmtState = value;
      }
    }
    public EplNmtState OldNmtState
    {
      get
      {
        return this.oldNmtState;
      }
      set
      {
        this.oldNmtState = value;
      }
    }
    public EplNmtEvent NmtEvent
    {
      get
      {
        return this.nmtEvent;
      }
      set
      {
        this.nmtEvent = value;
      }
    }
  }
  /// <summary>
  /// Index and SubIndex are uint fields whose setters take any 32-bit value without a range check.
  /// </summary>
  public struct EplEventObdError
  {
    private uint index;
    private uint subIndex;
    public uint Index
    {
      get
      {
        return this.index;
      }
      set
      {
        this.index = value;
      }
    }
    public uint SubIndex
    {
      get
      {
        return this.subIndex;
      }
      set
      {
        this.subIndex = value;
      }
    }
  }
  /// <summary>
  /// This is a struct that contains another struct, so copying an EPL_InternalError copies the
  /// whole nested Arg value too.
  /// </summary>
  public struct EPL_InternalError
  {
    private EplEventSource eventSource;
    private EplKernel eplError;
    private EPL_InternalError.EPL_InternalError_Arg arg;
    public EplEventSource EventSource
    {
      get
      {
        return this.eventSource;
      }
      set
      {
        this.eventSource = value;
      }
    }
    public EplKernel EplError
    {
      get
      {
        return this.eplError;
      }
      set
      {
        this.eplError = value;
      }
    }
    /// <summary>
    /// The getter returns a copy of the nested struct. Writing err.Arg.BArg = 1 on a variable does
    /// not compile (CS1612). To change one field, read Arg into a local, change the local, then
    /// assign it back through this setter.
    /// </summary>
    public EPL_InternalError.EPL_InternalError_Arg Arg
    {
      get
      {
        return this.arg;
      }
      set
      {
        this.arg = value;
      }
    }
    /// <summary>
    /// Holds five separate fields side by side rather than overlapping storage. Setting one field
    /// leaves the others as they were, so a reused value can keep stale data in the fields that
    /// were not set. A default instance has every field zeroed.
    /// </summary>
    public struct EPL_InternalError_Arg
    {
      private byte bArg;
      private uint dwArg;
      private EplEventSource eventSource;
      private EplEventObdError obdError;
      private EplEventSink eventSink;
      public byte BArg
      {
        get
        {
          return this.bArg;
        }
        set
        {
          this.bArg = value;
        }
      }
      public uint DWArg
      {
        get
        {
          return this.dwArg;
        }
        set
        {
          this.dwArg = value;
        }
      }
      public EplEventSource EventSource
      {
        get
        {
          return this.eventSource;
        }
        set
        {
          this.eventSource = value;
        }
      }
      public EplEventObdError ObdError
      {
        get
        {
          return this.obdError;
        }
        set
        {
          this.obdError = value;
        }
      }
      public EplEventSink EventSink
      {
        get
        {
          return this.eventSink;
        }
        set
        {
          this.eventSink = value;
        }
      }
    }
  }
  /// <summary>
  /// Seconds and nanoseconds are kept as two independent uints. The setters do not carry overflow
  /// into Sec, so NanoSec = 1500000000 is stored as given rather than becoming one more second and
  /// 500000000 nanoseconds.
  /// </summary>
  public struct EplNetTime
  {
    private uint sec;
    private uint nanoSec;
    public uint Sec
    {
      get
      {
        return this.sec;
      }
      set
      {
        this.sec = value;
      }
    }
    public uint NanoSec
    {
      get
      {
        return this.nanoSec;
      }
      set
      {
        this.nanoSec = value;
      }
    }
  }
  public struct EPL_ErrHistoryEntry
  {
    private ushort entryType;
    private ushort errorCode;
    private EplNetTime timeStamp;
    /// <summary>
    /// Null in a default instance. The setter stores the array reference without copying, so struct
    /// copies share one array and an element change through one copy shows in all of them.
    /// </summary>
    private byte[] addInfo;
    public ushort EntryType
    {
      get
      {
        return this.entryType;
      }
      set
      {
        this.entryType = value;
      }
    }
    public ushort ErrorCode
    {
      get
      {
        return this.errorCode;
      }
      set
      {
        this.errorCode = value;
      }
    }
    public EplNetTime TimeStamp
    {
      get
      {
        return this.timeStamp;
      }
      set
      {
        this.timeStamp = value;
      }
    }
    public byte[] AddInfo
    {
      get
      {
        return this.addInfo;
      }
      set
      {
        this.addInfo = value;
      }
    }
  }
  /// <summary>
  /// Mandatory is an int, not a bool, and its setter accepts any int value.
  /// </summary>
  public struct EPL_Node
  {
    private uint nodeId;
    private EplNmtState nmtState;
    private EplNmtNodeEvent nodeEvent;
    private ushort errorCode;
    private int mandatory;
    public uint NodeId
    {
      get
      {
        return this.nodeId;
      }
      set
      {
        this.nodeId = value;
      }
    }
    public EplNmtState NmtState
    {
      get
      {
        return this.nmtState;
      }
      set
      {
        this.nmtState = value;
      }
    }
    public EplNmtNodeEvent NodeEvent
    {
      get
      {
        return this.nodeEvent;
      }
      set
      {
        this.nodeEvent = value;
      }
    }
    public ushort ErrorCode
    {
      get
      {
        return this.errorCode;
      }
      set
      {
        this.errorCode = value;
      }
    }
    public int Mandatory
    {
      get
      {
        return this.mandatory;
      }
      set
      {
        this.mandatory = value;
      }
    }
  }
  public struct EPL_Boot
  {
    private EplNmtState nmtState;
    private EplNmtBootEvent bootEvent;
    private ushort errorCode;
    public EplNmtState NmtState
    {
      get
      {
        return this.nmtState;
      }
      set
      {
        this.nmtState = value;
      }
    }
    public EplNmtBootEvent BootEvent
    {
      get
      {
        return this.bootEvent;
      }
      set
      {
        this.bootEvent = value;
      }
    }
    public ushort ErrorCode
    {
      get
      {
        return this.errorCode;
      }
      set
      {
        this.errorCode = value;
      }
    }
  }
  /// <summary>
  /// The handle value is reachable only inside this assembly through the internal handler property.
  /// Code elsewhere can only copy the struct around as an opaque token, and a default instance
  /// holds zero.
  /// </summary>
  public struct EPL_SdoComConHdl
  {
    private uint handlerValue;
    internal uint handler
    {
      get
      {
        return this.handlerValue;
      }
      set
      {
        this.handlerValue = value;
      }
    }
  }
  /// <summary>
  /// ReadData is null in a default instance, and its setter stores the reference without copying.
  /// TransferredByte is not tied to ReadData.Length: setting one does not change the other.
  /// </summary>
  public struct EPL_Sdo
  {
    private EPL_SdoComConHdl sdoComConHdl;
    private EplSdoComConState sdoComConState;
    private uint abortCode;
    private EplSdoAccessType sdoAccessType;
    private uint nodeId;
    private uint targetIndex;
    private uint targetSubIndex;
    private uint transferredByte;
    private byte[] readData;
    public EPL_SdoComConHdl SdoComConHdl
    {
      get
      {
        return this.sdoComConHdl;
      }
      set
      {
        this.sdoComConHdl = value;
      }
    }
    public EplSdoComConState SdoComConState
    {
      get
      {
        return this.sdoComConState;
      }
      set
      {
        this.sdoComConState = value;
      }
    }
    public uint AbortCode
    {
      get
      {
        return this.abortCode;
      }
      set
      {
        this.abortCode = value;
      }
    }
    public EplSdoAccessType SdoAccessType
    {
      get
      {
        return this.sdoAccessType;
      }
      set
      {
        this.sdoAccessType = value;
      }
    }
    public uint NodeId
    {
      get
      {
        return this.nodeId;
      }
      set
      {
        this.nodeId = value;
      }
    }
    public uint TargetIndex
    {
      get
      {
        return this.targetIndex;
      }
      set
      {
        this.targetIndex = value;
      }
    }
    public uint TargetSubIndex
    {
      get
      {
        return this.targetSubIndex;
      }
      set
      {
        this.targetSubIndex = value;
      }
    }
    public uint TransferredByte
    {
      get
      {
        return this.transferredByte;
      }
      set
      {
        this.transferredByte = value;
      }
    }
    /// <summary>
    /// Copies of an EPL_Sdo share this array, so contents read through one copy can change if the
    /// array is altered through another.
    /// </summary>
    public byte[] ReadData
    {
      get
      {
        return this.readData;
      }
      set
      {
        this.readData = value;
      }
    }
  }
  public struct EPL_ObdParam
  {
    private EplObdEvent obdEvent;
    private uint index;
    private uint subIndex;
    /// <summary>
    /// A public pointer field with no property wrapper, so it can only be used in an unsafe
    /// context. Copying the struct copies the address, not the memory it points to. The pointer is
    /// null in a default instance.
    /// </summary>
    public unsafe int* Arg;
    private uint abortCode;
    public EplObdEvent ObdEvent
    {
      get
      {
        return this.obdEvent;
      }
      set
      {
        this.obdEvent = value;
      }
    }
    public uint Index
    {
      get
      {
        return this.index;
      }
      set
      {
        this.index = value;
      }
    }
    public uint SubIndex
    {
      get
      {
        return this.subIndex;
      }
      set
      {
        this.subIndex = value;
      }
    }
    public uint AbortCode
    {
      get
      {
        return this.abortCode;
      }
      set
      {
        this.abortCode = value;
      }
    }
  }
  /// <summary>
  /// On is stored as an int, not a bool, and its setter accepts any int value.
  /// </summary>
  public struct EPL_Led
  {
    private EplLedType ledType;
    private int on;
    public EplLedType LedType
    {
      get
      {
        return this.ledType;
      }
      set
      {
        this.ledType = value;
      }
    }
    public int On
    {
      get
      {
        return this.on;
      }
      set
      {
        this.on = value;
      }
    }
  }
  /// <summary>
  /// The struct does not check BytesDownloaded against TotalNumberOfBytes. For example, 300 of 1000
  /// gives 30 percent, but a caller computing a ratio must handle a total of zero on its own.
  /// </summary>
  public struct EPL_CfmProgress
  {
    private uint nodeId;
    private uint objectIndex;
    private uint objectSubIndex;
    private uint sdoAbortCode;
    private EplKernel eplError;
    private uint totalNumberOfBytes;
    private uint bytesDownloaded;
    public uint NodeId
    {
      get
      {
        return this.nodeId;
      }
      set
      {
        this.nodeId = value;
      }
    }
    public uint ObjectIndex
    {
      get
      {
        return this.objectIndex;
      }
      set
      {
        this.objectIndex = value;
      }
    }
    public uint ObjectSubIndex
    {
      get
      {
        return this.objectSubIndex;
      }
      set
      {
        this.objectSubIndex = value;
      }
    }
    public uint SdoAbortCode
    {
      get
      {
        return this.sdoAbortCode;
      }
      set
      {
        this.sdoAbortCode = value;
      }
    }
    public EplKernel EplError
    {
      get
      {
        return this.eplError;
      }
      set
      {
        this.eplError = value;
      }
    }
    public uint TotalNumberOfBytes
    {
      get
      {
        return this.totalNumberOfBytes;
      }
      set
      {
        this.totalNumberOfBytes = value;
      }
    }
    public uint BytesDownloaded
    {
      get
      {
        return this.bytesDownloaded;
      }
      set
      {
        this.bytesDownloaded = value;
      }
    }
  }
  /// <summary>
  /// Pairs a node number with a command value. Neither property validates what it is given.
  /// </summary>
  public struct EPL_CfmResult
  {
    private uint nodeId;
    private EplNmtNodeCommand nodeCommand;
    public uint NodeId
    {
      get
      {
        return this.nodeId;
      }
      set
      {
        this.nodeId = value;
      }
    }
    public EplNmtNodeCommand NodeCommand
    {
      get
      {
        return this.nodeCommand;
      }
      set
      {
        this.nodeCommand = value;
      }
    }
  }
}
