// Temporary build bridge (helper "core"): MainForm's application folder, until src/MainForm.cs
// compiles; Removes.Core.props then drops this file.
using System.IO;

namespace Dorrevia.Toolbox
{
    public class MainForm
    {
        public static string ApplicationFolder { get; private set; }

        public static void LoadApplicationFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
            }
            ApplicationFolder = folder;
        }
    }
}
