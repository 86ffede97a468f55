  /*
   * Turns command-line arguments into a new CAM editing session. One singleton loader accepts the
   * CAMEDIT keyword and the other accepts .cam or .camproj paths. Each ProcessArgument builds an
   * application type filter from the bus type and picks the highest matching drive firmware
   * definition. It then creates a device on the lowest free ID through AddDevice and opens
   * extension type 1 for it as a CurveEditor2. The keyword loader then brings that editor forward,
   * while the file loader imports the given file into it.
   */
  using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
namespace Dorrevia.Toolbox.CurveEditor2
{
    internal class CamArgsLoader {
        /// <summary>
        /// Handles the CAMEDIT keyword, which opens an empty editor on a newly created device; it
        /// is flagged as a new-file loader only.
        /// </summary>
        public class CamArgsNewLoader : ICustomArgsLoader
        {

            class NestedSingleton
            {
                // explicit static constructor to tell C# compiler
                // not to mark type as beforefieldinit
                static NestedSingleton()
                {
                }

                /// <summary>
                /// Created the first time Instance is read.
                /// </summary>
                internal static readonly CamArgsNewLoader instance = new CamArgsNewLoader();
            }

            private CamArgsNewLoader()
            {
            }

            public static CamArgsNewLoader Instance
            {
                get
                {
                    return NestedSingleton.instance;
                }
            }


            #region ICustomArgsLoader Members

            public string Name
            {
                get { return "CAM project..."; }
            }

            public bool IsNewFileLoader
            {
                get { return true; }
            }

            public bool IsOpenFileLoader
            {
                get { return false; }
            }

            /// <summary>
            /// Returns true only when the device and editor were both created, and false when no
            /// firmware definition matches or creation returns null.
            /// </summary>
            public bool ProcessArgument(string argument)
            {
                ushort appTypeFilter;
                bool res = false;
                if (SupportsArgument(argument))
                {
                    string ext = Path.GetExtension(argument).ToLower();
                    // Filter is 768 plus 32 on a CAN bus, otherwise plus 16, giving 800 or 784.
                    appTypeFilter = (ushort)(768 + (BusManager.Instance.CurrentBusType == enumBusType.CanBus ? 32 : 16));
                    DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
                    var softwareTypes = DeviceManager.Instance.AvailableFirmwareDefinitions(enumDeviceType.Drive, new ushort[] { appTypeFilter });
                    CurveEditor2 editor = null;

                    // With no matching drive definition, no device is created and the method
                    // returns false.
                    if (softwareTypes.Count() > 0)
                    {
                        ushort major = softwareTypes.OrderBy(s => s).Max().Major;
                        // Minor number comes from the entry assembly's version and patch is 0, so
                        // only the major number comes from the definition.
                        ushort minor = (ushort)Assembly.GetEntryAssembly().GetName().Version.Minor;
                        // The new controller gets the lowest ID from 1 that no other device
                        // already holds.
                        byte newId = 1;
                        // With IDs 1, 2 and 4 taken, the loop stops at 3.
                        while (DeviceManager.Instance.Devices.Any(d => d.ID == newId))
                        {
                            ++newId;
                        }
                        // AddDevice also registers the device with DeviceManager when creation
                        // succeeds.
                        Device newDevice = AddDevice(newId, new FirmwareVersion(major, minor, 0), appTypeFilter);

                        if (newDevice != null)
                        {
                            // Opens the extension type at index 1 of the factory's list for the
                            // new device, keeping the result as a CurveEditor2.
                            editor = (ExtensionEnvironment.Instance.LoadAndShowExtension((ExtensionFactory.Instance as ExtensionFactory).ExtensionTypes.ElementAt<FormExtensionType>(1), newDevice) as CurveEditor2) as CurveEditor2;

                            // The thread-pool item only posts the window changes to the editor's
                            // thread with BeginInvoke, so they run later rather than inside this
                            // method.
                            ThreadPool.QueueUserWorkItem(o => editor.BeginInvoke(new MethodInvoker(
                                   delegate ()
                                   {
                                       // Editor's Tag is treated as another form and minimized,
                                       // leaving the maximized editor in front.
                                       if (editor.Tag != null)
                                       {
                                           (editor.Tag as Form).WindowState = FormWindowState.Minimized;
                                       }

                                       editor.BringToFront();
                                       editor.WindowState = FormWindowState.Maximized;
                                   }
                                   )));
                        }
                    }
                    // Null editor covers both a missing firmware definition and failed device or
                    // editor creation.
                    if (editor == null)
                    {
                        return res;
                    }
                    res = true;
                    return res;
                }
                // Unsupported arguments, null or empty included, throw here; SupportsArgument is
                // the non-throwing test.
                throw new NotImplementedException("The argument " + argument + " is not recognized by the CAM Editor");
            }

            public IEnumerable<string> SupportedArgs
            {
                get { yield return "CAMEDIT"; }
            }
            #endregion

            #region ICustomArgsLoader Members


