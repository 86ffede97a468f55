/*
 * Exposes the drive's modes of operation through a public static facade. Each member forwards
 * straight to DriveMode.DriveModesInternal and holds no state of its own, so callers get whatever
 * instances, lookup and failure behaviour that class has.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    public static class DriveModes
    {

        /// <summary>
        /// Looks up a mode by its identifier; the result, including what happens for an
        /// unrecognised modeId, comes entirely from DriveModesInternal.GetMode.
        /// </summary>
        public static IDriveMode GetMode(enumModesOfOperation modeId)
        {
            return DriveMode.DriveModesInternal.GetMode(modeId);
        }

        /// <summary>
        /// Returns the iSD curve mode
        /// </summary>
        public static IDriveMode IsdCurveMode
        {
            get { return DriveMode.DriveModesInternal.IsdCurveMode; }
        }

        /// <summary>
        /// Returns the profile position mode
        /// </summary>
        public static IDriveMode ProfilePositionMode
        {
            get { return DriveMode.DriveModesInternal.ProfilePositionMode; }
        }

        /// <summary>
        /// Returns the homing mode
        /// </summary>
        public static IDriveMode HomingMode
        {
            get { return DriveMode.DriveModesInternal.HomingMode; }
        }

        /// <summary>
        /// Returns the profile velocity mode
        /// </summary>
        public static IDriveMode ProfileVelocityMode
        {
            get { return DriveMode.DriveModesInternal.ProfileVelocityMode; }
        }

        /// <summary>
        /// The public name differs in casing from the internal UToFMode member it forwards to, so
        /// renaming either side means updating this mapping.
        /// </summary>
        public static IDriveMode UtoFMode
        {
            get { return DriveMode.DriveModesInternal.UToFMode; }
        }

        /// <summary>
        /// Returns the torque profile mode
        /// </summary>
        public static IDriveMode TorqueProfileMode
        {
            get { return DriveMode.DriveModesInternal.TorqueProfileMode; }
        }

        /// <summary>
        /// Mode for measuring the inertia
        /// </summary>
        public static IDriveMode IsdInertiaMeasurement
        {
            get { return DriveMode.DriveModesInternal.IsdInertiaMeasurement; }
        }

        /// <summary>
        /// From here down, several public names differ from the internal members they read, such as
        /// EncoderOffset, CamMode and GearMode, so search by the internal name when tracing a mode.
        /// </summary>
        public static IDriveMode EncoderOffsetMode
        {
            get { return DriveMode.DriveModesInternal.EncoderOffset; }
        }

        public static IDriveMode ResolverAmplCalibMode
        {
            get { return DriveMode.DriveModesInternal.IsdResolverAmplitudeCalibrationMode; }
        }

        public static IDriveMode IsdCamMode
        {
            get { return DriveMode.DriveModesInternal.CamMode; }
        }

        public static IDriveMode IsdGearMode
        {
            get { return DriveMode.DriveModesInternal.GearMode; }
        }

        public static IDriveMode FrequencyResponseMode
        {
            get { return DriveMode.DriveModesInternal.FrequencyResponseMode; }
        }
        /// <summary>
        /// Like every property here, this reads the internal value again on each access rather than
        /// caching it locally.
        /// </summary>
        public static IDriveMode AmaMode
        {
            get { return DriveMode.DriveModesInternal.AmaMode; }
        }
    }
}
