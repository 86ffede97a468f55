using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// Converts between the units the user has chosen (GlobalSettings) and the drive's internal
    /// units. The drive counts positions in 1/DecimalFactor degree, velocities in 1/DecimalFactor
    /// degree per second and accelerations in 1/DecimalFactor degree per second squared.
    /// </summary>
    public class FactorGroup : IDisposable
    {
        public delegate void FactorChangedDelegate(object sender, EventArgs e);

        /// <summary>
        /// Raised when the chosen units change.
        /// </summary>
        public event FactorChangedDelegate Changed;

        /// <summary>
        /// The units chosen by the user; shared by all drives.
        /// </summary>
        public class GlobalSettings
        {
            private static readonly GlobalSettings m_instance = new GlobalSettings();

            private PositionUnits m_positionUnit = PositionUnits.Degree;
            private VelocityUnits m_velocityUnit = VelocityUnits.Rpm;
            private AccelerationUnits m_accelerationUnit = AccelerationUnits.RpmPerSecond;
            private JerkUnits m_jerkUnit = JerkUnits.RpmPerSecondSquared;

            internal event EventHandler UnitsChanged;

            public static GlobalSettings Instance
            {
                get { return m_instance; }
            }

            private GlobalSettings()
            {
            }

            public PositionUnits CurrentPositionUnit
            {
                get { return m_positionUnit; }
                set { m_positionUnit = value; OnUnitsChanged(); }
            }

            public VelocityUnits CurrentVelocityUnit
            {
                get { return m_velocityUnit; }
                set { m_velocityUnit = value; OnUnitsChanged(); }
            }

            public AccelerationUnits CurrentAccelerationUnit
            {
                get { return m_accelerationUnit; }
                set { m_accelerationUnit = value; OnUnitsChanged(); }
            }

            public JerkUnits CurrentJerkUnit
            {
                get { return m_jerkUnit; }
                set { m_jerkUnit = value; OnUnitsChanged(); }
            }

            private void OnUnitsChanged()
            {
                EventHandler handler = UnitsChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private const double DEGREES_PER_RADIAN = 180.0 / Math.PI;

        public FactorGroup(Device device)
        {
            GlobalSettings.Instance.UnitsChanged += OnGlobalUnitsChanged;
        }

        public PositionUnits CurrentPositionUnit
        {
            get { return GlobalSettings.Instance.CurrentPositionUnit; }
        }

        public VelocityUnits CurrentVelocityUnit
        {
            get { return GlobalSettings.Instance.CurrentVelocityUnit; }
        }

        public AccelerationUnits CurrentAccelerationUnit
        {
            get { return GlobalSettings.Instance.CurrentAccelerationUnit; }
        }

        public JerkUnits CurrentJerkUnit
        {
            get { return GlobalSettings.Instance.CurrentJerkUnit; }
        }

        /// <summary>
        /// Number of decimal places of a degree the drive resolves.
        /// </summary>
        public int DecimalPlaces
        {
            get { return 3; }
        }

        /// <summary>
        /// Internal units per degree: 10^DecimalPlaces.
        /// </summary>
        public double DecimalFactor
        {
            get { return Math.Pow(10.0, DecimalPlaces); }
        }

        public double ConvertPosition(PositionUnits from, PositionUnits to, double value)
        {
            return value * DegreesPer(from) / DegreesPer(to);
        }

        public double ConvertVelocity(VelocityUnits from, VelocityUnits to, double value)
        {
            return value * DegreesPerSecondPer(from) / DegreesPerSecondPer(to);
        }

        public double ConvertAcceleration(AccelerationUnits from, AccelerationUnits to, double value)
        {
            return value * DegreesPerSecondSquaredPer(from) / DegreesPerSecondSquaredPer(to);
        }

        /// <summary>
        /// A position in the current position unit, in drive units (rounded to whole units).
        /// </summary>
        public int ScalePosition(double value)
        {
            return (int)Math.Round(ConvertPosition(CurrentPositionUnit, PositionUnits.Degree, value) * DecimalFactor);
        }

        public int ScalePosition(decimal value)
        {
            return ScalePosition((double)value);
        }

        /// <summary>
        /// A velocity in the current velocity unit, in drive units.
        /// </summary>
        public double ScaleVelocity(double value)
        {
            return ConvertVelocity(CurrentVelocityUnit, VelocityUnits.DegreesPerSecond, value) * DecimalFactor;
        }

        /// <summary>
        /// A velocity entered in the current velocity unit, in whole drive units.
        /// </summary>
        public int ScaleVelocity(decimal value)
        {
            return (int)Math.Round(ScaleVelocity((double)value));
        }

        /// <summary>
        /// An acceleration in the current acceleration unit, in drive units.
        /// </summary>
        public double ScaleAcceleration(double value)
        {
            return ConvertAcceleration(CurrentAccelerationUnit, AccelerationUnits.DegreesPerSecondSquared, value) * DecimalFactor;
        }

        /// <summary>
        /// An acceleration entered in the current acceleration unit, in whole drive units.
        /// </summary>
        public int ScaleAcceleration(decimal value)
        {
            return (int)Math.Round(ScaleAcceleration((double)value));
        }

        public void Dispose()
        {
            GlobalSettings.Instance.UnitsChanged -= OnGlobalUnitsChanged;
        }

        private void OnGlobalUnitsChanged(object sender, EventArgs e)
        {
            FactorChangedDelegate handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static double DegreesPer(PositionUnits unit)
        {
            switch (unit)
            {
                case PositionUnits.Radian: return DEGREES_PER_RADIAN;
                case PositionUnits.Revolutions: return 360.0;
                default: return 1.0;
            }
        }

        private static double DegreesPerSecondPer(VelocityUnits unit)
        {
            switch (unit)
            {
                case VelocityUnits.Rpm: return 6.0;
                case VelocityUnits.Rps: return 360.0;
                case VelocityUnits.RadiansPerSecond: return DEGREES_PER_RADIAN;
                default: return 1.0;
            }
        }

        private static double DegreesPerSecondSquaredPer(AccelerationUnits unit)
        {
            switch (unit)
            {
                case AccelerationUnits.RpmPerSecond: return 6.0;
                case AccelerationUnits.RpsPerSecond: return 360.0;
                case AccelerationUnits.RadiansPerSecondSquared: return DEGREES_PER_RADIAN;
                default: return 1.0;
            }
        }
    }
}
