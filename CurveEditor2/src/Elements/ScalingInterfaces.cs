using System;
using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Master scaling of a CAM profile as the property grid edits it.
    /// </summary>
    public interface IMasterScaling : IMasterScalingNumDenom
    {
        void ResetToDefaultValues();
    }

    /// <summary>
    /// Slave scaling of a CAM profile as the property grid edits it.
    /// </summary>
    public interface ISlaveScaling : ISlaveScalingNumDenom
    {
        void ResetToDefaultValues();
    }

    /// <summary>
    /// The master and slave scaling of a CAM profile.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IScalingContainer
    {
        IMasterScaling MasterScaling { get; }

        ISlaveScaling SlaveScaling { get; }
    }

    /// <summary>
    /// UDU guide value range (Gmin..Gmax) of a basic CAM profile.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IGuideValueRange
    {
        event EventHandler GuideValueRangeChanged;

        int? Gmin { get; set; }

        int? Gmax { get; set; }

        void ResetToDefaultValues();
    }

    /// <summary>
    /// UDU modulo range (Mmin..Mmax) of a basic CAM profile; both 0 means no modulo range.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IModuloRange
    {
        event EventHandler ModuloRangeChanged;

        int? Mmin { get; set; }

        int? Mmax { get; set; }

        void ResetToDefaultValues();
    }

    /// <summary>
    /// The UDU master factor group of a basic CAM profile.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IMasterFactorGroupContainer
    {
        event EventHandler MasterFactorGroupChanged;

        IGuideValueRange GuideValueRange { get; }

        IModuloRange ModuloRange { get; }

        bool EnableUDUModuloRange { get; set; }
    }

    /// <summary>
    /// The two control parameter sets of a CAM profile.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IControlParameterContainer
    {
        IControlParametersGuiWrapper ControlParameterSet1 { get; }

        IControlParametersGuiWrapper ControlParameterSet2 { get; }
    }

    /// <summary>
    /// One control parameter set as the property grid and the wizard edit it. A gain set to null
    /// leaves the whole set undefined (not exported); a null lag limit leaves the following error
    /// undefined.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IControlParametersGuiWrapper
    {
        float? PositionP { get; set; }

        float? PositionI { get; set; }

        float? PositionD { get; set; }

        float? SpeedFFW { get; set; }

        float? SpeedP { get; set; }

        float? SpeedI { get; set; }

        float? SpeedD { get; set; }

        float? Inertia { get; set; }

        float? MaxLagError { get; set; }

        ushort? MaxLagTime { get; set; }

        bool IsDefined { get; set; }

        void ResetToDefaultValues();
    }
}
