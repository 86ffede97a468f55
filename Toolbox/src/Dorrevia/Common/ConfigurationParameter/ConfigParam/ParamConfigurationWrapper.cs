/*
 * Callback signatures and states for whether a configuration parameter is present and what
 * condition its value is in.
 */
namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    public delegate void ParamConfigurationPropertyStateChanged(ParamConfigurationState state);
    public delegate void ParamConfigurationPropertyValueStateUpdated(ParamConfigurationValueState state);
    public delegate void ParamConfigurationPropertyValueUpdated(string value);

    public enum ParamConfigurationState
    {
        InConfig = 0,
        MissingFromConfig = 1
    }

    /// <summary>
    /// Values are powers of two but lack [Flags], so Dirty | Invalid is valid arithmetic yet prints
    /// as 10.
    /// </summary>
    public enum ParamConfigurationValueState
    {
        DefaultValue = 1,
        Dirty = 2,
        Consistent = 4,
        Invalid = 8
    }
}
