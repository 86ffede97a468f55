#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Dorrevia.Toolbox.BusinessLogic;
using System.IO;
using System.ComponentModel;
using Dorrevia.Toolbox.Properties;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using Dorrevia.Toolbox.OutputWindow;

#endregion

namespace Dorrevia.Toolbox.WatchlistWindow
{
    /// <summary>
    /// Contains methods to interact with the watchlist extension from the main form.
    /// </summary>
    public static class MainFormExtension
    {
        /// <summary>
        /// Adds a parameter to the watchlist.
        /// </summary>
        /// <param name="mainForm">The MainForm instance.</param>
        /// <param name="device">The device that owns the parameter.</param>
        /// <param name="ode">The parameter that will be added.</param>
        /// <param name="activateImmediately">A flag indicating whether or not the watchlist will be activated.</param>
        /// <returns>A boolean value indicating whether or not the parameter has been added successfully.</returns>
        public static bool AddParameterToWatchlist(this Form mainForm, Device device, ODEBasic ode, bool activateImmediately)
        {
            // Signal that we are not interested in requests from any other type of form
            if (mainForm.GetType() != typeof (MainForm))
            {
                return false;
            }

            // If we are not in the main thread, invoke
            if (mainForm.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the call, so the caller gets the real
                // result; the recursive call then passes the InvokeRequired check on the UI
                // thread.
                return (bool) mainForm.Invoke((Func<bool>) (() =>
                    mainForm.AddParameterToWatchlist(device, ode, activateImmediately)));
            }

            // The window is loaded through the extension environment rather than created here, so
            // the factory's single watchlist instance is reused.
            var manager = ExtensionEnvironment.Instance;
            var watchlistType = WatchlistFactory.Instance.WatchlistExtensionType;
            var watchlist = manager.LoadAndShowExtension(watchlistType, device) as Watchlist;

            // If the loaded extension is not a Watchlist, the cast yields null and this call
            // throws.
            return watchlist.AddParameter(device, ode, activateImmediately);
        }

        /// <summary>
        /// Instructs the Watchlist to log all the currently active devices and parameter to the specified file.
        /// </summary>
        /// <param name="mainForm">The main form instance. Used for revealing the watchlist in the event that it has not yet been opened.</param>
        /// <param name="filename">The name of the file to which the watchlist will be logged.</param>
        /// <returns>A logger which can optionally be operated by the user.</returns>
        public static WatchlistLogger StartLogging(this Form mainForm, string filename)
        {
            // Signal that we are not interested in requests from any other type of form
            if (mainForm.GetType() != typeof(MainForm))
            {
                return null;
            }

            // Unlike AddParameterToWatchlist, this does not marshal to the UI thread, so it is
            // expected to be called from the UI thread.
            Watchlist watchlist = ExtensionEnvironment.Instance.LoadAndShowExtension(
                WatchlistFactory.Instance.WatchlistExtensionType, null)
                as Watchlist;
            WatchlistLogger logger = null;

            // When no watchlist could be loaded, no logger is created and the caller receives
            // null.
            if (watchlist != null)
            {
                Dictionary<Device, List<ODEBasic>> selectedEntries = watchlist.GetWatchlistEntries();
                // The logger is given the entries dictionary itself, and the file is always
                // overwritten because append is false.
                logger = new WatchlistLogger(filename, selectedEntries, watchlist.RefreshInterval, false);
                // If the file cannot be opened, BeginLogging only reports an error, and the
                // returned logger is not running.
                logger.BeginLogging();
            }

            return logger;
        }
    }

    /// <summary>
    /// The factory for the watchlist extension. Creates a single watchlist window instance.
    /// </summary>
    [Synchronization]
    class WatchlistFactory : IExtensionFactory
    {
        public static WatchlistFactory Instance
        {
            get { return m_instance; }
        }

        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            get { return m_extensions; }
        }

        /// <summary>
        /// Every request returns the same window until that window is disposed, and then a fresh
        /// one is built.
        /// </summary>
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            // We assume that the type is correct, as it is defined in our own const
            if (extensionType.RuntimeType != typeof (Watchlist))
            {
                throw new ArgumentException("wrong type");
            }

            // If the watchlist instance has been disposed, set the instance to null, as a new instance must be created.
            if (m_watchlistInstance != null)
            {
                // A closed dock window stays disposed, so handing it out again would fail; it is
                // dropped here so that a new one is created.
                if (m_watchlistInstance.IsDisposed)
                {
                    m_watchlistInstance = null;
                }
            }

            // Return a singleton of the watchlist type.
            if (m_watchlistInstance == null)
            {
                m_watchlistInstance = new Watchlist();
                // Help is wired up once, when the window is created, and not on every later
                // request.
                m_watchlistInstance.InitializeHelp();
            }

