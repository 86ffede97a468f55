/*
 * Stands in for nSOEMWorker when that cannot be built. Every method reports failure or does
 * nothing, and it leaves out parameters set to defined values. Initialize, Shutdown, both SDO
 * calls and both file calls return -1. Flags read false, lists are empty, and lookups give null,
 * false or Undefined.
 */
using System.Collections.Generic;

namespace Dorrevia.Toolbox.DDEI
{
    internal class DummyWorker : DDEIWorker
    {
        
        /// <summary>
        /// Always null, and the setter discards its value, so nothing ever looks initialized.
        /// </summary>
        public override DDEINetworkInterface NetworkInterface
        {
            get
            {
                return null;
            }
            protected set
            {
            }
        }

        /// <summary>
        /// The setter drops the value, so a caller reading UseDistributedClocks back always sees
        /// false.
        /// </summary>
        public override bool UseDistributedClocks
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override bool CyclicCommunication
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        public override bool SuspendCyclicCommunication
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override int Initialize(DDEINetworkInterface networkInterface, uint cycleTime)
        {
            return -1;
        }

        public override int Shutdown()
        {
            return -1;
        }


        /// <summary>
        /// Unlike nSOEMWorker's not-initialized path, which gives 0, null and 0xffff0000, this
        /// gives -1, an empty array and errorCode 1. A caller checking only the return code sees
        /// different results from the two.
        /// </summary>
        public override int ReadSdo(ushort slave, ushort index, byte subindex, ref uint maxLength, out byte[] value, out uint errorCode)
        {
            value = new byte[0];
            errorCode = 0x00000001;
            return -1;
        }

        public override int WriteSdo(ushort slave, ushort index, byte subindex, byte[] value, out uint errorCode)
        {
            // Returns -1 with errorCode 1, where nSOEMWorker uninitialized returns 0.
            errorCode = 0x00000001;
            return -1;
        }

        public override int ReadFile(ushort slave, string filename, DDEI.DDEIFileProgress progress, out byte[] filedata)
        {
            // An empty array rather than null; the progress object is never touched.
            filedata = new byte[0];
            return -1;
        }
        public override int WriteFile(ushort slave, string targetFilename, DDEI.DDEIFileProgress progress, byte[] data)
        {
            return -1;
        }

        /// <summary>
        /// The output bytes are discarded without error.
        /// </summary>
        public override void SetPdoOutValue(ushort slave, byte[] value, int offset)
        {
        }


        public override List<DDEINetworkInterface> GetAvailableNetworks()
        {
            // Returns an empty list, so a caller has no interface to pass to Initialize, which
            // returns -1 regardless.
            return new List<DDEINetworkInterface>();
        }

        public override void EnterNmtState(ushort nodeId, NmtState state)
        {
        }

        public override void RecoverSlave(ushort nodeId)
        {
        }

        public override void UpdateAllNmtStates()
        {
        }

        public override NmtState GetNmtState(ushort nodeId)
        {
            // Same value nSOEMWorker gives when no slave matches.
            return NmtState.Undefined;
        }

        public override List<DDEISlave> SearchForAvailableDevices()
        {
            return new List<DDEISlave>();
        }

        public override bool GetSlave(ushort slaveId, out DDEISlave slave)
        {
            // Matches nSOEMWorker's result when no single slave has the index.
            slave = null;
            return false;
        }



        public override bool ConfigureDc(ushort slaveId, bool act, uint cycleTime, uint cycleShift)
        {
            return false;
        }

        public override bool ReadObjectDictionaryList(ushort slave, out ObjectDictionaryList list)
        {
            // Matches nSOEMWorker's result when the slave or its dictionary cannot be read.
            list = null;
            return false;
        }
    }
}
