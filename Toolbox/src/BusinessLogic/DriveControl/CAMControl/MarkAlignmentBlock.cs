/*
 * Constant-speed block extended with mark-detection settings: a sensor input, a sensor type, a
 * threshold, and a minimum and maximum length. Each setting is checked by its property setter,
 * which throws ArgumentOutOfRangeException and keeps the old value on failure. The constructor
 * runs every argument through those setters, so an invalid argument makes construction fail, and
 * then tags the block as a mark alignment block. MinLength and MaxLength are checked against each
 * other, which fixes the order in which they may be changed.
 */
#region Using directives

using System;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Globalization;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class MarkAlignmentBlock : ConstantSpeedBlock, IMarkAlignmentBlock
    {
        private const ushort INPUT_LOWER_BOUND = 1;
        private const ushort INPUT_UPPER_BOUND = 2;
        private const ushort SENSOR_TYPE_LOWER_BOUND = 1;
        private const ushort SENSOR_TYPE_UPPER_BOUND = 2;

        /// <summary>
        /// Public static and writable; the Threshold setter reads them on every call, so changing
        /// them changes the accepted range for all instances.
        /// </summary>
        public static float THRESHOLD_LOWER_BOUND = -100;
        public static float THRESHOLD_UPPER_BOUND = 100;
        public static float DEF_THRESHOLD = 0;

        /// <summary>
        /// Used by the parameterless constructor as its default minimum and maximum length.
        /// </summary>
        public static UInt16 MIN_LENGTH_LOWER_BOUND = 1;
        public static UInt16 MAX_LENGTH_LOWER_BOUND = 1;

        private ushort m_sensorType;
        public ushort Input
        {
            get
            {
                return m_input;
            }
            set
            {
                // Accepts only 1 or 2.
                if(value < INPUT_LOWER_BOUND || value > INPUT_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} must be between {1} and {2}.", "value", SENSOR_TYPE_LOWER_BOUND, SENSOR_TYPE_UPPER_BOUND));
                }
                m_input = value;
            }
        }
        public ushort SensorType
        {
            get
            {
                return m_sensorType;
            }
            set
            {
                if(value < SENSOR_TYPE_LOWER_BOUND || value > SENSOR_TYPE_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} must be between {1} and {2}.", "value", SENSOR_TYPE_LOWER_BOUND, SENSOR_TYPE_UPPER_BOUND));
                }
                m_sensorType = value;
            }
        }
        private ushort m_minLength;
        private ushort m_maxLength;
        private ushort m_input;
        private float m_threshold;
        public float Threshold
        {
            get
            {
                return m_threshold;
            }
            set
            {
                if (value < THRESHOLD_LOWER_BOUND || value > THRESHOLD_UPPER_BOUND)
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} must be between {1} and {2}.", "value", THRESHOLD_LOWER_BOUND, THRESHOLD_UPPER_BOUND));
                }
                m_threshold = (float)value;
            }
        }

        public ushort MinLength
        {
            get
            {
                return m_minLength;
            }
            set
            {
                // Must stay within 1..MaxLength; to raise the minimum above the current maximum,
                // raise MaxLength first.
                if (value < 1 || value > this.MaxLength)
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} must be between 1 and {1}.", "value", this.MaxLength));
                }
                m_minLength = value;
            }
        }
        public ushort MaxLength
        {
            get
            {
                return m_maxLength;
            }
            set
            {
                // Must be at least 1 and not below MinLength; to lower the maximum below the
                // current minimum, lower MinLength first.
                if (value < 1 || value < this.MinLength)
                {
                    throw new ArgumentOutOfRangeException(string.Format("{0} must be greater than max (1,{1}).", "value", this.MinLength));
                }
                m_maxLength = value;
            }
        }

        public MarkAlignmentBlock(float startGuideValue, float deltaGuideValue, ushort accTime, float constPlateAngle, float constPlateSpeed, ushort decTime,
            ushort input, ushort sensorType, ushort threshold, ushort minLength, ushort maxLength)
            : base(startGuideValue, deltaGuideValue, accTime, constPlateAngle, constPlateSpeed, decTime)
        {
            // The threshold argument is an unsigned integer widened to float, so only the 0 to 100
            // part of the setter's range can arrive through this constructor.
            Input = input;
            Threshold = threshold;
            SensorType = sensorType;
            // MaxLength is set before MinLength because MinLength still holds 0 here. Setting
            // MinLength first would compare it against a MaxLength of 0 and throw for any value of
            // 1 or more.
            MaxLength = maxLength;
            MinLength = minLength;
            BlockType = Isd510BlockType.MarkAlignmentBlock;
        }

        /// <summary>
        /// Defaults: start 0, delta 0.1, accel and decel time 5, plate angle 0, speed 0.1, input 1,
        /// sensor type 1, threshold 0, and lengths 1 and 1.
        /// </summary>
        public MarkAlignmentBlock() :
            this(0, (float)0.1, (UInt16)(5), 0, (float)0.1, (UInt16)(5), (UInt16)(1), (UInt16)(1), (UInt16)(0), (UInt16)(MIN_LENGTH_LOWER_BOUND), (UInt16)(MAX_LENGTH_LOWER_BOUND))
        {
        }

        /// <summary>
        /// Lists only the inherited constant-speed values, each with four significant digits in
        /// invariant culture; the mark settings are not printed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendFormat("MarkAlignmentBlock [StartGuideValue={0}, DeltaGuideValue={1}, AccTime={2}, ConstPlateAngle={3}, ConstPlateSpeed={4}, ...]",
                                  this.StartGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                  this.DeltaGuideValue.ToString("G4", CultureInfo.InvariantCulture),
                                  this.AccTime.ToString("G4", CultureInfo.InvariantCulture),
                                  this.ConstPlateAngleDeg.ToString("G4", CultureInfo.InvariantCulture),
                                  this.ConstPlateSpeedRps.ToString("G4", CultureInfo.InvariantCulture));
            return strBuilder.ToString();
        }
    }
}
