/*
 * Declares the callbacks that report a configuration parameter's state, a new value or a value
 * state, plus the two states a parameter can be in and a set of option flags.
 */
using System;
using System.Windows.Forms;
using Dorrevia.Toolbox.Controls.FileHandling;
using Dorrevia.Toolbox.Pcan.Can;
using Dorrevia.Toolbox.Controls;
using Dorrevia.Toolbox.BusinessLogic.CANopen;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.CANopen;
using Dorrevia.Toolbox.Application;
using Dorrevia.Toolbox.BusinessLogic.EDS;

namespace Dorrevia.Toolbox.BusinessLogic.ConfigParam
{
    public delegate void ParamConfigurationPropertyStateChanged(ParamConfigurationState state);
    public delegate void ParamConfigurationPropertyValueUpdated(string value);
    public delegate void ParamConfigurationPropertyValueStateUpdated(ParamConfigurationValueState state);
    public enum ParamConfigurationState
    {
        InConfig,
        MissingFromConfig
    }
    /// <summary>
    /// Each option holds its own bit, so options combine with bitwise OR; for example FirstGroup |
    /// Concealed is 0x3.
    /// </summary>
    [FlagsAttribute]
    public enum enumConfigOptionsAttributesParam
    {
        Concealed = 0x00000001,
        FirstGroup = 0x00000002,
        SecondGroup = 0x00000004
    }
}
