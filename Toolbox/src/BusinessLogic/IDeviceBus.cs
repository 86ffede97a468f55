/*
 * Exposes a bus's type and whether process data is enabled.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public interface IDeviceBus
    {
        enumBusType BusType { get; }
        bool ProcessDataEnabled { get; }
    }

}
