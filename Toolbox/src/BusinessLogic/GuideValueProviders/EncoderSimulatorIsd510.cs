/*
 * Provides a single shared encoder simulator for Powerlink and EtherCAT with a fixed 1 ms cycle.
 * StartSpecific creates the HighPerfTimer once and runs Process on a thread-pool thread. Process
 * loops while the base class's started flag, DirectTransmission, is set, advancing the position by
 * the elapsed timer time. The base Stop clears that flag, so the loop exits and the timer stops;
 * StopSpecific has nothing to do.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    public class EncoderSimulatorIsd510 : EncoderSimulator
    {
        /// <summary>
        /// Private constructor for singleton.
        /// </summary>
        private EncoderSimulatorIsd510()
        {
        }

        /// <summary>
        /// Singleton for EncoderSimulatorIsd510.
        /// </summary>
        public static EncoderSimulatorIsd510 Instance
        {
            get
            {
                return NestedSingleton.instance;
            }
        }

        #region Timer for process
        private HighPerfTimer m_timer;

        protected override void Process()
        {
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
                m_timer.Start();
                double lastTime = m_timer.Elapsed;
                while (this.DirectTransmission)
                {
                    Thread.Sleep(1);
                    double deltaTime = m_timer.Elapsed;

                    // UpdatePosition treats the difference as cycles and multiplies it by
                    // CycleTime_s. A delta of 2 becomes 0.002 s, which at 360 degrees per second
                    // adds 0.72 degrees.
                    UpdatePosition(deltaTime - lastTime);

                    lastTime = deltaTime;
                }
            }
            finally
            {
                // Stops the timer even if UpdatePosition throws.
                m_timer.Stop();
            }
        } 
        #endregion Timer for process

        /// <summary>
        /// The electronic cycle time of an ISD510.
        /// </summary>
        public override double CycleTime_us
        {
            get
            {
                return 1000;
            }
        }

        /// <summary>
        /// Returns the same 0.001 that the base would compute from CycleTime_us of 1000 divided by
        /// 1000000.
        /// </summary>
        public override double CycleTime_s
        {
            get
            {
                return 0.001;
            }
        }

        /// <summary>
        /// Start rotating, generating new angle values.
        /// </summary>
        protected override bool StartSpecific()
        {
            // The timer is kept and reused across later starts.
            if (m_timer == null)
            {
                m_timer = new HighPerfTimer();
            }
            ThreadPool.QueueUserWorkItem(o =>
            {
                Process();
            });
            return true;
        }

        /// <summary>
        /// Stop rotating.
        /// </summary>
        public override void StopSpecific()
        {
        }

        public override bool SupportsBusType(Dorrevia.Toolbox.BusinessLogic.enumBusType busType)
        {
            return busType == Dorrevia.Toolbox.BusinessLogic.enumBusType.EplBus
                  || busType == Dorrevia.Toolbox.BusinessLogic.enumBusType.EtherCATBus;
        }

        public override IEnumerable<DriveDevice> TargetDrives
        {
            get
            {
                // Both accessors throw, so callers must not use TargetDrives on this simulator.
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #region Singleton container
        class NestedSingleton
        {
            private NestedSingleton()
            {
            }

            /// <summary>
            /// Created once, during type initialization of the nested class, which the runtime runs
            /// only once even when several threads reach it.
            /// </summary>
            internal static readonly EncoderSimulatorIsd510 instance = new EncoderSimulatorIsd510();
        } 
        #endregion Singleton container
    }
}
