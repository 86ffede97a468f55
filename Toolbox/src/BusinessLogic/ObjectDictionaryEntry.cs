/*
 * Holds one object dictionary entry's value of type T, either as a single value or as a fixed-size
 * array. Its value is read from and written to a device through a DeviceBus, and it converts
 * between raw and scaled values through the inherited Scaler. Read, Write, UpdateValue and
 * ResetToDefaultValue update Value and IsValid on the calling thread. ValueUpdated, ReadComplete
 * and WriteComplete are then raised on thread-pool threads, so handlers run asynchronously and may
 * see a later Value than the one that triggered them. Nothing is read or written unless the
 * BusManager is online or going online.
 */
using System;
using System.Collections.Generic;

using Dorrevia.Toolbox.Util;
using Dorrevia.Toolbox.OutputWindow;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public class ObjectDictionaryEntry<T> : ODEBasic
    {
        private List<T> m_allowedValues;
        private T m_value;
        /// <summary>
        /// Stays null for a scalar entry. CreateArrayOfValues allocates it, and that is what makes
        /// IsArray true.
        /// </summary>
        private T[] m_values;

        #region Properties

        #region From Contract

        public List<T> AllowedValues
        {
            get
            {
                return m_allowedValues; ;
            }
        }

        public T MinValue
        {
            get;
            set;
        }

        public T MaxValue
        {
            get;
            set;
        }

        public T DefaultValue
        {
            get;
            private set;
        }

        public DataTypeSpec DataTypeSpec
        {
            get;
            set;
        }

        public T EditorIncrement
        {
            get;
            set;
        }

        public T Value
        {
            get
            {
                return m_value;
            }

            // Every assignment through this setter marks HasUpdatedValue. ResetToDefaultValue
            // writes m_value directly so that it can clear the flag instead.
            private set
            {
                m_value = value;
                HasUpdatedValue = true;
            }
        }

        public T[] Values
        {
            get
            {
                return m_values;
            }

            // Copies into the existing array rather than replacing it, so the array length fixed
            // by CreateArrayOfValues is kept.
            private set
            {
                Array.Copy(value, m_values, value.Length);
                HasUpdatedValue = true;
            }
        }

        #endregion From Contract

        #region New properties

        public override bool IsArray
        {
            get
            {
                return m_values != null;
            }
        }

        public override int ArrayLength
        {
            get
            {
                if (m_values == null)
                {
                    return -1;
                }

                return m_values.Length;
            }
        }

        public double ScaledValue
        {
            get
            {
                if (Scaler == null)
                {
                    return Convert.ToDouble(Value);
                }
                else
                {
                    return Scaler.Scale(this);
                }
            }
        }

        /// <summary>
        /// Without a scaler, the double is converted straight to T; for an int T, 3.7 becomes 4
        /// because Convert rounds.
        /// </summary>
        public T ReverseScaleGeneric(double value)
        {
            if (Scaler == null)
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            return Scaler.ReverseScale(this, value);
        }

        /// <summary>
        /// The scaler reads the entry's own Value, so the given value is swapped in, scaled and
        /// then swapped back. Both assignments go through the setter, so HasUpdatedValue ends up
        /// true.
        /// </summary>
        public double ScaleGeneric(T value)
        {
            if (Scaler == null)
            {
                return Convert.ToDouble(value);
            }
            T oldValue = Value;
            Value = value;
            double scaled = Scaler.Scale(this);
            Value = oldValue;
            Scaler.Scale(this);
            return scaled;
        }

        /// <summary>
        /// byte[] and string values pass through unchanged. The same happens when the boxed value
        /// is not exactly a T, for example a boxed int on a ushort entry, because the failed cast
        /// is caught.
        /// </summary>
        public override object Scale(object value)
        {
            if (typeof(T) == typeof(byte[]) || typeof(T) == typeof(string))
            {
                return value;
            }
            try
            {
                return ScaleGeneric((T)value);
            }
            catch
            {
                return value;
            }
        }

        public override object ReverseScale(object value)
        {
            if (typeof(T) == typeof(byte[]) || typeof(T) == typeof(string))
            {
                return value;
            }
            return ReverseScaleGeneric(Convert.ToDouble(value));
        }

        public override Type ValueType
        {
            get
            {
                return typeof(T);
            }
        }

        public override object ValueObj
        {
            get
            {
                return Value;
            }
        }

        public override object ScaledValueObj
        {
            get
            {
                if (Scaler == null)
                {
                    return ValueObj;
                }
                return ScaledValue;
            }
        }

        public override object DefaultValueObj
        {
            get
            {
                return DefaultValue;
            }
        }

        #endregion New properties

        #endregion Properties

        public event ValueUpdatedEventHandler ValueUpdated;

        public delegate void ValueUpdatedEventHandler(object sender, ODEventArgs<T> e);

        public event ReadCompleteEventHandler ReadComplete;

        public delegate void ReadCompleteEventHandler(object sender, ODEventArgs<T> e);

        public event WriteCompleteEventHandler WriteComplete;

        public delegate void WriteCompleteEventHandler(object sender, ODEventArgs<T> e);

        /// <summary>
        /// Public constructors chain to the private ones that allocate the allowed-values list.
        /// Only the overloads that take a default value pass hasDefaultValue as true to the base.
        /// </summary>
        public ObjectDictionaryEntry(ushort index, byte subindex)
            : this(index, subindex, false)
        {
            m_value = default(T);
        }

        private ObjectDictionaryEntry(ushort index)
            : this(index, false)
        {
            m_value = default(T);
        }

        private ObjectDictionaryEntry(ushort index, byte subindex, bool hasDefaultValue)
            : base(index, subindex, hasDefaultValue)
        {
            m_allowedValues = new List<T>();
        }

        private ObjectDictionaryEntry(ushort index, bool hasDefaultValue)
            : base(index, hasDefaultValue)
        {
            m_allowedValues = new List<T>();
        }
       
        public ObjectDictionaryEntry(ushort index, byte subindex, T defaultValue)
            : this(index, subindex, true)
        {
            m_value = defaultValue;
            DefaultValue = defaultValue;
        }

        public ObjectDictionaryEntry(ushort index, T defaultValue)
            : this(index, true)
        {
            m_value = defaultValue;
            DefaultValue = defaultValue;
        }

        public void CreateArrayOfValues(int size)
        {
            m_values = new T[size];
        }

        public override void AddEventListener(IOdeValueChangedEventListener listener)
        {
            this.ValueUpdated += listener.OnValueUpdated<T>;
        }

        public override void RemoveEventListener(IOdeValueChangedEventListener listener)
        {
            this.ValueUpdated -= listener.OnValueUpdated<T>;
        }

        /// <summary>
        /// Builds the fallback result for a failed bus call: an all-default array sized like
        /// Values, or with one element for a scalar entry.
        /// </summary>
        private T0[] SetDefault<T0>()
        {
            int length = (Values != null) ? Values.Length : 1;
            T0[] newVal = new T0[length];
            for (int i = 0; i < length; i++)
            {
                newVal[i] = default(T0);
            }
            return newVal;
        }

        internal void Read(DeviceBus bus, int timeout = 0)
        {
            if (BusManager.Instance.OnlineState != OnlineState.online && BusManager.Instance.OnlineState != OnlineState.goingOnline)
                return;
            T[] newValues;
            try
            {
                // A thrown exception is turned into default values and a nonzero abort code, so it
                // takes the logging branch below instead of propagating.
                LastReadAbortCode = bus.ReadApiCall(this, out newValues, timeout);
            }
            catch (Exception)
            {
                newValues = SetDefault<T>();
                LastReadAbortCode = 0xF8000000;
            }

            if (LastReadAbortCode == 0)
            {
                // exceptional hack
                if (this is ObjectDictionaryEntry<byte[]>)
                {
                    var ode = this as ObjectDictionaryEntry<byte[]>;
                    if (ode.Value == null)
                    {
                        ode.Value = new byte[0];
                    }
                }

                // ENDOF exceptional hack
                if (IsArray)
                {
                    // Handlers are notified only when the data changed or the entry was not yet
                    // valid. Repeated identical reads of a valid entry stay silent.
                    if (!Values.SequenceEqual(newValues) || !IsValid)
                    {
                        // The old contents are copied before newValues overwrites Values in place,
                        // so handlers receive both old and new arrays.
                        T[] oldValues = new T[Values.Length];
                        Array.Copy(Values, oldValues, Values.Length);
                        Array.Copy(newValues, Values, newValues.Length);
                        IsValid = true;
                        ThreadPool.QueueUserWorkItem((o) =>
                        {
                            if (ValueUpdated != null)
                            {
                                try
                                {
                                    var args = new ODEventArgs<T>(MappedPnMultiplexer, Value, oldValues[0], ScaledValueObj, true, false);
                                    args.SetValues(oldValues, Values);
                                    ValueUpdated(this, args);
                                }
                                catch { }
                            }
                        });
                    }
                }
                else
                {
                    // The scalar is wrapped in a one-element array so it can be compared with
                    // newValues the same way as the array case.
                    if (!(new T[1] { Value }).SequenceEqual(newValues) || !IsValid)
                    {
                        T oldValue = Value;
                        Value = newValues[0];
                        IsValid = true;
                        ThreadPool.QueueUserWorkItem((o) =>
                        {
                            if (ValueUpdated != null)
                            {
                                try
                                {
                                    ValueUpdated(this, new ODEventArgs<T>(Multiplexer, Value, oldValue, ScaledValueObj, true, false));
                                }
                                catch { }
                            }
                        });
                    }
                    else
                    {
                        // An unchanged value still confirms validity, for example after
                        // ResetToDefaultValue cleared IsValid, but raises no ValueUpdated event.
                        IsValid = true;
                    }
                }
            }
            else
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "[ID={3}]: Error reading {0} (0x{1} : {2})", MappedPnMultiplexer.ToString(), LastReadAbortCode.ToString("X"), DeviceReadWriteCodes.GetReturnCodeText(LastReadAbortCode), bus.DeviceId.ToString());
            }

            // Queued after every read that passes the online check, successful or not. Value is
            // passed as both the new and the old value.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                if (ReadComplete != null)
                {
                    ReadComplete(this, new ODEventArgs<T>(Multiplexer, Value, Value, ScaledValueObj, true, false));
                }
            });
        }

        internal void Write(DeviceBus bus, T value)
        {
            if (BusManager.Instance.OnlineState != OnlineState.online && BusManager.Instance.OnlineState != OnlineState.goingOnline)
                return;

            // Value takes the written value whatever abort code comes back. IsValid and
            // ValueUpdated only follow a zero code.
            LastWriteAbortCode = bus.WriteApiCall(this, value);
            T oldValue = Value;
            Value = value;

            if (LastWriteAbortCode == 0)
            {
                IsValid = true;
                if (ValueUpdated != null)
                {
                    ThreadPool.QueueUserWorkItem((o) =>
                    {
                        // As in the read path, exceptions from this handler are swallowed.
                        var handler = ValueUpdated;
                        if (handler != null)
                        {
                            try
                            {
                                handler(this, new ODEventArgs<T>(Multiplexer, Value, oldValue, ScaledValueObj, false, false));
                            }
                            catch { }
                        }
                    });
                }
            }
            else
            {
                StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "[ID={0}]: Error writing {1} to {2} (0x{3} : {4})", bus.DeviceId.ToString(), value.ToString(), MappedPnMultiplexer.ToString(), LastWriteAbortCode.ToString("X"), DeviceReadWriteCodes.GetReturnCodeText(LastWriteAbortCode));
            }

            if (WriteComplete != null)
            {
                // Unlike ValueUpdated, WriteComplete is queued on failure too, so listeners can
                // inspect LastWriteAbortCode.
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    try
                    {
                        WriteComplete(this, new ODEventArgs<T>(Multiplexer, Value, oldValue, ScaledValueObj, true, false));
                    }
                    catch { }
                });
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", typeof(T), Multiplexer.ToString());
        }

        /// <summary>
        /// Afterwards IsValid and HasUpdatedValue are both false, and listeners receive a change
        /// event flagged as neither a device read nor a PDO.
        /// </summary>
        internal override void ResetToDefaultValue()
        {
            T oldValue = m_value;
            m_value = DefaultValue;
            HasUpdatedValue = false;
            IsValid = false;
            RaiseUpdateEvent(oldValue, false, false);
        }


        /// <summary>
        /// An offline update changes the value but leaves the entry invalid, so a later identical
        /// Read still raises ValueUpdated.
        /// </summary>
        internal void UpdateValue(T newValue, bool offline, bool isDeviceRead, bool pdo)
        {
            T oldValue = m_value;
            Value = newValue;
            IsValid = !offline;

            RaiseUpdateEvent(oldValue, isDeviceRead, pdo);
        }

        internal void RaiseUpdateEvent(T oldValue, bool isDeviceRead, bool pdo)
        {
            // The new value is captured now, but ScaledValueObj is computed when the work item
            // runs and can reflect a later value. Only NullReferenceException from handlers is
            // swallowed here.
            T newValue = Value;
            ThreadPool.QueueUserWorkItem((o) =>
            {
                if (ValueUpdated != null)
                {
                    try
                    {
                        ValueUpdated(this, new ODEventArgs<T>(Multiplexer, newValue, oldValue, ScaledValueObj, isDeviceRead, pdo));
                    }
                    catch (NullReferenceException) { }
                }

            });
        }

        /// <summary>
        /// Detaches ValueUpdated and ReadComplete subscribers.
        /// </summary>
        public override void Dispose()
        {
            ValueUpdated = null;
            ReadComplete = null;
        }
    }
}
