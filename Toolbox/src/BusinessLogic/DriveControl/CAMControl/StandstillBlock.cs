/*
 * Describes a CAM Control block that carries only the guide start and guide span inherited from
 * Isd510Block, and tags itself with the standstill block type.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control standstill block.
    /// Inherits from Isd510Block.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class StandstillBlock : Isd510Block, IStandstillBlock
    {
        /// <summary>
        /// The base setters reject a start outside [0, 1) and a delta outside (0, 1) with
        /// ArgumentOutOfRangeException, before BlockType is assigned.
        /// </summary>
        public StandstillBlock(float startGuideValue, float deltaGuideValue)
            : base(startGuideValue, deltaGuideValue)
        {
            this.BlockType = Isd510BlockType.StandstillBlock;
        }

        /// <summary>
        /// Uses start 0 and delta 0.1.
        /// </summary>
        public StandstillBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE)
        {
            // no implementation needed.
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            // G4 keeps four significant digits, so 0.123456 prints as 0.1235.
            return String.Format("StandstillBlock [StartGuideValue={0}, DeltaGuideValue={1}]",
                                this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture));
        }
    }
}
