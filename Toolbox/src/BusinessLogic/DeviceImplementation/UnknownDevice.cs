/*
 * Models a device of unknown type that is bound at construction to a private placeholder bus. That
 * bus reports no bus type, no NMT or PDO support and no process data. Going online or offline
 * reports false, and every read or write returns ApiError. Registration calls do nothing, while
 * entering and leaving firmware download report success.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    public class UnknownDevice : Device
    {
        protected override string SpecificInfo
        {
            get { return string.Empty; }
        }

        public UnknownDevice(byte canId, FirmwareVersion firmwareVersion) 
            : base(enumDeviceType.Unknown, canId, firmwareVersion)
        {
            // Gives the device its own placeholder bus from the start, so bus queries made on it
            // get fixed answers instead of needing a real connection.
            this.Bus = new DummyBus();
        }

        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {

        }

        protected override object ConfigData(enumBusType busType)
        {
            return null;
        }

        protected override void DisposeImpl()
        {
        }

        private class DummyBus : DeviceBus
        {
            /// <summary>
            /// NONE is passed as the baud rate because this bus carries no traffic.
            /// </summary>
            public DummyBus() : base(enumBaudrate.NONE)
            {}

            internal override void EndInitialization(Device device)
            {
            }

            public override bool ChangeId(ushort newId)
            {
                // Changing the ID always fails here.
                return false;
            }

            public override enumBusType BusType
            {
                get { return enumBusType.None; }
            }

            public override bool HasNmtState
            {
                get { return false; }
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

            public override uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value)
            {

                // Every write fails with ApiError and nothing is stored.
                return ((uint)enumErrors.ApiError);
            }

            public override uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0)
            {
                // Sizes the output to the entry's value count, or 1 when Values is null. For
                // example, an entry with three values gets an array of three default(T) elements,
                // so callers see the expected shape even though ApiError is returned.
                int numElemens = (ode.Values != null) ? ode.Values.Length : 1;

                output = new T[numElemens];
                for (int i = 0; i < numElemens; ++ i )
                {
                    output[i] = default(T);
                }
                return ((uint)enumErrors.ApiError);
            }

            public override bool GoOnline(Device device, bool multiDevBatch)
            {
                // Reports that going online failed. GoOffline below does the same for going
                // offline.
                return false;
            }

            public override bool GoOffline()
            {
                return false;
            }

            internal override void UpdateHeartBeat(byte[] asyncData)
            {
                //Do nothing
                return;
            }

            protected internal override bool AllowDispose()
            {
                // Disposal is always allowed, and DisposeSpecific has nothing to release.
                return true;
            }

            protected internal override void DisposeSpecific()
            {

            }

            public override uint IOErrorCountLimit
            {
                get
                {
                    // The limit is fixed at uint.MaxValue, and the setter discards any new value.
                    return uint.MaxValue;
                }
                set
                {
                    //Do nothing
                }
            }

            public override bool EnterFirmwareDownloadState()
            {
                // Entering and leaving firmware download both report success, although no bus
                // action takes place.
                return true;
            }

            public override bool ExitFirmwareDownloadState()
            {
                return true;
            }

            /// <summary>
            /// Async message, emergency and heartbeat registration and unregistration are all
            /// no-ops on this bus.
            /// </summary>
            public override void RegisterForAsyncMessage(uint messageId)
            {
                //Do nothing
                return;
            }

            public override void RegisterForEmergency()
            {
                //Do nothing
                return;
            }

            public override void RegisterForHeartBeat()
            {
                //Do nothing
                return;
            }

            public override void UnregisterEmergency()
            {
                //Do nothing
                return;
            }

            public override void UnregisterHeartBeat()
            {
                //Do nothing
                return;
            }
        }
    }
}
