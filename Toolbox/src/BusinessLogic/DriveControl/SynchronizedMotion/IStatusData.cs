/*
 * Splits a 64-bit status value through Parse into a typed status code and three ushort parameters.
 * Each parameter comes with text describing both the parameter and its value. The generic
 * interface fixes the type of the status code.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IStatusData
    {
        void Parse(ulong value);
    }

    public interface IStatusData<T> : IStatusData
    {
        T StatusCode { get; }

        ushort Parameter1Value { get; }

        ushort Parameter2Value { get; }

        ushort Parameter3Value { get; }

        string Parameter1Description { get; }

        string Parameter2Description { get; }

        string Parameter3Description { get; }

        string Parameter1ValueDescription { get; }

        string Parameter2ValueDescription { get; }

        string Parameter3ValueDescription { get; }
    }
}
