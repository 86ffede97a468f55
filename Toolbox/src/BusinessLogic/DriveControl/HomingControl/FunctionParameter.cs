/*
 * Declares delegates that get, set, scale and unscale a typed parameter through double values.
 * IHomingParameter exposes a named parameter value both as a raw object and as a scaled double.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl
{
    delegate T ParameterGetter<T>();
    delegate void ParameterSetter<T>(T value);
    delegate double ParameterScaler<T>(T value);
    delegate T ParameterUnscaler<T>(double value);

    public interface IHomingParameter
    {
        string Name { get; }

        object ValueObject { get; set; }

        double ScaledValue { get; set; }
    }    
}
