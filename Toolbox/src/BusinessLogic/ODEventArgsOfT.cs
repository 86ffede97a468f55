using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Value change of a typed object dictionary entry. For array entries Values and OldValues
    /// hold the whole arrays; Value and OldValue hold their first elements.
    /// </summary>
    public class ODEventArgs<T> : EventArgs
    {
        public ODEventArgs(ODMultiplexer multiplexer, T value, T oldValue, object scaledValue, bool isDeviceRead, bool isPdo)
        {
            Multiplexer = multiplexer;
            Value = value;
            OldValue = oldValue;
            ScaledValue = scaledValue;
            IsDeviceRead = isDeviceRead;
            IsPdo = isPdo;
            Timestamp = DateTime.Now;
        }

        public ODMultiplexer Multiplexer { get; private set; }

        public T Value { get; private set; }

        public T OldValue { get; private set; }

        public object ScaledValue { get; private set; }

        /// <summary>
        /// True when the value came from the device (read or PDO), false for local changes.
        /// </summary>
        public bool IsDeviceRead { get; private set; }

        public bool IsPdo { get; private set; }

        public DateTime Timestamp { get; private set; }

        public T[] Values { get; private set; }

        public T[] OldValues { get; private set; }

        internal void SetValues(T[] oldValues, T[] values)
        {
            OldValues = oldValues;
            Values = values;
        }
    }
}
