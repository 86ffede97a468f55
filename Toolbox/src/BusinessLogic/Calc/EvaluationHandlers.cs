/*
 * Callback signatures that evaluate functions and parameters by name, plus option flags for
 * evaluation.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.Calc.Domain;

namespace Dorrevia.Toolbox.BusinessLogic.Calc
{
    internal delegate void EvaluateFunctionHandler(string name, FunctionArgs args);

    internal delegate void EvaluateParameterHandler(string name, ParameterArgs args);

    /// <summary>
    /// None is 1 rather than 0, so a zero value has no name, and None | IgnoreCase gives 3.
    /// </summary>
    [Flags]
    internal enum EvaluateOptions
    {
        None = 1,
        IgnoreCase = 2,
        NoCache = 4,
        IterateParameters = 8,
        RoundAwayFromZero = 16
    }
}
