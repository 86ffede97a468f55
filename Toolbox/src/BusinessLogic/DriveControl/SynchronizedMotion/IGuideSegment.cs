using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    /// <summary>
    /// Segment whose extent is measured in guide position; event segments are time segments.
    /// </summary>
    public interface IGuideSegment : ISegment, IEquatable<ISegment>
    {
    }
}
