using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    /// <summary>
    /// Time segment that detects a rectangle mark.
    /// </summary>
    public interface IRectangleMarkSegment : ITimeSegment, ISegment, IEquatable<ISegment>
    {
    }
}
