using System.Runtime.CompilerServices;

// The tests drive the tools through their internal members.
[assembly: InternalsVisibleTo("Toolbox.Tests")]
