using System.Runtime.CompilerServices;

// The tests reach the sampling (LogSampling), the runner and the unwrapper.
[assembly: InternalsVisibleTo("Toolbox.Tests")]
