using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    /// <summary>
    /// Product codes of the central devices as their device info reports them.
    /// </summary>
    public enum enumCentralDeviceProductCode : uint
    {
        DAM = 0x05,
        SAB = 0x06
    }

    /// <summary>
    /// The POWERLINK network as found by the service-mode scan: the central line first, then one line
    /// behind each decentral access module with a valid firmware. The nodes keep the order in which the
    /// lines answered.
    /// </summary>
    public class EplNetworkTopology : List<EplLine>
    {
        public enum enumErrorCode
        {
            NoError = 0,
            ConnectionLost,
            SameMacAddressError,
            AssignmentFailed
        }

        private static readonly EplNetworkTopology m_instance = new EplNetworkTopology();
        private readonly object m_syncLock = new object();

        public static EplNetworkTopology instance
        {
            get { return m_instance; }
        }

        private EplNetworkTopology()
        {
        }

        /// <summary>
        /// Scans the central line and the lines behind each DAM. Nodes found before an error are kept.
        /// </summary>
        public enumErrorCode DetermineNetworkTopology(AsyncCallback statusUpdate)
        {
            lock (m_syncLock)
            {
                this.Clear();
                DeviceConnectionState state = new DeviceConnectionState() { Progress = 0, State = enumDeviceConnectionState.Running };
                float progress = 0;

                EplLine centralLine = new EplLine();
                enumErrorCode result = centralLine.CentralLineScan(statusUpdate, state, ref progress);
                this.Add(centralLine);

                if (result == enumErrorCode.NoError)
                {
                    foreach (EplNode dam in centralLine.DamWithValidFwVerList)
                    {
                        EplLine line = new EplLine(dam, (UInt16)(this.Sum(l => l.Count) + 1));
                        result = line.DecentralLineScan(statusUpdate, state, ref progress);
                        this.Add(line);
                        if (result != enumErrorCode.NoError || state.Cancel)
                        {
                            break;
                        }
                    }
                }

                state.Progress = 100;
                state.State = result == enumErrorCode.NoError ? enumDeviceConnectionState.Success : enumDeviceConnectionState.Error;
                InvokeUpdate(statusUpdate, state);
                return result;
            }
        }

        public IEnumerable<EplNode> GetListOfAllNodes()
        {
            lock (m_syncLock)
            {
                return this.SelectMany(line => line).ToList();
            }
        }

        /// <summary>
        /// The node of a device (by its node ID), or null when the last scan did not find it.
        /// </summary>
        public EplNode GetNode(Device device)
        {
            return GetListOfAllNodes().FirstOrDefault(node => node.devInfo.nodeId == device.ID);
        }

        /// <summary>
        /// The node of the last scan that is the given node (by its MAC address), which may come from an
        /// earlier scan; the node itself when the last scan did not find it.
        /// </summary>
        private EplNode Current(EplNode node)
        {
            return node == null ? null : this.SelectMany(line => line).FirstOrDefault(n => n.devInfo.macAddressString == node.devInfo.macAddressString) ?? node;
        }

        /// <summary>
        /// The lines that hang behind a node (a DAM).
        /// </summary>
        public List<EplLine> GetSubTopology(EplNode node)
        {
            lock (m_syncLock)
            {
                node = Current(node);
                return this.Where(line => line.HeadDam != null && line.HeadDam == node).ToList();
            }
        }

        /// <summary>
        /// The line a node sits on, or null when the last scan did not find it.
        /// </summary>
        public EplLine GetLine(EplNode node)
        {
            lock (m_syncLock)
            {
                node = Current(node);
                return this.FirstOrDefault(line => line.Contains(node));
            }
        }

        /// <summary>
        /// The nodes between the master and a node on the node's line, nearest first.
        /// </summary>
        public List<EplLine> GetReverseTopology(EplNode node)
        {
            lock (m_syncLock)
            {
                node = Current(node);
                EplLine line = this.FirstOrDefault(l => l.Contains(node));
                if (line == null)
                {
                    return new List<EplLine>();
                }

                List<EplNode> before = line.TakeWhile(n => n != node).Reverse().ToList();
                return new List<EplLine> { new EplLine(before, line.HeadDam) };
            }
        }

        /// <summary>
        /// The nodes after a node on the node's line, followed by the lines behind the DAMs among them.
        /// </summary>
        public List<EplLine> GetRightTopology(EplNode node)
        {
            lock (m_syncLock)
            {
                node = Current(node);
                EplLine line = this.FirstOrDefault(l => l.Contains(node));
                if (line == null)
                {
                    return new List<EplLine>();
                }

                List<EplNode> after = line.SkipWhile(n => n != node).Skip(1).ToList();
                List<EplLine> result = new List<EplLine> { new EplLine(after, line.HeadDam) };
                result.AddRange(this.Where(l => l.HeadDam != null && after.Contains(l.HeadDam)));
                return result;
            }
        }

        /// <summary>
        /// Gives all nodes of the last scan consecutive IDs from startId on, in scan order, counting up or
        /// down. startId returns the next free ID.
        /// </summary>
        public enumErrorCode AutoAssignId(AsyncCallback statusUpdate, ref byte startId, enumOrder order)
        {
            List<KeyValuePair<EplNode, byte>> pairs = new List<KeyValuePair<EplNode, byte>>();
            int id = startId;
            foreach (EplNode node in GetListOfAllNodes())
            {
                pairs.Add(new KeyValuePair<EplNode, byte>(node, (byte)id));
                id += order == enumOrder.ASCENDING ? 1 : -1;
            }
            enumErrorCode result = MultiManualAssignID(statusUpdate, pairs);
            startId = (byte)id;
            return result;
        }

        /// <summary>
        /// Gives each node its new ID: the node alone is put into service mode (by its MAC address), takes
        /// the ID sent to the broadcast address, and leaves service mode again.
        /// </summary>
        public enumErrorCode MultiManualAssignID(AsyncCallback statusUpdate, List<KeyValuePair<EplNode, byte>> newNodeIds)
        {
            DeviceConnectionState state = new DeviceConnectionState() { Progress = 0, State = enumDeviceConnectionState.Running, Operation = enumDeviceIdOperation.communication };
            InvokeUpdate(statusUpdate, state);
            TftpHelper tftpHelper = TftpHelper.TftpBroadcast;
            enumErrorCode result = enumErrorCode.NoError;
            int done = 0;
            foreach (KeyValuePair<EplNode, byte> pair in newNodeIds.ToList())
            {
                if (state.Cancel)
                {
                    break;
                }
                byte[] mac = pair.Key.devInfo.macAddress;
                tftpHelper.SetServiceMode(true, mac);
                if (tftpHelper.AssignId(pair.Value))
                {
                    state.AddSuccessfulId(pair.Value);
                }
                else
                {
                    result = enumErrorCode.AssignmentFailed;
                }
                tftpHelper.SetServiceMode(false, mac);
                done++;
                state.Progress = (int)(100f * done / Math.Max(1, newNodeIds.Count));
                InvokeUpdate(statusUpdate, state);
            }
            state.Progress = 100;
            state.State = result == enumErrorCode.NoError ? enumDeviceConnectionState.Success : enumDeviceConnectionState.Error;
            InvokeUpdate(statusUpdate, state);
            return result;
        }

        private static void InvokeUpdate(AsyncCallback statusUpdate, DeviceConnectionState state)
        {
            if (statusUpdate != null)
            {
                ThreadPool.QueueUserWorkItem((s) => statusUpdate(new DeviceConnectionStatusResult(s as DeviceConnectionState)), state);
            }
        }
    }
}
