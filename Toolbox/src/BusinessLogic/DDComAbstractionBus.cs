/*
 * A DeviceBus for the DDComBus bus type that reports a fixed capability profile: it has an NMT
 * state but supports neither SDO nor PDO access, and has no process data or PDO mapping. All of
 * its transfer, online, firmware, registration, error-limit and dispose members throw
 * NotSupportedException, so among its overrides only the constant queries and the empty
 * EndInitialization can be used.
 */
using Dorrevia.Toolbox.OutputWindow;
using System;


namespace Dorrevia.Toolbox.BusinessLogic
{
    class DDComAbstractionBus : DeviceBus
    {
        public DDComAbstractionBus(enumBaudrate baudRate)
            : base(baudRate)
        {
        }

        /// <summary>
        /// Left empty, so no per-device setup is done for this bus.
        /// </summary>
        internal override void EndInitialization(Device device)
        { }

        #region IDeviceBus Members

        public override enumBusType BusType
        {
            get { return enumBusType.DDComBus; }
        }

        public override bool HasNmtState
        {
            get { return true; }
        }

        public override bool NmtStateSupportsPdo
        {
            get { return false; }
        }

        public override bool NmtStateSupportsSdo
        {
            get { return false; }
        }

        public override bool CsPdoActive
        {
            get { return false; }
        }

        /// <summary>
        /// Answers false for any multiplexer and either direction, matching CsPdoActive and
        /// ProcessDataEnabled being false.
        /// </summary>
        public override bool CsPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            return false;
        }

        public override bool ProcessDataEnabled
        {
            get { return false; }
        }

        public override bool UserPdoIsMapped(ODMultiplexer mux, bool rx)
        {
            return false;
        }

        public override bool ChangeId(ushort newId)
        {
            throw new NotSupportedException();
        }

        public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws before output is assigned, so no result array is produced.
        /// </summary>
        public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
        {
            throw new NotSupportedException();
        }

        public override bool GoOnline(Device device, bool multiDevBatch)
        {
            throw new NotSupportedException();
        }

        public override bool GoOffline()
        {
            throw new NotSupportedException();
        }

        public override bool EnterFirmwareDownloadState()
        {
            throw new NotSupportedException();
        }

        public override bool ExitFirmwareDownloadState()
        {
            throw new NotSupportedException();
        }

        internal override void UpdateHeartBeat(byte[] asyncData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// DeviceBus.Dispose calls this first, so disposing this bus throws NotSupportedException,
        /// Disposed stays false and DisposeSpecific is never reached from there.
        /// </summary>
        protected internal override bool AllowDispose()
        {
            throw new NotSupportedException();
        }

        protected internal override void DisposeSpecific()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// The base IOErrorCount setter reads this limit whenever the new count is nonzero, so any
        /// nonzero count assignment throws. ResetErrorCount sets 0, which skips the comparison and
        /// succeeds.
        /// </summary>
        public override uint IOErrorCountLimit
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override void RegisterForAsyncMessage(uint messageId)
        {
            throw new NotSupportedException();
        }

        public override void RegisterForEmergency()
        {
            throw new NotSupportedException();
        }

        public override void RegisterForHeartBeat()
        {
            throw new NotSupportedException();
        }

        public override void UnregisterEmergency()
        {
            throw new NotSupportedException();
        }

        public override void UnregisterHeartBeat()
        {
            throw new NotSupportedException();
        }
    }
}
