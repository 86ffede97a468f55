using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    /// <summary>
    /// Time segment that searches for a detection pattern.
    /// </summary>
    public interface IPatternSearchSegment : ITimeSegment, ISegment, IEquatable<ISegment>
    {
    }
}
