/*
 * Builds an ISD 410 curve from ISD labeler blocks: each parse method reads a block's numeric
 * parameters, checks their ranges and adds guide nodes and segments, and the timed blocks add a
 * container segment filled with time nodes and time polynomials. GetOrCreateGuideNode keeps blocks
 * ordered by table position, reuses nodes at equal positions and bridges gaps with zero guide
 * polynomials, and FinishLabelerCurve closes the curve back to its first node. Node and segment
 * names come from two counters shown as three-digit strings. Errors are FormatException or
 * InvalidCastException messages carrying the line number that GetNewLine advances.
 */
#region Using directives

using System;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;

using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.CurveElements;

#endregion Using directives

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// The following definition describes the operation "import ISD labeler curves".
    /// </summary>
    public class ISDLabelerCurveImport
    {
        /// <summary>
        /// The curve being filled; every node and segment created here is added to it, and
        /// FinishLabelerCurve reads its guide node count and first node.
        /// </summary>
        Curve curve;

        /// <summary>
        /// Fixed en-US culture for ParseFloat, so numbers are read with that culture's decimal and
        /// group separators whatever the machine's culture is.
        /// </summary>
        CultureInfo provider;
        /// <summary>
        /// The guide node returned by the latest GetOrCreateGuideNode call, which is where the next
        /// block starts from: it is the source of hidden standstills, the reference for the overlap
        /// check and the node FinishLabelerCurve closes from.
        /// </summary>
        GuideNode lastGuideNode;
        /// <summary>
        /// Counter behind GetNextNodeId; it grows with every guide node and time node created and
        /// every container start node renamed.
        /// </summary>
        uint nextFreeNodeId;
        /// <summary>
        /// Counter behind GetNextSegmentId, shared by all segment kinds (guide polys, time polys,
        /// container, return, angle, mark and pattern segments).
        /// </summary>
        uint nextFreeSegmentId; 
    
        /// <summary>
        /// Collects warning lines; GetOrCreateGuideNode appends one when the first block does not
        /// start at 0°, and nothing here throws on it.
        /// </summary>
        string errorString; 
        /// <summary>
        /// Static, so it is shared by all instances and by the static GetNewLine; each constructor
        /// call resets it to 0.
        /// </summary>
        static uint currentLineNumber;

        #region public API
        /// <summary>
        /// Initializes the import for the given curve
        /// </summary>
        /// <param name="c">the curve to fill; only ISD 410 labeler curves are supported</param>
        public ISDLabelerCurveImport(Curve c)
        {
            // Any other curve type is refused before a field is set.
            if (c.CurveType != BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd410Curve) throw new NotSupportedException("Only ISD 410 curves are supported.");
            curve = c;

            // Resets all per-import state, so an instance starts with no previous guide node, both
            // name counters at 0 and an empty warning text.
            provider = new CultureInfo("en-US");
            lastGuideNode = null;
            nextFreeNodeId = 0;
            nextFreeSegmentId = 0;
            errorString = string.Empty;
            currentLineNumber = 0;
        }
        #endregion public API

        #region function interface
        /// <summary>
        /// Reads start position, running time, end angle and partition from indexes 1 to 4 (index 0
        /// is not read) and puts a ReturnSegment between the block's start and end guide nodes. The
        /// partition is truncated to ushort, e.g. 12.9 becomes 12, and the end angle must lie
        /// within -180 to 180.
        /// </summary>
        private void parseReInitialize(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);
            float endAngle = ParseFloat(parameters[3]);

            if (endAngle < -180 || endAngle > 180)
            {
                throw new FormatException(string.Format("ERROR: Parameter EndPlateAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            // The start node is asked for with the hidden standstill flag set and the end node
            // without it, so only a gap before a block is bridged; every block below follows this
            // pattern.
            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            ReturnSegment rs = new ReturnSegment(curve.Editor, curve, GetNextSegmentId(), precNode, succNode, null);
            rs.Partition = (ushort)ParseFloat(parameters[4]);
            rs.EndRotorAngle = endAngle;
            rs.Add(true);
        }

        /// <summary>
        /// A standstill block is a plain guide poly with zero end rotor angle between the block's
        /// start and end positions.
        /// </summary>
        private void parseStandstill(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);

            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            CreateGuidePoly(precNode, succNode);
        }

        /// <summary>
        /// Like a standstill, but parameters[3] becomes the end rotor angle of the guide poly.
        /// </summary>
        private void parseRelativePositioning(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);

            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            CreateGuidePoly(precNode, succNode, ParseFloat(parameters[3]));
        }

        /// <summary>
        /// Splits the block into three guide polys: an accelerating parabola over AccTableAngle, a
        /// straight part over ConstTableAngle at the plate-to-table ratio, and a decelerating
        /// parabola over the rest of the running time. All three angles must be positive before any
        /// node is created.
        /// </summary>
        private void parseConstantGear(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);
            float accTableAngle = ParseFloat(parameters[3]);
            float constPlateAngle = ParseFloat(parameters[4]);
            float constTableAngle = ParseFloat(parameters[5]);

            if (accTableAngle <= 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter AccTableAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constPlateAngle <= 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstPlateAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constTableAngle <= 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstTableAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            // Example: ConstPlateAngle 60 over ConstTableAngle 30 gives ratio 2, which is both the
            // speed of the two intermediate nodes and the slope of the straight part.
            float gearRatio = constPlateAngle / constTableAngle;
            GuideNode precNode = GetOrCreateGuideNode(startPos, true);

            //start parabola
            float startAcceleration = gearRatio / accTableAngle;
            // With AccTableAngle 10 and ratio 2 the acceleration is 0.2, so the parabola rises 10
            // * 10 * 0.5 * 0.2 = 10 and the intermediate node sits at startPos + 10, height 10,
            // speed 2.
            float posYIntermediate = accTableAngle * accTableAngle * 0.5f * startAcceleration;
            GuideNode succNode = CreateIntermediateGuideNode(startPos + accTableAngle, posYIntermediate, gearRatio);
            GuidePoly gpStart = CreateGuidePoly(precNode, succNode);
            gpStart.StartAcceleration = startAcceleration;
            gpStart.EndAcceleration = startAcceleration;


            //linear part
            precNode = succNode;
            // Continuing the example, this node is at startPos + 40, height 10 + 60 = 70, still at
            // speed 2.
            succNode = CreateIntermediateGuideNode(startPos + accTableAngle + constTableAngle, posYIntermediate + constPlateAngle, gearRatio);
            CreateGuidePoly(precNode, succNode);

            //final parabola
            precNode = succNode;
            // With a running time of 50 the run-out is 50 - 10 - 30 = 10, the deceleration -2 / 10
            // = -0.2 and the rise 10 * 10 * -0.5 * -0.2 = 10, so the end poly's rotor angle is 70
            // + 10 = 80.
            float runOutTime = runningTime - accTableAngle - constTableAngle;
            float endAcceleration = -gearRatio / runOutTime;
            float endPosYIncrement = runOutTime * runOutTime * -0.5f * endAcceleration;
            succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            GuidePoly gpEnd = CreateGuidePoly(precNode, succNode, precNode.PositionYDeg + endPosYIncrement);
            gpEnd.StartAcceleration = endAcceleration;
            gpEnd.EndAcceleration = endAcceleration;
        }

        /// <summary>
        /// Builds a timed motion inside one container segment spanning the block: accelerating
        /// parabola, constant-speed part, decelerating parabola and a short standstill, each as a
        /// time poly between time nodes created by CreateIntermediateTimeNode. AccTime and DecTime
        /// must be within 5 to 1000 and both angles must not be negative.
        /// </summary>
        private void parseConstantSpeed(string[] parameters)
        {

            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);
            float accTime = ParseFloat(parameters[3]);
            float constPlateAngle = ParseFloat(parameters[4]);
            float constTableAngle = ParseFloat(parameters[5]);
            float decTime = ParseFloat(parameters[6]);

            if (accTime < 5 || accTime > 1000)
            {
                throw new FormatException(string.Format("ERROR: Parameter AccTime out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constPlateAngle < 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstPlateAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constTableAngle < 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstTableAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (decTime < 5 || decTime > 1000)
            {
                throw new FormatException(string.Format("ERROR: Parameter DecTime out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            //containing segment contains the whole time block
            ContainerSegment cs = CreateContainerSegment(precNode, succNode);

            //start parabola
            const double ACC_SPEED = 1000;
            // Example: ConstTableAngle 10 and AccTime 100 give an acceleration of 600; dividing
            // the time by ACC_SPEED gives 0.1, so the rise is 0.01 * 0.5 * 600 = 3 at time 100,
            // with speed 10.
            double startAcceleration = 6000f * constTableAngle / accTime;
            double posYIntermediate = Math.Pow(accTime / ACC_SPEED, 2) * 0.5 * startAcceleration;
            TimeNode timeNodesIntermediate = CreateIntermediateTimeNode(cs, accTime, posYIntermediate, constTableAngle);
            TimePoly tpStart = CreateTimePoly(cs.FirstTimeNode, timeNodesIntermediate);
            tpStart.StartAcceleration = startAcceleration;
            tpStart.EndAcceleration = startAcceleration;

            //linear part
            float linearPartDuration = constPlateAngle / (360 * constTableAngle) * 60000;
            // With ConstPlateAngle 36 and ConstTableAngle 10 the duration is 36 / 3600 * 60000 =
            // 600, under the limit of 1000, so the linear node lands at time 700, height 39.
            if (linearPartDuration > ACC_SPEED)
            {
                throw new FormatException(string.Format("ERROR: Constant speed part may not last longer than 1 second (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }


            TimeNode timeNodeLinear = CreateIntermediateTimeNode(cs, accTime + linearPartDuration, posYIntermediate + constPlateAngle, constTableAngle);
            CreateTimePoly(timeNodesIntermediate, timeNodeLinear);

            //final parabola
            double endAcceleration = -6000f * constTableAngle / decTime;
            // With DecTime 100 the deceleration is -600 and the rise is again 3, so the end node
            // lands at time 800, height 42, with speed 0.
            double endPosYIncrement = Math.Pow(decTime / ACC_SPEED, 2) * -0.5 * endAcceleration;
            TimeNode timeNodesEnd = CreateIntermediateTimeNode(cs, accTime + linearPartDuration + decTime, posYIntermediate + constPlateAngle + endPosYIncrement, 0);
            TimePoly tpEnd = CreateTimePoly(timeNodeLinear, timeNodesEnd);
            tpEnd.StartAcceleration = endAcceleration;
            tpEnd.EndAcceleration = endAcceleration;

            //stand still at the end (important to display the connected slave curves!)
            TimeNode timeNodeAfterParabolaEnd = CreateIntermediateTimeNode(cs, accTime + linearPartDuration + decTime + 5, posYIntermediate + constPlateAngle + endPosYIncrement, 0);
            CreateTimePoly(timeNodesEnd, timeNodeAfterParabolaEnd);
        }

        /// <summary>
        /// Creates one guide poly per alternative between the same two guide nodes, taking the end
        /// rotor angles from parameters[4] onward; zero alternatives leave the two nodes without a
        /// poly. The count is truncated to ushort and may be at most 8.
        /// </summary>
        private void parseStaticAlignment(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);
            ushort numOfAlternatives = (ushort)ParseFloat(parameters[3]);

            if (numOfAlternatives > 8)
            {
                throw new FormatException(string.Format("ERROR: Parameter NumOfAlternatives out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            for (int i = 0; i < numOfAlternatives; i++)
            {
                CreateGuidePoly(precNode, succNode, ParseFloat(parameters[i + 4]));
            }
        }

        /// <summary>
        /// Puts a single AngleSegment between the block's start and end guide nodes; only start
        /// position and running time are read.
        /// </summary>
        private void parseDynamicAlignment(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);

            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);
            new AngleSegment(curve.Editor, curve, GetNextSegmentId(), precNode, succNode, null).Add(true);
        }

        /// <summary>
        /// Same motion profile and numbers as parseConstantSpeed, but the constant-speed part is a
        /// RectangleMarkSegment instead of a time poly. It also needs SensorType 1 or 2, Threshold
        /// within -100 to 100, MinLength not 0 and MinLength not above MaxLength.
        /// </summary>
        private void parseMarkAlignment(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);
            float accTime = ParseFloat(parameters[3]);
            float constPlateAngle = ParseFloat(parameters[4]);
            float constTableAngle = ParseFloat(parameters[5]);
            float decTime = ParseFloat(parameters[6]);
            ushort sensorType = (ushort)ParseFloat(parameters[7]);
            float threshold = ParseFloat(parameters[8]);
            ushort minLength = (ushort)ParseFloat(parameters[9]);
            ushort maxLength = (ushort)ParseFloat(parameters[10]);

            if (accTime < 5 || accTime > 1000)
            {
                throw new FormatException(string.Format("ERROR: Parameter AccTime out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constPlateAngle < 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstPlateAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constTableAngle < 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstTableAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (decTime < 5 || decTime > 1000)
            {
                throw new FormatException(string.Format("ERROR: Parameter DecTime out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (sensorType < 1 || sensorType > 2)
            {
                throw new FormatException(string.Format("ERROR: Parameter SensorType out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (threshold < -100 || threshold > 100)
            {
                throw new FormatException(string.Format("ERROR: Parameter Threshold out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (minLength == 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter MinLength may not be 0 (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (minLength > maxLength)
            {
                throw new FormatException(string.Format("ERROR: Parameter MaxLength has to be bigger than MinLength (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            //containing segment contains the whole time block
            ContainerSegment cs = CreateContainerSegment(precNode, succNode);

            //start parabola
            const double ACC_SPEED = 1000;
            double startAcceleration = 6000f * constTableAngle / accTime;
            double posYIntermediate = Math.Pow(accTime / ACC_SPEED, 2) * 0.5 * startAcceleration;
            TimeNode timeNodesIntermediate = CreateIntermediateTimeNode(cs, accTime, posYIntermediate, constTableAngle);
            TimePoly tpStart = CreateTimePoly(cs.FirstTimeNode, timeNodesIntermediate);
            tpStart.StartAcceleration = startAcceleration;
            tpStart.EndAcceleration = startAcceleration;

            //linear part
            float linearPartDuration = constPlateAngle / (360 * constTableAngle) * 60000;
            if (linearPartDuration > ACC_SPEED)
            {
                throw new FormatException(string.Format("ERROR: Constant speed part may not last longer than 1 second (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            TimeNode timeNodeLinear = CreateIntermediateTimeNode(cs, accTime + linearPartDuration, posYIntermediate + constPlateAngle, constTableAngle);

            //add mark-alignment-segment
            RectangleMarkSegment msRising = new RectangleMarkSegment(curve.Editor, curve, GetNextSegmentId(), timeNodesIntermediate, timeNodeLinear);
            // The segment is added first and its sensor settings are set afterwards; SensorType is
            // cast straight to enumSourceType.
            msRising.Add(true);

            //add sensor settings to segment
            msRising.SourceID = (enumSourceType)sensorType;
            msRising.Threshold = threshold;
            msRising.MinLength = minLength;
            msRising.MaxLength = maxLength;

            //final parabola
            double endAcceleration = -6000f * constTableAngle / decTime;
            double endPosYIncrement = Math.Pow(decTime / ACC_SPEED, 2) * -0.5 * endAcceleration;
            TimeNode timeNodesEnd = CreateIntermediateTimeNode(cs, accTime + linearPartDuration + decTime, posYIntermediate + constPlateAngle + endPosYIncrement, 0);
            TimePoly tpEnd = CreateTimePoly(timeNodeLinear, timeNodesEnd);
            tpEnd.StartAcceleration = endAcceleration;
            tpEnd.EndAcceleration = endAcceleration;

            //stand still at the end (important to display the connected slave curves!)
            TimeNode timeNodeAfterParabolaEnd = CreateIntermediateTimeNode(cs, accTime + linearPartDuration + decTime + 5, posYIntermediate + constPlateAngle + endPosYIncrement, 0);
            CreateTimePoly(timeNodesEnd, timeNodeAfterParabolaEnd);
        }

        /// <summary>
        /// Same motion profile as parseConstantSpeed with a PatternSearchSegment over the
        /// constant-speed part. Threshold must be within 0 to 100, SubSample must be 1, 2, 4, 8 or
        /// 16 and CheckLength must not be 0.
        /// </summary>
        private void parsePatternAlignment(string[] parameters)
        {
            float startPos = ParseFloat(parameters[1]);
            float runningTime = ParseFloat(parameters[2]);
            float accTime = ParseFloat(parameters[3]);
            float constPlateAngle = ParseFloat(parameters[4]);
            float constTableAngle = ParseFloat(parameters[5]);
            float decTime = ParseFloat(parameters[6]);
            float threshold = ParseFloat(parameters[7]);
            ushort subsample = (ushort)ParseFloat(parameters[8]);
            ushort checkLength = (ushort)ParseFloat(parameters[9]);

            if (accTime < 5 || accTime > 1000)
            {
                throw new FormatException(string.Format("ERROR: Parameter AccTime out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constPlateAngle < 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstPlateAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (constTableAngle < 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter ConstTableAngle out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (decTime < 5 || decTime > 1000)
            {
                throw new FormatException(string.Format("ERROR: Parameter DecTime out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (threshold < 0 || threshold > 100)
            {
                throw new FormatException(string.Format("ERROR: Parameter Threshold out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (subsample != 1 && subsample != 2 && subsample != 4 && subsample != 8 && subsample != 16)
            {
                throw new FormatException(string.Format("ERROR: Parameter SubSample out of range (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            if (checkLength == 0)
            {
                throw new FormatException(string.Format("ERROR: Parameter CheckLength may not be 0 (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            GuideNode precNode = GetOrCreateGuideNode(startPos, true);
            GuideNode succNode = GetOrCreateGuideNode(startPos + runningTime, false);

            //containing segment contains the whole time block
            ContainerSegment cs = CreateContainerSegment(precNode, succNode);

            //start parabola
            const double ACC_SPEED = 1000;
            double startAcceleration = 6000f * constTableAngle / accTime;
            double posYIntermediate = Math.Pow(accTime / ACC_SPEED, 2) * 0.5 * startAcceleration;
            TimeNode timeNodesIntermediate = CreateIntermediateTimeNode(cs, accTime, posYIntermediate, constTableAngle);
            TimePoly tpStart = CreateTimePoly(cs.FirstTimeNode, timeNodesIntermediate);
            tpStart.StartAcceleration = startAcceleration;
            tpStart.EndAcceleration = startAcceleration;

            //linear part
            float linearPartDuration = constPlateAngle / (360 * constTableAngle) * 60000;
            if (linearPartDuration > ACC_SPEED)
            {
                throw new FormatException(string.Format("ERROR: Constant speed part may not last longer than 1 second (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            TimeNode timeNodeLinear = CreateIntermediateTimeNode(cs, accTime + linearPartDuration, posYIntermediate + constPlateAngle, constTableAngle);

            //add pattern-alignment-segment
            PatternSearchSegment ps = new PatternSearchSegment(curve.Editor, curve, GetNextSegmentId(), timeNodesIntermediate, timeNodeLinear);
            ps.Add(true);

            //add settings to segment
            ps.SourceID = enumSourceType.analogInput;
            ps.Threshold = threshold;
            ps.SubSample = subsample;
            ps.CheckLength = checkLength;

            //final parabola
            double endAcceleration = -6000f * constTableAngle / decTime;
            double endPosYIncrement = Math.Pow(decTime / ACC_SPEED, 2) * -0.5 * endAcceleration;
            TimeNode timeNodesEnd = CreateIntermediateTimeNode(cs, accTime + linearPartDuration + decTime, posYIntermediate + constPlateAngle + endPosYIncrement, 0);
            TimePoly tpEnd = CreateTimePoly(timeNodeLinear, timeNodesEnd);
            tpEnd.StartAcceleration = endAcceleration;
            tpEnd.EndAcceleration = endAcceleration;

            //stand still at the end (important to display the connected slave curves!)
            TimeNode timeNodeAfterParabolaEnd = CreateIntermediateTimeNode(cs, accTime + linearPartDuration + decTime + 5, posYIntermediate + constPlateAngle + endPosYIncrement, 0);
            CreateTimePoly(timeNodesEnd, timeNodeAfterParabolaEnd);
        }

        /// <summary>
        /// Requires at least two guide nodes, then closes the curve with a zero guide poly from the
        /// last guide node back to the first node.
        /// </summary>
        private void FinishLabelerCurve()
        {
            if (curve.GuideNodeCount <= 1)
            {
                throw new FormatException(string.Format("No valid curve could be created.{0}", Environment.NewLine));
            }

            if (lastGuideNode == curve.FirstNode) return; //hidden standstill could be closed by poly from last guide node to first guide node

            new GuidePoly(curve.Editor, curve, GetNextSegmentId(), lastGuideNode, curve.FirstNode, 0, 0).Add(true);
        }

        #endregion function interface

        #region helper functions
        /// <summary>
        /// Checks the position against 0 to 360 and the order against the previous block, then
        /// returns an existing guide node at exactly this position or creates one at height 0.
        /// Either way the result becomes lastGuideNode.
        /// </summary>
        private GuideNode GetOrCreateGuideNode(float posX, bool addHiddenStandStill)
        {
            if (posX > 360)
            {
                throw new FormatException(string.Format("ERROR: It is not allowed to have table positions that are bigger than 360° (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            // 360 means a full turn and is stored as 0, which also skips the overlap check; the
            // loop below then finds the node already at 0 and returns it, so a curve ending at 360
            // ends on its first node.
            bool fullTurn = posX == 360;
            if (fullTurn) posX = 0;

            if (posX < 0)
            {
                throw new FormatException(string.Format("ERROR: It is not allowed to have table positions that are smaller than 0° (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }
            // Example: after a block ending at 90, a block starting at 45 is rejected, while one
            // starting at 90 reuses that node.
            if (lastGuideNode != null && !fullTurn && posX < lastGuideNode.PositionX)
            {
                throw new FormatException(string.Format("ERROR: It is not allowed to have overlapping curve blocks (line {0}).{1}",
                    currentLineNumber, Environment.NewLine));
            }

            foreach (GuideNode n in curve.GuideNodeValues)
            {
                // The match is on exact float equality, and the found node is stored as
                // lastGuideNode before it is returned.
                if (n.PositionX == posX) return lastGuideNode = n;
            }

            GuideNode newNode = new CurveGuideNode(curve.Editor, curve, GetNextNodeId(), new Point(posX, 0), 0);
            newNode.IsSilent = true;
            newNode.Add(curve);

            // The first node created starts the chain; a later one asked for as a block start is
            // linked from the previous block's end by a zero poly, while a block end is left for
            // its own segment to connect.
            if (lastGuideNode == null)
            {
                lastGuideNode = newNode;
                if (posX != 0) errorString += string.Format("WARNING: First block should start at table position 0° (line {0}).{1}", currentLineNumber, Environment.NewLine);
            }
            else if (addHiddenStandStill)
            {
                // although per Specification no time elapses between the different ISD labeler blocks,
                // we use a hidden 0-stand-still simply to avoid (non-critical) errors of algorithms
                new GuidePoly(curve.Editor, curve, GetNextSegmentId(), lastGuideNode, newNode, 0, 0).Add(true);
            }

            lastGuideNode = newNode;
            return lastGuideNode;
        }

        /// <summary>
        /// Creates a guide poly with both trailing constructor values 0 and adds it at once;
        /// callers set accelerations on the returned poly afterwards.
        /// </summary>
        private GuidePoly CreateGuidePoly(GuideNode precNode, GuideNode succNode)
        {
            GuidePoly gp = new GuidePoly(curve.Editor, curve, GetNextSegmentId(), precNode, succNode, 0, 0);
            gp.Add(true);
            return gp;
        }

        /// <summary>
        /// Same as the overload above, with the end rotor angle set before the poly is added.
        /// </summary>
        private GuidePoly CreateGuidePoly(GuideNode precNode, GuideNode succNode, double endRotorAngle)
        {
            GuidePoly gp = new GuidePoly(curve.Editor, curve, GetNextSegmentId(), precNode, succNode, 0, 0);
            gp.EndRotorAngle = endRotorAngle;
            gp.Add(true);
            return gp;
        }

        /// <summary>
        /// Creates a guide node at the given height and speed, unlike GetOrCreateGuideNode, which
        /// always uses height 0 and speed 0 and first looks for an existing node.
        /// </summary>
        private GuideNode CreateIntermediateGuideNode(float posX, float posY, float speed)
        {
            GuideNode gn = new CurveGuideNode(curve.Editor, curve, GetNextNodeId(), new Point(posX, posY), speed);
            gn.Add(curve);
            gn.IsSilent = true;

            return gn;
        }

        /// <summary>
        /// After the container is added, its first time node is given a fresh name from the node
        /// counter and made silent.
        /// </summary>
        private ContainerSegment CreateContainerSegment(GuideNode precNode, GuideNode succNode)
        {
            ContainerSegment cs = new ContainerSegment(curve.Editor, curve, GetNextSegmentId(), precNode, succNode);
            cs.Add(true);
            cs.FirstTimeNode.Name = GetNextNodeId();
            cs.FirstTimeNode.IsSilent = true;

            return cs;
        }

        private TimePoly CreateTimePoly(TimeNode precNode, TimeNode succNode)
        {
            TimePoly tp = new TimePoly(curve.Editor, curve, GetNextSegmentId(), precNode, succNode, 0, 0);
            tp.Add(true);

            return tp;
        }

        private TimePoly CreateTimePoly(TimeNode precNode, TimeNode succNode, double endRotorAngle)
        {
            TimePoly tp = new TimePoly(curve.Editor, curve, GetNextSegmentId(), precNode, succNode, 0, 0);
            tp.EndRotorAngle = endRotorAngle;
            tp.Add(true);

            return tp;
        }

        /// <summary>
        /// Inserts a time node before the container's current end node by swapping names: the new
        /// node takes the end node's name and the end node takes a fresh one. Example: end node
        /// "005" and next id "009" leave the end node as "009" and the new node as "005".
        /// </summary>
        private TimeNode CreateIntermediateTimeNode(ContainerSegment cs, double posX, double posY, double speed)
        {
            string precName = GetNextNodeId();
            string succName = cs.SucceedingNode.Name;
            cs.SucceedingNode.Name = precName;
            TimeNode newNode = new TimeNode(curve.Editor, curve, succName, new Point(posX, posY), speed);
            newNode.Add(cs);
            newNode.IsSilent = true;

            return newNode;
        }

        /// <summary>
        /// Helper function that converts the string representation of a number to float
        /// </summary>
        private float ParseFloat(string s)
        {
            if (s == string.Empty) return 0;
            float value;
            if (float.TryParse(s, NumberStyles.Any, provider, out value))
            {
                return value;
            }
            throw new InvalidCastException(string.Format("Could not parse {0} to float (line {1}).{2}", s, currentLineNumber, Environment.NewLine));
        }

        /// <summary>
        /// Returns the next line that is neither empty nor starting with // after trimming tabs and
        /// spaces, counting every physical line read. Running out of lines raises FormatException.
        /// </summary>
        private static string GetNewLine(StreamReader streamReader)
        {
            string newLine;
            do
            {
                newLine = streamReader.ReadLine();
                currentLineNumber++;
                if (newLine == null)
                {
                    throw new FormatException(string.Format("Unexpected end of file (line {0}).{1}", currentLineNumber, Environment.NewLine));
                }
                newLine = newLine.Trim('\t', ' ');
            } while (newLine.StartsWith("//") || newLine == string.Empty);
            return newLine;
        }

        /// <summary>
        /// ToString("000") pads to at least three digits: 7 gives "007" and 1234 gives "1234"; the
        /// counter advances after it is read.
        /// </summary>
        private string GetNextNodeId()
        {
            string retVal = nextFreeNodeId.ToString("000");
            nextFreeNodeId++;
            return retVal;
        }

        /// <summary>
        /// Works like GetNextNodeId on the separate segment counter, so a node and a segment can
        /// carry the same name.
        /// </summary>
        private string GetNextSegmentId()
        {
            string retVal = nextFreeSegmentId.ToString("000");
            nextFreeSegmentId++;
            return retVal;
        }
        #endregion helper functions
    }
}
