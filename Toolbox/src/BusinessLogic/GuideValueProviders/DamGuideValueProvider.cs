/*
 * Keeps at most one provider per DamDevice in a static dictionary guarded by a static lock.
 * GetProvider creates entries on first request. A DeviceRemoved subscription and Clean dispose
 * entries and drop them. Each provider owns a timer that, once Start arms it, reads the position
 * and velocity reference multiplexers from the device, but only while the device is online. Values
 * arriving through OnValueUpdated for those two multiplexers are handed to the base class's update
 * methods on thread-pool threads.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.Util;
using System.Collections.Generic;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    internal class DamGuideValueProvider : DeviceGuideValueProvider<DamDevice>
    {
        /// <summary>
        /// Guards currentControls; every static member, including the queued removal work, takes it
        /// before touching the dictionary.
        /// </summary>
        private static object staticSyncLock = new object();
        private static Dictionary<DamDevice, DamGuideValueProvider> currentControls = new Dictionary<DamDevice, DamGuideValueProvider>();

        private Timer timer;

        static DamGuideValueProvider()
        {
            DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
        }

        static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            // Removal runs on a thread-pool thread, so the entry can still be present for a short
            // time after DeviceRemoved returns.
            ThreadPool.QueueUserWorkItem(o =>
            {
                lock (staticSyncLock)
                {
                    // Devices of other types are ignored here.
                    if (e.device is DamDevice && currentControls.ContainsKey(e.device as DamDevice))
                    {
                        currentControls[e.device as DamDevice].Dispose();
                        currentControls.Remove(e.device as DamDevice);
                    }
                }
            });
        }

        internal static void Clean()
        {
            lock (staticSyncLock)
            {
                // Copies the keys so that entries can be removed inside the loop; removing from
                // the dictionary while enumerating its Keys directly would throw
                // InvalidOperationException.
                var devs = new List<DamDevice>(currentControls.Keys);
                foreach (var dev in devs)
                {
                    if (dev.Disposed)
                    {
                        currentControls[dev].Dispose();
                        currentControls.Remove(dev);
                    }
                }
                devs.Clear();
            }
        }

        /// <summary>
        /// Precondication check.
        /// </summary>
        /// <param name="device">Device to be checked.</param>
        /// <returns>True if the guide value provider is initialized for a given device.</returns>
        public static bool IsGuideValueProviderInitialized(DamDevice device)
        {
            lock (staticSyncLock)
            {
                return currentControls.ContainsKey(device);
            }
        }

        /// <summary>
        /// Factory method for keeping one control for one drive.
        /// </summary>
        /// <param name="device">A drive device.</param>
        /// <returns>Guide value provider for a single drive.</returns>
        public static DamGuideValueProvider GetProvider(DamDevice device)
        {
            lock (staticSyncLock)
            {
                // A null device makes ContainsKey throw ArgumentNullException.
                if (!currentControls.ContainsKey(device))
                {
                    currentControls.Add(device, new DamGuideValueProvider(device));
                }
                return currentControls[device];
            }
        }

        /// <summary>
        /// Drive device property for DriveGuideValueProdvider.
        /// </summary>
        public override DamDevice Device { get; protected set; }

        /// <summary>
        /// Constructor for a drive guide value provider.
        /// </summary>
        /// <param name="device">A drive device that is to be controled.</param>
        public DamGuideValueProvider(DamDevice device)
            : base(device)
        {
            // Created without a due time, so the callback does not run until Start calls Change.
            timer = new Timer(GuideValueReferencePolling);
        }

        void GuideValueReferencePolling(object sender)
        {
            // When the device is not online, a tick does nothing.
            if (DeviceManager.Instance.DeviceOnlineState(Device) == Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
            {
                Device.Read(guideValuePositionReferenceMux);
                Device.Read(guideValueVelocityReferenceMux);
            }
        }

        public override bool Start()
        {
            // Polling every 300 ms is armed only on Powerlink or EtherCAT with cyclic
            // communication off, or on ProfiNet. On other buses the timer stays idle and only
            // base.Start runs.
            if ((BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication == false)
             || (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus && BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication == false)
             || BusManager.Instance.CurrentBusType == enumBusType.ProfiNetBus)
            {
                lock (m_stateLock)
                {
                    timer.Change(0, 300);
                }
            }

            return base.Start();
        }
        public override void Stop()
        {
            lock (m_stateLock)
            {
                // A due time of 0 with an infinite period runs the callback once more right away,
                // then stops the timer.
                timer.Change(0, Timeout.Infinite);
            }

            base.Stop();
        }
        /// <inheritdoc/>
        public override bool SupportsBusType(enumBusType busType)
        {
            return busType == enumBusType.EplBus
                || busType == enumBusType.EtherCATBus
                || busType == enumBusType.ProfiNetBus;
        }

        /// <inheritdoc/>
        public override bool SupportsBus(IDeviceBus bus)
        {
            return bus != null && SupportsBusType(bus.BusType);
        }

        /// <inheritdoc/>
        /// <param name="e">Used generic parameter type must be compatible with table's field type.</param>
        public override void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            // The as-casts assume T is uint for the position multiplexer and float for the
            // velocity one; another T yields null.
            if (e.Multiplexer == guideValuePositionReferenceMux)
            {
                ThreadPool.QueueUserWorkItem(o =>OnPositionUpdated((e as ODEventArgs<uint>).Value));
                return;
            }

            if (e.Multiplexer == guideValueVelocityReferenceMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnVelocityUpdated((e as ODEventArgs<float>).Value));
                return;
            }
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Disposes only the timer; Instance_DeviceRemoved and Clean remove the dictionary
            // entry themselves.
            timer.Dispose();
        }
    }
}
