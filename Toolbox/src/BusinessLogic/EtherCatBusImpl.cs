/*
 * Implements the EtherCAT side of a device bus for one slave: SDO reads and writes, bringing the
 * slave online and offline, and cyclic process-data exchange. GoOnline builds the PDO mapping and
 * the default output table through PdoMappingInit, subscribes Instance_Sync to the interface's
 * Sync event, obtains the slave handle and, with cyclic communication on, repeats GoOnlineStep on
 * a timer until the slave reports Operational and waitOnline is signalled. After that, every Sync
 * event runs UpdateNmtState, which tracks unanswered cycles and can queue an automatic go-offline,
 * and ProcessData, which copies input bytes into device values and writes queued output values
 * into the slave's output image. GoOffline removes the Sync subscription before the state becomes
 * offline. EndInitialization must supply the device before GoOnline, GoOffline or any Sync event,
 * because UpdateNmtState dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Dorrevia.Toolbox.DDEI;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.BusinessLogic.EC;
using Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo;
using Dorrevia.Toolbox.Properties;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// One instance serves one device ID and is shared through referenceCount; its online state is
    /// kept in the inherited m_state, which GoOnline, GoOffline, ChangeId and the firmware-download
    /// methods read or set.
    /// </summary>
    class EtherCatBusImpl : DeviceBus
    {
        /// <summary>
        /// Guards the one-time assignment of m_device in EndInitialization against concurrent
        /// callers.
        /// </summary>
        private object m_initLock = new object();
        /// <summary>
        /// Set by the first EndInitialization call that finds it null and not replaced afterwards;
        /// UpdateNmtState, Instance_Sync and ProcessData dereference it.
        /// </summary>
        private Device m_device = null;
        /// <summary>
        /// Slave handle filled by GetSlave in GoOnline; it is null before the first successful
        /// GoOnline, GoOffline does not clear it, and GoOnlineStep and Instance_Sync return early
        /// while it is null.
        /// </summary>
        private DDEISlave m_ddeiSlave = null;
        /// <summary>
        /// Mapping read from the device by PdoMappingInit; while it is null, ProcessData works with
        /// empty entry tables and UserPdoIsMapped returns false.
        /// </summary>
        private EcPdoMapping m_pdoMapping = null;
        /// <summary>
        /// Output values queued for the slave's RxPDOs, keyed by multiplexer; created and
        /// pre-filled in PdoMappingInit, updated through SetPdoValues and written out in
        /// ProcessData between Lock and Unlock.
        /// </summary>
        private EcPdoOutValues m_pdoOutValues = null;
        /// <summary>
        /// Context-sensitive PDO map from the constructor; it may be null and each use checks for
        /// that. ProcessData sets its IsActive flag every cycle from the mapped PDO indexes.
        /// </summary>
        public readonly CsOdMap ContextSensitiveMap;

        private int m_ddeiUnavailableCycles = 0; // A counter of how many cycles the device has not answered.
        private bool m_autoGoOfflineStarted = false; // Determines wether the ToolofBox has automatically come offline.

        /// <summary>
        /// Period in milliseconds of the timer that repeats GoOnlineStep while going online, read
        /// from settings when the object is created.
        /// </summary>
        private ushort onlineSeqTiming = Settings.Default.OnlineSequenceTiming;
        /// <summary>
        /// Upper bound in milliseconds that GoOnline waits for the slave to reach Operational
        /// before giving up and returning false.
        /// </summary>
        private int    onlineSeqTimeout = Settings.Default.OnlineSequenceTimeout;
        /// <summary>
        /// Signalled by GoOnlineStep when the slave reports Operational, and awaited by GoOnline;
        /// as an auto-reset event, one successful wait consumes the signal.
        /// </summary>
        private System.Threading.AutoResetEvent waitOnline = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Number of holders of this bus; it starts at 1 in the constructor and AllowDispose
        /// decrements it, allowing disposal once it reaches zero.
        /// </summary>
        internal volatile int referenceCount;

        /// <summary>
        /// Time of the last verbose PDO dump; starting at MinValue makes the first DisplayPdoValues
        /// call print at once.
        /// </summary>
        private DateTime m_lastDisplayTime = DateTime.MinValue;

        /// <summary>
        /// Starts with a single reference; the baud rate is handed to the base class.
        /// </summary>
        public EtherCatBusImpl(byte deviceId, enumBaudrate baudRate, CsOdMap contextSensitivePdoMap) : base(baudRate)
        {
            this.DeviceId = deviceId;
            this.ContextSensitiveMap = contextSensitivePdoMap;
            this.referenceCount = 1;
        }

        /// <summary>
        /// Attaches the owning device once; later calls leave the first non-null device in place.
        /// The lock makes the null check and the assignment a single step when several threads
        /// finish initialization at once.
        /// </summary>
        internal override void EndInitialization(Device device)
        {
            lock(m_initLock)
            {
                if(m_device == null)
                {
                    m_device = device;
                }
            }
        }

        /// <summary>
        /// Reads the NMT State of the EtherCat slave.
        /// </summary>
        private void UpdateNmtState()
        {
            // The previous value is kept so a change can be logged and passed to CheckNmtState
            // after the new state is read.
            enumNMTState oldNmtState = this.NmtState;

            // Only a bus that is online or going online reads the slave; offline, going offline
            // and downloading firmware all fall through to Undefined.
            if(this.State == OnlineState.online || 
               this.State == OnlineState.goingOnline)
            {
                // The slave's state goes through ConvertNmtState, so SafeOperational appears here
                // as Stopped and Unreachable as Undefined.
                NmtState = ConvertNmtState(m_ddeiSlave.NmtState);

                // Counting of unanswered cycles while the device is online: the first unreachable
                // cycle finds the counter at 0 and queues a warning; cycles finding 1 to 99 only
                // count; the cycle finding 100, i.e. the 101st in a row, queues the go-offline and
                // sets m_autoGoOfflineStarted so it is queued only once.
                if(m_ddeiSlave.NmtState == Dorrevia.Toolbox.DDEI.NmtState.Unreachable)
                {
                    // Do not let Toolbox go automatically offline when during firmware updates.
                    if( this.m_device.State == OnlineState.online && !m_autoGoOfflineStarted)
                    {
                        // When communication is initially lost then write a warning about the incident,
                        // but do not automatically place the device offline.
                        if(m_ddeiUnavailableCycles == 0)
                        {
                            // Logging runs on a thread-pool thread, so the Sync callback that
                            // called this method does not wait for it.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object o)
                            {
                                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.LowLevel, "{0} is not responding to cyclic communication. The device will automatically be set to offline state if it does not respond within 100 cycles.", this.m_device);
                            }));                            
                        }
                        else if(m_ddeiUnavailableCycles >= 100)
                        {
                            // Set before queueing so later cycles cannot queue a second go-offline
                            // while the first is pending; only GoOnline clears it.
                            m_autoGoOfflineStarted = true;
                            // When communication has failed for 100 cycles then place the
                            // device offline.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object o)
                            {
                                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "{0} has not responded to cyclic communication for 100 cycles. Going offline.", this.m_device);
                                // Runs on the pool thread, outside the Sync callback that detected
                                // the timeout.
                                DeviceManager.Instance.TryGoOffline(this.m_device);
                            }));
                        }
                    }

                    // Incremented on every unreachable cycle, also while the device is not online
                    // or after the go-offline was queued, so the value reported on recovery is the
                    // full run of missed cycles.
                    m_ddeiUnavailableCycles++;                
                }

                else if(m_ddeiUnavailableCycles > 0)
                {
                    // Reached on the first reachable cycle after at least one unreachable one; it
                    // reports how many cycles were missed and restarts the count, while
                    // m_autoGoOfflineStarted stays as it was.
                    StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.LowLevel, "{0} has not responded to cyclic communication. N. unavailable cycle = {1}. Now communication is restored.", this.m_device, m_ddeiUnavailableCycles.ToString());
                    m_ddeiUnavailableCycles = 0;
                }
            }
            else
            {
                // Without a live connection the state is reported as Undefined, which also makes
                // NmtStateSupportsSdo and NmtStateSupportsPdo false.
                NmtState = enumNMTState.Undefined;                
            }

            // Only real transitions are logged, so a steady state produces no output on each
            // cycle.
            if(oldNmtState != NmtState)
            {
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel, "{0}: NMT state changed from {1} to {2}",
                m_device.ToString(), oldNmtState.ToString(), this.NmtState.ToString());
            }

            // Called on every update, changed or not, with the previous state and the slave's
            // error flag; the flag counts as false while no slave handle exists.
            m_device.CheckNmtState(oldNmtState, m_ddeiSlave != null && m_ddeiSlave.NmtError);            
        }

        /// <summary>
        /// The ID can only change while offline; the new value is truncated to a byte, so 0x0105
        /// becomes 0x05. The bus manager worker is then cleaned and true is returned.
        /// </summary>
        public override bool ChangeId(ushort newId)
        {
            if(m_state != OnlineState.offline)
                return false;
            DeviceId = (byte)newId;
            BusManager.BusManagerWorker.EtherCatBusManagerWorker.Instance.Clean();
            return(true);
        }

        public override Dorrevia.Toolbox.BusinessLogic.enumBusType BusType
        {
            get { return Dorrevia.Toolbox.BusinessLogic.enumBusType.EtherCATBus; }
        }

        public override bool HasNmtState
        {
            get { return true; }
        }
        
        public override bool NmtStateSupportsSdo
        {
            get 
            {
                // Stopped (the toolbox value for the slave's SafeOperational), Initialisation and
                // Undefined do not allow SDO access.
                switch(this.NmtState)
                {
                    case Dorrevia.Toolbox.BusinessLogic.enumNMTState.PreOperational:
                    case Dorrevia.Toolbox.BusinessLogic.enumNMTState.Operational:
                    case Dorrevia.Toolbox.BusinessLogic.enumNMTState.NMT_CS_BASIC_ETHERNET:
                        return(true);
                }
                return(false);
            }
        }
        
        public override bool NmtStateSupportsPdo
        {
            get
            {
                // Only Operational allows process data; a slave in SafeOperational, reported as
                // Stopped, does not.
                return(this.NmtState == enumNMTState.Operational);
            }            
        }

        public override bool CsPdoActive
        {
            get 
            {                
                // Context-sensitive PDO counts as active only when the bus is online, the NMT
                // state is Operational, cyclic communication is configured, a map exists and the
                // map's own IsActive flag, set by ProcessData each cycle, is true.
                if(this.State != OnlineState.online)
                    return(false);
                if(!this.NmtStateSupportsPdo)
                    return(false);
                if(!this.ProcessDataEnabled)
                    return(false);
                var pdoMp = this.ContextSensitiveMap;
                if(pdoMp == null)
                    return(false);
                return(pdoMp.IsActive);
            }
        }

        public override bool ProcessDataEnabled
        {
            get 
            {
                // Evaluated on every access from the current bus configuration, so it follows
                // changes to the cyclic-communication setting.
                return(this.State == OnlineState.online && BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication);
            }
            
        }

        /// <summary>
        /// For receive PDOs both the fixed part and the context part of the map are searched; for
        /// transmit PDOs only the fixed part is.
        /// </summary>
        public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            var csMapping = this.ContextSensitiveMap;
            if (csMapping == null)
            {
                return false;
            }
            if (rx)
            {
                return csMapping.RpdoFixedPart.m_multiplexers.Contains(mux) || csMapping.RPdoContext.m_multiplexers.Contains(mux);
            }
            else
            {
                return csMapping.TpdoFixedPart.m_multiplexers.Contains(mux);
            }

        }

        /// <summary>
        /// Only the mapping of the first Rx or Tx sync manager is searched; an object mapped only
        /// under a later sync manager index reports false.
        /// </summary>
        public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            if (m_pdoMapping == null)
            {
                return false;
            }
            // The initial empty dictionary is only for definite assignment; each branch either
            // replaces it or returns.
            Dictionary<ushort, List<PdoEntry>> txEntries = new Dictionary<ushort,List<PdoEntry>>();
            if(rx)
            {
                if(m_pdoMapping.RxPdoSyncManagerIndexes.Count > 0)
                    txEntries = m_pdoMapping.GetMappedObjects(m_pdoMapping.RxPdoSyncManagerIndexes[0]);
                else
                    return(false);
            }
            else
            {
                if(m_pdoMapping.TxPdoSyncManagerIndexes.Count > 0)
                    txEntries = m_pdoMapping.GetMappedObjects(m_pdoMapping.TxPdoSyncManagerIndexes[0]);
                else
                    return(false);
            }
            // Linear search over every PDO and entry; the first entry whose multiplexer equals mux
            // ends it with true.
            foreach(var txEntry in txEntries)
            {
                foreach(var item in txEntry.Value)
                {
                    if(item.Multiplexer.Equals(mux))
                    {
                        return(true);
                    }
                }
            }
            return(false);
        }

        /// <summary>
        /// Reads one SDO and decodes it as T. Supported types request 1, 2, 4 or 8 bytes, or 512000
        /// for strings and byte arrays; any other T gets SetDefault output and 0xF6040043 without
        /// touching the bus. Success returns 0 with a one-element array.
        /// </summary>
        public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
        {
            Type type = typeof(T);
            UInt32 size = 0;

            if(type == typeof(byte) || type == typeof(sbyte))
            {
                size = 1U;
            }
            else if(type == typeof(short) || type == typeof(ushort))
            {
                size = 2U;
            }
            else if(type == typeof(int) || type == typeof(uint) || type == typeof(float))
            {
                size = 4U;
            }
            else if(type == typeof(long) || type == typeof(ulong) || type == typeof(double))
            {
                size = 8U;
            }
            else if(type == typeof(string) || type == typeof(byte[]))
            {
                size = 512000U;
            }
            else
            {
                output = SetDefault(ode);
                return(0xF6040043U);
            }
                        
            StandardOutput.WriteLine(LoggingLevel.Verbose, "ECAT read SDO {0} from Device [ID={1}]", ode.Multiplexer.ToString(), DeviceId);
            byte[] data;
            uint errorCode;
            // size goes in as the requested byte count by reference, and its value after the call
            // is the string length used below; a positive result means success.
            int res = BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.ReadSdo((UInt16)DeviceId, ode.Multiplexer.Index, ode.Multiplexer.Subindex, ref size, out data, out errorCode);
            StandardOutput.WriteLine(LoggingLevel.Verbose, "ECAT read status: {0}", res);
            if(res > 0)
            {
                object o = null;
                try
                {
                    // Fixed-size values are decoded from the start of data with BitConverter in
                    // the machine's byte order; on a little-endian machine the bytes 10 00 00 00
                    // read as Int32 give 16.
                    if (type == typeof(byte))
                    {
                        o = (byte)data[0];
                    }
                    else if (type == typeof(sbyte))
                    {
                        o = (sbyte)data[0];
                    }
                    else if (type == typeof(Int16))
                    {
                        o = BitConverter.ToInt16(data, 0);
                    }
                    else if (type == typeof(UInt16))
                    {
                        o = BitConverter.ToUInt16(data, 0);
                    }
                    else if (type == typeof(Int32))
                    {
                        o = BitConverter.ToInt32(data, 0);
                    }
                    else if (type == typeof(UInt32))
                    {
                        o = BitConverter.ToUInt32(data, 0);
                    }
                    else if (type == typeof(float))
                    {
                        o = BitConverter.ToSingle(data, 0);
                    }
                    else if (type == typeof(Int64))
                    {
                        o = BitConverter.ToInt64(data, 0);
                    }
                    else if (type == typeof(UInt64))
                    {
                        o = BitConverter.ToUInt64(data, 0);
                    }
                    else if (type == typeof(double))
                    {
                        o = BitConverter.ToDouble(data, 0);
                    }
                    else if (type == typeof(string))
                    {
                        // Only the first size bytes are decoded, so any unused tail of the buffer
                        // is left out of the string.
                        o = Encoding.UTF8.GetString(data, 0, (int)size);
                    }
                    else if (type == typeof(byte[]))
                    {
                        // The received buffer is handed back as is, without copying.
                        o = data;
                    }
                    else
                    {
                        output = SetDefault(ode);
                        return (0xF6040043U);
                    }
                    errorCode = 0U;
                    output = new T[1] { (T)o };
                    return(0);
                }
                catch (ArgumentException)
                {
                    // BitConverter throws an ArgumentException, or a type derived from it, when
                    // data is null or too short for T; that gives the same 0xF6040043 result as an
                    // unsupported type.
                    output = SetDefault(ode);
                    return (0xF6040043U);
                }
            }
            else
            {
                output = SetDefault(ode);
                // A failed read that left no error code still returns a nonzero value, so callers
                // can rely on 0 meaning success.
                if (errorCode == 0U)
                {
                    errorCode = 0xF8000001U;
                }
                return errorCode;
            }
        }

        /// <summary>
        /// Encodes value into bytes according to its type and writes it as one SDO; unlike
        /// ReadApiCall, an unsupported T throws instead of returning an error code.
        /// </summary>
        public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
        {
            byte[] payload = null;
            Type type = typeof(T);
            if (type == typeof(byte))
            {
                payload = new byte[]{Convert.ToByte(value)};
            }
            else if(type == typeof(sbyte))
            {
                // The unchecked cast keeps the two's-complement bit pattern, so -1 is sent as
                // 0xFF.
                payload = new byte[] { unchecked((byte)(sbyte)(object)value) };
            }
            else if (type == typeof(Int16))
            {
                // Numeric payloads use BitConverter in the machine's byte order, e.g. UInt16
                // 0x1234 becomes 34 12 on a little-endian machine.
                payload = BitConverter.GetBytes(Convert.ToInt16(value));
            }
            else if (type == typeof(UInt16))
            {
                payload = BitConverter.GetBytes(Convert.ToUInt16(value));
            }
            else if (type == typeof(Int32))
            {
                payload = BitConverter.GetBytes(Convert.ToInt32(value));
            }
            else if (type == typeof(UInt32))
            {
                payload = BitConverter.GetBytes(Convert.ToUInt32(value));
            }
            else if (type == typeof(float))
            {
                payload = BitConverter.GetBytes(Convert.ToSingle(value));
            }
            else if (type == typeof(Int64))
            {
                payload = BitConverter.GetBytes(Convert.ToInt64(value));
            }
            else if (type == typeof(UInt64))
            {
                payload = BitConverter.GetBytes(Convert.ToUInt64(value));
            }
            else if (type == typeof(double))
            {
                payload = BitConverter.GetBytes(Convert.ToDouble(value));
            }
            else if (type == typeof(string))
            {
                // Null and empty strings both send a zero-length payload; other strings are sent
                // as UTF-8 without a terminator, so a character such as é takes two bytes.
                if (string.IsNullOrEmpty(value as string))
                {
                    payload = new byte[0];
                }
                else
                {
                    var encoder = Encoding.UTF8;
                    payload = new byte[encoder.GetByteCount(value.ToString())];
                    encoder.GetBytes(value.ToString(), 0, value.ToString().Length, payload, 0);
                }
            }
            else if (type == typeof(byte[]))
            {
                // A null byte array stays null and is passed to WriteSdo as is.
                payload = value as byte[];
            }
            else
            {
                throw new Exception("Unsupported object type");
            }
            uint errorCode;
            // WriteSdo signals failure with 0, the opposite of ReadSdo where a positive result is
            // success; the interface's error code is returned in that case, otherwise 0.
            if (BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.WriteSdo((UInt16)DeviceId, ode.Multiplexer.Index, ode.Multiplexer.Subindex, payload, out errorCode) == 0)
            {
                return errorCode;
            }
            return 0U;
        }


        /// <summary>
        /// Each call releases one reference; with two holders the count goes from 2 to 1 (false),
        /// then from 1 to 0 (true), and only then may the caller dispose.
        /// </summary>
        protected internal override bool AllowDispose()
        {
            return(--this.referenceCount <= 0);            
        }

        /// <summary>
        /// Deactivates the context-sensitive map before disposing it, then cleans the EtherCAT bus
        /// manager worker.
        /// </summary>
        protected internal override void DisposeSpecific()
        {
            if (this.ContextSensitiveMap != null)
            {
                this.ContextSensitiveMap.IsActive = false;
                this.ContextSensitiveMap.Dispose();
            }
            BusManager.BusManagerWorker.EtherCatBusManagerWorker.Instance.Clean();
        }


        /// <summary>
        /// Timer callback that advances the slave by one NMT step per tick while GoOnline waits; it
        /// does nothing until the slave handle exists, the bus manager is online and the current
        /// bus type is EtherCAT.
        /// </summary>
        private void GoOnlineStep(Object p_device)
        {
            if (m_ddeiSlave == null)
            {
                return;
            }

            if (BusManager.Instance.OnlineState != OnlineState.online)
            {
                return;
            }

            if (BusManager.Instance.CurrentBusType != enumBusType.EtherCATBus)
            {
                return;
            }

            // The timer state object is the device passed to the Timer constructor in GoOnline.
            Device dev = (Device)p_device;

            // Handle error condition
            if (m_ddeiSlave.NmtError)
            {
                // An error flag overrides the reported state: the slave is sent back to
                // Initialisation and the state switch is skipped for this tick.
                BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.EnterNmtState((UInt16)dev.ID, Dorrevia.Toolbox.DDEI.NmtState.Initialisation);
                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "{0} :  Error condition detected,  EnterNmtState({1}, {2});", 
                             dev.NameString, dev.ID, Dorrevia.Toolbox.DDEI.NmtState.Initialisation); 
                return;
            }

            // Each tick requests the next state up; a slave in Initialisation is asked for
            // PreOperational, SafeOperational and Operational on three successive ticks, and the
            // fourth tick sees Operational and releases GoOnline.
            switch(m_ddeiSlave.NmtState)
            {
                case DDEI.NmtState.Undefined:
                case DDEI.NmtState.Unreachable:
                    // A lost or unknown slave is recovered, the remote node reset, and the PDO
                    // mapping and output table rebuilt through PdoMappingInit.
                    BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.RecoverSlave((UInt16)dev.ID);
                    BusManager.Instance.ResetRemoteNode(dev.ID);
                    PdoMappingInit(dev);
                    break;
                case DDEI.NmtState.Initialisation:
                    BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.EnterNmtState((UInt16)dev.ID, Dorrevia.Toolbox.DDEI.NmtState.PreOperational);
                    break;
                case DDEI.NmtState.PreOperational:
                    BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.EnterNmtState((UInt16)dev.ID, Dorrevia.Toolbox.DDEI.NmtState.SafeOperational);
                    break;
                case DDEI.NmtState.SafeOperational:
                    BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.EnterNmtState((UInt16)dev.ID, Dorrevia.Toolbox.DDEI.NmtState.Operational);
                    break;               
                case DDEI.NmtState.Operational:
                    // Only this case ends the wait in GoOnline; the timer keeps firing until
                    // GoOnline disposes it.
                    waitOnline.Set();
                    break;
                case DDEI.NmtState.NmtCsBasicEthernet:
                case DDEI.NmtState.Error:
                    // Basic Ethernet and Error are both handled as faults and restarted from
                    // Initialisation.
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.LowLevel, "{0}:  NMT State of device is undefined or in error, try to re-initialize", dev.NameString);
                    BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.EnterNmtState((UInt16)dev.ID, Dorrevia.Toolbox.DDEI.NmtState.Initialisation);
                    break;
            }
        }

        /// <summary>
        /// Read the PDO mapping and provide the default value of all the objects that are mapped
        /// for the RxPDO mapping in order not to send '00' as a value.
        /// </summary>
        /// <param name="device"></param>
        void PdoMappingInit(Device device)
        {
            // It only makes sense to read the PDO mapping through the sdo requests
            // if the cyclic communication is activated.
            if (BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.CyclicCommunication)
            {
                // On success a fresh output table replaces any earlier one, so each call starts
                // again from default values.
                if (EcPdoMapping.CreateForDevice(device, out m_pdoMapping))
                {
                    this.m_pdoOutValues = new EcPdoOutValues(true);
                    // Only the first Rx sync manager is used, the same one ProcessData and
                    // UserPdoIsMapped look at.
                    if (m_pdoMapping.RxPdoSyncManagerIndexes.Count > 0)
                    {
                        Dictionary<ushort, List<PdoEntry>> mappedObjects = m_pdoMapping.GetMappedObjects(m_pdoMapping.RxPdoSyncManagerIndexes[0]);
                        foreach (var sm in mappedObjects)
                        {
                            foreach (PdoEntry e in sm.Value)
                            {
                                // Make an object from the default value.
                                ODEBasic odeb;
                                // Each mapped RxPDO object starts at its parameter's default
                                // value; without a known parameter or default it gets zeros of the
                                // entry's length, e.g. a 4-byte entry gets 00 00 00 00.
                                if (device.TryGetParameter(e.Multiplexer, out odeb) && odeb.DefaultValueObj != null)
                                {                                    
                                    m_pdoOutValues.SetValue(e.Multiplexer, odeb.DefaultValueObj);
                                }
                                else
                                {
                                    m_pdoOutValues.SetValue(e.Multiplexer, new byte[e.LengthBytes]);                                    
                                }
                            }
                        }
                    }
                }
                else
                {
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "The PDO mapping for {0} could not be obtained. Process data communication will be disabled for the device.",
                        device);
                        
                }

                // Read back the values in the mapped objects and set them to the process data.
                // or the PDO output values.                    
                if (device.DeviceType == enumDeviceType.Drive)
                {
                    // For drives four objects are read with ReadSync, logged, collected into a
                    // separate EcPdoOutValues and merged into m_pdoOutValues through SetPdoValues.
                    ushort controlWord = 0;
                    ushort appTorqueLimit = 0;
                    sbyte modeOfOp = 0;
                    byte contextId = 0;
                    ODMultiplexer ctrlWordMux = new ODMultiplexer(0x5040);
                    ODMultiplexer appTorqueLimitMux = new ODMultiplexer(0x6040);
                    ODMultiplexer appTorqueLimitingCtrl = new ODMultiplexer(0x2053);
                    ODMultiplexer modeOfOpDisplay = new ODMultiplexer(0x6060);
                    device.ReadSync(appTorqueLimitMux, out controlWord);
                    device.ReadSync(appTorqueLimitingCtrl, out appTorqueLimit);
                    device.ReadSync(modeOfOpDisplay, out modeOfOp);
                    device.ReadSync(ctrlWordMux, out contextId);

                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.LowLevel,
                        "Device ControlWord = {0}, Application Torque Limit = {1}, Mode of operation {2}, Context Id {3}  have been read.", controlWord, appTorqueLimit, modeOfOp, contextId);
                                
                    EcPdoOutValues values = new EcPdoOutValues(false);
                    values.SetValue(appTorqueLimitMux, controlWord);
                    values.SetValue(appTorqueLimitingCtrl, appTorqueLimit);
                    values.SetValue(modeOfOpDisplay, modeOfOp);
                    values.SetValue(ctrlWordMux, contextId);

                    // When a context-sensitive map exists its Translate result is used, otherwise
                    // the values pass through unchanged; the result is cast back to
                    // EcPdoOutValues.
                    EcPdoOutValues translatedValues = ContextSensitiveMap != null ? (EcPdoOutValues)ContextSensitiveMap.Translate(values) : values;

                    SetPdoValues(translatedValues);
                }
                else
                {
                    // Other device types read a single object and queue it only when ReadSync
                    // returns 0.
                    ODMultiplexer ctrlWordMux = new ODMultiplexer(0x4040);
                    ushort controlWord = 0;
                    if (device.ReadSync(ctrlWordMux, out controlWord) == 0)
                    {
                        StandardOutput.WriteLine(OutputType.Information, LoggingLevel.LowLevel,
                            "Device ControlWord has been read and is equal to {0}.",
                            controlWord);
                        EcPdoOutValues values = new EcPdoOutValues(false);
                        values.SetValue(ctrlWordMux, controlWord);

                        EcPdoOutValues translatedValues = ContextSensitiveMap != null ? (EcPdoOutValues)ContextSensitiveMap.Translate(values) : values;

                        SetPdoValues(translatedValues);
                    }
                }


                // Allow the heart beat error checker to run
                BusManager.Instance.BusConfig.EtherCatConfig.SuspendPdoProcessing = false;
            }
        }

        /// <summary>
        /// Drive the NMT Slave statemachine to the operational state.
        /// </summary>
        /// <returns>true if the device is online</returns>
        public override bool GoOnline(Device device, bool multiDevBatch)
        {
            // Measures the NMT start-up time for the verbose log.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            if (device == null)
            {
                return (false);
            }

            // Already online counts as success, and no second Sync subscription is added.
            if (m_state == OnlineState.online)
            {
                return (true);
            }

            // The goingOnline state lets UpdateNmtState read the slave during start-up.
            m_state = OnlineState.goingOnline;
            // The mapping and output table are built before the Sync subscription, so the first
            // ProcessData call finds them in place.
            PdoMappingInit(device);

            // Subscribed before GetSlave; Instance_Sync returns early while m_ddeiSlave is still
            // null.
            BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.Sync += new DDEISyncEventHandler(Instance_Sync);

            if(BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.GetSlave((UInt16)device.ID, out m_ddeiSlave) == false)
            {
                // Removing a new delegate instance works because delegates compare equal by target
                // and method.
                BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.Sync -= new DDEISyncEventHandler(Instance_Sync);
                m_state = OnlineState.offline;
                return(false);
            }

            // A fresh online attempt restarts the missed-cycle count and re-enables the automatic
            // go-offline.
            m_ddeiUnavailableCycles = 0;
            m_autoGoOfflineStarted = false;
            UpdateNmtState();
            
            // Only bring the EtherCat stack operational upon going online if we're actually doing
            // cyclic communication.
            if(BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.CyclicCommunication)
            {
                // Start a timer that calls the GoOnlineStep() method with a timing interval of onlineSeqTiming.
                // Perform try-recover steps to drive the ECAT NMT state machine into the Operational state.
                int remainingOnlineTimeout = onlineSeqTimeout;
                int startOnlineTimeout = remainingOnlineTimeout;
                sw.Start();
                // Due time 0 runs the first GoOnlineStep at once on a pool thread, then again
                // every onlineSeqTiming milliseconds.
                Timer timer = new Timer(GoOnlineStep, device, 0, (int)onlineSeqTiming);
                // Wait until it is detected that the ECAT NmtState == OPERATIONAL
                if (!waitOnline.WaitOne(onlineSeqTimeout))
                {
                    sw.Stop();
                    StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "{0}: error restarting the NMT state machine within {1} ms when going online. ", device.NameString, remainingOnlineTimeout);
                    // On timeout the timer and the Sync subscription are removed and the state
                    // returns to offline, so a failed attempt leaves no cyclic handler registered.
                    timer.Dispose();
                    BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.Sync -= new DDEISyncEventHandler(Instance_Sync);
                    m_state = OnlineState.offline;
                    return(false);
                }
                sw.Stop();
                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.Verbose, "{0}:NMT state reached in {1} ms or {2}", device.NameString, (startOnlineTimeout - remainingOnlineTimeout), sw.ElapsedMilliseconds);
                // Make sure no timer events follow after return.                   
                m_state = OnlineState.online;
                timer.Dispose();
            }
            else
            {
                // Activate process data processing assuming that the device is already in operational state.
                BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.RecoverSlave((UInt16)device.ID);
                // Without cyclic communication there is no state sequence to wait for; after
                // RecoverSlave the bus is marked online at once.
                m_state = OnlineState.online;                
            }
            return true;
        }

        /// <summary>
        /// Merges values into the pending output table entry by entry; returns false when cyclic
        /// communication is off or no table exists yet, e.g. before PdoMappingInit has run with
        /// cyclic communication on.
        /// </summary>
        public bool SetPdoValues(EcPdoOutValues values)
        {
            if(BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication)
            {
            if (m_pdoOutValues == null)
            {
                return false;
            }
            foreach (KeyValuePair<ODMultiplexer, Byte[]> kv in values.Values)
            {
                ODMultiplexer mux = kv.Key;
                byte[] val = kv.Value;                
                m_pdoOutValues.SetValue(mux, val);
            }
            return true;
            }
            return(false);
        }

        public override bool GoOffline()
        {
            // Unsubscribing first means no new Sync callbacks are delivered; UpdateNmtState then
            // runs in the goingOffline state, which sets NmtState to Undefined and logs the
            // change.
            m_state = OnlineState.goingOffline;
            BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.Sync -= new DDEISyncEventHandler(Instance_Sync);                        
            UpdateNmtState();
            m_state = OnlineState.offline;
            return true;
        }

        /// <summary>
        /// Handler for the interface's Sync event, run once per cycle while subscribed.
        /// </summary>
        void Instance_Sync()
        {
            // Skips cycles for a disposed device or before GetSlave has supplied the slave handle.
            if ((m_device.Disposed)
                || (m_ddeiSlave == null))
            {
                return;
            }
            
            UpdateNmtState();
            if(StandardOutput.VerboseMode)
            {
                DisplayPdoValues();
            }

            // Get a lock so that no other thread
            // modifies the PdoOutValue table during PDO data processing.
            lock(m_pdoSyncLock)
            {
                // Process data is skipped while the interface suspends cyclic communication, but
                // the NMT tracking above still runs every cycle.
                if(!BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.SuspendCyclicCommunication)
                {
                    ProcessData();
                }
            }            
        }

        void DisplayPdoValues()
        {
            // Throttles the verbose dump to at most one every two seconds.
            TimeSpan ts = DateTime.Now.Subtract(m_lastDisplayTime);
            if(ts.TotalSeconds < 2)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            // Bytes are written as two-digit hex, each followed by a space, so the bytes 0A and FF
            // become "0A FF ".
            foreach(byte b in m_ddeiSlave.Inputs)
            {
                sb.Append(b.ToString("X2"));
                sb.Append(' ');
            }
            StringBuilder sb2 = new StringBuilder();
            foreach (byte b in m_ddeiSlave.Outputs)
            {
                sb2.Append(b.ToString("X2"));
                sb2.Append(' ');
            }

            StandardOutput.WriteLine(LoggingLevel.Verbose, "Inputs: {0}", sb.ToString());
            StandardOutput.WriteLine(LoggingLevel.Verbose, "Outputs: {0}", sb2.ToString());
            m_lastDisplayTime = DateTime.Now;            
        }

        /// <summary>
        /// Serialises ProcessData runs started from Instance_Sync.
        /// </summary>
        private object m_pdoSyncLock = new object();


        /// <summary>
        /// Wraps the slave's input image so the context-sensitive map can read slices of it through
        /// IPdoInValues.
        /// </summary>
        private struct EcPdoInValues : IPdoInValues
        {
            public Byte[] values;

            public bool GetData(int offset, Byte[] buffer)
            {
                try
                {
                    // Copies buffer.Length bytes starting at offset; any failure, such as a range
                    // past the end or a null array, returns false instead of throwing.
                    Array.Copy(this.values, offset, buffer, 0, buffer.Length);
                    return(true);
                }
                catch
                {
                    return(false);
                }
            }            
        }

        /// <summary>
        /// One cycle of process data: input bytes are copied into device values per TxPDO entry,
        /// the context-sensitive map's active flag is set from the mapped PDO indexes, and queued
        /// output values are written into the slave's output image per RxPDO entry.
        /// </summary>
        private void ProcessData()
        {
            // Read the input PDO values from the Device && update the RxPDO values in the network representation
            Dictionary<ushort, List<PdoEntry>> rxEntries = null;
            Dictionary<ushort, List<PdoEntry>> txEntries = null;
            
            // First off the rxPDO/txPDO mapping.
            if(m_pdoMapping != null)
            {
                if(m_pdoMapping.RxPdoSyncManagerIndexes.Count > 0)
                    rxEntries = m_pdoMapping.GetMappedObjects(m_pdoMapping.RxPdoSyncManagerIndexes[0]);
                if(m_pdoMapping.TxPdoSyncManagerIndexes.Count > 0)
                    txEntries = m_pdoMapping.GetMappedObjects(m_pdoMapping.TxPdoSyncManagerIndexes[0]);
            }
            
            // Missing mappings become empty tables, so the loops and ContainsKey checks below need
            // no null checks.
            if(rxEntries == null)
            {
                rxEntries = new Dictionary<ushort,List<PdoEntry>>();
            }
            if(txEntries == null)
            {
                txEntries = new Dictionary<ushort,List<PdoEntry>>();
            }
            
            // Then update all the TxPDO values.            
            EcPdoInValues inValues = new EcPdoInValues();
            // The slave's input image is the source for both the per-entry copy and the
            // context-sensitive map update.
            inValues.values = m_ddeiSlave.Inputs;
            foreach (KeyValuePair<ushort, List<PdoEntry>> kv in txEntries)
            {
                foreach (PdoEntry pe in kv.Value)
                {
                    byte[] b = new byte[pe.LengthBytes];
                    // Bytes beyond the input image are zero-filled; an entry at offset 6 with
                    // length 4 over an 8-byte image copies bytes 6 and 7 and pads two zeros.
                    for (int i = 0; i < pe.LengthBytes; i++)
                    {
                        int index = pe.OffsetBytes + i;
                        if(inValues.values.Length > index)
                        {
                            b[i] = inValues.values[index];
                        }
                        else
                        {
                            b[i] = 0;                        
                        }
                    }
                    // we also want to check the local process data in case the map changed for this object during cyclic communication
                    m_device.UpdateValue(pe.Multiplexer, b, false, true, true); 
                }
            }
            // Translate the input PDO data
            if (ContextSensitiveMap != null)
            {
                // Bit of a stupid way to check if the CS PDO map is active
                if ((m_device.DeviceType == enumDeviceType.Drive && rxEntries.ContainsKey((ushort)0x1601) && txEntries.ContainsKey((ushort)0x1a01))
                    || ((m_device.DeviceType == enumDeviceType.Sab || m_device.DeviceType == enumDeviceType.Psm || m_device.DeviceType == enumDeviceType.Dam || m_device.DeviceType == enumDeviceType.Acm) && 
                        ((rxEntries.ContainsKey((ushort)0x1602) && txEntries.ContainsKey((ushort)0x1A02)) || 
                         (rxEntries.ContainsKey((ushort)0x1601) && txEntries.ContainsKey((ushort)0x1a01))
                        )))
                {
                    // Both the Rx and the Tx index of a pair must be mapped; drives accept only
                    // 0x1601 with 0x1a01, the other listed types also 0x1602 with 0x1A02. Only
                    // then are input values passed to the map.
                    this.ContextSensitiveMap.IsActive = true;
                    this.ContextSensitiveMap.UpdateTxPdoValues(inValues);
                }
                else // The user PDO is currently active
                {
                    // Any other mapping marks the map inactive, which in turn makes CsPdoActive
                    // false.
                    this.ContextSensitiveMap.IsActive = false;
                }       
            }         
            // Update all the RxPdo values
            if (m_pdoOutValues != null)
            {
                try
                {
                    // The table stays locked for the whole pass and is released in finally even if
                    // SetPdoOutValue throws.
                    m_pdoOutValues.Lock();
                    foreach (KeyValuePair<ODMultiplexer, Byte[]> kv in m_pdoOutValues.Values)
                    {
                        ODMultiplexer mux = kv.Key;
                        byte[] val = kv.Value;
                        // Each queued value is written at the offset of every Rx entry with the
                        // same multiplexer; values for objects outside the current mapping are not
                        // written.
                        foreach (KeyValuePair<ushort, List<PdoEntry>> rxEntry in rxEntries)
                        {
                            foreach (PdoEntry pe in rxEntry.Value)
                            {
                                if(pe.Multiplexer.Equals(mux))
                                {
                                    // Set RxPDO data to UCI
                                    int length = pe.LengthBytes;
                                    int offset = pe.OffsetBytes;
                                    BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.SetPdoOutValue((UInt16)this.DeviceId, val, offset);                                
                                }
                            }
                        }
                    }
                }
                finally
                {
                    m_pdoOutValues.Unlock();
                }
            }           
            return;  
        }

        internal override void UpdateHeartBeat(byte[] asyncData)
        {
            // Do nothing on the Ethercat.
        }

        #region IO Error Count

        public override uint IOErrorCount
        {
            get { return m_ioErrorCount; }
        }

        uint m_ioErrorCount = 0;

        public override void ResetErrorCount()
        {
            m_ioErrorCount = 0;
        }

        public override uint IOErrorCountLimit { get; set; }

        #endregion

        #region Firmware download states

        public override bool EnterFirmwareDownloadState()
        {
            // Set whatever the current state; while it lasts, UpdateNmtState reports Undefined
            // because the state is neither online nor going online.
            m_state = OnlineState.downloadingFirmware;
            return true;
        }

        public override bool ExitFirmwareDownloadState()
        {
            // Only a bus that is downloading returns to online; from any other state the call
            // leaves it unchanged and still returns true.
            if (m_state == OnlineState.downloadingFirmware)
            {
                m_state = OnlineState.online;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Register for Asynchrounous message from the specified DDI library.
        /// </summary>
        public override void RegisterForAsyncMessage(uint messageId)
        {
        }

        /// <summary>
        /// Register to receiver emergency messages.
        /// </summary>
        /// The device must be online when calling this method.
        public override void RegisterForEmergency()
        {
        }

        /// <summary>
        /// Register to receiver Heartbeat messages.
        /// </summary>
        /// The device must be online when calling this method.
        public override void RegisterForHeartBeat()
        {
        }

        /// <summary>
        /// Unregister from the receiption of Emergency messages.
        /// </summary>
        /// The device must be online when calling this method.
        public override void UnregisterEmergency()
        {
        }

        /// <summary>
        /// Unregister from the receiption of HeartBeat messages.
        /// </summary>
        /// The device must be online when calling this method.
        public override void UnregisterHeartBeat()
        {
        }
        

        #region General Static Methods

        /// <summary>
        /// Convert the NMT State type of the DDI library to the toolbox library.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static enumNMTState ConvertNmtState(Dorrevia.Toolbox.DDEI.NmtState state)
        {
            // SafeOperational maps to the toolbox's Stopped; Unreachable, Undefined, Error and any
            // other value not listed become Undefined.
            switch (state)
            {
                case Dorrevia.Toolbox.DDEI.NmtState.Initialisation:
                    return enumNMTState.Initialisation;
                case Dorrevia.Toolbox.DDEI.NmtState.PreOperational:
                    return enumNMTState.PreOperational;
                case Dorrevia.Toolbox.DDEI.NmtState.NmtCsBasicEthernet:
                    return enumNMTState.NMT_CS_BASIC_ETHERNET;
                case Dorrevia.Toolbox.DDEI.NmtState.SafeOperational:
                    return enumNMTState.Stopped;
                case Dorrevia.Toolbox.DDEI.NmtState.Operational:
                    return enumNMTState.Operational;
                default:
                    return enumNMTState.Undefined;
            }
        }        
        #endregion
    }
}
