using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;
using System;


namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Carries the network descriptor and bus type that were current when the event was raised;
    /// both are fixed at construction.
    /// </summary>
    public class BusEventArgs : EventArgs
    {
        private INetworkDescriptor m_descriptor;
        private enumBusType m_currentBusType;

        public BusEventArgs(INetworkDescriptor descriptor, enumBusType currentBusType)
        {
            m_descriptor = descriptor;
            m_currentBusType = currentBusType;
        }

        public INetworkDescriptor descriptor 
        {
            get
            {
                return m_descriptor;
            }
        }

        public enumBusType BusType
        {
            get 
            {
                return m_currentBusType;
            }
        }
    }

    public class BusStateEventArgs : EventArgs
    {
        public uint BusStateCode { get; private set; }
        /// <summary>
        /// Only codes 0, 4, 8 and 16 have text; code 0 yields a single space and any other code
        /// yields an empty string.
        /// </summary>
        public string BusStateText 
        { 
            get 
            {
                switch (BusStateCode)
                {
                    case 0: return " ";
                    case 4: return "BUS LIGHT";
                    case 8: return "BUS HEAVY";
                    case 16: return "BUS OFF";
                    default: return string.Empty;
                }
            }
        }

        public BusStateEventArgs(uint busStateCode)
        {
            BusStateCode = busStateCode;
        }
    }

    /// <summary>
    /// Raised when a bus has counted as many failed transfers as its limit allows.
    /// </summary>
    public delegate void ErrorLimitReachedHandler(object sender, EventArgs e);

    /// <summary>
    /// Base of every bus a device talks through. The device hands its reads and writes to Read
    /// and Write, which go through the typed entry to ReadApiCall and WriteApiCall of the
    /// concrete bus.
    /// </summary>
    public abstract class DeviceBus : MarshalByRefObject, IDeviceBus, IDisposable
    {
        protected OnlineState m_state = OnlineState.offline;
        private enumNMTState m_nmtState = enumNMTState.Undefined;
        private bool m_disposed;

        protected DeviceBus(enumBaudrate baudRate)
        {
            BaudRate = baudRate;
        }

        public enumBaudrate BaudRate { get; protected set; }

        /// <summary>
        /// Node id of the device on the bus.
        /// </summary>
        public byte DeviceId { get; protected set; }

        public virtual OnlineState State
        {
            get { return m_state; }
        }

        public virtual enumNMTState NmtState
        {
            get { return m_nmtState; }
            protected internal set { m_nmtState = value; }
        }

        /// <summary>
        /// Number of failed transfers since the last reset.
        /// </summary>
        public virtual uint IOErrorCount
        {
            get { return m_ioErrorCount; }
            protected set
            {
                m_ioErrorCount = value;
                if (value != 0 && value == IOErrorCountLimit)
                {
                    OnErrorLimitReached();
                }
            }
        }

        private uint m_ioErrorCount;

        public event ErrorLimitReachedHandler ErrorLimitReached;

        protected void OnErrorLimitReached()
        {
            ErrorLimitReachedHandler handler = ErrorLimitReached;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public virtual void ResetErrorCount()
        {
            IOErrorCount = 0;
        }

        public abstract uint IOErrorCountLimit { get; set; }

        public abstract enumBusType BusType { get; }
        public abstract bool HasNmtState { get; }
        public abstract bool NmtStateSupportsSdo { get; }
        public abstract bool NmtStateSupportsPdo { get; }
        public abstract bool CsPdoActive { get; }
        public abstract bool ProcessDataEnabled { get; }
        public abstract bool CsPdoIsMapped(ODMultiplexer mux, bool rx);
        public abstract bool UserPdoIsMapped(ODMultiplexer mux, bool rx);
        public abstract bool ChangeId(ushort newId);
        internal abstract void EndInitialization(Device device);
        public abstract uint WriteApiCall<T>(ObjectDictionaryEntry<T> ode, T value);
        public abstract uint ReadApiCall<T>(ObjectDictionaryEntry<T> ode, out T[] output, int timeout = 0);
        public abstract bool GoOnline(Device device, bool multiDevBatch);
        public abstract bool GoOffline();
        public abstract bool EnterFirmwareDownloadState();
        public abstract bool ExitFirmwareDownloadState();
        internal abstract void UpdateHeartBeat(byte[] asyncData);
        protected internal abstract bool AllowDispose();
        protected internal abstract void DisposeSpecific();
        public abstract void RegisterForAsyncMessage(uint messageId);
        public abstract void RegisterForEmergency();
        public abstract void RegisterForHeartBeat();
        public abstract void UnregisterEmergency();
        public abstract void UnregisterHeartBeat();

        /// <summary>
        /// Reads the entry from the device through this bus; the entry takes over the value and
        /// raises its events.
        /// </summary>
        internal void Read(ODEBasic ode, int timeout = 0)
        {
            InvokeEntry(ode, "Read", this, timeout);
        }

        /// <summary>
        /// Writes the value to the device through this bus; the entry takes over the value and
        /// raises its events.
        /// </summary>
        internal void Write<T>(ODEBasic ode, T value)
        {
            ObjectDictionaryEntry<T> typed = ode as ObjectDictionaryEntry<T>;
            if (typed != null)
            {
                typed.Write(this, value);
            }
            else
            {
                // The value type differs from the entry type: convert it to the entry's type.
                InvokeEntry(ode, "Write", this, Convert.ChangeType(value, ode.ValueType));
            }
        }

        private static void InvokeEntry(ODEBasic ode, string method, params object[] args)
        {
            var info = ode.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            try
            {
                info.Invoke(ode, args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Zeroed result shaped like the entry: its array length, or one element for a scalar.
        /// </summary>
        protected static T[] SetDefault<T>(ObjectDictionaryEntry<T> ode)
        {
            int length = (ode.Values != null) ? ode.Values.Length : 1;
            return new T[length];
        }

        public bool Disposed
        {
            get { return m_disposed; }
        }

        public void Dispose()
        {
            if (!m_disposed && AllowDispose())
            {
                m_disposed = true;
                DisposeSpecific();
            }
        }
    }
}
