/*
 * Publishes the Digital CAM Switch tool to the host through IExtensionFactory. A single shared
 * factory lists one extension type, limited to drives with the listed software IDs, and builds its
 * form on request. CreateInstance takes one of the listed types and a target device and returns a
 * form whose device is already set and help initialised.
 */
#region Using directives
using System.Collections.Generic;

using Dorrevia.Toolbox.BusinessLogic;
#endregion

namespace Dorrevia.Toolbox.DigitalCamSwitch
{
    public class ExtensionFactory : IExtensionFactory
    {
        /// <summary>
        /// Shared instance returned by Instance, created when the class is first used.
        /// </summary>
        private static readonly ExtensionFactory instance = new ExtensionFactory();
        public static IExtensionFactory Instance { get { return instance; } }

        /// <summary>
        /// One extension type, offered only for drives with the software IDs listed below;
        /// CreateInstance recognises it by its RuntimeType.
        /// </summary>
        private static readonly FormExtensionType[] digitalCamSwitchExtensionType = new FormExtensionType[]
        {
		    new FormExtensionType
		    (
			    runtimeType: typeof (DigitalCamSwitchSubtool),
			    extensionClass: enumExtensionClass.parametersConfig,
			    name: "Digital CAM Switch",
			    description: "Digital CAM Switch Visualization",
			    maximumConcurrentInstances: 1,
			    dockableWindow: false,
			    showInDeviceEnvironment: true,

			    supportedDeviceTypes: new enumDeviceType[] { enumDeviceType.Drive },
			    supportedApplicationTypes: new ushort[]
			    {
				    0x0310,
				    0x0311,
				    0x0314,
				    0x0315,
				    0x0320,
				    0x0321,
				    0x0324,
				    0x0325,
				    0x0340,
				    0x0341,
				    0x0344,
				    0x0345,
				    0x0510,
				    0x0511,
				    0x0520,
				    0x0521,
				    0x0540,
				    0x0541,
				    0x0810,
				    0x0820,
				    0x0840
			    }
            )
        };

        public IEnumerable<FormExtensionType> ExtensionTypes { get { return digitalCamSwitchExtensionType; } }

        /// <summary>
        /// A new empty array on each call: this tool supplies no custom argument loaders.
        /// </summary>
        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders { get { return new ICustomArgsLoader[0]; } }

        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            ExtensionForm result = null;

            // Only the single listed type is recognised; any other type yields null and the setup
            // below is skipped.
            if (extensionType.RuntimeType == digitalCamSwitchExtensionType[0].RuntimeType)
            {
                result = new DigitalCamSwitchSubtool();
            }

            if (result != null)
            {
                // SetDevice runs before InitializeHelp on every created form.
                result.SetDevice(device);
                result.InitializeHelp();
            }

            return result;
        }
    }
}
