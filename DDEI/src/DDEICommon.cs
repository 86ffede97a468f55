/*
 * Declares the abstract shapes that DDEI exposes and that workers fill in: network interfaces,
 * slaves with their object dictionary and process data, and the NMT state codes. DDEIWorker is the
 * internal contract that DDEI forwards every call to; nSOEMWorker and DummyWorker implement it.
 * The public abstract types derive from MarshalByRefObject, so they cross AppDomain boundaries by
 * reference. DDEIWorker does not, so it stays inside the domain that holds DDEI.
 */
using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.DDEI
{
    public abstract class DDEINetworkInterface : MarshalByRefObject
    {

        public abstract string Name { get; }

        public abstract string Description { get; }
    }

    /// <summary>
    /// nSOEM slave states are cast straight to this enum, so the numbers must equal the library's
    /// raw codes. A code not listed survives the cast as an unnamed value.
    /// </summary>
    public enum NmtState : int
    {
        /// <summary>
        /// Returned by GetNmtState when no slave matches, and always by DummyWorker.
        /// </summary>
        Undefined = -1,
        Unreachable = 0x0,
        Initialisation = 0x1,
        PreOperational = 0x2,
        Boot = 0x3,
        SafeOperational = 0x4,
        Operational = 0x8,
        Error = 0x10,
        /// <summary>
        /// A POWERLINK state no slave reports.
        /// </summary>
        NmtCsBasicEthernet = 0x20
    }

    public abstract class DDEISlave : MarshalByRefObject
    {
        public abstract string Name { get; }

        public abstract ushort ConfigAddress { get; }

        public abstract int SlaveIndex { get; }

        /// <summary>
        /// nSOEMSlave reads this through to the library slave on each get, so it is not a snapshot.
        /// </summary>
        public abstract NmtState NmtState { get; }
        public abstract bool NmtError { get; }

        public abstract bool SupportsCoE { get; }
        public abstract bool SupportsFoE { get; }
        public abstract bool SupportsEoE { get; }
        public abstract bool SupportsDC { get; }


        /// <summary>
        /// The protected setter lets implementations fill the dictionary once in their constructor.
        /// </summary>
        public abstract ObjectDictionaryList ObjectDictionaryList { get; protected set; }

        public abstract byte[] Inputs { get; }
        public abstract byte[] Outputs { get; }
    }

    /// <summary>
    /// Reached only through DDEI's fields. The int results are return codes that each
    /// implementation defines: -1 for failure in both, and in nSOEMWorker.Initialize, any value of
    /// zero or less.
    /// </summary>
    internal abstract class DDEIWorker
    {
        public abstract int Initialize(DDEINetworkInterface networkInterface, uint cycleTime);
        public abstract int Shutdown();
        public abstract int ReadSdo(ushort slave, ushort index, byte subindex, ref uint maxLength, out byte[] value, out uint errorCode);
        public abstract int WriteSdo(ushort slave, ushort index, byte subindex, byte[] value, out uint errorCode);
        public abstract int ReadFile(ushort slave, string filename, DDEI.DDEIFileProgress progress, out byte[] filedata);
        public abstract int WriteFile(ushort slave, string targetFilename, DDEI.DDEIFileProgress progress, byte[] filedata);

        public abstract void SetPdoOutValue(ushort slave, byte[] value, int offset);

        /// <summary>
        /// nSOEMWorker also uses this as its initialized flag: it is non-null only after a
        /// successful Initialize.
        /// </summary>
        public abstract DDEINetworkInterface NetworkInterface { get; protected set; }

        public abstract List<DDEINetworkInterface> GetAvailableNetworks();

        public abstract void UpdateAllNmtStates();
        /// <summary>
        /// nodeId here and slave in the SDO methods are both passed to the library as the slave
        /// number; GetSlave instead matches on SlaveIndex.
        /// </summary>
        public abstract void EnterNmtState(ushort nodeId, NmtState state);
        public abstract void RecoverSlave(ushort nodeId);
        public abstract NmtState GetNmtState(ushort nodeId);

        public abstract List<DDEISlave> SearchForAvailableDevices();

        public abstract bool GetSlave(ushort slaveId, out DDEISlave slave);

        public abstract bool ConfigureDc(ushort slaveId, bool act, uint cycleTime, uint cycleShift);
        public abstract bool UseDistributedClocks { get; set; }

        public abstract bool CyclicCommunication { get; set; }

        public abstract bool SuspendCyclicCommunication { get; set; }

        public abstract bool ReadObjectDictionaryList(ushort slave, out ObjectDictionaryList list);
    }
}
