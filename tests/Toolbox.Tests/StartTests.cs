/*
 * Tests that drive a real MainForm and the shared StandardOutput, checking the Tools menu entries,
 * that output reaches the Output window, filtering by logging level, reuse of a single-instance
 * tool, and reporting of unsupported command-line arguments. The tests rely on static state
 * (StandardOutput, Settings.Default, ExtensionEnvironment.Instance), so the class sits in the
 * "MainForm" collection, which keeps xUnit from running it in parallel with other classes in that
 * collection. Tests that show the form call Application.DoEvents so queued window messages are
 * handled before asserting.
 */
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.Properties;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    /// <summary>
    /// The program's start: the main window with the extension environment, the Tools menu and
    /// the Output window that StandardOutput writes to.
    /// </summary>
    [Collection("MainForm")]
    public class StartTests
    {
        /// <summary>
        /// Returns the captions of the items inside each group submenu under Tools, two levels
        /// down; the group items themselves are left out, and OfType skips separators.
        /// </summary>
        private static string[] ToolMenuEntries(MainForm form)
        {
            // Single fails the test if there is no "&Tools" item or more than one; the ampersand
            // is the mnemonic marker kept in Text.
            ToolStripMenuItem tools = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "&Tools");
            return tools.DropDownItems.OfType<ToolStripMenuItem>()
                        .SelectMany(group => group.DropDownItems.OfType<ToolStripMenuItem>())
                        .Select(item => item.Text).ToArray();
        }

        [Fact]
        public void MainFormOffersEveryBuiltInToolType()
        {
            using (MainForm form = new MainForm())
            {
                string[] entries = ToolMenuEntries(form);

                foreach (string name in new[] { "Device Environment", "NMT Broadcast", "Output", "Watchlist", "Guide Value Management",
                                                "Encoder Simulation", "Multi-Device Firmware Update", "Operating Hours Broadcast", "Curve Download Broadcast" })
                {
                    // Checks presence only, so extra entries or a different order still pass.
                    Assert.Contains(name, entries);
                }
            }
        }

        [Fact]
        public void StandardOutputReachesTheOutputWindowOpenedAtStart()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                // The format arguments make the text "probe 42".
                StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, "probe {0}", 42);
                Application.DoEvents();

                Assert.Contains(StandardOutput.Window.Lines, line => line.Contains("probe 42"));
                form.Close();
            }
        }

        [Fact]
        public void MessagesMoreDetailedThanTheLoggingLevelAreNotWritten()
        {
            // The setting is saved and forced to HighLevel, then restored in finally so later
            // tests see the original level.
            int level = Settings.Default.LoggingLevel;
            Settings.Default.LoggingLevel = (int)LoggingLevel.HighLevel;
            try
            {
                StandardOutput.WriteLine(LoggingLevel.LowLevel, "detail {0}", "hidden");
                StandardOutput.WriteLine(LoggingLevel.HighLevel, "summary {0}", "shown");

                // Reads StandardOutput.Lines rather than the window, so no form is needed.
                Assert.DoesNotContain(StandardOutput.Lines, line => line.Contains("detail hidden"));
                Assert.Contains(StandardOutput.Lines, line => line.Contains("summary shown"));
            }
            finally
            {
                Settings.Default.LoggingLevel = level;
            }
        }

        [Fact]
        public void ASingleInstanceToolIsReusedUntilClosed()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                FormExtensionType watchlistType = WatchlistWindow.WatchlistFactory.Instance.WatchlistExtensionType;

                ExtensionForm first = ExtensionEnvironment.Instance.LoadAndShowExtension(watchlistType, null);
                // While the first instance is open, loading the same type again returns it.
                Assert.Same(first, ExtensionEnvironment.Instance.LoadAndShowExtension(watchlistType, null));

                first.Close();
                // Once that instance is closed, loading creates a new one.
                Assert.NotSame(first, ExtensionEnvironment.Instance.LoadAndShowExtension(watchlistType, null));
                form.Close();
            }
        }

        [Fact]
        public void ACommandLineArgumentNoLoaderSupportsIsReported()
        {
            using (MainForm form = new MainForm(new[] { "unknown.argument" }))
            {
                form.Show();
                Application.DoEvents();

                Assert.Contains(StandardOutput.Lines, line => line.Contains("\"unknown.argument\" is not supported"));
                form.Close();
            }
        }
    }
}
