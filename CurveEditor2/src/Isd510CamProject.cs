/*
 * Saves and loads a set of CAM curves as one XML document. Save writes one Curve element per
 * curve, carrying the name and two encoder speeds as attributes and the serialized CamProfile as
 * its child. Load reads each such element back, parses the child into a CamProfile and builds a
 * Curve from it. Curves that fail to parse are skipped, and their parser messages are collected
 * and returned instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// A project of DDS CAM profiles. The .camproj file is an XML document holding, per curve,
    /// its name, its guide value velocities and the profile as the .cam format writes it:
    /// &lt;CamProject version="1.0"&gt;&lt;Curve name=".." encoderSpeedRpm=".." maxEncoderSpeedRpm=".."&gt;
    /// (profile element)&lt;/Curve&gt;...&lt;/CamProject&gt;.
    /// </summary>
    public class Isd510CamProject : CurveEditorProject
    {
        private const string PROJECT_ELEMENT = "CamProject";
        private const string CURVE_ELEMENT = "Curve";
        private const string VERSION = "1.0";

        public Isd510CamProject(CurveEditor2 editor) : base(editor)
        {
        }

        public override void Save(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement(PROJECT_ELEMENT);
            root.SetAttribute("version", VERSION);
            doc.AppendChild(root);

            foreach (Curve curve in CurveContainer.Values)
            {
                XmlElement curveElement = doc.CreateElement(CURVE_ELEMENT);
                curveElement.SetAttribute("name", curve.Name);
                // The "R" format with the invariant culture writes a double that parses back to
                // the same value on any locale.
                curveElement.SetAttribute("encoderSpeedRpm", curve.EncoderSpeedRpm.ToString("R", CultureInfo.InvariantCulture));
                curveElement.SetAttribute("maxEncoderSpeedRpm", curve.MaxEncoderSpeedRpm.ToString("R", CultureInfo.InvariantCulture));
                XmlDocument profile = ((CamProfile)curve.IsdCurve).Serialize();
                // A node from the profile's own document must be imported before it can be
                // appended to this document.
                curveElement.AppendChild(doc.ImportNode(profile.DocumentElement, true));
                root.AppendChild(curveElement);
            }
            doc.Save(fileName);
            FileName = fileName;
        }

        public override IList<string> Load(string fileName)
        {
            List<string> errors = new List<string>();
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            if (doc.DocumentElement == null || doc.DocumentElement.Name != PROJECT_ELEMENT)
            {
                errors.Add(string.Format("{0} is not a CAM project file.", fileName));
                return errors;
            }

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                XmlElement curveElement = node as XmlElement;
                // Only element children named Curve whose first child is an element are read;
                // anything else is skipped silently.
                if (curveElement == null || curveElement.Name != CURVE_ELEMENT || !(curveElement.FirstChild is XmlElement))
                {
                    continue;
                }
                XmlDocument profileDoc = new XmlDocument();
                profileDoc.AppendChild(profileDoc.ImportNode(curveElement.FirstChild, true));

                ReadOnlyCollection<string> messages;
                // On failure the parser's messages are joined into one error line tagged with the
                // curve name, and loading goes on with the next curve.
                CamProfile profile = CamProfile.Parse(profileDoc, false, out messages);
                if (profile == null)
                {
                    errors.Add(string.Format("Curve {0}: {1}", curveElement.GetAttribute("name"), string.Join(" ", messages)));
                    continue;
                }
                profile.Name = curveElement.GetAttribute("name");
                Curve curve = new Curve(Editor, profile);
                double speed;
                // A missing or unparsable speed attribute leaves the value the new curve already
                // has.
                if (double.TryParse(curveElement.GetAttribute("maxEncoderSpeedRpm"), NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
                {
                    curve.MaxEncoderSpeedRpm = speed;
                }
                if (double.TryParse(curveElement.GetAttribute("encoderSpeedRpm"), NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
                {
                    curve.EncoderSpeedRpm = speed;
                }
            }
            // FileName is set only after the root check passes; a wrong root returns the error
            // without changing it.
            FileName = fileName;
            return errors;
        }
    }
}
