/*
 * Saves traces to files and loads them back, in two formats. WriteXmlFile builds an XML document
 * from the settings and from every trace in TraceData.ScaledValues. ReadXmlFile parses that
 * document and turns each stored signal id back into a SignalDescriptor through the TraceControl
 * that its device number resolves to, so a file can be read only once that device's descriptors
 * are loaded. GetDevicesFromIsdProj reads just the Devices section, which the multi-device reader
 * uses to find connected devices. The .iwt/.dat pair holds one trace: WriteIwtFile writes the
 * settings, WriteDatFile the samples, and ReadIwtFile reads both. Every method logs or swallows
 * exceptions and reports failure as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// Reads and writes trace files. An .isdtrc file is XML with the root ISD_Toolbox_Trace: the
    /// traced devices, the trace settings, the comment, the trigger time stamps and, per trace, the
    /// scaled samples of each signal. The scopes append their view settings to the same root. An
    /// .iwt file holds the settings as "key=value" lines and its .dat file the samples as
    /// tab-separated columns, one row per sample.
    /// </summary>
    public static class TraceIO
    {
        /// <summary>
        /// Root element name; ReadXmlFile fails when it is missing, because its child lookups then
        /// throw.
        /// </summary>
        private const string ROOT = "ISD_Toolbox_Trace";
        /// <summary>
        /// Numbers are written and parsed with the invariant culture so the decimal separator is
        /// always ".", whatever the locale of the machine that writes or reads the file.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        #region .isdtrc

        /// <summary>
        /// Writes settings and data as .isdtrc. Signals tagged with a Device are stored against
        /// that device, all others against settings.Device. Returns false on any error.
        /// </summary>
        public static bool WriteXmlFile(string filename, TraceSettings settings, TraceData data)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(ROOT);
                root.SetAttribute("version", "1");
                doc.AppendChild(root);

                // Every signal held in the data is written, in the data's order, so a multi-device
                // trace keeps the signals of all devices. Devices are numbered in the order their
                // first signal appears.
                List<SignalDescriptor> signals = data.ScaledValues.SelectMany(trace => trace.Keys).Distinct(new SameSignal()).ToList();
                List<Device> devices = new List<Device>();
                foreach (var signal in signals)
                {
                    // An untagged signal belongs to the device of the settings, matching the
                    // fallback used when each Signal element is written.
                    Device device = (signal.Tag as Device) ?? settings.Device;
                    if (device != null && !devices.Contains(device))
                        devices.Add(device);
                }
                // A trace without signals still names the settings' device, so the Devices section
                // is not empty.
                if (devices.Count == 0 && settings.Device != null)
                    devices.Add(settings.Device);

                XmlElement devicesElement = doc.CreateElement("Devices");
                for (int i = 0; i < devices.Count; i++)
                {
                    XmlElement deviceElement = doc.CreateElement("Device");
                    // The key is the device's position in this list; each Signal element's
                    // "device" attribute refers to it, and GetDevicesFromIsdProj keys its maps by
                    // it.
                    deviceElement.SetAttribute("key", i.ToString(Inv));
                    deviceElement.SetAttribute("id", devices[i].ID.ToString(Inv));
                    deviceElement.SetAttribute("firmware", devices[i].FirmwareVersion.VersionString);
                    deviceElement.SetAttribute("applicationType", devices[i].FirmwareVersion.ApplicationTypeCode.ToString(Inv));
                    devicesElement.AppendChild(deviceElement);
                }
                root.AppendChild(devicesElement);

                XmlElement settingsElement = doc.CreateElement("TraceSettings");
                settingsElement.SetAttribute("sampleCount", settings.SampleCount.ToString(Inv));
                settingsElement.SetAttribute("prescaler", settings.Prescaler.ToString(Inv));
                settingsElement.SetAttribute("taskLevel", ((int)settings.TaskLevel).ToString(Inv));
                settingsElement.SetAttribute("triggeringEnabled", settings.TriggeringEnabled.ToString());
                settingsElement.SetAttribute("triggerSlope", ((int)settings.TriggerSlope).ToString(Inv));
                // The "R" format writes a double that parses back to exactly the same value.
                settingsElement.SetAttribute("triggerLevel", settings.TriggerLevel.ToString("R", Inv));
                settingsElement.SetAttribute("preTriggerCount", settings.PreTriggerCount.ToString(Inv));
                settingsElement.SetAttribute("triggerSignal", settings.TriggerVarId.ToString(Inv));
                settingsElement.SetAttribute("multipleTraceCount", settings.MultipleTraceCount.ToString(Inv));
                settingsElement.SetAttribute("pwmSwitchingFrequency", settings.PWMSwitchingFrequency.ToString(Inv));
                root.AppendChild(settingsElement);

                XmlElement commentElement = doc.CreateElement("Comment");
                commentElement.InnerText = data.Comment ?? string.Empty;
                root.AppendChild(commentElement);

                XmlElement stampsElement = doc.CreateElement("TimeStamps");
                // The file times are written space-separated; a null array gives an empty element.
                stampsElement.InnerText = string.Join(" ", (data.TimeStamps ?? new long[0]).Select(t => t.ToString(Inv)));
                root.AppendChild(stampsElement);

                // There is one Trace element per entry of ScaledValues. Its number is that entry's
                // index, and ReadXmlFile uses the number to index ScaledValues directly.
                for (int n = 0; n < data.ScaledValues.Length; n++)
                {
                    XmlElement traceElement = doc.CreateElement("Trace");
                    traceElement.SetAttribute("number", n.ToString(Inv));
                    foreach (var signal in signals)
                    {
                        double[] values;
                        // A signal missing from this trace is left out, so different traces may
                        // hold different subsets of the signal list.
                        if (!data.ScaledValues[n].TryGetValue(signal, out values))
                            continue;
                        Device device = (signal.Tag as Device) ?? settings.Device;
                        XmlElement signalElement = doc.CreateElement("Signal");
                        signalElement.SetAttribute("id", signal.SignalId.ToString(Inv));
                        // IndexOf gives -1 when the device is not in the list, for example when
                        // neither the tag nor settings.Device is set; Math.Max stores that as
                        // device 0.
                        signalElement.SetAttribute("device", Math.Max(0, devices.IndexOf(device)).ToString(Inv));
                        // The name is only for reading the file by eye; ReadXmlFile looks signals
                        // up by id and device.
                        signalElement.SetAttribute("name", signal.VisibleShortName ?? signal.Name);
                        signalElement.InnerText = string.Join(" ", values.Select(v => v.ToString("R", Inv)));
                        traceElement.AppendChild(signalElement);
                    }
                    root.AppendChild(traceElement);
                }

                doc.Save(filename);
                return true;
            }
            catch (Exception e)
            {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "The trace could not be written to {0}: {1}", filename, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the devices a trace file names, keyed by their number in the file: bus id,
        /// firmware version string and application type code. False when the file cannot be read.
        /// </summary>
        public static bool GetDevicesFromIsdProj(string filename, out Dictionary<uint, byte> ids, out Dictionary<uint, string> firmwares, out Dictionary<uint, ushort> applicationTypes)
        {
            // The maps are created before the try block so the out values are never null, even
            // when loading fails.
            ids = new Dictionary<uint, byte>();
            firmwares = new Dictionary<uint, string>();
            applicationTypes = new Dictionary<uint, ushort>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XmlElement root = doc[ROOT];
                if (root == null)
                    return false;
                XmlElement devicesElement = root["Devices"];
                // A file without a Devices section counts as read, with all three maps empty.
                if (devicesElement == null)
                    return true;
                foreach (XmlElement deviceElement in devicesElement.GetElementsByTagName("Device"))
                {
                    // A duplicate key makes Add throw; the catch then clears the maps and returns
                    // false.
                    uint key = uint.Parse(deviceElement.GetAttribute("key"), Inv);
                    ids.Add(key, byte.Parse(deviceElement.GetAttribute("id"), Inv));
                    firmwares.Add(key, deviceElement.GetAttribute("firmware"));
                    applicationTypes.Add(key, ushort.Parse(deviceElement.GetAttribute("applicationType"), Inv));
                }
                return true;
            }
            catch (Exception)
            {
                // Entries added before the failure are removed, so a caller never receives partly
                // filled maps.
                ids.Clear();
                firmwares.Clear();
                applicationTypes.Clear();
                return false;
            }
        }

        /// <summary>
        /// Reads an .isdtrc file for one device: every signal is looked up among that device's
        /// descriptors.
        /// </summary>
        public static bool ReadXmlFile(string filename, TraceControl traceControl, out TraceData data, out TraceSettings settings)
        {
            // Every device number resolves to this one TraceControl. No tagging is done, so the
            // descriptors are the device's own objects rather than clones.
            return ReadXmlFile(filename, key => traceControl, false, out data, out settings, traceControl.Device);
        }

        /// <summary>
        /// Reads an .isdtrc file of several devices. A device number of the file found in the given
        /// map is taken from it; others are looked up among the connected devices by bus id and
        /// application type. Each signal is a copy of its device's descriptor tagged with the device.
        /// </summary>
        public static bool ReadXmlFile(string filename, Dictionary<uint, Device> devices, out TraceData data, out TraceSettings settings)
        {
            Dictionary<uint, byte> ids;
            Dictionary<uint, string> firmwares;
            Dictionary<uint, ushort> applicationTypes;
            // The return value is ignored. When the file names no devices or cannot be read, the
            // maps are empty and only the given map can resolve a number.
            GetDevicesFromIsdProj(filename, out ids, out firmwares, out applicationTypes);

            Func<uint, TraceControl> resolve = key =>
            {
                Device device;
                // The caller's map takes precedence. Otherwise a connected device must match both
                // the bus id and the application type; the firmware string is not compared.
                if (!devices.TryGetValue(key, out device) && ids.ContainsKey(key))
                {
                    device = DeviceManager.Instance.Devices.FirstOrDefault(d => d.ID == ids[key] &&
                        d.FirmwareVersion.ApplicationTypeCode == applicationTypes[key]);
                }
                // When neither lookup finds a device, device is null, GetTraceControl returns null
                // and the read fails. A device without a TraceControl gets one here, and its
                // descriptors load in the background. Until they are loaded, GetDescriptor returns
                // InvalidDescriptor and the read fails.
                return TraceControl.GetTraceControl(device);
            };
            Device first;
            // The settings are bound to device number 0, or to null when the map has no entry 0.
            devices.TryGetValue(0, out first);
            return ReadXmlFile(filename, resolve, true, out data, out settings, first);
        }

        private static bool ReadXmlFile(string filename, Func<uint, TraceControl> resolve, bool tagWithDevice,
            out TraceData data, out TraceSettings settings, Device settingsDevice)
        {
            data = null;
            settings = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XmlElement root = doc[ROOT];
                XmlElement settingsElement = root["TraceSettings"];

                TraceSettings readSettings = new TraceSettings();
                // Each attribute is required: a missing one yields an empty string, the parse
                // throws, and the catch returns false.
                readSettings.SampleCount = ushort.Parse(settingsElement.GetAttribute("sampleCount"), Inv);
                readSettings.Prescaler = ushort.Parse(settingsElement.GetAttribute("prescaler"), Inv);
                readSettings.TaskLevel = (TaskLevel)int.Parse(settingsElement.GetAttribute("taskLevel"), Inv);
                readSettings.TriggeringEnabled = bool.Parse(settingsElement.GetAttribute("triggeringEnabled"));
                readSettings.TriggerSlope = (TriggerSlope)int.Parse(settingsElement.GetAttribute("triggerSlope"), Inv);
                readSettings.TriggerLevel = double.Parse(settingsElement.GetAttribute("triggerLevel"), Inv);
                readSettings.PreTriggerCount = ushort.Parse(settingsElement.GetAttribute("preTriggerCount"), Inv);
                readSettings.TriggerVarId = uint.Parse(settingsElement.GetAttribute("triggerSignal"), Inv);
                readSettings.MultipleTraceCount = ushort.Parse(settingsElement.GetAttribute("multipleTraceCount"), Inv);
                readSettings.PWMSwitchingFrequency = int.Parse(settingsElement.GetAttribute("pwmSwitchingFrequency"), Inv);
                readSettings.Device = settingsDevice;

                XmlNodeList traces = root.GetElementsByTagName("Trace");
                if (traces.Count == 0)
                    return false;
                // TraceData is created for as many traces as there are Trace elements. Because
                // each element's number attribute indexes ScaledValues, the numbering in the file
                // has to match that count.
                TraceData readData = new TraceData((ushort)traces.Count);
                readData.Comment = root["Comment"] == null ? string.Empty : root["Comment"].InnerText;
                string stamps = root["TimeStamps"] == null ? string.Empty : root["TimeStamps"].InnerText;
                // With no TimeStamps element, or an empty one, TimeStamps becomes an empty array
                // rather than null.
                readData.TimeStamps = stamps.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => long.Parse(s, Inv)).ToArray();

                foreach (XmlElement traceElement in traces)
                {
                    int n = int.Parse(traceElement.GetAttribute("number"), Inv);
                    foreach (XmlElement signalElement in traceElement.GetElementsByTagName("Signal"))
                    {
                        uint id = uint.Parse(signalElement.GetAttribute("id"), Inv);
                        TraceControl traceControl = resolve(uint.Parse(signalElement.GetAttribute("device"), Inv));
                        // A single signal whose device cannot be resolved makes the whole file
                        // fail.
                        if (traceControl == null)
                            return false;
                        SignalDescriptor descriptor = traceControl.GetDescriptor(id);
                        if (descriptor.Equals(TraceControl.InvalidDescriptor))
                            return false;
                        if (tagWithDevice)
                        {
                            // The clone gets its own Tag, so equal ids from two devices become
                            // distinct keys. WriteXmlFile can then store each one against its own
                            // device when the trace is saved again.
                            descriptor = descriptor.Clone();
                            descriptor.Tag = traceControl.Device;
                        }

                        double[] values = signalElement.InnerText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => double.Parse(s, Inv)).ToArray();
                        // Every signal in every trace must hold exactly SampleCount values.
                        if (values.Length != readSettings.SampleCount)
                            return false;

                        // The descriptors of the first trace make up the settings' signal list;
                        // the other traces must use the same ones.
                        if (n == 0)
                        {
                            // The first trace defines the signal list, and a descriptor that
                            // AddSignalDescriptor refuses fails the whole read.
                            if (!readSettings.AddSignalDescriptor(descriptor))
                                return false;
                        }
                        else
                        {
                            // In the later traces, each cloned descriptor is replaced by the
                            // matching object from the signal list, where one exists. All traces
                            // then key their values by the same descriptor objects, which
                            // WriteXmlFile relies on when it looks values up per trace.
                            descriptor = readSettings.Signals.FirstOrDefault(s => s.Equals(descriptor) && Equals(s.Tag, descriptor.Tag)) ?? descriptor;
                        }
                        readData.ScaledValues[n].Add(descriptor, values);
                    }
                }

                // A file whose trace 0 has no signals is rejected, even if later traces hold
                // samples.
                if (readSettings.Signals.Count == 0)
                    return false;

                // The outputs are set only after every check passes, so on any earlier return both
                // stay null.
                data = readData;
                settings = readSettings;
                return true;
            }
            catch (Exception e)
            {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "The trace file {0} could not be read: {1}", filename, e.Message);
                data = null;
                settings = null;
                return false;
            }
        }

        /// <summary>
        /// Signals are the same when they are the same descriptor object; equal ids of different
        /// devices stay apart.
        /// </summary>
        private class SameSignal : IEqualityComparer<SignalDescriptor>
        {
            public bool Equals(SignalDescriptor x, SignalDescriptor y)
            {
                // Identity, not SignalDescriptor.Equals, is used: two clones of the same
                // descriptor tagged with different devices count as different signals.
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(SignalDescriptor obj)
            {
                // The identity hash ignores any GetHashCode override, so it stays consistent with
                // ReferenceEquals.
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        #endregion

        #region .iwt / .dat

        /// <summary>
        /// Writes the settings and the channel list as "key=value" lines.
        /// </summary>
        public static bool WriteIwtFile(string filename, TraceSettings settings, TraceData data)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SampleCount=" + settings.SampleCount.ToString(Inv));
                sb.AppendLine("Prescaler=" + settings.Prescaler.ToString(Inv));
                sb.AppendLine("TaskLevel=" + ((int)settings.TaskLevel).ToString(Inv));
                sb.AppendLine("TriggeringEnabled=" + settings.TriggeringEnabled.ToString());
                sb.AppendLine("TriggerSlope=" + ((int)settings.TriggerSlope).ToString(Inv));
                sb.AppendLine("TriggerLevel=" + settings.TriggerLevel.ToString("R", Inv));
                sb.AppendLine("PreTriggerCount=" + settings.PreTriggerCount.ToString(Inv));
                sb.AppendLine("TriggerSignal=" + settings.TriggerVarId.ToString(Inv));
                sb.AppendLine("PWMSwitchingFrequency=" + settings.PWMSwitchingFrequency.ToString(Inv));
                // Each setting must fit on one line, so line breaks in the comment are replaced by
                // spaces before it is written.
                sb.AppendLine("Comment=" + (data.Comment ?? string.Empty).Replace(Environment.NewLine, " "));
                // The signal ids are written comma-separated in the order of the settings.
                // ReadIwtFile rebuilds the signal list in this order and maps the .dat columns to
                // it by position.
                sb.AppendLine("Signals=" + string.Join(",", settings.Signals.Select(s => s.SignalId.ToString(Inv))));
                File.WriteAllText(filename, sb.ToString());
                return true;
            }
            catch (Exception e)
            {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "The trace could not be written to {0}: {1}", filename, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the samples of the selected trace: a header line with the signal short names,
        /// then one tab-separated row per sample.
        /// </summary>
        public static bool WriteDatFile(string filename, TraceSettings settings, TraceData data)
        {
            try
            {
                // Only the trace chosen by SelectedTrace is written; the other traces are not
                // saved in this format.
                var values = data.ScaledValues[data.SelectedTrace];
                // The columns follow the settings' order, and signals without values in this trace
                // are left out.
                List<SignalDescriptor> signals = settings.Signals.Where(s => values.ContainsKey(s)).ToList();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Join("\t", signals.Select(s => s.VisibleShortName ?? s.Name)));
                // The row count is the length of the shortest column, so every row has a cell for
                // each signal. For example, columns of 1000 and 998 samples give 998 rows. With no
                // signals only the header line is written.
                int rows = signals.Count == 0 ? 0 : signals.Min(s => values[s].Length);
                for (int i = 0; i < rows; i++)
                {
                    sb.AppendLine(string.Join("\t", signals.Select(s => values[s][i].ToString("R", Inv))));
                }
                File.WriteAllText(filename, sb.ToString());
                return true;
            }
            catch (Exception e)
            {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "The trace data could not be written to {0}: {1}", filename, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads an .iwt file and the samples from the .dat file beside it.
        /// </summary>
        public static bool ReadIwtFile(string filename, TraceControl traceControl, out TraceData data, out TraceSettings settings)
        {
            data = null;
            settings = null;
            try
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(filename))
                {
                    // A line is split at its first "=", so a value may itself contain "=". Lines
                    // without "=", or starting with it, are skipped, and a repeated key keeps its
                    // last value.
                    int pos = line.IndexOf('=');
                    if (pos > 0)
                        header[line.Substring(0, pos)] = line.Substring(pos + 1);
                }

                TraceSettings readSettings = new TraceSettings();
                // A missing key throws KeyNotFoundException, which the catch turns into false.
                readSettings.SampleCount = ushort.Parse(header["SampleCount"], Inv);
                readSettings.Prescaler = ushort.Parse(header["Prescaler"], Inv);
                readSettings.TaskLevel = (TaskLevel)int.Parse(header["TaskLevel"], Inv);
                readSettings.TriggeringEnabled = bool.Parse(header["TriggeringEnabled"]);
                readSettings.TriggerSlope = (TriggerSlope)int.Parse(header["TriggerSlope"], Inv);
                readSettings.TriggerLevel = double.Parse(header["TriggerLevel"], Inv);
                readSettings.PreTriggerCount = ushort.Parse(header["PreTriggerCount"], Inv);
                readSettings.TriggerVarId = uint.Parse(header["TriggerSignal"], Inv);
                readSettings.PWMSwitchingFrequency = int.Parse(header["PWMSwitchingFrequency"], Inv);
                readSettings.Device = traceControl.Device;
                foreach (string id in header["Signals"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    SignalDescriptor descriptor = traceControl.GetDescriptor(uint.Parse(id, Inv));
                    if (descriptor.Equals(TraceControl.InvalidDescriptor) || !readSettings.AddSignalDescriptor(descriptor))
                        return false;
                }

                // The samples are read from the file with the same name and the .dat extension.
                // Skip(1) drops the header line of names, and empty lines are ignored.
                string[] rows = File.ReadAllLines(Path.ChangeExtension(filename, ".dat")).Skip(1)
                    .Where(r => r.Length > 0).ToArray();
                // The number of sample rows must equal the SampleCount in the .iwt file, and at
                // least one signal must be listed.
                if (rows.Length != readSettings.SampleCount || readSettings.Signals.Count == 0)
                    return false;

                List<double[]> columns = readSettings.Signals.Select(s => new double[rows.Length]).ToList();
                for (int i = 0; i < rows.Length; i++)
                {
                    // Cells are assigned to signals by position; the header names in the .dat file
                    // are not checked against the signal list.
                    string[] cells = rows[i].Split('\t');
                    if (cells.Length != columns.Count)
                        return false;
                    for (int c = 0; c < cells.Length; c++)
                        columns[c][i] = double.Parse(cells[c], Inv);
                }

                TraceData readData = new TraceData();
                readData.Comment = header.ContainsKey("Comment") ? header["Comment"] : string.Empty;
                // The columns become trace 0, keyed by the settings' signals in the order they
                // were read.
                readData.AddTrace(readSettings, columns, 0);
                data = readData;
                settings = readSettings;
                return true;
            }
            catch (Exception e)
            {
                StandardOutput.WriteLine(LoggingLevel.MediumLevel, "The trace file {0} could not be read: {1}", filename, e.Message);
                return false;
            }
        }

        #endregion
    }
}
