using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CANopen;
using CanApi2;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders {
    /// <summary>An implementation of an encoder simulated (as the Canopen ISD410 encoder). Singleton class.</summary>
    public class EncoderSimulatorIsd410 : EncoderSimulator {
        /// <summary>
        /// Defines a nested singleton class that allows us to implement lazy loading.
        /// This is how the singleton approach is recommended implemented.
        /// </summary>
        private class NestedSingleton {
            /// <summary>Prevents instantiation of this class.</summary>
            private NestedSingleton() {
            }

            /// <summary>The singleton.</summary>
            internal static readonly EncoderSimulatorIsd410 instance = new EncoderSimulatorIsd410();
        }

        /// <summary>The CobId of the emitter in the simulation.</summary>
        private volatile uint m_cobId;

        /// <summary>
        /// The timer is created on the first start and reused afterwards. Process measures each
        /// cycle's expected arrival against its Elapsed value.
        /// </summary>
        private HighPerfTimer m_timer;
        private long callBacks;
        private double error;
        private TCANMsg msg;

        /// <summary>Constructs a new instance of the ISD 410 encoder simulation class.</summary>
        private EncoderSimulatorIsd410() {
            // The default emitter id is 0x40. The CobId setter accepts only values up to 0x7F.
            m_cobId = 0x40;
            msg = new TCANMsg();
            msg.Data = new byte[8];
            // Only six of the eight data bytes are sent: two for position, two for the timestamp
            // and two for the checksum.
            msg.Len = 6;
        }

        /// <summary>Gets an instance: singleton pattern.</summary>
        public static EncoderSimulatorIsd410 Instance {
            get { return NestedSingleton.instance; }
        }

        /// <summary>Gets or sets the CobId of the emitter in the simulation.</summary>
        public uint CobId {
            get { return m_cobId; }
            set {
                // Values above 0x7F are ignored silently, so the previous id stays in force.
                if (value <= 0x7F) {
                    m_cobId = value;
                }
            }
        }

        /// <summary>Gets the simulation cycle time in microseconds.</summary>
        public override double CycleTime_us {
            get { return 5000.0; }
        }

        /// <summary>Gets the simulation cycle time in seconds.</summary>
        public override double CycleTime_s {
            get { return 0.005; }
        }

        /// <summary>The actual simulation process. This is run in a separate thread.
        /// <para>Implementation detail: this implementation builds on the assumption that the time synchronization protocol is supporting the encoders.
        /// The syncronization protocol is required to run at 200 Hz, but the implementation also builds on the assumption that is the synchronization
        /// is handled by the CAN drivers.</para>
        /// </summary>
        protected override void Process() {
            // Highest priority is set to narrow the jitter of the Sleep loop below, which paces
            // the 5 ms cycle.
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            m_timer.Start();
            var timestamp = (ushort)0;
            var checksum = (ushort)0;
            var canOpenInterface = new CCANopen();
            // A separate send-only CANopen connection is opened for this thread and closed when
            // the loop ends.
            canOpenInterface.Init(BusManager.Instance.CurrentNetName,
                                  Application.ProductName + "EncoderSim",
                                  0,
                                  BusManager.Instance.CurrentHardware,
                                  false,
                                  EnumMessageRange.SendOnly);
            while (DirectTransmission) {
                UpdatePosition(1.0);
                // Elapsed is scaled by 1000 and wrapped modulo 49999, so the timestamp always fits
                // in a ushort.
                timestamp = (ushort)((m_timer.Elapsed * 1000) % 49999);
                // Subscribers are notified on pool threads, so the send loop does not wait for
                // handlers. Notifications may therefore run concurrently or out of order.
                ThreadPool.QueueUserWorkItem((o) => OnPositionUpdated());
                callBacks++;
                msg.ID = m_cobId;
                // A position in [0, 360) maps to [0, 65535]. For example, 90 degrees becomes
                // 16383. A value of exactly 360 becomes 65535.
                var scaledPosition = (ushort)((CurrentPosition / 360) * UInt16.MaxValue);
                var pos = BitConverter.GetBytes(scaledPosition);
                var ts = BitConverter.GetBytes(timestamp);
                // The checksum stays 0 for the whole loop.
                var crc = BitConverter.GetBytes(checksum);
                pos.CopyTo(msg.Data, 0);
                ts.CopyTo(msg.Data, 2);
                crc.CopyTo(msg.Data, 4);
                canOpenInterface.WriteWithTimePrecision(msg);
                // The target is cumulative rather than per cycle, so lateness in one cycle does
                // not pile up. Cycle 3, for example, targets 14.97 on the timer's scale.
                var expectedArrival = callBacks * 4.99;
                // The loop sleeps at least once even when the target time has already passed.
                do {
                    Thread.Sleep(1);
                } while (m_timer.Elapsed < expectedArrival);
                error = (m_timer.Elapsed - expectedArrival);
            }
            m_timer.Stop();
            canOpenInterface.Close();
        }

        protected override bool StartSpecific() {
            if (m_timer == null) {
                m_timer = new HighPerfTimer();
            }
            // Process runs on a pool thread and keeps looping only while DirectTransmission is
            // true.
            ThreadPool.QueueUserWorkItem((o) => Process());
            return true;
        }

        public override void StopSpecific() {
            // Resetting the counter makes the next run's arrival targets start again from zero.
            // The running loop still reads this counter, so a reset during a run moves its
            // targets.
            callBacks = 0;
        }

        /// <summary>Supports this bus type? True/false.</summary>
        /// <param name="busType">Type of the bus.</param>
        /// <returns>Supports this bus type? True/false.</returns>
        public override bool SupportsBusType(enumBusType busType) {
            return busType == enumBusType.CanBus;
        }

        public override IEnumerable<DriveDevice> TargetDrives {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
    }
}
