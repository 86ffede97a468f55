/*
 * Declares a guide segment described by a partition and an end rotor angle.
 */
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IReturnSegment : IGuideSegment, ISegment, IEquatable<ISegment>
    {
        ushort Partition { get; set; }
        double EndRotorAngle { get; set; }
    }
}
