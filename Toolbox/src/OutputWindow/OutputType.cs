namespace Dorrevia.Toolbox.OutputWindow
{
    /// <summary>
    /// The kind of a message written to the Output window; the window shows an icon for
    /// Information, Warning and Error and filters on them.
    /// </summary>
    public enum OutputType
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        Debug = 3,
    }
}
