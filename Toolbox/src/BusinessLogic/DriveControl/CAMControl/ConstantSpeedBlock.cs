using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control constant speed block.
    /// Inherits from Isd510Block.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class ConstantSpeedBlock : Isd510Block, IConstantSpeedBlock
    {
        /// <summary>
        /// Value has no specified lower and upper bound.
        /// </summary>
        protected const float DEF_VELOCITY = 0f;

        /// <summary>
        /// Value has no specified lower and upper bound.
        /// </summary>
        protected const float DEF_CONST_PLATE_ANGLE = 0f;

        /// <summary>
        /// Value is expected to be between 0 (exclusive) and 10 (inclusive).
        /// </summary>
        protected const float DEF_CONST_PLATE_SPEED = 0.1f;

        /// <summary>
        /// Value is expected to be between 5 and 1000 (inclusive).
        /// </summary>
        protected const ushort ACCTIME_LOWER_BOUND = 5;

        /// <summary>
        /// Value is expected to be between 5 and 1000 (inclusive).
        /// </summary>
        private const ushort ACCTIME_UPPER_BOUND = 1000;

        /// <summary>
        /// Value is expected to be between 5 and 1000 (inclusive).
        /// </summary>
        protected const ushort DECTIME_LOWER_BOUND = 5;

        /// <summary>
        /// Value is expected to be between 5 and 1000 (inclusive).
        /// </summary>
        private const ushort DECTIME_UPPER_BOUND = 1000;

        /// <summary>
        /// Kept between 5 and 1000 by the AccTime setter once construction has finished.
        /// </summary>
        private ushort m_accTime;

        private ushort m_decTime;

        /// <summary>
        /// Kept above 0 by the setter. The documented upper limit of 10 is not checked here.
        /// </summary>
        private double m_constPlateSpeedRps;

        /// <summary>
        /// Shorthand property to access the acceleration time of the associated block.
        /// <remarks>Value is expected to be between 5 and 1000 (inclusive).</remarks>
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ushort AccTime
        {
            get
            {
                return this.m_accTime;
            }

            set
            {
                // Both ends are inclusive, so 5 and 1000 are accepted and 4 and 1001 throw.
                if (value < ACCTIME_LOWER_BOUND || value > ACCTIME_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(String.Format("{0} must be between {1} and {2}.", "value", ACCTIME_LOWER_BOUND, ACCTIME_UPPER_BOUND));
                }

                this.m_accTime = value;
            }
        }

        /// <summary>
        /// Constant angle of block.
        /// </summary>
        public double ConstPlateAngleDeg { get; set; }

        /// <summary>
        /// Constant angle of block.
        /// </summary>
        public double ConstPlateAngleRev
        {
            get
            {
                // Example: 90 degrees gives 0.25 rev.
                return this.ConstPlateAngleDeg / 360;
            }

            set
            {
                this.ConstPlateAngleDeg = value * 360;
            }
        }

        /// <summary>
        /// Constant speed of block.
        /// </summary>
        public double ConstPlateSpeedRps
        {
            get
            {
                return this.m_constPlateSpeedRps;
            }

            set
            {
                // Zero and negative speeds throw. Any positive value is accepted.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value must be greater than 0.");
                }

                this.m_constPlateSpeedRps = value;
            }
        }

        /// <summary>
        /// Shorthand property to access the deceleration time of the associated block.
        /// <remarks>Value is expected to be between 5 and 1000 (inclusive).</remarks>
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ushort DecTime
        {
            get
            {
                return this.m_decTime;
            }

            set
            {
                // Same inclusive window of 5 to 1000 as AccTime.
                if (value < DECTIME_LOWER_BOUND || value > DECTIME_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(String.Format("{0} must be between {1} and {2}.", "value", DECTIME_LOWER_BOUND, DECTIME_UPPER_BOUND));
                }

                this.m_decTime = value;
            }
        }

        /// <summary>
        /// Constructor to create a CAM Control constant speed block.
        /// </summary>
        /// <param name="startGuideValue"></param>
        /// <param name="deltaGuideValue"></param>
        /// <param name="accTime">Value is expected to be between 5 and 1000 (inclusive).</param>
        /// <param name="constPlateAngle"></param>
        /// <param name="constPlateSpeed">Value is expected to be between 0 (exclusive) and 10 (inclusive).</param>
        /// <param name="decTime">Value is expected to be between 5 and 1000 (inclusive).</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ConstantSpeedBlock(float startGuideValue, float deltaGuideValue,
                                    ushort accTime, float constPlateAngle, float constPlateSpeed, ushort decTime)
            : base(startGuideValue, deltaGuideValue)

        {
            // The setters run in order, so the first invalid argument throws and the later ones
            // are not assigned.
            this.AccTime = accTime;
            this.ConstPlateAngleDeg = constPlateAngle;
            this.ConstPlateSpeedRps = constPlateSpeed;
            this.DecTime = decTime;

            this.BlockType = Isd510BlockType.ConstantSpeedBlock;
        }

        /// <summary>
        /// Constructors to create a default CAM Control constant speed block.
        /// </summary>
        public ConstantSpeedBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE, ACCTIME_LOWER_BOUND, DEF_CONST_PLATE_ANGLE,
                   DEF_CONST_PLATE_SPEED, DECTIME_LOWER_BOUND)
        {
            // no implementation needed.
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            return String.Format("ConstantSpeedBlock [StartGuideValue={0}, DeltaGuideValue={1}, AccTime={2}, ConstPlateAngle={3}, ConstPlateSpeed={4}, DecTime={5}]",
                                    this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.AccTime.ToString("G4", CultureInfo.InvariantCulture),
                                    this.ConstPlateAngleDeg.ToString("G4", CultureInfo.InvariantCulture),
                                    this.ConstPlateSpeedRps.ToString("G4", CultureInfo.InvariantCulture),
                                    this.DecTime.ToString("G4", CultureInfo.InvariantCulture));
        }
    }
}
