/*
 * Keeps one guide-value provider per SabDevice in a static map, with one lock around every access
 * to it. GetProvider creates the provider on first request. The provider is disposed and dropped
 * when the device manager reports its device removed, or when Clean finds the device disposed.
 * Each provider reports which bus types it supports. It passes position and velocity updates from
 * the device on to the base class handlers on thread-pool threads.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System.Threading;
using System.Collections.Generic;


namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    internal class SabGuideValueProvider : DeviceGuideValueProvider<SabDevice>
    {
        #region Static
        /// <summary>
        /// The single lock around currentControls; removal runs on a pool thread, so it can overlap
        /// GetProvider, Clean and IsGuideValueProviderInitialized, which all take this lock.
        /// </summary>
        private static object staticSyncLock = new object();
        private static Dictionary<SabDevice, SabGuideValueProvider> currentControls = new Dictionary<SabDevice, SabGuideValueProvider>();
        /// <summary>
        /// Runs before the class is first used, so the removal handler is registered before any
        /// provider is handed out.
        /// </summary>
        static SabGuideValueProvider()
        {
            DeviceManager.Instance.DeviceRemoved += new DeviceManager.DeviceRemovedEventHandler(Instance_DeviceRemoved);
        }
        private static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            // Queued to the thread pool so the code raising the event does not wait on the lock or
            // on Dispose.
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                lock (staticSyncLock)
                {
                    // Devices of other types, and devices without a provider, are ignored, so a
                    // repeated removal event for the same device does nothing.
                    if (e.device is SabDevice && currentControls.ContainsKey(e.device as SabDevice))
                    {
                        currentControls[e.device as SabDevice].Dispose();
                        currentControls.Remove(e.device as SabDevice);
                    }
                }
            });
        }

        internal static void Clean()
        {
            lock (staticSyncLock)
            {
                // The keys are copied first, because removing from a Dictionary while enumerating
                // its Keys throws InvalidOperationException.
                List<SabDevice> toRemove = new List<SabDevice>(currentControls.Keys);
                foreach (SabDevice key in toRemove)
                {
                    if (key.Disposed)
                    {
                        currentControls[key].Dispose();
                        currentControls.Remove(key);
                    }
                }
                toRemove.Clear();
            }
        }

        /// <summary>
        /// Only checks the map; unlike GetProvider it never creates a provider.
        /// </summary>
        public static bool IsGuideValueProviderInitialized(SabDevice device)
        {
            lock (staticSyncLock)
            {
                return currentControls.ContainsKey(device);
            }
        }

        /// <summary>
        /// The check and the add happen under one lock, so two callers asking for the same device
        /// get the same cached instance.
        /// </summary>
        public static SabGuideValueProvider GetProvider(SabDevice device)
        {
            lock (staticSyncLock)
            {
                if (!currentControls.ContainsKey(device))
                {
                    currentControls.Add(device, new SabGuideValueProvider(device));
                }
                return currentControls[device];
            }
        }
        #endregion

        private SabDevice m_device;
        public override SabDevice Device
        {
            get
            {
                return m_device;
            }
            protected set
            {
                m_device = value;
            }
        }

        /// <summary>
        /// The device goes only to the base constructor; in this class, m_device is written only
        /// through the protected Device setter.
        /// </summary>
        public SabGuideValueProvider(SabDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Only EPL, EtherCAT and ProfiNet return true; every other enum value falls to false.
        /// </summary>
        public override bool SupportsBusType(enumBusType busType)
        {
            switch (busType)
            {
                case enumBusType.EplBus:
                case enumBusType.EtherCATBus:
                case enumBusType.ProfiNetBus:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A null bus counts as unsupported instead of throwing.
        /// </summary>
        public override bool SupportsBus(IDeviceBus bus)
        {
            if (bus == null)
            {
                return false;
            }
            else
            {
                return SupportsBusType(bus.BusType);
            }
        }

        /// <summary>
        /// Position updates must carry UInt32 values and velocity updates float values, because the
        /// event args are cast to those types. Updates for any other multiplexer are ignored. Each
        /// handler runs on its own pool thread, so successive updates may finish in a different
        /// order than they arrived.
        /// </summary>
        public override void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e.Multiplexer == guideValuePositionReferenceMux)
            {
                //Position update
                //Run in a separate thread since we don't want to block anything.
                System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                {
                    OnPositionUpdated((e as ODEventArgs<UInt32>).Value);
                });
            }
            else if (e.Multiplexer == guideValueVelocityReferenceMux)
            {
                //Velocity update
                //Run in a separate thread since we don't want to block anything.
                System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                {
                    OnVelocityUpdated((e as ODEventArgs<float>).Value);
                });
            }
        }

        public override void Dispose()
        {
        }
    }
}
