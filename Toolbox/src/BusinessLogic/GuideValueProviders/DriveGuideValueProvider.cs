using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Util;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    /// <summary>
    /// Implementation of IGuideValueProvider interface for position reference of the drive devices. 
    /// Implementation of IDisposable interface is specifically designed to give user posibility to change 
    /// guide value provider in a context.
    /// </summary>
    internal class DriveGuideValueProvider : DeviceGuideValueProvider<DriveDevice>
    {
        /// <summary>
        /// Guards currentControls in all static members; device removal, Clean and GetProvider can
        /// run on different threads.
        /// </summary>
        private static object staticSyncLock = new object();
        /// <summary>
        /// Holds at most one provider per device, so every caller of GetProvider for the same
        /// device shares one timer and one set of listeners.
        /// </summary>
        private static Dictionary<DriveDevice, DriveGuideValueProvider> currentControls = new Dictionary<DriveDevice, DriveGuideValueProvider>();

        private Timer timer;

        /// <summary>
        /// Runs once per process, so a removed drive is always dropped from the registry, whether
        /// or not a provider was ever requested for it.
        /// </summary>
        static DriveGuideValueProvider()
        {
            DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
        }

        static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            // The dispose and removal run on a pool thread, so the registry can still hold the
            // device briefly after DeviceRemoved returns.
            ThreadPool.QueueUserWorkItem(o =>
            {
                lock (staticSyncLock)
                {
                    // The is-check is needed because DeviceRemoved fires for every device type,
                    // not only drives.
                    if (e.device is DriveDevice && currentControls.ContainsKey(e.device as DriveDevice))
                    {
                        currentControls[e.device as DriveDevice].Dispose();
                        currentControls.Remove(e.device as DriveDevice);
                    }
                }
            });
        }

        /// <summary>
        /// Disposes and drops providers whose device reports Disposed, covering devices that went
        /// away without a DeviceRemoved event.
        /// </summary>
        internal static void Clean()
        {
            lock (staticSyncLock)
            {
                // Iterates over a copy of the keys, because removing from the dictionary while
                // enumerating it directly would throw.
                var devs = new List<DriveDevice>(currentControls.Keys);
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
        public static bool IsGuideValueProviderInitialized(DriveDevice device)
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
        /// <returns>Guide value provider for a singgle drive.</returns>
        public static DriveGuideValueProvider GetProvider(DriveDevice device)
        {
            if (device == null)
                return null;

            // Drives below product family 3 get no provider, so callers must handle null here as
            // well as for a null device.
            if (ApplicationTypes.ProductFamily(device) < 3)
                return null;

            lock (staticSyncLock)
            {
                // Creates the provider lazily under the lock, so two threads asking for the same
                // drive cannot create two providers.
                if (!currentControls.ContainsKey(device))
                {
                    currentControls.Add(device, new DriveGuideValueProvider(device));
                }
                return currentControls[device];
            }
        }

        /// <summary>
        /// Drive device property for DriveGuideValueProdvider.
        /// </summary>
        public override DriveDevice Device { get; protected set; }

        /// <summary>
        /// Constructor for a drive guide value provider.
        /// </summary>
        /// <param name="device">A drive device that is to be controled.</param>
        public DriveGuideValueProvider(DriveDevice device)
            : base(device)
        {
            timer = new Timer(GuideValueReferencePolling);
        }

        /// <summary>
        /// Timer callback: reads both reference objects only while the device is online. Each read
        /// is expected to come back through OnValueUpdated.
        /// </summary>
        void GuideValueReferencePolling(object sender)
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) == Dorrevia.Toolbox.BusinessLogic.OnlineState.online)
            {
                Device.Read(guideValuePositionReferenceMux);
                Device.Read(guideValueVelocityReferenceMux);
            }
        }

        public override bool Start()
        {
            // Starts with a 300 ms poll period, which is doubled to 600 ms under cyclic POWERLINK
            // communication.
            int pollCycle = 300; // 300 ms

            if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
            {
                pollCycle = 600; // 600 ms
            }

            lock (m_stateLock)
            {
                // A due time of 0 makes the first poll run at once instead of one period later.
                timer.Change(0, pollCycle);
            }

            return base.Start();
        }
        public override void Stop()
        {
            lock (m_stateLock)
            {
                // The infinite period stops repeating polls, but the due time of 0 still allows
                // one last poll to fire right away.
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
            // Position references arrive as uint and velocity references as float. Any other T
            // makes the cast null, and reading Value then throws on the pool thread.
            if (e.Multiplexer == guideValuePositionReferenceMux)
            {
                // Forwarding is handed to the thread pool so the caller raising the event is not
                // blocked. Ordering between successive updates is therefore not guaranteed.
                ThreadPool.QueueUserWorkItem(o => OnPositionUpdated((e as ODEventArgs<uint>).Value));
                return;
            }

            if (e.Multiplexer == guideValueVelocityReferenceMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnVelocityUpdated((e as ODEventArgs<float>).Value));
                return;
            }
        }

        /// <summary>
        /// The finalizer reuses Dispose, which still touches Device and the timer, so both must be
        /// safe to use at finalization.
        /// </summary>
        ~DriveGuideValueProvider() { Dispose(); }
        bool m_isDisposed;
        /// <inheritdoc/>
        public override void Dispose()
        {
            // The flag makes repeated Dispose calls harmless; they may come from the registry,
            // from Clean and from the finalizer.
            if (!m_isDisposed)
            {
                Device.RemoveEventListener(guideValuePositionReferenceMux, this);
                Device.RemoveEventListener(guideValueVelocityReferenceMux, this);
                timer.Dispose();
                m_isDisposed = true;
            }
        }
    }
}
