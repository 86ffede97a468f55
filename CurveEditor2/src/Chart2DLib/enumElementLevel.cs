/*
 * Enums selecting which chart axis applies and integer or float values.
 */
namespace Chart2DLib
{
    public enum enumAxis
    {
        X,
        Y,
        Both
    }

    public enum enumAxisType
    {
        Integer,
        Float
    }
}
