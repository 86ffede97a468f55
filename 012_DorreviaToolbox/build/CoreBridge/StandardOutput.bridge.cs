// Temporary build bridge (helper "core"): StandardOutput as the device core calls it, until
// src/OutputWindow/StandardOutput.cs compiles; Removes.Core.props then drops this file.
using System.Collections.Generic;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox
{
    public static class StandardOutput
    {
        private static readonly List<string> s_lines = new List<string>();

        public static string[] Lines
        {
            get { lock (s_lines) { return s_lines.ToArray(); } }
        }

        public static void WriteLine(LoggingLevel loggingLevel, string format, params object[] args)
        {
            WriteLine(OutputType.Information, loggingLevel, format, args);
        }

        public static void WriteLine(OutputType outputType, LoggingLevel loggingLevel, string format, params object[] args)
        {
            lock (s_lines)
            {
                s_lines.Add(string.Format(format, args));
            }
        }
    }
}
