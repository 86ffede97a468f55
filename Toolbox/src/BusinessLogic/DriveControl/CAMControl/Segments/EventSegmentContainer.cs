using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments
{
    /// <summary>
    /// Contains one or more event segments and defines a starting time node.
    /// </summary>
    public class EventSegmentContainer : Isd510GuideSegment, IContainerSegment
    {      
        /// <summary>
        /// Time node where the event container starts.
        /// </summary>
        public ushort StartingNode { get; set; }

        /// <summary>
        /// Creates an container where event segments can be added and a starting event time node is defined.
        /// </summary>
        /// <param name="segmentId">ID of the segment.</param>
        /// <param name="succeedingNodeId">ID of the node at the end of the segment.</param>
        /// <param name="precedingNodeId">ID of the node at the start of the segment.</param>
        /// <param name="startActionIds">IDs of actions that are stated in the beginning of the segment.</param>
        /// <param name="endActionIds">IDs of actions that stated in the end of the segment.</param>
        public EventSegmentContainer(ushort segmentId, ushort succeedingNodeId, ushort precedingNodeId,
            IEnumerable<ushort> startActionIds, IEnumerable<ushort> endActionIds)
            : base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
        {
            // The read-only views below wrap these lists without copying them, so later adds,
            // removes and clears show through them. Replacing either list would leave its view
            // pointing at the old one.
            m_timeNodes = new List<ITimeNode>();
            // Holds the same content as TimeNodes, but as a field that exposes the one wrapper
            // created here.
            timeNodes = m_timeNodes.AsReadOnly();

            m_timeSegments = new List<ITimeSegment>();
            timeSegments = m_timeSegments.AsReadOnly();
        }

        /// <summary>
        /// All time nodes that may be used in the container.
        /// </summary>
        public IEnumerable<ITimeNode> TimeNodes
        {
            // Each read returns a new read-only wrapper over the live list. Callers cannot modify
            // it, but they see later changes, and adding or removing while they enumerate makes
            // the enumeration throw.
            get { return m_timeNodes.AsReadOnly(); }
        }

        /// <summary>
        /// The time nodes of the container.
        /// </summary>
		private List<ITimeNode> m_timeNodes;

        /// <summary>
        /// Read-only view on the time nodes of the container.
        /// </summary>
        public readonly ReadOnlyCollection<ITimeNode> timeNodes;

        /// <summary>
        /// Adds a time node to the event segment.
        /// </summary>
        /// <param name="node">Node that will be added to the collection of time nodes.</param>
        public void AddTimeNode(ITimeNode node)
        {
            // Duplicates are checked with the default equality of the node, so adding a node
            // already present does nothing. The first insertion keeps its position.
            if(!m_timeNodes.Contains(node))
            {
                m_timeNodes.Add(node);
            }
        }

        /// <summary>
        /// Removes a time node from the segment.
        /// </summary>
        /// <param name="node">Node that will be removed from the segment.</param>
        /// <param name="comparer">If specified this comparer will be used to determine if the selected node already exist in this container.</param>
        public void RemoveTimeNode(ITimeNode node, IEqualityComparer<ITimeNode> comparer = null)
        {
            if(comparer != null)
            {
                // With a comparer, only the first matching node is removed. FindIndex returns -1
                // when nothing matches, and then the list is left untouched.
                var index = m_timeNodes.FindIndex(n => comparer.Equals(n, node));

                if(index != -1)
                {
                    m_timeNodes.RemoveAt(index);
                }
            }
            else
            {
                // Without a comparer, default equality decides. Only the first match is removed,
                // and a node that is not present is ignored without error.
                m_timeNodes.Remove(node);
            }            
        }

        /// <summary>
        /// Removes all time nodes from the segment.
        /// </summary>
        public void ClearTimeNodes()
        {
            // Only the list is emptied. StartingNode keeps its value.
            m_timeNodes.Clear();
        }

        /// <summary>
        /// All time segments that are placed within the container.
        /// </summary>
        public IEnumerable<ITimeSegment> TimeSegments
        {
            get { return m_timeSegments.AsReadOnly(); }
        }

        /// <summary>
        /// The time segments of the container.
        /// </summary>
		private List<ITimeSegment> m_timeSegments;

        /// <summary>
        /// Read-only view on the time segments of the container.
        /// </summary>
        public readonly ReadOnlyCollection<ITimeSegment> timeSegments;

        /// <summary>
        /// Adds a time segment to the segment container.
        /// </summary>
        /// <param name="segment">Time segment that will be added to the collection of time segments.</param>
        public void AddTimeSegment(ITimeSegment segment)
        {
            // Segments use the same rule as nodes: default equality, so adding a segment already
            // present does nothing.
            if(!m_timeSegments.Contains(segment))
            {
                m_timeSegments.Add(segment);
            }
        }

        /// <summary>
        /// Removes a time segment from the container..
        /// </summary>
        /// <param name="segment">Segment that will be removed from the container.</param>
        /// <param name="comparer">If specified this comparer will be used to determine if the selected segment already exist in this container.</param>
        public void RemoveTimeSegment(ITimeSegment segment, IEqualityComparer<ITimeSegment> comparer = null)
        {
            if(comparer != null)
            {
                // With a comparer, only the first matching segment is removed. A missing segment
                // leaves the list as it is.
                var index = m_timeSegments.FindIndex(s => comparer.Equals(s, segment));

                if(index != -1)
                {
                    m_timeSegments.RemoveAt(index);
                }
            }
            else
            {
                // Without a comparer, default equality decides, and a segment that is not present
                // is ignored without error.
                m_timeSegments.Remove(segment);
            }            
        }

        /// <summary>
        /// Removes all time segments from the event container.
        /// </summary>
        public void ClearTimeSegments()
        {
            m_timeSegments.Clear();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Unlike the other segments, this prints StartingNode instead of a start position.
            return string.Format("EventSegmentContainer: ID={0}, precNode={1}, succNode={2}, startEventNode={3}", Id, PrecedingNodeId, SucceedingNodeId, StartingNode);
        }
    }
}
