// Temporary build bridge (helper "core"): the ExtensionEnvironment member DeviceManager calls,
// until src/ExtensionEnvironment.cs compiles; Removes.Core.props then drops this file.
namespace Dorrevia.Toolbox
{
    public class ExtensionEnvironment
    {
        private static readonly ExtensionEnvironment s_instance = new ExtensionEnvironment();

        public static ExtensionEnvironment Instance
        {
            get { return s_instance; }
        }

        public void CloseAllExtensions(uint internalId)
        {
        }
    }
}
