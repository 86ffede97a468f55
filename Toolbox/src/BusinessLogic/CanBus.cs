/*
 * Adapts a CANopen SDO client to the DeviceBus contract, so that a device's object dictionary
 * entries can be read and written over CAN. It also tracks whether the bus is offline, online or
 * in firmware download. Reads and writes choose an SDO call from the entry's generic type, convert
 * between .NET values and the client's types, and feed the result code into the inherited I/O
 * error count. The handler built in EndInitialization carries heartbeat and emergency
 * registration, so EndInitialization has to run before GoOnline reaches its success path.
 * Heartbeat frames passed to UpdateHeartBeat keep NmtState current, and the NmtStateSupports
 * properties answer from that state.
 */
using System;
using System.Linq;
using System.Text;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic
{
    class CanBus : DeviceBus
    {
        public ushort CanId { get { return m_SdoClient.GetId(); } }
        public override bool CsPdoActive { get { return false; } }
        public override bool ProcessDataEnabled {
            get {
                // Process data counts as enabled only in the online state; goingOnline,
                // downloadingFirmware and both offline states report false.
                if (State == OnlineState.online) return true;
                else return false;
            }
        }
        /// <summary>
        /// PDO mapping queries answer false on this bus, matching CsPdoActive.
        /// </summary>
        public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx) { return false; }
        public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx) { return false; }
        /// <summary>
        /// The id may change only while offline; the &amp;&amp; short-circuits, so in any other
        /// state the SDO client is not asked to change its id and the call returns false.
        /// </summary>
        public override bool ChangeId(ushort newId) { return (m_state == OnlineState.offline && m_SdoClient.ChangeId(newId)); }

        private CANopen.CSDO m_SdoClient;
        public override enumBusType BusType { get { return enumBusType.CanBus; } }
        public override bool HasNmtState { get { return true; } }
        public override bool NmtStateSupportsSdo {
            get {
                enumNMTState state = NmtState;
                // SDO access is reported possible in both Operational and PreOperational, while
                // PDO access below requires Operational alone.
                if (state == enumNMTState.Operational || state == enumNMTState.PreOperational) return true;
                else return false;
            }
        }
        public override bool NmtStateSupportsPdo { get { return NmtState == enumNMTState.Operational; } }
        public override uint IOErrorCountLimit { get;  set; }

        public CanBus(CANopen.CCANopen canOpenInterface, UInt16 id, enumBaudrate baudRate)
            : base(baudRate)
        {
            // The SDO client holds the node id that CanId reports; m_txPdoHandler stays null until
            // EndInitialization runs.
            m_SdoClient = new CANopen.CSDO(id, canOpenInterface);
        }

        private TxPdoHandler m_txPdoHandler;

        internal override void EndInitialization(Device device)
        {
            // The handler is built from the device, which the constructor does not receive.
            this.m_txPdoHandler = new TxPdoHandler(device);
        }

        /// <summary>
        /// Wraps the single-value read in a one-element array; the array is created even when the
        /// read fails and then holds whatever ReadValueApiCall left in its output.
        /// </summary>
        public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
        {
            T value;
            uint result = ReadValueApiCall(ode, out value);
            output = new T[] { value };
            return result;
        }

        /// <summary>
        /// Picks the SDO read overload from typeof(T), boxes the value into resultObj and casts it
        /// back to T at the end, because a concrete type cannot be assigned to a generic T
        /// directly. Returns the SDO result code.
        /// </summary>
        private uint ReadValueApiCall<T>(ObjectDictionaryEntry<T> ode, out T output)
        {
            if (StandardOutput.VerboseMode) StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, ":: [ID={0}] READ       {1}       <<{2}>>", CanId, ode.Multiplexer.ToString(), ode.Description);

            uint result = CiA301CommunicationErrorCode.Success;
            output = default(T);
            Object resultObj = null;

            if (typeof(T) == typeof(float))
            {
                float val;
                result = this.m_SdoClient.Read(out val, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                resultObj = val;
            }
            else if (typeof(T) == typeof(byte[]))
            {
                Byte[] asdoData;
                uint dataSize;
                result = this.m_SdoClient.Read(out asdoData, out dataSize, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                resultObj = asdoData;
            }
            else if (typeof(T) == typeof(int))
            {
                // Signed 32-bit entries are read unsigned and reinterpreted bit for bit, so a raw
                // 0xFFFFFFFF becomes -1.
                uint val;
                result = this.m_SdoClient.Read(out val, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                Int32 signedVal = (Int32)val;
                resultObj = signedVal;
            }
            else if (typeof(T) == typeof(Int16))
            {
                Int16 val;
                result = this.m_SdoClient.Read(out val, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                resultObj = val;
            }
            else if (typeof(T) == typeof(string))
            {
                string stringResult;
                Byte[] asdoData;
                uint dataSize;
                result = this.m_SdoClient.Read(out asdoData, out dataSize, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                // Only the first dataSize bytes are decoded as UTF-8; any bytes past dataSize in
                // the buffer are ignored.
                Encoding encoding = Encoding.UTF8;
                stringResult = encoding.GetString(asdoData, 0, (int)dataSize);
                resultObj = stringResult;
            }
            else if (typeof(T) == typeof(UInt32))
            {
                UInt32 val;
                result = this.m_SdoClient.Read(out val, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                resultObj = val;
            }
            else if (typeof(T) == typeof(UInt16))
            {
                UInt16 val;
                result = this.m_SdoClient.Read(out val, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                resultObj = val;
            }
            else if (typeof(T) == typeof(byte))
            {
                byte val;
                result = this.m_SdoClient.Read(out val, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                resultObj = val;
            }
            else if (typeof(T) == typeof(sbyte))
            {
                sbyte val;
                result = this.m_SdoClient.Read(out val, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                resultObj = val;
            }
            else if (typeof(T) == typeof(ulong))
            {
                UInt64 resultValue;
                Byte[] asdoData;
                uint dataSize;
                result = this.m_SdoClient.Read(out asdoData, out dataSize, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
                // ToUInt64 needs at least eight bytes from offset 0, so a shorter reply is reported
                // as an error code instead of being decoded.
                if (result == CiA301CommunicationErrorCode.Success && (asdoData == null || dataSize < 8 || asdoData.Length < 8)) result = 0x08000000u;
                if (result == CiA301CommunicationErrorCode.Success)
                {
                    resultValue = BitConverter.ToUInt64(asdoData, 0);
                    resultObj = resultValue;
                }
            }
            else
            {
                // Types without a branch here get this error code without any bus traffic.
                result = 0x08000000u;
            }

            // On failure, output stays default(T), except for strings, which receive whatever text
            // was decoded even though the result reports an error.
            if (result == CiA301CommunicationErrorCode.Success) output = (T)resultObj;
            else if (typeof(T) == typeof(string))
            {
                output = (T)resultObj;
            } 


            // Every failure raises IOErrorCount, but only result codes 8, 4 and 16 are pushed to
            // the BusManager's bus state. A success clears the count and also publishes the
            // success code, so one good read overwrites an earlier bus error state.
            if (result != CiA301CommunicationErrorCode.Success)
            {
                IOErrorCount++;
                if (result == 8u ||
                    result == 4u ||
                    result == 16u)
                {
                    BusManager.Instance.CurrentBusState = result;
                }
            }
            else
            {
                ResetErrorCount();
                BusManager.Instance.CurrentBusState = result;
            }

            return result;
        }

        /// <summary>
        /// Mirrors the read dispatch on typeof(T), converting value to the SDO client's argument
        /// type, and returns the SDO result code; unlike reads, it leaves the BusManager's bus
        /// state untouched.
        /// </summary>
        public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
        {
            if (StandardOutput.VerboseMode) StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, ":: [ID={0}] WRITE {1}", CanId, ode.Multiplexer.ToString());

            uint result;
            // Boxing into object allows the casts below from the generic T to each concrete type.
            Object objValue = value;
            
            if (typeof(T) == typeof(float))
            {
                result = (uint)this.m_SdoClient.Write((float)objValue, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(byte[]))
            {
                result = (uint)this.m_SdoClient.Write(objValue as Byte[], (uint)(objValue as Byte[]).Length, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(int))
            {
                result = (uint)this.m_SdoClient.Write((int)objValue, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(Int16))
            {
                result = (uint)this.m_SdoClient.Write((Int16)objValue, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(string))
            {
                Encoding encoding = Encoding.UTF8;
                // Strings are sent as their UTF-8 bytes with no terminator, the same encoding the
                // read path decodes.
                Byte[] data = encoding.GetBytes(objValue as string);
                result = (uint)this.m_SdoClient.Write(data, (uint)data.Length, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(UInt32))
            {
                result = (uint)this.m_SdoClient.Write((UInt32)objValue, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(UInt16))
            {
                result = (uint)this.m_SdoClient.Write((UInt16)objValue, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(byte))
            {
                result = (uint)this.m_SdoClient.Write((byte)objValue, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(sbyte))
            {
                result = (uint)this.m_SdoClient.Write((sbyte)objValue, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else if (typeof(T) == typeof(ulong))
            {
                // BitConverter lays the bytes out in the host's byte order, as ToUInt64 does on
                // the read side, so a value round-trips on the same host; on a little-endian host
                // 1 becomes 01 00 00 00 00 00 00 00.
                Byte[] data = BitConverter.GetBytes((UInt64)objValue);
                result = (uint)this.m_SdoClient.Write(data, (uint)data.Length, ode.Multiplexer.Index, ode.Multiplexer.Subindex);
            }
            else
            {
                result = 0x08000000u;
            }

            if (result != CiA301CommunicationErrorCode.Success)
            {
                // Failures are logged at high level with the code in hex and its abort text,
                // whether or not verbose mode is on.
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                    "Device [ID = {3}] Error [0x{0} : {4}] writing {1} to {2}",
                    result.ToString("X"), value, ode.Multiplexer, CanId, CANopen.SDOAbortCodes.GetAbortCodeText(result));
            }

            // Same error counting as reads: a failure increments the count and a success resets
            // it.
            if (result != CiA301CommunicationErrorCode.Success) IOErrorCount++;
            else ResetErrorCount();

            return result;
        }
        internal override void UpdateHeartBeat(byte[] asyncData)
        {
            // The first byte of the heartbeat payload is taken as the NMT state, so the payload
            // must hold at least one byte. The change is logged before NmtState is overwritten, so
            // the message shows both the old and the new state.
            enumNMTState newState = (enumNMTState)asyncData[0];
            if (newState != NmtState) StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "Device [ID = {0}]: NMT state changed from {1} to {2}", CanId, NmtState.ToString(), newState.ToString());
            NmtState = newState;
        }
        public override bool GoOnline(Device device, bool multiDevBatch)
        {
            if (device == null) return false;
            // A bus that is already online, or in the middle of going online, reports success
            // without repeating the device checks. Because goingOnline is set before the checks
            // run, a call that arrives during them returns true at once.
            if (m_state == OnlineState.online || m_state == OnlineState.goingOnline) return true;

            m_state = OnlineState.goingOnline;

            // A failed check drops the state back to offline and registers nothing.
            if (device.PerformDeviceChecks())
            {
                m_state = OnlineState.online;
                // Heartbeats and emergencies of the device reach it from now on.
                RegisterForHeartBeat();
                RegisterForEmergency();
                return true;
            }
            else
            {
                m_state = OnlineState.offline;
                return false;
            }
        }
        public override bool GoOffline()
        {
            // Calling this again while offline or going offline just returns true.
            if (m_state == OnlineState.offline || m_state == OnlineState.goingOffline) return true;

            m_state = OnlineState.goingOffline;

            if (m_txPdoHandler != null)
            {
                m_txPdoHandler.UnregisterHeartBeat();
                m_txPdoHandler.UnregisterEmergency();
                // The handler is closed but kept, so DisposeSpecific closes it a second time.
                m_txPdoHandler.Close();
            }

            m_state = OnlineState.offline;

            // Undefined discards the last heartbeat state, so NmtStateSupportsSdo and
            // NmtStateSupportsPdo report false until a new heartbeat arrives.
            NmtState = enumNMTState.Undefined;

            return true;

        }
        /// <summary>
        /// Firmware download can start only from online; calling this again while downloading
        /// returns true, and any other state returns false with nothing changed.
        /// </summary>
        public override bool EnterFirmwareDownloadState()
        {

            if (m_state == OnlineState.downloadingFirmware) return true;
            if (m_state == OnlineState.online)
            {
                {
                    m_state = OnlineState.downloadingFirmware;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Leaving firmware download always returns the bus to online; an already online bus
        /// returns true, and offline or transitional states return false.
        /// </summary>
        public override bool ExitFirmwareDownloadState()
        {
            if (m_state == OnlineState.online) return true;

            if (m_state == OnlineState.downloadingFirmware)
            {
                {
                    m_state = OnlineState.online;
                    return true;
                }
            }

            return false;

        }
        protected internal override bool AllowDispose() { return true; }
        protected internal override void DisposeSpecific()
        {
            // GoOffline unregisters and closes the handler; dropping the reference afterwards
            // means later Register or Unregister calls find no handler.
            GoOffline();
            if (m_txPdoHandler != null)
            {
                m_txPdoHandler.Close();
                m_txPdoHandler = null;
            }
        }

        /// <summary>
        /// Other asynchronous message ids need no registration on this bus; the call does nothing.
        /// </summary>
        public override void RegisterForAsyncMessage(UInt32 messageId) {}

        public override void RegisterForEmergency()
        {
            // Dereferences the handler directly, so EndInitialization must have run and
            // DisposeSpecific must not have run yet.
            this.m_txPdoHandler.RegisterForEmergency();
        }

        public override void RegisterForHeartBeat()
        {
            // Same handler precondition as RegisterForEmergency.
            this.m_txPdoHandler.RegisterForHeartBeat();
        }

        public override void UnregisterEmergency()
        {
            // Same handler precondition; GoOffline calls the handler's unregister methods itself
            // rather than these wrappers.
            this.m_txPdoHandler.UnregisterEmergency();
        }

        public override void UnregisterHeartBeat()
        {
            this.m_txPdoHandler.UnregisterHeartBeat();
        }
    }
}
