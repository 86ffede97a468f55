using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Untyped part of an object dictionary entry: its address, its description from the device
    /// configuration and its validity. The value itself lives in ObjectDictionaryEntry&lt;T&gt;.
    /// </summary>
    public abstract class ODEBasic : IDisposable
    {
        private readonly ODMultiplexer m_multiplexer;
        private ODMultiplexer m_mappedPnMultiplexer;
        private List<string> m_choiceListNames = new List<string>();

        protected ODEBasic(ushort index, byte subindex, bool hasDefaultValue)
        {
            m_multiplexer = new ODMultiplexer(index, subindex);
            HasDefaultValue = hasDefaultValue;
            Name = string.Empty;
            Description = string.Empty;
            Unit = string.Empty;
            Comment = string.Empty;
            Access = AccessType.rw;
            IsVisible = true;
        }

        protected ODEBasic(ushort index, bool hasDefaultValue)
            : this(index, 0, hasDefaultValue)
        {
        }

        public ODMultiplexer Multiplexer
        {
            get { return m_multiplexer; }
        }

        /// <summary>
        /// Address the entry is reached under on PROFINET; the entry's own address unless the
        /// configuration maps it elsewhere.
        /// </summary>
        public ODMultiplexer MappedPnMultiplexer
        {
            get { return m_mappedPnMultiplexer ?? m_multiplexer; }
            set { m_mappedPnMultiplexer = value; }
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Help text of the entry.
        /// </summary>
        public string Comment { get; set; }

        public AccessType Access { get; set; }

        public bool IsVisible { get; set; }

        public bool HasDefaultValue { get; private set; }

        /// <summary>
        /// Set whenever a value was taken over (read, written or updated).
        /// </summary>
        public bool HasUpdatedValue { get; protected set; }

        /// <summary>
        /// True when the value is known to match the device.
        /// </summary>
        public bool IsValid { get; set; }

        public uint LastReadAbortCode { get; set; }

        public uint LastWriteAbortCode { get; set; }

        public IOdeScaler Scaler { get; set; }

        public bool IsScaled
        {
            get { return Scaler != null && !Scaler.IsIdentity; }
        }

        /// <summary>
        /// Names of the allowed values, in the order of the typed entry's AllowedValues.
        /// </summary>
        public List<string> ChoiceListNames
        {
            get { return m_choiceListNames; }
        }

        public abstract bool IsArray { get; }

        public abstract int ArrayLength { get; }

        public abstract Type ValueType { get; }

        public abstract object ValueObj { get; }

        public abstract object ScaledValueObj { get; }

        public abstract object DefaultValueObj { get; }

        public abstract object Scale(object value);

        public abstract object ReverseScale(object value);

        public abstract void AddEventListener(IOdeValueChangedEventListener listener);

        public abstract void RemoveEventListener(IOdeValueChangedEventListener listener);

        internal abstract void ResetToDefaultValue();

        public abstract void Dispose();
    }
}
