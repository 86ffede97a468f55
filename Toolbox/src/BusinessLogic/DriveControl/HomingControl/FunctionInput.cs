/*
 * Names the input kinds as byte codes 0 to 4, from Analog to Home.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl
{
    public enum FunctionInput : byte
    {
        Analog = 0,
        Digital = 1,
        LeftLimit = 2,
        RightLimit = 3,
        Home = 4
    }
}
