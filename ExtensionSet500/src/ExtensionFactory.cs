/*
 * Builds the catalogue of tools for this extension set and creates their forms on request. One
 * shared instance is made when the class is first used, and its constructor fills a descriptor
 * array. Each descriptor holds the form type, its class (run or parametersConfig), a display name
 * and text, and the device types it is offered for. ExtensionTypes hands the array out.
 * CreateInstance takes one of those descriptors and a device, checks the device firmware, and
 * builds the matching form. It then gives the form the device and sets up its help.
 */
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning;

namespace Dorrevia.Toolbox.ExtensionSet500
{
	/// <summary>
	/// Provides factory capabilities for creating tools related to Extension Set 500
	/// </summary>
	public class ExtensionFactory : IExtensionFactory
	{
		/// <summary>
		/// The static readonly initializer runs the private constructor once, on first use of the
		/// class, so every caller of Instance shares this one object and its descriptor array.
		/// </summary>
		private static readonly ExtensionFactory instance = new ExtensionFactory();

		/// <summary>
		/// All tools of this set, filled in the constructor.
		/// </summary>
		private FormExtensionType[] m_extensionTypes;

		/// <summary>
		/// Private so that Instance is the only way to reach the factory.
		/// </summary>
		private ExtensionFactory()
		{
			// One array object is shared by every descriptor offered only on drives.
			enumDeviceType[] drive = { enumDeviceType.Drive };
			// This same empty array is passed as the application-type list of every descriptor in
			// the set.
			ushort[] allApplicationTypes = new ushort[0];

			// These seven descriptors are assigned to properties before the array below is built.
			// The array reads the properties, so moving these lines after it would put nulls in
			// the array.
			PositioningOptionsExtensionType = new FormExtensionType(typeof(PositioningOptionTool), enumExtensionClass.run,
				"Positioning Options", "Positioning option code of the drive", 1, false, false, drive, allApplicationTypes);
			CamManagementExtensionType = new FormExtensionType(typeof(CamProfileManagement), enumExtensionClass.run,
				"CAM Profile Management", "CAM profiles stored on the drive", 1, false, false, drive, allApplicationTypes);
			// Encoder Control is the only tool here offered on four device types (Drive, SAB, PSM
			// and DAM), and it is grouped under parametersConfig rather than run.
			EncoderControlExtensionType = new FormExtensionType(typeof(EncoderControlSubtool), enumExtensionClass.parametersConfig,
				"Encoder Control", "Encoder interface of the device",
				1, false, true, new[] { enumDeviceType.Drive, enumDeviceType.Sab, enumDeviceType.Psm, enumDeviceType.Dam }, allApplicationTypes);
			PsmEplIdAssignExtensionType = new FormExtensionType(typeof(PsmEplIdAssign), enumExtensionClass.parametersConfig,
				"PSM ID Assignment", "POWERLINK ID assignment of the devices behind the PSM", 1, false, true, new[] { enumDeviceType.Psm }, allApplicationTypes);
			DamEplIdAssignExtensionType = new FormExtensionType(typeof(DamEplIdAssign), enumExtensionClass.parametersConfig,
				"DAM ID Assignment", "POWERLINK ID assignment of the devices behind the DAM", 1, false, true, new[] { enumDeviceType.Dam }, allApplicationTypes);
			TouchProbeWindowInfoExtensionType = new FormExtensionType(typeof(TouchProbeInfo), enumExtensionClass.run,
				"Touch Probe Window Info", "How the touch probe window works", 1, false, false, drive, allApplicationTypes);
			DriveCommissioningExtensionType = new FormExtensionType(typeof(DriveCommissioningSubtool), enumExtensionClass.run,
				"Drive Commissioning", "Commissioning functions of the drive", 1, false, true, drive, allApplicationTypes);

			// Descriptors built inline here are reachable only through ExtensionTypes, and
			// ExtensionTypes yields them in this order. Each of the 16 entries has a matching
			// branch in CreateInstance.
			m_extensionTypes = new FormExtensionType[]
			{
				new FormExtensionType(typeof(DriveControlSubtool), enumExtensionClass.run,
					"Drive Control", "State machine, set points and parameters of the drive", 1, false, true, drive, allApplicationTypes),
				PositioningOptionsExtensionType,
				CamManagementExtensionType,
				new FormExtensionType(typeof(SabStateMachineSubtool), enumExtensionClass.run,
					"SAB State Machine", "State machine of the SAB", 1, false, true, new[] { enumDeviceType.Sab }, allApplicationTypes),
				new FormExtensionType(typeof(PsmStateMachineSubtool), enumExtensionClass.run,
					"PSM State Machine", "State machine of the PSM", 1, false, true, new[] { enumDeviceType.Psm }, allApplicationTypes),
				new FormExtensionType(typeof(DamStateMachineSubtool), enumExtensionClass.run,
					"DAM State Machine", "State machine of the DAM", 1, false, true, new[] { enumDeviceType.Dam }, allApplicationTypes),
				new FormExtensionType(typeof(AcmStateMachineSubtool), enumExtensionClass.run,
					"ACM State Machine", "State machine of the ACM", 1, false, true, new[] { enumDeviceType.Acm }, allApplicationTypes),
				new FormExtensionType(typeof(ProfiDriveStateMachineSubtool), enumExtensionClass.run,
					"PROFIdrive State Machine", "PROFIdrive state machine of the drive", 1, false, true, drive, allApplicationTypes),
				EncoderControlExtensionType,
				new FormExtensionType(typeof(SabEplIdAssign), enumExtensionClass.parametersConfig,
					"SAB ID Assignment", "POWERLINK ID assignment of the drives behind the SAB", 1, false, true, new[] { enumDeviceType.Sab }, allApplicationTypes),
				PsmEplIdAssignExtensionType,
				DamEplIdAssignExtensionType,
				new FormExtensionType(typeof(TouchProbeSubtool), enumExtensionClass.run,
					"Touch Probe", "Touch probe configuration and status", 1, false, true, drive, allApplicationTypes),
				TouchProbeWindowInfoExtensionType,
				DriveCommissioningExtensionType,
				new FormExtensionType(typeof(NmtSubtool), enumExtensionClass.run,
					"NMT State Machine", "Network management state of the device", 1, false, true,
					new[] { enumDeviceType.Drive, enumDeviceType.Psm, enumDeviceType.Dam, enumDeviceType.Sab, enumDeviceType.Acm }, allApplicationTypes)
			};
		}

