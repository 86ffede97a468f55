using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control absolute positioning block.
    /// Inherits from Isd510PositioningBlock.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class AbsolutePositioningBlock : Isd510PositioningBlock, IAbsolutePositioningBlock
    {
        /// <summary>
        /// Value is expected to be between 0 (inclusive) and 360 (not included).
        /// </summary>
        private const float DEF_START_PLATE_ANGLE = 0f;

        /// <summary>
        /// Value is expected to be between 0 (inclusive) and 360 (not included).
        /// </summary>
        private const float DEF_END_PLATE_ANGLE = 0f;

        /// <summary>
        /// Absolute start angle of associated block in degrees.
        /// <remarks>Value expected to be between 0 (inclusive) and 360 (not included).</remarks>
        /// </summary>
        public double StartPlateAngleDeg { get; set; }

        /// <summary>
        /// Absolute start angle of associated block in revolutions.
        /// <remarks>Value expected to be between 0 (inclusive) and 1 (not included).</remarks>
        /// </summary>
        public double StartPlateAngleRev
        {
            get
            {
                // Example: 180 degrees gives 0.5 rev.
                return this.StartPlateAngleDeg / 360;
            }

            set
            {
                // The value is stored in degrees. Neither setter enforces the [0, 360) range given
                // in the remarks.
                this.StartPlateAngleDeg = value * 360;
            }
        }

        /// <summary>
        /// Absolute end angle of associated block in degrees.
        /// <remarks>Value expected to be between 0 (inclusive) and 360 (not included).</remarks>
        /// </summary>
        public double EndPlateAngleDeg { get; set; }

        /// <summary>
        /// Absolute end angle of associated block in revolutions.
        /// <remarks>Value expected to be between 0 (inclusive) and 1 (not included).</remarks>
        /// </summary>
        public double EndPlateAngleRev
        {
            get
            {
                return this.EndPlateAngleDeg / 360;
            }

            set
            {
                this.EndPlateAngleDeg = value * 360;
            }
        }

        /// <summary>
        /// Constructor to create a CAM Control absolute positioning block.
        /// </summary>
        /// <param name="startGuideValue"></param>
        /// <param name="deltaGuideValue"></param>
        /// <param name="startPlateAngle">Value shoud be between 0 (inclusive) and 360 (not included).</param>
        /// <param name="endPlateAngle">Value shoud be between 0 (inclusive) and 360 (not included).</param>
        /// <param name="startVel"></param>
        /// <param name="endVel"></param>
        /// <param name="startAcc"></param>
        /// <param name="endAcc"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public AbsolutePositioningBlock(float startGuideValue, float deltaGuideValue, float startPlateAngle, float endPlateAngle,
                                        float startVel, float endVel, float startAcc, float endAcc)
            : base(startGuideValue, deltaGuideValue, startVel, endVel, startAcc, endAcc)
        {
            // Both plate angles are taken in degrees.
            this.StartPlateAngleDeg = startPlateAngle;
            this.EndPlateAngleDeg = endPlateAngle;

            // Set after the angles, so the type is assigned only once all setters have succeeded.
            this.BlockType = Isd510BlockType.AbsolutePositioningBlock;
        }

        /// <summary>
        /// Constructors to create a default CAM Control absolute positioning block.
        /// </summary>
        public AbsolutePositioningBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE, DEF_START_PLATE_ANGLE, DEF_END_PLATE_ANGLE,
             DEF_VELOCITY, DEF_VELOCITY, DEF_ACCELERATION, DEF_ACCELERATION)
        {
            // no implementation needed.
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            // Velocities and accelerations are left out of the text, which the "..." marks.
            return String.Format("AbsolutePositioningBlock [StartGuideValue={0}, DeltaGuideValue={1}, StartPlateAngle={2}, EndPlateAngle={3}, ...]",
                                    this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.StartPlateAngleDeg.ToString("G4", CultureInfo.InvariantCulture),
                                    this.EndPlateAngleDeg.ToString("G4", CultureInfo.InvariantCulture));
        }
    }
}
