using NCalc;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    /// <summary>
    /// Rated drive values that scaling expressions refer to by the names scalingInfo_01 to
    /// scalingInfo_07.
    /// </summary>
    public class ScalingInfo
    {
        public float MaximumConfiguredSpeed;
        public float MeasurementLimitCurrent;
        public float MeasurementLimitVoltage;
        public float SpeedRangeMargin;
        public float StatorLegResistance;
        public ushort PolePairs;
        public float MaxCurrentBrake;

        public float this[string s]
        {
            get
            {
                if (s.Equals("scalingInfo_01"))
                    return this.MaximumConfiguredSpeed;
                if (s.Equals("scalingInfo_02"))
                    return this.MeasurementLimitCurrent;
                if (s.Equals("scalingInfo_03"))
                    return this.MeasurementLimitVoltage;
                if (s.Equals("scalingInfo_04"))
                    return this.SpeedRangeMargin;
                if (s.Equals("scalingInfo_05"))
                    return this.StatorLegResistance;
                if (s.Equals("scalingInfo_06"))
                    return this.PolePairs;
                if (s.Equals("scalingInfo_07"))
                    return this.MaxCurrentBrake;
                // Unknown names give 1.0, so an expression using an unlisted scalingInfo name
                // keeps that factor neutral instead of throwing.
                return 1.0f;
            }
        }
    }

    public class SignalDescriptor
    {
        /// <summary>
        /// Finds the scalingInfo_NN tokens that GetMultiplier has to fill in before evaluating.
        /// </summary>
        static readonly Regex odeRegex = new Regex("scalingInfo_[0-9]{2}");
        internal List<string> m_scalingVars = new List<string>();

        internal SignalDescriptor(string name, string unitName, uint signalId)
        {
            this.Name = name;
            this.UnitName = unitName;
            this.SignalId = signalId;
        }

        /// <summary>
        /// Doesn't include any formatting or scaling related things.
        /// </summary>
        public string Name { get; set; }
        public string NameForChart
        {
            get
            {
                if (this.Tag == null)
                    return VisibleShortName;
                return VisibleShortName + " (" + this.Tag.ToString() + ")";
            }
        }
        public string VisibleShortName { get; set; }
        public string VisibleLongName { get; set; }
        /// <summary>
        /// Kann zurückgeführt werden auf den entsprechenden Wert der 'Prefix'-Enumeration, ist aber der 'eigentliche' Wert.
        /// </summary>
        public string UnitName { get; set; }
        public uint SignalId { get; set; }
        public TaskLevel TaskLevel { get; set; }
        /// <summary>
        /// Is based on whether the corresponding variable is an enumeration type or not.
        /// If it's unsigned, there's no negative direction.
        /// </summary>
        public bool IsSigned { get; set; }
        /// <summary>
        /// The purpose of this property is to determine if a signal should be displayed on a chart or
        /// if it should be displayed just the same but further down the chart.
        /// </summary>
        public bool Advanced { get; set; }
        public bool UnitNoPrefix { get; set; }
        /// <summary>
        /// Serves to validate (and later scale, too) targets for write/monitor variable methods.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public double DefaultMultiplier { get; set; }
        internal Expression ScalingExpression { get; private set; }
        internal string ScalingExpressionString
        {
            set
            {
                this.ScalingExpression = new Expression(value);

                // Tokens are appended without clearing, so setting the string again keeps earlier
                // names; a token that occurs twice is listed twice, which only assigns the same
                // value twice.
                foreach (Match match in odeRegex.Matches(value))
                {
                    this.m_scalingVars.Add(match.Value);
                }
            }
        }
        /// <summary>
        /// Binds the current ScalingInfo values into the expression and returns the result as a
        /// double. For example, "scalingInfo_02 / 32768" with MeasurementLimitCurrent = 16 gives
        /// 0.00048828125.
        /// </summary>
        public double GetMultiplier(ScalingInfo scalingInfo)
        {

            foreach (var variable in m_scalingVars)
            {
                this.ScalingExpression.Parameters[variable] = scalingInfo[variable];
            }

            var result = this.ScalingExpression.Evaluate();

            // Evaluate returns a boxed value, and unboxing needs the exact type, so float and int
            // are unboxed first and then widened. Any other type must be a double or the cast
            // throws.
            if (result.GetType() == typeof(float))
                return (float)result;
            else if (result.GetType() == typeof(int))
                return (int)result;
            else return (double)result;
        }
        public object Tag { get; set; }

        public SignalDescriptor Clone()
        {
            // Shallow copy: m_scalingVars and ScalingExpression are shared, so GetMultiplier on
            // the clone rebinds parameters on the original's expression.
            return this.MemberwiseClone() as SignalDescriptor;
        }

        public override bool Equals(object obj)
        {

            if (obj is SignalDescriptor && (obj as SignalDescriptor).SignalId == this.SignalId)
            {
                // A missing Tag acts as a wildcard, so equality is not transitive across
                // differently tagged copies. GetHashCode uses only SignalId, which keeps equal
                // objects on equal hashes.
                if ((obj as SignalDescriptor).Tag == null || this.Tag == null)
                    return true;

                // Tags are compared by reference, so equal boxed values count as different.
                if ((obj as SignalDescriptor).Tag == this.Tag)
                    return true;

                return false;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.SignalId.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
