using System.Runtime.CompilerServices;

// The tests reach the table's file format (DcsIO) and the switch search (DcsTest).
[assembly: InternalsVisibleTo("Toolbox.Tests")]
