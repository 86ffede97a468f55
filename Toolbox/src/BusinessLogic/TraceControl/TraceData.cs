/*
 * Holds the scaled samples of one or more traces, with one dictionary per trace that maps each
 * signal to its sample array. Parse decodes interleaved 32-bit integers into the trace chosen by
 * SelectedTrace. ParseF splits a buffer into MultipleTraceCount equal blocks and decodes each
 * block's floats into ScaledValues[n]. Trim copies a sample range of the selected trace only.
 * Setting TimeStamps also recomputes the first and last trigger timestamps.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    public class TraceData
    {
        /// <summary>
        /// Indexed by trace number; each dictionary maps a signal to its scaled samples. ParseF
        /// writes to indices 0 to MultipleTraceCount-1, so the array must be at least that long.
        /// </summary>
        public Dictionary<SignalDescriptor, double[]>[] ScaledValues;
        public int SelectedTrace;

        public string Comment { get; set; }

        public int TriggerPointIndex { get; set; }

        public DateTime StartOfTracingTimestamp { get; set; }

        private long[] m_timeStamps;
        /// <summary>
        /// FirstTriggerTimestamp and LastTriggerTimestamp are set only here, as the minimum and
        /// maximum of the array, or as 0 for null or empty.
        /// </summary>
        public long[] TimeStamps
        {
            get { return this.m_timeStamps; }
            set
            {
                this.m_timeStamps = value;
                if (this.m_timeStamps == null || this.m_timeStamps.Length == 0)
                {
                    this.FirstTriggerTimestamp = 0;
                    this.LastTriggerTimestamp = 0;
                }
                else
                {
                    this.FirstTriggerTimestamp = this.m_timeStamps.Min();
                    this.LastTriggerTimestamp = this.m_timeStamps.Max();
                }
            }
        }

        public long FirstTriggerTimestamp { get; private set; }

        public long LastTriggerTimestamp { get; private set; }

        /// <summary>
        /// Creates one empty trace; assigning TimeStamps through the property sets both trigger
        /// timestamps to 0.
        /// </summary>
        public TraceData()
        {
            this.ScaledValues = new Dictionary<SignalDescriptor, double[]>[1];
            this.ScaledValues[0] = new Dictionary<SignalDescriptor, double[]>();
            this.Comment = string.Empty;
            this.TimeStamps = new long[0];
        }

        /// <summary>
        /// Creates nOfTraces empty dictionaries, one for each trace index.
        /// </summary>
        public TraceData(ushort nOfTraces)
        {
            this.ScaledValues = new Dictionary<SignalDescriptor, double[]>[nOfTraces];
            for (int i = 0; i < nOfTraces; i++)
            {
                this.ScaledValues[i] = new Dictionary<SignalDescriptor, double[]>();
            }
            this.Comment = string.Empty;
            this.TimeStamps = new long[0];
        }

        /// <summary>
        /// Pairs signals and value arrays by position, so the two lists must have the same order.
        /// Dictionary.Add throws if a signal is already in that trace.
        /// </summary>
        public void AddTrace(TraceSettings settings, List<double[]> values, int selectedTrace)
        {
            if (settings.Signals.Count != values.Count) { throw new ArgumentException(); }
            for (int i = 0; i < settings.Signals.Count; i++)
            {
                this.ScaledValues[selectedTrace].Add(settings.Signals[i], values[i]);
            }
        }

        public void Parse(TraceSettings settings, ScalingInfo scalingInfo, byte[] rawBytes)
        {
            if (rawBytes.Length % 4 != 0) { throw new Exception(); } //probably logic error
            var valuesInt = new Dictionary<SignalDescriptor, int[]>();
            foreach (var s in settings.Signals)
            {
                valuesInt.Add(s, new int[settings.SampleCount]);
            }
            // Samples are sample-major: each group of ChannelCount integers holds one sample per
            // channel.
            var intRows = new int[settings.SampleCount * settings.ChannelCount];
            // BitArray.CopyTo into an int array packs 32 bits per element, starting from bit 0 of
            // the first byte, so each 4-byte group is read little-endian whatever the host order
            // is.
            var tempBitArr = new BitArray(rawBytes); //because the most-maddeningly illogical conversion pattern in BitConverter.ToInt32()
            tempBitArr.CopyTo(intRows, 0);
            for (int i = 0; i < intRows.Length; i += settings.ChannelCount)
            {
                for (int j = 0; j < settings.ChannelCount; j++)
                {
                    // With 2 channels, [a0, b0, a1, b1] gives Signals[0] the values [a0, a1] and
                    // Signals[1] the values [b0, b1].
                    int val = intRows[i + j];
                    // nasty fix to handle the unsigned analog input values
                    if (settings.Signals[j].SignalId == 39 || settings.Signals[j].SignalId == 16450)
                    {
                        // Keeps only the low 16 bits, so a raw -1 becomes 65535.
                        val &= 0xFFFF; //rate limiter input
                    }
                    valuesInt[settings.Signals[j]][i / settings.ChannelCount] = val;
                }
            }
            foreach (var pair in valuesInt)
            {
                // Results go into ScaledValues[SelectedTrace]; parsing into the same trace twice
                // throws on the duplicate signal key.
                this.ScaledValues[this.SelectedTrace].Add(pair.Key, new double[pair.Value.Length]);
                double multiplier = pair.Key.GetMultiplier(scalingInfo);
                for (int i = 0; i < pair.Value.Length; i++)
                {
                    // nasty fix to handle the unsigned counters rescaling values will be wrong! (which it sadly is. fixed perhaps)
                    double val = valuesInt[pair.Key][i];
                    if (pair.Key.SignalId == 0x80000002)
                    {
                        // Reinterprets the int as unsigned, so a raw -1 becomes 4294967295 before
                        // scaling.
                        val = (uint)valuesInt[pair.Key][i];
                    }

                    double rescaledVal = val * multiplier;
                    this.ScaledValues[this.SelectedTrace][pair.Key][i] = rescaledVal;
                }
            }
        }

        public void ParseF(TraceSettings settings, ScalingInfo scalingInfo, byte[] rawBytes, bool scalingOnDeviceOnly)
        {
            List<List<byte>> rows = null;
            Dictionary<SignalDescriptor, float[]> valuesFloat = null;

            ushort count = settings.MultipleTraceCount; // because what we want here is the actual selected trace count
            int traceDataLength = 0;

            // Splitting the data into the amount of traces.
            if (rawBytes.Length % 4 != 0)
            {
                throw new Exception("Error parsing the trace data. The byte count (" + rawBytes.Length + ") does not match the expected data size.");
            }

            // If MultipleTraceCount is 0, this modulo throws DivideByZeroException.
            if (rawBytes.Length % count != 0)
            {
                throw new Exception("Error parsing the trace data. The byte count (" + rawBytes.Length + ") does not match the expected number of traces.");
            }

            // With 2 traces and 96 bytes, trace 0 is bytes 0 to 47 and trace 1 is bytes 48 to 95.
            traceDataLength = rawBytes.Length / count;
            byte[] singleTrace = null;
            for (int n = 0; n < count; n++)
            {
                // retrieve single trace from packed bytes array
                singleTrace = new byte[traceDataLength];
                Array.Copy(rawBytes, n * traceDataLength, singleTrace, 0, traceDataLength);

                valuesFloat = new Dictionary<SignalDescriptor, float[]>();

                // Retrieving and parsing the trace data
                foreach (var s in settings.Signals)
                {
                    valuesFloat.Add(s, new float[settings.SampleCount]);
                }
                rows = new List<List<byte>>();
                for (int i = 0; i < settings.ChannelCount; i++)
                {
                    rows.Add(new List<byte>());
                }
                // The 4-byte words are dealt to channels in turn: with 3 channels, channel 0 gets
                // words 0, 3, 6 and so on.
                for (int i = 0; i < traceDataLength; i += 4) // the cool thing is that we get the parsed signals for free as we go through
                {
                    int j = (i / 4) % settings.ChannelCount; //gives a number from 0 to numberOfSignals-1
                    for (int k = 0; k < 4; k++)
                    {
                        rows[j].Add(singleTrace[i + k]);
                    }
                }
                for (int l = 0; l < rows.Count; l++)
                {
                    var tempBytes = rows[l].ToArray();
                    for (int i = 0; i < rows[l].Count; i += 4)
                    {
                        // BitConverter reads each float in host byte order.
                        float singleVal = BitConverter.ToSingle(tempBytes, i);
                        // Values above decimal.MaxValue, including positive infinity, are capped
                        // at that value. NaN becomes 9999 and negative infinity becomes -9999.
                        if ((float)decimal.MaxValue < singleVal)
                        {
                            singleVal = (float)decimal.MaxValue;
                        }
                        if (float.IsNaN(singleVal))
                        {
                            singleVal = 9999;
                        }
                        else if (float.IsNegativeInfinity(singleVal))
                        {
                            singleVal = -9999;
                        }
                        else if (float.IsPositiveInfinity(singleVal))
                        {
                            singleVal = 9999;
                        }
                        // Channel l maps to Signals[l], and i / 4 is the sample index within that
                        // channel.
                        valuesFloat[settings.Signals[l]][i / 4] = singleVal;
                    }
                }
                foreach (var pair in valuesFloat)
                {
                    this.ScaledValues[n].Add(pair.Key, new double[pair.Value.Length]);
                    for (int i = 0; i < pair.Value.Length; i++)
                    {
                        double scaleValueHere = valuesFloat[pair.Key][i];
                        // When scalingOnDeviceOnly is true, the float is stored unchanged;
                        // otherwise it is multiplied by the signal's multiplier.
                        if (!scalingOnDeviceOnly)
                        {
                            scaleValueHere = scaleValueHere * pair.Key.GetMultiplier(scalingInfo); // scale the raw value
                        }
                        this.ScaledValues[n][pair.Key][i] = scaleValueHere;
                    }
                }
            }
        }

        /// <summary>
        /// Copies samples from start up to but not including end: 10 and 25 give 15 samples. Only
        /// the selected trace is filled, the other traces stay empty, and the timestamps are not
        /// carried over.
        /// </summary>
        public TraceData Trim(int start, int end)
        {
            var trimmedTrace = new TraceData((ushort)this.ScaledValues.Length);
            trimmedTrace.SelectedTrace = this.SelectedTrace;
            int length = end - start;
            foreach (var elt in this.ScaledValues[this.SelectedTrace])
            {
                var array = new double[length];
                Array.Copy(elt.Value, start, array, 0, length);
                trimmedTrace.ScaledValues[this.SelectedTrace].Add(elt.Key, array);
            }
            trimmedTrace.Comment = this.Comment;
            return trimmedTrace;
        }
    }
}
