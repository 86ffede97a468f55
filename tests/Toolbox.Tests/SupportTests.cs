/*
 * Loads device parameter configurations against an options document and checks the results.
 * DefaultConfiguration builds a configuration from the defaults in OPTIONS_XML, and ConfigFile
 * builds an XML file with a chosen major version and speed text. Each configuration test loads
 * such a file over the defaults, then checks the returned message, the values and the state flags.
 * The last two tests check two things directly: the path a nested options group gets, and the
 * multiplier of a trace signal's scaling expression.
 */
using System.Xml;
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using Dorrevia.Toolbox.Util.Option;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    public class SupportTests
    {
        /// <summary>
        /// The options are for app type 1, parameter version 2.1. Speed accepts 0 to 100 with
        /// default 10. Mode has default 0 and the enumeration 0 Off, 1 On.
        /// </summary>
        private const string OPTIONS_XML =
            "<ConfigurationDataOptions>" +
            "<DeviceData><AppType>1</AppType><ParameterVersion><Major>2</Major><Minor>1</Minor></ParameterVersion></DeviceData>" +
            "<Motor><Speed><ParameterName>Speed</ParameterName><MinValue>0</MinValue><MaxValue>100</MaxValue>" +
            "<DefaultValue>10</DefaultValue><DataType>Int</DataType><Attributes>0</Attributes></Speed>" +
            "<Mode><ParameterName>Mode</ParameterName><DefaultValue>0</DefaultValue>" +
            "<Enumeration>{\"0\":\"Off\",\"1\":\"On\"}</Enumeration><Attributes>0</Attributes></Mode></Motor>" +
            "</ConfigurationDataOptions>";

        /// <summary>
        /// Major and speed go into the XML unescaped, so speed text containing markup would break
        /// LoadXml. Minor is always 1 and Mode always 1.
        /// </summary>
        private static XmlDocument ConfigFile(int major, string speed)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<ConfigurationData><DeviceData><AppType>1</AppType><ParameterVersion><Major>" + major +
                        "</Major><Minor>1</Minor></ParameterVersion></DeviceData>" +
                        "<Motor><Speed>" + speed + "</Speed><Mode>1</Mode></Motor></ConfigurationData>");
            return doc;
        }

        private static ConfigParameter DefaultConfiguration()
        {
            XmlDocument options = new XmlDocument();
            options.LoadXml(OPTIONS_XML);
            ConfigParameter config = new ConfigParameter(1);
            // TryLoadOptions and TryLoadParams both return an empty string on success.
            Assert.Equal(string.Empty, config.TryLoadOptions(options));
            // No file: the configuration is built from the option defaults.
            Assert.Equal(string.Empty, config.TryLoadParams(None.Value, ConfigParameter.ImportParamsOptions.All, ParamConfigurationValueState.DefaultValue));
            return config;
        }

        [Fact]
        public void LoadedValueOutsideItsOptionRangeFallsBackToDefaultAndMarksConfigInvalid()
        {
            ConfigParameter config = DefaultConfiguration();

            // Speed 500 is above MaxValue 100, so Speed falls back to its default 10. Mode 1 is
            // still taken, and the call still returns no message.
            string message = config.TryLoadParams(ConfigFile(2, "500"), ConfigParameter.ImportParamsOptions.All, ParamConfigurationValueState.Consistent);

            Assert.Equal(string.Empty, message);
            Assert.Equal("10", config.GetParameterValue("Motor/Speed"));
            Assert.Equal("1", config.GetParameterValue("Motor/Mode"));
            // Invalid is masked out because the state can hold other flags together with it.
            Assert.Equal(ParamConfigurationValueState.Invalid, config.GetParameterState() & ParamConfigurationValueState.Invalid);
        }

        [Fact]
        public void FileOfAnotherMajorVersionIsRefusedAndLeavesValuesUnchanged()
        {
            ConfigParameter config = DefaultConfiguration();

            // The file has major 3, but the options have major 2.
            string message = config.TryLoadParams(ConfigFile(3, "50"), ConfigParameter.ImportParamsOptions.All, ParamConfigurationValueState.Dirty);

            Assert.StartsWith("Device parameters version is not aligned.", message);
            Assert.Equal("10", config.GetParameterValue("Motor/Speed"));
        }

        [Fact]
        public void FileWithAnEmptyValueIsRefusedAndLeavesValuesUnchanged()
        {
            ConfigParameter config = DefaultConfiguration();
            // Speed is loaded as 50 first, so the check below can see that the refused load left
            // it unchanged.
            Assert.Equal(string.Empty, config.TryLoadParams(ConfigFile(2, "50"), ConfigParameter.ImportParamsOptions.All, ParamConfigurationValueState.Consistent));

            string message = config.TryLoadParams(ConfigFile(2, ""), ConfigParameter.ImportParamsOptions.All, ParamConfigurationValueState.Dirty);

            Assert.StartsWith("Loading of configuration failed", message);
            Assert.Equal("50", config.GetParameterValue("Motor/Speed"));
        }

        [Fact]
        public void NestedOptionsGroupTakesItsParentsPathBeforeItsName()
        {
            XmlDocument options = new XmlDocument();
            options.LoadXml("<Motor><Limits><Max><DefaultValue>1</DefaultValue></Max></Limits></Motor>");
            ParamConfigurationOptionsGroup motor = new ParamConfigurationOptionsGroup();

            Assert.True(motor.Parse(options.DocumentElement));
            // Parsing the Motor element gives exactly one child group, Limits, and its path is the
            // parent's path "/Motor" followed by its own name.
            Assert.Equal("/Motor/Limits", ((ParamConfigurationOptionsGroup)Assert.Single(motor.ConfigurationOptionsComponents)).Path);
        }

        [Fact]
        public void TraceSignalScalingExpressionIsEvaluatedWithTheDriveScalingInfo()
        {
            SignalDescriptor signal = new SignalDescriptor("Current", "A", 1) { ScalingExpressionString = "scalingInfo_02 / 32768" };

            // The test expects scalingInfo_02 to read MeasurementLimitCurrent. With 16 this gives
            // 16 / 32768 = 0.00048828125.
            double multiplier = signal.GetMultiplier(new ScalingInfo { MeasurementLimitCurrent = 16f });

            // The last argument compares the two values to 9 decimal places.
            Assert.Equal(16.0 / 32768.0, multiplier, 9);
        }
    }
}
