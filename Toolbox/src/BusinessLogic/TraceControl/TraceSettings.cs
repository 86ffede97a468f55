using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// Um die Klassendefinitions-Datei etwas übersichtlicher zu gestalten, sind die Flags nun in eine eigene Klasse ausgelagert worden.
    /// </summary>
    public class TraceSettings
    {
        /// <summary>
        /// Der Rückgabewert dieses Feldes ist zusammengesetzt aus verschiedenen Einstellungen.
        /// </summary>
        TraceControlFlags m_flags;
        /// <summary>
        /// Backing list for Signals; only the Add/Remove methods change it, and each change resyncs
        /// ChannelCount in the flags.
        /// </summary>
        List<SignalDescriptor> m_signals;

        /// <summary>
        /// Read-only view over m_signals, created once in the constructor, so it reflects later
        /// adds and removes.
        /// </summary>
        public readonly ReadOnlyCollection<SignalDescriptor> Signals;

        /// <summary>
        /// Um sicherzustellen, dass nur das TraceControl-Singleton-Objekt ein TraceSettings-Objekt öffentlich zugänglich machen kann, darf niemand anderes es erstellen können. Das Konstruktor ist demgemäß als internal gekennzeichnet.
        /// </summary>
        internal TraceSettings()
        {
            m_flags = TraceControlFlags.Parse(0);
            m_signals = new List<SignalDescriptor>();
            this.Signals = m_signals.AsReadOnly();

            this.TriggerSlope = TriggerSlope.Rising;
        }

        public byte ChannelCount
        {
            get { return this.m_flags.ChannelCount; }
            set { this.m_flags.ChannelCount = value; }
        }

        public TaskLevel TaskLevel
        {
            get { return this.m_flags.TaskLevel; }
            set { this.m_flags.TaskLevel = value; }
        }

        public ushort MultipleTraceCount
        {
            // A stored count of 0 reads back as 1, so callers always see at least one trace.
            get { return (ushort)(this.m_flags.MultipleTraceCount > 0 ? this.m_flags.MultipleTraceCount : 1); }
            set { this.m_flags.MultipleTraceCount = value; }
        }

        public int PWMSwitchingFrequency { get; set; }

        public Device Device { get; set; }

        public bool TriggeringEnabled
        {
            // Triggering is on only when the flags mode is exactly 1; any other mode value reads
            // as disabled.
            get { return this.m_flags.Mode == 1; }
            set { this.m_flags.Mode = (byte)(value ? 1 : 0); }
        }

        public TriggerSlope TriggerSlope
        {
            get { return this.m_flags.TriggerSlope; }
            set { this.m_flags.TriggerSlope = value; }
        }

        public ushort SampleCount { get; set; } 

        public ushort Prescaler { get; set; }
        public ushort PreTriggerCount { get; set; }
        public double TriggerLevel { get; set; }

        
        public bool HasTriggered { get { return this.m_flags.HasTriggered; } }
        public bool DataReady { get { return this.m_flags.DataReady; } }
        public bool Acquiring { get { return this.m_flags.Acquiring; } }

        public ushort MaxTraceLen { get; private set; }

        /// <summary>
        /// Das Feld enthält die Id des Signals, das zum Trigger verwendet wird.
        /// </summary>
        public uint TriggerVarId { get; set; }

        public TraceUiSettings UiSettings { get; set; }
        
        public bool AddSignalDescriptor(SignalDescriptor descriptor)
        {
            if (descriptor == null || descriptor == TraceControl.InvalidDescriptor)
                return false;

            // At most 8 signals are accepted; the ninth add returns false and leaves the list
            // unchanged.
            if (this.m_signals.Count >= 8)
                return false;

            // Contains uses SignalDescriptor.Equals, so a descriptor with the same SignalId and a
            // null Tag on either side counts as a duplicate.
            if (this.m_signals.Contains(descriptor))
                return false;

            this.m_signals.Add(descriptor);
            this.ChannelCount = (byte)this.m_signals.Count;

            return true;
        }

        public void RemoveSignalDescriptor(SignalDescriptor descriptor)
        {
            if (this.m_signals.Contains(descriptor))
            {
                this.m_signals.Remove(descriptor);
                this.ChannelCount = (byte)this.m_signals.Count;
            }
        }

        public void RemoveAllSignalDescriptors()
        {
            this.m_signals.Clear();
            this.ChannelCount = 0;
        }


        public void Clear()
        {
            this.RemoveAllSignalDescriptors();

            this.SampleCount = 0;

            // The flags are rebuilt from 0, which also drops mode, task level, multiple trace
            // count and status bits; the slope is set again afterwards because the constructor
            // sets it to Rising too.
            this.m_flags = TraceControlFlags.Parse(0);
            this.TriggerSlope = TriggerSlope.Rising;

            this.Prescaler = 0;
            this.PreTriggerCount = 0;
            this.TriggerLevel = 0;
        }

        public ushort GetTraceFlagsWord()
        {
            return this.m_flags.ToValue();
        }

        public void ParseTraceFlagsWord(ushort traceFlags)
        {
            this.m_flags.ParseValue(traceFlags);
        }

        public void ParseTraceFlagsStatus(ushort traceFlags)
        {
            this.m_flags.ParseStatusValue(traceFlags);
        }

        /// <summary>
        /// We need to call this method as soon as the current trace is stopped to reset all status values to neutral.
        /// Also, we need to make sure, that we don't reset the flags in any other situation where we would transmit wrong trace control values to the drive.
        /// </summary>
        internal void ResetStatusValues()
        {
            this.m_flags.ResetStatusValues();
        }

        public TraceSettings Copy()
        {
            // The clone gets its own copy of the flags and its own signal list.
            // UiSettings stays shared between the original and the clone.
            var clone = new TraceSettings();
            clone.m_flags = this.m_flags.GetCopy();
            clone.m_signals.AddRange(this.m_signals);
            clone.PWMSwitchingFrequency = this.PWMSwitchingFrequency;
            clone.Device = this.Device;
            clone.SampleCount = this.SampleCount;
            clone.Prescaler = this.Prescaler;
            clone.PreTriggerCount = this.PreTriggerCount;
            clone.TriggerLevel = this.TriggerLevel;
            clone.MaxTraceLen = this.MaxTraceLen;
            clone.TriggerVarId = this.TriggerVarId;
            clone.UiSettings = this.UiSettings;
            return clone;
        }
    }
}
