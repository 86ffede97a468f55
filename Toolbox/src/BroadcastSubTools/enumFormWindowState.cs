namespace Dorrevia.Toolbox.BroadcastSubTools
{
    /// <summary>
    /// The window state of a broadcast tool; the broadcast factories use its value as the number
    /// of windows a tool may have open, one for Normal.
    /// </summary>
    internal enum enumFormWindowState
    {
        Normal = 1,
    }
}
