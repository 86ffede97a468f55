/*
 * Describes the single extension this module offers, a run-class frequency response measurement
 * tool limited to drive devices with listed type codes, and builds its form for a device. Callers
 * reach one shared factory through Instance, read ExtensionTypes to find what is available, then
 * pass a chosen type and a device to CreateInstance.
 */
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ControlLoopOptimization.Tools.FrequencyResponse;

namespace Dorrevia.Toolbox.ControlLoopOptimization
{
    /// <summary>
    /// Creates instances of available extensions
    /// </summary>
    public class ExtensionFactory : IExtensionFactory
    {
        /// <summary>
        /// Created once when the type is initialised, but the constructor stays public, so further
        /// independent factories can still be made.
        /// </summary>
        private static readonly ExtensionFactory instance = new ExtensionFactory();
        private FormExtensionType[] m_extensionTypes;

        public static IExtensionFactory Instance { get { return instance; } }

        public ExtensionFactory()
        {
            // The single extension is offered only for drives whose type code is one
            // of the listed values.
            m_extensionTypes = new FormExtensionType[]
            {
                new FormExtensionType(typeof(FrequencyResponseMeasurementTool),enumExtensionClass.run, "Frequency Response Measurement", "Frequency Response Measurement Control",1,false,true,
                                      new []{enumDeviceType.Drive},
                                      new ushort[]
                                      {
                                          784, 785, 788, 789, 790,
                                          800, 801, 804, 805,
                                          832, 833, 836, 837,
                                          1296, 1297, 1304, 1305,
                                          1312, 1313, 1320, 1321,
                                          1344, 1345, 1352, 1353,
                                          2064, 2080, 2112,
                                          2072, 2088, 2120
                                      })
            };
        }

        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            get
            {
                return m_extensionTypes;
            }
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            // A new empty array on each read, so this factory supplies no custom argument loaders.
            get { return new ICustomArgsLoader[] { }; }
        }

        /// <summary>
        /// Returns null in two cases: the device's firmware version is rejected by the extension
        /// type, or the runtime type matches no known form.
        /// </summary>
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            if (!extensionType.SupportsFirmware(device.FirmwareVersion)) return null;

            ExtensionForm form = null;

            if(extensionType.RuntimeType == typeof(FrequencyResponseMeasurementTool))
            {
                form = new FrequencyResponseMeasurementTool();
            }

            if (form != null)
            {
                // The device is attached before help is initialised, so the form already holds its
                // device when InitializeHelp runs.
                form.SetDevice(device);
                form.InitializeHelp();
            }

            return form;
        }
    }
}
