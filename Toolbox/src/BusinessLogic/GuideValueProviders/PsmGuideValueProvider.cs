using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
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
    internal class PsmGuideValueProvider : DeviceGuideValueProvider<PsmDevice>
    {
        /// <summary>
        /// Guards currentControls in all static members; device removal, Clean and GetProvider can
        /// run on different threads.
        /// </summary>
        private static object staticSyncLock = new object();
        /// <summary>
        /// Holds at most one provider per PSM device, so every caller of GetProvider for the same
        /// device gets the same instance.
        /// </summary>
        private static Dictionary<PsmDevice, PsmGuideValueProvider> currentControls = new Dictionary<PsmDevice, PsmGuideValueProvider>();

        static PsmGuideValueProvider()
        {
            // Runs once per process, so removed PSM devices are always dropped from the registry.
            DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
        }

        static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            // The dispose and removal run on a pool thread, so the registry can still hold the
            // device briefly after the event returns.
            ThreadPool.QueueUserWorkItem(o =>
            {
                lock (staticSyncLock)
                {
                    if (e.device is PsmDevice && currentControls.ContainsKey(e.device as PsmDevice))
                    {
                        currentControls[e.device as PsmDevice].Dispose();
                        currentControls.Remove(e.device as PsmDevice);
                    }
                }
            });
        }

        internal static void Clean()
        {
            lock (staticSyncLock)
            {
                // Iterates over a copy of the keys, because the loop removes entries from the
                // dictionary.
                var devs = new List<PsmDevice>(currentControls.Keys);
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
        public static bool IsGuideValueProviderInitialized(PsmDevice device)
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
        public static PsmGuideValueProvider GetProvider(PsmDevice device)
        {
            // Unlike the drive provider, this one has no null or product family check. A null
            // device makes ContainsKey throw.
            lock(staticSyncLock)
            {
                if(!currentControls.ContainsKey(device))
                {
                    currentControls.Add(device, new PsmGuideValueProvider(device));
                }
                return currentControls[device];
            }
        }

        /// <summary>
        /// Drive device property for DriveGuideValueProdvider.
        /// </summary>
        public override PsmDevice Device { get; protected set; }

        /// <summary>
        /// Constructor for a drive guide value provider.
        /// </summary>
        /// <param name="device">A drive device that is to be controled.</param>
        public PsmGuideValueProvider(PsmDevice device)
            : base(device)
        {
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
            // This provider has no timer; values arrive only through updates delivered to
            // OnValueUpdated. Position is read as uint and velocity as float.
            if (e.Multiplexer == guideValuePositionReferenceMux)
            {
                // Forwarding runs on the thread pool, so the event source is not blocked and
                // update order is not guaranteed.
                ThreadPool.QueueUserWorkItem(o => OnPositionUpdated((e as ODEventArgs<uint>).Value));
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
        }
    }
}
