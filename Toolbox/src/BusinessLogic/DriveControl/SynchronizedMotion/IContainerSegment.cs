/*
 * Declares a guide segment that holds its own time nodes and time segments. These collections are
 * read-only enumerables, changed only through the add, remove and clear methods. StartingNode
 * names the node where the segment begins.
 */
using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IContainerSegment : IGuideSegment, ISegment, IEquatable<ISegment>
    {
        IEnumerable<ITimeNode> TimeNodes { get; }
        IEnumerable<ITimeSegment> TimeSegments { get; }

        ushort StartingNode { get; set; }

        void AddTimeNode(ITimeNode node);
        void RemoveTimeNode(ITimeNode node, IEqualityComparer<ITimeNode> comparer = null);
        void ClearTimeNodes();
        void AddTimeSegment(ITimeSegment segment);
        void RemoveTimeSegment(ITimeSegment segment, IEqualityComparer<ITimeSegment> comparer = null);
        void ClearTimeSegments();
    }
}
