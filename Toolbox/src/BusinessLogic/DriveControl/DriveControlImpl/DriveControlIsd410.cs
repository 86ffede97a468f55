using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.DriveControlImpl
{
    /// <summary>
    /// Drive control for the ISD410 drive; every device-specific hook is left empty, so only the
    /// base class behaviour applies.
    /// </summary>
    internal class DriveControlIsd410 : DriveControl
    {
        #region Constructor

        public DriveControlIsd410(DriveDevice device)
            : base(device)
        {
        }

        #endregion

        protected override void AddSpecificListeners()
        {
        }

        protected override void RemoveSpecificListeners()
        {
        }

        /// <summary>
        /// Value updates are ignored here; no object dictionary entry gets device-specific
        /// handling.
        /// </summary>
        protected override void OnValueUpdatedSpecific<T>(object sender, ODEventArgs<T> e)
        {
        }

        protected override void OnChangeState(IDeviceState oldState, IDeviceState newState)
        {
        }
    }
}
