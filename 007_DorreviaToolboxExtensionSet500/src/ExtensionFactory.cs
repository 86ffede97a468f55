using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning;

namespace Dorrevia.Toolbox.ExtensionSet500
{
	/// <summary>
	/// Provides factory capabilities for creating tools related to Extension Set 500
	/// </summary>
	public class ExtensionFactory : IExtensionFactory
	{
		private static readonly ExtensionFactory instance = new ExtensionFactory();

		/// <summary>
		/// Never assigned in the shown code, so ExtensionTypes yields null unless it is set
		/// elsewhere.
		/// </summary>
		private FormExtensionType[] m_extensionTypes;

		/// <summary>
		/// Private so that Instance is the only way to reach the factory.
		/// </summary>
		private ExtensionFactory()
		{
		}

		public static IExtensionFactory Instance { get => instance; }

		internal FormExtensionType PositioningOptionsExtensionType { get; private set; }
		internal FormExtensionType CamManagementExtensionType { get; private set; }
		internal FormExtensionType EncoderControlExtensionType { get; private set; }
		internal FormExtensionType PsmEplIdAssignExtensionType { get; private set; }
		internal FormExtensionType DamEplIdAssignExtensionType { get; private set; }
		internal FormExtensionType TouchProbeWindowInfoExtensionType { get; private set; }

		internal FormExtensionType DriveCommissioningExtensionType { get; private set; }

		/// <summary>
		/// Gets all tools in this fragment.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FormExtensionType> ExtensionTypes => m_extensionTypes;

		/// <inheritdoc/>
		public System.Collections.Generic.IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
		{
			get
			{
				// Always returns a new empty array, so this set contributes no custom argument
				// loaders.
				return new ICustomArgsLoader[] { };
			}
		}

		/// <summary>
		/// Creates an instance of the needed tool.
		/// </summary>
		public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
		{
			// Returns null before any form is built when the tool does not support the device
			// firmware, so callers must handle a null result.
			if (!extensionType.SupportsFirmware(device.FirmwareVersion))
			{
				return null;
			}

			// Stays null when RuntimeType matches none of the branches below, so an unknown tool
			// type also yields null rather than an exception.
			ExtensionForm extensionForm = null;

			// Matching is by exact type equality, so a subclass of one of these forms is not
			// recognised and gets no instance.
			if (extensionType.RuntimeType == typeof(DriveControlSubtool))
			{
				extensionForm = new DriveControlSubtool();
			}
			else if (extensionType.RuntimeType == typeof(PositioningOptionTool))
			{
				extensionForm = new PositioningOptionTool();
			}
			else if (extensionType.RuntimeType == typeof(CamProfileManagement))
			{
				extensionForm = new CamProfileManagement();
			}
			else if (extensionType.RuntimeType == typeof(SabStateMachineSubtool))
			{
				extensionForm = new SabStateMachineSubtool();
			}
			else if (extensionType.RuntimeType == typeof(PsmStateMachineSubtool))
			{
				extensionForm = new PsmStateMachineSubtool();
			}
			else if (extensionType.RuntimeType == typeof(DamStateMachineSubtool))
			{
				extensionForm = new DamStateMachineSubtool();
			}
			else if (extensionType.RuntimeType == typeof(AcmStateMachineSubtool))
			{
				extensionForm = new AcmStateMachineSubtool();
			}
			else if (extensionType.RuntimeType == typeof(ProfiDriveStateMachineSubtool))
			{
				extensionForm = new ProfiDriveStateMachineSubtool();
			}
			else if (extensionType.RuntimeType == typeof(EncoderControlSubtool))
			{
				extensionForm = new EncoderControlSubtool();
			}
			else if (extensionType.RuntimeType == typeof(SabEplIdAssign))
			{
				extensionForm = new SabEplIdAssign();
			}
			else if (extensionType.RuntimeType == typeof(PsmEplIdAssign))
			{
				extensionForm = new PsmEplIdAssign();
			}
			else if (extensionType.RuntimeType == typeof(DamEplIdAssign))
			{
				extensionForm = new DamEplIdAssign();
			}
			else if (extensionType.RuntimeType == typeof(TouchProbeSubtool))
			{
				extensionForm = new TouchProbeSubtool();
			}
			else if (extensionType.RuntimeType == typeof(TouchProbeInfo))
			{
				extensionForm = new TouchProbeInfo();
			}
			else if (extensionType.RuntimeType == typeof(DriveCommissioningSubtool))
			{
				extensionForm = new DriveCommissioningSubtool();
			}

			// SetDevice runs before InitializeHelp on every created form, so help setup can rely
			// on the device already being assigned.
			if (extensionForm != null)
			{
				extensionForm.SetDevice(device);
				extensionForm.InitializeHelp();
			}

			return extensionForm;
		}
	}
}
