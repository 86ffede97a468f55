/*
 * Lists the ways gear synchronisation can reach the master, as byte codes 0 to 3 with Description
 * texts. ShortestWay is 0 and therefore the default value.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public enum GearSyncMode : byte
    {
        [Description("Synchronize shortest way")]
        ShortestWay = 0,
        [Description("Synchronize according to catch up mode")]
        CatchUp = 1,
        [Description("Synchronize according to slow down mode")]
        SlowDown = 2,
        [Description("Velocity controlled synchronization (Gear In functionality)")]
        GearIn = 3,
    }
}
