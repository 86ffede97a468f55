using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control relative positioning block.
    /// Inherits from Isd510PositioningBlock.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class RelativePositioningBlock : Isd510PositioningBlock, IRelativePositioningBlock
    {
        /// <summary>
        /// Value is expected to be between -10^9 (inclusive) and 10^9 (inclusive).
        /// </summary>
        private const float DEF_PLATE_ANGLE = 0f;

        /// <summary>
        /// Travel angle of associated block in degrees.
        /// <remarks>Value shoud be between -10^9 (inclusive) and 10^9 (inclusive).</remarks>
        /// </summary>
        public double PlateAngleDeg { get; set; }

        /// <summary>
        /// Travel angle of associated block in revolutions.
        /// <remarks>Value shoud be between -2.7*10^6 (inclusive) and 2.7*10^6 (inclusive).</remarks>
        /// </summary>
        public double PlateAngleRev
        {
            get
            {
                // Degrees to revolutions. Example: 720 degrees gives 2 rev. The documented ±10^9
                // degrees correspond to about ±2.78*10^6 rev.
                return this.PlateAngleDeg / 360;
            }

            set
            {
                // Revolutions are stored as degrees, so reading the value back can differ in the
                // last bits.
                this.PlateAngleDeg = value * 360;
            }
        }

        /// <summary>
        /// Constructor to create a CAM Control relative positioning block.
        /// </summary>
        /// <param name="startGuideValue"></param>
        /// <param name="deltaGuideValue"></param>
        /// <param name="plateAngle">Value shoud be between -10^9 (inclusive) and 10^9 (inclusive).</param>
        /// <param name="startVel"></param>
        /// <param name="endVel"></param>
        /// <param name="startAcc"></param>
        /// <param name="endAcc"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public RelativePositioningBlock(float startGuideValue, float deltaGuideValue, float plateAngle,
                                        float startVel, float endVel, float startAcc, float endAcc)
            : base(startGuideValue, deltaGuideValue, startVel, endVel, startAcc, endAcc)
        {
            // The plate angle is taken in degrees and is not range-checked.
            this.PlateAngleDeg = plateAngle;

            this.BlockType = Isd510BlockType.RelativePositioningBlock;
        }

        /// <summary>
        /// Constructors to create a default CAM Control relative positioning block.
        /// </summary>
        public RelativePositioningBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE, DEF_PLATE_ANGLE,
            DEF_VELOCITY, DEF_VELOCITY, DEF_ACCELERATION, DEF_ACCELERATION)
        {
            // no implementation needed.
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            // Velocities and accelerations are left out of the text, which the "..." marks.
            return String.Format("RelativePositioningBlock [StartGuideValue={0}, DeltaGuideValue={1}, PlateAngle={2}, ...]",
                                this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                this.PlateAngleDeg.ToString("G4", CultureInfo.InvariantCulture));
        }
    }
}
