/*
 * Drives the DAM device ID assignment protocol by reading and writing the subentries of object
 * 0x400B on one DAM device. The parameters (position index, node ID, order) are written first, and
 * then a command is written to subindex 0x08. After that, the state at subindex 0x01 is polled
 * until the device leaves the manual or automatic assignment state, and the error code and device
 * counter are read back. State changes also reach subscribers through IdAssignmentStateChanged,
 * fed by an object dictionary listener that the constructor registers and Dispose removes. Two
 * helpers remove other devices from the global DeviceManager list.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.DamControl
{
    /// <summary>
    /// The  DAM Dev Id Assignment Protocol (DAIAP):
    /// CiA 435: Specification for the transparent network access of 24V DC auxiliary circuit devices
    /// </summary>
    /// 
    /// See CiA 435 - Chap. C6
    public class DamDeviceAssignment : IOdeValueChangedEventListener, IDisposable
    {
        /// <summary>
        /// Handlers receive the state value taken from subindex 0x01 of 0x400B.
        /// </summary>
        public  delegate void IdAssignmentStateChangedDelegate(object sender, DamDeviceAssignmentState state);
        public event IdAssignmentStateChangedDelegate IdAssignmentStateChanged;

        /// <summary>
        /// Registration happens here, so the listener stays attached to the device until Dispose is
        /// called.
        /// </summary>
        internal DamDeviceAssignment(DamControl damControl)
        {
            m_device = damControl.Device;
            RegisterEventHandlers();
        }


        /// <summary>
        /// Values that SetCommand writes to subindex 0x08 to start an assignment run on the device.
        /// </summary>
        private enum EplIdAssignmentCommand : uint
        {
            NoCommand = 0x00,
            AutoAssignLine = 0x01,
            ManuAssignDev = 0x02,
            AbortReq = 0x03,
        }

        /// <summary>
        /// Reads the assignment state, retrying up to five times when the read fails. If every
        /// attempt fails, the result is Undefined, so callers
        /// treat Undefined as "no answer".
        /// </summary>
        public DamDeviceAssignmentState EplIdAssignmentState
        {
            get
            {
                //cia conform implementation of Device ID Assignment: Section 6.4    
                uint attempts = 5; //a high number for assignments over large chains
                uint i = 0;
                uint state = (uint)DamDeviceAssignmentState.Undefined; //indicating no connection, not supported, etc
                uint readResult;

                // Each failed read counts as one attempt. Because i is pre-incremented, attempts =
                // 5 allows at most five reads, and the loop stops early at the first NOERROR.
                do
                {
                    readResult = m_device.ReadSync<uint>(EplIdAssignmentStateMux, 60000, out state, 100); //will block until the we are done reading or timeout (60s) reached
                } while (readResult != (uint)DeviceReadWriteCodes.DeviceReadCodes.NOERROR && ++i < attempts);

                // After a failed final read, whatever the last read left in state is ignored.
                return readResult == (uint)DeviceReadWriteCodes.DeviceReadCodes.NOERROR ? (DamDeviceAssignmentState)state : DamDeviceAssignmentState.Undefined;
            }
        }

        /// <summary>
        /// Each getter and setter below performs a synchronous transfer to one subentry of 0x400B
        /// on every access, so reading a property twice means two device reads.
        /// </summary>
        private uint EplIdAssignmentLineNum
        {
            get
            {
                uint rsp;
                m_device.ReadSync<uint>(EplIdAssignmentLineNumMux, out rsp);
                return rsp;
            }
            set
            {
                m_device.WriteSync<uint>(EplIdAssignmentLineNumMux, (uint)value);
            }
        }

        private uint EplIdAssignmentNodeId
        {
            get
            {
                uint rsp;
                m_device.ReadSync<uint>(EplIdAssignmentNodeIdMux, out rsp);
                return rsp;
            }
            set
            {
                m_device.WriteSync<uint>(EplIdAssignmentNodeIdMux, value);
            }
        }

        private ushort EplIdAssignmentOrder
        {
            get
            {
                uint rsp;
                m_device.ReadSync<uint>(EplIdAssignmentOrderMux, out rsp);
                // Only the low 16 bits of the 32-bit value are kept.
                return (ushort)rsp;
            }
            set
            {
                // Without the 0x09 entry in the device's parameters the write is skipped, so the
                // order passed to SetDeviceId or AutoAssign then has no effect.
                if (SupportsAssignmentDirection()) // Feature supported? 
                {
                    m_device.WriteSync<uint>(EplIdAssignmentOrderMux, (uint)value);
                }
            }
        }

        /// <summary>
        /// True when the device's parameter set contains subentry 0x400B/0x09; only the lookup
        /// result is used and the returned parameter is discarded.
        /// </summary>
        public bool SupportsAssignmentDirection()
        {
            ODEBasic tmpOde;
            return m_device.TryGetParameter(EplIdAssignmentOrderMux, out tmpOde);
        }

        private uint EplIdAssignmentPosIndex
        {
            get
            {
                uint rsp;
                m_device.ReadSync<uint>(EplIdAssignmentPosIndexMux, out rsp);
                return rsp;
            }
            set
            {
                m_device.WriteSync<uint>(EplIdAssignmentPosIndexMux, (uint)value);
            }
        }

        private DamDeviceAssignmentErrorCode EplIdAssignmentErrorCode
        {
            get
            {
                uint rsp;
                m_device.ReadSync<uint>(EplIdAssignmentErrorMux, out rsp);
                return (DamDeviceAssignmentErrorCode)rsp;
            }
        }

        private uint EplIdAssignmentDevCounter
        {
            get
            {
                uint rsp;
                m_device.ReadSync<uint>(EplIdAssignmentDevCounterMux, out rsp);
                return rsp;
            }
        }

        /// <summary>
        /// Success means WriteSync returned the NOERROR code.
        /// </summary>
        private bool SetCommand(EplIdAssignmentCommand cmd)
        {
            uint odErrorCode;
            odErrorCode = m_device.WriteSync<uint>(EplIdAssignmentCommandMux, (uint)cmd);
            return odErrorCode == (uint)DeviceReadWriteCodes.DeviceReadCodes.NOERROR;
        }

        /// <summary>
        /// The parameter writes come before the command write. Their own result codes are not
        /// checked, only the command's.
        /// </summary>
        public bool SetDeviceId(uint deviceIndex, byte deviceId, enumOrder order, out DamDeviceAssignmentErrorCode errorCode)
        {
            bool responseOk = true;
            EplIdAssignmentPosIndex = deviceIndex;
            EplIdAssignmentNodeId = deviceId;
            EplIdAssignmentOrder = (ushort)order;
            if (SetCommand(EplIdAssignmentCommand.ManuAssignDev))
            {
                int timeout_ms = 950;
                DamDeviceAssignmentState state = DamDeviceAssignmentState.ManualAssignment;
                // The loop has no iteration limit. It ends only when a state read returns
                // something other than ManualAssignment, including Undefined after five failed
                // reads. Each pass sleeps 950 ms, and each state read may block for up to five 60
                // s reads.
                while (DamDeviceAssignmentState.ManualAssignment == state)
                {
                    System.Threading.Thread.Sleep(timeout_ms);
                    state = EplIdAssignmentState;
                }


                // Undefined means the state could not be read, so the error subentry is not
                // consulted and GenericFailure is reported instead.
                if (state != DamDeviceAssignmentState.Undefined)
                {
                    errorCode = EplIdAssignmentErrorCode;
                    responseOk = (errorCode == DamDeviceAssignmentErrorCode.NoError);
                }
                else
                {
                    errorCode = DamDeviceAssignmentErrorCode.GenericFailure;
                    responseOk = false;
                }
            }
            else
            {
                errorCode = DamDeviceAssignmentErrorCode.GenericFailure;
                responseOk = false;
            }

            return responseOk;
        }

        /// <summary>
        /// Works like SetDeviceId but without a position index: startId goes to the node ID entry
        /// and AutoAssignLine is sent. devCount is read from subindex 0x06 only when the final
        /// state was readable; otherwise it is 0.
        /// </summary>
        public bool AutoAssign(byte startId, enumOrder order, out DamDeviceAssignmentErrorCode errorCode, out uint devCount)
        {
            bool responseOk = true;
            EplIdAssignmentNodeId = startId;
            EplIdAssignmentOrder = (ushort)order;
            if (SetCommand(EplIdAssignmentCommand.AutoAssignLine))
            {
                int timeout_ms = 950;
                DamDeviceAssignmentState state = DamDeviceAssignmentState.AutomaticAssignment;
                while (DamDeviceAssignmentState.AutomaticAssignment == state)
                {
                    System.Threading.Thread.Sleep(timeout_ms);
                    state = EplIdAssignmentState;
                }

                // Example: the state leaves AutomaticAssignment, the error code is NoError and the
                // counter is 4, so the method returns true with devCount 4.
                if (state != DamDeviceAssignmentState.Undefined)
                {
                    errorCode = EplIdAssignmentErrorCode;
                    devCount = EplIdAssignmentDevCounter;
                    responseOk = (errorCode == DamDeviceAssignmentErrorCode.NoError);
                }
                else
                {
                    devCount = 0;
                    errorCode = DamDeviceAssignmentErrorCode.GenericFailure;
                    responseOk = false;
                }
            }
            else
            {
                devCount = 0;
                errorCode = DamDeviceAssignmentErrorCode.GenericFailure;
                responseOk = false;
            }

            return responseOk;
        }

        /// <summary>
        /// Iterates a snapshot of DeviceManager.Instance.Devices because Remove changes the list.
        /// Only this DAM device, compared by reference, is kept.
        /// </summary>
        public void ClearDeviceEnvironment()
        {
            foreach (var device in new List<Device>(DeviceManager.Instance.Devices))
            {
                if (device != m_device)
                {
                    DeviceManager.Instance.Remove(device);
                }
            }
        }

        public void RemoveFromDeviceEnvironment(ushort absoluteIndex)
        {
            // A copy is iterated because Remove changes the list. Devices that do not sit on an
            // OpenPowerLinkBus are skipped.
            foreach (var device in new List<Device>(DeviceManager.Instance.Devices))
            {
                var bus = device.Bus as OpenPowerLinkBus;
                if (bus != null && bus.EplAbsoluteIndex == absoluteIndex)
                {
                    DeviceManager.Instance.Remove(device);
                }
            }
        }

        private void RegisterEventHandlers()
        {
            m_device.AddEventListener(EplIdAssignmentStateMux, this);
        }

        private void UnregisterEventHandlers()
        {
            m_device.RemoveEventListener(EplIdAssignmentStateMux, this);
            // Clearing the event drops all subscribers, so a disposed instance raises nothing
            // more.
            IdAssignmentStateChanged = null;
        }

        public void Dispose()
        {
            UnregisterEventHandlers();
        }

        /// <summary>
        /// Called by the device for the entries it listens on. The index and subindex check filters
        /// out other entries, and the value is read as a uint and cast to the state enum.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e.Multiplexer.Index == EplIdAssignmentIndex && e.Multiplexer.Subindex == 0x01)
            {
                if (IdAssignmentStateChanged != null)
                {
                    var val = (DamDeviceAssignmentState)(e as ODEventArgs<uint>).Value;
                    IdAssignmentStateChanged(this, val);
                }
            }
        }

        /// <summary>
        /// Outside the online state nothing is read and no event fires.
        /// </summary>
        public void Update()
        {
            switch (DeviceManager.Instance.DeviceOnlineState(m_device))
            {
                case OnlineState.online:
                    m_device.Read(EplIdAssignmentStateMux, 0); // Will) trigger "OnValueUpdated" if successful
                    break;
                default:
                    break;
            }
        }

        private readonly DeviceImplementation.DamDevice m_device;

        /// <summary>
        /// All protocol entries share object index 0x400B; each multiplexer below pairs that index
        /// with the subindex for one field.
        /// </summary>
        private const ushort EplIdAssignmentIndex = 0x400B;
        private static ODMultiplexer EplIdAssignmentStateMux = new ODMultiplexer(EplIdAssignmentIndex, 0x01);
        private static ODMultiplexer EplIdAssignmentLineNumMux = new ODMultiplexer(EplIdAssignmentIndex, 0x02);
        private static ODMultiplexer EplIdAssignmentNodeIdMux = new ODMultiplexer(EplIdAssignmentIndex, 0x03);
        private static ODMultiplexer EplIdAssignmentPosIndexMux = new ODMultiplexer(EplIdAssignmentIndex, 0x04);
        private static ODMultiplexer EplIdAssignmentErrorMux = new ODMultiplexer(EplIdAssignmentIndex, 0x05);
        private static ODMultiplexer EplIdAssignmentDevCounterMux = new ODMultiplexer(EplIdAssignmentIndex, 0x06);
        private static ODMultiplexer EplIdAssignmentCommandMux = new ODMultiplexer(EplIdAssignmentIndex, 0x08);
        private static ODMultiplexer EplIdAssignmentOrderMux = new ODMultiplexer(EplIdAssignmentIndex, 0x09);
    }
}
