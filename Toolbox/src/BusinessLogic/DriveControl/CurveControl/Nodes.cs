using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    #region Curve control nodes

    /// <summary>
    /// Base of the curve nodes; each subclass writes itself as little-endian 16-bit words, with
    /// identifier, length and node number as the first three words.
    /// </summary>
    public abstract class Isd410Node : SynchronizedMotion.Node
    {
        List<ushort> m_segmentIdsToFollow;

        #region Header fields
        public SegmentType NodeIdentifier { get; private set; }
        public ushort Identifier { get { return (ushort)NodeIdentifier; } }
        public abstract ushort LengthInWords { get; }
        public string NodeName { get; private set; }
        public bool IsSilent { get; private set; }
        #endregion
        /// <summary>
        /// The setter copies the given sequence, so later changes to the caller's collection do not
        /// reach the node.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ushort> SegmentIdsToFollow { get { return m_segmentIdsToFollow.AsReadOnly(); } internal set { m_segmentIdsToFollow = new List<ushort>(value); } }

        public abstract float SlavePosDeg { get; set; }

        protected Isd410Node(SegmentType nodeType, bool isSilent, string nodeName, ushort nodeId)
            : base(nodeId)
        {
            NodeIdentifier = nodeType;
            IsSilent = isSilent;
            NodeName = nodeName;
            m_segmentIdsToFollow = new List<ushort>();
        }

        /// <summary>
        /// Cast to ushort; with more than 65535 ids the count wraps and no longer matches the ids
        /// written.
        /// </summary>
        public ushort SegmentIdsCount { get { return (ushort)m_segmentIdsToFollow.Count; } }
        public abstract byte[] GetBytes();

    }
    public class GuideNode : Isd410Node, SynchronizedMotion.IGuideNode
    {
        public ushort PhiZero { get; internal set; }
        /// <summary>
        /// Five header words plus one word per following segment id, e.g. three ids give 8 words
        /// (16 bytes).
        /// </summary>
        public override ushort LengthInWords { get { return (ushort)(5 + SegmentIdsCount); } }

        /// <summary>
        /// The master position is kept as whole degrees; the setter truncates the fraction, and
        /// values outside 0..65535 do not survive the ushort cast.
        /// </summary>
        public float MasterPosDeg { get { return (float)PhiZero; } set { PhiZero = (ushort)value; } }
        /// <summary>
        /// One revolution is 360 degrees, so 1.5 revolutions is stored as 540.
        /// </summary>
        public float MasterPosRev { get { return MasterPosDeg/360.0f; } set { MasterPosDeg = value * 360.0f; } }

        public override float SlavePosDeg { get; set;}

        /// <summary>
        /// SD-410 curves are not scaled in Udu; the value is kept apart from the degree position.
        /// </summary>
        public int MasterPosUdu { get; set; }
        double SynchronizedMotion.IGuideNode.MasterPosDeg { get { return MasterPosDeg; } set { MasterPosDeg = (float)value; } }
        double SynchronizedMotion.IGuideNode.MasterPosRev { get { return MasterPosRev; } set { MasterPosRev = (float)value; } }

        public GuideNode(bool isSilent, string nodeName, ushort nodeId)
            : base(isSilent ? SegmentType.NODETYPE_GUIDENODE_SILENT : SegmentType.NODETYPE_GUIDENODE, isSilent, nodeName, nodeId)
        {
        }

        /// <summary>
        /// Layout: identifier, length, node number, PhiZero, id count, then the ids, all at 2-byte
        /// steps; with no ids the result is exactly 10 bytes.
        /// </summary>
        public override byte[] GetBytes()
        {
            byte[] BytesNodeIdentifier = System.BitConverter.GetBytes((ushort)NodeIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesNodeNr = System.BitConverter.GetBytes(Id);
            byte[] BytesPhiZero = System.BitConverter.GetBytes(PhiZero);
            byte[] BytesNumberOfSegmentsToFollow = System.BitConverter.GetBytes(SegmentIdsCount);
            byte[] BytesSegmentIdsToFollow = new byte[SegmentIdsToFollow.Count * 2];
            for (int i = 0; i < SegmentIdsToFollow.Count; i++)
            {
                ushort segId = SegmentIdsToFollow[i];
                byte[] bytes = System.BitConverter.GetBytes(segId);
                bytes.CopyTo(BytesSegmentIdsToFollow, i*2);
            }
            // The 10 header bytes match the 5 words counted by LengthInWords, so both must change
            // together.
            byte[] result = new byte[10 + BytesSegmentIdsToFollow.Length];
            BytesNodeIdentifier.CopyTo(result, 0);
            BytesLengthInWords.CopyTo(result, 2);
            BytesNodeNr.CopyTo(result, 4);
            BytesPhiZero.CopyTo(result, 6);
            BytesNumberOfSegmentsToFollow.CopyTo(result, 8);
            BytesSegmentIdsToFollow.CopyTo(result, 10);
            return result;
        }
    }

    public class TimeNode : Isd410Node, SynchronizedMotion.ITimeNode
    {
        public override ushort LengthInWords { get { return (ushort)(5 + SegmentIdsCount); } }
        public ushort RunTimePrecedingSegmentMs { get; internal set; }

        /// <summary>
        /// The time is stored as whole milliseconds; the fraction is truncated and values above
        /// 65535 do not survive the ushort cast.
        /// </summary>
        public float Time { get { return (float)RunTimePrecedingSegmentMs; } set { RunTimePrecedingSegmentMs = (ushort)value; } }
        double SynchronizedMotion.ITimeNode.Time { get { return Time; } set { Time = (float)value; } }

        public override float SlavePosDeg { get; set; }
        
        public TimeNode(bool isSilent, string nodeName, ushort nodeId)
            : base(isSilent ? SegmentType.NODETYPE_TIMENODE_SILENT : SegmentType.NODETYPE_TIMENODE, isSilent, nodeName, nodeId)
        {
        }

        /// <summary>
        /// Same layout as the guide node, with the preceding run time in place of PhiZero at byte
        /// offset 6.
        /// </summary>
        public override byte[] GetBytes()
        {
            byte[] BytesNodeIdentifier = System.BitConverter.GetBytes((ushort)NodeIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesNodeNr = System.BitConverter.GetBytes(Id);
            byte[] BytesRunTimePrecedingSegmentMs = System.BitConverter.GetBytes(RunTimePrecedingSegmentMs);
            byte[] BytesNumberOfSegmentsToFollow = System.BitConverter.GetBytes(SegmentIdsCount);
            byte[] BytesSegmentIdsToFollow = new byte[SegmentIdsToFollow.Count * 2];
            for (int i = 0; i < SegmentIdsToFollow.Count; i++)
            {
                ushort segId = SegmentIdsToFollow[i];
                byte[] bytes = System.BitConverter.GetBytes(segId);
                bytes.CopyTo(BytesSegmentIdsToFollow, i * 2);
            }
            byte[] result = new byte[10 + BytesSegmentIdsToFollow.Length];
            BytesNodeIdentifier.CopyTo(result, 0);
            BytesLengthInWords.CopyTo(result, 2);
            BytesNodeNr.CopyTo(result, 4);
            BytesRunTimePrecedingSegmentMs.CopyTo(result, 6);
            BytesNumberOfSegmentsToFollow.CopyTo(result, 8);
            BytesSegmentIdsToFollow.CopyTo(result, 10);
            return result;
        }
    }

    #endregion
}