            return m_watchlistInstance;
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            get { return new ICustomArgsLoader[0]; }
        }

        private Watchlist m_watchlistInstance = null;

                /// <summary>
                /// The only entry is the watchlist type, and WatchlistExtensionType relies on it
                /// being at index zero.
                /// </summary>
                private readonly FormExtensionType[] m_extensions = new[]
        {
            new FormExtensionType(typeof(Watchlist), enumExtensionClass.trace, "Watchlist", "Watchlist", 1, true, false, new enumDeviceType[0], new ushort[0]),
        };

        private static readonly WatchlistFactory m_instance = new WatchlistFactory();

        public FormExtensionType WatchlistExtensionType
        {
            get { return m_extensions[0]; }
        }
    }

    /// <summary>
    /// A logger unit for the watchlist uses a worker thread to log
    /// actively selected parameter valuesfrom the watchlist into a 
    /// specified text file.
    /// </summary>
    public class WatchlistLogger : IDisposable
    {
        #region Fields and properties
        private readonly string m_filePath;
        private readonly int m_refreshIntervalMs;
        /// <summary>
        /// This holds the caller's dictionary and is read on the worker thread, so changes made to
        /// it elsewhere while logging runs are not guarded by the lock.
        /// </summary>
        private Dictionary<Device, List<ODEBasic>> m_loggedEntries;
        private StreamWriter m_writer;
        private readonly object m_syncLock = new object();

        /// <summary>
        /// These flags are volatile because the worker thread reads them and other threads set
        /// them.
        /// </summary>
        private volatile bool m_loggingStarted = false;
        private volatile bool m_stopPending = false;
        private readonly bool m_append = false;

        /// <summary>
        /// Gets the full path of the file to which the watchlist values are being logged.
        /// </summary>
        public string FileName
        {
            get { return m_filePath; }
        }

        /// <summary>
        /// Gets a flag indicating whether or not the logger is currently running.
        /// </summary>
        public bool IsRunning
        {
            get { return m_loggingStarted; }
        }

        /// <summary>
        /// Gets the header object listing all the parameters currently being listed in the watchlist; used by
        /// the logger when saving to a file.
        /// </summary>
        private string ObjectHeader
        {
            // This writes one line per logged parameter, in the same order as the data columns.
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Device Type; ID; Serial Nr; Index; Subindex; Name; Unit;");

                foreach (var device in m_loggedEntries.Keys)
                {
                    foreach (var ode in m_loggedEntries[device])
                    {
                        // The serial number column is always written as zero.
                        uint serial = 0;
                        builder.AppendFormat(
                            "{0}; {1}; {2}; {3}; {4}; {5}; {6};",
                            device.DeviceType,
                            device.ID,
                            serial,
                            ode.Multiplexer.Index.ToString("X"),
                            ode.Multiplexer.Subindex,
                            ode.Description,
                            ode.Unit);
                        builder.AppendLine();
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Gets the data header which lists all the parameters in the information.
        /// </summary>
        private string DataHeader
        {
            // The columns follow the same dictionary walk as Log, so the header lines up with
            // every data row as long as the entries stay unchanged.
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("Timestamp;");

                foreach (var entry in m_loggedEntries)
                {
                    foreach (var ode in entry.Value)
                    {
                        builder.AppendFormat("{0};", ode.Description);
                    }
                }
                return builder.ToString();
            }
        }
        #endregion

        /// <summary>
        /// The constructor instantiates the logger for saving the contents of the watchlist.
        /// </summary>
        /// <param name="filePath">The path of the file that will be used during logging.</param>
        /// <param name="loggedEntries">The selected entries that will be logged.</param>
        /// <param name="refreshIntervalMs">The refresh rate in milliseconds.</param>
        /// <param name="append">A flag indicating whether or not the log entries will be appended to the end of the file.</param>
        public WatchlistLogger(string filePath, Dictionary<Device, List<ODEBasic>> loggedEntries, int refreshIntervalMs, bool append)
        {
            m_filePath = filePath;
            m_loggedEntries = loggedEntries;
            m_refreshIntervalMs = refreshIntervalMs;
            m_append = append;
        }

        /// <summary>
        /// Starts logging the entries into the specified file.
        /// </summary>
        public void BeginLogging()
        {
            lock (m_syncLock)
            {
                // A second call while logging is already running does nothing, so only one worker
                // thread ever writes to the file.
                if (!m_loggingStarted)
                {
                    try
                    {
                        m_writer = new StreamWriter(m_filePath, m_append);
                    }
                    catch
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, 
                            "The Watchlist logger could not be initialized. Please ensure that you have read-write access to the file path.");
                        // On failure m_loggingStarted stays false, so BeginLogging can be called
                        // again later.
                        return;
                    }

                    m_stopPending = false;
                    m_loggingStarted = true;
                    m_writer.WriteLine(ObjectHeader);
                    m_writer.WriteLine();
                    m_writer.WriteLine(DataHeader);

                    // The worker thread owns the writer from here on and disposes of it itself
                    // when it stops.
                    ThreadPool.QueueUserWorkItem(o => { this.Log(); });
                }
            }
        }

        /// <summary>
        /// Ends logging the entries. Also begins the clean operation on the logger, including disposing all
        /// opened resources.
        /// </summary>
        public void EndLogging()
        {
            // This only raises the flag; the worker notices it after its current sleep, so
            // stopping can lag by up to one refresh interval.
            m_stopPending = true;
        }

        private void Log()
        {
            DateTime lastFlush = DateTime.Now;
            // Each pass writes one row and then sleeps, so rows are spaced by the interval plus
            // the time it takes to build a row.
            while (!m_stopPending)
            {
                lock (m_syncLock)
                {
                    try
                    {
                        StringBuilder builder = new StringBuilder();

                        // The timestamp is common for this log registree
                        builder.Append(DateTime.Now.ToString(TimestampFormat));
                        builder.Append(';');

                        // Go through all devices
                        foreach (var device in m_loggedEntries.Keys)
                        {
                            // And go through all parameters of those devices
                            foreach (var ode in m_loggedEntries[device])
                            {
                                // If the ODE is scaled, use the scaled value
                                if (ode.IsScaled)
                                {
                                    string scaled = ode.ScaledValueObj.ToString();
                                    string decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat
                                        .NumberDecimalSeparator;

                                    // The culture's separator is swapped for the configured one.
                                    // For example, "3,5" is written as "3.5" when the setting is
                                    // "." and the culture uses ",".
                                    if (!decSep.Equals(DecimalSeparator))
                                    {
                                        scaled = scaled.Replace(decSep, DecimalSeparator);
                                    }

                                    builder.Append(scaled);
                                }
                                else if (ode.ValueObj is byte[])
                                {
                                    builder.Append(Util.BytePrint.GetDomainFormat(ode.ValueObj as byte[], false));
                                }
                                else
                                {
                                    builder.Append(ode.ValueObj.ToString());
                                }

                                builder.Append(';');
                            }
                        }

                        // Write the data to the file
                        m_writer.WriteLine(builder.ToString());

                        // Every 5 seconds, flush the writer to be sure that the
                        // data is written to the disk and is accessible.
                        if (DateTime.Now.Subtract(lastFlush).TotalMilliseconds >= 5000.0)
                        {
                            m_writer.Flush();
                            lastFlush = DateTime.Now;
                        }
                    }
                    catch
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, 
                            "The Watchlist logger was interrupted.");
                        // Any failure while reading a value or writing ends the logging loop for
                        // good.
                        m_stopPending = true;
                    }
                }

                // Wait for the given refresh interval
                System.Threading.Thread.Sleep(m_refreshIntervalMs);
            }

            // Mark the logger as not started and dispose the IO writer
            lock (m_syncLock)
            {
                m_loggingStarted = false;
                this.Dispose();
            }
        }

        /// <summary>
        /// Disposes all the resources used by the logger
        /// </summary>
        public void Dispose()
        {
            lock (m_syncLock)
            {
                // Dispose can be called directly while the worker thread is still running; the
                // thread's next write then fails and is reported as an interruption.
                m_loggingStarted = false;

                // The null check makes repeated disposal harmless.
                if (m_writer != null)
                {
                    try
                    {
                        m_writer.Flush();
                        m_writer.Dispose();
                    }
                    catch
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, 
                            "The Watchlist logger was not able to write the data to the selected file.");
                    }
                    m_writer = null;
                }
            }
        }

        /// <summary>
        /// Gets the decimal separator that should be used for writing doubles into the log file.
        /// </summary>
        private static string DecimalSeparator
        {
            get
            {
                // An empty setting falls back to the current culture's separator, which means no
                // replacement takes place.
                var decSep = Properties.Settings.Default.WatchlistDecimalSeparator;
                if (string.IsNullOrEmpty(decSep))
                {
                    decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                }
                return decSep;
            }
        }

        /// <summary>
        /// Gets the datetime string format for the timestamps in the log file.
        /// </summary>
        private static string TimestampFormat
        {
            get
            {
                var tsFormat = Properties.Settings.Default.WatchlistDateFormat;
                if (string.IsNullOrEmpty(tsFormat))
                {
                    // The default format ends with milliseconds and uses the culture's decimal
                    // separator. For example, with "," the timestamp reads "01.02.2020
                    // 13:45:10,123".
                    tsFormat = "dd.MM.yyyy HH:mm:ss" + System.Globalization.CultureInfo.CurrentCulture.NumberFormat
                        .NumberDecimalSeparator + "fff";
                }
                return tsFormat;
            }
        }
    }                             
}
