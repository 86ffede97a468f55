using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    /// <summary>
    /// State machine of a power supply module; one instance per device, dropped when the device is
    /// removed.
    /// </summary>
    public class PsmControl : ModuleControl
    {
        private static readonly object staticSyncLock = new object();
        private static readonly Dictionary<PsmDevice, PsmControl> currentControls = new Dictionary<PsmDevice, PsmControl>();

        private readonly object m_assignmentLock = new object();
        private PsmDeviceAssignment m_assignment;

        static PsmControl()
        {
            DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
        }

        private static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            var device = e.device as PsmDevice;
            if (device != null)
            {
                lock (staticSyncLock)
                {
                    PsmControl control;
                    if (currentControls.TryGetValue(device, out control))
                    {
                        control.Dispose();
                        currentControls.Remove(device);
                    }
                }
            }
        }

        public static PsmControl GetPsmControl(PsmDevice device)
        {
            if (device == null)
            {
                return null;
            }
            lock (staticSyncLock)
            {
                PsmControl control;
                if (!currentControls.TryGetValue(device, out control))
                {
                    control = new PsmControl(device);
                    currentControls.Add(device, control);
                }
                return control;
            }
        }

        private PsmControl(PsmDevice device)
            : base(device, PsmStates.Undefined, new StatusWord(0))
        {
            Device = device;
        }

        public PsmDevice Device { get; private set; }

        public PsmDeviceAssignment IdAssignment
        {
            get
            {
                lock (m_assignmentLock)
                {
                    if (m_assignment == null && !IsDisposed)
                    {
                        m_assignment = new PsmDeviceAssignment(this);
                    }
                    return m_assignment;
                }
            }
        }

        protected override IDeviceState StateFromStatusWord(IWord word)
        {
            return PsmState.PsmStatesInternal.GetPsmStateFromStatusWord((StatusWord)word);
        }

        protected override IDeviceState ErrorState
        {
            get { return PsmStates.Error; }
        }

        public override void Dispose()
        {
            lock (m_assignmentLock)
            {
                if (m_assignment != null)
                {
                    m_assignment.Dispose();
                    m_assignment = null;
                }
            }
            base.Dispose();
        }
    }
}
