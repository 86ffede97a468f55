/*
 * Drives a decentral access module through its state machine. The static registry hands out the
 * control of a device, which it builds with the private constructor, and the ModuleControl base
 * turns each status word into a state through StateFromStatusWord. The ID assignment helper is
 * created on first use and lives as long as the control. Dispose releases it under the same lock
 * before disposing the base.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.DamControl
{
    /// <summary>
    /// State machine of a decentral access module; one instance per device, dropped when the
    /// device is removed.
    /// </summary>
    public class DamControl : ModuleControl
    {
        /// <summary>
        /// Control words of the module. The device reacts to SwitchOn according to its state
        /// (power up, cancel power up, power down).
        /// </summary>
        public static class DamControlWords
        {
            public static readonly IControlWord SwitchOn = new ModuleControlWord(0x0001);

            public static readonly IControlWord ClearError = new ModuleControlWord(0x0080);
        }

        /// <summary>
        /// Status word 0x4041 of the module.
        /// </summary>
        public class StatusWord : ModuleStatusWord
        {
            public StatusWord(ushort value)
                : base(value)
            {
            }
        }

        private static readonly ModuleControlRegistry<DamDevice, DamControl> registry;

        private readonly object m_assignmentLock = new object();
        private DamDeviceAssignment m_assignment;

        static DamControl()
        {
            // This factory is the only caller of the private constructor, so a control can only be
            // obtained through GetDamControl.
            registry = new ModuleControlRegistry<DamDevice, DamControl>(device => new DamControl(device));
        }

        public static DamControl GetDamControl(DamDevice device)
        {
            return registry.Get(device);
        }

        private DamControl(DamDevice device)
            : base(device, DamStates.Undefined, new StatusWord(0))
        {
            Device = device;
        }

        public DamDevice Device { get; private set; }

        public DamDeviceAssignment IdAssignment
        {
            get
            {
                lock (m_assignmentLock)
                {
                    // The assignment is created lazily inside the lock, so concurrent callers
                    // share one instance. Once the control is disposed, the getter returns null
                    // instead of building a new one.
                    if (m_assignment == null && !IsDisposed)
                    {
                        m_assignment = new DamDeviceAssignment(this);
                    }
                    return m_assignment;
                }
            }
        }

        protected override IDeviceState StateFromStatusWord(IWord word)
        {
            // The cast needs a DamControl.StatusWord; any other IWord throws InvalidCastException.
            return DamState.DamStatesInternal.GetDamStateFromStatusWord((StatusWord)word);
        }

        protected override IDeviceState ErrorState
        {
            get { return DamStates.Error; }
        }

        public override void Dispose()
        {
            lock (m_assignmentLock)
            {
                if (m_assignment != null)
                {
                    // The assignment is disposed and cleared inside the lock, so the getter cannot
                    // return the disposed instance.
                    m_assignment.Dispose();
                    m_assignment = null;
                }
            }
            base.Dispose();
        }
    }
}
