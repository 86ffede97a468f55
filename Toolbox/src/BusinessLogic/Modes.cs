/*
 * Transfer modes with explicit codes; Unknown is 0 and so the unset value.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public enum Modes
    {
        Unknown = 0,
        NetAscii = 1,
        Octet = 2,
        Mail = 3
    }
}
