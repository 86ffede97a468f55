/*
 * Holds an ordered list of EplNode entries for one line of devices. It is filled either from raw
 * API values or by scanning devices one at a time with TFTP broadcast service-mode commands. A
 * central scan numbers nodes from 1 and clears HeadDam, while a decentral scan needs HeadDam and
 * numbers nodes from LastIndex. Both scans share a float progress value passed by reference, raise
 * it by 1.5 per successful step and push status through thread-pool callbacks. Both stop early
 * when the bus goes offline or a SAB repeats the previous MAC address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using openPOWERLINK_V2;
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.EPL;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    /// <summary>
    /// The class is itself the node list, so Add, FindAll and Count come from List&lt;EplNode&gt;.
    /// FirstIndex and LastIndex track the absolute numbers the line covers.
    /// </summary>
    public class EplLine : List<EplNode>
    {
        #region wait times
        /// <summary>
        /// Pause in milliseconds before each device query and after the opening and closing
        /// service-mode switches.
        /// </summary>
        const int waitingTime = 100;
        #endregion
        #region properties
        public EplNode HeadDam { get; private set; }
        public UInt16 FirstIndex { get; private set; }
        public UInt16 LastIndex { get; private set; }

        /// <summary>
        /// Get list of dams in EplLine
        /// </summary>
        public List<EplNode> DamList {
            // Rebuilt on every read, so the returned list is a snapshot that does not follow later
            // changes to the line.
            get {
                return this.FindAll(
                    eplNode => eplNode.isDam
                    );
            }
        }
        /// <summary>
        /// Get list of all DAMs with valid FwVersions
        /// </summary>
        public List<EplNode> DamWithValidFwVerList {
            get {
                return DamList.FindAll(
                    eplNode => eplNode.hasValidSwVr
                    );
            }
        }
        #endregion

        #region constructors
        public EplLine() {
            this.FirstIndex = 0;
            this.LastIndex = 0;
            this.HeadDam = null;
        }
        /// <summary>
        /// Creates an empty line below HeadDam. LastIndex starts equal to FirstIndex, which is the
        /// number DecentralLineScan gives its first node.
        /// </summary>
        public EplLine(EplNode HeadDam, UInt16 FirstIndex) {
            this.FirstIndex = FirstIndex;
            this.LastIndex = FirstIndex;
            this.HeadDam = HeadDam;
        }
        /// <summary>
        /// Copies the nodes in order but leaves FirstIndex and LastIndex at zero.
        /// </summary>
        public EplLine(List<EplNode> nodeList, EplNode HeadDam = null) {
            nodeList.ForEach(delegate(EplNode node) {
                    this.Add(node);
                }
            );
            this.HeadDam = HeadDam;
        }
        #endregion
        #region functions
        /// <summary>
        /// Extracts the device infos from the uint values returned by the EPL API
        /// and adds them as nodes to this EplLine.
        /// </summary>
        /// <param name="deviceInfoList">the raw device info values</param>
        public bool ConvertToEplLine(List<uint> deviceInfoList) {
            // Starts LastIndex one below FirstIndex, so the per-entry increment gives the first
            // node FirstIndex; with FirstIndex 0 numbering starts at 1. Example: FirstIndex 5 with
            // three values gives absolute indexes 5, 6, 7 and line-relative indexes 1, 2, 3.
            LastIndex = FirstIndex == 0 ? FirstIndex : (UInt16)(FirstIndex - 1);

            UInt16 index = 0;
            // One DeviceInfo is reused across iterations, and each of its array fields gets a
            // fresh array before being filled.
            DeviceInfo dev = new DeviceInfo();
            try {
                foreach (UInt32 deviceInfo in deviceInfoList) {
                    this.LastIndex++;
                    index++;
                    /* Convert UInt32 List in byte array for DeviceInfo copy*/
                    byte[] tmp = new byte[156];
                    byte[] valueBytes = BitConverter.GetBytes(deviceInfo);
                    for (int i = 0; i < valueBytes.Length; i++) {
                        tmp[i] = valueBytes[i];
                    }
                    dev.deviceType = BitConverter.ToUInt32(tmp, 0);
                    dev.manufactDevName = new byte[40];
                    Array.Copy(tmp, 4, dev.manufactDevName, 0, 40);
                    dev.manufactHwVers = new byte[32];
                    Array.Copy(tmp, 4 + 40, dev.manufactHwVers, 0, 32);
                    dev.manufactSwVers = new byte[32];
                    Array.Copy(tmp, 4 + 40 + 32, dev.manufactSwVers, 0, 32);
                    dev.vendorId = BitConverter.ToUInt32(tmp, 108);
                    dev.productCode = BitConverter.ToUInt32(tmp, 112);
                    dev.revisionNr = BitConverter.ToUInt32(tmp, 116);
                    dev.serialNr = BitConverter.ToUInt32(tmp, 120);
                    dev.nodeId = BitConverter.ToUInt32(tmp, 124);
                    dev.hostName = new byte[20];
                    Array.Copy(tmp, 128, dev.hostName, 0, 20);
                    dev.macAddress = new byte[6];
                    Array.Copy(tmp, 128 + 20, dev.macAddress, 0, 6);

                    /* Creates EPLNode from collected data */
                    if (this.HeadDam == null)
                        this.Add(new EplNode(dev, this.LastIndex, index));
                    else
                        this.Add(new EplNode(HeadDam, dev, this.LastIndex, index));
                }

                return true;
            } catch {
                return false;
            }
        }

        public EplNetworkTopology.enumErrorCode CentralLineScan(AsyncCallback statusUpdate, DeviceConnectionState state, ref float progress) {
            state.Progress = (int)progress;
            state.Operation = enumDeviceIdOperation.CentralScanning;
            InvokeUpdate(statusUpdate, state);

            TftpHelper tftpHelper = TftpHelper.TftpBroadcast;
            // Progress advances only when a command reports success. A failed switch is not
            // treated as an error here, and scanning continues.
            if (tftpHelper.SetServiceModeDecentral(false)) {
                progress += 1.5f;
                state.Progress = (int)progress;
                InvokeUpdate(statusUpdate, state);
            }
            Thread.Sleep(waitingTime);
            if (tftpHelper.SetServiceMode(true)) {
                progress += 1.5f;
                state.Progress = (int)progress;
                InvokeUpdate(statusUpdate, state);
            }
            bool success = false;
            UInt16 absoluteIndex = 1;
            string currentMacAddress = null;

            do {
                Thread.Sleep(waitingTime);

                // Losing the bus returns ConnectionLost at once, skipping the closing
                // SetServiceModeDecentral(true). Nodes found so far stay in the list.
                if (BusManager.Instance.OnlineState != OnlineState.online)
                {
                    return EplNetworkTopology.enumErrorCode.ConnectionLost;
                }

                DeviceInfo devInfo = new DeviceInfo();
                if (tftpHelper.GetDeviceInfo(out devInfo)) {
                    progress += 1.5f;
                    state.Progress = (int)progress;
                    state.AddSuccessfulId((byte)devInfo.nodeId);
                    InvokeUpdate(statusUpdate, state);
                    success = true;
                    // Two consecutive answers carrying the same MAC from a SAB stop the scan with
                    // SameMacAddressError.
                    if (currentMacAddress == devInfo.macAddressString && //current MAC is the same as the previous MAC
                        devInfo.productCode == (uint)enumCentralDeviceProductCode.SAB) { // AND device is SAB
                        return EplNetworkTopology.enumErrorCode.SameMacAddressError;
                    }
                    currentMacAddress = devInfo.macAddressString;
                    // Nodes are numbered 1, 2, 3 in answer order. FirstIndex is forced to 1 and
                    // LastIndex grows by one per node, so on an empty line LastIndex ends equal to
                    // the node count. Progress 10.0 becomes 11.5 after the first answer and is
                    // reported as 11.
                    this.Add(new EplNode(devInfo, absoluteIndex));
                    this.FirstIndex = 1;
                    this.LastIndex = (UInt16)(this.LastIndex + 1);
                    absoluteIndex = (UInt16)(absoluteIndex + 1);
                    if (tftpHelper.SetServiceMode(false)) {
                        progress += 1.5f;
                        state.Progress = (int)progress;
                        InvokeUpdate(statusUpdate, state);
                    }
                    // Cancel is checked only after a successful answer, so the current device is
                    // still recorded. Progress is shown as 100, and the restore steps after the
                    // loop still run.
                    if (state.Cancel) {
                        state.Progress = 100;
                        InvokeUpdate(statusUpdate, state);
                        break;
                    }
                } else {
                    success = false;
                }
            } while (success);

            if (tftpHelper.SetServiceModeDecentral(true)) {
                progress += 1.5f;
                state.Progress = (int)progress;
                InvokeUpdate(statusUpdate, state);
            }
            Thread.Sleep(waitingTime);
            // A centrally scanned line has no head node.
            this.HeadDam = null;

            return EplNetworkTopology.enumErrorCode.NoError;
        }
        /// <summary>
        /// Needs HeadDam, whose MAC address is sent with the central and service-mode commands. A
        /// null HeadDam throws before any scanning.
        /// </summary>
        public EplNetworkTopology.enumErrorCode DecentralLineScan(AsyncCallback statusUpdate, DeviceConnectionState state, ref float progress) {
            state.Progress = (int)progress;
            state.Operation = enumDeviceIdOperation.DecentralScanning;
            InvokeUpdate(statusUpdate, state);

            TftpHelper tftpHelper = TftpHelper.TftpBroadcast;
            if (tftpHelper.SetServiceModeCentral(false, this.HeadDam.devInfo.macAddress)) {
                progress += 1.5f;
                state.Progress = (int)progress;
                InvokeUpdate(statusUpdate, state);
            }
            Thread.Sleep(waitingTime);
            if (tftpHelper.SetServiceMode(true, this.HeadDam.devInfo.macAddress)) {
                progress += 1.5f;
                state.Progress = (int)progress;
                InvokeUpdate(statusUpdate, state);
            }
            bool success = false;
            UInt16 lineRelativeIndex = 1;
            string currentMacAddress = null;
            do {
                Thread.Sleep(waitingTime);

                if (BusManager.Instance.OnlineState != OnlineState.online)
                {
                    return EplNetworkTopology.enumErrorCode.ConnectionLost;
                }

                DeviceInfo devInfo = new DeviceInfo();
                if (tftpHelper.GetDeviceInfo(out devInfo)) {
                    progress += 1.5f;
                    state.Progress = (int)progress;
                    state.AddSuccessfulId((byte)devInfo.nodeId);
                    InvokeUpdate(statusUpdate, state);
                    success = true;
                    if (currentMacAddress == devInfo.macAddressString &&
                        devInfo.productCode == (uint)enumCentralDeviceProductCode.SAB) {
                        return EplNetworkTopology.enumErrorCode.SameMacAddressError;
                    }
                    currentMacAddress = devInfo.macAddressString;
                    // Each node takes the current LastIndex before it is incremented. With the
                    // (HeadDam, FirstIndex) constructor and FirstIndex 6, three answers get
                    // absolute indexes 6, 7, 8 and line-relative indexes 1, 2, 3, and LastIndex
                    // ends at 9.
                    this.Add(new EplNode(this.HeadDam, devInfo, this.LastIndex, lineRelativeIndex));
                    this.LastIndex = (UInt16)(this.LastIndex + 1);
                    lineRelativeIndex = (UInt16)(lineRelativeIndex + 1);
                    // Unlike the opening command, this switch-off is sent without the head's MAC
                    // address.
                    if (tftpHelper.SetServiceMode(false)) {
                        progress += 1.5f;
                        state.Progress = (int)progress;
                        InvokeUpdate(statusUpdate, state);
                    }
                    if (state.Cancel) {
                        state.Progress = 100;
                        InvokeUpdate(statusUpdate, state);
                        break;
                    }
                } else {
                    // The failed query that ends the loop first switches decentral service mode
                    // back on; central mode is then re-enabled for the head after the loop.
                    if (tftpHelper.SetServiceModeDecentral(true)) {
                        progress += 1.5f;
                        state.Progress = (int)progress;
                        InvokeUpdate(statusUpdate, state);
                    }
                    success = false;
                }
            } while (success);
            if (tftpHelper.SetServiceModeCentral(true, this.HeadDam.devInfo.macAddress)) {
                progress += 1.5f;
                state.Progress = (int)progress;
                InvokeUpdate(statusUpdate, state);
            }
            Thread.Sleep(waitingTime);
            return EplNetworkTopology.enumErrorCode.NoError;
        }
        /// <summary>
        /// Queues the callback on the thread pool so scanning is not blocked. The same state object
        /// is passed and keeps changing, so a callback may see later progress values than those
        /// current when it was queued.
        /// </summary>
        protected static void InvokeUpdate(AsyncCallback statusUpdate, DeviceConnectionState state) {
            ThreadPool.QueueUserWorkItem((s) => statusUpdate(new DeviceConnectionStatusResult(s as DeviceConnectionState)), state);
        }
        #endregion
    }
}
