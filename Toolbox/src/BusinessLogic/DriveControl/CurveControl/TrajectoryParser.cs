/*
 * Turns a semicolon-separated trajectory text file into a CurveData object holding control
 * parameters, segments and nodes, and builds the matching binary image along the way. TrjParser
 * walks the lines once. A PARAM line fills the control parameters, and the SEGMENTLIST and
 * NODELIST sections hand each entry to a type-specific parser that converts angles, scales
 * polynomial coefficients, registers the object in the shared CurveData and serializes it. Names
 * become numeric ids through the CurveData, and node ids are remapped afterwards to their order in
 * the node list. PatternSearchSegment loads and normalizes a detection mask from a filter file
 * found relative to the parsed file's directory, and serializes itself behind its align segment;
 * IdleSegment is a header-only edge.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.OutputWindow;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    /// <summary>
    /// Segment that searches for a detection pattern. The detection mask is loaded from a filter file;
    /// the segment is transmitted together with its preceding align segment.
    /// </summary>
    public class PatternSearchSegment : Isd410Segment, IPatternSearchSegment
    {
        /// <summary>
        /// Holds the mask coefficients. After FilterFile loads a file they are already mean-free
        /// and scaled to the 16-bit fixed-point range written by GetBytes, while the Coefficients
        /// setter stores its values unchanged.
        /// </summary>
        private List<float> m_coefficients = new List<float>();

        /// <summary>
        /// The align segment is kept here rather than added to the segment list. LengthInWords and
        /// GetBytes both dereference it, so it must not be null.
        /// </summary>
        public PatternSearchSegment(AlignSegment alignSegment, string segmentName, ushort segmentId, ushort succeedingNodeId)
            : base(SegmentType.DETTYPE_PATTERN, segmentName, segmentId, succeedingNodeId)
        {
            AlignSegment = alignSegment;
        }

        public AlignSegment AlignSegment { get; internal set; }
        public ushort SubSample {get; internal set;}
        /// <summary>
        /// Given in percent; GetBytes maps it to the signed 16-bit range, so 50 becomes 16384.
        /// </summary>
        public float Threshold{ get; internal set; }
        public ushort CheckLength { get; internal set; }
        /// <summary>
        /// Number of coefficients minus one, with an empty list giving 0 instead of wrapping the
        /// ushort to 65535.
        /// </summary>
        public ushort OrderOfPolynomial
        {
            get
            {
                if (m_coefficients.Count == 0)
                    return 0;
                return (ushort)(m_coefficients.Count - 1);
            }
        }

        /// <summary>
        /// The getter wraps the current list, so a view taken before FilterFile or this setter
        /// replaces the list keeps showing the old values; the setter copies its input.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<float> Coefficients
        {
            get
            {
                return m_coefficients.AsReadOnly();
            }
            internal set
            {
                m_coefficients = new List<float>(value);
            }
        }

        private string m_filterFile;

        /// <summary>
        /// Keeps the text as given but resolves a relative path against
        /// TrjParser.CurrentTrjFilepath, so the directory of the most recently parsed trajectory
        /// file decides where a relative name is looked up.
        /// </summary>
        public string FilterFile
        {
            get
            {
                return m_filterFile;
            }
            set
            {
                m_filterFile = value;
                if (!Path.IsPathRooted(value))
                {
                    value = Path.Combine(TrjParser.CurrentTrjFilepath, value);
                }
                // A missing file only logs an error and leaves the previous coefficients
                // untouched, whereas an unparsable file or one with no coefficients clears them.
                if (File.Exists(value))
                {
                    DetectionMark mark = DetectionMark.Parse(value);
                    if (mark == null)
                    {
                        StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Error parsing the filter file {0}.", value);
                    }
                    if (mark == null || mark.DetectionCoeffCount == 0)
                    {
                        m_coefficients = new List<float>();
                        return;
                    }
                    else
                    {
                        m_coefficients = new List<float>(mark.DetectionCoeffs);
                    }


                    // After this step the coefficients sum to zero, up to float rounding.
                    float average = m_coefficients.Average();
                    for (int i = 0; i < m_coefficients.Count; i++)
                        m_coefficients[i] = m_coefficients[i] - average;

                    // Trace for coefficients 1, 2, 3: the mean 2 leaves -1, 0, 1; the squares sum
                    // to 2; the scale is 1/(2*2) = 0.25; max*scale = 0.25 stays below 1, so the
                    // values become -0.25, 0, 0.25 and then -8191.5, 0.5, 8192.5 after the
                    // fixed-point step.
                    float sum = 0;
                    float max = 0;
                    for (int i = 0; i < m_coefficients.Count; i++)
                    {
                        sum += m_coefficients[i] * m_coefficients[i];
                        max = Math.Max(max, m_coefficients[i]);
                    }
                    // The scale is half the inverse energy. If that would push the largest
                    // positive coefficient to 1 or beyond, the scale is reduced so that
                    // coefficient lands at 0.999, keeping it below the 32768 full scale.
                    sum = 1.0f / (2.0f * sum);
                    if ((max * sum >= 1.0f))
                        sum = 0.999f / max;

                    for (int i = 0; i < m_coefficients.Count; i++)
                        m_coefficients[i] = m_coefficients[i] * sum;

                    // Converts to Q15 fixed point; the 0.5 is added here because GetBytes
                    // truncates each value with a ushort cast.
                    for (int i = 0; i < m_coefficients.Count; i++)
                        m_coefficients[i] = m_coefficients[i] * 32768.0f + 0.5f;
                }
                else
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Filter file {0} was not found.", value);
            }
        }


        /// <summary>
        /// Six words of own header (identifier, length, subsample, threshold, check length, order),
        /// one word per coefficient, plus the align segment, which is transmitted in front of this
        /// one.
        /// </summary>
        public override ushort LengthInWords
        {
            get { return (ushort)(6 + m_coefficients.Count + AlignSegment.LengthInWords); }
        }

        /// <summary>
        /// A pattern search has no duration: reads give 0 and writes are ignored.
        /// </summary>
        public int Duration
        {
            get { return 0; }
            set { }
        }

        public override byte[] GetBytes()
        {
            byte[] bytes = BitConverter.GetBytes((ushort)SegmentIdentifier);            // [2 bytes] segment identifier
            // The length field covers only this segment's own words. The subtraction promotes to
            // int, so this array holds four bytes; the subsample copy at offset 4 overwrites the
            // two that land at offsets 4 and 5, so that copy must stay after this one.
            byte[] length = BitConverter.GetBytes((ushort)LengthInWords - AlignSegment.LengthInWords);          // [2 bytes] segment length
            byte[] subsample = BitConverter.GetBytes((ushort)SubSample);        // [2 bytes] subsample [1-n]
            byte[] threshold = BitConverter.GetBytes((ushort)(Threshold * 32768.0f / 100.0f));      // [2 bytes] threshold [-32768,32767] 
            byte[] checkLength = BitConverter.GetBytes((ushort)CheckLength);     // [2 bytes] check length [1-n]
            // The value written is OrderOfPolynomial + 1, which equals the coefficient count for a
            // non-empty mask and 1 for an empty one.
            byte[] order = BitConverter.GetBytes((ushort)(OrderOfPolynomial +1));              // [2 bytes] order of polynomial (# coefficients - 1) [0-n]
            // [variable length] coefficients of the pattern search polynomial
            List<byte[]> coefficients = new List<byte[]>();
            for (int i = 0; i < m_coefficients.Count; i++)
            {
                // Each coefficient is truncated by the ushort cast, dropping its fractional part.
                byte[] coefficientBytes = BitConverter.GetBytes((ushort)m_coefficients[i]);
                coefficients.Add(coefficientBytes);
            }
            // payload for the Control segment
            byte[] payload = new byte[this.LengthInBytes - AlignSegment.LengthInWords * 2];
            bytes.CopyTo(payload, 0);
            length.CopyTo(payload, 2);
            subsample.CopyTo(payload, 4);
            threshold.CopyTo(payload, 6);
            checkLength.CopyTo(payload, 8);
            order.CopyTo(payload, 10);
            // Coefficients follow the 12-byte fixed header at two bytes each, so the third one
            // starts at offset 16.
            for (int i = 0; i < coefficients.Count; i++)
                coefficients[i].CopyTo(payload, 12 + 2 * i);
            // merge align segment with control
            byte[] alignpayload = AlignSegment.GetBytes();
            byte[] combinedpayload = new byte[alignpayload.Length + payload.Length];
            alignpayload.CopyTo(combinedpayload, 0);
            payload.CopyTo(combinedpayload, alignpayload.Length);
            return combinedpayload;
        }
    }

    /// <summary>
    /// An edge that carries no payload. It serializes only its identifier, length, id and successor
    /// node id, each as a two-byte value, for 8 bytes in all.
    /// </summary>
    public class IdleSegment : Isd410Segment
    {
        internal IdleSegment(string segmentName, ushort segmentId, ushort succeedingNodeId) : base(SegmentType.EDGETYPE_IDLE, segmentName, segmentId, succeedingNodeId)
		{
         }

        /// <summary>
        /// An idle edge carries no data: only the four header words.
        /// </summary>
        public override ushort LengthInWords { get { return 4; } }

        public override byte[] GetBytes()
        {
            List<byte> resultList = new List<byte>();
            resultList.AddRange(BitConverter.GetBytes((ushort)SegmentIdentifier));
            resultList.AddRange(BitConverter.GetBytes(LengthInWords));
            resultList.AddRange(BitConverter.GetBytes(Id));
            resultList.AddRange(BitConverter.GetBytes(SucceedingNodeId));
            return resultList.ToArray();
        }
    }

    /// <summary>
    /// Instances are created only inside the static Parse and TryParse, so each call starts with a
    /// fresh CurveData and id map; only CurrentTrjFilepath is static and shared across calls.
    /// </summary>
    public class TrjParser
    {        
        private TrjParser() { }

        /// <summary>
        /// The CurveData being filled. The per-line parsers add segments and nodes to it and ask it
        /// for ids.
        /// </summary>
        private CurveData m_currentData;
        /// <summary>
        /// German culture: a comma is the decimal separator and a dot a group separator, so "1,5"
        /// reads as 1.5 while "1.5" reads as 15.
        /// </summary>
        private static System.Globalization.CultureInfo parseCulture = new System.Globalization.CultureInfo("de-de");
        /// <summary>
        /// Maps each node id to the zero-based position of its entry in NODELIST; this map is
        /// applied to the CurveData once the whole file is read.
        /// </summary>
        private Dictionary<ushort, ushort> m_reorderIds = new Dictionary<ushort, ushort>();

        // NOTE: Constants from the TRJ format, must not be changed!
        private static class TrjScaleConstants
        {
            public const decimal Coeff0Factor = 1m / 360m;
            public const decimal Coeff1Factor = 1m;
            public const decimal Coeff2Factor = 360.0m;
            public const decimal Coeff3Factor = 360.0m * 360.0m;
            public const decimal Coeff4Factor = 360.0m * 360.0m * 360.0m;
            public const decimal Coeff5Factor = 360.0m * 360.0m * 360.0m * 360.0m;

            /// <summary>
            /// Maps a coefficient index to its factor: index 0 is divided by 360, index 1 is kept,
            /// and each higher index is multiplied by another 360. Indexes above 5 give 0, so a
            /// seventh or later coefficient becomes zero. For example, 0.5 at index 2 becomes 180.
            /// </summary>
            public static decimal CoeffFactor(int index)
            {
                switch (index)
                {
                    case 0:
                        return Coeff0Factor;
                    case 1:
                        return Coeff1Factor;
                    case 2:
                        return Coeff2Factor;
                    case 3:
                        return Coeff3Factor;
                    case 4:
                        return Coeff4Factor;
                    case 5:
                        return Coeff5Factor;
                    default:
                        return 0m;
                }
            }
        }

        /// <summary>
        /// Directory of the trajectory file last parsed. PatternSearchSegment.FilterFile resolves
        /// relative filter paths against it, so it is set before any line is read.
        /// </summary>
        public static string CurrentTrjFilepath
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns null when the file does not exist; malformed content surfaces as exceptions from
        /// the number conversions or list indexing.
        /// </summary>
        public static CurveData Parse(string filePath)
        {
            return new TrjParser().InstanceParse(filePath);
        }

        public static bool TryParse(string filePath, out CurveData output)
        {
            return new TrjParser().InstanceTryParse(filePath, out output);
        }

        /// <summary>
        /// Delegates to the static Parse. A missing file gives false with null output, and any
        /// exception thrown while parsing is caught and also gives false.
        /// </summary>
        private bool InstanceTryParse(string filePath, out CurveData output)
        {
            try
            {
                output = Parse(filePath);
                return !(output == null);
            }
            catch
            {
                output = null;
                return false;
            }
        }

        private CurveData InstanceParse(string filePath)
        {
            if (File.Exists(filePath))
            {
                // Must be set before the lines are parsed, because pattern search entries load
                // their filter files during parsing.
                CurrentTrjFilepath = Path.GetDirectoryName(filePath);
                using (StreamReader reader = new StreamReader(filePath))
                {
                    // The whole file is read into memory first, since the section parsers move the
                    // line index forward themselves.
                    var lines = new List<string>();
                    while (!reader.EndOfStream)
                    {
                        lines.Add(reader.ReadLine());
                    }
                    var data = Parse(lines);
                    // now reorder the ids
                    data.ReorderNodeIds(m_reorderIds);
                    return data;
                }
            }
            else
                return null;
        }

        private CurveData Parse(List<string> fileLines, out Byte[] parsedBytes)
        {
            // Stored in the field so the section parsers, which only receive lines and bytes, can
            // add to it.
            var outdata = m_currentData = new CurveData();
            var bytes = new List<Byte>();
            // i is passed by reference: a section parser leaves it on its terminator line, and the
            // loop increment then steps past that line.
            for (int i = 0; i < fileLines.Count; i++)
            {
                ParseLine(fileLines, bytes, ref i);
            }

            // The byte image is copied out here, but the single-argument overload discards it.
            parsedBytes = new Byte[bytes.Count];
            bytes.CopyTo(parsedBytes);
            return outdata;

        }

        private CurveData Parse(List<string> fileLines)
        {
            Byte[] temp;
            return Parse(fileLines, out temp);
        }

        private void ParseLine(List<string> lines, List<byte> currentBytes, ref int lineNr)
        {
            // Blank and // comment lines are skipped at this level; inside a segment list, //
            // lines are segment markers and are handled by ParseSegmentList instead.
            if (lines[lineNr].Trim().Length == 0)
                return;
            if (IsComment(lines[lineNr]))
                return;

            // PARAM is matched without trimming, so a line with leading spaces falls through to
            // the error branch.
            if (lines[lineNr].StartsWith("PARAM;"))
            {
                var parsebytes = ParseHeader(lines[lineNr]);
                currentBytes.AddRange(parsebytes);
            }
            else if (lines[lineNr].Trim().Equals("SEGMENTLIST;"))
            {
                // Moves to the first entry after the section keyword.
                lineNr++;
                List<byte> parsebytes = new List<byte>();
                ParseSegmentList(lines, parsebytes, ref lineNr);
                // The header is computed only after all segments are parsed, and its bytes are
                // placed in front of the segment bytes.
                m_currentData.ComputeSegmentHeader();
                currentBytes.AddRange(m_currentData.SegmentListHeader.GetBytes());
                currentBytes.AddRange(parsebytes);
            }
            else if (lines[lineNr].Trim().Equals("NODELIST;"))
            {
                lineNr++;
                List<byte> parsebytes = new List<byte>();
                ParseNodeList(lines, parsebytes, ref lineNr);
                // Same order as for segments: the node bytes follow a header computed from the
                // finished node list.
                m_currentData.ComputeNodeListHeader();
                currentBytes.AddRange(m_currentData.NodeListHeader.GetBytes());
                currentBytes.AddRange(parsebytes);
            }
            else if (lines[lineNr].Trim().Equals("END;"))
            {
                // END; itself is ignored, and the outer loop still reads any lines after it.
                return;
            }
            else
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Error parsing line {0}", lineNr);
        }

        private bool IsComment(string line)
        {
            return line.Trim().StartsWith("//");
        }

        private byte[] ParseHeader(string header)
        {
            // Values are fields 1 to 6 after the PARAM keyword, and fewer than seven fields throws
            // when indexing. RemoveEmptyEntries drops empty fields, so an empty field here or in
            // any entry parser shifts the later values left.
            string[] values = header.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            m_currentData.ControlParameters = new ControlParameters()
            {
                SpeedP = Convert.ToSingle( values[1].Trim().Replace(";", string.Empty), parseCulture),
                SpeedI = Convert.ToSingle( values[2].Trim().Replace(";", string.Empty), parseCulture),
                Inertia = Convert.ToSingle( values[3].Trim().Replace(";", string.Empty), parseCulture),
                PositionP = Convert.ToSingle( values[4].Trim().Replace(";", string.Empty), parseCulture),
                PositionD = Convert.ToSingle( values[5].Trim().Replace(";", string.Empty), parseCulture),
                LagError = Convert.ToSingle( values[6].Trim().Replace(";", string.Empty), parseCulture),

            };


            return m_currentData.ControlParameters.GetBytes();
        }

        /// <summary>
        /// Runs until the ENDSEGMENTS; line, which is left as current for the caller. Each entry is
        /// a // marker line naming the type, followed by one data line. The marker branch steps
        /// onto the data line, and the step at the end of the loop moves past it. A list without
        /// ENDSEGMENTS; runs off the end and throws.
        /// </summary>
        private void ParseSegmentList(List<string> lines, List<byte> currentBytes, ref int lineNr)
        {
            var bytes = new List<byte>();
            while (!lines[lineNr].Trim().Equals("ENDSEGMENTS;"))
            {
                byte[] parseresult;
                if (lines[lineNr].Trim().StartsWith("//ANGLESEG"))
                {
                    lineNr++;
                    parseresult = ParseAngleSegment(lines[lineNr]);
                }
                else if (lines[lineNr].Trim().StartsWith("//CONTAINER"))
                {
                    lineNr++;
                    parseresult = ParseContainerSegment(lines[lineNr]);
                }
                else if (lines[lineNr].Trim().StartsWith("//FLYINGSTOP"))
                {
                    lineNr++;
                    parseresult = ParseFlyingStopSegment(lines[lineNr]);
                }
                else if (lines[lineNr].Trim().StartsWith("//GUIDEPOLY"))
                {
                    lineNr++;
                    parseresult = ParseGuidePoly(lines[lineNr]);
                }
                else if (lines[lineNr].Trim().StartsWith("//RETURNSEG"))
                {
                    lineNr++;
                    parseresult = ParseReturnSegment(lines[lineNr]);
                }
                else if (lines[lineNr].Trim().StartsWith("//PATTERN"))
                {
                    lineNr++;
                    parseresult = ParsePatternSearchSegment(lines[lineNr]);
                }
                else if (lines[lineNr].Trim().StartsWith("//RECTMARK"))
                {
                    lineNr++;
                    parseresult = ParseRectangleMarkSegment(lines[lineNr]);
                }
                else if (lines[lineNr].Trim().StartsWith("//TIMEPOLY"))
                {
                    lineNr++;
                    parseresult = ParseTimePoly(lines[lineNr]);
                }
                else
                {
                    // Blank lines also land here, because only marker prefixes are checked; one
                    // unexpected line is skipped on its own.
                    StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel, "Unexpected line: {0}", lineNr);
                    parseresult = new byte[0];
                }

                bytes.AddRange(parseresult);
                lineNr++;
            }

            currentBytes.AddRange(bytes);
        }

        /// <summary>
        /// Field 1 supplies both the segment name and the key for its segment id, and field 2 the
        /// key for the node id. Field 3 is an angle in degrees stored as a fraction of a turn, so
        /// 90 becomes 0.25.
        /// </summary>
        private byte[] ParseAngleSegment(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string successorNode = values[1].Trim();
            string segmentName = values[2].Trim();
            float A1 = Convert.ToSingle(values[3], parseCulture);
            var result = new AngleSegment(successorNode, m_currentData.GetOrCreateSegmentId(successorNode), m_currentData.GetOrCreateNodeId(segmentName)) { EpsilonOnExit = A1 / 360.0f };
            m_currentData.segmentList.Add(result);
            return result.GetBytes();
        }

        /// <summary>
        /// Fields are name, successor node, starting node and an angle in degrees; the starting
        /// node's id is requested before the segment and successor ids.
        /// </summary>
        private byte[] ParseContainerSegment(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string name = values[1].Trim();
            string successorNode = values[2].Trim();
            string startingNode = values[3].Trim();
            float deltaAngle = Convert.ToSingle(values[4].Trim(), parseCulture);
            var nodeId = m_currentData.GetOrCreateNodeId(startingNode);
            var result = new ContainerSegment(name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId( successorNode)) { DeltaEpsilonOnExit = deltaAngle / 360.0f, StartingNode = nodeId};
            m_currentData.segmentList.Add(result);
            return result.GetBytes();
        }

        /// <summary>
        /// Fields 3 to 5 are the angle, the brake length and the maximum constant distance. Every
        /// field from 6 on is a polynomial coefficient scaled by its index through
        /// TrjScaleConstants, so a line with nine fields carries three coefficients.
        /// </summary>
        private byte[] ParseFlyingStopSegment(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string name = values[1].Trim();
            string successorNode = values[2].Trim();
            float deltaAngle = Convert.ToSingle(values[3].Trim(), parseCulture);
            float brakeLength = Convert.ToSingle(values[4].Trim(), parseCulture);
            float maxconstdist = Convert.ToSingle(values[5].Trim(), parseCulture);
            int numValues = values.Length - 6;
            List<float> coefficients = new List<float>();
            for (int i = 0; i < numValues; i++)
            {
                float rawcoeff = Convert.ToSingle(values[i + 6].Trim(), parseCulture);
                rawcoeff = (float)((decimal)rawcoeff * TrjScaleConstants.CoeffFactor(i));
                coefficients.Add(rawcoeff);
            }

            var result = new FlyingStopSegment(name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                DeltaEpsilonOnExit = deltaAngle / 360.0f,
                BrakeLength = brakeLength,
                MaxConstDistance = maxconstdist,
                Coefficients = coefficients.AsReadOnly()
            };
            
            m_currentData.segmentList.Add(result);
            return result.GetBytes();
        }

        /// <summary>
        /// Unlike most angle fields, DeltaAngle keeps its value in degrees. Coefficients start at
        /// field 4 and use the same index-based scaling.
        /// </summary>
        private byte[] ParseGuidePoly(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            float deltaAngle;
            int numValues = values.Length - 4;
            string name = values[1].Trim();
            string successorNode = values[2].Trim();
            deltaAngle = Convert.ToSingle(values[3].Trim(), parseCulture);
            List<float> coefficients = new List<float>();
            for (int i = 0; i < numValues; i++)
            {
                float rawcoeff = Convert.ToSingle(values[i + 4].Trim(), parseCulture);
                rawcoeff = (float)((decimal)rawcoeff * TrjScaleConstants.CoeffFactor(i));
                coefficients.Add(rawcoeff);
            }

            var result = new GuidePoly(name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                DeltaAngle = deltaAngle,
                Coefficients = coefficients.AsReadOnly()
            };
            m_currentData.segmentList.Add(result);
            return result.GetBytes();
        }

        /// <summary>
        /// Field 3 is an integer partition. The end angle and the exit angle are stored as read,
        /// without the division by 360 used for other segment types.
        /// </summary>
        private byte[] ParseReturnSegment(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string name = values[1].Trim();
            string successorNode = values[2].Trim();
            ushort partition = Convert.ToUInt16(values[3].Trim(), parseCulture);
            float endangle = Convert.ToSingle(values[4].Trim(), parseCulture);
            float outangle = Convert.ToSingle(values[5].Trim(), parseCulture);

            var result = new ReturnSegment(name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                DeltaEpsilonOnExit = (float)(outangle),
                EndRotorAngle = endangle,
                Partition = partition
            };

            m_currentData.segmentList.Add(result);
            return result.GetBytes();
        }

        /// <summary>
        /// One entry yields two segments: an align segment from fields 3 to 5 and a pattern search
        /// segment from fields 6 to 9. Only the pattern search segment goes into the segment list;
        /// the align segment travels inside it and is serialized in front of it.
        /// </summary>
        private byte[] ParsePatternSearchSegment(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // settings for the align segment
            string name = values[1].Trim();
            string successorNode = values[2].Trim();
            float threshold = Convert.ToSingle(values[3].Trim(), parseCulture);
            int source = Convert.ToInt32(values[4].Trim(), parseCulture);
            float A1 = Convert.ToSingle(values[5].Trim(), parseCulture);
            // settings for the control segment;
            float threshold2 = Convert.ToSingle(values[6].Trim(), parseCulture);
            ushort subsample = Convert.ToUInt16(values[7].Trim(), parseCulture);
            ushort length = Convert.ToUInt16(values[8].Trim(), parseCulture);
            // Field 9 is a filter file path. The FilterFile setter loads and scales the mask at
            // once, using the directory set by InstanceParse.
            string filterfile = values[9].Trim();

            // create align segment first
            var alignSegment = new AlignSegment(name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                CoefficientA1Scaled = A1 / 360.0f,
                DeltaEpsilonOnExit = threshold / 360.0f,
                SourceId = (ushort)source
            };
            // Both segments are built from the same name and successor keys. FilterFile is
            // assigned last in the initializer, and GetBytes then reads the coefficients it
            // produced.
            var patternsearchSegment = new PatternSearchSegment(alignSegment, name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                CheckLength = length, SubSample = subsample, Threshold = threshold2,
                FilterFile = filterfile
            };
            m_currentData.segmentList.Add(patternsearchSegment);
            return patternsearchSegment.GetBytes();
        }

        /// <summary>
        /// Uses the same align fields as the pattern search entry. Field 6 is a mark threshold in
        /// percent, and fields 7 and 8 are the minimum and maximum length.
        /// </summary>
        private byte[] ParseRectangleMarkSegment(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            string name = values[1].Trim();
            string successorNode = values[2].Trim();
            float threshold = Convert.ToSingle(values[3].Trim(), parseCulture);
            int source = Convert.ToInt32(values[4].Trim(), parseCulture);
            float A1 = Convert.ToSingle(values[5].Trim(), parseCulture);
            float thresholdMark = Convert.ToSingle(values[6].Trim(), parseCulture);
            ushort minimumlength = Convert.ToUInt16(values[7].Trim(), parseCulture);
            ushort maximumlength = Convert.ToUInt16(values[8].Trim(), parseCulture);

            // Converts percent to the 16-bit range: 25 becomes 8192, which the ushort cast below
            // then truncates.
            thresholdMark = thresholdMark * 32768.0f / 100.0f;

            var alignSegment = new AlignSegment(name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                CoefficientA1Scaled = A1 / 360.0f,
                DeltaEpsilonOnExit = threshold / 360.0f,
                SourceId = (ushort)source
            };
            var rectangleMarkSegment = new RectangleMarkSegment(alignSegment, name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                Threshold = (ushort) thresholdMark, MinimumLength = minimumlength, MaximumLength = maximumlength
            };
            m_currentData.segmentList.Add(rectangleMarkSegment);
            return rectangleMarkSegment.GetBytes();
        }

        /// <summary>
        /// Here the angle and every coefficient are divided by 360 alike, with no index-based
        /// factors, so a coefficient of 180 is stored as 0.5.
        /// </summary>
        private byte[] ParseTimePoly(string segment)
        {
            string[] values = segment.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string name = values[1].Trim();
            string successorNode = values[2].Trim();
            float deltaAngle = Convert.ToSingle(values[3].Trim(), parseCulture);
            deltaAngle /= 360;
            int numValues = values.Length - 4;
            List<float> coefficients = new List<float>();
            for (int i = 0; i < numValues; i++)
            {
                float rawcoeff = Convert.ToSingle(values[i + 4].Trim(), parseCulture);
                rawcoeff /= 360.0f;
                coefficients.Add(rawcoeff);
            }

            var result = new TimePoly(name, m_currentData.GetOrCreateSegmentId(name), m_currentData.GetOrCreateNodeId(successorNode))
            {
                DeltaEpsilonOnExit = deltaAngle,
                Coefficients = coefficients.AsReadOnly()
            };
            m_currentData.segmentList.Add(result);
            return result.GetBytes();

        }

        /// <summary>
        /// nodeLine counts only recognized node entries, so the sequence numbers 0, 1, 2 follow the
        /// order of node lines. Comments and unknown lines are skipped without a message. The loop
        /// stops on ENDNODES; and throws if the list ends first.
        /// </summary>
        private void ParseNodeList(List<string> lines, List<byte> currentBytes, ref int lineNr)
        {
            var bytes = new List<byte[]>();
            ushort nodeLine = 0;
            while (!lines[lineNr].Trim().Equals("ENDNODES;"))
            {
                string nodeLine2 = lines[lineNr].Trim();
                if (IsComment(nodeLine2))
                {

                }
                else if (nodeLine2.StartsWith("GUIDENODE;"))
                {
                    bytes.Add(ParseGuideNode(nodeLine2, false, nodeLine++));
                }
                else if (nodeLine2.StartsWith("GUIDENODESILENT;"))
                {
                    bytes.Add(ParseGuideNode(nodeLine2, true, nodeLine++));
                }
                else if (nodeLine2.StartsWith("TIMENODE;"))
                {
                    bytes.Add(ParseTimeNode(nodeLine2, nodeLine++));
                }
                else if (nodeLine2.StartsWith("TIMENODESILENT;"))
                {
                    bytes.Add(ParseTimeNodeSilent(nodeLine2, nodeLine++));
                }

                lineNr++;
            }
            // Node bytes are appended only after the whole section has parsed.
            foreach (var b in bytes)
                currentBytes.AddRange(b);
        }

        /// <summary>
        /// Field 1 is the name and field 2 the zero angle in degrees. Every field from 3 on,
        /// including the one read as agreementSegment, is a segment to follow and is resolved to a
        /// segment id.
        /// </summary>
        private byte[] ParseGuideNode(string node, bool silent, ushort nodeSequence)
        {
            string[] values = node.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string name = values[1].Trim();
            float phizero = Convert.ToSingle(values[2], parseCulture);
            string agreementSegment = values[3].Trim();
            List<string> segmentsToFollow = new List<string>();
            for (int i = 3; i < values.Length; i++)
            {
                string segmentName = values[i].Trim();
                if (!string.IsNullOrEmpty(segmentName))
                    segmentsToFollow.Add(segmentName);
            }

            // Converts degrees to a 16-bit fraction of a turn at 65536/360 per degree, so 90
            // becomes 16384 and 180 becomes 32768.
            const float deg2circ = (float)0x10000 / 360.0f;
            var nodeId = m_currentData.GetOrCreateNodeId(name);
            // Dictionary.Add throws if this node id is already present, so a node that yields an
            // id seen before aborts the parse; TryParse reports that as false.
            m_reorderIds.Add(nodeId, nodeSequence);
            var result = new GuideNode(silent, name, nodeId)
            {
                PhiZero = (ushort)(phizero * deg2circ),
                SegmentIdsToFollow = new List<ushort>(segmentsToFollow.Select(o => m_currentData.GetOrCreateSegmentId(o))).AsReadOnly()
            };
            m_currentData.nodeList.Add(result);
            return result.GetBytes();
        }

        /// <summary>
        /// The silent and non-silent forms differ only in the flag passed to the shared parser.
        /// </summary>
        private byte[] ParseTimeNodeSilent(string node, ushort nodeSequence)
        {
            return ParseTimeNode(node, true, nodeSequence);
        }

        private byte[] ParseTimeNode(string node, ushort nodeSequence)
        {
            return ParseTimeNode(node, false, nodeSequence);
        }

        /// <summary>
        /// Uses the same field layout as a guide node, except that field 2 is the run time of the
        /// preceding segment in milliseconds.
        /// </summary>
        private byte[] ParseTimeNode(string node, bool silent, ushort nodeSequence)
        {
            string[] values = node.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string name = values[1].Trim();
            // This value is read with the German parse culture used elsewhere, and fractions
            // are truncated to whole milliseconds.
            ushort d = (ushort)Convert.ToSingle(values[2], parseCulture);
            List<string> segmentsToFollow = new List<string>();

            for (int i = 3; i < values.Length; i++)
            {
                string segmentName = values[i].Trim();
                if (!string.IsNullOrEmpty(segmentName))
                    segmentsToFollow.Add(segmentName);
            }

            var nodeId = m_currentData.GetOrCreateNodeId(name);
            // Records the sequence position as for guide nodes, and a repeated id throws here too.
            m_reorderIds.Add(nodeId, nodeSequence);

            var result = new TimeNode(silent, name, nodeId)
            {
                RunTimePrecedingSegmentMs = d,
                SegmentIdsToFollow = new List<ushort>(segmentsToFollow.Select(o => m_currentData.GetOrCreateSegmentId(o))).AsReadOnly()
            };
            m_currentData.nodeList.Add(result);
            return result.GetBytes();
        }
    }
}
