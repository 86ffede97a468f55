/*
 * Serves as a single shared factory that describes two editor extensions, both backed by
 * CurveEditor2, and builds that form for a device. A host reads ExtensionTypes, passes one of them
 * back to CreateInstance, and gets a form with its device and help already set, or null.
 */
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;


namespace Dorrevia.Toolbox.CurveEditor2
{
    public class ExtensionFactory : IExtensionFactory
    {
        public static IExtensionFactory Instance => instance;

        public IEnumerable<FormExtensionType> ExtensionTypes => curveExtensionType;


        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            get
            {
                // Lazily yields the new loader and then the open loader, in that order, each time
                // the sequence is enumerated.
                yield return
                    CamArgsLoader.CamArgsNewLoader.Instance;
                yield return
                    CamArgsLoader.CamArgsOpenLoader.Instance;
            }
        }

        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            ExtensionForm r = null;
            // Both descriptors share the CurveEditor2 runtime type, so comparing with entry 0
            // matches either one; any other type leaves r null.
            if (extensionType.RuntimeType == curveExtensionType[0].RuntimeType)
            {
                r = new CurveEditor2();
            }

            // Device and help are set only on a created form; a null result is returned unchanged.
            if (r is object)
            {
                r.SetDevice(device);
                r.InitializeHelp();
            }

            return r;
        }

        #region Definition

        private static readonly ExtensionFactory instance
            = new ExtensionFactory();

        /// <summary>
        /// Both entries are limited to drive devices and differ in names and in their lists of
        /// numeric codes.
        /// </summary>
        private static readonly FormExtensionType[] curveExtensionType = new FormExtensionType[]
        {
            new FormExtensionType(typeof(CurveEditor2), enumExtensionClass.parametersConfig,
                "Curve Editor", "Dorrevia ISD Curve Editor", 1, false, true,
                new[] { enumDeviceType.Drive }, new ushort[] { 1, 2, 3, 4, 5, 6 })
                {IsExternalTool = true
            },
            new FormExtensionType(typeof(CurveEditor2), enumExtensionClass.parametersConfig,
                "CAM Editor", "Dorrevia DDS CAM Editor", 1, false, true,
                new[] { enumDeviceType.Drive }, new ushort[]
                {
                    0x310,0x311,0x314,0x315,0x316,0x320,0x321,0x324,0x325,
                    0x340,0x341,0x344,0x345,0x346,0x347,0x510,0x511,0x518,
                    0x519,0x520,0x521,0x528,0x529,0x540,0x541,0x548,0x549,

                    0x810,0x820,0x840,0x847,0x818,0x828,0x848
                }
                ){IsExternalTool = true
            }
        };


        #endregion

    }
}
