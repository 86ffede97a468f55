/*
 * Transfer direction: None 0, Get 1, Put 2; zero means none.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public enum FileTransferOperation
    {
        None = 0,
        Get,
        Put
    }
}
