namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    /// <summary>
    /// Header that comes before the segment list on the drive: identifier, total length and segment
    /// count, 6 bytes.
    /// </summary>
    public class SegmentListHeader
    {
        public readonly SegmentType SegmentIdentifier = SegmentType.SEGMENTLIST;
        public ushort LengthInWords { get; internal set; }
        public ushort NumberOfSegments { get; internal set; }
        public byte[] GetBytes()
        {
            byte[] BytesSegmentListIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            // The written length adds the header's own 3 words to the list's content length, e.g.
            // 40 content words are written as 43.
            byte[] BytesLengthInWords = System.BitConverter.GetBytes((ushort)(LengthInWords + 3)); // = LengthInWords + 3
            byte[] BytesSegmentListSize = System.BitConverter.GetBytes(NumberOfSegments);
            byte[] result = new byte[6];
            BytesSegmentListIdentifier.CopyTo(result, 0);
            BytesLengthInWords.CopyTo(result, 2);
            BytesSegmentListSize.CopyTo(result, 4);
            return result;
        }
    }

    /// <summary>
    /// Header that comes before the node list; laid out the same way as the segment list header.
    /// </summary>
    public class NodeListHeader
    {
        public readonly SegmentType NodeIdentifier = SegmentType.NODELIST;
        public ushort LengthInWords { get; internal set; }
        public ushort NumberOfNodes { get; internal set; }

        public byte[] GetBytes()
        {
            byte[] BytesNodeListIdentifier = System.BitConverter.GetBytes((ushort)NodeIdentifier);
            // As with the segment list, the 3 header words are counted in the written length.
            byte[] BytesLengthInWords = System.BitConverter.GetBytes((ushort)(LengthInWords + 3)); // = LengthInWords + 3
            byte[] BytesNodeListSize = System.BitConverter.GetBytes(NumberOfNodes);
            byte[] result = new byte[6];
            BytesNodeListIdentifier.CopyTo(result, 0);
            BytesLengthInWords.CopyTo(result, 2);
            BytesNodeListSize.CopyTo(result, 4);
            return result;
        }
    }
}
