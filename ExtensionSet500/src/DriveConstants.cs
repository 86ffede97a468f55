using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    // Contains constants for drive that need to be used by the extension.
    internal static class DriveConstants
    {
        // The CAN multiplexer for "Halt option code"
        public static readonly ODMultiplexer haltOptionCodeMux = new ODMultiplexer(0x605D);

        // The CAN multiplexer for "Target position"
        public static readonly ODMultiplexer targetPosMux = new ODMultiplexer(0x607A);

        // The CAN multiplexer for "Position Actval value"
        public static readonly ODMultiplexer positionActValMux = new ODMultiplexer(0x6064);

        // The CAN multiplexer for object "Position limit maximum"
        public static readonly ODMultiplexer maxPositionLimitMux = new ODMultiplexer(0x607D, 2);

        // The CAN multiplexer for object "Position limit minimum"
        public static readonly ODMultiplexer minPositionLimitMux = new ODMultiplexer(0x607D, 1);

        // The can multiplexer for object "Profile veloctiy"
        public static readonly ODMultiplexer profileVelMux = new ODMultiplexer(0x6081);

        // The can multiplexer for object "Target veloctiy"
        public static readonly ODMultiplexer targetVelocityMux = new ODMultiplexer(0x60FF);

        // The can multiplexer for object "Maximum profile veloctiy"
        public static readonly ODMultiplexer maxProfileVelocityMux = new ODMultiplexer(0x607F);

        // The can multiplexer for object "Velocity actual value"
        public static readonly ODMultiplexer velocityActValMux = new ODMultiplexer(0x606C);

        // The can multiplexer for object "Profile acceleration"
        public static readonly ODMultiplexer profileAccMux = new ODMultiplexer(0x6083);

        // The can multiplexer for object "Profile deceleration"
        public static readonly ODMultiplexer profileDecMux = new ODMultiplexer(0x6084);

        // The can multiplexer for object "Maximum Acceleration"
        public static readonly ODMultiplexer maxAccelerationMux = new ODMultiplexer(0x60C5);

        // The can multiplexer for object "Quick stop deceleration"
        public static readonly ODMultiplexer qsDecMux = new ODMultiplexer(0x6085);

        // The can multiplexer for object "Target torque"
        public static readonly ODMultiplexer targetTorqueMux = new ODMultiplexer(0x6071);

        // The can multiplexer for object "Max torque"
        public static readonly ODMultiplexer maxTorqueMux = new ODMultiplexer(0x6072);

        // The can multiplexer for object "Motor rated torque"
        public static readonly ODMultiplexer motorRatedTorqueMux = new ODMultiplexer(0x6076);

        // The can multiplexer for object "Torque actual value"
        public static readonly ODMultiplexer torqueActValueMux = new ODMultiplexer(0x6077);
    }
}