		/// <summary>
		/// The property is typed as the interface, so outside code sees only IExtensionFactory
		/// members. Reaching the internal descriptor properties needs a cast to ExtensionFactory
		/// from inside this assembly.
		/// </summary>
		public static IExtensionFactory Instance { get => instance; }

		/// <summary>
		/// The private setter is used only by the constructor, so after construction this refers to
		/// the same object that sits in m_extensionTypes.
		/// </summary>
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
				// Each call builds a new form, so two calls with the same descriptor give two
				// separate windows.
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
			else if (extensionType.RuntimeType == typeof(NmtSubtool))
			{
				// The NmtSubtool constructor reads the current bus type to map its buttons. A form
				// built here keeps the mapping of the bus type active at this moment.
				extensionForm = new NmtSubtool();
			}

			// SetDevice runs before InitializeHelp on every created form, so help setup can rely
			// on the device already being assigned.
			if (extensionForm != null)
			{
				// The device given to the form is the same one whose firmware version passed the
				// check at the top.
				extensionForm.SetDevice(device);
				extensionForm.InitializeHelp();
			}

			// The result is null either when the firmware check fails or when no branch matched
			// the descriptor's RuntimeType; otherwise it is a new form with its device and help
			// already set.
			return extensionForm;
		}
	}
}
