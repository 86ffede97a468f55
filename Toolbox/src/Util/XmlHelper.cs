/*
 * Turns a labeling CAM file into an advanced CAM inside the same XML document and writes it to a
 * new file, and separately reports which kind of CAM a file holds. ConvertLabelingToAdvandedCAM
 * detaches the labelingCam element, then walks its child events in document order, turning each
 * into guide nodes, segments and, for mark or pattern alignment, exit conditions under a new
 * advancedCam element. Node IDs, most segment IDs and exit IDs come from counters that carry
 * across loop iterations, so each event's IDs depend on every event before it. The private build
 * methods create elements through that same XmlDocument, and those with optional attributes write
 * them only when the string argument is non-empty. getFileCamType loads a file on its own and
 * checks its profile for the known CAM element names.
 */
using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using System.Xml;

namespace Dorrevia.Toolbox.Util
{
    /// <summary>
    /// This class facilitates operations concerning XML. 
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// These element names are shared by the conversion, which looks up labelingCam and writes
        /// advancedCam, and by getFileCamType, which tests for all three under the CamProfile root,
        /// so changing one changes both what is written and what is detected.
        /// </summary>
        public const string CAM_PROFILE_STRING = "CamProfile";
        public const string BASIC_CAM_STRING = "basicCam";
        public const string ADVANCED_CAM_STRING = "advancedCam";
        public const string LABELING_CAM_STRING = "labelingCam";

