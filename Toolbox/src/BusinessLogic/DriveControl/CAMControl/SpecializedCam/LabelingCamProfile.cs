/*
 * Loads and saves a cam profile that is an ordered list of motion blocks, not nodes and segments.
 * On load, ParseSpecific finds the labeling element under the cam profile root and clears
 * BlockList. It then hands each child element to ParseBlock, which picks a typed parser by element
 * name; each parser reads named attributes in invariant culture and builds one block. On save,
 * SerializeSpecific sorts BlockList in place and has SerializeBlock build one element per block,
 * choosing the element name from the interfaces the block implements. BlockList is the only state
 * the two directions share, and the base class's node and segment members refuse or throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    /// <summary>
    /// Every member the base class exposes for nodes, segments and their IDs is overridden here
    /// either to return false or to throw NotSupportedException, so blocks in BlockList are the
    /// only content this profile reads, holds or writes.
    /// </summary>
    public sealed class LabelingCamProfile : CamProfile
    {
        /// <summary>
        /// Nine significant digits, used for most float attributes on save; for example 0.1f is
        /// written as "0.100000001". The guide values use "G7" instead (see
        /// SerializeBlockCommonStart).
        /// </summary>
        private const string FORMAT_STRING = "G9";

        // Xml stuff
        private const string TYPE_STRING = "type";
        /// <summary>
        /// Element names in this group are matched exactly, case included, by ParseBlock and
        /// produced by SerializeBlock, so changing one changes the file format for both reading and
        /// writing.
        /// </summary>
        private const string INITIALIZE_STRING = "init";
        private const string STANDSTILL_STRING = "standstill";
        private const string RELATIVE_POSITIONING_STRING = "relPos";
        private const string ABSOLUTE_POSITIONING_STRING = "absPos";
        private const string CONSTANT_SPEED_STRING = "constSpeed";
        private const string CONSTANT_GEAR_STRING = "constGear";
        private const string STATIC_ALIGN_STRING = "staticAlign";
        private const string DYNAMIC_ALIGN_STRING = "dynAlign";
        private const string MARK_ALIGN_STRING = "markAlign";
        private const string PATTERN_ALIGN_STRING = "patternAlign";

        /// <summary>
        /// Attribute names are looked up by exact name when reading, so their order inside an
        /// element does not matter. Some names are shared by several block types: EndPlateAngle is
        /// written from EndPlateAngleRev for init blocks but from EndPlateAngleDeg for absPos
        /// blocks, and only the element name tells them apart.
        /// </summary>
        private const string START_GUIDE_VALUE_STRING = "StartGuideValue";
        private const string DELTA_GUIDE_VALUE_STRING = "DeltaGuideValue";
        private const string PLATE_ANGLE_STRING = "PlateAngle";
        private const string START_PLATE_ANGLE_STRING = "StartPlateAngle";
        private const string END_PLATE_ANGLE_STRING = "EndPlateAngle";
        private const string ACC_GUIDE_ANGLE_STRING = "AccGuideAngle";
        private const string CONST_PLATE_ANGLE_STRING = "ConstPlateAngle";
        private const string CONST_GUIDE_ANGLE_STRING = "ConstGuideAngle";
        private const string CONST_PLATE_SPEED_STRING = "ConstPlateSpeed";
        private const string PARTITION_STRING = "Partition";
        private const string REVOLUTIONS_STRING = "Revolutions";
        private const string START_VEL_STRING = "StartVel";
        private const string END_VEL_STRING = "EndVel";
        private const string START_ACC_STRING = "StartAcc";
        private const string END_ACC_STRING = "EndAcc";
        private const string ACC_TIME_STRING = "AccTime";
        private const string DEC_TIME_STRING = "DecTime";
        private const string NODE_ID_STRING = "NodeID";
        /// <summary>
        /// SegmentID and PlateAngle also serve as prefixes for the numbered attributes of static
        /// alignment blocks: SegmentID1, PlateAngle1, SegmentID2 and so on.
        /// </summary>
        private const string SEGMENT_ID_STRING = "SegmentID";
        private const string NUM_OF_ALTERNATIVES_STRING = "NumOfAlternatives";
        private const string INPUT_STRING = "Input";
        private const string SENSOR_TYPE_STRING = "SensorType";
        private const string THRESHOLD_STRING = "Threshold";
        private const string MIN_LENGTH_STRING = "MinLength";
        private const string MAX_LENGTH_STRING = "MaxLength";
        /// <summary>
        /// Holds the numeric value of the subsampling enum on save, not the member name; the parser
        /// accepts either.
        /// </summary>
        private const string SUBSAMPLE_STRING = "SubSample";
        private const string CHECK_LENGTH_STRING = "CheckLength";

        /// <summary>
        /// Filled by ParseSpecific and AddBlock, and sorted in place by SerializeSpecific, so after
        /// a save its order follows the blocks' own comparison rather than insertion order. The
        /// list object itself is exposed, so callers can also change it directly without the
        /// duplicate check of AddBlock.
        /// </summary>
        public List<Isd510Block> BlockList { get; }

        public enumBlockMovementType Type { get; set; }

        /// <summary>
        /// Passes the fixed labeling curve type and standard subtype to the base; the block list
        /// starts empty until a parse or AddBlock fills it.
        /// </summary>
        public LabelingCamProfile(string filename)
            : base(filename, IsdCurveType.Isd510LabelingCamProfile, IsdCurveSubType.Standard)
        {
            BlockList = new List<Isd510Block>();
        }

        /// <summary>
        /// Accepts only Isd510Block instances that the list's equality check does not already find.
        /// A null, any other IBlock type or a duplicate leaves the list unchanged and returns
        /// false; an accepted block goes to the end of the list.
        /// </summary>
        public bool AddBlock(IBlock block)
        {
            // The null test is covered by the type test as well, since "is" is false for null; the
            // Contains call then keeps each block at most once.
            if ((block != null) && (block is Isd510Block) && !BlockList.Contains(block as Isd510Block))
            {
                BlockList.Add(block as Isd510Block);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Mirror of AddBlock: returns true only when a matching Isd510Block was present and has
        /// been removed, otherwise returns false with the list untouched.
        /// </summary>
        public bool RemoveBlock(IBlock block)
        {
            if ((block != null) && (block is Isd510Block) && BlockList.Contains(block as Isd510Block))
            {
                // List.Remove takes out only the first equal entry; since AddBlock refuses
                // duplicates, that is normally the only one, though direct edits to BlockList
                // could add more.
                BlockList.Remove(block as Isd510Block);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The node and segment add and remove overrides always return false and never touch
        /// BlockList, so generic base-class editing has no effect on this profile.
        /// </summary>
        public override bool AddNode(INode node)
        {
            return false;
        }

        public override bool RemoveNode(INode node, IEqualityComparer<INode> comparer = null)
        {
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
        /// Each ID method from here down throws NotSupportedException, so any caller that asks this
        /// profile for node or segment IDs gets an exception instead of a number.
        /// </summary>
        public override ushort GetOrCreateNodeId()
        {
            throw new NotSupportedException();
        }

        public override void AddExistingNodeId(ushort nodeId)
        {
            throw new NotSupportedException();
        }

        public override ushort GetOrCreateSegmentId()
        {
            throw new NotSupportedException();
        }

        public override void AddExistingSegmentId(ushort segmentId)
        {
            throw new NotSupportedException();
        }

        public override ushort GetFreeSegmentId()
        {
            throw new NotSupportedException();
        }

        public override ushort GetFreeNodeId()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rebuilds BlockList from the labeling element. With strict set, the first bad child stops
        /// the parse and returns false, leaving the blocks read so far in BlockList; without it,
        /// bad children are skipped and the method still returns true. Any exception, such as a
        /// null document or a missing element, is caught and reported as false.
        /// </summary>
        protected override bool ParseSpecific(XmlDocument xmlDoc, bool strict)
        {
            try
            {
                // The indexers return null when a child is missing. If the root is missing, this
                // line throws before Clear and the old list survives; if only the labeling element
                // is missing, the list is cleared first and the ChildNodes access below throws.
                XmlElement labelingCam = xmlDoc[CAM_PROFILE_STRING][LABELING_CAM_STRING];

                // Clearing before the loop keeps blocks from an earlier parse from mixing with the
                // new ones, including when this method is called twice on one instance.
                BlockList.Clear();

                // Parse all direct children that are XmlElements
                foreach (var element in labelingCam.ChildNodes.OfType<XmlElement>())
                {
                    // OfType above skips text, comment and whitespace nodes, so only element
                    // children reach ParseBlock; the order of BlockList is the document order of
                    // those elements.
                    Isd510Block block = null;
                    if (ParseBlock(element, out block))
                    {
                        BlockList.Add(block);
                    }
                    else
                    {
                        if (strict)
                        {
                            return false;
                        }
                        else
                        {
                            // ParseBlock has already added the element's markup to parsingErrors,
                            // so a skipped block is still visible to the caller even though this
                            // method returns true.
                            continue;
                        }
                    }
                }

                // Reached also when the labeling element has no children, which leaves BlockList
                // empty and counts as success.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the exact element name to one typed parser. Every failure path, whether an
        /// unknown name or a typed parser that returned false, falls through to the end, where the
        /// element's full markup is added to parsingErrors. A null element returns false without
        /// recording anything.
        /// </summary>
        private bool ParseBlock(XmlElement blockElement, out Isd510Block block)
        {
            if (blockElement == null)
            {
                block = null;
                return false;
            }

            // string.Equals here is ordinal and case sensitive, and XmlElement.Name includes any
            // namespace prefix, so "Init" or "x:init" matches no branch and is recorded as an
            // error.
            if (blockElement.Name.Equals(INITIALIZE_STRING))
            {
                InitBlock initBlock;
                if (ParseInitBlock(blockElement, out initBlock))
                {
                    block = initBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(STANDSTILL_STRING))
            {
                StandstillBlock standstillBlock;
                if (ParseStandstillBlock(blockElement, out standstillBlock))
                {
                    block = standstillBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(RELATIVE_POSITIONING_STRING))
            {
                RelativePositioningBlock relativePositioningBlock;
                if (ParseRelativePositioningBlock(blockElement, out relativePositioningBlock))
                {
                    block = relativePositioningBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(ABSOLUTE_POSITIONING_STRING))
            {
                AbsolutePositioningBlock absolutePositioningBlock;
                if (ParseAbsolutePositioningBlock(blockElement, out absolutePositioningBlock))
                {
                    block = absolutePositioningBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(CONSTANT_SPEED_STRING))
            {
                ConstantSpeedBlock constantSpeedBlock;
                if (ParseConstantSpeedBlock(blockElement, out constantSpeedBlock))
                {
                    block = constantSpeedBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(CONSTANT_GEAR_STRING))
            {
                ConstantGearBlock constantGearBlock;
                if (ParseConstantGearBlock(blockElement, out constantGearBlock))
                {
                    block = constantGearBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(STATIC_ALIGN_STRING))
            {
                StaticAlignmentBlock staticAlignmentBlock;
                if (ParseStaticAlignmentBlock(blockElement, out staticAlignmentBlock))
                {
                    block = staticAlignmentBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(DYNAMIC_ALIGN_STRING))
            {
                DynamicAlignmentBlock dynamicAlignmentBlock;
                if (ParseDynamicAlignmentBlock(blockElement, out dynamicAlignmentBlock))
                {
                    block = dynamicAlignmentBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(MARK_ALIGN_STRING))
            {
                MarkAlignmentBlock markAlignmentBlock;
                if (ParseMarkAlignmentBlock(blockElement, out markAlignmentBlock))
                {
                    block = markAlignmentBlock;
                    return true;
                }
            }
            else if (blockElement.Name.Equals(PATTERN_ALIGN_STRING))
            {
                PatternAlignmentBlock patternAlignmentBlock;
                if (ParsePatternAlignmentBlock(blockElement, out patternAlignmentBlock))
                {
                    block = patternAlignmentBlock;
                    return true;
                }
            }

            // Reached both for names that match no block type and for known names whose attributes
            // failed to parse; in either case the whole element, attributes included, is kept as
            // text.
            parsingErrors.Add(blockElement.OuterXml);
            block = null;
            return false;
        }

        /// <summary>
        /// Reads the five init attributes. A missing attribute makes the indexer return null and
        /// the Value access throw; text that is not a number in invariant format, or that is out of
        /// range for its target type, also throws. All of these end in the catch, which returns
        /// false with a null block.
        /// </summary>
        private bool ParseInitBlock(XmlElement initBlockElement, out InitBlock block)
        {
            try
            {
                // Invariant culture means "1.5" is read as one and a half regardless of the
                // machine's regional settings, which keeps files portable between machines.
                float startGuideValue = Convert.ToSingle(initBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(initBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float endPlateAngle = Convert.ToSingle(initBlockElement.Attributes[END_PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                // Convert.ToByte limits Partition to 0 through 255; "256" throws OverflowException
                // and the whole init block is rejected.
                byte partition = Convert.ToByte(initBlockElement.Attributes[PARTITION_STRING].Value, CultureInfo.InvariantCulture);
                // Revolutions must fit a ushort, 0 through 65535; "-1" or "70000" throws
                // OverflowException, and "2.5" throws FormatException.
                ushort revolutions = Convert.ToUInt16(initBlockElement.Attributes[REVOLUTIONS_STRING].Value, CultureInfo.InvariantCulture);

                block = new InitBlock(startGuideValue, deltaGuideValue, endPlateAngle, partition, revolutions);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Reads only the two guide values that every block carries; the serializer writes nothing
        /// more for this type, so reading and writing match.
        /// </summary>
        private bool ParseStandstillBlock(XmlElement standstillBlockElement, out StandstillBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(standstillBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(standstillBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);

                block = new StandstillBlock(startGuideValue, deltaGuideValue);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Reads a single PlateAngle plus start and end velocity and acceleration. On save, the
        /// four motion values come after the angle through SerializePositioningBlockCommonEnd, but
        /// lookup by name makes that order irrelevant here.
        /// </summary>
        private bool ParseRelativePositioningBlock(XmlElement relPosBlockElement, out RelativePositioningBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(relPosBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(relPosBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float plateAngle = Convert.ToSingle(relPosBlockElement.Attributes[PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float startVel = Convert.ToSingle(relPosBlockElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float endVel = Convert.ToSingle(relPosBlockElement.Attributes[END_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float startAcc = Convert.ToSingle(relPosBlockElement.Attributes[START_ACC_STRING].Value, CultureInfo.InvariantCulture);
                float endAcc = Convert.ToSingle(relPosBlockElement.Attributes[END_ACC_STRING].Value, CultureInfo.InvariantCulture);

                block = new RelativePositioningBlock(startGuideValue, deltaGuideValue, plateAngle,
                    startVel, endVel, startAcc, endAcc);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Same as the relative parser, except that the move is given by a start plate angle and an
        /// end plate angle rather than one angle.
        /// </summary>
        private bool ParseAbsolutePositioningBlock(XmlElement absPosBlockElement, out AbsolutePositioningBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(absPosBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(absPosBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float startPlateAngle = Convert.ToSingle(absPosBlockElement.Attributes[START_PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float endPlateAngle = Convert.ToSingle(absPosBlockElement.Attributes[END_PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float startVel = Convert.ToSingle(absPosBlockElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float endVel = Convert.ToSingle(absPosBlockElement.Attributes[END_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float startAcc = Convert.ToSingle(absPosBlockElement.Attributes[START_ACC_STRING].Value, CultureInfo.InvariantCulture);
                float endAcc = Convert.ToSingle(absPosBlockElement.Attributes[END_ACC_STRING].Value, CultureInfo.InvariantCulture);

                block = new AbsolutePositioningBlock(startGuideValue, deltaGuideValue, startPlateAngle, endPlateAngle,
                    startVel, endVel, startAcc, endAcc);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// AccTime and DecTime are whole numbers read as ushort, so "2.5" throws FormatException
        /// and fails the block, while the plate angle and speed accept decimals.
        /// </summary>
        private bool ParseConstantSpeedBlock(XmlElement constSpeedBlockElement, out ConstantSpeedBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(constSpeedBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(constSpeedBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                ushort accTime = Convert.ToUInt16(constSpeedBlockElement.Attributes[ACC_TIME_STRING].Value, CultureInfo.InvariantCulture);
                float constPlateAngle = Convert.ToSingle(constSpeedBlockElement.Attributes[CONST_PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float constPlateSpeed = Convert.ToSingle(constSpeedBlockElement.Attributes[CONST_PLATE_SPEED_STRING].Value, CultureInfo.InvariantCulture);
                ushort decTime = Convert.ToUInt16(constSpeedBlockElement.Attributes[DEC_TIME_STRING].Value, CultureInfo.InvariantCulture);

                block = new ConstantSpeedBlock(startGuideValue, deltaGuideValue, accTime,
                    constPlateAngle, constPlateSpeed, decTime);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Reads the acceleration guide angle and the constant plate and guide angles; on save
        /// these come from AccGuideAngleDeg, ConstPlateAngleDeg and ConstGuideAngleRev.
        /// </summary>
        private bool ParseConstantGearBlock(XmlElement constGearBlockElement, out ConstantGearBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(constGearBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(constGearBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float accGuideAngle = Convert.ToSingle(constGearBlockElement.Attributes[ACC_GUIDE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float constPlateAngle = Convert.ToSingle(constGearBlockElement.Attributes[CONST_PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float constGuideAngle = Convert.ToSingle(constGearBlockElement.Attributes[CONST_GUIDE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);

                block = new ConstantGearBlock(startGuideValue, deltaGuideValue, accGuideAngle,
                    constPlateAngle, constGuideAngle);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Reads the fixed attributes first, then NumOfAlternatives numbered pairs; the count has
        /// to be known before the loop can look up the numbered names.
        /// </summary>
        private bool ParseStaticAlignmentBlock(XmlElement staticAlignBlockElement, out StaticAlignmentBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(staticAlignBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(staticAlignBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float startVel = Convert.ToSingle(staticAlignBlockElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float endVel = Convert.ToSingle(staticAlignBlockElement.Attributes[END_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float startAcc = Convert.ToSingle(staticAlignBlockElement.Attributes[START_ACC_STRING].Value, CultureInfo.InvariantCulture);
                float endAcc = Convert.ToSingle(staticAlignBlockElement.Attributes[END_ACC_STRING].Value, CultureInfo.InvariantCulture);
                ushort nodeId = Convert.ToUInt16(staticAlignBlockElement.Attributes[NODE_ID_STRING].Value, CultureInfo.InvariantCulture);
                ushort numOfAlternatives = Convert.ToUInt16(staticAlignBlockElement.Attributes[NUM_OF_ALTERNATIVES_STRING].Value, CultureInfo.InvariantCulture);

                List<ushort> segmentIds = new List<ushort>();
                List<double> plateAnglesDeg = new List<double>();
                // Numbering is one-based to match the serializer, which writes i + 1. With
                // NumOfAlternatives 2 the element must carry SegmentID1, PlateAngle1, SegmentID2
                // and PlateAngle2; a count of 0 gives two empty lists. A missing numbered
                // attribute fails the whole block.
                for (int i = 1; i <= numOfAlternatives; i++)
                {
                    segmentIds.Add(Convert.ToUInt16(staticAlignBlockElement.Attributes[SEGMENT_ID_STRING + i.ToString()].Value, CultureInfo.InvariantCulture));
                    // The angle is parsed as a float and widened to double when added, so each
                    // stored value has single precision even though the list holds doubles.
                    plateAnglesDeg.Add(Convert.ToSingle(staticAlignBlockElement.Attributes[PLATE_ANGLE_STRING + i.ToString()].Value, CultureInfo.InvariantCulture));
                }

                block = new StaticAlignmentBlock(startGuideValue, deltaGuideValue, startVel, endVel, startAcc, endAcc,
                    nodeId, numOfAlternatives, segmentIds, plateAnglesDeg);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Like the static form, but with one unnumbered SegmentID and no node ID or alternatives.
        /// </summary>
        private bool ParseDynamicAlignmentBlock(XmlElement dynamicAlignBlockElement, out DynamicAlignmentBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(dynamicAlignBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(dynamicAlignBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float startVel = Convert.ToSingle(dynamicAlignBlockElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float endVel = Convert.ToSingle(dynamicAlignBlockElement.Attributes[END_VEL_STRING].Value, CultureInfo.InvariantCulture);
                float startAcc = Convert.ToSingle(dynamicAlignBlockElement.Attributes[START_ACC_STRING].Value, CultureInfo.InvariantCulture);
                float endAcc = Convert.ToSingle(dynamicAlignBlockElement.Attributes[END_ACC_STRING].Value, CultureInfo.InvariantCulture);
                ushort segmentId = Convert.ToUInt16(dynamicAlignBlockElement.Attributes[SEGMENT_ID_STRING].Value, CultureInfo.InvariantCulture);

                block = new DynamicAlignmentBlock(startGuideValue, deltaGuideValue, startVel, endVel, startAcc, endAcc,
                    segmentId);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Reads the sensor group it shares with pattern alignment, AccTime through Threshold, plus
        /// SensorType, MinLength and MaxLength; every sensor value is a whole number read as
        /// ushort.
        /// </summary>
        private bool ParseMarkAlignmentBlock(XmlElement markAlignBlockElement, out MarkAlignmentBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(markAlignBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(markAlignBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                ushort accTime = Convert.ToUInt16(markAlignBlockElement.Attributes[ACC_TIME_STRING].Value, CultureInfo.InvariantCulture);
                float constPlateAngle = Convert.ToSingle(markAlignBlockElement.Attributes[CONST_PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float constPlateSpeed = Convert.ToSingle(markAlignBlockElement.Attributes[CONST_PLATE_SPEED_STRING].Value, CultureInfo.InvariantCulture);
                ushort decTime = Convert.ToUInt16(markAlignBlockElement.Attributes[DEC_TIME_STRING].Value, CultureInfo.InvariantCulture);
                ushort input = Convert.ToUInt16(markAlignBlockElement.Attributes[INPUT_STRING].Value, CultureInfo.InvariantCulture);
                ushort sensorType = Convert.ToUInt16(markAlignBlockElement.Attributes[SENSOR_TYPE_STRING].Value, CultureInfo.InvariantCulture);
                ushort threshold = Convert.ToUInt16(markAlignBlockElement.Attributes[THRESHOLD_STRING].Value, CultureInfo.InvariantCulture);
                ushort minLength = Convert.ToUInt16(markAlignBlockElement.Attributes[MIN_LENGTH_STRING].Value, CultureInfo.InvariantCulture);
                ushort maxLength = Convert.ToUInt16(markAlignBlockElement.Attributes[MAX_LENGTH_STRING].Value, CultureInfo.InvariantCulture);

                block = new MarkAlignmentBlock(startGuideValue, deltaGuideValue, accTime, constPlateAngle, constPlateSpeed, decTime,
                    input, sensorType, threshold, minLength, maxLength);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Shares the sensor group with mark alignment but replaces SensorType, MinLength and
        /// MaxLength with SubSample and CheckLength.
        /// </summary>
        private bool ParsePatternAlignmentBlock(XmlElement patternAlignBlockElement, out PatternAlignmentBlock block)
        {
            try
            {
                float startGuideValue = Convert.ToSingle(patternAlignBlockElement.Attributes[START_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                float deltaGuideValue = Convert.ToSingle(patternAlignBlockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value, CultureInfo.InvariantCulture);
                ushort accTime = Convert.ToUInt16(patternAlignBlockElement.Attributes[ACC_TIME_STRING].Value, CultureInfo.InvariantCulture);
                float constPlateAngle = Convert.ToSingle(patternAlignBlockElement.Attributes[CONST_PLATE_ANGLE_STRING].Value, CultureInfo.InvariantCulture);
                float constPlateSpeed = Convert.ToSingle(patternAlignBlockElement.Attributes[CONST_PLATE_SPEED_STRING].Value, CultureInfo.InvariantCulture);
                ushort decTime = Convert.ToUInt16(patternAlignBlockElement.Attributes[DEC_TIME_STRING].Value, CultureInfo.InvariantCulture);
                ushort input = Convert.ToUInt16(patternAlignBlockElement.Attributes[INPUT_STRING].Value, CultureInfo.InvariantCulture);
                ushort threshold = Convert.ToUInt16(patternAlignBlockElement.Attributes[THRESHOLD_STRING].Value, CultureInfo.InvariantCulture);
                // Enum.Parse accepts either a member name or a numeric string, and the serializer
                // writes the number. Names are matched case sensitively, and a number with no
                // defined member still parses without error.
                enumSubsamplingRate subSample = (enumSubsamplingRate)Enum.Parse(typeof(enumSubsamplingRate), patternAlignBlockElement.Attributes[SUBSAMPLE_STRING].Value);
                ushort checkLength = Convert.ToUInt16(patternAlignBlockElement.Attributes[CHECK_LENGTH_STRING].Value, CultureInfo.InvariantCulture);

                block = new PatternAlignmentBlock(startGuideValue, deltaGuideValue, accTime, constPlateAngle, constPlateSpeed, decTime,
                    input, threshold, subSample, checkLength);
                return true;
            }
            catch (Exception)
            {
                block = null;
                return false;
            }
        }

        /// <summary>
        /// Appends a new labeling element under the existing root. The element is attached only
        /// after every block has been written, so a failure partway leaves the document without it.
        /// If the root lookup finds nothing, AppendChild throws and the catch returns false.
        /// </summary>
        protected override bool SerializeSpecific(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return false;
            }

            try
            {
                XmlNode camProfile = xmlDoc[CAM_PROFILE_STRING];
                // The root must already be in the document; this method only adds the labeling
                // element and its children.
                XmlElement labelingCam = xmlDoc.CreateElement(LABELING_CAM_STRING);

                // Sort element array - not stricly necessary but just to be nice :)
                BlockList.Sort();

                // The Sort just above uses the blocks' own ordering and reorders BlockList for the
                // caller too. If the block type cannot be compared, Sort throws and the catch
                // reports false.
                foreach (var iBlock in BlockList)
                {
                    XmlElement blockElement = null;
                    if (SerializeBlock(iBlock, xmlDoc, out blockElement))
                    {
                        labelingCam.AppendChild(blockElement);
                    }
                    else
                    {
                        // One unserializable block aborts the whole save; unlike the lenient
                        // parse, blocks are never skipped here.
                        return false;
                    }
                }

                // Attaching last means the labeling element enters the document already complete,
                // with every block child in sorted order.
                camProfile.AppendChild(labelingCam);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses the element name by testing interfaces in a fixed order: init, standstill,
        /// positioning, sensor alignment, constant speed, constant gear, alignment. A block
        /// matching several interfaces is written as the first match, so reordering branches can
        /// change the element name for the same block. Every branch writes the guide values first,
        /// and each later step runs only if the previous one succeeded.
        /// </summary>
        private bool SerializeBlock(Isd510Block block, XmlDocument xmlDoc, out XmlElement blockElement)
        {
            if ((block == null) || (xmlDoc == null))
            {
                blockElement = null;
                return false;
            }

            try
            {
                bool success = false;

                // The null checks above guarantee that block and xmlDoc are non-null here, so each
                // branch only has to handle attribute writing failures.
                if (block is IInitBlock)
                {
                    IInitBlock initBlock = block as IInitBlock;
                    blockElement = xmlDoc.CreateElement(INITIALIZE_STRING);
                    success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                    if (success)
                    {
                        success = SerializeInitBlock(initBlock, xmlDoc, blockElement);
                    }
                }
                else if (block is IStandstillBlock)
                {
                    IStandstillBlock standstillBlock = block as IStandstillBlock;
                    blockElement = xmlDoc.CreateElement(STANDSTILL_STRING);
                    success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                    if (success)
                    {
                        success = SerializeStandstillBlock(standstillBlock, xmlDoc, blockElement);
                    }
                }
                else if (block is IPositioningBlock)
                {
                    IPositioningBlock positioningBlock = block as IPositioningBlock;
                    // A positioning block that is neither relative nor absolute leaves success
                    // false, which ends in a null element and false.
                    blockElement = null;
                    if (block is IRelativePositioningBlock)
                    {
                        IRelativePositioningBlock relativePositioningBlock = block as IRelativePositioningBlock;
                        blockElement = xmlDoc.CreateElement(RELATIVE_POSITIONING_STRING);
                        success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                        if (success)
                        {
                            success = SerializeRelativePositioningBlock(relativePositioningBlock, xmlDoc, blockElement);
                        }
                    }
                    else if (block is IAbsolutePositioningBlock)
                    {
                        IAbsolutePositioningBlock absolutePositioningBlock = block as IAbsolutePositioningBlock;
                        blockElement = xmlDoc.CreateElement(ABSOLUTE_POSITIONING_STRING);
                        success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                        if (success)
                        {
                            success = SerializeAbsolutePositioningBlock(absolutePositioningBlock, xmlDoc, blockElement);
                        }
                    }

                    // The velocity and acceleration attributes go last for both positioning forms,
                    // after the angle attributes.
                    if (success)
                    {
                        success = SerializePositioningBlockCommonEnd(positioningBlock, xmlDoc, blockElement);
                    }
                }
                else if (block is ISensorAlignmentBlock)
                {
                    ISensorAlignmentBlock sensorAlignmentBlock = block as ISensorAlignmentBlock;
                    // As with positioning, a sensor alignment block of neither the mark nor the
                    // pattern kind leaves success false.
                    blockElement = null;
                    if (block is IMarkAlignmentBlock)
                    {
                        IMarkAlignmentBlock markAlignmentBlock = block as IMarkAlignmentBlock;
                        blockElement = xmlDoc.CreateElement(MARK_ALIGN_STRING);
                        success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                        if (success)
                        {
                            // The shared sensor attributes come before the mark-only ones; the
                            // parser reads by name, so this order affects only the file layout.
                            success = SerializeSensorAlignmentBlockCommonStart(sensorAlignmentBlock, xmlDoc, blockElement);
                        }
                        if (success)
                        {
                            success = SerializeMarkAlignmentBlock(markAlignmentBlock, xmlDoc, blockElement);
                        }
                    }
                    else if (block is IPatternAlignmentBlock)
                    {
                        IPatternAlignmentBlock patternAlignmentBlock = block as IPatternAlignmentBlock;
                        blockElement = xmlDoc.CreateElement(PATTERN_ALIGN_STRING);
                        success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                        if (success)
                        {
                            // The same shared sensor group as for mark alignment, written before
                            // SubSample and CheckLength.
                            success = SerializeSensorAlignmentBlockCommonStart(sensorAlignmentBlock, xmlDoc, blockElement);
                        }
                        if (success)
                        {
                            success = SerializePatternAlignmentBlock(patternAlignmentBlock, xmlDoc, blockElement);
                        }
                    }
                }
                else if (block is IConstantSpeedBlock)
                {
                    IConstantSpeedBlock constantSpeedBlock = block as IConstantSpeedBlock;
                    blockElement = xmlDoc.CreateElement(CONSTANT_SPEED_STRING);
                    success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                    if (success)
                    {
                        success = SerializeConstantSpeedBlock(constantSpeedBlock, xmlDoc, blockElement);
                    }
                }
                else if (block is IConstantGearBlock)
                {
                    IConstantGearBlock constantGearBlock = block as IConstantGearBlock;
                    blockElement = xmlDoc.CreateElement(CONSTANT_GEAR_STRING);
                    success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                    if (success)
                    {
                        success = SerializeConstantGearBlock(constantGearBlock, xmlDoc, blockElement);
                    }
                }
                else if (block is IAlignmentBlock)
                {
                    IAlignmentBlock alignmentBlock = block as IAlignmentBlock;
                    // Unlike positioning, the shared velocity and acceleration come right after
                    // the guide values and before the type-specific attributes; a block that is
                    // neither static nor dynamic falls through with success false.
                    blockElement = null;
                    if (block is IStaticAlignmentBlock)
                    {
                        IStaticAlignmentBlock staticAlignmentBlock = block as IStaticAlignmentBlock;
                        blockElement = xmlDoc.CreateElement(STATIC_ALIGN_STRING);
                        success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                        if (success)
                        {
                            success = SerializeAlignmentBlockCommonStart(alignmentBlock, xmlDoc, blockElement);
                        }
                        if (success)
                        {
                            success = SerializeStaticAlignmentBlock(staticAlignmentBlock, xmlDoc, blockElement);
                        }
                    }
                    else if (block is IDynamicAlignmentBlock)
                    {
                        IDynamicAlignmentBlock dynamicAlignmentBlock = block as IDynamicAlignmentBlock;
                        blockElement = xmlDoc.CreateElement(DYNAMIC_ALIGN_STRING);
                        success = SerializeBlockCommonStart(block, xmlDoc, blockElement);
                        if (success)
                        {
                            success = SerializeAlignmentBlockCommonStart(alignmentBlock, xmlDoc, blockElement);
                        }
                        if (success)
                        {
                            success = SerializeDynamicAlignmentBlock(dynamicAlignmentBlock, xmlDoc, blockElement);
                        }
                    }
                }
                else
                {
                    // An Isd510Block outside every branch produces no element, and
                    // SerializeSpecific then fails the whole save.
                    blockElement = null;
                    success = false;
                }

                if (success)
                {
                    return true;
                }
                else
                {
                    // A partly built element is dropped here, so callers get either an element
                    // that every step succeeded on or null.
                    blockElement = null;
                    return false;
                }
            }
            catch (Exception)
            {
                blockElement = null;
                return false;
            }
        }

        /// <summary>
        /// Writes SubSample as the number behind the enum by casting to ushort; for example, a
        /// member whose value is 4 is written as "4", which ParsePatternAlignmentBlock's Enum.Parse
        /// reads back.
        /// </summary>
        private bool SerializePatternAlignmentBlock(IPatternAlignmentBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(SUBSAMPLE_STRING));
                blockElement.Attributes[SUBSAMPLE_STRING].Value = ((ushort)block.SubSample).ToString();

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(CHECK_LENGTH_STRING));
                blockElement.Attributes[CHECK_LENGTH_STRING].Value = block.CheckLength.ToString(CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the three mark-only attributes; the shared sensor group was already written by
        /// SerializeSensorAlignmentBlockCommonStart.
        /// </summary>
        private bool SerializeMarkAlignmentBlock(IMarkAlignmentBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(SENSOR_TYPE_STRING));
                blockElement.Attributes[SENSOR_TYPE_STRING].Value = block.SensorType.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(MIN_LENGTH_STRING));
                blockElement.Attributes[MIN_LENGTH_STRING].Value = block.MinLength.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(MAX_LENGTH_STRING));
                blockElement.Attributes[MAX_LENGTH_STRING].Value = block.MaxLength.ToString(CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds one unnumbered SegmentID, which is how ParseDynamicAlignmentBlock reads it.
        /// </summary>
        private bool SerializeDynamicAlignmentBlock(IDynamicAlignmentBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(SEGMENT_ID_STRING));
                blockElement.Attributes[SEGMENT_ID_STRING].Value = block.SegmentID.ToString(CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes NodeID and the count, then one numbered SegmentID and PlateAngle pair per
        /// alternative. SegmentIds and PlateAngles must hold at least NumOfAlternatives entries; if
        /// indexing throws, the catch returns false and the whole save fails.
        /// </summary>
        private bool SerializeStaticAlignmentBlock(IStaticAlignmentBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(NODE_ID_STRING));
                blockElement.Attributes[NODE_ID_STRING].Value = block.NodeID.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(NUM_OF_ALTERNATIVES_STRING));
                blockElement.Attributes[NUM_OF_ALTERNATIVES_STRING].Value = block.NumOfAlternatives.ToString(CultureInfo.InvariantCulture);

                for (int i = 0; i < block.NumOfAlternatives; i++)
                {
                    // Index 0 becomes SegmentID1 and PlateAngle1, matching the one-based loop in
                    // ParseStaticAlignmentBlock; a count of 0 writes no numbered attributes at
                    // all.
                    blockElement.Attributes.Append(xmlDoc.CreateAttribute(SEGMENT_ID_STRING + (i + 1).ToString()));
                    blockElement.Attributes[SEGMENT_ID_STRING + (i + 1).ToString()].Value = block.SegmentIds[i].ToString(CultureInfo.InvariantCulture);

                    blockElement.Attributes.Append(xmlDoc.CreateAttribute(PLATE_ANGLE_STRING + (i + 1).ToString()));
                    blockElement.Attributes[PLATE_ANGLE_STRING + (i + 1).ToString()].Value = block.PlateAngles[i].ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The guide angle is read from a property in revolutions and the others from properties in
        /// degrees, yet all three use the same G9 format.
        /// </summary>
        private bool SerializeConstantGearBlock(IConstantGearBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(ACC_GUIDE_ANGLE_STRING));
                blockElement.Attributes[ACC_GUIDE_ANGLE_STRING].Value = block.AccGuideAngleDeg.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(CONST_PLATE_ANGLE_STRING));
                blockElement.Attributes[CONST_PLATE_ANGLE_STRING].Value = block.ConstPlateAngleDeg.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(CONST_GUIDE_ANGLE_STRING));
                blockElement.Attributes[CONST_GUIDE_ANGLE_STRING].Value = block.ConstGuideAngleRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// AccTime and DecTime are written as plain integers and the angle and speed with G9,
        /// matching the parser's ushort and float reads.
        /// </summary>
        private bool SerializeConstantSpeedBlock(IConstantSpeedBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(ACC_TIME_STRING));
                blockElement.Attributes[ACC_TIME_STRING].Value = block.AccTime.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(CONST_PLATE_ANGLE_STRING));
                blockElement.Attributes[CONST_PLATE_ANGLE_STRING].Value = block.ConstPlateAngleDeg.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(CONST_PLATE_SPEED_STRING));
                blockElement.Attributes[CONST_PLATE_SPEED_STRING].Value = block.ConstPlateSpeedRps.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(DEC_TIME_STRING));
                blockElement.Attributes[DEC_TIME_STRING].Value = block.DecTime.ToString(CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the two plate angles; velocities and accelerations are added afterwards by
        /// SerializePositioningBlockCommonEnd.
        /// </summary>
        private bool SerializeAbsolutePositioningBlock(IAbsolutePositioningBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(START_PLATE_ANGLE_STRING));
                blockElement.Attributes[START_PLATE_ANGLE_STRING].Value = block.StartPlateAngleDeg.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(END_PLATE_ANGLE_STRING));
                blockElement.Attributes[END_PLATE_ANGLE_STRING].Value = block.EndPlateAngleDeg.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the single plate angle; the shared motion attributes follow through
        /// SerializePositioningBlockCommonEnd.
        /// </summary>
        private bool SerializeRelativePositioningBlock(IRelativePositioningBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(PLATE_ANGLE_STRING));
                blockElement.Attributes[PLATE_ANGLE_STRING].Value = block.PlateAngleDeg.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The end angle comes from EndPlateAngleRev but uses the same EndPlateAngle name that
        /// absolute positioning fills from degrees; when reading, the element name keeps them
        /// apart.
        /// </summary>
        private bool SerializeInitBlock(IInitBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(END_PLATE_ANGLE_STRING));
                blockElement.Attributes[END_PLATE_ANGLE_STRING].Value = block.EndPlateAngleRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(PARTITION_STRING));
                // Partition and Revolutions are written as plain integers, which Convert.ToByte
                // and Convert.ToUInt16 read back in ParseInitBlock.
                blockElement.Attributes[PARTITION_STRING].Value = block.Partition.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(REVOLUTIONS_STRING));
                blockElement.Attributes[REVOLUTIONS_STRING].Value = block.Revolutions.ToString(CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Always returns true, so a standstill element carries exactly the two guide value
        /// attributes.
        /// </summary>
        private bool SerializeStandstillBlock(IStandstillBlock standstillBlock, XmlDocument xmlDoc, XmlElement blockElement)
        {
            // No additional values needed here (they're all parameters from IBlocks)
            return true;
        }

        /// <summary>
        /// Writes the attributes every block type carries, and runs first in each SerializeBlock
        /// branch.
        /// </summary>
        private bool SerializeBlockCommonStart(Isd510Block block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(START_GUIDE_VALUE_STRING));
                // G7 writes at most seven significant digits, so a StartGuideValue of 123.456789f
                // is saved as "123.4568"; the same applies to DeltaGuideValue.
                blockElement.Attributes[START_GUIDE_VALUE_STRING].Value = block.StartGuideValue.ToString("G7", CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(DELTA_GUIDE_VALUE_STRING));
                blockElement.Attributes[DELTA_GUIDE_VALUE_STRING].Value = block.DeltaGuideValue.ToString("G7", CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes an IPositioningBlock, so it is separate from SerializeAlignmentBlockCommonStart
        /// even though both write the same four attribute names.
        /// </summary>
        private bool SerializePositioningBlockCommonEnd(IPositioningBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(START_VEL_STRING));
                blockElement.Attributes[START_VEL_STRING].Value = block.StartVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(END_VEL_STRING));
                blockElement.Attributes[END_VEL_STRING].Value = block.EndVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(START_ACC_STRING));
                blockElement.Attributes[START_ACC_STRING].Value = block.StartAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(END_ACC_STRING));
                blockElement.Attributes[END_ACC_STRING].Value = block.EndAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same four attributes as the positioning version, but SerializeBlock calls it before the
        /// type-specific attributes rather than after them.
        /// </summary>
        private bool SerializeAlignmentBlockCommonStart(IAlignmentBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(START_VEL_STRING));
                blockElement.Attributes[START_VEL_STRING].Value = block.StartVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(END_VEL_STRING));
                blockElement.Attributes[END_VEL_STRING].Value = block.EndVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(START_ACC_STRING));
                blockElement.Attributes[START_ACC_STRING].Value = block.StartAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(END_ACC_STRING));
                blockElement.Attributes[END_ACC_STRING].Value = block.EndAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the six attributes that mark and pattern alignment share. AccTime, DecTime and
        /// Input are written as plain integer text, while Threshold goes through the G9 format
        /// string used for the float values.
        /// </summary>
        private bool SerializeSensorAlignmentBlockCommonStart(ISensorAlignmentBlock block, XmlDocument xmlDoc, XmlElement blockElement)
        {
            try
            {
                blockElement.Attributes.Append(xmlDoc.CreateAttribute(ACC_TIME_STRING));
                blockElement.Attributes[ACC_TIME_STRING].Value = block.AccTime.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(CONST_PLATE_ANGLE_STRING));
                blockElement.Attributes[CONST_PLATE_ANGLE_STRING].Value = block.ConstPlateAngleDeg.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(CONST_PLATE_SPEED_STRING));
                blockElement.Attributes[CONST_PLATE_SPEED_STRING].Value = block.ConstPlateSpeedRps.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(DEC_TIME_STRING));
                blockElement.Attributes[DEC_TIME_STRING].Value = block.DecTime.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(INPUT_STRING));
                blockElement.Attributes[INPUT_STRING].Value = block.Input.ToString(CultureInfo.InvariantCulture);

                blockElement.Attributes.Append(xmlDoc.CreateAttribute(THRESHOLD_STRING));
                blockElement.Attributes[THRESHOLD_STRING].Value = block.Threshold.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
