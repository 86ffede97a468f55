/*
 * Converts object dictionary entry values to and from scaled doubles by expression; Scale maps an
 * entry to a double, and ReverseScale maps a double back to the entry's type T.
 */
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public interface IOdeScaler
    {
        string ScalingExpression(ODEBasic ode);
        IEnumerable<ODEBasic> ScalingParameters { get; }
        double Scale<T>(ObjectDictionaryEntry<T> ode);
        T ReverseScale<T>(ObjectDictionaryEntry<T> ode, double value);
        bool IsIdentity { get; }
        bool MatchesExpression(string expression);
        IOdeScaler CreateInstance(string expression);
        void EvaluateEntry(ODEBasic ode, Device device, string expression);
    }
}
