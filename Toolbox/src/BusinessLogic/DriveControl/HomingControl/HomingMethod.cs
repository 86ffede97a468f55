/*
 * Keeps a catalogue of drive homing methods as static prototype objects, each carrying an id, a
 * display name and the product families it supports. Callers get a device-specific object through
 * GetHomingMethod (by id) or AllHomingMethods (every listed method for a device). Both paths go
 * through CreateForDevice. It clones the prototype once per device, caches the clone in the
 * prototype's dictionary under a lock, and calls Initialize with that device's homing
 * configuration so the subclass can fill its parameter list. Each HomingParameter reads and writes
 * the configuration through delegates, and converts between raw drive units and display units
 * through the device's factor group.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl
{
    public abstract class HomingMethod
    {
        #region Private member variables

        /// <summary>
        /// Id sent to and compared with the drive; GetHomingMethod also switches on it and
        /// IsAvailableOnDrive500 compares it with the value read from the drive.
        /// </summary>
        sbyte m_homingMethodId;
        /// <summary>
        /// Stays empty on prototypes; each per-device clone gets its own new list, which its
        /// Initialize override fills.
        /// </summary>
        private List<IHomingParameter> m_parameters;

        /// <summary>
        /// Every subclass constructor passes true, so only the static catalogue objects are
        /// prototypes; clones have it set to false and cannot create further instances.
        /// </summary>
        private bool m_isPrototype;

        /// <summary>
        /// Cache of per-device clones, keyed by device; it exists only on prototypes and is set to
        /// null on clones.
        /// </summary>
        Dictionary<DriveDevice, HomingMethod> m_deviceInstances;

        #endregion Private member variables

        /// <summary>
        /// Runs once on each fresh clone, inside CreateForDevice, with the device's
        /// HomingConfiguration; overrides add parameters whose delegates are bound to that
        /// configuration object.
        /// </summary>
        protected abstract void Initialize(HomingConfiguration config);

        /// <summary>
        /// Overrides mostly combine IsSupportedOnDrive with a live read through
        /// IsAvailableOnDrive500; the unknown method always reports true.
        /// </summary>
        public abstract bool IsAvailableOnDrive(DriveDevice drive);

        #region Public properties

        public sbyte HomingMethodId { get { return m_homingMethodId; } }

        /// <summary>
        /// Human-readable string with a name of the homing method.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// List of compatible ApplicationTypeCodes
        /// </summary>
        public IEnumerable<ushort> SupportedDriveProductFamilies { get; private set; }

        /// <summary>
        /// Parameters holding settings for the homing method.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<IHomingParameter> Parameters => m_parameters.AsReadOnly();

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Guards m_deviceInstances on the prototype so concurrent CreateForDevice calls for the
        /// same device produce a single clone; clones have it set to null.
        /// </summary>
        private object m_syncLock = new object();

        /// <summary>
        /// Because this constructor is private, only the classes nested inside HomingMethod can
        /// derive from it. The Select projection keeps callers from casting the property back to
        /// the caller's array, but it still enumerates that array lazily.
        /// </summary>
        private HomingMethod(sbyte homingMethodId, String name, IEnumerable<ushort> supportedDriveProductFamilies, bool isPrototype)
        {
            m_homingMethodId = homingMethodId;
            Name = name;
            SupportedDriveProductFamilies = supportedDriveProductFamilies.Select(productFamily => productFamily);
            m_parameters = new List<IHomingParameter>();
            m_isPrototype = isPrototype;
            m_deviceInstances = new Dictionary<DriveDevice, HomingMethod>();
        }

        #endregion Public methods

        /// <summary>
        /// Check if the homing method is compatible with a drive device.
        /// </summary>
        /// <param name="drive">Drive object to be checke for compatibility.</param>
        /// <returns>True if homing method is compatible</returns>
        public bool IsSupportedOnDrive(DriveDevice drive)
        {
            // Looks up the drive's product family in the supported list; for example, a family of
            // 5 matches the { 3, 5, 8 } list used by most methods here, while a family of 2 does
            // not.
            return SupportedDriveProductFamilies.Contains((ushort)ApplicationTypes.ProductFamily(drive));
        }

        /// <summary>
        /// Returns the cached clone for this device, or builds, initializes and caches a new one;
        /// on an unknown device the clone's parameters end up bound to that device's configuration
        /// and factor group.
        /// </summary>
        internal HomingMethod CreateForDevice(DriveDevice device)
        {
            // A clone has no lock or cache of its own, so it must not act as a factory.
            if (!m_isPrototype)
            {
                throw new NotSupportedException("Only a prototype of a homing method can be instantiated for a new device.");
            }

            // Lookup, clone creation and insertion stay under one lock so two threads cannot both
            // miss the cache and create two clones for one device.
            lock (m_syncLock)
            {
                // A repeated call with the same device returns the same object, so its parameter
                // delegates stay bound to the same configuration; key matching depends on
                // DriveDevice's own equality.
                if (m_deviceInstances.ContainsKey(device))
                {
                    return m_deviceInstances[device];
                }

                // MemberwiseClone makes a shallow copy: the id, Name and
                // SupportedDriveProductFamilies are shared with the prototype, and the reference
                // fields still point at the prototype's lock, cache and list until they are reset
                // below.
                HomingMethod newInstance = MemberwiseClone() as HomingMethod;
                newInstance.m_isPrototype = false;
                newInstance.m_syncLock = null;
                newInstance.m_deviceInstances = null;
                // Without a new list, Initialize would append parameters to the prototype's shared
                // list, and every device would see the accumulated entries.
                newInstance.m_parameters = new List<IHomingParameter>();
                // Resolves the device's DS402 drive control, its homing control and that control's
                // configuration. If this throws, the Add below is skipped, so nothing is cached
                // and a later call retries.
                newInstance.Initialize(HomingControl.GetHomingControl(DriveControlDs402.GetDriveControl(device)).HomingConfiguration);

                // The clone is cached only after Initialize has finished, so a cached instance
                // always has its parameters in place.
                m_deviceInstances.Add(device, newInstance);

                return newInstance;

            }
        }

        #region Helper methods
        /// <summary>
        /// Check if an inheritant of this class is implemented for a particular drive
        ///     This is helper function for 500 drives
        /// </summary>
        /// <param name="drive">The drive object</param>
        /// <returns>True if method is supported</returns>
        private bool IsAvailableOnDrive500(DriveDevice drive, byte supportedMethodSubindex)
        {
            // An offline drive is reported as not supporting the method, and nothing is read from
            // it.
            if (drive.State != OnlineState.online)
            {
                return false;
            }

            // Each subclass passes its own subindex, from 1 for actual position up to 9 for sync
            // mode, and the entry at that subindex is expected to hold the matching method id.
            ODMultiplexer supportedHomingMethodsOd = new ODMultiplexer(0x60E3, supportedMethodSubindex);
            sbyte actualValue = 0;
            // A return code of 0 counts as a successful read; any other code leads to false.
            var retval = drive.ReadSync(supportedHomingMethodsOd, out actualValue);
            if (retval == 0)
            {
                // For example, HomingOnNegativeBlock reads subindex 3 and is available only when
                // that entry reads -1.
                return actualValue == HomingMethodId;
            }
            return false;
        }

        /// <summary>
        /// Conversion from internal drive units to display units.
        /// </summary>
        /// <param name="factorGroup">Factor group to be used for conversion</param>
        /// <param name="positionValue">Position value</param>
        /// <returns>Position converted to display units</returns>
        private static double ConvertPosition(FactorGroup factorGroup, int positionValue)
        {
            // The division is done in double, so it does not truncate; with a DecimalFactor of
            // 1000 the factor is 0.001. The factor group then rescales it from degrees to the
            // currently selected position unit, and the raw value is multiplied by the result. A
            // raw value of 90000 therefore gives 90 before the unit rescale.
            double factor = 1.0 / (UInt32)factorGroup.DecimalFactor;
            factor = factorGroup.ConvertPosition(PositionUnits.Degree, factorGroup.CurrentPositionUnit, factor);
            double retval = positionValue * factor;
            return retval;
        }

        /// <summary>
        /// Conversion from internal drive units to display units.
        /// </summary>
        /// <param name="factorGroup">Factor group to be used for conversion</param>
        /// <param name="velocityValue">Velocity value</param>
        /// <returns>Velocity converted to display units</returns>
        private static double ConvertVelocity(FactorGroup factorGroup, uint velocityValue)
        {
            // Same scheme as ConvertPosition: 1/DecimalFactor, rescaled from degrees per second to
            // the current velocity unit, times the raw value; the raw value is unsigned, so the
            // result is never negative.
            double factor = 1.0 / (UInt32)factorGroup.DecimalFactor;
            factor = factorGroup.ConvertVelocity(VelocityUnits.DegreesPerSecond, factorGroup.CurrentVelocityUnit, factor);
            double retval = velocityValue * factor;
            return retval;
        }

        /// <summary>
        /// Conversion from internal drive units to display units.
        /// </summary>
        /// <param name="factorGroup">Factor group to be used for conversion</param>
        /// <param name="accelerationValue">Acceleration value</param>
        /// <returns>Acceleration converted to display units</returns>
        private static double ConvertAcceleration(FactorGroup factorGroup, uint accelerationValue)
        {
            // Same scheme for acceleration, rescaled from degrees per second squared to the
            // current acceleration unit.
            double factor = 1.0 / (UInt32)factorGroup.DecimalFactor;
            factor = factorGroup.ConvertAcceleration(AccelerationUnits.DegreesPerSecondSquared, factorGroup.CurrentAccelerationUnit, factor);
            double retval = accelerationValue * factor;
            return retval;
        }
        #endregion

        /// <summary>
        /// Static catalogue of prototypes; these objects are never bound to a device themselves and
        /// act only as factories through CreateForDevice.
        /// </summary>
        public static class HomingMethods
        {
            /// <summary>
            /// Methods shared by all drive families.
            /// </summary>
            public static class Common
            {
                #region Common homing methods

                // Homing method has never been initialized
                public static readonly HomingMethod UnknownHomingMethod = new HomingMethodUnknown();

                #endregion Common homing methods
            }

            /// <summary>
            /// Prototypes built once when the class is first used; each field is the factory for
            /// one method id.
            /// </summary>
            public static class ISD500
            {

                #region Supported homing methods
                // Homing on positive block
                public static readonly HomingMethod HomingOnPositiveBlock = new HomingOnPositiveBlock();
                // Homing on negative block
                public static readonly HomingMethod HomingOnNegativeBlock = new HomingOnNegativeBlock();
                // Homing on negative limit switch
                public static readonly HomingMethod HomingOnNegativeLimitSwitch = new HomingOnNegativeLimitSwitch();
                // Homing on positive limit switch
                public static readonly HomingMethod HomingOnPositiveLimitSwitch = new HomingOnPositiveLimitSwitch();
                // Homing on positive home switch
                public static readonly HomingMethod HomingOnPositiveHomeSwitch = new HomingOnPositiveHomeSwitch();
                // Homing on negative home switch
                public static readonly HomingMethod HomingOnNegativeHomeSwitch = new HomingOnNegativeHomeSwitch();
                // Homing on current position
                public static readonly HomingMethod HomingOnCurrentPosition = new HomingOnCurrentPosition();
                // Homing on actual position
                public static readonly HomingMethod HomingOnActualPosition = new HomingOnActualPosition();
                // Homing in Sync mode
                public static readonly HomingMethod HomingSyncMode = new HomingSyncMode();
                #endregion Supported homing methods

                /// <summary>
                /// Scans type of the homing method and returns homing method instance for concrete drive.
                /// </summary>
                /// <param name="homingMethodId">Homing method Id.</param>
                /// <param name="device">Device, for which the homing method prototype should be created.</param>
                public static HomingMethod GetHomingMethod(sbyte homingMethodId, DriveDevice device)
                {
                    // Maps a method id to its prototype and returns that prototype's clone for the
                    // device.
                    switch (homingMethodId)
                    {
                        // Negative ids -4 to -1 are the block, actual-position and sync methods;
                        // the positive ids are the switch-based methods and current position.
                        case -4:
                            return HomingSyncMode.CreateForDevice(device);
                        case -3:
                            return HomingOnActualPosition.CreateForDevice(device);
                        case -2:
                            return HomingOnPositiveBlock.CreateForDevice(device);
                        case -1:
                            return HomingOnNegativeBlock.CreateForDevice(device);
                        case 17:
                            return HomingOnNegativeLimitSwitch.CreateForDevice(device);
                        case 18:
                            return HomingOnPositiveLimitSwitch.CreateForDevice(device);
                        case 19:
                            return HomingOnPositiveHomeSwitch.CreateForDevice(device);
                        case 21:
                            return HomingOnNegativeHomeSwitch.CreateForDevice(device);
                        case 37:
                            return HomingOnCurrentPosition.CreateForDevice(device);
                        default:
                            // An unrecognized id returns the shared unknown prototype itself
                            // rather than a clone, so its Parameters stays empty and it is the
                            // same object for every device.
                            return HomingMethods.Common.UnknownHomingMethod;
                    }
                }
            }

            /// <summary>
            /// An iterator, so clones are created or fetched from each cache only as the caller
            /// enumerates; calling Count() or ToList() triggers CreateForDevice for all nine
            /// methods.
            /// </summary>
            internal static IEnumerable<HomingMethod> AllHomingMethods(DriveDevice device)
            {
                // The family is taken here from the firmware's ApplicationTypeCode; any family of
                // 3 or higher gets the full list, with no per-method availability check.
                if ((ushort)ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) >= 3)
                {
                    yield return HomingMethods.ISD500.HomingOnActualPosition.CreateForDevice(device);
                    yield return  HomingMethods.ISD500.HomingOnCurrentPosition.CreateForDevice(device);
                    yield return  HomingMethods.ISD500.HomingOnNegativeBlock.CreateForDevice(device);
                    yield return  HomingMethods.ISD500.HomingOnNegativeHomeSwitch.CreateForDevice(device);
                    yield return HomingMethods.ISD500.HomingOnNegativeLimitSwitch.CreateForDevice(device);
                    yield return HomingMethods.ISD500.HomingOnPositiveBlock.CreateForDevice(device);
                    yield return HomingMethods.ISD500.HomingOnPositiveHomeSwitch.CreateForDevice(device);
                    yield return HomingMethods.ISD500.HomingOnPositiveLimitSwitch.CreateForDevice(device);
                    yield return HomingMethods.ISD500.HomingSyncMode.CreateForDevice(device);
                }
                else
                {
                    // Families below 3 receive an empty sequence.
                    yield break;
                }
            }

            #region Inner classes for each homing method

            /// <summary>
            /// This homing method has not been initialized.
            /// </summary>
            private class HomingMethodUnknown : HomingMethod
            {
                /// <summary>
                /// Id 0; its family list is wider than the others, IsAvailableOnDrive always
                /// returns true, and Initialize adds nothing, so it exposes no parameters.
                /// </summary>
                public HomingMethodUnknown() : base(0, "Unknown homing method", new ushort[] { 1, 2, 3, 4, 5, 6, 784, 789, 800, 805 }, true)
                { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return true;
                }
                protected override void Initialize(HomingConfiguration config)
                { }
            }

            /// <summary>
            /// Block homing with id -2; its clone exposes six parameters covering search speed,
            /// acceleration, offset and the limit speed, time and distance.
            /// </summary>
            private class HomingOnPositiveBlock : HomingMethod
            {
                public HomingOnPositiveBlock() : base(-2, "Homing on positive block", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    // && short-circuits, so the drive is read only when the product family
                    // matches.
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 2);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    // The factor group is looked up once here and captured by the lambdas below,
                    // together with config; each read or write acts on that device's configuration
                    // object.
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    // The delegate order is getter, setter, scaler (raw to display units) and
                    // unscaler (display to raw, through the factor group).
                    m_parameters.Add(new HomingParameter<uint>("Speed during search for switch",
                        () => config.HomingSpeedSearchForSwitch,
                        value => config.HomingSpeedSearchForSwitch = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    m_parameters.Add(new HomingParameter<uint>("Acceleration",
                        () => config.HomingAcceleration,
                        value => config.HomingAcceleration = value,
                        value => HomingMethod.ConvertAcceleration(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleAcceleration(value)));
                    // Home offset is signed, so ScalePosition's result is used as the raw value
                    // directly with no unsigned cast.
                    m_parameters.Add(new HomingParameter<int>("Home offset",
                        () => config.HomingOffset,
                        value => config.HomingOffset = value,
                        value => HomingMethod.ConvertPosition(factorGroup, value),
                        value => factorGroup.ScalePosition(value)));
                    m_parameters.Add(new HomingParameter<uint>("Limit speed",
                        () => config.HomingLimitSpeed,
                        value => config.HomingLimitSpeed = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    // Limit time is not unit-converted: the scaler widens the ushort to double,
                    // and the unscaler truncates, so 12.7 is stored as 12.
                    m_parameters.Add(new HomingParameter<ushort>("Limit time",
                        () => config.HomingLimitTime,
                        value => config.HomingLimitTime = value,
                        value => value,
                        value => (UInt16)value));
                    // The raw value is stored unsigned but displayed through the signed position
                    // conversion via an Int32 cast.
                    m_parameters.Add(new HomingParameter<uint>("Limit distance",
                        () => config.HomingLimitDistance,
                        value => config.HomingLimitDistance = value,
                        value => HomingMethod.ConvertPosition(factorGroup, (Int32)value),
                        value => (UInt32)factorGroup.ScalePosition(value)));
                }
            }

            /// <summary>
            /// Same six parameters as the positive block; it differs only in id -1, its name and
            /// availability subindex 3.
            /// </summary>
            private class HomingOnNegativeBlock : HomingMethod
            {
                public HomingOnNegativeBlock() : base(-1, "Homing on negative block", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 3);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    m_parameters.Add(new HomingParameter<uint>("Speed during search for switch",
                        () => config.HomingSpeedSearchForSwitch,
                        value => config.HomingSpeedSearchForSwitch = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    m_parameters.Add(new HomingParameter<uint>("Acceleration",
                        () => config.HomingAcceleration,
                        value => config.HomingAcceleration = value,
                        value => HomingMethod.ConvertAcceleration(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleAcceleration(value)));
                    m_parameters.Add(new HomingParameter<int>("Home offset",
                        () => config.HomingOffset,
                        value => config.HomingOffset = value,
                        value => HomingMethod.ConvertPosition(factorGroup, value),
                        value => factorGroup.ScalePosition(value)));
                    m_parameters.Add(new HomingParameter<uint>("Limit speed",
                        () => config.HomingLimitSpeed,
                        value => config.HomingLimitSpeed = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    m_parameters.Add(new HomingParameter<ushort>("Limit time",
                        () => config.HomingLimitTime,
                        value => config.HomingLimitTime = value,
                        value => value,
                        value => (UInt16)value));
                    m_parameters.Add(new HomingParameter<uint>("Limit distance",
                        () => config.HomingLimitDistance,
                        value => config.HomingLimitDistance = value,
                        value => HomingMethod.ConvertPosition(factorGroup, (Int32)value),
                        value => (UInt32)factorGroup.ScalePosition(value)));
                }
            }

            /// <summary>
            /// Limit-switch homing with id 17; it exposes only search speed and acceleration, and
            /// its availability is checked at subindex 4.
            /// </summary>
            private class HomingOnNegativeLimitSwitch : HomingMethod
            {
                public HomingOnNegativeLimitSwitch() : base(17, "Homing on negative limit switch", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 4);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    m_parameters.Add(new HomingParameter<uint>("Speed during search for switch",
                        () => config.HomingSpeedSearchForSwitch,
                        value => config.HomingSpeedSearchForSwitch = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    m_parameters.Add(new HomingParameter<uint>("Acceleration",
                        () => config.HomingAcceleration,
                        value => config.HomingAcceleration = value,
                        value => HomingMethod.ConvertAcceleration(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleAcceleration(value)));
                }
            }

            /// <summary>
            /// Mirror of the negative limit switch: id 18, subindex 5, with the same two
            /// parameters.
            /// </summary>
            private class HomingOnPositiveLimitSwitch : HomingMethod
            {
                public HomingOnPositiveLimitSwitch() : base(18, "Homing on positive limit switch", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 5);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    m_parameters.Add(new HomingParameter<uint>("Speed during search for switch",
                        () => config.HomingSpeedSearchForSwitch,
                        value => config.HomingSpeedSearchForSwitch = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    m_parameters.Add(new HomingParameter<uint>("Acceleration",
                        () => config.HomingAcceleration,
                        value => config.HomingAcceleration = value,
                        value => HomingMethod.ConvertAcceleration(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleAcceleration(value)));
                }
            }

            /// <summary>
            /// Home-switch homing with id 19 and availability subindex 6; it exposes search speed
            /// and acceleration only.
            /// </summary>
            private class HomingOnPositiveHomeSwitch : HomingMethod
            {
                public HomingOnPositiveHomeSwitch() : base(19, "Homing on positive home switch", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 6);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    m_parameters.Add(new HomingParameter<uint>("Speed during search for switch",
                        () => config.HomingSpeedSearchForSwitch,
                        value => config.HomingSpeedSearchForSwitch = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    m_parameters.Add(new HomingParameter<uint>("Acceleration",
                        () => config.HomingAcceleration,
                        value => config.HomingAcceleration = value,
                        value => HomingMethod.ConvertAcceleration(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleAcceleration(value)));
                }
            }

            /// <summary>
            /// Id 21 and subindex 7; its parameters are the same as the positive home switch.
            /// </summary>
            private class HomingOnNegativeHomeSwitch : HomingMethod
            {
                public HomingOnNegativeHomeSwitch() : base(21, "Homing on negative home switch", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 7);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    m_parameters.Add(new HomingParameter<uint>("Speed during search for switch",
                        () => config.HomingSpeedSearchForSwitch,
                        value => config.HomingSpeedSearchForSwitch = value,
                        value => HomingMethod.ConvertVelocity(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleVelocity(value)));
                    m_parameters.Add(new HomingParameter<uint>("Acceleration",
                        () => config.HomingAcceleration,
                        value => config.HomingAcceleration = value,
                        value => HomingMethod.ConvertAcceleration(factorGroup, value),
                        value => (UInt32)factorGroup.ScaleAcceleration(value)));
                }
            }

            private class HomingOnIndexPulse : HomingMethod
            {
                public HomingOnIndexPulse() : base(35, "Homing on index pulse", new ushort[] { 1, 2, 3, 4, 5, 6, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive);
                }

                protected override void Initialize(HomingConfiguration config)
                {

                }
            }

            /// <summary>
            /// Id 37 and subindex 8; the only adjustable setting is the home offset.
            /// </summary>
            private class HomingOnCurrentPosition : HomingMethod
            {
                public HomingOnCurrentPosition() : base(37, "Homing on current position", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 8);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    m_parameters.Add(new HomingParameter<int>("Home offset",
                        () => config.HomingOffset,
                        value => config.HomingOffset = value,
                        value => HomingMethod.ConvertPosition(factorGroup, value),
                        value => factorGroup.ScalePosition(value)));
                }
            }

            /// <summary>
            /// Id -3 and subindex 1; Initialize adds nothing, so this method has no adjustable
            /// parameters.
            /// </summary>
            private class HomingOnActualPosition : HomingMethod
            {
                public HomingOnActualPosition() : base(-3, "Homing on actual position", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 1);
                }
                protected override void Initialize(HomingConfiguration config)
                {

                }
            }

            /// <summary>
            /// Id -4 and subindex 9; it exposes the home offset plus a byte-sized sync function.
            /// </summary>
            private class HomingSyncMode : HomingMethod
            {
                public HomingSyncMode() : base(-4, "Homing in Sync Mode", new ushort[] { 3, 5, 8 }, true) { }

                public override bool IsAvailableOnDrive(DriveDevice drive)
                {
                    return this.IsSupportedOnDrive(drive) && IsAvailableOnDrive500(drive, 9);
                }

                protected override void Initialize(HomingConfiguration config)
                {
                    var factorGroup = DriveControlDs402.GetDriveControl(config.Device).FactorGroup;

                    m_parameters.Add(new HomingParameter<int>("Home offset",
                        () => config.HomingOffset,
                        value => config.HomingOffset = value,
                        value => HomingMethod.ConvertPosition(factorGroup, value),
                        value => factorGroup.ScalePosition(value)));
                    // The sync function is passed through without unit conversion; the unscaler
                    // truncates a display value such as 2.9 to 2.
                    m_parameters.Add(new HomingParameter<byte>("Home synch function",
                        () => config.HomingSyncFunction,
                        value => config.HomingSyncFunction = value,
                        value => value,
                        value => (byte)value));
                }
            }

            #endregion Inner classes for each homing method
        }
    }

    /// <summary>
    /// Holds no value of its own: every read and write of Value goes through the delegates,
    /// straight into the HomingConfiguration they were built over.
    /// </summary>
    public class HomingParameter<T> : IHomingParameter
    {
        #region Local variables

        private ParameterGetter<T> m_getter;
        private ParameterSetter<T> m_setter;
        private ParameterScaler<T> m_scaler;
        private ParameterUnscaler<T> m_unscaler;

        /// <summary>
        /// Display label given by the Initialize override that created the parameter.
        /// </summary>
        public string Name { get; private set; }

        #endregion Local variables

        #region Constructor

        /// <summary>
        /// Internal, so parameters are only built inside this assembly, in practice by the
        /// Initialize overrides above.
        /// </summary>
        internal HomingParameter(string name, ParameterGetter<T> getter, ParameterSetter<T> setter,
            ParameterScaler<T> scaler, ParameterUnscaler<T> unscaler)
        {
            Name = name;
            m_getter = getter;
            m_setter = setter;
            m_scaler = scaler;
            m_unscaler = unscaler;
        }
        #endregion Constructor
        /// <summary>
        /// Current value of the parameter
        /// </summary>
        public T Value { get { return m_getter(); } set { m_setter(value); } }
        /// <summary>
        /// Double scaled value of the parameter
        /// </summary>
        public double ScaledValue
        {
            // Reads the raw value through the getter and converts it to display units.
            get { return m_scaler(Value); }
            // Converts a display value back to raw units and writes it through the setter, so a
            // write goes straight into the configuration.
            set { Value = m_unscaler(value); }
        }

        /// <summary>
        /// Untyped access for callers that do not know T; reading boxes the current raw value.
        /// </summary>
        public object ValueObject
        {
            get { return Value; }
            set
            {
                // Only an exact runtime type match is written; a value of another type, such as an
                // int given to a uint parameter, is ignored without error. A null value makes
                // GetType throw a NullReferenceException.
                if(typeof(T) == value.GetType())
                {
                    Value = (T)value;
                }
            }
        }
    }
}