        /// <summary>
        /// This method creates a new advanced CAM document for the selected labeling CAM, to be saved to disk.
        /// This is necessary as the labeling CAM is for analysis purposes only.
        /// </summary>
        /// <param name="filename">The filename of the labeling CAM to convert.</param>
        /// <param name="segType">The polynomial segment type (abs or rel).</param>
        /// <returns>The filename under which the advanced CAM was saved.</returns>
        public static string ConvertLabelingToAdvandedCAM(string filename, PolyType segType)
        {
            XmlDocument labelDoc = new XmlDocument();
            labelDoc.Load(filename); // This is the loaded labeling CAM

            // The indexer returns the first child element named labelingCam. RemoveChild detaches
            // it but leaves its children on the returned node, so the loop below can still read
            // the events while the saved file no longer contains them; every other child of the
            // root is kept as loaded.
            XmlNode labelCam = labelDoc.DocumentElement.RemoveChild(labelDoc.DocumentElement[LABELING_CAM_STRING]); // Remove the "labelingCam" node.
            
            XmlElement advCam = labelDoc.CreateElement(ADVANCED_CAM_STRING);
            XmlElement advNodes = labelDoc.CreateElement("nodes");
            XmlElement advSegs = labelDoc.CreateElement("segments");
            XmlElement advActions = labelDoc.CreateElement("actions");
            XmlElement advExits = labelDoc.CreateElement("exits");

            XmlElement guideNode, guidePoly, returnSeg, ms1Seg, exitEle;
            XmlAttribute xa;
            // nodeID is shared by guide nodes and event nodes, so event nodes inside a container
            // take IDs from the same sequence as the guide nodes around it.
            ushort nodeID = 0; // Next guide node in the sequence
            ushort currentNodeID = 0; // Current guide node node in the sequence
            ushort succNodeID = 0; // Node succeeding the last event segment container, 0 if none pending
            ushort esNodeID = 0; // next segment ID in sequence
            // Exit IDs start at 1 and count only exit conditions, independent of node and segment
            // IDs.
            ushort exitID = 1;
            float mpNext, a0, a1, temp;
            float accDur;
            float gvi, da, cga, cpa, dga, hgv;
            string segType_string, def;
            ushort baseSegID;
            float PlateAngleX;

            // The lists are attached before the loop so the loop can read back the last guide node
            // from advNodes and the last segment from advSegs while it builds.
            advCam.AppendChild(advNodes);
            advCam.AppendChild(advSegs);
            advCam.AppendChild(advActions);
            advCam.AppendChild(advExits);
            labelDoc.DocumentElement.AppendChild(advCam);

            // Only absolute gets its own name; any other PolyType value is written as
            // relative.
            segType_string = (segType == PolyType.absolute) ? System.Enum.GetName(typeof(PolyType), PolyType.absolute) : System.Enum.GetName(typeof(PolyType), PolyType.relative);
            // Because the builders skip empty strings, def decides whether a startPos attribute of
            // 0 is written: with absolute segments startPos="0" appears, with relative ones the
            // attribute is left out. In the acceleration polynomials of constGear and of the
            // container events it fills the a0 attribute the same way.
            def = (segType == PolyType.absolute) ? "0" : ""; // Only add "default" attribute if the segments are ABS.

            // The foreach casts each child to XmlElement, so the labeling CAM must hold only
            // element children; each element is one event whose name selects the branch below and
            // whose StartGuideValue and DeltaGuideValue place its end guide node.
            foreach (XmlElement ele in labelCam.ChildNodes)
            {
                // gvi is re-read from every event rather than carried over from the previous one,
                // so each end node lands at that event's own StartGuideValue plus DeltaGuideValue;
                // for example StartGuideValue 0.5 and DeltaGuideValue 0.25 give an end node at
                // 0.75.
                gvi = float.Parse(ele.Attributes["StartGuideValue"].Value, System.Globalization.CultureInfo.InvariantCulture);
                dga = float.Parse(ele.Attributes["DeltaGuideValue"].Value, System.Globalization.CultureInfo.InvariantCulture);

                // create the first guide node (it precedes the first segment)
                if (ele.PreviousSibling == null)
                {
                    // Only the first event creates a start node, with ID 0 at its StartGuideValue;
                    // nodeID then becomes 1, which also keeps 0 free as the no-pending marker used
                    // by succNodeID.
                    guideNode = buildGuideNode(labelDoc, nodeID, gvi, signal: "FALSE");
                    advNodes.AppendChild(guideNode);
                    nodeID++;
                }

                // Every iteration ends by appending a guide node, so the last node in advNodes is
                // where this event starts; it is read back before any branch appends intermediate
                // nodes. Reading the nodeID attribute rather than using nodeID - 1 matters after a
                // container event, whose end node carries the reserved ID instead of the newest
                // one.
                currentNodeID = Convert.ToUInt16(advNodes.LastChild.Attributes["nodeID"].Value);

                switch (ele.Name)
                {
                    case "init":
                        // The return segment runs from the current node to nodeID, the ID of the
                        // end node appended after the switch; EndPlateAngle is passed through
                        // unchanged as offsetRev, and def becomes its startPos.
                        returnSeg = buildReturnSegment(labelDoc, esNodeID,
                                                   currentNodeID,
                                                   nodeID,
                                                   ele.Attributes["Partition"].Value,
                                                   ele.Attributes["Revolutions"].Value,
                                                   ele.Attributes["EndPlateAngle"].Value,
                                                   def,
                            def: "FALSE");
                        advSegs.AppendChild(returnSeg);
                        break;
                    case "standstill":
                        // A standstill is a guide polynomial with distance 0 between the current
                        // node and the upcoming end node, with startPos 0 only for absolute
                        // output.
                        guidePoly = buildGuidePoly(labelDoc, esNodeID, currentNodeID, nodeID, segType_string, "FALSE", "0", def, "");
                        advSegs.AppendChild(guidePoly);
                        break;
                    case "relPos":
                        // Plate angles are given in degrees and written as fractions of 360, so a
                        // PlateAngle of 90 becomes a distance of 0.25.
                        PlateAngleX = float.Parse(ele.Attributes["PlateAngle"].Value, System.Globalization.CultureInfo.InvariantCulture) / 360.0f;
                        guidePoly = buildGuidePoly(labelDoc, esNodeID, currentNodeID, nodeID, segType_string, "FALSE",
                            distance: PlateAngleX.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            startPos: def,
                            endPos: "",
                            startVel: ele.Attributes["StartVel"].Value,
                            endVel: ele.Attributes["EndVel"].Value,
                            startAcc: ele.Attributes["StartAcc"].Value,
                            endAcc: ele.Attributes["EndAcc"].Value);
                        advSegs.AppendChild(guidePoly);
                        break;
                    case "absPos":
                        // An absolute move is written as a relative segment with an explicit
                        // start: StartPlateAngle 90 and EndPlateAngle 270 give startPos 0.25 and
                        // distance 0.5, whatever segType was chosen.
                        mpNext = float.Parse(ele.Attributes["StartPlateAngle"].Value, System.Globalization.CultureInfo.InvariantCulture) / 360f;
                        PlateAngleX = float.Parse(ele.Attributes["EndPlateAngle"].Value, System.Globalization.CultureInfo.InvariantCulture) / 360.0f - mpNext;
                        guidePoly = buildGuidePoly(labelDoc, esNodeID, currentNodeID, nodeID, "relative", "FALSE",
                            distance: PlateAngleX.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            startPos: mpNext.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            endPos: "",
                            startVel: ele.Attributes["StartVel"].Value,
                            endVel: ele.Attributes["EndVel"].Value,
                            startAcc: ele.Attributes["StartAcc"].Value,
                            endAcc: ele.Attributes["EndAcc"].Value);
                        advSegs.AppendChild(guidePoly);
                        break;
                    case "constGear":
                        // constGear splits one event into three segments across two extra guide
                        // nodes: acceleration over AccGuideAngle, constant gear over
                        // ConstGuideAngle, and deceleration over what remains of DeltaGuideValue.
                        da = float.Parse(ele.Attributes["AccGuideAngle"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        // The acceleration guide angle is divided by 360 here, and
                        // ConstGuideAngle stays in degrees for the gear ratio but is divided by
                        // 360 wherever it is added to the guide position.
                        hgv = da / 360.0f;
                        cga = float.Parse(ele.Attributes["ConstGuideAngle"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        // cpa is the plate travel of the constant part as a fraction of 360, so
                        // cpa / cga is the plate travel per guide degree used as the constant
                        // velocity below.
                        cpa = float.Parse(ele.Attributes["ConstPlateAngle"].Value, System.Globalization.CultureInfo.InvariantCulture) / 360.0f;

                        // this is added as a new guiding node in the middle of an existing segment, e.g. constGear
                        mpNext = gvi + hgv;
                        // This first extra node, at gvi + hgv, ends the acceleration part and
                        // takes the current nodeID; nodeID is advanced only after the segment that
                        // ends here has been built.
                        guideNode = buildGuideNode(labelDoc, nodeID, mpNext, signal: "FALSE");
                        advNodes.AppendChild(guideNode);

                        // segment up to intermediate node
                        a0 = 0;
                        // With the positional arguments of the call below, the local a0 and a1
                        // land in the a1 and a2 attributes and def in a0. Read as a polynomial in
                        // guide degrees, def + 0·x + a1·x², its slope 2·a1·x reaches cpa / cga at
                        // x = da: for cpa 1, cga 100 and da 50, a1 is 0.0001 and the slope at 50
                        // is 0.01.
                        a1 = cpa / cga / (2 * da);
                        // The segment runs from the current node to the node just added; startVel
                        // is written as 0 and the three highest coefficients as 0.
                        guidePoly = buildGuidePoly(labelDoc, esNodeID, currentNodeID, nodeID, segType_string, "FALSE", "", "", "", "0", "", "", "", def, a0.ToString(System.Globalization.CultureInfo.InvariantCulture), a1.ToString(System.Globalization.CultureInfo.InvariantCulture), "0", "0", "0");
                        advSegs.AppendChild(guidePoly);
                        nodeID++;
                        esNodeID++;

                        // INTERMEDIATE NODE
                        mpNext = gvi + hgv + cga / 360.0f; // end of constant speed profile
                        // The second extra node sits cga / 360 further on, for example at gvi +
                        // 0.1389 + 0.2778 for da 50 and cga 100; nodeID - 1 in the next call
                        // refers back to the first extra node.
                        guideNode = buildGuideNode(labelDoc, nodeID, mpNext, signal: "FALSE");
                        advNodes.AppendChild(guideNode);

                        // constant speed segment between intermediate and second-to-last node
                        guidePoly = buildGuidePoly(labelDoc, esNodeID, Convert.ToUInt16(nodeID - 1), nodeID, "relative", "FALSE", distance: cpa.ToString(System.Globalization.CultureInfo.InvariantCulture), startPos: "", endPos: "",
                            startVel: System.Convert.ToString(cpa / cga, System.Globalization.CultureInfo.InvariantCulture),
                            endVel: System.Convert.ToString(cpa / cga, System.Globalization.CultureInfo.InvariantCulture));
                        // The constant part covers distance cpa with equal start and end velocity
                        // cpa / cga, so no coefficients are written for it.
                        advSegs.AppendChild(guidePoly);
                        nodeID++;
                        esNodeID++;

                        // last segment
                        temp = (dga - hgv - cga / 360.0f) * 360.0f;
                        // temp is the guide angle left for deceleration, in degrees: with
                        // DeltaGuideValue 1, da 50 and cga 100 it is (1 - 0.1389 - 0.2778) * 360 =
                        // 210. As before, the local a0 and a1 land in the a1 and a2 attributes,
                        // here with no a0 attribute, so the slope a0 + 2·a1·x falls from cpa / cga
                        // to 0 at x = temp, matching endVel 0.
                        a0 = cpa / cga;
                        a1 = -1f * a0 / (2 * temp);
                        // This segment ends at nodeID, which the code after the switch uses for
                        // the end node at gvi + DeltaGuideValue, so constGear consumes three node
                        // IDs and, with the final increment, three segment IDs.
                        guidePoly = buildGuidePoly(labelDoc, esNodeID, Convert.ToUInt16(nodeID - 1), nodeID, "relative", "FALSE", "", "", "", "", "0", "", "", "", a0.ToString(System.Globalization.CultureInfo.InvariantCulture), a1.ToString(System.Globalization.CultureInfo.InvariantCulture), "0", "0", "0");
                        advSegs.AppendChild(guidePoly);
                        break;
                    case "staticAlign":
                        // Alternatives are attached to the node named by the event's own NodeID
                        // attribute and the ID after it, not to currentNodeID and nodeID, and each
                        // takes its segment ID from the file.
                        baseSegID = ushort.Parse(ele.Attributes["NodeID"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        // NumOfAlternatives must fit a byte; the alternative attributes are
                        // numbered from 1, as SegmentID1, PlateAngle1, SegmentID2 and so on up to
                        // that count, and every one must be present.
                        byte altsNum = byte.Parse(ele.Attributes["NumOfAlternatives"].Value, System.Globalization.CultureInfo.InvariantCulture);

                        // each static alignment alternative is a different segment
                        for (int alt = 1; alt <= altsNum; alt++)
                        {
                            ushort altSegID = ushort.Parse(ele.Attributes["SegmentID" + alt.ToString()].Value, System.Globalization.CultureInfo.InvariantCulture);
                            float alignAngle = float.Parse(ele.Attributes["PlateAngle" + alt.ToString()].Value, System.Globalization.CultureInfo.InvariantCulture) / 360f;
                            // All alternatives share the event's StartVel, EndVel, StartAcc and
                            // EndAcc; only the segment ID and distance differ between them.
                            guidePoly = buildGuidePoly(labelDoc, altSegID, baseSegID, (ushort)(baseSegID + 1), type:segType_string, def:"FALSE",
                                distance:alignAngle.ToString(System.Globalization.CultureInfo.InvariantCulture), startPos: def, endPos:"",
                                startVel:ele.Attributes["StartVel"].Value, 
                                endVel: ele.Attributes["EndVel"].Value,
                                startAcc: ele.Attributes["StartAcc"].Value,
                                endAcc:ele.Attributes["EndAcc"].Value);
                            advSegs.AppendChild(guidePoly);
                        }

                        // Leave room in segment ID space for the alternative segments of the static alignment
                        esNodeID += (ushort)(altsNum - 1);
                        // Together with the increment after the switch, esNodeID moves on by
                        // altsNum, for example from 5 to 8 for three alternatives; with zero
                        // alternatives the cast above wraps to 65535 in unchecked arithmetic and
                        // the two steps cancel out.
                        break;
                    case "dynAlign": // This event is directly copied as a moveDistance segment.
                        // The moveDist segment keeps the SegmentID from the file instead of
                        // esNodeID, but still runs from the current node to the upcoming end node,
                        // and its velocities and accelerations are copied as text without parsing.
                        ushort moveDistID = ushort.Parse(ele.Attributes["SegmentID"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        guidePoly = buildMoveDistanceSegment(labelDoc, moveDistID, currentNodeID, nodeID, 
                                                             ele.Attributes["StartVel"].Value,
                                                             ele.Attributes["EndVel"].Value,
                                                             ele.Attributes["StartAcc"].Value,
                                                             ele.Attributes["EndAcc"].Value,
                                                             def,
                                                             def: "FALSE");
                        advSegs.AppendChild(guidePoly);
                        break;
                    case "constSpeed":
                    case "markAlign":
                    case "patternAlign":
                        // Create the containing EventSegmentContainer for the acceleration, constant speed and deceleration segments
                        ms1Seg = buildEventSegContainer(labelDoc, esNodeID, currentNodeID, nodeID, Convert.ToUInt16(nodeID + 1), def: "FALSE");
                        // The container just built takes esNodeID as its segment ID, spans from
                        // the current node to nodeID and starts at event node nodeID + 1. nodeID
                        // itself is reserved in succNodeID so the guide node appended after the
                        // switch can use it even though the event nodes consume the next four IDs.
                        succNodeID = nodeID;

                        // Create first eventNode
                        nodeID++;
                        // With nodeID N on entry, the container ends at guide node N and its event
                        // nodes are N+1 to N+4, linked in order by three time polynomials.
                        ms1Seg["EventNodes"].AppendChild(buildEventNode(labelDoc, nodeID, "FALSE"));

                        // AccTime and DecTime are divided by 1000 where they enter the
                        // coefficients, while their raw values are written as the segment
                        // durations.
                        accDur = float.Parse(ele.Attributes["AccTime"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        float dt = float.Parse(ele.Attributes["ConstPlateAngle"].Value, System.Globalization.CultureInfo.InvariantCulture) / 360f;                            
                        // cv takes the sign of the plate angle, so a negative ConstPlateAngle
                        // makes the velocity coefficients negative while the written startVel and
                        // endVel use Math.Abs(cv). A zero angle or speed makes cv 0 and dt / cv
                        // non-finite, which Convert.ToInt32 below rejects with an
                        // OverflowException.
                        float cv = (float)Math.Sign(dt) * float.Parse(ele.Attributes["ConstPlateSpeed"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        a0 = 0;
                        // Acceleration ramps the slope from 0 to cv * 60 over AccTime / 1000: with
                        // cv 4 and AccTime 200, a1 is 4 * 60 / 0.4 = 600, and the slope 2 * 600 *
                        // 0.2 equals 240, which is cv * 60.
                        a1 = cv * 60 / (2 * (accDur / 1000f)); 
                        
                        // C# evaluates arguments left to right, so nodeID is passed as the
                        // preceding node before ++nodeID raises it for the succeeding one, and
                        // esNodeID += 1 gives this polynomial the ID after the container's. As in
                        // constGear, def and the locals a0 and a1 go to the a0, a1 and a2
                        // attributes.
                        ms1Seg["EventSegments"].AppendChild(buildTimePoly(labelDoc, esNodeID += 1, nodeID, ++nodeID, accDur.ToString(System.Globalization.CultureInfo.InvariantCulture), segType_string, def: "FALSE", a0: def, a1: a0.ToString(System.Globalization.CultureInfo.InvariantCulture), a2: a1.ToString(System.Globalization.CultureInfo.InvariantCulture), a3: "0", a4: "0", a5: "0"));
                        ms1Seg["EventNodes"].AppendChild(buildEventNode(labelDoc, nodeID, "FALSE"));

                        // The constant part is the one marked default TRUE; it carries distance dt
                        // and a duration of dt / cv * 1000 rounded to an integer, ties to even:
                        // ConstPlateAngle 720 and ConstPlateSpeed 4 give dt 2 and duration 500,
                        // and the negated pair -720 and 4 gives the same 500.
                        ms1Seg["EventSegments"].AppendChild(buildTimePoly(labelDoc, ++esNodeID,
                            nodeID, ++nodeID,
                            duration: System.Convert.ToString(System.Convert.ToInt32(dt / cv * 1000f), System.Globalization.CultureInfo.InvariantCulture),
                            type: "relative", def: "TRUE", distance: dt.ToString(System.Globalization.CultureInfo.InvariantCulture), startPos: "",
                            startVel: Math.Abs(cv).ToString(System.Globalization.CultureInfo.InvariantCulture), endVel: Math.Abs(cv).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                        ms1Seg["EventNodes"].AppendChild(buildEventNode(labelDoc, nodeID, "FALSE"));
                        
                        // decDur is parsed inside the branch, so every constSpeed, markAlign and
                        // patternAlign event needs a DecTime attribute as well as AccTime.
                        float decDur = float.Parse(ele.Attributes["DecTime"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        a0 = cv * 60;
                        // Deceleration mirrors acceleration: the slope starts at cv * 60 and
                        // reaches 0 after DecTime / 1000, so cv 4 and DecTime 200 give a0 240 and
                        // a1 -600.
                        a1 = -1f * a0 / (2 * (decDur / 1000f));
                        ms1Seg["EventSegments"].AppendChild(buildTimePoly(labelDoc, ++esNodeID, nodeID, ++nodeID, 
                            duration: System.Convert.ToString(decDur, System.Globalization.CultureInfo.InvariantCulture), type: "relative", def: "FALSE",
                            distance:"", startPos: "",
                            startVel: "", endVel: "", a0: "", a1: a0.ToString(System.Globalization.CultureInfo.InvariantCulture), a2: a1.ToString(System.Globalization.CultureInfo.InvariantCulture), a3: "0", a4: "0", a5: "0"));
                        ms1Seg["EventNodes"].AppendChild(buildEventNode(labelDoc, nodeID, "FALSE"));

                        // The container is appended only after its event nodes and segments are
                        // filled, so advSegs.LastChild below is this container.
                        advSegs.AppendChild(ms1Seg);

                        // A constSpeed event ends here without an exit condition; its end guide
                        // node is still added after the switch.
                        if (ele.Name == "constSpeed")
                            break;

                        // Add the exit condition that ends the constant speed segment.
                        if (ele.Name == "markAlign")
                            exitEle = buildRectMarkExitCondition(labelDoc, exitID,
                                                                 ele.Attributes["Input"].Value,
                                                                 ele.Attributes["SensorType"].Value,
                                                                 ele.Attributes["Threshold"].Value,
                                                                 ele.Attributes["MinLength"].Value,
                                                                 ele.Attributes["MaxLength"].Value);
                        else
                            exitEle = buildPatternExitCondition(labelDoc, exitID,
                                                                ele.Attributes["Input"].Value,
                                                                ele.Attributes["Threshold"].Value,
                                                                ele.Attributes["SubSample"].Value,
                                                                ele.Attributes["CheckLength"].Value);
                        advExits.AppendChild(exitEle);

                        // The exitCond attribute goes on the second child of EventSegments, the
                        // constant-velocity time polynomial, linking it to the exit just added by
                        // number; this depends on the order in which the three time polynomials
                        // were appended above.
                        xa = labelDoc.CreateAttribute("exitCond");
                        xa.Value = exitID.ToString();
                        advSegs.LastChild["EventSegments"].ChildNodes.Item(1).Attributes.Append(xa);
                        // Each exit takes the next number, so exit IDs count markAlign and
                        // patternAlign events in document order: the first gets 1, the second 2.
                        exitID++;
                        break;
                    // Any other element name, not only the two named, also lands here and gets
                    // nothing but an end guide node.
                    default: // continue (dwellGuide and mergeGuide)
                        break;
                }
                // for all branches that come here, there's a new guide node needed
                gvi += dga;
                // succNodeID is non-zero only right after a container event, and using the
                // reserved ID makes the container's succNode and this guide node match. The
                // reserved value is at least 1 because node 0 is created for the first event
                // before any container can reserve an ID.
                if (succNodeID != 0)
                {
                    // Resetting succNodeID keeps the reserved ID from being reused for the next
                    // event's end node.
                    guideNode = buildGuideNode(labelDoc, succNodeID, gvi, signal: "FALSE");
                    succNodeID = 0;
                }
                else
                {
                    // Here nodeID is the same value the branch passed as succNode, so the segment
                    // just built ends at this node.
                    guideNode = buildGuideNode(labelDoc, nodeID, gvi, signal: "FALSE");
                }
                advNodes.AppendChild(guideNode);
                nodeID++; // increment to next guide node ID
                // Both counters advance once more per event after the branch's own increments, so
                // the next event starts with fresh values; in the simplest case, a standstill,
                // each event uses one node ID and one segment ID.
                esNodeID++; // increment to next ID                                
            }
            // The suffix is inserted before the last four characters, so cam.xml becomes
            // cam_Absolute.xml; a filename shorter than four characters makes Insert throw
            // ArgumentOutOfRangeException. Any segType other than absolute gets the _Relative
            // suffix.
            filename = segType == PolyType.absolute ? filename.Insert(filename.Length - 4, "_Absolute") : filename.Insert(filename.Length - 4, "_Relative");

            // The whole document is saved, so the output keeps the root and its other children and
            // holds advancedCam in place of labelingCam.
            labelDoc.Save(filename);

            return filename;
        }

        /// <summary>
        /// Builds one exit with its exitID on the outer exit element and the sensing settings on a
        /// nested rectMark element; the caller passes the event's SensorType as mode. All values
        /// are written as given, including empty ones.
        /// </summary>
        private static XmlElement buildRectMarkExitCondition(XmlDocument labelDoc,
                                                             ushort exitID,
                                                             string input,
                                                             string mode,
                                                             string threshold,
                                                             string minLength,
                                                             string maxLength)
        {
            XmlElement exitEle = labelDoc.CreateElement("exit");
            XmlElement rectMark = labelDoc.CreateElement("rectMark");
            XmlAttribute xa;
            xa = labelDoc.CreateAttribute("exitID");
            xa.Value = exitID.ToString();
            exitEle.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("input");
            xa.Value = input;
            rectMark.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("mode");
            xa.Value = mode;
            rectMark.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("threshold");
            xa.Value = threshold;
            rectMark.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("minLength");
            xa.Value = minLength;
            rectMark.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("maxLength");
            xa.Value = maxLength;
            rectMark.Attributes.Append(xa);

            exitEle.AppendChild(rectMark);

            return exitEle;
        }

        /// <summary>
        /// Same shape as the rectMark exit, with a nested pattern element; the event's SubSample
        /// and CheckLength become subsample and checkLength.
        /// </summary>
        private static XmlElement buildPatternExitCondition(XmlDocument labelDoc,
                                                            ushort exitID,
                                                            string input,
                                                            string threshold,
                                                            string subsample,
                                                            string checkLength)
        {
            XmlElement exitEle = labelDoc.CreateElement("exit");
            XmlElement pattern = labelDoc.CreateElement("pattern");
            XmlAttribute xa;
            xa = labelDoc.CreateAttribute("exitID");
            xa.Value = exitID.ToString();
            exitEle.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("input");
            xa.Value = input;
            pattern.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("threshold");
            xa.Value = threshold;
            pattern.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("subsample");
            xa.Value = subsample;
            pattern.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("checkLength");
            xa.Value = checkLength;
            pattern.Attributes.Append(xa);

            exitEle.AppendChild(pattern);

            return exitEle;
        }

        /// <summary>
        /// segID, precNode, succNode, duration, type and default are always written; every later
        /// attribute is written only when its argument is not the empty string, so callers leave an
        /// attribute out by passing an empty string. Callers pass segID through type by position
        /// and the rest mostly by name.
        /// </summary>
        private static XmlElement buildTimePoly(XmlDocument labelDoc,
                                                    ushort segID,
                                                    ushort precNode,
                                                    ushort succNode,
                                                    string duration,
                                                    string type,
                                                    string def = "FALSE",
                                                    string distance = "",
                                                    string startPos = "",
                                                    string startVel = "",
                                                    string endVel = "",
                                                    string exitCond = "",
                                                    string a0 = "",
                                                    string a1 = "",
                                                    string a2 = "",
                                                    string a3 = "",
                                                    string a4 = "",
                                                    string a5 = "")
        {
            XmlElement timePolySeg = labelDoc.CreateElement("timePoly");
            XmlAttribute xa;
            xa = labelDoc.CreateAttribute("segID");
            xa.Value = segID.ToString();
            timePolySeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("precNode");
            xa.Value = precNode.ToString();
            timePolySeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("succNode");
            xa.Value = succNode.ToString();
            timePolySeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("duration");
            xa.Value = duration;
            timePolySeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("type");
            xa.Value = type;
            timePolySeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("default");
            xa.Value = def;
            timePolySeg.Attributes.Append(xa);

            if (distance != "")
            {
                xa = labelDoc.CreateAttribute("distance");
                xa.Value = distance;
                timePolySeg.Attributes.Append(xa);
            }

            if (startPos != "")
            {
                xa = labelDoc.CreateAttribute("startPos");
                xa.Value = startPos;
                timePolySeg.Attributes.Append(xa);
            }

            if (startVel != "")
            {
                xa = labelDoc.CreateAttribute("startVel");
                xa.Value = startVel;
                timePolySeg.Attributes.Append(xa);
            }

            if (endVel != "")
            {
                xa = labelDoc.CreateAttribute("endVel");
                xa.Value = endVel;
                timePolySeg.Attributes.Append(xa);
            }

            if (exitCond != "")
            {
                xa = labelDoc.CreateAttribute("exitCond");
                xa.Value = exitCond;
                timePolySeg.Attributes.Append(xa);
            }

            if (a0 != "")
            {
                xa = labelDoc.CreateAttribute("a0");
                xa.Value = a0;
                timePolySeg.Attributes.Append(xa);
            }

            if (a1 != "")
            {
                xa = labelDoc.CreateAttribute("a1");
                xa.Value = a1;
                timePolySeg.Attributes.Append(xa);
            }

            if (a2 != "")
            {
                xa = labelDoc.CreateAttribute("a2");
                xa.Value = a2;
                timePolySeg.Attributes.Append(xa);
            }

            if (a3 != "")
            {
                xa = labelDoc.CreateAttribute("a3");
                xa.Value = a3;
                timePolySeg.Attributes.Append(xa);
            }

            if (a4 != "")
            {
                xa = labelDoc.CreateAttribute("a4");
                xa.Value = a4;
                timePolySeg.Attributes.Append(xa);
            }

            if (a5 != "")
            {
                xa = labelDoc.CreateAttribute("a5");
                xa.Value = a5;
                timePolySeg.Attributes.Append(xa);
            }
            return timePolySeg;
        }

        /// <summary>
        /// An event node carries only its ID and a signal flag; every call in the conversion passes
        /// FALSE.
        /// </summary>
        private static XmlElement buildEventNode(XmlDocument labelDoc, ushort eventNodeID, string signal="FALSE")
        {
            XmlElement retNode = labelDoc.CreateElement("eventNode");
            XmlAttribute xa;
            xa = labelDoc.CreateAttribute("nodeID");
            xa.Value = eventNodeID.ToString();
            retNode.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("signal");
            xa.Value = signal;
            retNode.Attributes.Append(xa);

            return retNode;
        }
        /// <summary>
        /// This method creates a new Event Segment Container. To be formatted and populated through other methods.
        /// </summary>
        /// <param name="labelDoc">The Xml object where the container will exist.</param>
        /// <param name="segID">The container's segment ID number.</param>
        /// <param name="precNode">The node that precedes the container.</param>
        /// <param name="succNode">The node that succeeds the container.</param>
        /// <param name="startEvNodeID">The event node the container starts with.</param>
        /// <param name="def">The value of the "default" attribute.</param>
        /// <returns>The container with empty "EventNodes" and "EventSegments" children.</returns>
        private static XmlElement buildEventSegContainer(XmlDocument labelDoc,
                                                 ushort segID,
                                                 ushort precNode,
                                                 ushort succNode,
                                                 ushort startEvNodeID,
                                                 string def = "FALSE")
        {
            // The child names EventNodes and EventSegments are looked up by name in the
            // conversion, through ms1Seg["EventNodes"] and advSegs.LastChild["EventSegments"], so
            // renaming them here makes those indexers return null and the AppendChild or
            // ChildNodes calls on them throw.
            XmlElement eventSegCont = labelDoc.CreateElement("eventSegmentContainer");
            XmlAttribute xa;
            xa = labelDoc.CreateAttribute("segID");
            xa.Value = segID.ToString();
            eventSegCont.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("precNode");
            xa.Value = precNode.ToString();
            eventSegCont.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("succNode");
            xa.Value = succNode.ToString();
            eventSegCont.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("default");
            xa.Value = def;
            eventSegCont.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("startingEventNode");
            xa.Value = startEvNodeID.ToString();
            eventSegCont.Attributes.Append(xa);

            XmlElement eventNodes = labelDoc.CreateElement("EventNodes");
            XmlElement eventSegments = labelDoc.CreateElement("EventSegments");

            eventSegCont.AppendChild(eventNodes);
            eventSegCont.AppendChild(eventSegments);


            return eventSegCont;
        }

        /// <summary>
        /// The velocity and acceleration attributes are always written, even when empty; only
        /// startPos is skipped when empty, which lets relative output leave it out.
        /// </summary>
        private static XmlElement buildMoveDistanceSegment(XmlDocument labelDoc,
                                                           ushort segID,
                                                           ushort precNode,
                                                           ushort succNode,
                                                           string startVel,
                                                           string endVel,
                                                           string startAcc,
                                                           string endAcc,
                                                           string startPos,
                                                           string def = "FALSE")
        {
            XmlElement moveDistSeg = labelDoc.CreateElement("moveDistSeg");
            XmlAttribute xa;
            xa = labelDoc.CreateAttribute("segID");
            xa.Value = segID.ToString();
            moveDistSeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("precNode");
            xa.Value = precNode.ToString();
            moveDistSeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("succNode");
            xa.Value = succNode.ToString();
            moveDistSeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("default");
            xa.Value = def;
            moveDistSeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("startVel");
            xa.Value = startVel;
            moveDistSeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("endVel");
            xa.Value = endVel;
            moveDistSeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("startAcc");
            xa.Value = startAcc;
            moveDistSeg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("endAcc");
            xa.Value = endAcc;
            moveDistSeg.Attributes.Append(xa);

            if (startPos != "")
            {
                xa = labelDoc.CreateAttribute("startPos");
                xa.Value = startPos;
                moveDistSeg.Attributes.Append(xa);
            }

            return moveDistSeg;
        }

        /// <summary>
        /// Attributes are written in a fixed order, startPos before distance, regardless of
        /// parameter order. Several calls pass distance, startPos, endPos and the coefficients by
        /// position, so inserting or reordering parameters here would move values into other
        /// attributes; the standstill call, for example, relies on the seventh argument being
        /// distance.
        /// </summary>
        private static XmlElement buildGuidePoly(XmlDocument labelDoc,
                                                 ushort segID,
                                                 ushort precNode,
                                                 ushort succNode,
                                                 string type,
                                                 string def = "FALSE",
                                                 string distance = "",
                                                 string startPos = "",
                                                 string endPos = "",
                                                 string startVel = "",
                                                 string endVel = "",
                                                 string startAcc = "",
                                                 string endAcc = "",
                                                 string a0 = "",
                                                 string a1 = "",
                                                 string a2 = "",
                                                 string a3 = "",
                                                 string a4 = "",
                                                 string a5 = "")
        {
            XmlElement guidePolyseg = labelDoc.CreateElement("guidePoly");
            XmlAttribute xa;
            xa = labelDoc.CreateAttribute("segID");
            xa.Value = segID.ToString();
            guidePolyseg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("precNode");
            xa.Value = precNode.ToString();
            guidePolyseg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("succNode");
            xa.Value = succNode.ToString();
            guidePolyseg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("default");
            xa.Value = def;
            guidePolyseg.Attributes.Append(xa);
            xa = labelDoc.CreateAttribute("type");
            xa.Value = type;
            guidePolyseg.Attributes.Append(xa);

            if (startPos != "")
            {
                xa = labelDoc.CreateAttribute("startPos");
                xa.Value = startPos;
                guidePolyseg.Attributes.Append(xa);
            }

            if (distance != "")
            {
                xa = labelDoc.CreateAttribute("distance");
                xa.Value = distance;
                guidePolyseg.Attributes.Append(xa);
            }

            if (endPos != "")
            {
                xa = labelDoc.CreateAttribute("endPos");
                xa.Value = endPos;
                guidePolyseg.Attributes.Append(xa);
            }

            if (startVel != "")
            {
                xa = labelDoc.CreateAttribute("startVel");
                xa.Value = startVel;
                guidePolyseg.Attributes.Append(xa);
            }

            if (endVel != "")
            {
                xa = labelDoc.CreateAttribute("endVel");
                xa.Value = endVel;
                guidePolyseg.Attributes.Append(xa);
            }

            if (startAcc != "")
            {
                xa = labelDoc.CreateAttribute("startAcc");
                xa.Value = startAcc;
                guidePolyseg.Attributes.Append(xa);
            }

            if (endAcc != "")
            {
                xa = labelDoc.CreateAttribute("endAcc");
                xa.Value = endAcc;
                guidePolyseg.Attributes.Append(xa);
            }

            if (a0 != "")
            {
                xa = labelDoc.CreateAttribute("a0");
                xa.Value = a0;
                guidePolyseg.Attributes.Append(xa);
            }

            if (a1 != "")
            {
                xa = labelDoc.CreateAttribute("a1");
                xa.Value = a1;
                guidePolyseg.Attributes.Append(xa);
            }

            if (a2 != "")
            {
                xa = labelDoc.CreateAttribute("a2");
                xa.Value = a2;
                guidePolyseg.Attributes.Append(xa);
            }

            if (a3 != "")
            {
                xa = labelDoc.CreateAttribute("a3");
                xa.Value = a3;
                guidePolyseg.Attributes.Append(xa);
            }

            if (a4 != "")
            {
                xa = labelDoc.CreateAttribute("a4");
                xa.Value = a4;
                guidePolyseg.Attributes.Append(xa);
            }

            if (a5 != "")
            {
                xa = labelDoc.CreateAttribute("a5");
                xa.Value = a5;
                guidePolyseg.Attributes.Append(xa);
            }

            return guidePolyseg;
        }

        /// <summary>
        /// Only startPos is optional; partition, revolutions and offsetRev are copied as text from
        /// the init event.
        /// </summary>
        private static XmlElement buildReturnSegment(XmlDocument doc,
                                                     ushort segID,
                                                     ushort precNode,
                                                     ushort succNode,
                                                     string partition,
                                                     string revolutions,
                                                     string offsetRev,
                                                     string startPos,
                                                     string def = "FALSE")
        {
            XmlElement returnseg = doc.CreateElement("returnSeg");
            XmlAttribute xa;
            xa = doc.CreateAttribute("segID");
            xa.Value = segID.ToString();
            returnseg.Attributes.Append(xa);
            xa = doc.CreateAttribute("precNode");
            xa.Value = precNode.ToString();
            returnseg.Attributes.Append(xa);
            xa = doc.CreateAttribute("succNode");
            xa.Value = succNode.ToString();
            returnseg.Attributes.Append(xa);
            xa = doc.CreateAttribute("default");
            xa.Value = def;
            returnseg.Attributes.Append(xa);
            xa = doc.CreateAttribute("partition");
            xa.Value = partition;
            returnseg.Attributes.Append(xa);
            xa = doc.CreateAttribute("revolutions");
            xa.Value = revolutions;
            returnseg.Attributes.Append(xa);
            xa = doc.CreateAttribute("offsetRev");
            xa.Value = offsetRev;
            returnseg.Attributes.Append(xa);

            if (startPos != "")
            {
                xa = doc.CreateAttribute("startPos");
                xa.Value = startPos;
                returnseg.Attributes.Append(xa);
            }

            return returnseg;
        }

        /// <summary>
        /// masterPos is written with the invariant culture, matching the float.Parse calls that
        /// read guide values, so a position such as 0.75 keeps a dot as decimal separator under any
        /// locale.
        /// </summary>
        private static XmlElement buildGuideNode(XmlDocument labelDoc, ushort id, float masterPos, string signal="FALSE")
        {
            XmlElement guideNode = labelDoc.CreateElement("guideNode");
            XmlAttribute xa = labelDoc.CreateAttribute("nodeID");
            XmlAttribute xa1 = labelDoc.CreateAttribute("masterPos");
            XmlAttribute xa2 = labelDoc.CreateAttribute("signal");
            xa.Value = id.ToString();
            xa1.Value = masterPos.ToString(System.Globalization.CultureInfo.InvariantCulture);
            xa2.Value = signal;
            guideNode.Attributes.Append(xa);
            guideNode.Attributes.Append(xa1);
            guideNode.Attributes.Append(xa2);

            return guideNode;
        }

        /// <summary>
        /// Convenience method to import CAM profiles from files without using the XmlDocument object.
        /// </summary>
        /// <param name="filename">Fully qualified filename.</param>
        /// <returns>The type of the camProfile being requested.</returns>
        public static string getFileCamType(string filename)
        {
            // Any failure, including a missing file, malformed XML or a root not named CamProfile
            // (which leaves camProfile null and throws on the next indexer), returns String.Empty,
            // the same as a profile with none of the three elements. Checks run in the order
            // basic, advanced, labeling and the first present one wins, so a file holding both
            // basicCam and advancedCam reports basicCam.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XmlNode camProfile = doc[CAM_PROFILE_STRING];
                if (camProfile[BASIC_CAM_STRING] != null)
                    return BASIC_CAM_STRING;
                if (camProfile[ADVANCED_CAM_STRING] != null)
                    return ADVANCED_CAM_STRING;
                if (camProfile[LABELING_CAM_STRING] != null)
                    return LABELING_CAM_STRING;
                return String.Empty;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
    }
}
