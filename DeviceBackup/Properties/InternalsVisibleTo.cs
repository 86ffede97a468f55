using System.Runtime.CompilerServices;

// The tests go through the backup classes' internal members (take, save, read, restore).
[assembly: InternalsVisibleTo("Toolbox.Tests")]

// ExtensionSet1's backup pages (Home, BackupUI) work on this plug-in's backup model and its backup folder setting.
[assembly: InternalsVisibleTo("ExtensionSet1")]
