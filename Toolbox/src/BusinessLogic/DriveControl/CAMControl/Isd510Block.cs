using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Abstract representation of a SD-510 CAM Control block.
    /// Every block consist of a guide offset and a delta guide.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Existing name kept.")]
    public abstract class Isd510Block : IBlock, IComparable<IBlock>
    {
        /// <summary>
        /// Value is expected to be between 0 and 1 (not included).
        /// </summary>
        protected const float DEF_START_GUIDE_VALUE = 0f;

        /// <summary>
        /// Value is expected to be between 0 (not included) and 1 (not included).
        /// </summary>
        protected const float DEF_DELTA_GUIDE_VALUE = 0.1f;

        /// <summary>
        /// Kept in the range [0, 1) by the StartGuideValue setter. It is never written directly.
        /// </summary>
        private double m_startGuideValue;

        /// <summary>
        /// Value is expected to be between 0 (not included) and 1 (not included).
        /// </summary>
        protected double m_deltaGuideValue;

        /// <summary>
        /// Selects the block type.
        /// </summary>
        public Isd510BlockType BlockType { get; protected set; }

        /// <summary>
        /// Start angle of associated block.
        /// <remarks>Value should be between 0 (inclusive) and 1 (not included).</remarks>
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public double StartGuideValue
        {
            get
            {
                return this.m_startGuideValue;
            }

            set
            {
                // The start is a fraction of one guide revolution, so 0 is allowed and 1 is
                // rejected.
                if (value < 0 || value >= 1)
                {
                    throw new ArgumentOutOfRangeException("value must be between 0 and 1 (not included).");
                }

                this.m_startGuideValue = value;
            }
        }

        /// <summary>
        /// Travel angle of associated block.
        /// </summary>
        /// <remarks>Value should be between 0 (not included) and 1 (not included).</remarks>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public double DeltaGuideValue
        {
            get
            {
                return this.m_deltaGuideValue;
            }

            set
            {
                // The delta must be strictly positive and below 1. A zero-length block is
                // rejected.
                if (value <= 0 || value >= 1)
                {
                    throw new ArgumentOutOfRangeException("value must be between 0 (not included) and 1 (not included).");
                }

                this.m_deltaGuideValue = value;
            }
        }

        /// <summary>
        /// Constructor to create a CAM Control block.
        /// </summary>
        /// <param name="startGuideValue"></param>
        /// <param name="deltaGuideValue"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public Isd510Block(double startGuideValue, double deltaGuideValue)
        {
            // Both values go through the setters, so an out-of-range argument throws before the
            // subclass constructor body runs.
            this.StartGuideValue = startGuideValue;
            this.DeltaGuideValue = deltaGuideValue;
        }

        /// <summary>
        /// Constructors to create a default CAM Control block.
        /// </summary>
        public Isd510Block()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE)
        {
            // no implementation needed.
        }

        /// <summary>
        /// Compare process for blocks, blocks are sorted by StartGuideValue.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        int IComparable<IBlock>.CompareTo(IBlock other)
        {
            // Only StartGuideValue is compared. Blocks with equal starts compare as 0, whatever
            // their deltas are.
            if (this.StartGuideValue < other.StartGuideValue)
            {
                return -1;
            }
            else if (this.StartGuideValue > other.StartGuideValue)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Checks start angle and travel angle of block.
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static bool SanityCheck(Isd510Block block)
        {
            // The block must end within one guide revolution. Rounding to 4 decimals absorbs float
            // noise. Example: 0.7 + 0.3 may sum to 1.0000000000000002, which rounds to 1 and
            // passes.
            return Math.Round(block.StartGuideValue + block.DeltaGuideValue, 4) <= 1;
        }
    }
}
