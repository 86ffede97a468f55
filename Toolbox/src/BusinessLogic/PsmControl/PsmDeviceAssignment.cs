/*
 * Runs node id assignment on the EPL lines of a PSM device by reading and writing entries under
 * object index 0x400B. A run first writes its parameters (line, position, node id, order) into
 * their subindexes and then writes a command to subindex 8. It then polls the state at subindex 1
 * roughly once a second until the state leaves the in-progress value, and finally reads the error
 * code and device counter. State changes the device reports for subindex 1 are passed on through
 * IdAssignmentStateChanged; the listener is registered in the constructor and removed by Dispose.
 * The class can also remove devices from the DeviceManager list.
 */
using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    public class PsmDeviceAssignment : IOdeValueChangedEventListener, IDisposable
    {
        /// <summary>
        /// Written as a number to subindex 8. The members count up from 0, so AutoAssignLine is 1,
        /// ManuAssignDev is 2 and TestPort is 4.
        /// </summary>
        private enum EplIdAssignmentCommand : uint
        {
            NoCommand = 0, AutoAssignLine, ManuAssignDev, AbortReq, TestPort
        }

        /// <summary>
        /// Occurs when the state of the EPL Id Assignment changes.
        /// </summary>
        public event IdAssignmentStateChangedDelegate IdAssignmentStateChanged;

        /// <summary>
        /// Delegate for callbacks registered using event IdAssignmentStateChanged.
        /// </summary>
        /// <param name="state">The new state of the EPL Id Assignment.</param>
        public delegate void IdAssignmentStateChangedDelegate(object sender, PsmDeviceAssignmentState state);

        /// <summary>
        /// All entries below share this object index and differ only in their subindex.
        /// </summary>
        private const ushort EplIdAssignmentIndex = 0x400B;
        private static ODMultiplexer EplIdAssignmentStateMux = new ODMultiplexer(EplIdAssignmentIndex, 1);
        private static ODMultiplexer EplIdAssignmentLineNumMux = new ODMultiplexer(EplIdAssignmentIndex, 2);
        private static ODMultiplexer EplIdAssignmentNodeIdMux = new ODMultiplexer(EplIdAssignmentIndex, 3);
        private static ODMultiplexer EplIdAssignmentPosIndexMux = new ODMultiplexer(EplIdAssignmentIndex, 4);
        private static ODMultiplexer EplIdAssignmentErrorMux = new ODMultiplexer(EplIdAssignmentIndex, 5);
        private static ODMultiplexer EplIdAssignmentDevCounterMux = new ODMultiplexer(EplIdAssignmentIndex, 6);
        private static ODMultiplexer EplIdAssignmentCommandMux = new ODMultiplexer(EplIdAssignmentIndex, 8);
        private static ODMultiplexer EplIdAssignmentOrderMux = new ODMultiplexer(EplIdAssignmentIndex, 9);

        /// <summary>
        /// Stores the device that the assignment targets.
        /// </summary>
        private readonly PsmDevice m_device;

        /// <summary>
        /// Current state of the Id assignment process
        /// </summary>
        public PsmDeviceAssignmentState EplIdAssignmentState
        {
            // Makes up to five synchronous reads and stops at the first one that returns 0.
            // Because readResult starts non-zero, at least one read always happens. The
            // short-circuit skips the increment once a read succeeds. The result is whatever the
            // last read placed in newState, cast to the state enum, even when every attempt
            // failed.
            get
            {
                ushort readRetries = 5;  // Try five times
                ushort readAttempts = 0; // Couter for performed attempts
                uint readResult = unchecked((uint)-1);
                uint newState = 10; // Set to some undefined state

                // Perform read operation with potentially multiple tries
                while (readResult != 0 && readAttempts++ < readRetries)
                {
                    readResult = m_device.ReadSync<uint>(EplIdAssignmentStateMux, 60000, out newState, 100);
                }

                return (PsmDeviceAssignmentState)newState;
            }
        }

        /// <summary>
        /// Read / Set EPL port assignment
        /// </summary>
        private uint EplIdAssignmentLineNum
        {
            // Returns the value ReadSync leaves in the out parameter; the read's result code does
            // not change the outcome.
            get
            {
                uint mResult = 0;
                m_device.ReadSync<uint>(EplIdAssignmentLineNumMux, out mResult);

                return mResult;
            }

            set
            {


                m_device.WriteSync<uint>(EplIdAssignmentLineNumMux, value);


            }
        }

        /// <summary>
        /// Read / Set EPL Node Id
        /// </summary>
        private uint EplIdAssignmentNodeId
        {
            get
            {
                uint mResult = 0;
                m_device.ReadSync<uint>(EplIdAssignmentNodeIdMux, out mResult);
                return mResult;
            }
            set
            {
                m_device.WriteSync<uint>(EplIdAssignmentNodeIdMux, value);
            }
        }

        /// <summary>
        /// Read / Set EPL topology order
        /// </summary>
        private ushort EplIdAssignmentOrder
        {
            // The entry is read as 32 bits and cut down to its low 16 bits.
            get
            {
                uint mResult = 0;
                m_device.ReadSync<uint>(EplIdAssignmentOrderMux, out mResult);

                return (ushort)mResult;
            }
            set
            {
                // The write happens only when the device exposes subindex 9. Otherwise the order
                // stays as the device has it, and no error is raised.
                if (SupportsAssignmentDirection())
                {
                    m_device.WriteSync<uint>(EplIdAssignmentOrderMux, value);
                }
            }
        }

        /// <summary>
        /// Read/Set position index of device in topology.
        /// </summary>
        private uint EplIdAssignmentPosIndex
        {
            get
            {
                uint mResult = 0;
                m_device.ReadSync<uint>(EplIdAssignmentPosIndexMux, out mResult);

                return mResult;
            }
            set
            {
                m_device.WriteSync<uint>(EplIdAssignmentPosIndexMux, value);

            }
        }

        /// <summary>
        /// Read EPL Id assignment error
        /// </summary>
        private PsmDeviceAssignmentErrorCode EplIdAssignmentErrorCode
        {
            // Any non-zero read result is reported as GenericFailure instead of a code from the
            // device.
            get
            {
                uint mResult = 0;
                if (m_device.ReadSync<uint>(EplIdAssignmentErrorMux, out mResult) == 0)
                {
                    return (PsmDeviceAssignmentErrorCode)mResult;
                }

                return PsmDeviceAssignmentErrorCode.GenericFailure;
            }
        }

        /// <summary>
        /// Device counter
        /// </summary>
        private uint EplIdAssignmentDevCounter
        {
            get
            {
                uint mResult = 0;
                m_device.ReadSync<uint>(EplIdAssignmentDevCounterMux, out mResult);

                return mResult;
            }
        }

        /// <summary>
        /// Set EPL ID assignment command
        /// </summary>
        private bool SetCommand(EplIdAssignmentCommand cmd)
        {
            // True only when the write returns 0.
            return m_device.WriteSync<uint>(EplIdAssignmentCommandMux, (uint)cmd) == 0;
        }

        /// <summary>
        /// Starts listening for state changes straight away, so Dispose is needed to stop the
        /// callbacks.
        /// </summary>
        internal PsmDeviceAssignment(PsmControl psmControl)
        {
            m_device = psmControl.Device;
            RegisterEventHandlers();
        }

        private void RegisterEventHandlers()
        {
            m_device.AddEventListener(EplIdAssignmentStateMux, this);
        }

        private void UnregisterEventHandlers()
        {
            m_device.RemoveEventListener(EplIdAssignmentStateMux, this);
            // Also drops every subscriber of IdAssignmentStateChanged.
            IdAssignmentStateChanged = null;
        }

        public void Dispose()
        {
            UnregisterEventHandlers();
        }

        /// <summary>
        /// Reacts only to the state entry (index 0x400B, subindex 1) and expects its value as uint.
        /// The raw number is cast to the state enum and passed to subscribers, if there are any.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e.Multiplexer.Index == PsmDeviceAssignment.EplIdAssignmentIndex && e.Multiplexer.Subindex == 1)
            {
                if (IdAssignmentStateChanged != null)
                {
                    IdAssignmentStateChanged(this, (PsmDeviceAssignmentState)(e as ODEventArgs<uint>).Value);
                }
            }
        }

        public void Update()
        {
            // Requests a read of the state entry only while DeviceManager reports the device
            // online; otherwise it does nothing.
            if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
            {
                m_device.Read(EplIdAssignmentStateMux);

            }
        }
        /// <summary>
        /// Selects the port, waits 200 ms, sends TestPort, waits again, then reads the device
        /// counter. Returns false when the command write or the counter read fails, or when the
        /// counter is exactly 1000; any other counter value gives true.
        /// </summary>
        public bool TestPortEth(uint port)
        {
            int delay = 200;
            EplIdAssignmentLineNum = port;
            System.Threading.Thread.Sleep(delay);
            if (!SetCommand(EplIdAssignmentCommand.TestPort))
            {
                return false;
            }
            System.Threading.Thread.Sleep(delay);

            uint devCounter;
            if (m_device.ReadSync<uint>(EplIdAssignmentDevCounterMux, out devCounter) != 0)
            {
                return false;
            }
            if (devCounter != 1000)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The four parameter entries are written first and the ManuAssignDev command last. The
        /// order write may be skipped (see EplIdAssignmentOrder).
        /// </summary>
        public bool SetDeviceId(uint lineIndex, uint deviceIndex, byte deviceId, enumOrder order, out PsmDeviceAssignmentErrorCode errorCode)
        {
            bool mResult = true;

            EplIdAssignmentLineNum = lineIndex;
            EplIdAssignmentPosIndex = deviceIndex;
            EplIdAssignmentNodeId = deviceId;
            EplIdAssignmentOrder = (ushort)order;

            if (SetCommand(EplIdAssignmentCommand.ManuAssignDev))
            {
                int timeout = 950; // ms
                // Starting from ManualAssignment forces at least one 950 ms wait before the first
                // state read. Polling then continues for as long as the device reports
                // ManualAssignment.
                PsmDeviceAssignmentState cState = PsmDeviceAssignmentState.ManualAssignment;
                while (cState == PsmDeviceAssignmentState.ManualAssignment)
                {
                    System.Threading.Thread.Sleep(timeout);
                    cState = EplIdAssignmentState;
                }

                // Undefined after polling counts as failure without reading the error entry. Any
                // other end state defers to the device's error code, and only NoError gives true.
                if (cState != PsmDeviceAssignmentState.Undefined)
                {
                    errorCode = EplIdAssignmentErrorCode;
                    mResult = errorCode == PsmDeviceAssignmentErrorCode.NoError;
                }
                else
                {
                    errorCode = PsmDeviceAssignmentErrorCode.GenericFailure;
                    mResult = false;
                }
            }
            else
            {
                errorCode = PsmDeviceAssignmentErrorCode.GenericFailure;
                mResult = false;
            }

            return mResult;
        }

        /// <summary>
        /// Follows the same sequence as SetDeviceId, but writes no position, puts startId into the
        /// node id entry and sends AutoAssignLine. devCount comes from subindex 6 and is 0 on every
        /// failure path.
        /// </summary>
        public bool AutoAssign(uint lineIndex, byte startId, enumOrder order, out PsmDeviceAssignmentErrorCode errorCode, out uint devCount)
        {
            bool mResult = true;

            EplIdAssignmentLineNum = lineIndex;
            EplIdAssignmentNodeId = startId;
            EplIdAssignmentOrder = (ushort)order;

            if (SetCommand(EplIdAssignmentCommand.AutoAssignLine))
            {
                int timeout = 950; // ms
                // Starting from AutomaticAssignment forces at least one 950 ms wait, and polling
                // lasts while that state is reported.
                PsmDeviceAssignmentState cState = PsmDeviceAssignmentState.AutomaticAssignment;
                while (cState == PsmDeviceAssignmentState.AutomaticAssignment)
                {
                    System.Threading.Thread.Sleep(timeout);
                    cState = EplIdAssignmentState;
                }

                if (cState != PsmDeviceAssignmentState.Undefined)
                {
                    errorCode = EplIdAssignmentErrorCode;
                    devCount = EplIdAssignmentDevCounter;
                    mResult = errorCode == PsmDeviceAssignmentErrorCode.NoError;
                }
                else
                {
                    devCount = 0;
                    errorCode = PsmDeviceAssignmentErrorCode.GenericFailure;
                    mResult = false;
                }
            }
            else
            {
                devCount = 0;
                errorCode = PsmDeviceAssignmentErrorCode.GenericFailure;
                mResult = false;
            }

            return mResult;
        }

        public void ClearDeviceEnvironment()
        {
            // Works on a copy of the device list, so that removals by DeviceManager.Remove do not
            // change the collection being enumerated.
            List<Device> devList = new List<Device>(DeviceManager.Instance.Devices);
            foreach (Device device in devList)
            {
                // Every device except this assignment's own device is removed.
                if (device != m_device)
                {
                    DeviceManager.Instance.Remove(device);
                }
            }
        }



        /// <summary>
        /// Removes every device whose bus reports the given EPL absolute index, using a copied list
        /// for the same reason as ClearDeviceEnvironment. Unlike that method, it does not spare the
        /// assignment's own device.
        /// </summary>
        public void RemoveFromDeviceEnvironment(ushort absoluteIndex)
        {
            List<Device> devList = new List<Device>(DeviceManager.Instance.Devices);
            foreach (Device device in devList)
            {
                if ((device.Bus as OpenPowerLinkBus).EplAbsoluteIndex == absoluteIndex)
                {
                    DeviceManager.Instance.Remove(device);
                }
            }
        }

        /// <summary>
        /// True when the device holds a parameter for subindex 9; the parameter that is found is
        /// discarded.
        /// </summary>
        public bool SupportsAssignmentDirection()
        {
            ODEBasic parm;
            return m_device.TryGetParameter(EplIdAssignmentOrderMux, out parm);
        }
    }
}
