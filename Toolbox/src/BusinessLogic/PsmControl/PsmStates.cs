using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    /// <summary>
    /// Class with states from the common PSM state machine to target device states via transitions. Use the public appended temporary reference variables set to <c>static</c> for [Target State] device state transition targeting from HMI, e.g. PsmStates.OperationEnabled, PsmStates.Error, etc.
    /// </summary>
    public static class PsmStates
    {

		#region Error State definition (new interface 28-11-2019)

		#region [Maintainer] Properties

		/// <remarks>
		/// <c>Undefined</c> represents an undefined <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. This is also the state reported by <see cref="PsmState.PsmStatesInternal.GetState"/> method, if the state id can't be matched to any existing state.
		/// </remarks>
		public static IDeviceState Undefined { get { return PsmState.PsmStatesInternal.Undefined; } }

		/// <remarks>
		/// <c>Init</c> represents a <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. It is the actual inner class <c>PsmState</c> represented by the outer class <c>PsmStates</c>.
		/// </remarks>
		public static IDeviceState Init { get { return PsmState.PsmStatesInternal.Init; } }

			/// <remarks>
			/// <c>Standby</c> represents a <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. It is the actual inner class <c>PsmState</c> represented by the outer class <c>PsmStates</c>.
			/// </remarks>
			public static IDeviceState Standby { get { return PsmState.PsmStatesInternal.Standby; } }

			/// <remarks>
			/// <c>Initializing</c> represents a <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. It is the actual inner class <c>PsmState</c> represented by the outer class <c>PsmStates</c>.
			/// </remarks>
            public static IDeviceState Initializing { get { return PsmState.PsmStatesInternal.Initializing; } }

			/// <remarks>
			/// <c>OperationEnabled</c> represents a <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. It is the actual inner class <c>PsmState</c> represented by the outer class <c>PsmStates</c>.
			/// </remarks>
			public static IDeviceState OperationEnabled { get { return PsmState.PsmStatesInternal.OperationEnabled; } }

		/// <remarks>
		/// <c>Error</c> represents a <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. It is the actual inner class <c>PsmState</c> represented by the outer class <c>PsmStates</c>.
		/// </remarks>
		public static IDeviceState Error { get { return PsmState.PsmStatesInternal.Error; } }

		/// <remarks>
		/// <c>FaultReactionActive</c> represents a <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. It is the actual inner class <c>PsmState</c> represented by the outer class <c>PsmStates</c>.
		/// </remarks>
		public static IDeviceState FaultReactionActive { get { return PsmState.PsmStatesInternal.FaultReactionActive; } }

		/// <remarks>
		/// <c>DeviceNotReady</c> represents a <see cref="IDeviceState"/> from <see cref="PsmState"/> perspective. It is the actual inner class <c>PsmState</c> represented by the outer class <c>PsmStates</c>.
		/// </remarks>
		public static IDeviceState DeviceNotReady { get { return PsmState.PsmStatesInternal.DeviceNotReady; } }
#endregion         [Maintainer] Properties
#endregion         Error State definition (new interface 28-11-2019)
    }
}
