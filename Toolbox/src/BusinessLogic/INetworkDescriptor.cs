/*
 * Read-only description of a network: names, hardware identifiers and a uint baud rate.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public interface INetworkDescriptor
    {
        string NetName { get; }
        byte HardWare { get; }
        byte Hw { get; }    
        string HardWareName { get; }
        uint BaudRate { get; }
        string PhysicalHardwareName { get; }
    }
}
