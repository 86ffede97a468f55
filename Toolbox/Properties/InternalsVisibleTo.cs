using System.Runtime.CompilerServices;

// Dorrevia.Common is built once, into the Toolbox; the plug-ins that call its internal members
// (the configuration parameter engine) and the tests see them through these.
[assembly: InternalsVisibleTo("DeviceBackup")]
[assembly: InternalsVisibleTo("ExtensionSet1")]
[assembly: InternalsVisibleTo("Toolbox.Tests")]
