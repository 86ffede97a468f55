/*
 * Holds one curve as ordered lists of segments and nodes, plus a name-to-ID map for each, and
 * serialises it into a byte image. Callers add segments and nodes, which registers their names and
 * IDs. They then call ComputeSegmentHeader and ComputeNodeListHeader, set ControlParameters, and
 * finally call GetBytes. The headers are snapshots that GetBytes does not refresh, so adding or
 * removing items afterwards leaves them stale until they are recomputed. IDs are either taken from
 * added items or generated by counters that skip IDs already present in the maps.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    public class CurveData : IsdCurve
    {
        internal List<Isd410Segment> segmentList;
        /// <summary>
        /// This wrapper is created once over segmentList in the constructor, so it reflects later
        /// adds and removes; NodeList instead wraps nodeList anew on each read.
        /// </summary>
        public readonly ReadOnlyCollection<Isd410Segment> SegmentList;

        internal List<Isd410Node> nodeList;
        public SegmentListHeader SegmentListHeader { get; internal set; }
        /// <summary>
        /// Controller settings from the curve header; GetBytes writes them first.
        /// </summary>
        public ControlParameters ControlParameters { get; set; }
        public NodeListHeader NodeListHeader { get; internal set; }

        public ReadOnlyCollection<Isd410Node> NodeList
        {
            get
            {
                return nodeList.AsReadOnly();
            }
        }

        internal Dictionary<string, ushort> m_nodeIds;
        internal Dictionary<string, ushort> m_segmentIds;
        /// <summary>
        /// Counters for ID generation; m_currentNodeId is also moved to the ID of each node added,
        /// while m_currentSegmentId changes only in GetOrCreateSegmentId.
        /// </summary>
        private ushort m_currentSegmentId;
        private ushort m_currentNodeId;

        public CurveData()
            : base(IsdCurveType.Isd410Curve)
        {
            m_segmentIds = new Dictionary<string, ushort>();
            m_nodeIds = new Dictionary<string, ushort>();
            this.segmentList = new List<Isd410Segment>();
            this.SegmentList = segmentList.AsReadOnly();
            this.nodeList = new List<Isd410Node>();
        }

        public void ComputeSegmentHeader()
        {
            // NumberOfSegments is the list count cast to ushort, and LengthInWords is the sum of
            // every segment's own length at the time of the call.
            SegmentListHeader = new SegmentListHeader
            {
                LengthInWords = SegmentLengthInWords,
                NumberOfSegments = (ushort)segmentList.Count
            };
        }

        public void ComputeNodeListHeader()
        {
            NodeListHeader = new NodeListHeader
            {
                LengthInWords = NodeLengthInWords,
                NumberOfNodes = (ushort)nodeList.Count
            };
        }

        public ushort SegmentLengthInWords
        {
            get
            {
                return (ushort)segmentList.Sum(
                    seg => seg.LengthInWords);
            }
        }

        public ushort NodeLengthInWords
        {
            get
            {
                return (ushort)nodeList.Sum(
                    node => node.LengthInWords);
            }
        }

        public IEnumerable<string> NodeNames
        {
            get { return m_nodeIds.Keys; }
        }

        public IEnumerable<string> SegmentNames
        {
            get { return m_segmentIds.Keys; }
        }

        /// <summary>
        /// A known name returns its stored ID; otherwise the counter is advanced until it reaches
        /// an ID that no name uses. Example: with the counter at 2 and ID 3 taken, the method
        /// returns 4 and leaves the counter at 4.
        /// </summary>
        public override ushort GetOrCreateNodeId(string nodeName)
        {
            if (!m_nodeIds.ContainsKey(nodeName))
            {
                ushort nodeId;
                do
                {
                    nodeId = ++m_currentNodeId;
                } while (m_nodeIds.ContainsValue(nodeId));
                m_nodeIds.Add(nodeName, nodeId);
                return nodeId;
            }
            else
            {
                return m_nodeIds[nodeName];
            }
        }

        /// <summary>
        /// Registering a name again with the same ID does nothing, and a different ID throws
        /// ArgumentException; a new name is added without checking whether another name already
        /// holds the ID.
        /// </summary>
        public override void AddExistingNodeId(string nodeName, ushort nodeId)
        {
            if (m_nodeIds.ContainsKey(nodeName))
            {
                if (m_nodeIds[nodeName] != nodeId)
                {
                    throw new ArgumentException();
                }
            }
            else
            {
                m_nodeIds.Add(nodeName, nodeId);
            }
        }

        /// <summary>
        /// Same scheme as GetOrCreateNodeId, applied to the segment map with its own counter.
        /// </summary>
        public override ushort GetOrCreateSegmentId(string segmentName)
        {
            if (!m_segmentIds.ContainsKey(segmentName))
            {
                ushort segmentId;
                do
                {
                    segmentId = ++m_currentSegmentId;
                } while (m_segmentIds.ContainsValue(segmentId));
                m_segmentIds.Add(segmentName, segmentId);
                return segmentId;
            }
            else
            {
                return m_segmentIds[segmentName];
            }
        }

        public override void AddExistingSegmentId(string segmentName, ushort segmentId)
        {
            if (m_segmentIds.ContainsKey(segmentName))
            {
                if (m_segmentIds[segmentName] != segmentId)
                {
                    throw new ArgumentException();
                }
            }
            else
            {
                m_segmentIds.Add(segmentName, segmentId);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name; the Try variants below return false
        /// instead.
        /// </summary>
        public ushort GetNodeId(string nodeName)
        {
            return m_nodeIds[nodeName];
        }

        public ushort GetSegmentId(string segmentName)
        {
            return m_segmentIds[segmentName];
        }

        public bool TryGetNodeId(string nodeName, out ushort nodeId)
        {
            return m_nodeIds.TryGetValue(nodeName, out nodeId);
        }

        public bool TryGetSegmentId(string segmentName, out ushort segmentId)
        {
            return m_segmentIds.TryGetValue(segmentName, out segmentId);
        }

        public bool ContainsNode(string nodeName)
        {
            return m_nodeIds.ContainsKey(nodeName);
        }

        public bool ContainsSegment(string segmentName)
        {
            return m_segmentIds.ContainsKey(segmentName);
        }





        /// <summary>
        /// Concatenates each segment's GetBytes output in list order; because the iterator is
        /// deferred, the list is read only when the result is enumerated.
        /// </summary>
        private IEnumerable<Byte> GetSegmentListBytes()
        {
            foreach (Isd410Segment seg in segmentList)
            {
                byte[] segBytes = seg.GetBytes();
                foreach (byte b in segBytes)
                {
                    yield return b;
                }
            }
        }

        private IEnumerable<Byte> GetNodeListBytes()
        {
            foreach (Isd410Node node in nodeList)
            {
                byte[] nodeBytes = node.GetBytes();
                foreach (byte b in nodeBytes)
                {
                    yield return b;
                }
            }
        }

        private UInt16 LengthInWords
        {
            get
            {
                // Total words after the ControlParameters block: the fixed 5 and 3 are added to
                // the segment and node lengths, so 20 segment words and 12 node words give 40.
                return (UInt16)(5 + SegmentLengthInWords + 3 + NodeLengthInWords);
            }
        }

        /// <summary>
        /// Four bytes: the constant 0x4000, then LengthInWords, each written as a UInt16 in machine
        /// byte order.
        /// </summary>
        private Byte[] GetStarHeader()
        {
            List<Byte> byteList = new List<byte>();
            byteList.AddRange(BitConverter.GetBytes((UInt16)(UInt16)0x4000));
            byteList.AddRange(BitConverter.GetBytes(LengthInWords));
            return byteList.ToArray();
        }

        public Byte[] GetBytes()
        {
            // ControlParameters and both headers must have been set before this call, since each
            // one is read unconditionally.
            byte[] controlParams = ControlParameters.GetBytes();
            byte[] starHeader = GetStarHeader();
            byte[] segmentListHeader = SegmentListHeader.GetBytes();
            IEnumerable<Byte> segmentList = GetSegmentListBytes();
            byte[] nodeListHeader = NodeListHeader.GetBytes();
            IEnumerable<Byte> nodeList = GetNodeListBytes();


            // Output order is control parameters, the 4-byte header, segment list header, segment
            // bytes, node list header and node bytes; the two deferred item enumerations run here.
            List<Byte> list = new List<byte>();
            list.AddRange(controlParams);
            list.AddRange(starHeader);
            list.AddRange(segmentListHeader);
            list.AddRange(segmentList);
            list.AddRange(nodeListHeader);
            list.AddRange(nodeList);

            return list.ToArray();
        }

        /// <summary>
        /// Adds a node to the curve.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="nodeName"></param>
        /// <returns>Returns true if the addition was successfull. Returns false if the node is null, the node is not of type Isd410Node or if a node with the given node name or nodeid already exists.</returns>
        public override bool AddNode(INode node, string nodeName)
        {
            // Rejects the node when either its name or its ID is already registered, so no two
            // nodes added this way share a name or an ID; on success the ID counter moves to this
            // node's ID.
            if (node == null || node as Isd410Node == null)
            {
                return false;
            }
            if (!m_nodeIds.ContainsKey(nodeName) && !m_nodeIds.ContainsValue(node.Id))
            {
                m_nodeIds.Add(nodeName, node.Id);
                m_currentNodeId = node.Id;
                nodeList.Add(node as Isd410Node);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Attemps to remove the node from the curve.
        /// </summary>
        /// <param name="node"></param>
        /// <returns>If the removal was success, returns true. If the node is null, the node is not of type Isd410Node or the node isn't found, returns false.</returns>
        public override bool RemoveNode(INode node)
        {
            if (node != null)
            {
                Isd410Node isdNode = node as Isd410Node;
                if (isdNode != null)
                {
                    // Lookup uses the node's NodeName property, not the name given to AddNode, so
                    // the two must agree for removal to succeed.
                    string nodeName = isdNode.NodeName;
                    if (m_nodeIds.ContainsKey(nodeName))
                    {
                        m_nodeIds.Remove(nodeName);
                        nodeList.Remove(isdNode);
                        return true;
                    }
                }
            }
            return false;
        }

        public override bool AddSegment(ISegment segment, string segmentName)
        {
            // Only the same instance is refused here; AddExistingSegmentId then throws if the name
            // already maps to another ID, in which case the list stays unchanged.
            if (segment == null || segment as Isd410Segment == null || segmentList.Contains(segment as Isd410Segment))
            {
                return false;
            }
            // The segment's name and ID are registered in the segment map here;
            // a conflicting ID throws.
            AddExistingSegmentId(segmentName, segment.Id);
            segmentList.Add(segment as Isd410Segment);
            return true;
        }
        
        public override bool RemoveSegment(ISegment segment)
        {
            if (segment == null || segment as Isd410Segment == null || !segmentList.Contains(segment as Isd410Segment))
            {
                return false;
            }
            // Only the list entry is removed; the name stays registered in the segment map.
            segmentList.Remove(segment as Isd410Segment);
            return true;
        }


        public string AsTrj 
        {
            get 
            {
                
                return "...";
            }
        }

        /// <summary>
        /// Maps old node IDs to new ones everywhere a node ID is stored: node IDs, each segment's
        /// succeeding node, a container segment's starting node, and the align segment's succeeding
        /// node in pattern-search and rectangle-mark segments. Each stored ID is looked up once
        /// against its old value, so swaps work: with {1→2, 2→1}, nodes 1 and 2 trade IDs. IDs
        /// missing from the map are left as they are, and the ID counter is not touched.
        /// </summary>
        internal void ReorderNodeIds(Dictionary<ushort, ushort> reorderValues)
        {
            foreach (Isd410Node node in nodeList)
            {
                if (reorderValues.ContainsKey(node.Id))
                {
                    node.ChangeId(reorderValues[node.Id]);                    
                }
            }
            foreach (Isd410Segment seg in segmentList)
            {
                if (reorderValues.ContainsKey(seg.SucceedingNodeId))
                {
                    seg.ChangeSucceedingNodeId(reorderValues[seg.SucceedingNodeId]);
                }
                if (seg is ContainerSegment)
                {
                    ContainerSegment cseg = seg as ContainerSegment;
                    if (reorderValues.ContainsKey(cseg.StartingNode))
                    {
                        cseg.StartingNode = reorderValues[cseg.StartingNode];
                    }
                }
                else if (seg is PatternSearchSegment)
                {
                    PatternSearchSegment pseg = seg as PatternSearchSegment;
                    if (reorderValues.ContainsKey(pseg.AlignSegment.SucceedingNodeId))
                    {
                        pseg.AlignSegment.ChangeSucceedingNodeId(reorderValues[pseg.AlignSegment.SucceedingNodeId]);
                    }
                }
                else if (seg is RectangleMarkSegment)
                {
                    RectangleMarkSegment rmseg = seg as RectangleMarkSegment;
                    if (reorderValues.ContainsKey(rmseg.AlignSegment.SucceedingNodeId))
                    {
                        rmseg.AlignSegment.ChangeSucceedingNodeId(reorderValues[rmseg.AlignSegment.SucceedingNodeId]);
                    }
                }
            }
            // Every name keeps its entry; each ID is replaced by its mapped value in a new
            // dictionary, which then replaces m_nodeIds.
            Dictionary<string, ushort> newDict = new Dictionary<string, ushort>();
            foreach (string k in m_nodeIds.Keys)
            {
                if (reorderValues.ContainsKey(m_nodeIds[k]))
                {
                    newDict.Add(k, reorderValues[m_nodeIds[k]]);
                }
                else
                {
                    newDict.Add(k, m_nodeIds[k]);
                }
            }
            m_nodeIds = newDict;
        }
    }
}
