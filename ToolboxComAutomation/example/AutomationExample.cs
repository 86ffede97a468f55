/*
 * Loads the automation assembly by reflection and calls the created object through dynamic to run
 * one scripted session. The EtherCAT session connects, scans synchronously and asynchronously, and
 * adds the first device found. It then reads and writes objects, changes NMT states, converts
 * units, starts up the drive, copies a file both ways, updates firmware from a generated package,
 * reads the parameter database and runs a trace. After tearing that session down, it repeats a
 * short session on POWERLINK to print SDO abort codes. Polling helpers wait until a reported state
 * stops changing. Exit code 1 means the class was not found; otherwise the result is 0.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorrevia.Toolbox.ComAutomation.Example
{
    /// <summary>
    /// Drives the Toolbox's automation class the way a COM client does: the class is found by its
    /// ProgId and every call is late bound. Run from the application folder against the stand-in
    /// network (setting DORREVIA_SIMNET, default "drive:1"); each result is printed.
    /// </summary>
    static class AutomationExample
    {
        const string ProgId = "Dorrevia.ToolboxAutomation";

        static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            dynamic toolbox = CreateObject(ProgId, folder);
            if (toolbox == null)
            {
                Console.WriteLine("No class with the ProgId {0} in {1}.", ProgId, folder);
                return 1;
            }
            // BaseDirectory normally ends with a directory separator; TrimEnd removes it before
            // the folder is passed on.
            toolbox.SetApplicationFolder(folder.TrimEnd(Path.DirectorySeparatorChar));
            // The same flag decides at the end whether the window is closed again, so the Show
            // call and the close must stay paired.
            if (args.Contains("--show"))
            {
                toolbox.Show();
            }

            // Bus type and network
            Print("SetBusType(2 = EtherCAT)", toolbox.SetBusType((byte)2));
            string[] networks = toolbox.GetAvailableNetworkNames();
            Print("GetAvailableNetworkNames", string.Join(", ", networks));
            toolbox.EC_EnableEtherCatCycle();
            Print("ConnectToNet(" + networks[0] + ")", toolbox.ConnectToNet(networks[0]));
            Print("IsConnected", toolbox.IsConnected());

            // Scan and add
            int count;
            byte[] ids;
            ushort[] appTypes, majors;
            // The out arrays are parallel: ids[i], appTypes[i] and majors[i] describe the same
            // device. For example, id 5, app type 0x12 and major 1 print as "ID 5 app type 0x012
            // v1".
            bool scanned = toolbox.ScanForDevices(true, true, out count, out ids, out appTypes, out majors);
            Print("ScanForDevices", scanned + ": " + string.Join(", ", ids.Select((id, i) => string.Format("ID {0} app type 0x{1:X3} v{2}", id, appTypes[i], majors[i]))));
            Print("ScanForDevicesAsync(1, 3)", toolbox.ScanForDevicesAsync((byte)1, (byte)3));
            // The scan runs on a worker, which raises ScanInProgress once it has started.
            for (int i = 0; i < 100 && !toolbox.ScanInProgress; i++)
            {
                // Waits at most 100 × 10 ms = 1 s for the scan to report that it started. If it
                // never does, the next loop exits at once.
                System.Threading.Thread.Sleep(10);
            }
            while (toolbox.ScanInProgress)
            {
                // This loop has no limit and runs until the worker clears ScanInProgress.
                System.Threading.Thread.Sleep(50);
            }
            ushort[] minors, patches;
            bool found = toolbox.GetFoundDevices(true, true, out count, out ids, out appTypes, out majors, out minors, out patches);
            Print("GetFoundDevices", found + ": " + string.Join(", ", ids.Select((id, i) => string.Format("ID {0} v{1}.{2}.{3}", id, majors[i], minors[i], patches[i]))));
            // The first device from the asynchronous scan is used for everything that follows,
            // including the POWERLINK part, where no scan is done.
            byte drive = ids[0];
            Print("AddOnlineDevice(" + drive + ")", toolbox.AddOnlineDevice(drive, false));
            Print("IsOnline", toolbox.IsOnline(drive));
            // appType and major filled by GetDeviceInfo are later passed to WriteFirmwareImage, so
            // the generated package carries this device's app type and major version.
            ushort appType, major, minor, patch;
            string typeName, shortName;
            toolbox.GetDeviceInfo(drive, out appType, out typeName, out shortName, out major, out minor, out patch);
            Print("GetDeviceInfo", string.Format("{0} ({1}) 0x{2:X3} {3}.{4}.{5}", typeName, shortName, appType, major, minor, patch));

            // Objects
            Print("ReadValue(0x1018/1 vendor id)", toolbox.ReadValue(drive, (ushort)0x1018, (byte)1));
            Print("WriteValue(0x6065 following error window = 1234)", toolbox.WriteValue(drive, (ushort)0x6065, (byte)0, 1234));
            Print("ReadValue(0x6065)", toolbox.ReadValue(drive, (ushort)0x6065, (byte)0));
            Print("WriteValue(0x6041 status word, read only)", toolbox.WriteValue(drive, (ushort)0x6041, (byte)0, 0x27));

            // NMT
            toolbox.NmtStop(drive);
            Print("NmtStop -> GetNmtState", NmtStateAfterChange(toolbox, drive));
            toolbox.NmtEnterPreop(drive);
            Print("NmtEnterPreop -> GetNmtState", NmtStateAfterChange(toolbox, drive));
            toolbox.NmtStart(drive);
            Print("NmtStart -> GetNmtState", NmtStateAfterChange(toolbox, drive));

            // Units and factor group
            Print("Drive_SetPositionUnit(3 = degree)", toolbox.Drive_SetPositionUnit(drive, (byte)3));
            Print("Drive_GetPositionUnit", toolbox.Drive_GetPositionUnit(drive));
            Print("Drive_SetVelocityUnit(3 = rpm)", toolbox.Drive_SetVelocityUnit(drive, (byte)3));
            object rawPosition = toolbox.Drive_FactorGroupConvertPositionToRaw(drive, 90.5);
            Print("Drive_FactorGroupConvertPositionToRaw(90.5)", rawPosition);
            // (int) on an object unboxes, so this works only if the conversion returned a boxed
            // int; any other boxed type throws InvalidCastException.
            Print("Drive_FactorGroupScalePositionFromRaw", toolbox.Drive_FactorGroupScalePositionFromRaw(drive, (int)rawPosition));
            object rawVelocity = toolbox.Drive_FactorGroupConvertVelocityToRaw(drive, 60.0);
            Print("Drive_FactorGroupConvertVelocityToRaw(60 rpm)", rawVelocity);
            // The velocity conversion is unboxed as double and then truncated. For example, 1000.7
            // becomes 1000 before it is scaled back.
            Print("Drive_FactorGroupScaleVelocityFromRaw", toolbox.Drive_FactorGroupScaleVelocityFromRaw(drive, (int)(double)rawVelocity));

            // Drive start-up
            Print("status word before start-up", string.Format("0x{0:X4}", toolbox.ReadValue(drive, (ushort)0x6041, (byte)0)));
            Print("Drive_AutoStartup", toolbox.Drive_AutoStartup(drive));
            Print("status word after start-up", string.Format("0x{0:X4}", StatusWordAfterChange(toolbox, drive)));
            Print("Drive_SwitchOnDisabled", toolbox.Drive_SwitchOnDisabled(drive));
            Print("status word after switch-on disabled", string.Format("0x{0:X4}", StatusWordAfterChange(toolbox, drive)));

            // Files
            string local = Path.Combine(Path.GetTempPath(), "AutomationExample.txt");
            string back = Path.Combine(Path.GetTempPath(), "AutomationExample.back.txt");
            // The current time in sortable "s" format makes each run's file content different, so
            // the text read back shows that this run's upload arrived.
            File.WriteAllText(local, "Automation example " + DateTime.Now.ToString("s"));
            Print("File_Put(DSP/fs/example.txt)", toolbox.File_Put(drive, local, "DSP/fs/example.txt"));
            Print("File_Get(DSP/fs/example.txt)", toolbox.File_Get(drive, "DSP/fs/example.txt", back));
            // "(none)" is printed when File_Get left no local file.
            Print("file content back", File.Exists(back) ? File.ReadAllText(back) : "(none)");

            // Firmware
            string firmware = WriteFirmwareImage(appType, major);
            ushort fwAppType, fwMajor, fwMinor, fwBeta;
            string fwName;
            uint fwSize;
            // The package read here is the one written just above: its minor version is 3, its
            // patch is 0, and its app type and major come from the device.
            toolbox.Firmware_GetFileInfo(firmware, out fwAppType, out fwName, out fwMajor, out fwMinor, out fwBeta, out fwSize);
            Print("Firmware_GetFileInfo", string.Format("0x{0:X3} {1} {2}.{3}.{4}, {5} bytes", fwAppType, fwName, fwMajor, fwMinor, fwBeta, fwSize));
            Print("FirmwareUpdate", toolbox.FirmwareUpdate(drive, firmware));

            // Parameter database
            int[] groups, parameters;
            string[] groupNames;
            // Only the first five group names are printed.
            Print("ParamDb_GetParameterGroups", toolbox.ParamDb_GetParameterGroups(drive, out groups, out groupNames) + ": " + string.Join(", ", groupNames.Take(5)));
            Print("ParamDb_GetParameters", toolbox.ParamDb_GetParameters(drive, out parameters) + ": " + parameters.Length + " parameters");
            if (parameters.Length > 0)
            {
                object scaled;
                // The raw value is returned and the scaled value comes back through the out
                // parameter, both for the first parameter in the list.
                object raw = toolbox.ParamDb_ReadValue(drive, parameters[0], out scaled);
                Print("ParamDb_ReadValue(" + parameters[0] + ")", raw + " (scaled " + scaled + ")");
            }

            // Trace
            uint[] signals = toolbox.Trace_GetAvailableSignals(drive);
            Print("Trace_GetAvailableSignals", signals.Length + " signals");
            if (signals.Length > 0)
            {
                Print("Trace_ClearTraceConfig", toolbox.Trace_ClearTraceConfig(drive));
                Print("Trace_SetTraceSettings(1 channel, 16 samples)", toolbox.Trace_SetTraceSettings(drive, (byte)1, (ushort)16, (byte)1, (ushort)1, false, 0u, true, (ushort)0, 0f));
                Print("Trace_AddTraceSignal(" + signals[0] + ")", toolbox.Trace_AddTraceSignal(drive, signals[0]));
                Print("Trace_RunConfiguredTrace", toolbox.Trace_RunConfiguredTrace(drive));
                // Data is fetched for the one signal added above; only the first eight samples are
                // printed.
                double[] data = toolbox.Trace_GetTraceData(drive, signals[0]);
                Print("Trace_GetTraceData", data.Length + " samples: " + string.Join(" ", data.Take(8)));
            }

            // Teardown runs in this order: take the device offline, remove it, then disconnect
            // from the network.
            toolbox.GoOffline(drive);
            Print("RemoveDevice", toolbox.RemoveDevice(drive));
            toolbox.DisconnectFromNet();
            Print("DisconnectFromNet -> IsConnected", toolbox.IsConnected());

            // POWERLINK: a stopped node answers no SDO, so the read fails with an abort code
            Print("SetBusType(1 = POWERLINK)", toolbox.SetBusType((byte)1));
            networks = toolbox.GetAvailableNetworkNames();
            Print("ConnectToNet(" + networks[0] + ")", toolbox.ConnectToNet(networks[0]));
            // The node id found on EtherCAT is reused on the POWERLINK network.
            Print("AddOnlineDevice(" + drive + ")", toolbox.AddOnlineDevice(drive, false));
            toolbox.NmtStop(drive);
            Print("NmtStop -> GetNmtState", NmtStateAfterChange(toolbox, drive));
            Print("ReadValue(0x6065) while stopped", ReadAbort(toolbox, drive, 0x6065, 0));
            toolbox.NmtStart(drive);
            Print("NmtStart -> GetNmtState", NmtStateAfterChange(toolbox, drive));
            Print("ReadValue(0x6065) when started", ReadAbort(toolbox, drive, 0x6065, 0));
            toolbox.GoOffline(drive);
            toolbox.DisconnectFromNet();
            if (args.Contains("--show"))
            {
                // SuppressSavePrompt comes before Close, and both run only when the window was
                // shown.
                toolbox.SuppressSavePrompt();
                toolbox.Close();
            }
            return 0;
        }

        /// <summary>
        /// What CreateObject does for a ProgId: the class whose ProgId attribute or full name
        /// fits, from the automation assembly in the application folder.
        /// </summary>
        static object CreateObject(string progId, string folder)
        {
            // The assembly is loaded by a fixed file name from the given folder; a missing file
            // throws here rather than returning null.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, "ToolboxComAutomation.dll"));
            // GetExportedTypes sees only public types. A type matches if one of its own,
            // non-inherited ProgIdAttribute values equals progId or if its full name does.
            Type type = assembly.GetExportedTypes().FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId) || t.FullName == progId);
            // Activator.CreateInstance needs a public parameterless constructor on the matched
            // type.
            return type == null ? null : Activator.CreateInstance(type);
        }

        /// <summary>
        /// The NMT state once it has stayed the same for 300 ms (the device reports it a little
        /// after the command).
        /// </summary>
        static int NmtStateAfterChange(dynamic toolbox, byte id)
        {
            int state = toolbox.GetNmtState(id);
            // The loop ends after six reads in a row that equal the previous one (6 × 50 ms = 300
            // ms) or after 60 reads (3 s), and returns the last value. For example, starting at 4
            // and then reading 5 seven times resets stable once and ends after the seventh read.
            for (int stable = 0, i = 0; stable < 6 && i < 60; i++)
            {
                System.Threading.Thread.Sleep(50);
                int now = toolbox.GetNmtState(id);
                stable = now == state ? stable + 1 : 0;
                state = now;
            }
            return state;
        }

        /// <summary>
        /// The status word once it has stayed the same for 300 ms (the drive follows the control
        /// word a few cycles after the request).
        /// </summary>
        static ushort StatusWordAfterChange(dynamic toolbox, byte id)
        {
            // Polls status word 0x6041 with the same stability rule as NmtStateAfterChange.
            ushort word = toolbox.ReadValue(id, (ushort)0x6041, (byte)0);
            for (int stable = 0, i = 0; stable < 6 && i < 60; i++)
            {
                System.Threading.Thread.Sleep(50);
                ushort now = toolbox.ReadValue(id, (ushort)0x6041, (byte)0);
                stable = now == word ? stable + 1 : 0;
                word = now;
            }
            return word;
        }

        static string ReadAbort(dynamic toolbox, byte id, ushort index, byte subindex)
        {
            object value = toolbox.ReadValue(id, index, subindex);
            // The abort code is asked for after the read, for the same index and subindex, so it
            // belongs to that read.
            uint abort = toolbox.GetLastReadAbortCode(id, index, subindex);
            // A null value prints as "null", and the abort code is padded to eight hex digits.
            return string.Format("value {0}, abort 0x{1:X8} ({2})", value ?? "null", abort, toolbox.GetAbortCodeDescription(abort));
        }

        /// <summary>
        /// A firmware package as the Toolbox reads it: a zip holding DSP/fs/version.xml and the
        /// target id.
        /// </summary>
        static string WriteFirmwareImage(ushort appType, ushort major)
        {
            string file = Path.Combine(Path.GetTempPath(), "AutomationExampleFirmware.bin");
            // ZipFile.Open in Create mode refuses an existing file, so any earlier package is
            // deleted first. File.Delete does nothing if the file is missing.
            File.Delete(file);
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                // The app type is written as three hex digits, for example 0x1A as "0x01A", with
                // the minor version fixed at 3 and the patch at 0.
                WriteEntry(zip, "DSP/fs/version.xml", string.Format("<Version><Package><AppType>0x{0:X3}</AppType><Major>{1}</Major><Minor>3</Minor><Patch>0</Patch></Package></Version>", appType, major));
                WriteEntry(zip, "!targetid", string.Format("0x{0:X3}", appType));
            }
            return file;
        }

        static void WriteEntry(ZipArchive zip, string name, string text)
        {
            // A ZipArchive in Create mode allows only one open entry stream at a time; disposing
            // the stream finishes this entry before the next one is created.
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        static void Print(string call, object result)
        {
            // The call text is left-aligned in a 50-character column; a longer label pushes the
            // result further right.
            Console.WriteLine("{0,-50} {1}", call, result);
        }
    }
}
