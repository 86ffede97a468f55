/*
 * Gives the direction of the master start distance as a byte code: Positive is 0 and Negative is
 * 1.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public enum MasterSyncDirection : byte
    {
        [Description("Master start distance is in the positive direction of the guide value")]
        Positive = 0,
        [Description("Master start distance is in the negative direction of the guide value")]
        Negative = 1
    }
}
