/*
 * Declares a guide segment that carries its velocity and acceleration at both its start and its
 * end.
 */
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IAngleSegment : IGuideSegment, ISegment, IEquatable<ISegment>
    {

        double StartVelocity { get; set; }
        double EndVelocity { get; set; }

        double StartAcceleration { get; set; }
        double EndAcceleration { get; set; }
    }
}
