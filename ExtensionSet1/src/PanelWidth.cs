/*
 * Two integer-backed panel width options, castable to their numeric values.
 */
namespace Dorrevia.Toolbox.ExtensionSet1
{
    public enum PanelWidth : int
    {
        NARROW = 42,
        WIDE = 200
    }
}
