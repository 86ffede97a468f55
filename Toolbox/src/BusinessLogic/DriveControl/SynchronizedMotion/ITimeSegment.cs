/*
 * Declares a segment measured by an integer duration rather than by a guide angle.
 */
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface ITimeSegment : ISegment, IEquatable<ISegment>
    {
        // Length in us
        int Duration { get; set; }
    }
}
