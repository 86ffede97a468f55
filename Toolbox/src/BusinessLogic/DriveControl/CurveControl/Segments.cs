using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    #region Curve control segments

    /// <summary>
    /// Base of the curve segments; each writes identifier, length, segment number and succeeding
    /// node number as its first four words.
    /// </summary>
    public abstract class Isd410Segment : Segment
    {
        #region Header fields
        public SegmentType SegmentIdentifier { get; private set; }
        public string Name { get; private set; }
        public abstract ushort LengthInWords { get; }
        /// <summary>
        /// Byte size of the serialized segment; GetBytes implementations that allocate from it
        /// depend on LengthInWords being exact.
        /// </summary>
        public ushort LengthInBytes { get { return (ushort)(LengthInWords * 2); } }
        #endregion

        protected Isd410Segment(SegmentType segmentType, string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(segmentId, succeedingNodeId)
        {
            SegmentIdentifier = segmentType;
            Name = segmentName;
        }

        public abstract byte[] GetBytes();
    }

    public class GuidePoly : Isd410Segment, IGuidePoly
    {
        private List<float> m_coefficients = new List<float>();

        #region Header fields
        public float DeltaAngle { get; set; }
        /// <summary>
        /// One less than the coefficient count; with no coefficients the cast wraps to 65535.
        /// </summary>
        public ushort OrderOfPolynomial  { get { return (ushort) (m_coefficients.Count - 1); } }
        #endregion

        public System.Collections.ObjectModel.ReadOnlyCollection<float> Coefficients { get { return m_coefficients.AsReadOnly(); } internal set { m_coefficients = new List<float>(value); } }

        #region IGuidePoly
        // An SD-410 guide poly starts at its preceding node and is not scaled in Udu: only the
        // delta angle has a counterpart here.
        double IGuidePoly.DeltaAngleRev { get { return DeltaAngle / 360.0; } set { DeltaAngle = (float)(value * 360.0); } }
        int IGuidePoly.DeltaAngleUdu { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        double IGuidePoly.StartPositionDeg { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        double IGuidePoly.StartPositionRev { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        int IGuidePoly.StartPositionUdu { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        bool IGuidePoly.StartPosSpecified { get { return false; } set { throw new System.NotSupportedException(); } }
        #endregion
        /// <summary>
        /// Seven header words plus two words per float coefficient, e.g. a 5th-order polynomial
        /// with 6 coefficients gives 19 words (38 bytes).
        /// </summary>
        public override ushort LengthInWords { get { return (ushort)(m_coefficients.Count*2 + 7); } }

        public GuidePoly(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.SEGTYPE_GUIDEPOLY, segmentName, segmentId, succeedingNodeId)
        {
        }
        public void SetCoefficients(params float[] coefficients)
        {
            m_coefficients.Clear();
            m_coefficients.AddRange(coefficients);
        }
        public void SetCoefficients(params double[] coefficients)
        {
            SetCoefficients(coefficients.Select(d => (float)d).ToArray());
        }

        public override byte[] GetBytes()
        {
            var result = new byte[LengthInBytes];

            // Header
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesSegmentNr = System.BitConverter.GetBytes(Id);
            byte[] BytesSucceedingNodeNr = System.BitConverter.GetBytes(SucceedingNodeId);
            // The angle is written in revolutions: 90 degrees becomes 0.25.
            byte[] BytesDeltaAngle = System.BitConverter.GetBytes(DeltaAngle/360.0f);
            byte[] BytesOrderOfPolynomial = System.BitConverter.GetBytes(OrderOfPolynomial);

            BytesSegmentIdentifier.CopyTo(result, 0);
            BytesLengthInWords.CopyTo(result, 2);
            BytesSegmentNr.CopyTo(result, 4);
            BytesSucceedingNodeNr.CopyTo(result, 6);
            BytesDeltaAngle.CopyTo(result, 8);

            // The order goes at byte 12, right after the 4-byte float at 8; the coefficients
            // follow from byte 14 at 4-byte steps.
            BytesOrderOfPolynomial.CopyTo(result, 12);

            for (int i = 0; i < m_coefficients.Count; i++)
            {
                var bytes = System.BitConverter.GetBytes(m_coefficients[i]);
                bytes.CopyTo(result, 14 + 4 * i);
            }
            return result;
        }
    }

    public class AngleSegment : Isd410Segment, IAngleSegment
    {
        /// <summary>
        /// Written at byte 8 without any degree-to-revolution scaling.
        /// </summary>
        public float EpsilonOnExit { get; internal set; }
        /// <summary>
        /// The start and end accelerations and velocities always read as zero, and setting them has
        /// no effect.
        /// </summary>
        public float StartAcceleration
        {
            get { return 0; }
            set { }
        }
        public float EndAcceleration
        {
            get { return 0; }
            set { }
        }
        public float StartVelocity
        {
            get { return 0; }
            set { }
        }
        public float EndVelocity
        {
            get { return 0; }
            set { }
        }
        double IAngleSegment.StartAcceleration { get { return StartAcceleration; } set { StartAcceleration = (float)value; } }
        double IAngleSegment.EndAcceleration { get { return EndAcceleration; } set { EndAcceleration = (float)value; } }
        double IAngleSegment.StartVelocity { get { return StartVelocity; } set { StartVelocity = (float)value; } }
        double IAngleSegment.EndVelocity { get { return EndVelocity; } set { EndVelocity = (float)value; } }
        /// <summary>
        /// Header of four words plus one float is 6 words, matching the 12 bytes GetBytes writes.
        /// </summary>
        public override ushort LengthInWords { get { return 6; } }

        public AngleSegment(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.SEGTYPE_ANGLE, segmentName, segmentId, succeedingNodeId)
        { }

        public override byte[] GetBytes()
        {
            // Header
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords); // = 0x0006
            byte[] BytesSegmentNr = System.BitConverter.GetBytes(Id);
            byte[] BytesSucceedingNodeNr = System.BitConverter.GetBytes(SucceedingNodeId);
            byte[] BytesEpsilonOnExit = System.BitConverter.GetBytes(EpsilonOnExit);
            List<byte> resultList = new List<byte>();
            resultList.AddRange(BytesSegmentIdentifier);
            resultList.AddRange(BytesLengthInWords);
            resultList.AddRange(BytesSegmentNr);
            resultList.AddRange(BytesSucceedingNodeNr);
            resultList.AddRange(BytesEpsilonOnExit);
            return resultList.ToArray();
        }
    }

    public class ReturnSegment : Isd410Segment, IReturnSegment
    {
        #region Header fields
        public float DeltaEpsilonOnExit { get; internal set; }
        public float EndRotorAngle { get; set; }
        public ushort Partition { get; set; }
        double IReturnSegment.EndRotorAngle { get { return EndRotorAngle; } set { EndRotorAngle = (float)value; } }
        #endregion

        /// <summary>
        /// 4 header words, two floats of 2 words each and one ushort partition add up to 9 words.
        /// </summary>
        public override ushort LengthInWords { get { return 9; } }

        public ReturnSegment(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.SEGTYPE_RETURN, segmentName, segmentId, succeedingNodeId)
        { }

        public override byte[] GetBytes()
        {
            // Header
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesSegmentNr = System.BitConverter.GetBytes(Id);
            byte[] BytesSucceedingNodeNr = System.BitConverter.GetBytes(SucceedingNodeId);
            // The angle fields are written in revolutions, e.g. 180 degrees becomes 0.5.
            byte[] BytesDeltaEpsilonOnExit = System.BitConverter.GetBytes(DeltaEpsilonOnExit / 360.0f);
            byte[] BytesEndRotorAngle = System.BitConverter.GetBytes(EndRotorAngle / 360.0f);
            byte[] BytesPartition = System.BitConverter.GetBytes(Partition);

            // Assemble result
            List<byte> resultList = new List<byte>();
            resultList.AddRange(BytesSegmentIdentifier);
            resultList.AddRange(BytesLengthInWords);
            resultList.AddRange(BytesSegmentNr);
            resultList.AddRange(BytesSucceedingNodeNr);
            resultList.AddRange(BytesDeltaEpsilonOnExit);
            resultList.AddRange(BytesEndRotorAngle);
            resultList.AddRange(BytesPartition);
            return resultList.ToArray();
        }
    }

    /// <summary>
    /// The time nodes and segments held here are not part of its own bytes; only the header and the
    /// starting node number are written.
    /// </summary>
    public class ContainerSegment : Isd410Segment, IContainerSegment
    {
        private List<ITimeNode> m_timeNodes = new List<ITimeNode>();
        private List<ITimeSegment> m_timeSegments = new List<ITimeSegment>();

        public float DeltaEpsilonOnExit { get; internal set; }
        public ushort StartingNode { get; set; }
        /// <summary>
        /// 4 header words, one 2-word float and the starting node word make 7 words.
        /// </summary>
        public override ushort LengthInWords { get {var RuntimeResult = 7; return (ushort)RuntimeResult; } }

        public ContainerSegment(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.SEGTYPE_CONTAINER, segmentName, segmentId, succeedingNodeId)
        { }

        public IEnumerable<ITimeNode> TimeNodes
        {
            get { return m_timeNodes.AsReadOnly(); }
        }

        public IEnumerable<ITimeSegment> TimeSegments
        {
            get { return m_timeSegments.AsReadOnly(); }
        }

        public void AddTimeNode(ITimeNode node)
        {
            m_timeNodes.Add(node);
        }

        public void RemoveTimeNode(ITimeNode node)
        {
            m_timeNodes.Remove(node);
        }

        void IContainerSegment.RemoveTimeNode(ITimeNode node, IEqualityComparer<ITimeNode> comparer)
        {
            if (comparer == null)
            {
                RemoveTimeNode(node);
                return;
            }
            int index = m_timeNodes.FindIndex(n => comparer.Equals(n, node));
            if (index != -1)
            {
                m_timeNodes.RemoveAt(index);
            }
        }

        public void ClearTimeNodes()
        {
            m_timeNodes.Clear();
        }

        public void AddTimeSegment(ITimeSegment segment)
        {
            m_timeSegments.Add(segment);
        }

        public void RemoveTimeSegment(ITimeSegment segment)
        {
            m_timeSegments.Remove(segment);
        }

        void IContainerSegment.RemoveTimeSegment(ITimeSegment segment, IEqualityComparer<ITimeSegment> comparer)
        {
            if (comparer == null)
            {
                RemoveTimeSegment(segment);
                return;
            }
            int index = m_timeSegments.FindIndex(s => comparer.Equals(s, segment));
            if (index != -1)
            {
                m_timeSegments.RemoveAt(index);
            }
        }

        public void ClearTimeSegments()
        {
            m_timeSegments.Clear();
        }

        public override byte[] GetBytes()
        {
            // Header
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesSegmentNr = System.BitConverter.GetBytes(Id);
            byte[] BytesSucceedingNodeNr = System.BitConverter.GetBytes(SucceedingNodeId);
            // Degrees are written as revolutions, the same as in the return segment.
            byte[] BytesDeltaEpsilonOnExit = System.BitConverter.GetBytes(DeltaEpsilonOnExit / 360.0f);
            byte[] BytesStartingNode = System.BitConverter.GetBytes(StartingNode);

            // Assemble result
            List<byte> resultList = new List<byte>();
            resultList.AddRange(BytesSegmentIdentifier);
            resultList.AddRange(BytesLengthInWords);
            resultList.AddRange(BytesSegmentNr);
            resultList.AddRange(BytesSucceedingNodeNr);
            resultList.AddRange(BytesDeltaEpsilonOnExit);
            resultList.AddRange(BytesStartingNode);
            return resultList.ToArray();
        }
    }

    public class TimePoly : Isd410Segment, ITimePoly
    {
        private List<float> m_coefficients = new List<float>();
        public float DeltaEpsilonOnExit { get; internal set; }
        public ushort OrderOfPolynomial { get { return (ushort)(m_coefficients.Count - 1); } }

        // Interface property
        public int Duration { get { return 0; } set { } }
        public System.Collections.ObjectModel.ReadOnlyCollection<float> Coefficients
        {
            get { return m_coefficients.AsReadOnly(); }
            internal set { m_coefficients = new List<float>(value); }
        }
        System.Collections.ObjectModel.ReadOnlyCollection<double> ITimePoly.Coefficients { get { return m_coefficients.Select(c => (double)c).ToList().AsReadOnly(); } }

        /// <summary>
        /// Exactly six coefficients are required, so the order is always 5 and the length 19 words
        /// once set.
        /// </summary>
        public void SetCoefficients(params float[] coefficients)
        {
            if (coefficients.Length != 6)
                throw new System.ArgumentException();
            m_coefficients.Clear();
            m_coefficients.AddRange(coefficients);
        }
        public void SetCoefficients(params double[] coefficients)
        {
            if (coefficients.Length != 6)
                throw new System.ArgumentException();
            m_coefficients.Clear();
            m_coefficients.AddRange(coefficients.Select(c => (float)c));
        }

        public override ushort LengthInWords { get { return (ushort)(m_coefficients.Count*2 + 7); } }

        public TimePoly(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.SEGTYPE_TIMEPOLY, segmentName, segmentId, succeedingNodeId)
        { }

        /// <summary>
        /// Same layout as the guide polynomial, but the float at byte 8 is written without the
        /// degree-to-revolution scaling.
        /// </summary>
        public override byte[] GetBytes()
        {
            // Header
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesSegmentNr = System.BitConverter.GetBytes(Id);
            byte[] BytesSucceedingNodeNr = System.BitConverter.GetBytes(SucceedingNodeId);
            byte[] BytesDeltaEpsilonOnExit = System.BitConverter.GetBytes(DeltaEpsilonOnExit);
            byte[] BytesOrderOfPolynomial = System.BitConverter.GetBytes(OrderOfPolynomial);
            byte[] result = new byte[LengthInBytes];
            BytesSegmentIdentifier.CopyTo(result, 0);
            BytesLengthInWords.CopyTo(result, 2);
            BytesSegmentNr.CopyTo(result, 4);
            BytesSucceedingNodeNr.CopyTo(result, 6);
            BytesDeltaEpsilonOnExit.CopyTo(result, 8);
            BytesOrderOfPolynomial.CopyTo(result, 12);

            for (int i = 0; i < m_coefficients.Count; i++)
            {
                byte[] bytes = System.BitConverter.GetBytes(m_coefficients[i]);
                bytes.CopyTo(result, 14 + i * 4);
            }
            return result;
        }
    }

    /// <summary>
    /// Mostly serialized inside a rectangle mark segment, ahead of the mark's own words.
    /// </summary>
    public class AlignSegment : Isd410Segment
    {
        #region Header fields
        public float DeltaEpsilonOnExit { get; set; }
        public ushort SourceId { get; set; }
        public float CoefficientA1Scaled { get; set; }
        public override ushort LengthInWords {
            get
            {
                // 4 header words, two floats of 2 words each and the source id word add up to 9
                // words.
                return 9;
            }
        }
        public override byte[] GetBytes()
        {
            // Header
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesSegmentNr = System.BitConverter.GetBytes(Id);
            byte[] BytesSucceedingNodeNr = System.BitConverter.GetBytes(SucceedingNodeId);
            byte[] BytesDeltaEpsilonOnExit = System.BitConverter.GetBytes(DeltaEpsilonOnExit);
            byte[] BytesSourceId = System.BitConverter.GetBytes(SourceId);
            byte[] BytesCoefficientA1Scaled = System.BitConverter.GetBytes(CoefficientA1Scaled);
            List<byte> resultList = new List<byte>();
            resultList.AddRange(BytesSegmentIdentifier);
            resultList.AddRange(BytesLengthInWords);
            resultList.AddRange(BytesSegmentNr);
            resultList.AddRange(BytesSucceedingNodeNr);
            resultList.AddRange(BytesDeltaEpsilonOnExit);
            resultList.AddRange(BytesSourceId);
            resultList.AddRange(BytesCoefficientA1Scaled);
            return resultList.ToArray();
        }
        #endregion

        public AlignSegment(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.SEGTYPE_ALIGN, segmentName, segmentId, succeedingNodeId)
        {
        }
    }

    public class FlyingStopSegment : Isd410Segment, IFlyingStopSegment
    {
        private List<float> m_coefficients = new List<float>();
        public float DeltaEpsilonOnExit { get; internal set; }
        public float BrakeLength { get; set; }
        public float MaxConstDistance { get; set; }
        double IFlyingStopSegment.BrakeLength { get { return BrakeLength; } set { BrakeLength = (float)value; } }
        // MaxConstDistance is kept in degrees; the brake distance has no counterpart in an SD-410 curve.
        double IFlyingStopSegment.MaxConstDistanceRev { get { return MaxConstDistance / 360.0; } set { MaxConstDistance = (float)(value * 360.0); } }
        double IFlyingStopSegment.BrakeDist { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        public ushort OrderOfPolynomial { get { return (ushort)(m_coefficients.Count - 1); } }
        public System.Collections.ObjectModel.ReadOnlyCollection<float> Coefficients
        {
            get { return m_coefficients.AsReadOnly(); }
            internal set { m_coefficients = new List<float>(value); }
        }
        /// <summary>
        /// Nine header words plus two per coefficient; six coefficients give 21 words.
        /// </summary>
        public override ushort LengthInWords { get { return (ushort)(m_coefficients.Count*2 + 9); } }

        /// <summary>
        /// The float overload and the double overload both require six coefficients, so the two
        /// give the same length.
        /// </summary>
        public void SetCoefficients(params float[] coefficients)
        {
            if (coefficients.Length != 6)
                throw new System.ArgumentException();
            m_coefficients.Clear();
            m_coefficients.AddRange(coefficients);
        }
        public void SetCoefficients(params double[] coefficients)
        {
            if (coefficients.Length != 6)
                throw new System.ArgumentException();
            m_coefficients.Clear();
            m_coefficients.AddRange(coefficients.Select(c => (float)c));
        }
        public override byte[] GetBytes()
        {
            // Header
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            byte[] BytesLengthInWords = System.BitConverter.GetBytes(LengthInWords);
            byte[] BytesSegmentNr = System.BitConverter.GetBytes(Id);
            byte[] BytesSucceedingNodeNr = System.BitConverter.GetBytes(SucceedingNodeId);
            byte[] BytesDeltaEpsilonOnExit = System.BitConverter.GetBytes(DeltaEpsilonOnExit);
            // Degrees are scaled to a 16-bit full turn, e.g. 90 degrees gives 16384; 360 degrees
            // or more does not fit in the ushort cast.
            byte[] BytesBreakLength = System.BitConverter.GetBytes((ushort)(BrakeLength * 65536.0/360.0));
            byte[] BytesMaxConstDistance = System.BitConverter.GetBytes((ushort)(MaxConstDistance * 65536.0/360.0));
            byte[] BytesOrderOfPolynomial = System.BitConverter.GetBytes(OrderOfPolynomial);
            List<byte> resultList = new List<byte>();
            resultList.AddRange(BytesSegmentIdentifier);
            resultList.AddRange(BytesLengthInWords);
            resultList.AddRange(BytesSegmentNr);
            resultList.AddRange(BytesSucceedingNodeNr);
            resultList.AddRange(BytesDeltaEpsilonOnExit);
            resultList.AddRange(BytesBreakLength);
            resultList.AddRange(BytesMaxConstDistance);
            resultList.AddRange(BytesOrderOfPolynomial);

            for (int i = 0; i < m_coefficients.Count; i++)
            {
                byte[] BytesCoefficient = System.BitConverter.GetBytes(m_coefficients[i]);
                resultList.AddRange(BytesCoefficient);
            }

            return resultList.ToArray();
        }

        public FlyingStopSegment(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.SEGTYPE_FLYINGSTOP, segmentName, segmentId, succeedingNodeId)
        {
        }
    }

    /// <summary>
    /// Edge type that this code never serializes; LengthInWords and GetBytes both throw.
    /// </summary>
    public class FbiEdge : Isd410Segment
    { 
        public override ushort LengthInWords
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        public override byte[] GetBytes()
        {
            throw new System.NotSupportedException();
        }

        internal FbiEdge(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.EDGETYPE_FBI, segmentName, segmentId, succeedingNodeId)
        {
        }
    }

    /// <summary>
    /// Like FbiEdge, this edge cannot be serialized; its length and bytes both throw.
    /// </summary>
    public class FbiPolyEdge :Isd410Segment
    {
        public override ushort LengthInWords
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public override byte[] GetBytes()
        {
            throw new System.NotSupportedException();
        }

        internal FbiPolyEdge(string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.EDGETYPE_FBIPOLY, segmentName, segmentId, succeedingNodeId)
        {
        }
    }

    public class RectangleMarkSegment : Isd410Segment, IRectangleMarkSegment
    {
        #region Header fields
        public ushort Threshold { get; internal set; }
        public ushort MinimumLength { get; internal set; }
        public ushort MaximumLength { get; internal set; }
        public AlignSegment AlignSegment { get; internal set; }
        /// <summary>
        /// Counts the five mark words together with the attached align segment's words, e.g. 5 + 9
        /// = 14; AlignSegment must not be null.
        /// </summary>
        public override ushort LengthInWords { get { return (ushort)(5 + AlignSegment.LengthInWords); } }
        #endregion

        public int Duration { get { return 0; } set { } }

        public override byte[] GetBytes()
        {
            // The align segment is added to the rectangle mark!!!
            byte[] BytesSegmentIdentifier = System.BitConverter.GetBytes((ushort)SegmentIdentifier);
            // The written length covers only the mark's own 5 words; the align segment has its own
            // length word.
            byte[] BytesLengthInWords = System.BitConverter.GetBytes((ushort)(LengthInWords - AlignSegment.LengthInWords));
            byte[] BytesThreshold = System.BitConverter.GetBytes(Threshold);
            byte[] BytesMinimumLength = System.BitConverter.GetBytes(MinimumLength);
            byte[] BytesMaximumLength = System.BitConverter.GetBytes(MaximumLength);
            byte[] RetVal = new byte[(LengthInWords - AlignSegment.LengthInWords) * 2];
            BytesSegmentIdentifier.CopyTo(RetVal, 0);
            BytesLengthInWords.CopyTo(RetVal, 2);
            BytesThreshold.CopyTo(RetVal, 4);
            BytesMinimumLength.CopyTo(RetVal, 6);
            BytesMaximumLength.CopyTo(RetVal, 8);
            var bytesAlignSegment = AlignSegment.GetBytes();
            byte[] RetValWithAlignSegment = new byte[RetVal.Length + bytesAlignSegment.Length];
            // The align segment's bytes come first and the mark's own 10 bytes follow.
            bytesAlignSegment.CopyTo(RetValWithAlignSegment, 0);
            RetVal.CopyTo(RetValWithAlignSegment, bytesAlignSegment.Length);
            return RetValWithAlignSegment;
        }


        public RectangleMarkSegment(AlignSegment alignSegment, string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.DETTYPE_RECT, segmentName, segmentId, succeedingNodeId)
        {
            AlignSegment = alignSegment;
        }
    }
    #endregion
}
