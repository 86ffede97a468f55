using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control constant gear block.
    /// Inherits from Isd510Block.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class ConstantGearBlock : Isd510Block, IConstantGearBlock
    {
        /// <summary>
        /// Value is expected to be between 0 (inclusive) and 10^9 (inclusive).
        /// </summary>
        private const float DEF_ACC_GUIDE_ANGLE = 0f;

        /// <summary>
        /// Value is expected to be between -10^9 (inclusive) and 10^9 (inclusive).
        /// </summary>
        private const float DEF_CONST_PLATE_ANGLE = 0f;

        /// <summary>
        /// Value is expected to be between 0 (inclusive) and 10^9 (inclusive).
        /// </summary>
        private const float DEF_CONST_GUIDE_ANGLE = 0f;

        /// <summary>
        /// Kept at 0 or above by the AccGuideAngleDeg setter. It is stored in degrees.
        /// </summary>
        private double m_accGuideAngleDeg;

        /// <summary>
        /// Kept at 0 or above by its setter. Unlike the angle above, it is stored in revolutions.
        /// </summary>
        private double m_constGuideAngleRev;

        /// <summary>
        /// Travel angle of associated block (given in degrees).
        /// <remarks>Value is expected to be between 0 (inclusive) and 10^9 (inclusive).</remarks>
        /// </summary>
        public double AccGuideAngleDeg
        {
            get
            {
                return this.m_accGuideAngleDeg;
            }

            set
            {
                // 0 is allowed. Only negative values throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value must be greater than 0.");
                }

                this.m_accGuideAngleDeg = value;
            }
        }

        /// <summary>
        /// Travel angle of associated block (given in revolutions).
        /// <remarks>Value is expected to be between 0 (inclusive) and 27*10^5 (inclusive).</remarks>
        /// </summary>
        public double AccGuideAngleRev
        {
            get
            {
                return this.AccGuideAngleDeg / 360;
            }

            set
            {
                // Converts to degrees before the non-negative check, so a negative rev value
                // throws too.
                this.AccGuideAngleDeg = value * 360;
            }
        }

        /// <summary>
        /// Constant angle of block (given in degrees).
        /// <remarks>Value is expected to be between -10^9 (inclusive) and 10^9 (inclusive).</remarks>
        /// </summary>
        public double ConstPlateAngleDeg
        {
            get; set;
        }

        /// <summary>
        /// Constant angle of block (given in revolutions).
        /// <remarks>Value is expected to be between -27*10^5 (inclusive) and 27*10^5 (inclusive).</remarks>
        /// </summary>
        public double ConstPlateAngleRev
        {
            get
            {
                return this.ConstPlateAngleDeg / 360;
            }

            set
            {
                this.ConstPlateAngleDeg = value * 360;
            }
        }

        /// <summary>
        /// Travel angle of associated block in revolutions.
        /// <remarks>Value is expected to be between 0 (inclusive) and 27*10^5 (inclusive).</remarks>
        /// </summary>
        public double ConstGuideAngleRev
        {
            get
            {
                return this.m_constGuideAngleRev;
            }

            set
            {
                // 0 is allowed. There is no upper limit, and no degree form of this value exists.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value must be greater than 0.");
                }

                this.m_constGuideAngleRev = value;
            }
        }

        /// <summary>
        /// Constructor to create a CAM Control constant gear block.
        /// </summary>
        /// <param name="startGuideValue">Value is expected to be between 0 (inclusive) and 1 (not included).</param>
        /// <param name="deltaGuideValue">Value is expected to be between 0 (not included) and 1 (not included).</param>
        /// <param name="accGuideAngle">Value is expected to be between 0 (inclusive) and 27*10^5 (inclusive).</param>
        /// <param name="constPlateAngle">Value is expected to be between -27*10^5 (inclusive) and 27*10^5 (inclusive).</param>
        /// <param name="constGuideAngle">Value is expected to be between 0 (inclusive) and 27*10^5 (inclusive).</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ConstantGearBlock(float startGuideValue, float deltaGuideValue,
                                    float accGuideAngle, float constPlateAngle, float constGuideAngle)
            : base(startGuideValue, deltaGuideValue)
        {
            // accGuideAngle is read as degrees, but constGuideAngle is read as revolutions.
            this.AccGuideAngleDeg = accGuideAngle;
            this.ConstPlateAngleDeg = constPlateAngle;
            this.ConstGuideAngleRev = constGuideAngle;

            this.BlockType = Isd510BlockType.ConstantGearBlock;
        }

        /// <summary>
        /// Constructors to create a default CAM Control constant gear block.
        /// </summary>
        public ConstantGearBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE, DEF_ACC_GUIDE_ANGLE, DEF_CONST_PLATE_ANGLE, DEF_CONST_GUIDE_ANGLE)
        {
            // no implementation needed.
        }
        /// <inheritdoc/>
        public override String ToString()
        {
            return String.Format("ConstantGearBlock [StartGuideValue={0}, DeltaGuideValue={1}, AccGuideAngle={2}, ConstPlateAngle={3}, ConstGuideAngle={4}]",
                                this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                this.AccGuideAngleDeg.ToString("G4", CultureInfo.InvariantCulture),
                                this.ConstPlateAngleDeg.ToString("G4", CultureInfo.InvariantCulture),
                                this.ConstGuideAngleRev.ToString("G4", CultureInfo.InvariantCulture));
        }
    }
}
