/*
 * Discovers and registers form extensions, then opens, tracks, closes and persists their windows.
 * The single instance is built on first use of Instance. It registers the built-in tool factories,
 * then scans the DLLs in the application folder for a factory type that follows a naming
 * convention. Each registered FormExtensionType maps to the factory that creates its forms; open
 * forms are counted and listed per extension type and device id, and a FormClosed handler undoes
 * both. Window layouts round-trip through ExtensionFormState XML, and LoadFormState maps a stored
 * type name back to a registered extension even across assembly versions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using Dorrevia.Toolbox.BroadcastSubTools;
using Dorrevia.Toolbox.DeviceEnvironment;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.WatchlistWindow;
using Dorrevia.Toolbox.BusinessLogic;

using WeifenLuo.WinFormsUI.Docking;

namespace Dorrevia.Toolbox
{
    /// <summary>
    /// Holds every extension registration and all open-window bookkeeping for the process; callers
    /// reach it only through Instance.
    /// </summary>
    public class ExtensionEnvironment
    {
        #region Singleton

        /// <summary>
        /// Keeps the instance in a static field of a nested class, so the runtime builds it lazily,
        /// once, on the first read of Instance rather than when ExtensionEnvironment itself is
        /// first touched.
        /// </summary>
        private class NestedSingleton
        {
            private NestedSingleton() { }

            internal static readonly ExtensionEnvironment instance = new ExtensionEnvironment();
        }

        /// <summary>
        /// Private so that Instance is the only way in; construction performs the whole extension
        /// scan, so the first read of Instance can be slow and can show message boxes.
        /// </summary>
        private ExtensionEnvironment()
        {
            LoadExtensions();
        }

        public static ExtensionEnvironment Instance
        {
            get
            {
                return NestedSingleton.instance;
            }
        }

        /// <summary>
        /// Registers the built-in tools first, then each plug-in library. Failures are contained
        /// per file: an unreadable folder yields no DLLs, a library without the expected factory
        /// type is ignored, and any other error while handling one file drops the rest of that file
        /// and moves on to the next.
        /// </summary>
        private void LoadExtensions()
        {
            // Ensures ApplicationFolder is set before it is used as the search directory below.
            if (string.IsNullOrEmpty(MainForm.ApplicationFolder))
                { MainForm.LoadApplicationFolder(""); }

            LoadIntegratedTools();

            string[] DllFiles;

            try
            {
                DllFiles = Directory.GetFiles(MainForm.ApplicationFolder, "*.dll");
            }
            catch
            {
                // Directory access failed, so the scan continues with the built-in tools only.
                DllFiles = new string[0] { };
            }

            foreach (string DllPath in DllFiles)
            {
                try
                {
                    string DllName = Path.GetFileName(DllPath);
                    // Strips the four-character ".dll" suffix, so "Foo.dll" looks for the type
                    // "Dorrevia.Toolbox.Foo.ExtensionFactory".
                    string ExtensionLibraryName = DllName.Remove(DllName.Length - 4, 4);



                    // Every DLL in the folder is loaded, including ones that hold no extension;
                    // only the type lookup below tells them apart.
                    Assembly extensionLibrary = Assembly.LoadFrom(DllPath);
                    try
                    {
                        // Passing true makes a missing type throw TypeLoadException, which the
                        // inner handler swallows so the library is quietly ignored.
                        Type factoryType = extensionLibrary.GetType("Dorrevia.Toolbox." + ExtensionLibraryName + ".ExtensionFactory", true);
                        factoryType.GetProperties();

                        // The factory must expose a public static Instance property returning an
                        // IExtensionFactory; if the property is missing or the value has another
                        // type, the resulting null reference throws and the outer handler skips
                        // the library.
                        IExtensionFactory factory = factoryType.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public).GetValue(null, null) as IExtensionFactory;

                        foreach (FormExtensionType extensionType in factory.ExtensionTypes)
                        {
                            // Extensions of class intern or test are never registered from plug-in
                            // libraries.
                            if (extensionType.ExtensionClass!= enumExtensionClass.intern && extensionType.ExtensionClass != enumExtensionClass.test)
                            {
                                // Only types deriving from ExtensionForm can be created as
                                // windows; any other type is reported to the user and skipped, and
                                // the remaining types of the same factory are still processed.
                                if (extensionType.RuntimeType.IsSubclassOf(typeof(ExtensionForm)))
                                {
                                    // Add throws if this FormExtensionType object is already
                                    // registered; the outer catch then skips the remaining types
                                    // of this library.
                                    m_extensions.Add(extensionType, factory);
                                    m_extensionsActivation.Add(extensionType, new Dictionary<uint, int>());

                                    // Groups plug-in extensions by class for
                                    // GetFormExtensionTypes; the built-in tools are not added to
                                    // these groups, so that method never returns them.
                                    if (!m_extensionClasses.ContainsKey(extensionType.ExtensionClass))
                                        { m_extensionClasses.Add(extensionType.ExtensionClass, new List<FormExtensionType>()); }

                                    m_extensionClasses[extensionType.ExtensionClass].Add(extensionType);
                                }
                                else
                                {
                                    MessageBox.Show(string.Format(EXTENSION_LOAD_ERROR_MESSAGE,
                                                                extensionType.Name,
                                                                extensionType.RuntimeType.Assembly.FullName));
                                }
                            }
                        }
                    }
                    catch (TypeLoadException)
                    { /* Never mind. The specified extension factory wasn't found, so move on :-) */ }
                }
                catch
                { /* Never mind. Could not load file, so just move on */ }
            }
        }

        /// <summary>
        /// Registers each built-in factory together with an empty per-device activation map. One
        /// factory can serve several extension types, as the encoder simulation factory does with
        /// two, which is why CustomArgumentsLoaders deduplicates factories.
        /// </summary>
        private void LoadIntegratedTools()
        {
            DeviceEnvironmentFactory deviceEnvironmentFactory = DeviceEnvironmentFactory.Instance;
            m_extensions.Add(deviceEnvironmentFactory.DeviceEnvironmentExtensionType, deviceEnvironmentFactory);
            m_extensionsActivation.Add(deviceEnvironmentFactory.DeviceEnvironmentExtensionType, new Dictionary<uint, int>());


            NMTBroadcastFactory NMTBroadcastFactory = NMTBroadcastFactory.Instance;
            m_extensions.Add(NMTBroadcastFactory.NMTBroadcastExtensionType, NMTBroadcastFactory);
            m_extensionsActivation.Add(NMTBroadcastFactory.NMTBroadcastExtensionType, new Dictionary<uint, int>());

            OutputWindowFactory outputWindowFactory = OutputWindowFactory.Instance;
            m_extensions.Add(outputWindowFactory.OutputWindowExtensionType, outputWindowFactory);
            m_extensionsActivation.Add(outputWindowFactory.OutputWindowExtensionType, new Dictionary<uint, int>());

            WatchlistFactory watchlistFactory = WatchlistFactory.Instance;
            m_extensions.Add(watchlistFactory.WatchlistExtensionType, watchlistFactory);
            m_extensionsActivation.Add(watchlistFactory.WatchlistExtensionType, new Dictionary<uint, int>());

            EncoderSimulationFactory encoderSimulationFactory = EncoderSimulationFactory.Instance;
            m_extensions.Add(encoderSimulationFactory.GuideValueManagementExtensionType, encoderSimulationFactory) ;
            m_extensionsActivation.Add(encoderSimulationFactory.GuideValueManagementExtensionType, new Dictionary<uint, int>());
            m_extensions.Add(encoderSimulationFactory.EncoderSimulationExtensionType, encoderSimulationFactory);
            m_extensionsActivation.Add(encoderSimulationFactory.EncoderSimulationExtensionType, new Dictionary<uint, int>());

            FirmwareUpdateBroadcastFactory firmwareUpdateBroadcastFactory = FirmwareUpdateBroadcastFactory.Instance;
            m_extensions.Add(firmwareUpdateBroadcastFactory.FirmwareDownloadBroadcastExtensionType, firmwareUpdateBroadcastFactory);
            m_extensionsActivation.Add(firmwareUpdateBroadcastFactory.FirmwareDownloadBroadcastExtensionType, new Dictionary<uint, int>());

            OperatingHoursBroadcastFactory operatingHoursBroadcastFactory = OperatingHoursBroadcastFactory.Instance;
            m_extensions.Add(operatingHoursBroadcastFactory.OperatingHoursBroadcastExtensionType, operatingHoursBroadcastFactory);
            m_extensionsActivation.Add(operatingHoursBroadcastFactory.OperatingHoursBroadcastExtensionType, new Dictionary<uint, int>());

            CurveDownloadBroadcastFactory curveDownloadBroadcastFactory = CurveDownloadBroadcastFactory.Instance;
            m_extensions.Add(curveDownloadBroadcastFactory.ISDCurveDownloadBroadcastExtensionType, curveDownloadBroadcastFactory);
            m_extensionsActivation.Add(curveDownloadBroadcastFactory.ISDCurveDownloadBroadcastExtensionType, new Dictionary<uint, int>());
        }

        #endregion

        private const string EXTENSION_LOAD_ERROR_MESSAGE = "The extension type {0} in assembly \"{1}\" is not implemented correctly.";

        /// <summary>
        /// Signature of the host callback that creates and displays a form; LoadAndShowExtension
        /// invokes it.
        /// </summary>
        internal delegate ExtensionForm LoadExtensionDelegate(FormExtensionType extensionType, Device device);
        /// <summary>
        /// Must be assigned by the host before LoadAndShowExtension is called, or that call throws
        /// NullReferenceException.
        /// </summary>
        internal LoadExtensionDelegate LoadExtensionDel;

        /// <summary>
        /// Taken by LoadExtensionForm, by the FormClosed handlers it attaches and by
        /// GetFormExtensionTypes around the dictionaries they use.
        /// </summary>
        private object m_syncLock = new object();

        /// <summary>
        /// Every registered extension type, built-in or plug-in, mapped to the factory that creates
        /// its forms; keys compare by reference, since FormExtensionType does not override Equals.
        /// </summary>
        private Dictionary<FormExtensionType, IExtensionFactory> m_extensions = new Dictionary<FormExtensionType, IExtensionFactory>();
        private Dictionary<enumExtensionClass, List<FormExtensionType>> m_extensionClasses = new Dictionary<enumExtensionClass, List<FormExtensionType>>();
        /// <summary>
        /// Count of currently open forms per extension type and device id; the outer entry is
        /// created at registration, the inner id entry on the first request for that device.
        /// </summary>
        private Dictionary<FormExtensionType, Dictionary<uint, int>> m_extensionsActivation = new Dictionary<FormExtensionType, Dictionary<uint, int>>();
        /// <summary>
        /// The open forms themselves, per extension type and device id, in opening order; entries
        /// are created lazily when the first form of a type opens for a device.
        /// </summary>
        private Dictionary<FormExtensionType, Dictionary<uint, List<ExtensionForm>>> m_openInstances = new Dictionary<FormExtensionType, Dictionary<uint, List<ExtensionForm>>>();

        public IEnumerable<FormExtensionType> Extensions
        {
            get { return m_extensions.Keys; }
        }

        public IEnumerable<enumExtensionClass> LoadedExtensionClasses
        {
            get { return m_extensionClasses.Keys; }
        }

        /// <summary>
        /// Factories are deduplicated with Distinct because one factory can be registered for
        /// several extension types; without it, that factory's loaders would be yielded more than
        /// once. Enumeration is lazy and reflects the registrations at the time of iteration.
        /// </summary>
        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            get
            {
                foreach (IExtensionFactory factory in m_extensions.Values.Distinct())
                {
                    foreach (ICustomArgsLoader argsLoader in factory.CustomArgumentsLoaders)
                        { yield return argsLoader; }
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, or an empty array when no plug-in of
        /// that class was loaded.
        /// </summary>
        public IEnumerable<FormExtensionType> GetFormExtensionTypes(enumExtensionClass extensionClass)
        {
            lock (m_syncLock)
            {
                if (m_extensionClasses.ContainsKey(extensionClass))
                    { return m_extensionClasses[extensionClass]; }
            }

            return new FormExtensionType[0] { };
        }

        /// <summary>
        /// Creates a new form while the number of open forms for this type and device is below
        /// MaximumConcurrentInstances; otherwise returns the oldest one still open. For example,
        /// with a maximum of 1, the first call for device id 5 sees count 0, creates a form and
        /// raises the count to 1; a second call sees 1, which is not below 1, and gets that same
        /// form back. An unregistered type gives null.
        /// </summary>
        public ExtensionForm LoadExtensionForm(FormExtensionType extensionType, Device device)
        {
            ExtensionForm form;
            // A null device uses id 0, so all device-less forms of one type share a single slot
            // and a single limit.
            uint id = device == null ? 0 : device.ToolboxId;
            lock (m_syncLock)
            {
                if (!m_extensions.ContainsKey(extensionType))
                    { return null; }

                IExtensionFactory factory = m_extensions[extensionType];

                if (!m_extensionsActivation[extensionType].ContainsKey(id))
                    { m_extensionsActivation[extensionType].Add(id, 0); }

                // MaximumConcurrentInstances is at least 1, so the else branch is reached only
                // after forms were opened for this id, and their list exists. A null form from the
                // factory leaves the count unchanged and is returned as null.
                if (m_extensionsActivation[extensionType][id] < extensionType.MaximumConcurrentInstances)
                {
                    form = factory.CreateInstance(extensionType, device);

                    if (form != null)
                    {
                        // Undoes both the count and the list entry when the window closes, so a
                        // later request can create a new form again; form and id are captured by
                        // the closure.
                        form.FormClosed += (cSender, cE) =>
                            {
                                lock (m_syncLock)
                                {
                                    m_extensionsActivation[extensionType][id] = m_extensionsActivation[extensionType][id] - 1;
                                    m_openInstances[extensionType][id].Remove(form);
                                }
                            };
                        m_extensionsActivation[extensionType][id] = m_extensionsActivation[extensionType][id] + 1;

                        if (!m_openInstances.ContainsKey(extensionType))
                            { m_openInstances.Add(extensionType, new Dictionary<uint, List<ExtensionForm>>()); }

                        if (!m_openInstances[extensionType].ContainsKey(id))
                            { m_openInstances[extensionType].Add(id, new List<ExtensionForm>()); }

                        m_openInstances[extensionType][id].Add(form);

                        // Non-dockable extensions are limited to floating windows.
                        if (!extensionType.DockableWindow)
                            { form.DockAreas = DockAreas.Float; }
                    }

                    return form;
                }
                else
                {
                    // The limit is reached, so the first form still open for this type and device
                    // is reused instead of creating another.
                    return m_openInstances[extensionType][id][0];
                }
            }
        }

        /// <summary>
        /// uint.MaxValue acts as a wildcard meaning every device.
        /// </summary>
        internal void CloseAllExtensions()
        {
            CloseAllExtensions(uint.MaxValue);
        }

        /// <summary>
        /// Closes the forms of the given device id, or every form when internalId is uint.MaxValue;
        /// the wildcard also closes forms without a device, while a specific id does not. Device
        /// environment, watchlist and output windows are left open in both cases.
        /// </summary>
        public void CloseAllExtensions(uint internalId)
        {
            // First make a list of all the ones to close in order not
            // to alter the collection being iterated if any Close events
            // result in unloads...

            List<ExtensionForm> OpenInstances = new List<ExtensionForm>();
            foreach (var KV in m_openInstances)
            {
                // Don't close device environment windows...
                if (KV.Key.RuntimeType == typeof(DeviceEnvironment.DeviceEnvironment)
                    || KV.Key.RuntimeType == typeof(Watchlist)
                    || KV.Key.RuntimeType == typeof(OutputWindow.OutputWindow))
                    { continue; }

                foreach (var extGroup in KV.Value)
                {
                    foreach (ExtensionForm ext in extGroup.Value)
                    {
                        // Example: internalId 7 selects only forms whose Device.ToolboxId is 7;
                        // uint.MaxValue selects every form regardless of its device.
                        if ((internalId < uint.MaxValue && ext.Device != null && ext.Device.ToolboxId == internalId) || (internalId == uint.MaxValue))
                            { OpenInstances.Add(ext); }
                    }
                }
            }

            foreach (ExtensionForm FormToClose in OpenInstances)
            {
                FormToClose.Close();
            }
        }

        /// <summary>
        /// Uses the same selection as CloseAllExtensions(uint) but returns the forms instead of
        /// closing them; the result is a new list that callers may change freely.
        /// </summary>
        public List<ExtensionForm> GetOpenExtensions(uint internalId)
        {
            // Make a list of all extensions for a given device...

            List<ExtensionForm> OpenInstances = new List<ExtensionForm>();
            foreach (var KV in m_openInstances)
            {
                // Don't list device environment windows...
                if (KV.Key.RuntimeType == typeof(DeviceEnvironment.DeviceEnvironment)
                    || KV.Key.RuntimeType == typeof(Watchlist)
                    || KV.Key.RuntimeType == typeof(OutputWindow.OutputWindow))
                { continue; }

                foreach (var extGroup in KV.Value)
                {
                    foreach (ExtensionForm ext in extGroup.Value)
                    {
                        if ((internalId < uint.MaxValue && ext.Device != null && ext.Device.ToolboxId == internalId) || (internalId == uint.MaxValue))
                            { OpenInstances.Add(ext); }
                    }
                }
            }

            return OpenInstances;
        }

        /// <summary>
        /// Closes forms of the given device whose concrete class appears in extensionRuntimeTypes;
        /// matching uses the exact GetType result, so subclasses of a listed type are not matched.
        /// Only device environment windows are exempt here, so watchlist and output windows can be
        /// closed, and forms without a device are never selected.
        /// </summary>
        public void CloseAllExtensions(uint internalId, ICollection<Type> extensionRuntimeTypes)
        {
            // First make a list of all the ones to close in order not
            // to alter the collection being iterated if any Close events
            // result in unloads...

            List<ExtensionForm> OpenInstances = new List<ExtensionForm>();
            foreach (var KV in m_openInstances)
            {
                // Don't close device environment windows...
                if (KV.Key.RuntimeType == typeof(DeviceEnvironment.DeviceEnvironment))
                    { continue; }

                foreach (var extGroup in KV.Value)
                {
                    foreach (ExtensionForm ext in extGroup.Value)
                    {
                        if (internalId < uint.MaxValue && ext.Device != null)
                        {
                            if (ext.Device.ToolboxId == internalId
                                || internalId == uint.MaxValue)
                            {
                                if (extensionRuntimeTypes.Contains(ext.GetType()))
                                { OpenInstances.Add(ext); }
                            }
                        }
                    }
                }
            }

            foreach (ExtensionForm FormToClose in OpenInstances)
            {
                FormToClose.Close();
            }
        }

        /// <summary>
        /// Snapshot of one extension window for saving and restoring a layout: geometry, dock
        /// state, the extension type name, and the extension's own state object with its type name.
        /// </summary>
        internal class ExtensionFormState
        {
            public Size ClientSize { get; set; }
            public DockState DockState { get; set; }
            public Point Location { get; set; }
            public string InternalStateType { get; set; }
            public string FormExtensionType { get; set; }
            public ExtensionForm.InternalExtensionState InternalState { get; set; }

            /// <summary>
            /// Builds one ExtensionState element with the children Size and Location as
            /// semicolon-joined pairs, DockState as the enum name, InternalState with the state
            /// type in its RuntimeType attribute and the extension's own XML as content, and
            /// ExtensionType. Example: a client size of 300 by 200 becomes
            /// &lt;Size&gt;300;200&lt;/Size&gt;.
            /// </summary>
            public string Dump()
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement root = xmlDoc.CreateElement("ExtensionState");

                XmlElement size = xmlDoc.CreateElement("Size");
                size.AppendChild(xmlDoc.CreateTextNode(ClientSize.Width.ToString() + ";" + ClientSize.Height.ToString()));
                root.AppendChild(size);
                
                XmlElement dockState = xmlDoc.CreateElement("DockState");
                dockState.AppendChild(xmlDoc.CreateTextNode(DockState.ToString()));
                root.AppendChild(dockState);

                XmlElement location = xmlDoc.CreateElement("Location");
                location.AppendChild(xmlDoc.CreateTextNode(Location.X.ToString() + ";" + Location.Y.ToString()));
                root.AppendChild(location);

                
                XmlElement internalState = xmlDoc.CreateElement("InternalState");
                internalState.SetAttribute("RuntimeType", InternalStateType);
                // InnerXml parses the returned string, so DumpState must return well-formed XML
                // content, and InternalState must be set before Dump is called.
                internalState.InnerXml = InternalState.DumpState();
                root.AppendChild(internalState);

                XmlElement extensionType = xmlDoc.CreateElement("ExtensionType");
                // Assigned as InnerXml, so the stored type name is parsed as markup rather than
                // escaped as text.
                extensionType.InnerXml = this.FormExtensionType;
                root.AppendChild(extensionType);

                xmlDoc.AppendChild(root);

                return xmlDoc.InnerXml;
            }

            /// <summary>
            /// Reverses Dump. The dump node must hold ExtensionState as a direct child, for example
            /// the XmlDocument itself. Only a null node gives null; a missing element or a
            /// malformed number throws.
            /// </summary>
            public static ExtensionFormState Parse(XmlNode dump)
            {
                if (dump == null)
                    { return null; }

                ExtensionFormState state = new ExtensionFormState();

                XmlElement internalStateNode = dump["ExtensionState"]["InternalState"];
                string internalStateTypeString = internalStateNode.GetAttribute("RuntimeType");
                state.InternalStateType = internalStateTypeString;

                Type internalStateType = null;

                try
                {
                    // Resolves the assembly-qualified name first, also across assembly versions.
                    // Otherwise keeps only the full type name before the first comma, dropping the
                    // assembly part, so Type.GetType finds the type only in the calling assembly or
                    // mscorlib. A name without a comma makes Substring throw, which is logged and
                    // rethrown.
                    internalStateType = Type.GetType(internalStateTypeString, false) ?? GetTypeFromAnyAssemblyVersion(internalStateTypeString);
                    if (internalStateType == null)
                    {
                        internalStateTypeString = internalStateTypeString.Substring(0, internalStateTypeString.IndexOf(','));
                        internalStateType = Type.GetType(internalStateTypeString, true);
                    }
                }
                catch (System.IO.FileLoadException)
                {
                    internalStateType = null;
                }
                catch (System.IO.FileNotFoundException)
                {
                    internalStateType = null;
                }
                catch (Exception ex)
                {
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Could not load extension type {0}. Error message: {1}", internalStateTypeString.ToString(), ex.Message);
                    throw;
                }


                // The state type needs a public parameterless constructor; the new object then
                // reads back the XML it produced in DumpState.
                ExtensionForm.InternalExtensionState internalState = Activator.CreateInstance(internalStateType) as ExtensionForm.InternalExtensionState;
                internalState.Parse(internalStateNode.InnerXml);
                state.InternalState = internalState;

                // RemoveEmptyEntries turns 300;200 into two parts; a value with fewer parts throws
                // IndexOutOfRangeException.
                string[] s = dump["ExtensionState"]["Size"].InnerText.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                state.ClientSize = new Size(int.Parse(s[0]), int.Parse(s[1]));

                string d = dump["ExtensionState"]["DockState"].InnerText;
                state.DockState = (DockState)Enum.Parse(typeof(DockState), d);

                string[] l = dump["ExtensionState"]["Location"].InnerText.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                state.Location = new Point(int.Parse(l[0]), int.Parse(l[1]));

                string type = dump["ExtensionState"]["ExtensionType"].InnerText;
                state.FormExtensionType = type;

                return state;
            }
        }

        /// <summary>
        /// Snapshots every open form belonging to the device, which must not be null; order follows
        /// dictionary enumeration across types, then opening order within a type.
        /// </summary>
        internal List<ExtensionFormState> CaptureState(Device device)
        {
            List<ExtensionFormState> states = new List<ExtensionFormState>();

            foreach (var KV in m_openInstances)
            {
                if (KV.Value.ContainsKey(device.ToolboxId))
                {
                    foreach (ExtensionForm ext in KV.Value[device.ToolboxId])
                    {
                        states.Add(CaptureState(ext));
                    }
                }
            }

            return states;
        }

        /// <summary>
        /// Copies the window geometry and dock state and asks the form for its type names and its
        /// own internal state.
        /// </summary>
        internal ExtensionFormState CaptureState(ExtensionForm form)
        {
            return new ExtensionFormState()
            {
                ClientSize = form.ClientSize,
                DockState = form.DockState,
                Location = form.Location,
                InternalStateType = form.InternalStateType(),
                FormExtensionType = form.FormExtensionType(),
                InternalState = form.CaptureInternalState()
            };
        }

        /// <summary>
        /// Finds the registered extension type named in the state, opens a form for it through
        /// LoadExtensionForm and applies the saved internal state. When no registered type matches,
        /// it logs an error, sets extensionType to null and returns null.
        /// </summary>
        internal ExtensionForm LoadFormState(ExtensionFormState state, Device device, out FormExtensionType extensionType)
        {
            FormExtensionType formExtensionType = null;

            Type type = null;

            foreach (FormExtensionType ext in m_extensions.Keys)
            {
                // Compares only the full type name before the first comma of the stored
                // assembly-qualified name, so a changed assembly version still matches; if several
                // registered types share that name, the last one wins. A stored name without a
                // comma makes Substring throw.
                if (ext.RuntimeType.FullName.Equals(state.FormExtensionType.Substring(0, state.FormExtensionType.IndexOf(','))))
                {
                    formExtensionType = ext;
                    type = ext.RuntimeType;
                }
            }

            if (formExtensionType == null || type == null)
            {
                // Try explicitly loading by assembly name...
                // Throws exceptions if it all goes wrong...
                try
                {
                    // With throwOnError true, a missing or unloadable assembly surfaces as
                    // FileLoadException or FileNotFoundException and becomes null; other errors
                    // propagate.
                    type = Type.GetType(state.FormExtensionType, true);
                }
                catch (System.IO.FileLoadException)
                {
                    type = null;
                }
                catch (System.IO.FileNotFoundException)
                {
                    type = null;
                }

                // The above may fail if assemblies differ in version from what we deem 'current',
                // although they are the same application extension...
                // There's a workaround for this...
                if (type == null)
                {
                    try
                    {
                        // Retries with assembly resolution by simple name, ignoring the version
                        // recorded in the stored name.
                        type = GetTypeFromAnyAssemblyVersion(state.FormExtensionType);
                    }
                    catch (Exception ex)
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Could not load extension type {0}. Error message: {1}", state.FormExtensionType.ToString(), ex.Message);
                        throw;
                    }
                }

                if (type != null)
                {
                    foreach (FormExtensionType ext in m_extensions.Keys)
                    {
                        // Registered types are matched by GUID, so the resolved type need not be
                        // the same Type object that was registered.
                        if (ext.RuntimeType.GUID.Equals(type.GUID))
                            { formExtensionType = ext; }
                    }
                }
            }

            if (formExtensionType == null)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Form extension type unknown: {0}", state.FormExtensionType);
                extensionType = null;
                return null;
            }

            // If the instance limit is already reached, this returns an existing open form, and
            // the saved state is then applied to that form.
            ExtensionForm form = LoadExtensionForm(formExtensionType, device);

            form.LoadInternalState(state.InternalState);

            extensionType = formExtensionType;

            return form;
        }


        // The following enabled you to load types that are in the expected DLL, but point at a wrong version.
        [ThreadStatic]
        private static bool _isGetTypeRunningOnThisThread;

        /// <summary>
        /// Resolves a type name while an AssemblyResolve handler is attached that retries a failing
        /// assembly reference by its simple name. The thread-static flag limits the handler to
        /// lookups made on this thread during this call, because the event is shared by the whole
        /// AppDomain. Returns null if the type still cannot be found, since Type.GetType is called
        /// without throwOnError.
        /// </summary>
        public static Type GetTypeFromAnyAssemblyVersion(string typeName)
        {
            ResolveEventHandler handler = OnAssemblyResolve;
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += handler;
                _isGetTypeRunningOnThisThread = true;
                return Type.GetType(typeName);
            }
            finally
            {
                // The finally block resets the flag and detaches the handler even when
                // Type.GetType throws, so later resolution failures elsewhere are not redirected.
                _isGetTypeRunningOnThisThread = false;
                AppDomain.CurrentDomain.AssemblyResolve -= handler;
            }
        }
        /// <summary>
        /// Returning null tells the runtime that this handler could not supply the assembly.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly MatchingType = null;

            if (_isGetTypeRunningOnThisThread)
            {
                AssemblyName assemblyName = new AssemblyName(args.Name);
                if (assemblyName.Name != args.Name)
                {
                    MatchingType = ((AppDomain)sender).Load(assemblyName.Name);
                }
            }

            return MatchingType;
        }

        public ExtensionForm LoadAndShowExtension(FormExtensionType extensionType, Device device)
        {
            // Leaves creation and display to the host callback stored in LoadExtensionDel.
            return LoadExtensionDel.Invoke(extensionType, device);
        }

        /// <summary>
        /// Opens the options dialog modally on its default-values page and returns when the user
        /// closes it.
        /// </summary>
        public void ShowDefaultValues()
        {
            OptionsForm optionsForm = new OptionsForm();
            optionsForm.GoToDefaultValues();
            optionsForm.ShowDialog();
        }
    }
}
