/*
 * Bit rates whose uint values equal the rate in bits per second; NONE is 0.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public enum enumBaudrate : uint
    {
        NONE = 0,
        Baud50K = 50000,
        Baud125K = 125000,
        Baud250K = 250000,
        Baud500K = 500000,
        Baud1M = 1000000,
    }
}
