/*
 * Constant-speed block extended with pattern-detection settings: a sensor input, a threshold, a
 * subsampling rate and a check length. Input, Threshold and CheckLength are validated in their
 * setters, which throw ArgumentOutOfRangeException, while SubSample accepts any enum value. The
 * constructor assigns all four through those properties, so a bad argument aborts construction,
 * and then tags the block as a pattern alignment block.
 */
#region Using directives

using System;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Globalization;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class PatternAlignmentBlock : ConstantSpeedBlock, IPatternAlignmentBlock
    {
        private const ushort INPUT_LOWER_BOUND = 1;
        private const ushort INPUT_UPPER_BOUND = 2;

        /// <summary>
        /// Public static and writable; the Threshold setter reads them on every call, so the
        /// accepted range is 0 to 100 unless they are changed.
        /// </summary>
        public static float THRESHOLD_LOWER_BOUND = 0;
        public static float THRESHOLD_UPPER_BOUND = 100;
        private const float DEF_THRESHOLD = 0;

        public const UInt16 CHECK_LENGTH_LOWER_BOUND = 1;

        private const enumSubsamplingRate DEF_SUBSAMPLE = enumSubsamplingRate.Subsampling4K;


        private ushort m_input;
        public ushort Input
        {
            get
            {
                return m_input;
            }
            set
            {
                // Accepts only 1 or 2.
                if (value < INPUT_LOWER_BOUND || value > INPUT_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} must be between {1} and {2}.", "value", INPUT_LOWER_BOUND, INPUT_UPPER_BOUND));
                }
                m_input = value;
            }
        }

        private float m_threshold;
        public float Threshold
        {
            get
            {
                return m_threshold;
            }
            set
            {
                // Both bounds are inclusive, so 0 and 100 are both accepted.
                if (value < THRESHOLD_LOWER_BOUND || value > THRESHOLD_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} must be between {1} and {2}.", "value", THRESHOLD_LOWER_BOUND, THRESHOLD_UPPER_BOUND));
                }
                m_threshold = (float)value;
            }
        }

        public enumSubsamplingRate SubSample
        {
            get;
            set;
        }

        private ushort m_checkLength;

        public ushort CheckLength
        {
            get
            {
                return m_checkLength;
            }
            set
            {
                // Only 0 is rejected, because the bound is 1 and the value is unsigned.
                if (value < CHECK_LENGTH_LOWER_BOUND)
                {
                    throw new ArgumentOutOfRangeException("value must be greater than " + CHECK_LENGTH_LOWER_BOUND + ".");
                }
                m_checkLength = value;
            }
        }

        public PatternAlignmentBlock(float startGuideValue, float deltaGuideValue, ushort accTime, float constPlateAngle, float constPlateSpeed, ushort decTime,
            ushort input, float threshold, enumSubsamplingRate subSample, ushort checkLength)
            : base(startGuideValue, deltaGuideValue, accTime, constPlateAngle, constPlateSpeed, decTime)
        {
            this.Input = input;
            this.Threshold = threshold;
            this.SubSample = subSample;
            this.CheckLength = checkLength;
            BlockType = Isd510BlockType.PatternAlignmentBlock;
        }

        /// <summary>
        /// Defaults: start 0, delta 0.1, accel and decel time 5, plate angle 0, speed 0.1, input 1,
        /// threshold 0, 4K subsampling and check length 1.
        /// </summary>
        public PatternAlignmentBlock() :
            this(0, (float)0.1, (UInt16)(5), 0, (float)0.1, (UInt16)(5), (UInt16)(1), DEF_THRESHOLD, DEF_SUBSAMPLE, (UInt16)(CHECK_LENGTH_LOWER_BOUND))
        {
        }

        /// <summary>
        /// Prints only the inherited constant-speed values with four significant digits in
        /// invariant culture; the pattern settings are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendFormat("PatternAlignmentBlock [StartGuideValue={0}, DeltaGuideValue={1}, AccTime={2}, ConstPlateAngle={3}, ConstPlateSpeed={4}, ...]",
                                  this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                  this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                  this.AccTime.ToString("G4", CultureInfo.InvariantCulture),
                                  this.ConstPlateAngleDeg.ToString("G4", CultureInfo.InvariantCulture),
                                  this.ConstPlateSpeedRps.ToString("G4", CultureInfo.InvariantCulture));
            return strBuilder.ToString();
        }
    }
}
