using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// Called once a trace started by TraceAsync has ended, off the UI thread.
    /// </summary>
    public delegate bool TraceFinishedCallback(Device device, TraceResult result, TraceData data);

    /// <summary>
    /// Runs traces (recordings of device signals) through the drive's trace objects: 0x5000 holds
    /// the control word and the trace parameters, 0x5001/1..8 the signal id of each channel and
    /// 0x5002/0 the recorded samples (REAL32, interleaved by channel, trace after trace). There is
    /// one TraceControl per device.
    /// </summary>
    public class TraceControl
    {
        #region Constants

        private const ushort TRACE_CONTROL_INDEX = 0x5000;
        private const ushort TRACE_SIGNALS_INDEX = 0x5001;
        private const ushort TRACE_DATA_INDEX = 0x5002;

        private const byte SUB_FLAGS = 1;
        private const byte SUB_SAMPLE_COUNT = 2;
        private const byte SUB_START_OF_TRACING_INDEX = 5;
        private const byte SUB_PRESCALER = 8;
        private const byte SUB_PRETRIGGER_COUNT = 9;
        private const byte SUB_TRIGGER_SIGNAL = 10;
        private const byte SUB_TRIGGER_LEVEL = 11;
        private const byte SUB_MAX_SAMPLE_COUNT = 12;
        private const byte SUB_TRIGGER_TIME = 13;

        /// <summary>
        /// Bit 15 of the control word: set to start a trace, read back as "acquiring".
        /// </summary>
        private const ushort FLAG_RUNNING = 0x8000;

        #endregion

        #region Static members

        private static readonly Dictionary<Device, TraceControl> s_traceControls = new Dictionary<Device, TraceControl>();
        private static readonly object s_lock = new object();

        /// <summary>
        /// Returned by GetDescriptor for an unknown signal id.
        /// </summary>
        public static readonly SignalDescriptor InvalidDescriptor = new SignalDescriptor("Invalid", string.Empty, uint.MaxValue)
        {
            VisibleShortName = "Invalid",
            VisibleLongName = "Invalid signal",
            ScalingExpressionString = "1.0",
            DefaultMultiplier = 1
        };

        public static TraceControl GetTraceControl(Device device)
        {
            return GetTraceControl(device, true);
        }

        /// <summary>
        /// Returns the device's TraceControl. With create false, null is returned for a device that
        /// has none yet; a null device always gives null.
        /// </summary>
        public static TraceControl GetTraceControl(Device device, bool create)
        {
            if (device == null)
                return null;

            TraceControl traceControl;
            lock (s_lock)
            {
                if (s_traceControls.TryGetValue(device, out traceControl))
                    return traceControl;
                if (!create)
                    return null;
                traceControl = new TraceControl(device);
                s_traceControls.Add(device, traceControl);
            }

            // The sample memory and the descriptors are read in the background;
            // SignalDescriptorsLoaded and the SignalDescriptorsLoad event tell when they are there.
            ThreadPool.QueueUserWorkItem(o =>
            {
                traceControl.ReadMaxNumSamples();
                traceControl.LoadSignalDescriptors();
            });
            return traceControl;
        }

        /// <summary>
        /// Turns trigger timestamps (file times, 100 ns) into sample offsets relative to the
        /// earliest stamp. Stamps of 0 or less mean "unknown" and get offset 0. The sampling
        /// interval is in µs. Example: stamps {t, t + 5000} at 250 µs give {0, 2}.
        /// </summary>
        public static void AlignSamplesAbsolute(long[] timestamps, int samplingInterval, out int[] offsets)
        {
            if (timestamps == null || timestamps.Length == 0)
            {
                // Without stamps nothing is shifted.
                offsets = new int[] { 0 };
                return;
            }

            offsets = new int[timestamps.Length];
            long[] known = timestamps.Where(t => t > 0).ToArray();
            if (known.Length == 0 || samplingInterval <= 0)
                return;

            long earliest = known.Min();
            for (int i = 0; i < timestamps.Length; i++)
            {
                if (timestamps[i] > 0)
                    offsets[i] = (int)((timestamps[i] - earliest) / (samplingInterval * 10L));
            }
        }

        #endregion

        #region Fields

        private readonly object m_traceLock = new object();
        private volatile bool m_running;
        private volatile bool m_cancel;
        private DateTime m_startOfTracing = DateTime.Now;

        #endregion

        #region Constructor

        private TraceControl(Device device)
        {
            this.Device = device;
            this.TraceSettings = new TraceSettings();
            this.TraceSettings.Device = device;
            this.ScalingInfo = new ScalingInfo();
            this.EnablePolling = true;
            this.PollingCycleLengthMs = 100;
        }

        #endregion

        #region Properties

        public delegate void SignalDescriptorsLoadedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised each time the signal descriptors have been (re)loaded.
        /// </summary>
        public event SignalDescriptorsLoadedEventHandler SignalDescriptorsLoad;

        public Device Device { get; private set; }

        public TraceSettings TraceSettings { get; private set; }

        /// <summary>
        /// The data last traced or loaded for this device.
        /// </summary>
        public TraceData TraceData { get; set; }

        public ScalingInfo ScalingInfo { get; private set; }

        /// <summary>
        /// The traceable signals of the device in the order of its description; null until loaded.
        /// </summary>
        public List<SignalDescriptor> SignalDescriptors { get; private set; }

        /// <summary>
        /// The same descriptors keyed by signal id.
        /// </summary>
        private SignalDescriptorCollection m_descriptorsById;

        public bool SignalDescriptorsLoaded { get; private set; }

        /// <summary>
        /// When false, a started trace is not polled for data ready; the data can be fetched later
        /// with ReadLoadedData.
        /// </summary>
        public bool EnablePolling { get; set; }

        /// <summary>
        /// Time between two reads of the control word while waiting for the data.
        /// </summary>
        public int PollingCycleLengthMs { get; set; }

        /// <summary>
        /// Total sample memory of the device for all channels, as last read.
        /// </summary>
        public ushort MaxNumberOfSamples { get; private set; }

        /// <summary>
        /// True while a trace started here runs, or while the device reports acquiring.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                if (m_running)
                    return true;
                return ReadStatus() && this.TraceSettings.Acquiring;
            }
        }

        /// <summary>
        /// True when the device holds the data of a finished trace.
        /// </summary>
        public bool TraceDataIsLoaded
        {
            get { return ReadStatus() && this.TraceSettings.DataReady && !this.TraceSettings.Acquiring; }
        }

        public bool SupportsTriggerTimestamp
        {
            get { return this.Device.ContainsEntry(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_TRIGGER_TIME)); }
        }

        #endregion

        #region Signal descriptors

        /// <summary>
        /// Reads the traceable signals of the device type from the Config folder
        /// (tracesignals_&lt;type&gt;.xml) and raises SignalDescriptorsLoad. A device type without such a
        /// file has no signals.
        /// </summary>
        public void LoadSignalDescriptors()
        {
            string configFolder = Path.Combine(MainForm.ApplicationFolder ?? string.Empty, "Config");
            string file = Path.Combine(configFolder, "tracesignals_" + this.Device.DeviceType.ToString().ToLower() + ".xml");

            SignalDescriptorCollection descriptors = SignalDescriptorCollection.ParseFrom(file, null);
            if (descriptors == null)
            {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "No trace signals could be read for {0} from {1}.", this.Device, file);
                descriptors = new SignalDescriptorCollection();
            }

            m_descriptorsById = descriptors;
            this.SignalDescriptors = new List<SignalDescriptor>(descriptors);
            this.SignalDescriptorsLoaded = true;

            var handler = this.SignalDescriptorsLoad;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The descriptor of the given signal id, or InvalidDescriptor.
        /// </summary>
        public SignalDescriptor GetDescriptor(uint signalId)
        {
            var descriptors = m_descriptorsById;
            if (descriptors != null && descriptors.Contains(signalId))
                return descriptors[signalId];
            return InvalidDescriptor;
        }

        #endregion

        #region Device parameters

        /// <summary>
        /// Sample period in µs of a task level. Drives below application type 768 run 125 µs /
        /// 1 ms / 10 ms; all other devices 125 / 250 / 500 µs. The table-angle level samples with
        /// the real-time task.
        /// </summary>
        public int GetSamplingRateForTaskLevel(TaskLevel taskLevel)
        {
            bool slowDrive = this.Device.DeviceType == enumDeviceType.Drive &&
                this.Device.FirmwareVersion != null && this.Device.FirmwareVersion.ApplicationTypeCode < 768;
            switch (taskLevel)
            {
                case TaskLevel.RealTime:
                case TaskLevel.TableAngle:
                    return 125;
                case TaskLevel.Fast:
                    return slowDrive ? 1000 : 250;
                case TaskLevel.SlowTask:
                    return slowDrive ? 10000 : 500;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reads the total sample memory (0x5000/12). Offline the value of the device description
        /// is used.
        /// </summary>
        public ushort ReadMaxNumSamples()
        {
            ushort max;
            ODMultiplexer mux = new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_MAX_SAMPLE_COUNT);
            if (this.Device.ReadSync(mux, out max) == 0 && max > 0)
            {
                this.MaxNumberOfSamples = max;
            }
            else
            {
                ODEBasic entry;
                if (this.Device.TryGetParameter(mux, out entry) && entry != null)
                {
                    object value = entry.ValueObj ?? entry.DefaultValueObj;
                    if (value != null)
                        this.MaxNumberOfSamples = Convert.ToUInt16(value);
                }
            }
            return this.MaxNumberOfSamples;
        }

        /// <summary>
        /// The PWM switching frequency follows the real-time task, which runs once per PWM period
        /// (125 µs gives 8000 Hz). It is kept in the trace settings and saved with the trace.
        /// </summary>
        public void ReadPWMSwitchingFrequency()
        {
            int period = GetSamplingRateForTaskLevel(TaskLevel.RealTime);
            this.TraceSettings.PWMSwitchingFrequency = period > 0 ? 1000000 / period : 0;
        }

        public void ResetStartOfTracingTimestamp()
        {
            m_startOfTracing = DateTime.Now;
        }

        /// <summary>
        /// The time of the (first) trigger as a file time: the start of the trace plus the µs the
        /// device reports in 0x5000/13.
        /// </summary>
        public long GetTriggerTimestamp()
        {
            uint triggerTime;
            if (this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_TRIGGER_TIME), out triggerTime) != 0)
                triggerTime = 0;
            return m_startOfTracing.ToFileTime() + triggerTime * 10L;
        }

        /// <summary>
        /// Reads the control word; only its status bits are taken over into the settings.
        /// </summary>
        private bool ReadStatus()
        {
            ushort flags;
            if (this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_FLAGS), out flags) != 0)
                return false;
            this.TraceSettings.ParseTraceFlagsStatus(flags);
            return true;
        }

        /// <summary>
        /// Brings the local running flag in line with the device.
        /// </summary>
        public void SyncRunningStateWithDevice()
        {
            if (ReadStatus() && !this.TraceSettings.Acquiring)
                m_running = false;
        }

        #endregion

        #region Trace

        /// <summary>
        /// Writes the trace settings to the device without starting the trace.
        /// </summary>
        public TraceResult ConfigureTrace()
        {
            TraceSettings settings = this.TraceSettings;
            if (settings.Signals.Count == 0)
                return TraceResult.NoSignals;

            if (this.MaxNumberOfSamples == 0)
                ReadMaxNumSamples();
            if (this.MaxNumberOfSamples > 0 && settings.SampleCount * settings.Signals.Count > this.MaxNumberOfSamples)
                return TraceResult.TooManySamples;

            settings.ChannelCount = (byte)settings.Signals.Count;
            settings.ResetStatusValues();

            bool ok = this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_SAMPLE_COUNT), settings.SampleCount) == 0
                && this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_PRESCALER), (ushort)Math.Max((ushort)1, settings.Prescaler)) == 0
                && this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_PRETRIGGER_COUNT), settings.TriggeringEnabled ? settings.PreTriggerCount : (ushort)0) == 0
                && this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_TRIGGER_SIGNAL), settings.TriggerVarId) == 0
                && this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_TRIGGER_LEVEL), (float)settings.TriggerLevel) == 0;

            for (int i = 0; ok && i < settings.Signals.Count; i++)
            {
                ok = this.Device.WriteSync(new ODMultiplexer(TRACE_SIGNALS_INDEX, (byte)(i + 1)), settings.Signals[i].SignalId) == 0;
            }

            if (ok)
                ok = this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_FLAGS), (ushort)(settings.GetTraceFlagsWord() & ~FLAG_RUNNING)) == 0;

            return ok ? TraceResult.Success : TraceResult.CommunicationError;
        }

        /// <summary>
        /// Starts the configured trace.
        /// </summary>
        public TraceResult StartTrace()
        {
            lock (m_traceLock)
            {
                m_cancel = false;
                ResetStartOfTracingTimestamp();
                this.TraceSettings.ResetStatusValues();
                ushort flags = (ushort)(this.TraceSettings.GetTraceFlagsWord() | FLAG_RUNNING);
                if (this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_FLAGS), flags) != 0)
                    return TraceResult.CommunicationError;
                m_running = true;
                return TraceResult.Success;
            }
        }

        /// <summary>
        /// Waits, reading the control word every PollingCycleLengthMs, until the device reports data
        /// ready, then reads the data.
        /// </summary>
        public TraceResult PollForTraceData(out TraceData data)
        {
            data = null;
            try
            {
                while (true)
                {
                    if (m_cancel)
                        return TraceResult.Cancelled;

                    if (ReadStatus())
                    {
                        if (this.TraceSettings.DataReady && !this.TraceSettings.Acquiring)
                            break;
                        // Neither running nor ready: the trace was stopped on the device.
                        if (!this.TraceSettings.Acquiring && !this.TraceSettings.DataReady)
                            return TraceResult.Cancelled;
                    }
                    else if (!m_running)
                    {
                        return TraceResult.CommunicationError;
                    }

                    Thread.Sleep(Math.Max(1, this.PollingCycleLengthMs));
                }

                return ReadLoadedData(TraceResult.Success, out data);
            }
            finally
            {
                m_running = false;
            }
        }

        /// <summary>
        /// Reads the data of the finished trace from the device. The trace parameters are read back
        /// first, so the settings describe the data even when the trace was started elsewhere. A
        /// previous result other than Success is passed on without reading.
        /// </summary>
        public TraceResult ReadLoadedData(TraceResult previousResult, out TraceData data)
        {
            data = null;
            if (previousResult != TraceResult.Success)
                return previousResult;

            if (!ReadBackSettings())
                return TraceResult.CommunicationError;
            if (this.TraceSettings.Signals.Count == 0 || this.TraceSettings.SampleCount == 0)
                return TraceResult.NoData;

            byte[] rawBytes;
            ODMultiplexer dataMux = new ODMultiplexer(TRACE_DATA_INDEX, 0);
            ODEBasic entry;
            // The cached value of the data object belongs to the previous trace.
            if (this.Device.TryGetParameter(dataMux, out entry) && entry != null)
                entry.IsValid = false;
            if (this.Device.ReadSync(dataMux, out rawBytes) != 0 || rawBytes == null)
                return TraceResult.CommunicationError;
            if (rawBytes.Length == 0)
                return TraceResult.NoData;

            TraceSettings settings = this.TraceSettings;
            if (rawBytes.Length != settings.MultipleTraceCount * settings.SampleCount * settings.ChannelCount * 4)
                return TraceResult.ParseError;

            try
            {
                data = new TraceData(settings.MultipleTraceCount);
                data.ParseF(settings, this.ScalingInfo, rawBytes, m_descriptorsById != null && m_descriptorsById.ScalingOnDeviceOnly);
            }
            catch (Exception e)
            {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "The trace data of {0} could not be parsed: {1}", this.Device, e.Message);
                data = null;
                return TraceResult.ParseError;
            }

            ushort triggerIndex;
            if (this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_START_OF_TRACING_INDEX), out triggerIndex) != 0)
                triggerIndex = 0;
            data.TriggerPointIndex = settings.TriggeringEnabled ? triggerIndex : -1;
            data.StartOfTracingTimestamp = m_startOfTracing;
            data.TimeStamps = new long[] { SupportsTriggerTimestamp ? GetTriggerTimestamp() : m_startOfTracing.ToFileTime() };
            return TraceResult.Success;
        }

        /// <summary>
        /// Reads the trace parameters and channel signal ids from the device into the settings.
        /// </summary>
        private bool ReadBackSettings()
        {
            TraceSettings settings = this.TraceSettings;
            ushort flags, sampleCount, prescaler, preTrigger;
            uint triggerId;
            float triggerLevel;
            if (this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_FLAGS), out flags) != 0
                || this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_SAMPLE_COUNT), out sampleCount) != 0
                || this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_PRESCALER), out prescaler) != 0
                || this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_PRETRIGGER_COUNT), out preTrigger) != 0
                || this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_TRIGGER_SIGNAL), out triggerId) != 0
                || this.Device.ReadSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_TRIGGER_LEVEL), out triggerLevel) != 0)
                return false;

            // The channel count in the flags decides how many channel ids are read; the settings'
            // signal list is rebuilt from them.
            settings.ParseTraceFlagsWord(flags);
            byte channels = settings.ChannelCount;
            var signals = new List<SignalDescriptor>();
            for (byte i = 1; i <= channels; i++)
            {
                uint signalId;
                if (this.Device.ReadSync(new ODMultiplexer(TRACE_SIGNALS_INDEX, i), out signalId) != 0)
                    return false;
                SignalDescriptor descriptor = GetDescriptor(signalId);
                if (descriptor.Equals(InvalidDescriptor))
                    return false;
                signals.Add(descriptor);
            }

            settings.RemoveAllSignalDescriptors();
            foreach (var descriptor in signals)
                settings.AddSignalDescriptor(descriptor);
            settings.ParseTraceFlagsWord(flags);
            settings.SampleCount = sampleCount;
            settings.Prescaler = prescaler;
            settings.PreTriggerCount = preTrigger;
            settings.TriggerVarId = triggerId;
            settings.TriggerLevel = triggerLevel;
            return true;
        }

        /// <summary>
        /// Configures, starts and waits for a trace on the calling thread.
        /// </summary>
        public TraceResult TraceSync(out TraceData data)
        {
            data = null;
            if (m_running)
                return TraceResult.Busy;
            TraceResult result = ConfigureTrace();
            if (result == TraceResult.Success)
                result = StartTrace();
            if (result == TraceResult.Success)
                result = PollForTraceData(out data);
            if (result == TraceResult.Success)
                this.TraceData = data;
            return result;
        }

        /// <summary>
        /// Configures and starts a trace and returns at once. With polling enabled, the data is read
        /// in the background and handed to the callback (which may be null).
        /// </summary>
        public TraceResult TraceAsync(TraceFinishedCallback callback)
        {
            if (m_running)
                return TraceResult.Busy;
            TraceResult result = ConfigureTrace();
            if (result == TraceResult.Success)
                result = StartTrace();
            if (result != TraceResult.Success)
            {
                if (callback != null)
                    ThreadPool.QueueUserWorkItem(o => callback(this.Device, result, null));
                return result;
            }

            if (this.EnablePolling)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    TraceData data;
                    TraceResult pollResult = PollForTraceData(out data);
                    if (pollResult == TraceResult.Success)
                        this.TraceData = data;
                    if (callback != null)
                        callback(this.Device, pollResult, data);
                });
            }
            else
            {
                m_running = false;
            }
            return TraceResult.Success;
        }

        /// <summary>
        /// Stops a running trace: the control word is written with the running bit cleared. Returns
        /// false only when that write fails.
        /// </summary>
        public bool CancelTrace()
        {
            m_cancel = true;
            if (!ReadStatus() || !this.TraceSettings.Acquiring)
            {
                m_running = false;
                return true;
            }
            ushort flags = (ushort)(this.TraceSettings.GetTraceFlagsWord() & ~FLAG_RUNNING & 0x1EFF);
            bool ok = this.Device.WriteSync(new ODMultiplexer(TRACE_CONTROL_INDEX, SUB_FLAGS), flags) == 0;
            if (ok)
                m_running = false;
            return ok;
        }

        #endregion
    }
}