            /// <summary>
            /// Null or empty gives false; otherwise only the exact, case-sensitive text CAMEDIT
            /// matches.
            /// </summary>
            public bool SupportsArgument(string argument)
            {
                if (string.IsNullOrEmpty(argument))
                {
                    return false;
                }
                else
                {
                    try
                    {
                        return argument.Equals("CAMEDIT");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }



            #endregion
        }

        /// <summary>
        /// Handles .cam and .camproj paths: creates a device and editor like the keyword loader,
        /// then imports the file; flagged as an open-file loader.
        /// </summary>
        public class CamArgsOpenLoader : ICustomArgsLoader
        {
            class NestedSingleton
            {
                // explicit static constructor to tell C# compiler
                // not to mark type as beforefieldinit
                static NestedSingleton()
                {
                }

                internal static readonly CamArgsOpenLoader instance = new CamArgsOpenLoader();
            }

            private CamArgsOpenLoader()
            {
            }

            public static CamArgsOpenLoader Instance
            {
                get
                {
                    return NestedSingleton.instance;
                }
            }


            #region ICustomArgsLoader Members

            public string Name
            {
                get { return "CAM project/profile..."; }
            }

            public bool IsNewFileLoader
            {
                get { return false; }
            }

            public bool IsOpenFileLoader
            {
                get { return true; }
            }

            public bool ProcessArgument(string argument)
            {

                ushort appTypeFilter;
                bool res = false;
                if (SupportsArgument(argument))
                {
                    // Lowercasing lets FILE.CAM and file.cam pick the same import below.
                    string ext = Path.GetExtension(argument).ToLower();
                    appTypeFilter = (ushort)(768 + (BusManager.Instance.CurrentBusType == enumBusType.CanBus ? 32 : 16));
                    DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
                    var softwareTypes = DeviceManager.Instance.AvailableFirmwareDefinitions(enumDeviceType.Drive, new ushort[] { appTypeFilter });
                    CurveEditor2 editor = null;

                    if (softwareTypes.Count() > 0)
                    {
                        // Find device id that is available for the create device:
                        HashSet<byte> ids = new HashSet<byte>();
                        // Existing IDs go into a set so the loop can test each candidate ID
                        // against it.
                        foreach (var d in DeviceManager.Instance.Devices)
                        {
                            ids.Add(d.ID);
                        }
                        byte i = 1;

                        while (ids.Contains(i))
                        {
                            ++i;
                        }

                        // Unlike the keyword loader, the whole highest definition is used, so
                        // minor and patch also come from it.
                        FirmwareVersion latest = softwareTypes.OrderBy(s => s).Max();
                        Device newDevice = AddDevice(i, latest, appTypeFilter);
                        
                        if (newDevice != null)
                        {
                            editor = ExtensionEnvironment.Instance.LoadAndShowExtension((ExtensionFactory.Instance as ExtensionFactory).ExtensionTypes.ElementAt<FormExtensionType>(1), newDevice) as CurveEditor2;

                            // Only accepted extensions reach here, so exactly one of the two
                            // imports runs.
                            if (ext.Equals(".cam"))
                            {
                                editor.ImportCam(argument);
                            }
                            else if (ext.Equals(".camproj"))
                            {
                                editor.ImportCamProject(argument);
                            }
                        }
                    }
                    if (editor == null)
                    {
                        return res;
                    }
                    res = true;
                    return res;
                }
                throw new NotImplementedException("The argument " + argument + " is not recognized by the CAM Editor");

            }
            #endregion

            /// <summary>
            /// One entry per accepted extension, .camproj first, each repeating its pattern on both
            /// sides of the bar.
            /// </summary>
            public IEnumerable<string> SupportedArgs
            {
                get
                {
                    yield return "*.camproj|*.camproj";
                    yield return "*.cam|*.cam";
                }
            }

            #region ICustomArgsLoader Members

            /// <summary>
            /// Null or empty gives false; otherwise the lowercased extension must be .cam or
            /// .camproj.
            /// </summary>
            public bool SupportsArgument(string argument)
            {
                if (string.IsNullOrEmpty(argument))
                {
                    return false;
                }
                else
                {
                    try
                    {
                        string ext = Path.GetExtension(argument).ToLower();
                        return ext.Equals(".camproj") || ext.Equals(".cam");
                    }
                    catch
                    {
                        // Any exception while reading the extension, such as from invalid path
                        // characters, gives false.
                        return false;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Shared by both loaders: creates a 500K baud device with the given ID and firmware, a
        /// firmware file name and the Config folder under the application folder, then registers
        /// it.
        /// </summary>
        private static Device AddDevice(byte id, FirmwareVersion firmwareVersion, ushort applicationTypeCode)
        {
            // Application type code is written onto the passed firmware version before the device
            // is created from it.
            firmwareVersion.ApplicationTypeCode = applicationTypeCode;
            // Product family 15 gives firmware_generic; any other uses the lowercased device type,
            // so a type printing as Drive gives firmware_drive.
            string fileName = "firmware_" + (ApplicationTypes.ProductFamily(applicationTypeCode) == 15 ? "generic" : firmwareVersion.DeviceType.ToString().ToLower());
            Device newDevice = Device.CreateDevice(enumBaudrate.Baud500K, 
                firmwareVersion, 
                id, 
                fileName, 
                Path.Combine(MainForm.ApplicationFolder, "Config"), false);
            // A null device is returned unregistered, and the caller's editor then stays null.
            if (newDevice != null)
            {
                DeviceManager.Instance.Add(newDevice);
            }

            return newDevice;
        }
    }
}
