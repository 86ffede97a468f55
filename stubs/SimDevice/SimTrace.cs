// Stand-in for the trace recorder in a drive's firmware: objects 0x5000 (trace control), 0x5001
// (channel signal ids) and 0x5002 (recorded data) of a simulated node. A write of the control word
// with bit 15 set starts recording the current values of the node's own objects named by the signal
// ids ((index << 8) | sub-index); the samples end up as REAL32 values in 0x5002/0. Written from what
// the Toolbox's TraceControl reads and writes (see the trace objects spec of the Scope part).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dorrevia.Stubs.Simulation
{
    public class SimTraceRecorder
    {
        private const ushort CONTROL = 0x5000;
        private const ushort SIGNALS = 0x5001;
        private const ushort DATA = 0x5002;
        private const ushort FLAG_TRIGGERED = 0x0100;
        private const ushort FLAG_DATA_READY = 0x4000;
        private const ushort FLAG_RUNNING = 0x8000;

        private readonly SimNode m_node;
        private readonly object m_lock = new object();
        private ushort m_status;
        private int m_runId;

        public SimTraceRecorder(SimNode node)
        {
            m_node = node;
        }

        /// <summary>
        /// To be called after every SDO write to the node.
        /// </summary>
        public void OnWritten(ushort index, byte sub, byte[] data)
        {
            if (index != CONTROL || sub != 1 || data.Length < 2)
            {
                return;
            }
            ushort flags = BitConverter.ToUInt16(data, 0);
            lock (m_lock)
            {
                bool running = (m_status & FLAG_RUNNING) != 0;
                if ((flags & FLAG_RUNNING) != 0)
                {
                    Start(flags);
                }
                else if (running)
                {
                    // Cancel: the run ends without data.
                    m_runId++;
                    m_status = 0;
                    PublishFlags(flags);
                }
                else
                {
                    // Settings only: the status of the last run stays readable.
                    PublishFlags(flags);
                }
            }
        }

        private void Start(ushort flags)
        {
            int runId = ++m_runId;
            m_status = FLAG_RUNNING;
            PublishFlags(flags);
            m_node.SetValue(DATA, 0, new byte[0]);

            int channels = Math.Max(1, Math.Min(8, flags & 0x0F));
            int taskLevel = (flags >> 4) & 0x03;
            bool rising = (flags & 0x0040) != 0;
            bool triggering = (flags & 0x0080) != 0;
            int traces = triggering ? Math.Max(1, (flags >> 9) & 0x0F) : 1;
            int samples = Math.Max(1, (int)ReadU16(2));
            int prescaler = Math.Max(1, (int)ReadU16(8));
            int preTrigger = triggering ? Math.Min(samples - 1, (int)ReadU16(9)) : 0;
            uint triggerSignal = ReadU32(10);
            float triggerLevel = ReadFloat(11);
            uint[] signalIds = new uint[channels];
            for (int c = 0; c < channels; c++)
            {
                signalIds[c] = ReadU32SignalId((byte)(c + 1));
            }

            int periodUs = SamplePeriod(taskLevel) * prescaler;
            m_node.SetValue(CONTROL, 3, BitConverter.GetBytes((ushort)(4 * channels)));
            m_node.SetValue(CONTROL, 4, BitConverter.GetBytes((ushort)Math.Min(ushort.MaxValue, periodUs)));
            m_node.SetValue(CONTROL, 5, BitConverter.GetBytes((ushort)preTrigger));
            m_node.SetValue(CONTROL, 13, BitConverter.GetBytes(0u));

            Thread worker = new Thread(() => Record(runId, flags, channels, signalIds, samples, traces, preTrigger,
                triggering, rising, triggerSignal, triggerLevel, periodUs));
            worker.IsBackground = true;
            worker.Name = "SimTrace node " + m_node.NodeId;
            worker.Start();
        }

        /// <summary>
        /// Samples the channels once per sample period (at least one millisecond of wall time), with
        /// the trigger logic of the real recorder: a ring of pre-trigger samples, then the rest.
        /// </summary>
        private void Record(int runId, ushort flags, int channels, uint[] signalIds, int samples, int traces,
            int preTrigger, bool triggering, bool rising, uint triggerSignal, float triggerLevel, int periodUs)
        {
            List<float> result = new List<float>(samples * channels * traces);
            DateTime start = DateTime.Now;
            int sleepMs = Math.Max(1, periodUs / 1000);
            for (int t = 0; t < traces; t++)
            {
                Queue<float[]> pre = new Queue<float[]>();
                List<float[]> post = new List<float[]>();
                float previous = float.NaN;
                bool triggered = !triggering;
                while (post.Count < samples - (triggering ? preTrigger : 0))
                {
                    if (!StillRunning(runId))
                    {
                        return;
                    }
                    float[] row = new float[channels];
                    for (int c = 0; c < channels; c++)
                    {
                        row[c] = ReadSignal(signalIds[c]);
                    }
                    if (triggered)
                    {
                        post.Add(row);
                    }
                    else
                    {
                        float level = ReadSignal(triggerSignal);
                        bool crossed = !float.IsNaN(previous) &&
                            (rising ? (previous < triggerLevel && level >= triggerLevel) : (previous > triggerLevel && level <= triggerLevel));
                        previous = level;
                        if (crossed && pre.Count >= preTrigger)
                        {
                            triggered = true;
                            post.Add(row);
                            lock (m_lock)
                            {
                                if (!StillRunning(runId))
                                {
                                    return;
                                }
                                m_status |= FLAG_TRIGGERED;
                                PublishFlags(flags);
                                if (t == 0)
                                {
                                    uint us = (uint)(DateTime.Now - start).TotalMilliseconds * 1000;
                                    m_node.SetValue(CONTROL, 13, BitConverter.GetBytes(us));
                                }
                            }
                        }
                        else
                        {
                            pre.Enqueue(row);
                            if (pre.Count > preTrigger)
                            {
                                pre.Dequeue();
                            }
                        }
                    }
                    Thread.Sleep(sleepMs);
                }
                if (triggering)
                {
                    foreach (float[] row in pre)
                    {
                        result.AddRange(row);
                    }
                }
                foreach (float[] row in post)
                {
                    result.AddRange(row);
                }
            }

            byte[] bytes = new byte[result.Count * 4];
            for (int i = 0; i < result.Count; i++)
            {
                Array.Copy(BitConverter.GetBytes(result[i]), 0, bytes, i * 4, 4);
            }
            lock (m_lock)
            {
                if (!StillRunning(runId))
                {
                    return;
                }
                m_node.SetValue(DATA, 0, bytes);
                m_status = (ushort)((m_status & FLAG_TRIGGERED) | FLAG_DATA_READY);
                PublishFlags(flags);
            }
        }

        private bool StillRunning(int runId)
        {
            return runId == m_runId && (m_status & FLAG_RUNNING) != 0;
        }

        /// <summary>
        /// Settings bits (0-7, 9-12) as last written, status bits (8, 14, 15) of the recorder.
        /// </summary>
        private void PublishFlags(ushort written)
        {
            ushort value = (ushort)((written & 0x1EFF) | m_status);
            m_node.SetValue(CONTROL, 1, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Sample period in µs of a task level, as the firmware runs its tasks.
        /// </summary>
        private int SamplePeriod(int taskLevel)
        {
            bool slowDrive = m_node.ApplicationTypeCode < 0x300;
            switch (taskLevel)
            {
                case 2:
                    return slowDrive ? 1000 : 250;
                case 3:
                    return slowDrive ? 10000 : 500;
                default:
                    return 125;
            }
        }

        private ushort ReadU16(byte sub)
        {
            SimObject obj = m_node.GetObject(CONTROL, sub);
            return obj != null && obj.Value.Length >= 2 ? BitConverter.ToUInt16(obj.Value, 0) : (ushort)0;
        }

        private uint ReadU32(byte sub)
        {
            SimObject obj = m_node.GetObject(CONTROL, sub);
            return obj != null && obj.Value.Length >= 4 ? BitConverter.ToUInt32(obj.Value, 0) : 0u;
        }

        private uint ReadU32SignalId(byte sub)
        {
            SimObject obj = m_node.GetObject(SIGNALS, sub);
            return obj != null && obj.Value.Length >= 4 ? BitConverter.ToUInt32(obj.Value, 0) : 0u;
        }

        private float ReadFloat(byte sub)
        {
            SimObject obj = m_node.GetObject(CONTROL, sub);
            return obj != null && obj.Value.Length >= 4 ? BitConverter.ToSingle(obj.Value, 0) : 0f;
        }

        /// <summary>
        /// Current value of the object a signal id names, as float; 0 for an unknown object.
        /// </summary>
        private float ReadSignal(uint signalId)
        {
            SimObject obj = m_node.GetObject((ushort)(signalId >> 8), (byte)(signalId & 0xFF));
            if (obj == null || obj.Value == null)
            {
                return 0f;
            }
            byte[] v = obj.Value;
            switch (obj.DataType)
            {
                case 0x01:
                case 0x05: return v.Length >= 1 ? v[0] : 0;
                case 0x02: return v.Length >= 1 ? (sbyte)v[0] : 0;
                case 0x03: return v.Length >= 2 ? BitConverter.ToInt16(v, 0) : 0;
                case 0x06: return v.Length >= 2 ? BitConverter.ToUInt16(v, 0) : 0;
                case 0x04: return v.Length >= 4 ? BitConverter.ToInt32(v, 0) : 0;
                case 0x07: return v.Length >= 4 ? BitConverter.ToUInt32(v, 0) : 0;
                case 0x08: return v.Length >= 4 ? BitConverter.ToSingle(v, 0) : 0;
                case 0x11: return v.Length >= 8 ? (float)BitConverter.ToDouble(v, 0) : 0;
                case 0x15: return v.Length >= 8 ? BitConverter.ToInt64(v, 0) : 0;
                case 0x1B: return v.Length >= 8 ? BitConverter.ToUInt64(v, 0) : 0;
                default: return 0f;
            }
        }
    }
}
