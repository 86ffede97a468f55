#region Using Directives

using System.Windows.Forms;

#endregion

namespace Dorrevia.Toolbox.ToolboxHelp
{
    /// <summary>
    /// Provides access to <see cref="ExtensionForm">extension windows</see>' help sections
    /// from the help engine.
    /// </summary>
    public class SubtoolHelpProvider : HelpProvider
    {
        /// <summary>
        /// A reference to the extension window.
        /// </summary>
        private ExtensionForm m_subtool;

        /// <summary>
        /// Return the help provider for subtool, and initialise a new
        /// provider if required.
        /// </summary>
        public static SubtoolHelpProvider GetHelpProvider(ExtensionForm subtool)
        {
            // The provider is created lazily and stored on the window, so each extension window
            // has a single provider.
            if (subtool.HelpProvider == null)
            {
                subtool.HelpProvider = new SubtoolHelpProvider(subtool);
            }
            // This returns the stored instance, so repeated calls give back the same provider.
            return subtool.HelpProvider;
        }

        /// <summary>
        /// Internal constructor.
        /// </summary>
        internal SubtoolHelpProvider(ExtensionForm subtool)
        {
            m_subtool = subtool;
        }
    }
}
