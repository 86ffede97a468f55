// Temporary build bridge (helper "core"): the DriveControlDs402 member DriveDevice calls, until
// src/BusinessLogic/DriveControl/DriveControlDs402.cs compiles; Removes.Core.props then drops
// this file.
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    public abstract class DriveControlDs402
    {
        internal static void Clean()
        {
        }
    }
}
