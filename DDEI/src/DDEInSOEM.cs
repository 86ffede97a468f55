/*
 * Implements the abstract DDEI types over the nSOEM library singleton. Adapters and slaves are
 * wrapped, and each slave's object dictionary is copied into DDEI's own types when the wrapper is
 * built. The worker sets NetworkInterface only at the end of a successful Initialize, and that
 * value gates SDO and NMT calls until Shutdown clears it. Sync callbacks from the library are
 * passed on to DDEI.Instance.OnSync. File transfers run with a helper thread that mirrors progress
 * and cancel flags between the library and the caller's progress object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dorrevia.Toolbox.DDEI
{
    internal class nSOEMNetworkInterface : DDEINetworkInterface
    {
        /// <summary>
        /// Initialize unwraps this through SoemAdapter; an interface of any other type is rejected
        /// there.
        /// </summary>
        private EtherCatAdapter m_soemAdapter;

        internal EtherCatAdapter SoemAdapter { get { return m_soemAdapter; } }

        public nSOEMNetworkInterface(EtherCatAdapter soemAdapter)
        {
            m_soemAdapter = soemAdapter;
        }

        public override string Name
        {
            get
            {
                return m_soemAdapter.Name;
            }
        }

        public override string Description
        {
            get
            {
                return m_soemAdapter.Description;
            }
        }
    }

    /// <summary>
    /// Name, state, flags and process data read through to the library slave on each access. The
    /// object dictionary is copied once here and never refreshed.
    /// </summary>
    internal class nSOEMSlave : DDEISlave
    {
        private nSOEM.EcSlave m_slave ;


        public nSOEMSlave(nSOEM.EcSlave slave)
        {
            m_slave = slave;
            this.ObjectDictionaryList = new ObjectDictionaryList();
            // Reads slave.ObjectDictionary as ReadObjectDictionaryList does: a getter that throws or
            // returns null leaves the wrapper with an empty dictionary.
            nSOEM.ObjectDictionaryList dictionary = null;
            // Mirrors ReadObjectDictionaryList's handling, so a getter that throws or returns null
            // leaves an empty dictionary rather than failing the constructor.
            try
            {
                dictionary = slave.ObjectDictionary;
            }
            catch
            {
                dictionary = null;
            }
            foreach(nSOEM.ObjectDictionaryEntry entry in dictionary == null ? Enumerable.Empty<nSOEM.ObjectDictionaryEntry>() : dictionary.Entries)
            {
                // Library codes are cast straight into DDEI's enums, so a code with no matching
                // member is kept as an unnamed value.
                this.ObjectDictionaryList.AddEntry(
                    new ObjectDictionaryEntry()
                    {
                        DataType = (DDEIDataTypes)entry.DataType,
                        Index = entry.Index,
                        Name = entry.Name,
                        ObjectType= (DDEIObjectTypes)entry.ObjectCode,
                        SubindexCount = entry.SubindexCount
                    });
            }
        }


        public override string Name
        {
            get { return m_slave.Name; }
        }

        public override ushort ConfigAddress
        {
            get { return m_slave.ConfigAddress; }
        }

        public override NmtState NmtState
        {
            get { return (NmtState)m_slave.State; }
        }

        public override bool NmtError
        {
            get { return m_slave.NmtError; }
        }

        /// <summary>
        /// GetSlave matches on this value, not on ConfigAddress.
        /// </summary>
        public override int SlaveIndex
        {
            get { return m_slave.SlaveIndex; }
        }

        public override bool SupportsCoE
        {
            get { return m_slave.SupportsCoE; }
        }

        public override bool SupportsFoE
        {
            get { return m_slave.SupportsFoE; }
        }

        public override bool SupportsEoE
        {
            get { return m_slave.SupportsEoE; }
        }

        public override bool SupportsDC
        {
            get { return m_slave.SupportsDC; }
        }

        public override ObjectDictionaryList ObjectDictionaryList
        { get; protected set; }

        public override byte[] Inputs
        {
            get { return m_slave.Inputs; }
        }

        public override byte[] Outputs
        {
            get { return m_slave.Outputs; }
        }
    }

    internal class nSOEMWorker : DDEIWorker
    {
        /// <summary>
        /// True from the end of a successful Initialize until Shutdown.
        /// </summary>
        public bool Initialized
        {
            get { return NetworkInterface != null; }
        }

        public override bool UseDistributedClocks
        {
            get { return nSOEM.nSOEM.Instance.UseDistributedClocks; }
            set { nSOEM.nSOEM.Instance.UseDistributedClocks = value; }
        }

        /// <summary>
        /// Unlike the other flags, this is kept in the worker and is not passed to the library.
        /// Initialize reads it, so it must be set before Initialize to take effect.
        /// </summary>
        public override bool CyclicCommunication
        { get; set; }

        public override bool SuspendCyclicCommunication
        {
            get { return nSOEM.nSOEM.Instance.SuspendCyclicPdo; }
            set { nSOEM.nSOEM.Instance.SuspendCyclicPdo = value; }
        }


        public override DDEINetworkInterface NetworkInterface { get; protected set; }

         public override int Initialize(DDEINetworkInterface networkInterface, uint cycleTime)
        {
            // Rejected before the library is touched, so Initialized stays as it was.
            if (!(networkInterface is nSOEMNetworkInterface))
                return -1;

            // Cyclic mode forces distributed clocks on, whatever UseDistributedClocks was set to.
            if (CyclicCommunication)
                nSOEM.nSOEM.Instance.UseDistributedClocks = true;

            int output = nSOEM.nSOEM.Instance.Initialize((networkInterface as nSOEMNetworkInterface).SoemAdapter, cycleTime);

            bool finished = false;
            // The rest runs on a pool thread raised to highest priority while the caller spins
            // below. An exception there is turned into a return value of 0 instead of escaping.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
                try
                {
                    // A library result of zero or less skips everything, so NetworkInterface stays
                    // null and Initialized stays false.
                    if (output <= 0)
                        return;
                    // One handler, however often Initialize succeeds.
                    nSOEM.nSOEM.Instance.Sync -= Instance_Sync;
                    nSOEM.nSOEM.Instance.Sync += Instance_Sync;

                    //wait a moment
                    Thread.Sleep(500);

                    if (CyclicCommunication)
                        nSOEM.nSOEM.Instance.StartEtherCatCycle();

                    // Set last, so Initialized turns true only after the sync handler is attached
                    // and any cycle has started.
                    NetworkInterface = networkInterface;
                }
                catch
                {
                    output = 0;
                }
                finally
                {
                    finished = true;
                }
            });

            // Polls every millisecond until the pool work sets finished in its finally block.
            while (!finished)
                Thread.Sleep(1);

            return output;
        }
        
        public override int Shutdown()
        {
            // Cleared before the library shuts down, so gated calls already return their
            // not-initialized result during shutdown.
            NetworkInterface = null;
            return nSOEM.nSOEM.Instance.Shutdown();
        }

        /// <summary>
        /// Reaches the singleton through DDEI.Instance rather than a stored reference.
        /// </summary>
        void Instance_Sync()
        {
            DDEI.Instance.OnSync();
        }

        public override List<DDEINetworkInterface> GetAvailableNetworks()
        {
            // New wrappers are built on every call; they hold only the adapter.
            List<DDEINetworkInterface> output = new List<DDEINetworkInterface>();
            foreach(EtherCatAdapter adapter in nSOEM.nSOEM.Instance.GetAvailableInterfaces())
            {
                output.Add(new nSOEMNetworkInterface(adapter));
            }
            return output;
        }

        public override int ReadSdo(ushort slave, ushort index, byte subindex, ref uint maxLength, out byte[] value, out uint errorCode)
        {
            int output = 0;
            if (Initialized)
                output = nSOEM.nSOEM.Instance.ReadObject(slave, index, subindex, ref maxLength, out value, out errorCode);
            else
            {
                value = null;
                errorCode = 0xffff0000;
            }
            return output;
        }

        public override int WriteSdo(ushort slave, ushort index, byte subindex, byte[] value, out uint errorCode)
        {
            int output = 0;
            // When not initialized the result is 0 and errorCode is set to 0xffff0000, as in
            // ReadSdo.
            if (Initialized)
                output = nSOEM.nSOEM.Instance.WriteObject(slave, index, subindex, value, out errorCode);
            else
            {
                errorCode = 0xffff0000;
            }
            return output;
        }

        
        public override int ReadFile(ushort slave, string filename, DDEI.DDEIFileProgress progress, out byte[] filedata)
        {
            // 5 * 1024 * 1024 = 5,242,880 bytes. It is passed by ref, but any value the library
            // writes back is dropped. ReadFile and WriteFile do not check Initialized.
            uint maxLength = 5 * 1024 * 1024;
            // Disposing stops the helper's polling loop whether the library call returns or
            // throws.
            using (DDEIFileProgressUpdater progressUpdater = new DDEIFileProgressUpdater(progress))
            {
                // progressValue and cancelRequested are passed by ref as fields of the helper, so
                // the library and the helper's poll thread share the same storage during the call.
                return nSOEM.nSOEM.Instance.ReadFile(slave, filename, ref maxLength, 
                    ref progressUpdater.progressValue, ref progressUpdater.cancelRequested, out filedata);
            }
        }

        public override int WriteFile(ushort slave, string targetFilename, DDEI.DDEIFileProgress progress, byte[] data)
        {
            using (DDEIFileProgressUpdater progressUpdater = new DDEIFileProgressUpdater(progress))
            {
                return nSOEM.nSOEM.Instance.WriteFile(slave, targetFilename, ref progressUpdater.progressValue,
                    ref progressUpdater.cancelRequested, data);
            }
        }

        public override void UpdateAllNmtStates()
        {
            nSOEM.nSOEM.Instance.ReadAllNmtStates();
        }

        public override NmtState GetNmtState(ushort nodeId)
        {
            // No Initialized check; a null slave from the library maps to Undefined.
            nSOEM.EcSlave slave = nSOEM.nSOEM.Instance.GetSlave(nodeId);

            if(slave == null)
            {
                return NmtState.Undefined;
            }
            else
            {
                return (NmtState)slave.State;
            }
        }

        public override void EnterNmtState(ushort nodeId, NmtState state)
        {
            if(Initialized)
            {
                // Initialisation maps to Reset and Boot to bootstrap mode. Unreachable, Error,
                // Undefined and NmtCsBasicEthernet reach the default branch and change nothing.
                switch (state)
                {
                    case NmtState.PreOperational:
                        nSOEM.nSOEM.Instance.EnterPreOperational(nodeId);
                        break;
                    case NmtState.SafeOperational:
                        nSOEM.nSOEM.Instance.EnterSafeOperational(nodeId);
                        break;
                    case NmtState.Operational:
                        nSOEM.nSOEM.Instance.EnterOperational(nodeId);
                        break;
                    case NmtState.Initialisation:
                        nSOEM.nSOEM.Instance.Reset(nodeId);
                        break;
                    case NmtState.Boot:
                        nSOEM.nSOEM.Instance.EnterBootstrapMode(nodeId);
                        break;
                    default:
                        break;
                }
            }
        }

        public override void RecoverSlave(ushort nodeId)
        {
            nSOEM.nSOEM.Instance.RecoverSlave(nodeId);
        }

        public override List<DDEISlave> SearchForAvailableDevices()
        {
            // Null entries are dropped, and each remaining slave is wrapped, which copies its
            // object dictionary.
            IEnumerable<nSOEM.EcSlave> slaves= nSOEM.nSOEM.Instance.GetEtherCatSlaves();
            List<DDEISlave> output = new List<DDEISlave>();
            output.AddRange(slaves.Where(sl=>sl != null).Select(sl=>new nSOEMSlave(sl)));
            return output;
        }

        public override bool GetSlave(ushort slaveId, out DDEISlave slave)
        {
            IEnumerable<nSOEM.EcSlave> all = nSOEM.nSOEM.Instance.GetEtherCatSlaves();
            // Succeeds only when exactly one slave has the given SlaveIndex; zero or duplicate
            // matches give false and a null slave.
            IEnumerable<DDEISlave> cast = all.Where(sl => sl != null && sl.SlaveIndex == slaveId).Select(sl => new nSOEMSlave(sl));

            if (cast.Count() == 1)
            {
                slave = cast.ElementAt(0);
                return true;
            }
            slave = null;
            return false;
        }
        
        public override bool ConfigureDc(ushort slaveId, bool act, uint cycleTime, uint cycleShift)
        {
            try
            {
                // Any exception from the library becomes false; otherwise the result is true.
                nSOEM.nSOEM.Instance.ConfigureDc(slaveId, act, cycleTime, cycleShift);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh copy on every call, unlike nSOEMSlave, whose dictionary is fixed when the
        /// wrapper is built. A failing or null lookup of the slave or its dictionary gives false
        /// and a null list.
        /// </summary>
        public override bool ReadObjectDictionaryList(ushort slave, out ObjectDictionaryList list)
        {
            nSOEM.EcSlave sl = null;
            try
            {
                sl = nSOEM.nSOEM.Instance.GetSlave(slave);
            }
            catch (Exception)
            {
                sl = null;
            }
            if(sl != null)
            {
                nSOEM.ObjectDictionaryList dictionary = null;
                try
                {
                    dictionary = sl.ObjectDictionary;
                }
                catch
                {
                    dictionary = null;
                }
                if (dictionary != null)
                {
                    list = new ObjectDictionaryList();

                    foreach(nSOEM.ObjectDictionaryEntry entry in dictionary.Entries)
                    {
                        list.AddEntry(new ObjectDictionaryEntry()
                        {
                            Index = entry.Index,
                            ObjectType = (DDEIObjectTypes)entry.ObjectCode,
                            DataType = (DDEIDataTypes)entry.DataType,
                            SubindexCount = entry.SubindexCount,
                            Name = entry.Name
                            
                        });
                    }

                    return true;
                }
            }
            list = null;
            return false;
        }

        /// <summary>
        /// Exceptions from the library are swallowed, so the caller gets no sign that a write
        /// failed.
        /// </summary>
        public override void SetPdoOutValue(ushort slave, byte[] value, int offset)
        {
            try
            {
                nSOEM.nSOEM.Instance.SetPdoOutValue(slave, value, offset);
            }
            catch 
            {
            }
        }


        /// <summary>
        /// Every 2 ms the pool thread copies progressValue into the caller's progress object, and
        /// only when it has changed. On that same pass it reads cancel back into cancelRequested,
        /// so a cancel is picked up only when progress moves.
        /// </summary>
        private class DDEIFileProgressUpdater : IDisposable
        {
            private DDEI.DDEIFileProgress m_progress;
            public uint progressValue;
            private uint m_lastProgress;
            public bool cancelRequested;
            /// <summary>
            /// Shared by the poll loop and Dispose. The loop rechecks m_update inside the lock, so
            /// it never touches m_progress after Dispose has nulled it.
            /// </summary>
            private object m_syncLock = new object();

            public DDEIFileProgressUpdater(DDEI.DDEIFileProgress progressObject)
            {
                m_progress = progressObject;
                m_syncLock = new object();
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    while (m_update)
                    {
                        lock (m_syncLock)
                        {
                            if(m_update && progressValue != m_lastProgress)
                            {
                                m_progress.value = progressValue;
                                m_lastProgress = progressValue;
                                cancelRequested = m_progress.cancel;
                            }
                        }
                        Thread.Sleep(2);
                    }
                });
            }
            /// <summary>
            /// Stays true until Dispose; the poll loop exits on its next check after that.
            /// </summary>
            bool m_update = true;
            public void Dispose()
            {
                lock (m_syncLock)
                {
                    m_update = false;
                    m_progress = null;
                }
            }
        }
    }

    
}
