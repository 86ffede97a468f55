/*
 * Gives one shared entry point to the fieldbus. It is created on the first read of Instance with a
 * worker picked once: an nSOEMWorker, or a DummyWorker if building that throws. Every public
 * member except Sync forwards straight to that worker, so results and return codes come from the
 * worker alone. The worker's sync callback calls OnSync, which raises Sync for all subscribers.
 * The types derive from MarshalByRefObject, so callers in another AppDomain use them through
 * proxies.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;


namespace Dorrevia.Toolbox.DDEI
{
    public delegate void DDEISyncEventHandler();

    public class DDEI : MarshalByRefObject
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so a fallback to DummyWorker lasts for
        /// the life of the AppDomain.
        /// </summary>
        private DDEIWorker m_worker;
        public event DDEISyncEventHandler Sync;

        /// <summary>
        /// Private, so the only instance is the one NestedSingleton builds.
        /// </summary>
        private DDEI(DDEIWorker worker) 
        {
            m_worker = worker;
        }

        public static DDEI Instance
        {
            get
            {
                return NestedSingleton.instance;
            }
        }

        private class NestedSingleton
        {
            /// <summary>
            /// Any exception while building nSOEMWorker is caught, and the DummyWorker put in its
            /// place reports failure from every call.
            /// </summary>
            private static DDEIWorker GetWorker()
            {
                try
                {
                    return new nSOEMWorker();
                }
                catch
                {
                    return new DummyWorker();
                }
            }

            /// <summary>
            /// An explicit static constructor, even an empty one, keeps the type from being marked
            /// beforefieldinit. The instance field is then set on first access to NestedSingleton,
            /// which is the first read of Instance.
            /// </summary>
            static NestedSingleton()
            {
            }

            private NestedSingleton()
            {
            }

            /// <summary>
            /// The CLR runs the type initializer once under its own lock, so threads racing on
            /// Instance all get the same object.
            /// </summary>
            internal static readonly DDEI instance = new DDEI(GetWorker());
        }


        /// <summary>
        /// Handed to ReadFile and WriteFile. The worker's progress helper writes value from a pool
        /// thread and reads cancel back from it.
        /// </summary>
        public class DDEIFileProgress : MarshalByRefObject
        {
            public uint value { get; set; }
            public bool cancel { get; set; }
            /// <summary>
            /// Returning null gives the remoting object no lease, so a remote holder's proxy stays
            /// valid however long a transfer runs.
            /// </summary>
            [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }

        public DDEINetworkInterface NetworkInterface
        {
            get { return m_worker.NetworkInterface; }
        }

        public bool UseDistributedClocks
        {
            get { return m_worker.UseDistributedClocks; }
            set { m_worker.UseDistributedClocks = value; }
        }

        public bool CyclicCommunication
        {
            get { return m_worker.CyclicCommunication; }
            set { m_worker.CyclicCommunication = value; }
        }

        public bool SuspendCyclicCommunication
        {
            get { return m_worker.SuspendCyclicCommunication; }
            set { m_worker.SuspendCyclicCommunication = value; }
        }

        /// <summary>
        /// nSOEMWorker returns -1 for an interface it did not create and treats values of zero or
        /// less from the library as failure. DummyWorker always returns -1.
        /// </summary>
        public int Initialize(DDEINetworkInterface networkInterface, uint cycleTime)
        {

            return m_worker.Initialize(networkInterface, cycleTime);
        }

        public int Shutdown()
        {
            return m_worker.Shutdown();
        }

        public List<DDEINetworkInterface> GetAvailableNetworks()
        {
            return m_worker.GetAvailableNetworks();
        }

        public List<DDEISlave> SearchForAvailableDevices()
        {
            return m_worker.SearchForAvailableDevices();
        }

        public bool GetSlave(ushort slaveId, out DDEISlave slave)
        {
            return m_worker.GetSlave(slaveId, out slave);
        }

        /// <summary>
        /// maxLength is passed by ref to the worker. The DummyWorker leaves it unchanged.
        /// </summary>
        public int ReadSdo(ushort slave, ushort index, byte subindex, ref uint maxLength, out byte[] value, out uint errorCode)
        {
            return m_worker.ReadSdo(slave, index, subindex, ref maxLength, out value, out errorCode);
        }

        public int WriteSdo(ushort slave, ushort index, byte subindex, byte[] value, out uint errorCode)
        {
            return m_worker.WriteSdo(slave, index, subindex, value, out errorCode);
        }

        public int ReadFile(ushort slave, string filename, DDEIFileProgress progress, out byte[] filedata)
        {
            return m_worker.ReadFile(slave, filename, progress, out filedata);
        }

        public int WriteFile(ushort slave, string targetFilename, DDEIFileProgress progress, byte[] filedata)
        {
            return m_worker.WriteFile(slave, targetFilename, progress, filedata);
        }

        public void UpdateAllNmtStates()
        {
            m_worker.UpdateAllNmtStates();
        }

        public NmtState GetNmtState(ushort slave)
        {
            return m_worker.GetNmtState(slave);
        }
        
        public void EnterNmtState(ushort slave, NmtState state)
        {
            m_worker.EnterNmtState(slave,state);
        }

        public void RecoverSlave(ushort slave)
        {
            m_worker.RecoverSlave(slave);
        }

        public bool ReadObjectDictionaryList(ushort slave, out ObjectDictionaryList list)
        {
            return m_worker.ReadObjectDictionaryList(slave, out list);
        }

        public void SetPdoOutValue(ushort slave, byte[] value, int offset)
        {
            m_worker.SetPdoOutValue(slave, value, offset);
        }

        public bool ConfigureDc(ushort slaveId, bool act, uint cycleTime, uint cycleShift)
        {
            return m_worker.ConfigureDc(slaveId, act, cycleTime, cycleShift);
        }

        /// <summary>
        /// Copying Sync into a local keeps the list fixed if another thread unsubscribes between
        /// the null check and the loop.
        /// </summary>
        internal void OnSync()
        {
            DDEISyncEventHandler handlers = Sync;
            if (handlers != null)
            {
                // GetInvocationList returns an array copy, so removing a handler from Sync inside
                // the loop does not disturb the iteration.
                foreach (DDEISyncEventHandler handler in handlers.GetInvocationList())
                {
                    try
                    {
                        // A subscriber whose AppDomain has been unloaded throws here. The exception is
                        // swallowed so the sync thread keeps running, that handler is unsubscribed,
                        // and the other handlers in the invocation list still run.
                        handler.Invoke();
                    }
                    catch (AppDomainUnloadedException)
                    {
                        Sync -= handler;
                    }
                }
            }
        }
    }
}
