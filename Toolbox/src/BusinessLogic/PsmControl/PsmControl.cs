/*
 * Runs the power supply module state machine on top of ModuleControl: a private constructor and a
 * static registry give one instance per PsmDevice, created on the first GetPsmControl call and
 * disposed when the device is removed. Status words are mapped to PSM states, and PsmStates.Error
 * triggers the error code read. An ID assignment object is created lazily and disposed together
 * with the control.
 */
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
        private static readonly ModuleControlRegistry<PsmDevice, PsmControl> registry;

        private readonly object m_assignmentLock = new object();
        private PsmDeviceAssignment m_assignment;

        static PsmControl()
        {
            registry = new ModuleControlRegistry<PsmDevice, PsmControl>(device => new PsmControl(device));
        }

        public static PsmControl GetPsmControl(PsmDevice device)
        {
            return registry.Get(device);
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
                    // Created on first access under the lock; once Dispose has run, IsDisposed is
                    // true and the getter returns null, so callers must handle null.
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
            // The cast needs the word to be a PSM StatusWord, which holds for the
            // CurrentStatusWord set in the constructor.
            return PsmState.PsmStatesInternal.GetPsmStateFromStatusWord((StatusWord)word);
        }

        protected override IDeviceState ErrorState
        {
            get { return PsmStates.Error; }
        }

        public override void Dispose()
        {
            // Same lock as the getter, so the assignment is disposed and cleared before the base
            // removes the listeners.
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
