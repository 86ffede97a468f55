/*
 * Listens for the CAN frames of one CANopen device and copies their contents into the device's
 * object dictionary. The constructor subscribes to the COB-ID entries (subindex 1) of the TPDO
 * communication parameters the device holds. When a device read updates one, OnValueUpdated
 * rebuilds that PDO's description on a worker thread with GetPdoInfo and registers its COB-ID with
 * the bus worker. OnAsyncMsgReceived then unpacks each received PDO into the mapped entries, or
 * passes heartbeat and emergency frames to the device. m_validPDOs is shared by these paths under
 * m_syncLock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using CANopen;

using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic
{
    class TxPdoHandler : IAsyncMsgReceivedEventListener, IOdeValueChangedEventListener
    {

        /// <summary>
        /// Bounds both the constructor's subscriptions (0x1800 to 0x1803) and the index check in
        /// OnValueUpdated.
        /// </summary>
        private readonly byte m_supportedTPDOs = 4; // TPDO 1-4 are supported.
        
        /// <summary>
        /// Subscribes only to COB-ID entries the device's dictionary already holds; no PDO is
        /// registered with the bus here, that happens once a device read of such an entry reaches
        /// OnValueUpdated.
        /// </summary>
        internal TxPdoHandler(Device device)
        {
            m_device = device;
            m_validPDOs = new Dictionary<uint, PDOInfo>();
            m_subscribedObjectsOnDevice = new HashSet<ODMultiplexer>();
            for (int i = 0; i < m_supportedTPDOs; i++)
            {
                ODMultiplexer odm = new ODMultiplexer((ushort)(0x1800 + i), 1);
                ODEBasic ode;
                if (m_device.TryGetParameter(odm, out ode))
                {
                    m_device.AddEventListener(odm, this);
                }
            }
        }

        /// <summary>
        /// Stores the description keyed by its COB-ID and subscribes to that ID on the bus worker;
        /// a null description, as GetPdoInfo returns for a rejected PDO, gives false. If the COB-ID
        /// is already stored, the older description is kept, though the listener is added again.
        /// </summary>
        private bool RegisterForPdo(PDOInfo pdoInfo)
        {
            if (pdoInfo == null)
            {
                return false;
            }

            lock (m_syncLock)
            {
                if (!m_validPDOs.ContainsKey(pdoInfo.CobId))
                {
                    m_validPDOs.Add(pdoInfo.CobId, pdoInfo);
                }
                BusManager.CanBusManagerWorker.Instance.CanOpenAsync.AddEventListener(pdoInfo.CobId, this);
                return true;
            }
        }
        /// <summary>
        /// Reverses RegisterForPdo: the bus listener is removed before the dictionary entry, and a
        /// null description gives false.
        /// </summary>
        private bool UnregisterFromPdo(PDOInfo pdoInfo)
        {
            if (pdoInfo == null)
            {
                return false;
            }

            lock (m_syncLock)
            {
                BusManager.CanBusManagerWorker.Instance.CanOpenAsync.RemoveEventListener(pdoInfo.CobId, this);
                if (m_validPDOs.ContainsKey(pdoInfo.CobId))
                {
                    m_validPDOs.Remove(pdoInfo.CobId);
                }

                return true;
            }
        }

        /// <summary>
        /// Unregister all configured TPDOs.
        /// </summary>
        internal void Close()
        {
            lock (m_syncLock)
            {
                // Heartbeat and emergency listeners are left alone here; they have their own
                // Unregister methods.
                foreach (uint key in m_validPDOs.Keys)
                {
                    BusManager.CanBusManagerWorker.Instance.CanOpenAsync.RemoveEventListener(key, this);
                }
                m_validPDOs.Clear();
            }
        }

        ~TxPdoHandler()
        {
        }

        /// <summary>
        /// Builds the description of the TPDO whose communication parameter is at the given index,
        /// or returns null when the entry is missing, the COB-ID read fails or the COB-ID is
        /// rejected. The mapping parameter at index + 0x200 supplies one MappedObject per mapped
        /// entry in subindex order, which is the order OnAsyncMsgReceived unpacks the frame in.
        /// </summary>
        private PDOInfo GetPdoInfo(ushort communicationIndex)
        {
            PDOInfo retInfo = new PDOInfo(communicationIndex);
            // Check if parameter exist
            if (!m_device.ContainsEntry(new ODMultiplexer(retInfo.CommunicationIndex)))
            {
                return null;
            }
            UInt32 dwResult;
            ODMultiplexer odm = new ODMultiplexer(retInfo.CommunicationIndex, 1);
            ODEBasic odParamCOB;
            m_device.TryGetParameter(odm, out odParamCOB);
            UInt32 communicationObject = 0;
            // A cached valid value avoids a bus round trip; otherwise ReadSync is used, and its
            // nonzero return means the read failed.
            if (odParamCOB.IsValid)
            {
                dwResult = (odParamCOB as ObjectDictionaryEntry<UInt32>).Value;
            }
            else
            {
                communicationObject = m_device.ReadSync(odm, out dwResult);
            }

            if (communicationObject != 0)
            {
                return null;
            }

            // Check valid bit (bit 31)
            if (dwResult > 0xC0000000)
            {
                return null;
            }

            // Check COB-ID
            if (dwResult == 0)
            {
                return null;
            }
            // Keeps the 11-bit identifier: 0x40000181 & 0x7FF gives 0x181, which is the key
            // incoming frames are matched against.
            retInfo.CobId = dwResult & 0x7FF;

            byte subIndexCount;
            //Read number of mapping objects (subindex 0 in mapping parameter)
            communicationObject = m_device.ReadSync(new ODMultiplexer(retInfo.MappingIndex, 0), out subIndexCount);

            //Read all the mapping objects
            uint mappedValue;
            for (byte i = 1; i <= subIndexCount; i++) // Start at index 1, because "subindex 0" contains the number of mapped objects
            {
                communicationObject = m_device.ReadSync(new ODMultiplexer(retInfo.MappingIndex, i),out mappedValue);
                // Entries keep subindex order, which is the byte order of the objects within the
                // frame.
                retInfo.MappedObjects.Add(new MappedObject(mappedValue));
            }
            return retInfo;
        }

        /// <summary>
        /// Reads the emergency COB-ID from the device synchronously and keeps it in m_emcyCobId,
        /// which OnAsyncMsgReceived matches against and UnregisterEmergency removes, so this must
        /// run before either relies on it.
        /// </summary>
        public void RegisterForEmergency()
        {
            StandardOutput.WriteLine(LoggingLevel.MediumLevel, "{0} [ID={1}] Reading emergency COB-ID...", m_device.DeviceType, m_device.ID);
            m_device.ReadSync(m_device.EmcyCobIdAddress, out m_emcyCobId);
            BusManager.CanBusManagerWorker.Instance.CanOpenAsync.AddEventListener(m_emcyCobId, this);
            StandardOutput.WriteLine(LoggingLevel.MediumLevel, "{0} [ID={1}] registered {2}", m_device.DeviceType, m_device.ID, m_emcyCobId.ToString("X"));
        }

        /// <summary>
        /// The heartbeat ID is taken from the device property on each call rather than stored.
        /// </summary>
        public void RegisterForHeartBeat()
        {
            BusManager.CanBusManagerWorker.Instance.CanOpenAsync.AddEventListener(m_device.HeartBeatMsgId, this);
            StandardOutput.WriteLine(LoggingLevel.MediumLevel, "{0} [ID={1}] registered {2}", m_device.DeviceType, m_device.ID, m_device.HeartBeatMsgId.ToString("X"));
        }

        /// <summary>
        /// Uses the COB-ID stored by RegisterForEmergency, not a fresh read.
        /// </summary>
        public void UnregisterEmergency()
        {
            BusManager.CanBusManagerWorker.Instance.CanOpenAsync.RemoveEventListener(m_emcyCobId, this);
            StandardOutput.WriteLine(LoggingLevel.MediumLevel, "{0} [ID={1}] unregistered {2}", m_device.DeviceType, m_device.ID, m_emcyCobId.ToString("X"));
        }

        public void UnregisterHeartBeat()
        {
            BusManager.CanBusManagerWorker.Instance.CanOpenAsync.RemoveEventListener(m_device.HeartBeatMsgId, this);
            StandardOutput.WriteLine(LoggingLevel.MediumLevel, "{0} [ID={1}] unregistered {2}", m_device.DeviceType, m_device.ID, m_device.HeartBeatMsgId.ToString("X"));
        }

        /// <summary>
        /// Runs as the bus worker's callback for any subscribed COB-ID and dispatches by ID: a
        /// known TPDO is unpacked into its mapped entries, otherwise the frame is checked against
        /// the heartbeat and emergency IDs.
        /// </summary>
        public void OnAsyncMsgReceived(object sender, AsyncMsgReceivedEventArgs e)
        {
            lock (m_syncLock)
            {
                // Frames are dropped while the device is disposed or in any state other than
                // online or firmware download.
                if (m_device.Disposed || (m_device.State != OnlineState.online && m_device.State != OnlineState.downloadingFirmware))
                {
                    return;
                }

                if (m_validPDOs.ContainsKey(e.ReceivedMsg.ID))
                {
                    PDOInfo info = m_validPDOs[e.ReceivedMsg.ID];
                    // relPos is the byte offset of the current object within the frame data.
                    int relPos = 0;
                    foreach (MappedObject mappedObject in info.MappedObjects)
                    {
                        UInt64 outVal = 0;
                        // Assembles the object little-endian: for bytes 0x34 0x12 at relPos 0 with
                        // length 2, m=2 gives 0x12 and m=1 gives 0x1234.
                        for (int m = mappedObject.ObjectLength; m > 0 ; m--)
                        {
                            outVal = outVal << 8 | (e.ReceivedMsg.Data[relPos + m - 1]);
                        }
                        // The offset advances before the dictionary lookup, so unknown or skipped
                        // entries still keep later objects aligned.
                        relPos = relPos + mappedObject.ObjectLength;

                        ushort MappedIndex = mappedObject.MappedIndex;
                        byte MappedSubindex = mappedObject.MappedSubindex;
                        ODMultiplexer parameterId = new ODMultiplexer(MappedIndex, MappedSubindex);
                        ODEBasic _OdeBasic;
                        if (m_device.TryGetParameter(parameterId, out _OdeBasic))
                        {
                            Type dataType = _OdeBasic.ValueType; //Get the parameter type that need to be updated
                            #region Ugly but neccessary
                            // Casts truncate to the parameter's type with no sign extension from
                            // the mapped length: bytes 0xFF 0xFF give 65535 in an Int32 entry but
                            // -1 in an Int16 entry. A Single takes the low 32 bits as its IEEE bit
                            // pattern, byte-array entries are skipped, and any other type throws.
                            if (dataType == typeof(Int32))
                                m_device.UpdateValue(parameterId, (Int32)outVal, false, true, true);
                            else if (dataType == typeof(UInt32))
                                m_device.UpdateValue(parameterId, (UInt32)outVal, false, true, true);
                            else if (dataType == typeof(UInt16))
                                m_device.UpdateValue(parameterId, (UInt16)outVal, false, true, true);
                            else if (dataType == typeof(Byte))
                                m_device.UpdateValue(parameterId, (Byte)outVal, false, true, true);
                            else if (dataType == typeof(Int16))
                                m_device.UpdateValue(parameterId, (Int16)outVal, false, true, true);
                            else if (dataType == typeof(Single))
                                m_device.UpdateValue(parameterId, BitConverter.ToSingle(BitConverter.GetBytes((UInt32)outVal), 0), false, true, true);
                            else if (dataType == typeof(UInt64))
                                m_device.UpdateValue(parameterId, (UInt64)outVal, false, true, true);
                            else if (dataType == typeof(Byte[]))
                                continue;
                            else
                                throw new Exception("only primitive types are expected here");
                            #endregion
                        }
                    }
                    // A PDO frame is never also treated as heartbeat or emergency.
                    return;
                }
                // The NMT state is captured before the heartbeat is applied and handed to
                // CheckNmtState afterwards.
                var state = m_device.NmtState;

                // Hearbeat
                if (e.ReceivedMsg.ID == m_device.HeartBeatMsgId)
                {
                    (m_device.Bus as DeviceBus).UpdateHeartBeat(e.ReceivedMsg.Data);
                }// Emergency
                else if (e.ReceivedMsg.ID == m_emcyCobId)
                {
                    // The emergency code is the first two data bytes, decoded by BitConverter in
                    // machine byte order.
                    uint emcyCode = System.BitConverter.ToUInt16(e.ReceivedMsg.Data, 0);
                    m_device.ReceiveEmergency(emcyCode);
                }
                m_device.CheckNmtState(state, false);
            }
        }
        /// <summary>
        /// Reacts only to values read from the device; the rebuild runs on a new thread so
        /// GetPdoInfo's synchronous reads do not block the caller, and it takes m_syncLock to stay
        /// apart from OnAsyncMsgReceived.
        /// </summary>
        public void OnValueUpdated<T> (object sender, ODEventArgs<T> e)
        {
            if (!e.IsDeviceRead)
            {
                return;
            }
            // Accepts indices 0x1800 through 0x1804 inclusive; anything else is logged as an
            // error.
            if (e.Multiplexer.Index >= 0x1800 && e.Multiplexer.Index <= 0x1800 + m_supportedTPDOs)
            {
                ThreadStart start = delegate
                {
                    lock (m_syncLock)
                    {
                        ODEBasic parameter;
                        m_device.TryGetParameter(e.Multiplexer, out parameter);

                        if (!parameter.IsValid)
                        {
                            return;
                        }

                        // BitArray numbers bits from the first byte's lowest bit, so with
                        // little-endian BitConverter output the last element is bit 31.
                        byte[] bytes = BitConverter.GetBytes((e as ODEventArgs<uint>).Value);
                        BitArray bits = new BitArray(bytes);
                        bool[] data = new bool[bits.Count];
                        bits.CopyTo(data, 0);
                        bool valid = data[data.Length - 1];

                        PDOInfo currPdoInfo = null;
                        try
                        {
                            // First throws when no stored PDO uses this index; the empty catch
                            // leaves currPdoInfo null.
                            currPdoInfo = m_validPDOs.Values.First(info => info.CommunicationIndex == e.Multiplexer.Index);
                        }
                        catch { }

                        // Bit 31 set: the old registration is dropped and nothing replaces it. Bit
                        // 31 clear: the description is rebuilt from the device and registered
                        // again, so a changed COB-ID or mapping takes effect.
                        if (valid)
                        {
                            if (currPdoInfo != null)
                            {
                                UnregisterFromPdo(currPdoInfo);
                            }
                        }
                        else
                        {
                            if (currPdoInfo != null)
                            {
                                UnregisterFromPdo(currPdoInfo);
                            }
                            // RegisterForPdo takes m_syncLock again, which works because C# locks
                            // are reentrant on the same thread; a null result from GetPdoInfo
                            // leaves the PDO unregistered.
                            RegisterForPdo(GetPdoInfo(e.Multiplexer.Index));
                        }
                    }
                };
                new Thread(start).Start();
                return;
            }
            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Unsupported TPDO index: {0}", e.Multiplexer.Index);
        }

        private Device m_device;

        /// <summary>
        /// Maps the 11-bit COB-ID of each registered TPDO to its description; read by
        /// OnAsyncMsgReceived and changed by OnValueUpdated and Close.
        /// </summary>
        private Dictionary<uint, PDOInfo> m_validPDOs;

        private HashSet<ODMultiplexer> m_subscribedObjectsOnDevice;


        /// <summary>
        /// Describes one TPDO: its communication index, the COB-ID read from it and the mapped
        /// objects in frame order.
        /// </summary>
        private class PDOInfo
        {
            public ushort CommunicationIndex
            {
                get { return m_communicationIndex; }
            }

            public ushort MappingIndex
            {
                // The mapping parameter sits 0x200 above the communication parameter: 0x1801 gives
                // 0x1A01.
                get { return (ushort)((CommunicationIndex) + 0x200); }
            }

            public uint CobId
            {
                get { return m_cobId; }
                set { m_cobId = value; }
            }

            public List<MappedObject> MappedObjects
            {
                get { return m_mappedObjects; }
                set { m_mappedObjects = value; }
            }

            public PDOInfo(ushort indexOfPdoCommInfo)
            {
                m_communicationIndex = indexOfPdoCommInfo;
                m_mappedObjects = new List<MappedObject>();
            }
            private ushort m_communicationIndex;

            private uint m_cobId;

            private List<MappedObject> m_mappedObjects;
        }

        /// <summary>
        /// Decodes one 32-bit mapping entry: bits 31-16 are the index, 15-8 the subindex, 7-0 the
        /// length in bits.
        /// </summary>
        private class MappedObject
        {
            public ushort MappedIndex
            {
                get { return m_mappedIndex; }
            }

            public byte MappedSubindex
            {
                get { return m_mappedSubindex; }
            }

            public byte ObjectLength
            {
                get { return m_objectLength; }
            }

            public MappedObject(uint mappingInfo)
            {
                m_mappedIndex =    (ushort)(((mappingInfo)  & 0xFFFF0000) >> 16);
                m_mappedSubindex = (byte)  (((mappingInfo)  & 0x0000FF00) >> 8);
                // Integer division turns bits into bytes: 0x60410010 gives index 0x6041, subindex
                // 0 and 16 bits, so 2 bytes; a 1-bit entry gives 0 and takes no frame bytes.
                m_objectLength =   (byte)  ((mappingInfo   & 0x000000FF) / 8);
            }

            private ushort m_mappedIndex;

            private byte m_mappedSubindex;

            private byte m_objectLength; // [bytes]
        }

        /*
         * Used to synchronize handling in this class. Called either when...
         * 
         * 1. An entry on this device is updated
         *  or
         * 2. OnAsyncMsgReceived is called
         */
        private object m_syncLock = new object();
        /// <summary>
        /// Set by RegisterForEmergency; 0 until then.
        /// </summary>
        private uint m_emcyCobId;
    }
}
