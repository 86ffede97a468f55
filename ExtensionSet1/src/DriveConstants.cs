/*
 * Gathers shared ODMultiplexer addresses for drive position, velocity, acceleration and torque
 * objects, each given by an index. The two position limits also give a subindex. The fields are
 * static readonly, so each instance is built once when the class is first used and every caller
 * sees the same object.
 */
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    static class DriveConstants
    {
        /// <summary>
        /// Only the index is passed here, so any subindex comes from ODMultiplexer's one-argument
        /// constructor.
        /// </summary>
        public static readonly ODMultiplexer haltOptionCodeMux = new ODMultiplexer(/*index*/0x605D);
        public static readonly ODMultiplexer targetPosMux = new ODMultiplexer(/*index*/0x607A);
        public static readonly ODMultiplexer positionActValMux = new ODMultiplexer(/*index*/0x6064);
        /// <summary>
        /// The maximum and minimum limits share index 0x607D and differ only by subindex: 0x02 for
        /// the maximum, 0x01 for the minimum.
        /// </summary>
        public static readonly ODMultiplexer maxPositionLimitMux = new ODMultiplexer(
                                                                           /*index*/0x607D, /*sub*/0x02);
        public static readonly ODMultiplexer minPositionLimitMux = new ODMultiplexer(
                                                                           /*index*/0x607D, /*sub*/0x01);
        public static readonly ODMultiplexer profileVelMux = new ODMultiplexer(/*index*/0x6081);
        public static readonly ODMultiplexer targetVelocityMux = new ODMultiplexer(/*index*/0x60FF);
        public static readonly ODMultiplexer maxProfileVelocityMux = new ODMultiplexer(/*index*/0x607F);
        public static readonly ODMultiplexer velocityActValMux = new ODMultiplexer(/*index*/0x606C);
        public static readonly ODMultiplexer profileAccMux = new ODMultiplexer(/*index*/0x6083);
        public static readonly ODMultiplexer profileDecMux = new ODMultiplexer(/*index*/0x6084);
        public static readonly ODMultiplexer maxAccelerationMux = new ODMultiplexer(/*index*/0x60C5);
        public static readonly ODMultiplexer qsDecMux = new ODMultiplexer(/*index*/0x6085);
        public static readonly ODMultiplexer targetTorqueMux = new ODMultiplexer(/*index*/0x6071);
        public static readonly ODMultiplexer maxTorqueMux = new ODMultiplexer(/*index*/0x6072);
        public static readonly ODMultiplexer motorRatedTorqueMux = new ODMultiplexer(/*index*/0x6076);
        public static readonly ODMultiplexer torqueActValueMux = new ODMultiplexer(/*index*/0x6077);
    }
}
