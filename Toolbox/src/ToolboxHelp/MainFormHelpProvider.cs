/*
 * Sets the help file path under the application folder once a main form is attached, then lets
 * that form configure the provider.
 */
#region Using Directives

using System.IO;
using System.Windows.Forms;

#endregion

namespace Dorrevia.Toolbox.ToolboxHelp
{
    internal class MainFormHelpProvider : HelpProvider
    {
        /// <summary>
        /// A reference to the Dorrevia.Toolbox.MainForm.
        /// </summary>
        private MainForm m_mainForm;

        public MainForm MainForm
        {
            get { return m_mainForm; }
            set
            {
                // Only the first non-null assignment takes effect; later ones, null included, are
                // ignored.
                if (m_mainForm == null && value != null)
                {
                    m_mainForm = value;

                    if (string.IsNullOrEmpty(MainForm.ApplicationFolder))
                    {
                        base.HelpNamespace = string.Empty;
                    }
                    else
                    {
                        base.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, @"help\Toolbox.chm");
                    }
                    // Runs last, so the form sees the help file already set.
                    m_mainForm.ConfigureHelpProvider(this);
                }
            }
        }
    }
}
