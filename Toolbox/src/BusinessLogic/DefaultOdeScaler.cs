/*
 * Builds a numeric scaling factor for object dictionary entries from an NCalc expression string.
 * ScalingManager keeps an ordered list of scaler prototypes; GetScaler asks each prototype in turn
 * whether it accepts an expression and lets the first match create a fresh instance. A
 * DefaultOdeScaler instance resolves each "[ode_XXXX.S]" parameter to a device entry through
 * EvaluateEntry. ScalingFactor reads the current values of those entries into the expression and
 * evaluates it. Scale multiplies an entry's raw value by that factor, and ReverseScale divides by
 * it.
 */
using Dorrevia.Toolbox.Util;
using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.OutputWindow;
using NCalc;
using System.Text.RegularExpressions;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Static factory for ode scalers
    /// </summary>
    [System.Runtime.Remoting.Contexts.Synchronization(false)]
    public static class ScalingManager
    {
        /// <summary>
        /// Order is priority: GetScaler walks this list front to back, so a scaler registered
        /// earlier wins over a more general one registered later.
        /// </summary>
        private static List<IOdeScaler> registeredScalerPrototypes = new List<IOdeScaler>();

        /// <summary>
        /// The factor group scaler takes the factor_pos/vel/acc expressions; the default scaler
        /// matches every expression without "[" and so comes last.
        /// </summary>
        static ScalingManager()
        {
            RegisterScaler(DriveControl.FactorGroupScaler.Prototype);
            RegisterScaler(DefaultOdeScaler.Prototype);
        }

        /// <summary>
        /// Returns true only when the prototype was newly added. A prototype already present (by
        /// Equals) is rejected with false and keeps its original position in the order.
        /// </summary>
        public static bool RegisterScaler(IOdeScaler prototype)
        {
            try
            {
                if (!registeredScalerPrototypes.Contains(prototype))
                {
                    registeredScalerPrototypes.Add(prototype);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a new instance from the first prototype whose MatchesExpression accepts the
        /// expression, or null when none does. With the static constructor's order, "[factor_pos]"
        /// goes to the factor group scaler, and "[ode_2000.05] * 2" falls through to the default
        /// scaler.
        /// </summary>
        public static IOdeScaler GetScaler(string expression)
        {
            foreach (IOdeScaler prototype in registeredScalerPrototypes)
            {
                if (prototype.MatchesExpression(expression))
                {
                    return prototype.CreateInstance(expression);
                }
            }
            return null;
        }
    }

    // This is the default scaler, not to be confused with the general dynamic XML scaler
#pragma warning disable CA1001 // Types that own disposable fields should be disposable
    internal class DefaultOdeScaler : IOdeScaler
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    {
        private static IOdeScaler prototype;
        /// <summary>
        /// The prototype is created lazily with the constant expression "1 * 1". It only serves as
        /// a matcher and factory in ScalingManager; real scalers come from CreateInstance.
        /// </summary>
        public static IOdeScaler Prototype
        {
            get
            {
                if (prototype == null) prototype = new DefaultOdeScaler("1 * 1");
                return prototype;
            }
        }

        private Expression m_scalingExpression;
        /// <summary>
        /// Keyed by the full regex match text, for example "ode_2000.05". That text is also the
        /// NCalc parameter name, so the bracketed name in the expression maps directly to its
        /// entry.
        /// </summary>
        private Dictionary<string, ODEBasic> m_scalingEntries;

        public string ScalingExpression(ODEBasic ode)
        {
            return m_scalingExpression.ExpressionString;
        }

        public IEnumerable<ODEBasic> ScalingParameters
        {
            get
            {
                return m_scalingEntries.Values;
            }
        }

        public bool IsIdentity
        {
            get
            {
                return ScalingFactor == 1.0;
            }
        }

        /// <summary>
        /// Without resolved entries the expression is treated as a constant: "1 * 1" yields 1, so
        /// IsIdentity is true. Otherwise each entry's current raw value is assigned to the
        /// parameter of the same name before every evaluation, so the factor follows later device
        /// reads. An evaluation failure is logged and falls back to 1.0.
        /// </summary>
        public double ScalingFactor
        {
            get
            {
                if (m_scalingEntries.Count == 0)
                {
                    object result = m_scalingExpression.Evaluate();
                    if (result.GetType() == typeof(float))
                        return (float)result;

                    return Convert.ToDouble(result);
                }
                else
                {
                    try
                    {
                        foreach (KeyValuePair<string, ODEBasic> entry in m_scalingEntries)
                        {
                            m_scalingExpression.Parameters[entry.Key] = entry.Value.ValueObj;
                        }
                        return Convert.ToDouble(m_scalingExpression.Evaluate());
                    }
                    catch (Exception e)
                    {
                        StandardOutput.WriteLine(OutputWindow.OutputType.Error, LoggingLevel.HighLevel, "Error reading the scaling expression for the object. Please check the expression and the specified parameters. Exception message: {0}\n", e.Message);
                        return 1.0;
                    }
                }
            }
        }

        public DefaultOdeScaler(string scalingExpression)
        {
            m_scalingEntries = new Dictionary<string, ODEBasic>();
            m_scalingExpression = new Expression(scalingExpression);
        }

        /// <summary>
        /// With a factor of 0.1 and a raw value of 250, the result is 25. A factor of exactly 1
        /// returns the raw value converted to double.
        /// </summary>
        public double Scale<T>(ObjectDictionaryEntry<T> ode)
        {
            double scalingFactor = ScalingFactor;
            if (scalingFactor == 1)
                return Convert.ToDouble(ode.Value);
            return scalingFactor * Convert.ToDouble(ode.Value);
        }

        public T ReverseScale<T>(ObjectDictionaryEntry<T> ode, double value)
        {
            double scalingfactor = ScalingFactor;
            // A factor of 1 converts the value passed in without scaling.
            if (scalingfactor == 1)
                return (T)Convert.ChangeType(value, typeof(T));
            // Example: a factor of 0.5 and a value of 35000 give 70000. If the managed size is 2,
            // overflowMagnitude is 2^16 = 65536, and the remainder 4464 is converted to T.
            double reverseScalingFactor = 1 / scalingfactor;
            int managedSize = GenericsHelper.GetManagedSize(typeof(T));
            // Using base 2 to disregard higher orders most and least significance.
            double overflowMagnitude = Math.Pow(2, 8*managedSize); // Magnitude of overflow value ("size" of the type).
            double limitedValue = (reverseScalingFactor * value) % overflowMagnitude;
            return (T)Convert.ChangeType(limitedValue, typeof(T));
        }

        /// <summary>
        /// Accepts an expression only if every "[" is immediately followed by "ode_". An expression
        /// with no brackets at all is accepted, which is why this scaler must be registered last.
        /// </summary>
        public bool MatchesExpression(string expression)
        {
            int index = -1;
            do
            {
                index = expression.IndexOf('[', index + 1);
                if (index != -1)
                {
                    if (!expression.Substring(index + 1, 4).Equals("ode_"))
                    {
                        return false;
                    }
                }
            } while (index != -1);
            return true;

        }

        public IOdeScaler CreateInstance(string expression)
        {
            return new DefaultOdeScaler(expression);
        }

        /// <summary>
        /// Matches "ode_" followed by four hex digits, one separator character and one or two
        /// decimal digits. The hex part becomes the index and the decimal part the subindex.
        /// </summary>
        public static readonly Regex odeRegex = new Regex(@"ode_[0-9A-Fa-f]{4}.[0-9]{1,2}");
        /// <summary>
        /// Must run before ScalingFactor can use parameters, since it fills m_scalingEntries. For
        /// "ode_2000.05" it looks up index 0x2000, subindex 5 on the device. A name that appears
        /// more than once in the expression is looked up only on its first occurrence.
        /// </summary>
        public void EvaluateEntry(ODEBasic ode, Device device, string expression)
        {
            MatchCollection mc = odeRegex.Matches(expression);
            foreach (Match m in mc)
            {
                string key = m.Value.Replace("ode_", string.Empty);
                string[] tokens = key.Split(new char[] { '.' });
                ushort index = Convert.ToUInt16(tokens[0], 16);
                byte subindex = Convert.ToByte(tokens[1]);
                ODMultiplexer mux = new ODMultiplexer(index, subindex);

                if (!m_scalingEntries.ContainsKey(m.Value))
                {
                    ODEBasic newEntry;
                    device.TryGetParameter(mux, out newEntry);
                    m_scalingEntries.Add(m.Value, newEntry);
                }
            }
        }
    }
}
