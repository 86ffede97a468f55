/*
 * Holds the data points of a basic cam profile and moves them to and from XML, in either
 * revolution-based or integer UDU positions depending on the curve sub type. Nodes are kept in one
 * private list, which is exposed read-only and fed by AddNode and by ParseSpecific. Segments are
 * not stored: segment add and remove calls always fail. Node ids come from a per-instance counter
 * that is reset from the list's highest id, and segment ids come from one counter shared by every
 * instance. On save, the points are sorted by master position and rotated so that FirstNode is
 * written first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public sealed class BasicCamProfile : CamProfile
    {
        /// <summary>
        /// Used for every floating-point attribute written on save, giving nine significant digits
        /// in invariant culture.
        /// </summary>
        private const string FORMAT_STRING = "G9";

        private readonly List<BasicCamDataPoint> m_dataPoints;

        /// <summary>
        /// Wraps m_dataPoints without copying, so it shows later adds and removes but cannot change
        /// the list.
        /// </summary>
        public readonly ReadOnlyCollection<BasicCamDataPoint> dataPoints;

        /// <summary>
        /// Next node id to hand out; GetOrCreateNodeId, AddNode and AddExistingNodeId overwrite it.
        /// </summary>
        private ushort m_currentNodeId;
        /// <summary>
        /// Static, so all profiles share one segment id sequence for the life of the process.
        /// </summary>
        private static ushort m_idInc;

        /// <summary>
        /// Point that serialization puts first; ParseSpecific sets it to the first parsed point,
        /// and GetSortedDataPoints resets it when it is null or no longer in the list.
        /// </summary>
        public BasicCamDataPoint FirstNode { get; set; }

        public BasicCamProfile(string filename, IsdCurveSubType subType = IsdCurveSubType.Standard) : base(filename, IsdCurveType.Isd510BasicCamProfile, subType)
        {
            m_dataPoints = new List<BasicCamDataPoint>();
            dataPoints = m_dataPoints.AsReadOnly();
        }

        /// <summary>
        /// Rejects null, other node types and points the list already contains by default equality,
        /// and records the added node's id as the current id, even if that id is lower.
        /// </summary>
        public override bool AddNode(INode node)
        {
            if (node != null && node is BasicCamDataPoint && !m_dataPoints.Contains(node as BasicCamDataPoint))
            {
                m_currentNodeId = node.Id;
                m_dataPoints.Add(node as BasicCamDataPoint);
                return true;
            }

            return false;
        }

        /// <summary>
        /// With a comparer, only the first match is removed; without one, List.Remove uses the
        /// point's default equality. Other node types always return false.
        /// </summary>
        public override bool RemoveNode(INode node, IEqualityComparer<INode> comparer = null)
        {
            if (node != null && node is BasicCamDataPoint)
            {
                if (comparer != null)
                {
                    var nodeIndex = m_dataPoints.FindIndex(n => comparer.Equals(n, node));

                    if (nodeIndex != -1)
                    {
                        m_dataPoints.RemoveAt(nodeIndex);
                        return true;
                    }
                }
                else
                {
                    return m_dataPoints.Remove(node as BasicCamDataPoint);
                }
            }

            return false;
        }

        public override bool AddSegment(ISegment segment)
        {
            return false;
        }

        public override bool RemoveSegment(ISegment segment, IEqualityComparer<ISegment> comparer = null)
        {
            return false;
        }

        /// <summary>
        /// Ignores the old counter and restarts from the highest stored id: with ids 3 and 7 it
        /// returns 8 and leaves the counter at 9. On an empty list it returns 0 and leaves the
        /// counter at 1.
        /// </summary>
        public override ushort GetOrCreateNodeId()
        {
            ushort nodeid;
            if (m_dataPoints.Count == 0)
            {
                m_currentNodeId = 0;
            }
            else
            {
                nodeid = m_dataPoints.Select(pt => pt.Id).Max();
                m_currentNodeId = ++nodeid;
            }

            return m_currentNodeId++;
        }

        /// <summary>
        /// Only ever raises the counter: with the counter at 5, id 9 sets it to 10, while ids 5 or
        /// lower change nothing.
        /// </summary>
        public override void AddExistingNodeId(ushort nodeId)
        {
            if (nodeId > m_currentNodeId)
            {
                m_currentNodeId = ++nodeId;
            }
        }

        /// <summary>
        /// Returns the lowest id not in use, filling gaps: with ids 0, 1 and 3 it returns 2. It
        /// does not touch m_currentNodeId.
        /// </summary>
        public override ushort GetFreeNodeId()
        {
            ushort nodeId = 0;
            while (ContainsNodeId(nodeId))
            {
                nodeId++;
            }

            return nodeId;
        }

        public bool ContainsNodeId(ushort nodeId)
        {
            foreach (BasicCamDataPoint n in m_dataPoints)
            {
                if (n.Id == nodeId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Pre-increment, so the first id handed out in the process is 1.
        /// </summary>
        public override ushort GetOrCreateSegmentId()
        {
            return ++m_idInc;
        }

        public override void AddExistingSegmentId(ushort segmentId)
        {
        }

        public override ushort GetFreeSegmentId()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds to the points already present and does not clear them. Any exception, such as a
        /// missing element or attribute or an unparsable number, is caught and turns into false,
        /// possibly after some points were already added.
        /// </summary>
        protected override bool ParseSpecific(XmlDocument xmlDoc, bool strict = false)
        {
            try
            {
                // Falls back to the UDU element name whatever the sub type; if neither element
                // exists, the loop below throws on null and the parse returns false.
                XmlNode namedNode = xmlDoc[CAM_PROFILE_STRING][BASIC_CAM_STRING];

                if (namedNode == null)
                {
                    namedNode = xmlDoc[CAM_PROFILE_STRING][UDU_BASIC_CAM_STRING];
                }

                foreach (var child in namedNode.ChildNodes)
                {
                    // Text and comment nodes are skipped, and any other node that is not an
                    // element fails the whole parse.
                    if (!(child is XmlText || child is XmlComment))
                    {
                        XmlElement childElement = null;

                        if (child is XmlElement)
                        {
                            childElement = child as XmlElement;
                        }
                        else
                        {
                            // Invalid XML file
                            return false;
                        }

                        // Elements with other names are ignored.
                        if (childElement.Name == "dataPoint")
                        {
                            float velocity = float.Parse(childElement.Attributes["vel"].Value, CultureInfo.InvariantCulture);
                            // The stored acceleration is the file value divided by 360, so "720"
                            // becomes 2; SerializeSpecific multiplies by 360 again.
                            float acceleration = float.Parse(childElement.Attributes["acc"].Value, CultureInfo.InvariantCulture) / 360.0f;

                            if (CurveSubType == IsdCurveSubType.Udu)
                            {
                                // UDU positions must be integers; a decimal value throws and fails
                                // the parse.
                                var masterPos = int.Parse(childElement.Attributes["masterPos"].Value, CultureInfo.InvariantCulture);
                                var slavePos = int.Parse(childElement.Attributes["slavePos"].Value, CultureInfo.InvariantCulture);

                                // Each point gets the highest stored id plus one, so points parsed
                                // into an empty profile are numbered 0, 1, 2 in document order.
                                BasicCamDataPoint curveNode = new BasicCamDataPoint(GetOrCreateNodeId())
                                {
                                    MasterPosUdu = masterPos,
                                    SlavePosUdu = slavePos,
                                    Acceleration = acceleration,
                                    Velocity = velocity
                                };

                                m_dataPoints.Add(curveNode);
                            }
                            else
                            {
                                float masterPos = float.Parse(childElement.Attributes["masterPos"].Value, CultureInfo.InvariantCulture);
                                float slavePos = float.Parse(childElement.Attributes["slavePos"].Value, CultureInfo.InvariantCulture);

                                BasicCamDataPoint curveNode = new BasicCamDataPoint(GetOrCreateNodeId())
                                {
                                    MasterPosRev = masterPos,
                                    SlavePosRev = slavePos,
                                    Acceleration = acceleration,
                                    Velocity = velocity
                                };

                                m_dataPoints.Add(curveNode);
                            }
                        }
                    }
                }

                // The first point in document order becomes FirstNode, which keeps the saved start
                // point on a later save.
                if (m_dataPoints.Count > 0)
                {
                    this.FirstNode = m_dataPoints[0];
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a new list and leaves m_dataPoints unchanged. With master positions 10, 20, 30
        /// and FirstNode at 20, the result is 20, 30, 10.
        /// </summary>
        private List<BasicCamDataPoint> GetSortedDataPoints()
        {
            if (m_dataPoints.Count == 0)
            {
                return new List<BasicCamDataPoint>();
            }

            // A FirstNode that is not in the list is dropped, so the lowest master position leads.
            if (FirstNode != null && !m_dataPoints.Contains(FirstNode))
            {
                FirstNode = null;
            }

            List<BasicCamDataPoint> sortedList = new List<BasicCamDataPoint>(m_dataPoints);

            // Standard profiles sort on degrees and all other sub types on UDU positions;
            // List.Sort is not stable, so points with equal master positions may come out in any
            // order.
            if (CurveSubType == IsdCurveSubType.Standard)
            {
                sortedList.Sort(delegate (BasicCamDataPoint gn1, BasicCamDataPoint gn2)
                {
                    if (gn1.MasterPosDeg < gn2.MasterPosDeg)
                        return -1;
                    else if (gn1.MasterPosDeg > gn2.MasterPosDeg)
                        return 1;
                    else
                        return 0;
                });
            }
            else
            {
                sortedList.Sort(delegate (BasicCamDataPoint gn1, BasicCamDataPoint gn2)
                {
                    if (gn1.MasterPosUdu < gn2.MasterPosUdu)
                        return -1;
                    else if (gn1.MasterPosUdu > gn2.MasterPosUdu)
                        return 1;
                    else
                        return 0;
                });
            }

            if (FirstNode == null)
            {
                // A null FirstNode becomes the point with the lowest master position, and this
                // choice stays set on the profile.
                FirstNode = sortedList[0];
            }

            int indexFirstNode = sortedList.IndexOf(FirstNode);

            if (indexFirstNode == -1)
            {
                indexFirstNode = 0;
            }

            // Copies the tail from FirstNode onward and then the head before it, which rotates the
            // sorted list.
            List<BasicCamDataPoint> orderedList = new List<BasicCamDataPoint>();

            for (int i = indexFirstNode; i < sortedList.Count; ++i)
            {
                orderedList.Add(sortedList[i]);
            }

            for (int i = 0; i < indexFirstNode; ++i)
            {
                orderedList.Add(sortedList[i]);
            }

            return orderedList;
        }

        /// <summary>
        /// Needs the root cam profile element to be present already; if it is missing, the null
        /// access throws and the method returns false.
        /// </summary>
        protected override bool SerializeSpecific(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
                return false;

            try
            {
                var isdNode = xmlDoc[CAM_PROFILE_STRING];
                XmlElement basicCamNode;

                if (CurveSubType == IsdCurveSubType.Udu)
                {
                    basicCamNode = xmlDoc.CreateElement(UDU_BASIC_CAM_STRING);
                }
                else
                {
                    basicCamNode = xmlDoc.CreateElement(BASIC_CAM_STRING);
                }

                var sortedList = GetSortedDataPoints();

                foreach (var dataPoint in sortedList)
                {
                    XmlNode currentDataPointNode = xmlDoc.CreateElement("dataPoint");

                    XmlAttribute masterPosAttribute = xmlDoc.CreateAttribute("masterPos");
                    XmlAttribute slavePosAttribute = xmlDoc.CreateAttribute("slavePos");
                    XmlAttribute velocityAttribute = xmlDoc.CreateAttribute("vel");
                    XmlAttribute accelerationAttribute = xmlDoc.CreateAttribute("acc");

                    if (CurveSubType == IsdCurveSubType.Udu)
                    {
                        // UDU integers are written with plain invariant formatting and revolution
                        // values with nine significant digits, matching what ParseSpecific reads
                        // back for each sub type.
                        masterPosAttribute.Value = dataPoint.MasterPosUdu.ToString(CultureInfo.InvariantCulture);
                        slavePosAttribute.Value = dataPoint.SlavePosUdu.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        masterPosAttribute.Value = dataPoint.MasterPosRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
                        slavePosAttribute.Value = dataPoint.SlavePosRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
                    }

                    velocityAttribute.Value = dataPoint.Velocity.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
                    // Multiplied back by 360 in double precision to undo the division made on
                    // load.
                    accelerationAttribute.Value = (dataPoint.Acceleration * 360.0d).ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                    currentDataPointNode.Attributes.Append(masterPosAttribute);
                    currentDataPointNode.Attributes.Append(slavePosAttribute);
                    currentDataPointNode.Attributes.Append(velocityAttribute);
                    currentDataPointNode.Attributes.Append(accelerationAttribute);

                    basicCamNode.AppendChild(currentDataPointNode);
                }

                // The profile element is attached only after all points have been built, so a
                // failure partway leaves the document unchanged.
                isdNode.AppendChild(basicCamNode);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
