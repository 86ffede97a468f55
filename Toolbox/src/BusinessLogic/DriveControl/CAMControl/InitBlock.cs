using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Representation of a SD-510 CAM Control init block.
    /// Inherits from Isd510Block.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public class InitBlock : Isd510Block, IInitBlock
    {
        /// <summary>
        /// Value is expected to be between 0 and 360 (included).
        /// Lower bound is specified in SD510 documentation.
        /// Upper bound is given by the physical construction of the machine.
        /// </summary>
        private const float DEF_END_PLATE_ANGLE = 0f;

        /// <summary>
        /// Value is expected to be between 0 an 16 (included).
        /// Lower bound is specified in SD510 documentation.
        /// </summary>
        private const byte PARTITION_LOWER_BOUND = 0;

        /// <summary>
        /// Value is expected to be between 0 an 16 (included).
        /// Upper bound is specified in SD510 documentation.
        /// </summary>
        private const byte PARTITION_UPPER_BOUND = 16;

        /// <summary>
        /// Value is expected to be between 1 an 65535 (included).
        /// Lower bound should be equal the Limit value of the block the InitBlock is associated to.
        /// </summary>
        private const ushort REVOLUTIONS_LOWER_BOUND = 1;

        /// <summary>
        /// Value is expected to be between 1 an 65535 (included).
        /// Upper bound is specified in SD510 documentation.
        /// </summary>
        private const ushort REVOLUTIONS_UPPER_BOUND = 65535;

        /// <summary>
        /// Is set by the Revolutions property (with value: 1).
        /// </summary>
        private ushort m_revolutions = 1;

        /// <summary>
        /// Kept at 16 or below by the Partition setter. Because it is a byte, it cannot go below 0.
        /// </summary>
        private byte m_partition;

        /// <summary>
        /// End angle of associated block.
        /// <remarks>Value should be between 0 (inclusive) and 1 (not included).</remarks>
        /// </summary>
        public double EndPlateAngleRev { get; set; }

        /// <summary>
        /// End angle of associated block.
        /// <remarks>Value shoud be between 0 (inclusive) and 360 (not included).</remarks>
        /// </summary>
        public double EndPlateAngleDeg
        {
            get
            {
                // Revolutions to degrees. Example: 0.25 rev gives 90 degrees.
                return this.EndPlateAngleRev * 360;
            }

            set
            {
                // No range check happens here, so a value of 360 or more is stored as 1 rev or
                // more.
                this.EndPlateAngleRev = value / 360;
            }
        }

        /// <summary>
        /// Size of the partition (given in revolutions).
        /// </summary>
        /// <remarks>Value shoud be between 0 (inclusive) and 16 (iclusive).</remarks>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public byte Partition
        {
            get
            {
                return this.m_partition;
            }

            set
            {
                // Only the upper bound needs a test, since a byte cannot be negative.
                if (value > PARTITION_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(String.Format("{0} must be between {1} and {2}.", "value", PARTITION_LOWER_BOUND, PARTITION_UPPER_BOUND));
                }

                this.m_partition = value;
            }
        }

        /// <summary>
        /// Number of revolutions until block is left.
        /// </summary>
        /// <remarks>Value shoud be between 1 (inclusive) and 65535 (iclusive).</remarks>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ushort Revolutions
        {
            get
            {
                return this.m_revolutions;
            }

            set
            {
                // The upper test can never fail for a ushort. The lower test rejects 0.
                if (value < REVOLUTIONS_LOWER_BOUND || value > REVOLUTIONS_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(String.Format("{0} must be between {1} and {2}.", "value", REVOLUTIONS_LOWER_BOUND, REVOLUTIONS_UPPER_BOUND));
                }

                this.m_revolutions = value;
            }
        }

        /// <summary>
        /// Constructor to create a CAM Control init block.
        /// </summary>
        /// <param name="startGuideValue"></param>
        /// <param name="deltaGuideValue"></param>
        /// <param name="endPlateAngleRev">Value should be between 0 (inclusive) and 1 (not included).</param>
        /// <param name="partition">Value should be between 0 (inclusive) and 16 (included).</param>
        /// <param name="revolutions">Value should be between 1 (inclusive) and 65535 (included).</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public InitBlock(float startGuideValue, float deltaGuideValue, float endPlateAngleRev, byte partition, ushort revolutions)
            : base(startGuideValue, deltaGuideValue)
        {
            // EndPlateAngleRev has no setter check. Partition and Revolutions throw when out of
            // range.
            this.EndPlateAngleRev = endPlateAngleRev;
            this.Partition = partition;
            this.Revolutions = revolutions;

            // Set last, so a constructor that throws leaves no partly typed block.
            this.BlockType = Isd510BlockType.InitBlock;
        }

        /// <summary>
        /// Constructors to create a standard InitBlock.
        /// </summary>
        public InitBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE, DEF_END_PLATE_ANGLE, PARTITION_LOWER_BOUND, REVOLUTIONS_LOWER_BOUND)
        {
            // no implementation needed.
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            // Guide and angle values use G4 with the invariant culture, so the output always uses
            // '.' as the decimal separator.
            return String.Format("InitBlock [StartGuideValue={0}, DeltaGuideValue={1}, EndPlateAngle={2}, Partition={3}, Revolutions={4}]",
                                    this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                    this.EndPlateAngleRev.ToString("G4", CultureInfo.InvariantCulture),
                                    this.Partition,
                                    this.Revolutions);
        }
    }
}
