/*
 * Writes curve editor elements (guide and time nodes and segments) as single XML elements whose
 * data is held in attributes. It also rebuilds them from an XmlTextReader that is positioned on
 * such an element. Writing dispatches on runtime type to one overload per kind; segments write
 * common attributes first and then extras chosen by their subtype. Reading picks nodes by element
 * name and segments by the subType attribute. It constructs each object with neutral values and
 * then assigns each attribute that parses, so a missing or malformed number keeps the constructed
 * value. Time node Y and TimePoly endY are written relative to the related container's preceding
 * node.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.BasicCam;
using Dorrevia.Toolbox.CurveEditor2.Elements.CurveElements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    public static class XmlConverter
    {
        /// <summary>
        /// The type checks run in order, and each cast selects the matching overload at compile
        /// time. An element that matches none of the four types writes nothing. cultureInfo is not
        /// passed on, so numbers are formatted by their own ToString() under the current culture.
        /// </summary>
        internal static void ElementToXml(XmlTextWriter w, Element elem, CultureInfo cultureInfo)
        {
            if (elem is GuideNode)
            {
                ElementToXml(w, (GuideNode)elem);
            }
            else if (elem is GuideSegment)
            {
                ElementToXml(w, (GuideSegment)elem);
            }
            else if (elem is TimeNode)
            {
                ElementToXml(w, (TimeNode)elem);
            }
            else if (elem is TimeSegment)
            {
                ElementToXml(w, (TimeSegment)elem);
            }
        }

        /// <summary>
        /// precNode, succNode and relatedCont hold whatever the nodes' and container's ToString()
        /// return. The reader overloads do not read them back and take the nodes as arguments
        /// instead.
        /// </summary>
        internal static void ElementToXml(XmlTextWriter w, TimeSegment seg)
        {
            w.WriteStartElement("timeSegment");
            w.WriteAttributeString("name", seg.Name);
            w.WriteAttributeString("relatedCont", seg.RelatedContainer.ToString());
            // The enum's ToString() gives the member name, which the reader turns back into the
            // subtype with Enum.Parse.
            w.WriteAttributeString("subType", seg.TimeSegmentType.ToString());
            w.WriteAttributeString("precNode", seg.PrecedingNode.ToString());
            w.WriteAttributeString("succNode", seg.SucceedingNode.ToString());
            // isDefault is "true" only when this exact segment is the preceding node's
            // DefaultSegment, compared with ==.
            if (seg.PrecedingNode.DefaultSegment == seg)
            {
                w.WriteAttributeString("isDefault", "true");
            }
            else
            {
                w.WriteAttributeString("isDefault", "false");
            }

            // Only three subtypes add attributes; any other TimeSegmentType writes just the common
            // ones through the empty default.
            switch (seg.TimeSegmentType)
            {
                case enumTimeSegmentType.PatternSearchSegment:
                    // The cast assumes the runtime class matches TimeSegmentType; if it does not,
                    // InvalidCastException is thrown.
                    PatternSearchSegment pattSearch = (PatternSearchSegment)seg;
                    w.WriteAttributeString("sourceID", pattSearch.SourceID.ToString());
                    w.WriteAttributeString("subSample", pattSearch.SubSample.ToString());
                    w.WriteAttributeString("filterFile", pattSearch.FilterFile);
                    w.WriteAttributeString("threshold", pattSearch.Threshold.ToString());
                    w.WriteAttributeString("checkLength", pattSearch.CheckLength.ToString());
                    break;
                case enumTimeSegmentType.RectangleMarkSegment:
                    RectangleMarkSegment rectSearch = (RectangleMarkSegment)seg;
                    w.WriteAttributeString("sourceID", rectSearch.SourceID.ToString());
                    w.WriteAttributeString("threshold", rectSearch.Threshold.ToString());
                    w.WriteAttributeString("minLength", rectSearch.MinLength.ToString());
                    w.WriteAttributeString("maxLength", rectSearch.MaxLength.ToString());
                    break;
                case enumTimeSegmentType.TimePoly:
                    // endY is stored relative to the container's start: an EndRotorAngle of 120
                    // with the container's preceding node at PositionY 90 gives endY 30. The
                    // TimePoly reader assigns the stored number to EndRotorAngle unchanged.
                    w.WriteAttributeString("endY", (((TimePoly)seg).EndRotorAngle - ((TimePoly)seg).RelatedContainer.PrecedingNode.PositionY).ToString());
                    w.WriteAttributeString("startAcc", ((TimePoly)seg).StartAcceleration.ToString());
                    w.WriteAttributeString("endAcc", ((TimePoly)seg).EndAcceleration.ToString());
                    break;

                default:
                    break;
            }

            w.WriteEndElement();
        }

        /// <summary>
        /// Uses the same common attributes as a time segment except relatedCont, and
        /// GuideSegmentType then decides the extras. AngleSegment writes none, while an unlisted
        /// subtype throws instead of writing a bare element.
        /// </summary>
        internal static void ElementToXml(XmlTextWriter w, GuideSegment seg)
        {
            w.WriteStartElement("guideSegment");
            w.WriteAttributeString("name", seg.Name);
            w.WriteAttributeString("subType", seg.GuideSegmentType.ToString());
            w.WriteAttributeString("precNode", seg.PrecedingNode.ToString());
            w.WriteAttributeString("succNode", seg.SucceedingNode.ToString());
            if (seg.PrecedingNode.DefaultSegment == seg)
            {
                w.WriteAttributeString("isDefault", "true");
            }
            else
            {
                w.WriteAttributeString("isDefault", "false");
            }

            switch (seg.GuideSegmentType)
            {
                case enumGuideSegmentType.AngleSegment:
                    break;
                case enumGuideSegmentType.ContainerSegment:
                    // firstNode holds the ToString() of the container's first time node, and the
                    // reader hands this string back to the ContainerSegment constructor.
                    w.WriteAttributeString("firstNode", ((ContainerSegment)seg).FirstTimeNode.ToString());
                    break;
                case enumGuideSegmentType.FlyingStopSegment:
                    // The attribute names differ from the properties: deltaYBrake carries
                    // BrakeDist and constRotAngle carries MaxConstDist. The reader maps them back
                    // the same way.
                    w.WriteAttributeString("deltaYBrake", ((FlyingStopSegment)seg).BrakeDist.ToString());
                    w.WriteAttributeString("constRotAngle", ((FlyingStopSegment)seg).MaxConstDist.ToString());
                    break;
                case enumGuideSegmentType.GuidePoly:
                    w.WriteAttributeString("endY", ((GuidePoly)seg).EndRotorAngle.ToString());
                    w.WriteAttributeString("startAcc", ((GuidePoly)seg).StartAcceleration.ToString());
                    w.WriteAttributeString("endAcc", ((GuidePoly)seg).EndAcceleration.ToString());
                    break;
                case enumGuideSegmentType.ReturnSegment:
                    // cornerCount carries Partition, which the reader parses as a ushort, and
                    // angle carries EndRotorAngle.
                    w.WriteAttributeString("cornerCount", ((ReturnSegment)seg).Partition.ToString());
                    w.WriteAttributeString("angle", ((ReturnSegment)seg).EndRotorAngle.ToString());
                    break;
                default:
                    // For an unlisted subtype, the writer already holds the comment and an
                    // unclosed guideSegment start tag when ArgumentOutOfRangeException is thrown.
                    w.WriteComment("UNKNOWN SUBTYPE!!!!");
                    throw new ArgumentOutOfRangeException();
            }
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes no segment information; the time node is tied to its container only through the
        /// relatedCont string.
        /// </summary>
        internal static void ElementToXml(XmlTextWriter w, TimeNode node)
        {
            w.WriteStartElement("timeNode");
            w.WriteAttributeString("name", node.Name);
            w.WriteAttributeString("relatedCont", node.RelatedContainer.ToString());
            w.WriteAttributeString("positionX", node.PositionX.ToString());
            // positionY is relative to the related container's preceding node, as endY is for
            // TimePoly, while positionX is written absolute.
            w.WriteAttributeString("positionY", (node.PositionY - node.RelatedContainer.PrecedingNode.PositionY).ToString());
            w.WriteAttributeString("speed", node.Speed.ToString());
            // Writes literal lowercase strings so the reader's exact comparison with "true"
            // matches; bool.ToString() would give "True".
            if (node.IsSilent)
            {
                w.WriteAttributeString("isSilent", "true");
            }
            else
            {
                w.WriteAttributeString("isSilent", "false");
            }

            w.WriteEndElement();
        }

        /// <summary>
        /// BasicCamDataPointElement is a GuideNode subtype with its own element name, so the reader
        /// can rebuild the right class. Both element names share the same attributes.
        /// </summary>
        internal static void ElementToXml(XmlTextWriter w, GuideNode node)
        {
            if (node is BasicCamDataPointElement)
            {
                w.WriteStartElement("basicCamDataPoint");
            }
            else
            {
                w.WriteStartElement("guideNode");
            }
            
            w.WriteAttributeString("name", node.Name);
            w.WriteAttributeString("positionX", node.PositionX.ToString());
            w.WriteAttributeString("positionY", node.PositionY.ToString());
            w.WriteAttributeString("speed", node.Speed.ToString());
            // isStartNode marks the curve's FirstNode, compared with ==. XmlToElement does not
            // read it back.
            if (node.RelatedCurve.FirstNode == node)
            {
                w.WriteAttributeString("isStartNode", "true");
            }
            else
            {
                w.WriteAttributeString("isStartNode", "false");
            }
            
            if (node.IsSilent)
            {
                w.WriteAttributeString("isSilent", "true");
            }
            else
            {
                w.WriteAttributeString("isSilent", "false");
            }

            w.WriteEndElement();
        }

        /// <summary>
        /// Chooses the node kind from r.Name, so the reader must already be positioned on the
        /// element. Any other name returns null, including the segment element names, which the
        /// other overloads handle. Coordinates start at 0, and only a parsed attribute replaces
        /// them.
        /// </summary>
        internal static Element XmlToElement(CurveEditor2 editor, Dorrevia.Toolbox.CurveEditor2.Elements.Curve targetCurve, XmlTextReader r, CultureInfo cultureInfo)
        {
            // This is System.Windows.Point with double X and Y; each parsed float is widened into
            // it.
            Point point = new Point();
            float temp;

            if (r.Name == "guideNode")
            {
                // GetAttribute returns null for a missing attribute, and float.TryParse then
                // returns false, so the coordinate stays 0.
                if (float.TryParse(r.GetAttribute("positionX"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    point.X = temp;
                }
                if (float.TryParse(r.GetAttribute("positionY"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    point.Y = temp;
                }

                // Speed is not a constructor argument here; it is assigned only when the attribute
                // parses, and otherwise the node keeps the value the constructor gave it.
                CurveGuideNode guideNode = new CurveGuideNode(
                    editor,
                    targetCurve,
                    r.GetAttribute("name"),
                    point,
                    0);
                if (float.TryParse(r.GetAttribute("speed"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    guideNode.Speed = temp;
                }
                // Only the exact lowercase string "true" sets IsSilent; "True", a missing
                // attribute or any other text gives false.
                if (r.GetAttribute("isSilent") == "true")
                {
                    guideNode.IsSilent = true;
                }
                else
                {
                    guideNode.IsSilent = false;
                }

                return guideNode;
            }
            else if (r.Name == "basicCamDataPoint")
            {
                if (float.TryParse(r.GetAttribute("positionX"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    point.X = temp;
                }
                if (float.TryParse(r.GetAttribute("positionY"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    point.Y = temp;
                }

                // The result is ignored. On failure TryParse sets temp to 0, so a missing or
                // malformed speed reaches the constructor as 0, whereas guideNode leaves Speed
                // untouched.
                float.TryParse(r.GetAttribute("speed"),
                    NumberStyles.Float,
                    cultureInfo,
                    out temp);

                string name = r.GetAttribute("name");

                BasicCamDataPointElement camPoint = new BasicCamDataPointElement(editor, targetCurve, name, point, temp, 0);
                camPoint.IsSilent = r.GetAttribute("isSilent") == "true";
                return camPoint;
            }
            else if (r.Name == "timeNode")
            {
                if (float.TryParse(r.GetAttribute("positionX"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    point.X = temp;
                }
                if (float.TryParse(r.GetAttribute("positionY"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    point.Y = temp;
                }

                // positionY is passed as stored, so it is still relative to the container's
                // preceding node as ElementToXml wrote it.
                TimeNode timeNode = new TimeNode(editor, targetCurve, r.GetAttribute("name"), point, 0);

                if (float.TryParse(r.GetAttribute("speed"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                {
                    timeNode.Speed = temp;
                }
                if (r.GetAttribute("isSilent") == "true")
                {
                    timeNode.IsSilent = true;
                }
                else
                {
                    timeNode.IsSilent = false;
                }

                return timeNode;
            }

            // null tells the caller that the current element is not a node.
            return null;
        }

        /// <summary>
        /// The segment kind comes from the subType attribute, not the element name. Both nodes must
        /// already exist, and the curve is taken from precNode. Each numeric attribute that fails
        /// to parse leaves the value given at construction.
        /// </summary>
        internal static GuideSegment XmlToElement(CurveEditor2 editor, XmlTextReader r, GuideNode precNode, GuideNode succNode, CultureInfo cultureInfo)
        {
            GuideSegment seg;
            float temp;

            // Enum.Parse is case-sensitive and throws ArgumentNullException for a missing subType
            // and ArgumentException for an unknown name. A numeric string such as "99" parses to
            // an undefined value and falls to the default case.
            switch ((enumGuideSegmentType)System.Enum.Parse(typeof(enumGuideSegmentType), r.GetAttribute("subType")))
            {
                case enumGuideSegmentType.AngleSegment:
                    // AngleSegment has no extra attributes and is built through the
                    // MoveDistanceSegmentBase.Create factory rather than a constructor.
                    seg = MoveDistanceSegmentBase.Create(
                        editor,
                        precNode.RelatedCurve,
                        r.GetAttribute("name"),
                        precNode,
                        succNode,
                        null);

                    break;
                case enumGuideSegmentType.ContainerSegment:
                    // firstNode is passed as the raw string, which is null when the attribute is
                    // missing.
                    seg = new ContainerSegment(
                        editor,
                        precNode.RelatedCurve,
                        r.GetAttribute("name"),
                        precNode,
                        succNode,
                        (r.GetAttribute("firstNode")));
                    break;
                case enumGuideSegmentType.FlyingStopSegment:
                    // The segment is built with 0 and null, and MaxConstDist and BrakeDist are
                    // then overwritten from constRotAngle and deltaYBrake when those parse.
                    seg = new FlyingStopSegment(
                        editor,
                        precNode.RelatedCurve,
                        r.GetAttribute("name"),
                        precNode,
                        succNode,
                        0,
                        null);

                    if (float.TryParse(r.GetAttribute("constRotAngle"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                    {
                        ((FlyingStopSegment)seg).MaxConstDist = temp;
                    }

                    if (float.TryParse(r.GetAttribute("deltaYBrake"),
                            NumberStyles.Float,
                            cultureInfo,
                            out temp))
                    {
                        ((FlyingStopSegment)seg).BrakeDist = temp;
                    }

                    break;
                case enumGuideSegmentType.GuidePoly:
                    // Built with zeros; endY, startAcc and endAcc replace them only when present
                    // and parseable with cultureInfo.
                    seg = new GuidePoly(
                        editor,
                        precNode.RelatedCurve,
                        r.GetAttribute("name"),
                        precNode,
                        succNode,
                        0,
                        0);

                    if (float.TryParse(r.GetAttribute("endY"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((GuidePoly)seg).EndRotorAngle = temp;
                    }

                    if (float.TryParse(r.GetAttribute("startAcc"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((GuidePoly)seg).StartAcceleration = temp;
                    }

                    if (float.TryParse(r.GetAttribute("endAcc"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((GuidePoly)seg).EndAcceleration = temp;
                    }

                    break;
                case enumGuideSegmentType.ReturnSegment:
                    seg = new ReturnSegment(
                        editor,
                        precNode.RelatedCurve,
                        r.GetAttribute("name"),
                        precNode,
                        succNode,
                        null);

                    ushort usTemp;
                    // ushort.TryParse uses the current culture and integer style rather than
                    // cultureInfo. A negative count, one above 65535 or a decimal fails and leaves
                    // Partition as constructed.
                    if (ushort.TryParse(r.GetAttribute("cornerCount"), out usTemp))
                    {
                        ((ReturnSegment)seg).Partition = usTemp;
                    }

                    if (float.TryParse(r.GetAttribute("angle"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((ReturnSegment)seg).EndRotorAngle = temp;
                    }

                    break;
                // Reached by any parsed value without a case above, such as an undefined number,
                // because a bad name already throws in Enum.Parse.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return seg;
        }

        /// <summary>
        /// Time segments follow the guide segment pattern: subtype from subType, curve from
        /// precNode, and numbers applied only when they parse. relatedCont and isDefault are not
        /// read here.
        /// </summary>
        internal static TimeSegment XmlToElement(CurveEditor2 editor, XmlTextReader r, TimeNode precNode, TimeNode succNode, CultureInfo cultureInfo)
        {
            TimeSegment seg;
            float temp;
            ushort usTemp;

            switch ((enumTimeSegmentType)System.Enum.Parse(typeof(enumTimeSegmentType), r.GetAttribute("subType")))
            {
                case enumTimeSegmentType.PatternSearchSegment:
                    // sourceID goes through Enum.Parse, which throws when it is missing or not a
                    // valid name, whereas the numeric attributes below fail quietly. FilterFile is
                    // assigned as read and is null when absent.
                    seg = new PatternSearchSegment(editor, precNode.RelatedCurve, r.GetAttribute("name"), precNode, succNode);
                    ((PatternSearchSegment)seg).SourceID = (enumSourceType)System.Enum.Parse(typeof(enumSourceType), r.GetAttribute("sourceID"));
                    // A subSample or checkLength that is not an integer in 0..65535 leaves the
                    // constructed value in place.
                    if (ushort.TryParse(r.GetAttribute("subSample"), out usTemp))
                    {
                        ((PatternSearchSegment)seg).SubSample = usTemp;
                    }

                    ((PatternSearchSegment)seg).FilterFile = r.GetAttribute("filterFile");

                    if (float.TryParse(r.GetAttribute("threshold"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((PatternSearchSegment)seg).Threshold = temp;
                    }

                    if (ushort.TryParse(r.GetAttribute("checkLength"), out usTemp))
                    {
                        ((PatternSearchSegment)seg).CheckLength = usTemp;
                    }
                    break;

                case enumTimeSegmentType.RectangleMarkSegment:
                    // SourceID is handled as in the pattern search. threshold is parsed with
                    // cultureInfo, while minLength and maxLength use ushort.TryParse under the
                    // current culture.
                    seg = new RectangleMarkSegment(editor, precNode.RelatedCurve, r.GetAttribute("name"), precNode, succNode);
                    ((RectangleMarkSegment)seg).SourceID = (enumSourceType)System.Enum.Parse(typeof(enumSourceType), r.GetAttribute("sourceID"));
                    
                    if (float.TryParse(r.GetAttribute("threshold"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((RectangleMarkSegment)seg).Threshold = temp;
                    }

                    if (ushort.TryParse(r.GetAttribute("minLength"), out usTemp))
                    {
                        ((RectangleMarkSegment)seg).MinLength = usTemp;
                    }

                    if (ushort.TryParse(r.GetAttribute("maxLength"), out usTemp))
                    {
                        ((RectangleMarkSegment)seg).MaxLength = usTemp;
                    }
                    break;

                case enumTimeSegmentType.TimePoly:
                    // endY is assigned to EndRotorAngle as stored, so it stays relative to the
                    // container's preceding node, as the writer produced it.
                    seg = new TimePoly(editor, precNode.RelatedCurve, r.GetAttribute("name"), precNode, succNode, 0, 0);

                    if (float.TryParse(r.GetAttribute("endY"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((TimePoly)seg).EndRotorAngle = temp;
                    }

                    if (float.TryParse(r.GetAttribute("startAcc"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((TimePoly)seg).StartAcceleration = temp;
                    }

                    if (float.TryParse(r.GetAttribute("endAcc"),
                        NumberStyles.Float,
                        cultureInfo,
                        out temp))
                    {
                        ((TimePoly)seg).EndAcceleration = temp;
                    }

                    break;
                default:
                    // An undefined numeric subType, or any parsed value without a case, ends here.
                    throw new ArgumentOutOfRangeException();
            }
            return seg;
        }
    }
}
