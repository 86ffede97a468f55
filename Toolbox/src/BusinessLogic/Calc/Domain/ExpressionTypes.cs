/*
 * Codes for the operators, unary operators and value kinds of the calculation code, all internal
 * to this assembly.
 */
namespace Dorrevia.Toolbox.BusinessLogic.Calc.Domain
{
    /// <summary>
    /// Unknown is 18 rather than 0, so an unset BinaryExpressionType reads as And.
    /// </summary>
    internal enum BinaryExpressionType
    {
        And = 0,
        Or = 1,
        NotEqual = 2,
        LesserOrEqual = 3,
        GreaterOrEqual = 4,
        Lesser = 5,
        Greater = 6,
        Equal = 7,
        Minus = 8,
        Plus = 9,
        Modulo = 10,
        Div = 11,
        Times = 12,
        BitwiseOr = 13,
        BitwiseAnd = 14,
        BitwiseXOr = 15,
        LeftShift = 16,
        RightShift = 17,
        Unknown = 18
    }

    internal enum UnaryExpressionType
    {
        Not = 0,
        Negate = 1,
        BitwiseNot = 2
    }

    /// <summary>
    /// Inside this namespace an unqualified ValueType means this enum, not System.ValueType.
    /// </summary>
    internal enum ValueType
    {
        Integer = 0,
        String = 1,
        DateTime = 2,
        Float = 3,
        Boolean = 4
    }
}
