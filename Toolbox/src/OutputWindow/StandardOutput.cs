using System;
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.Properties;

namespace Dorrevia.Toolbox
{
    /// <summary>
    /// The program's message sink: every message that passes the logging level set in the
    /// options is kept (up to the output buffer size) and written to the Output window, once the
    /// main form has attached one.
    /// </summary>
    public static class StandardOutput
    {
        private class Entry
        {
            public DateTime Time;
            public OutputType Type;
            public string Text;
        }

        private static readonly object m_syncLock = new object();
        private static readonly List<Entry> m_entries = new List<Entry>();
        private static OutputWindow.OutputWindow m_window;

        /// <summary>
        /// The Output window the messages are shown in; set by the main form when it opens one.
        /// A newly set window first gets the messages kept so far.
        /// </summary>
        internal static OutputWindow.OutputWindow Window
        {
            get { lock (m_syncLock) { return m_window; } }
            set
            {
                Entry[] kept;
                lock (m_syncLock)
                {
                    m_window = value;
                    kept = m_entries.ToArray();
                }

                if (value != null)
                {
                    foreach (Entry entry in kept)
                        { value.WriteLine(entry.Text, entry.Type); }
                }
            }
        }

        /// <summary>
        /// The logging level chosen in the options (0 High, 1 Medium, 2 Low); messages of a more
        /// detailed level are not written.
        /// </summary>
        public static LoggingLevel LoggingLevel
        {
            get { return (LoggingLevel)Settings.Default.LoggingLevel; }
        }

        public static bool VerboseMode
        {
            get { return LoggingLevel == LoggingLevel.Verbose; }
        }

        /// <summary>
        /// The number of messages kept, as set in the options.
        /// </summary>
        public static int OutputBufferSize
        {
            get { return Settings.Default.OutputBufferSize; }
        }

        /// <summary>
        /// The kept messages, oldest first, as "timestamp | type | text".
        /// </summary>
        public static string[] Lines
        {
            get
            {
                lock (m_syncLock)
                {
                    return m_entries.Select(e => string.Format("{0} | {1} | {2}", e.Time.ToString("dd.MM.yyyy HH:mm:ss.fff"), e.Type, e.Text)).ToArray();
                }
            }
        }

        public static void Clear()
        {
            lock (m_syncLock)
            {
                m_entries.Clear();
            }
        }

        public static void WriteLine(LoggingLevel loggingLevel, string format, params object[] args)
        {
            WriteLine(OutputType.Information, loggingLevel, format, args);
        }

        public static void WriteLine(OutputType outputType, LoggingLevel loggingLevel, string format, params object[] args)
        {
            if (loggingLevel > LoggingLevel)
                { return; }

            // Without arguments the text is taken as it is, so braces in a plain message stay.
            string text = (args == null || args.Length == 0) ? format : string.Format(format, args);

            OutputWindow.OutputWindow window;
            lock (m_syncLock)
            {
                m_entries.Add(new Entry { Time = DateTime.Now, Type = outputType, Text = text });
                while (m_entries.Count > OutputBufferSize)
                    { m_entries.RemoveAt(0); }
                window = m_window;
            }

            if (window != null && !window.IsDisposed)
                { window.WriteLine(text, outputType); }
        }
    }
}
