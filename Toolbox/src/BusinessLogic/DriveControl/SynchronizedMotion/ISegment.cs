/*
 * Gives each segment an ID, the ID of the node that follows it, and a default flag.
 */
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{

    public interface ISegment : IEquatable<ISegment>
    {
        ushort Id { get; set; }
        ushort SucceedingNodeId { get; set; }

        bool Default { get; set; }
    }

}
