/*
 * Declares the flag and state enums and the callback delegates used for configuration parameters.
 * One Flags enum marks a parameter as concealed or as a member of one or more groups. Two further
 * enums give a value's state and whether the parameter is present in the configuration, and the
 * delegates carry a value state, a string value or a presence state.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    [Flags]
    public enum enumConfigOptionsAttributesParam
    {
        /// <summary>
        /// Because this member is zero, HasFlag(NoGroups) is true for every value, so a test for
        /// "no groups" must compare against zero.
        /// </summary>
        NoGroups = 0,
        Concealed = 1,
        FirstGroup = 0x00000002,
        SecondGroup = 0x00000004,
        ThirdGroup = 0x00000008,
        FourthGroup = 0x00000010,
        FifthGroup = 0x00000020,
        SixthGroup = 0x00000040,
        SeventhGroup = 0x00000080,
        EighthGroup = 0x00000100,
        NinthGroup = 0x00000200,
        Encoder11VGroup = 0x40000000,
    }

    public enum ParamConfigurationValueState
    {
        DefaultValue = 0x01,
        Dirty = 0x02,
        Consistent = 0x04,
        Invalid = 0x08
    }

    public enum ParamConfigurationState
    {
        InConfig,
        MissingFromConfig,
    }

    public delegate void ParamConfigurationPropertyValueStateUpdated(ParamConfigurationValueState state);

    public delegate void ParamConfigurationPropertyValueUpdated(string value);

    public delegate void ParamConfigurationPropertyStateChanged(ParamConfigurationState state);
}
