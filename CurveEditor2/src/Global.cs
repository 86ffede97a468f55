namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Limits and constants shared by the editor.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Highest guide value velocity (rpm) the display accepts; new curves start at it.
        /// </summary>
        public const float MaxEncoderSpeedRpm = 60f;

        /// <summary>
        /// Lowest segment ID handed out to new segments.
        /// </summary>
        public const ushort MinSegmentID = 1;

        /// <summary>
        /// Smallest span between the UDU limits (Gmax - Gmin, Mmax - Mmin).
        /// </summary>
        public const int MinUDUWidth = 5;

        /// <summary>
        /// Separator of the project tree's paths (the TreeView default); element names may not
        /// hold it.
        /// </summary>
        public const string TreeViewPathSeparator = "\\";
    }
}
