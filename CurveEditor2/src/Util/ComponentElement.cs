namespace Dorrevia.Toolbox.Util.Contract
{
    /// <summary>
    /// Base of the objects the editor shows as components in its tree and property grid.
    /// </summary>
    public abstract class ComponentElement
    {
    }
}
