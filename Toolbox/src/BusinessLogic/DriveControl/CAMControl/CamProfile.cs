/*
 * Loads and saves CAM profiles as XML under a CamProfile root element, with subclasses supplying
 * the curve-specific data. Parse picks the concrete subclass from the first known child element it
 * finds, then reads the shared fields leniently: a missing or bad value falls back to a default,
 * and a warning goes into a local message list. In strict mode any collected warning rejects the
 * profile before the subclass parser runs. Otherwise ParseSpecific fills the subclass data, and
 * its own errors are appended after the base messages. Serialize writes the same fields in the
 * same element and attribute names, then hands the finished document to SerializeSpecific.
 * UDUMasterFactor is a plain holder for four integers that only the Udu subtype reads and writes.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Defines the composite CAM/ISD
    /// </summary>
    public abstract class CamProfile : IsdCurve
    {
        /// <summary>
        /// Name of the required root element. Parse looks it up directly on the document, so it
        /// must be the top-level element.
        /// </summary>
        public const string CAM_PROFILE_STRING = "CamProfile";
        /// <summary>
        /// Child element names below the root that decide which subclass Parse creates. Their order
        /// of testing in Parse, not their order here, sets the precedence.
        /// </summary>
        public const string BASIC_CAM_STRING = "basicCam";
        public const string UDU_BASIC_CAM_STRING = "UDUbasicCam";
        public const string ADVANCED_CAM_STRING = "advancedCam";
        public const string LABELING_CAM_STRING = "labelingCam";

        /// <summary>
        /// Serves both as the default profile Version set in the constructor and as the version
        /// text of the XML declaration that Serialize writes.
        /// </summary>
        public const string CurrentCamProfileVersion = "1.0";

        /// <summary>
        /// Filled by Parse for the base fields and by ParseSpecific for subclass data; Parse
        /// appends these after its own messages.
        /// </summary>
        protected List<string> parsingErrors;
        /// <summary>
        /// AsReadOnly wraps the live list instead of copying it, so a collection taken before
        /// ParseSpecific runs also shows errors added afterwards.
        /// </summary>
        public ReadOnlyCollection<string> ParsingErrors { get { return parsingErrors.AsReadOnly(); } }

        public uint ProfileId { get; set; }
        /// <summary>
        /// Parse sets this to -1 when the attribute is absent or unparsable, and Serialize writes
        /// it only when it is positive.
        /// </summary>
        public float WorkingPointCyclesPerSec { get; set; }
        public int MasterScalingNumerator { get; set; }
        public int MasterScalingDenominator { get; set; }
        /// <summary>
        /// Serialize writes masterScaling only when this is true. Parse sets it true only when both
        /// numerator and denominator parse.
        /// </summary>
        public bool DefineMasterScaling { get; set; }
        public int SlaveScalingNumerator { get; set; }
        public int SlaveScalingDenominator { get; set; }
        public bool DefineSlaveScaling { get; set; }

        /// <summary>
        /// Get-only and created in the constructor, so Parse changes its four values in place
        /// instead of replacing the object.
        /// </summary>
        public UDUMasterFactor UduMasterFactor { get; }
        public bool DefineUduMasterFactor { get; set; }

        /// <summary>
        /// Both bounds are 0 when Parse finds no usable axisModuloRev element.
        /// </summary>
        public int AxisModuloRevMin { get; set; }
        public int AxisModuloRevMax { get; set; }
        /// <summary>
        /// Starts as a default ControlParameters from the constructor. Parse overwrites only the
        /// gains that parse, so any others keep these defaults.
        /// </summary>
        public ControlParameters ControlParameterSet1 { get; set; }
        public ControlParameters ControlParameterSet2 { get; set; }

        /// <summary>
        /// Creates a CamProfile with default control parameters
        /// </summary>
        protected CamProfile(string filename, IsdCurveType curveType, IsdCurveSubType subType) : base(curveType, subType)
        {
            // Turns a null filename into an empty string, so this constructor never stores null in
            // Filename.
            if (filename == null)
            {
                Filename = string.Empty;
            }
            else
            {
                Filename = filename;
            }
            Version = new Version(CurrentCamProfileVersion);
            ControlParameterSet1 = new ControlParameters();
            ControlParameterSet2 = new ControlParameters();
            UduMasterFactor = new UDUMasterFactor();
            // Created here so that ParseSpecific can add to it and Parse can read ParsingErrors
            // afterwards without a null check.
            parsingErrors = new List<string>();
        }

        /// <summary>
        /// Creates a CamProfile instance from an XmlDocument
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="strict"></param>
        /// <param name="messages">Message that will contain any information aboout possible faults or errors in the CAM</param>
        /// <returns>Returns extended types if parsing specific data is possible, otherwise null</returns>
        public static CamProfile Parse(XmlDocument xmlDoc, bool strict, out ReadOnlyCollection<string> messages)
        {
            // Assigned first so that every early return still hands back a non-null, empty
            // collection.
            messages = new List<string>().AsReadOnly();
            // Warnings gathered while reading base fields. They reach the caller only on strict
            // rejection or on success, and are lost on any other null return.
            List<string> outMessages = new List<string>();

            if (xmlDoc == null)
            {
                // A null document yields null together with the empty message collection set
                // above.
                return null;
            }

            // For a document loaded from a file, this turns the base URI into a local path. A
            // document built in memory has an empty BaseURI and gives an empty filename.
            string filename = string.IsNullOrEmpty(xmlDoc.BaseURI) ? string.Empty : new Uri(xmlDoc.BaseURI).LocalPath;

            try
            {
                CamProfile profile;
                // A missing root element makes camProfileNode null. The indexer below then throws
                // and the outer catch returns null.
                XmlNode camProfileNode = xmlDoc[CAM_PROFILE_STRING];
                // The subtype is chosen by the first matching child, in this order. A file
                // containing both basicCam and advancedCam is parsed as a basic profile.
                if (camProfileNode[BASIC_CAM_STRING] != null)
                {
                    // The Standard subtype skips the UDUGVfactor block further down.
                    profile = new BasicCamProfile(filename, IsdCurveSubType.Standard);
                }
                else if (camProfileNode[UDU_BASIC_CAM_STRING] != null)
                {
                    // The Udu subtype is what later enables reading of the UDUGVfactor element.
                    profile = new BasicCamProfile(filename, IsdCurveSubType.Udu);
                }
                else if (camProfileNode[ADVANCED_CAM_STRING] != null)
                {
                    profile = new AdvancedCamProfile(filename, IsdCurveSubType.Standard);
                }
                else if (camProfileNode[LABELING_CAM_STRING] != null)
                {
                    // The labeling profile is built from the filename alone, with no subtype
                    // argument.
                    profile = new SpecializedCam.LabelingCamProfile(filename);
                }
                else
                {
                    // A root with none of the four known children is rejected with empty messages.
                    return null;
                }


                // Both variables are reused by every section below. Each section reloads element
                // before using it, so no value carries over from the section before.
                XmlElement element = null;
                XmlAttribute attr = null;
                //Parse the version
                string version;
                try
                {
                    version = camProfileNode.Attributes["version"].Value;
                }
                catch
                {
                    // An absent or unreadable version attribute is treated as 1.0.0.0. A present
                    // but malformed version makes new Version throw, and the outer catch turns
                    // that into a null result.
                    version = "1.0.0.0";
                }
                profile.Version = new Version(version);

                //Parse profile id
                try
                {
                    // A missing attribute, non-numeric text or a negative value all throw here and
                    // fall into the catch.
                    profile.ProfileId = Convert.ToUInt32(camProfileNode.Attributes["id"].Value);
                }
                catch
                {
                    profile.ProfileId = 0;
                    // The warning is added only when not strict, so in strict mode a bad id
                    // becomes 0 silently and does not cause rejection below.
                    if (!strict)
                        outMessages.Add("Profile Id is missing or not valid. It's set to default (0).");
                }

                //Parse name
                try
                {
                    // A missing name becomes empty without a warning. Serialize also omits an
                    // empty name, so the two match on a round trip.
                    profile.Name = camProfileNode.Attributes["name"].Value;
                }
                catch
                {
                    profile.Name = string.Empty;
                }

                //Parse optional suggestions for WorkingPointCyclesPerSec
                try
                {
                    // The invariant culture makes "12.5" parse the same way whatever the machine's
                    // locale.
                    profile.WorkingPointCyclesPerSec = Single.Parse(camProfileNode.Attributes["workingPointCyclesPerSec"].Value, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    // -1 marks "no suggestion"; Serialize only writes this attribute when the
                    // value is greater than 0.
                    profile.WorkingPointCyclesPerSec = -1;
                }

                //Parse optional scaling
                element = camProfileNode["masterScaling"];
                // Both attributes must parse or scaling counts as undefined and both parts are
                // reset to 0. A partially valid element therefore loses its numerator too.
                try
                {
                    profile.MasterScalingNumerator = Int32.Parse(element.Attributes["numerator"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    profile.MasterScalingDenominator = Int32.Parse(element.Attributes["denominator"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    profile.DefineMasterScaling = true;
                }
                catch
                {
                    profile.MasterScalingNumerator = 0;
                    profile.MasterScalingDenominator = 0;
                    profile.DefineMasterScaling = false;

                    // The raw XML is reported only when the element exists but is malformed. An
                    // absent element is silently treated as undefined.
                    if (element != null)
                    {
                        outMessages.Add(element.OuterXml);
                    }
                }

                // Slave scaling follows the same all-or-nothing rule as master scaling, including
                // reporting the raw XML only when the element exists.
                element = camProfileNode["slaveScaling"];
                try
                {
                    profile.SlaveScalingNumerator = Int32.Parse(element.Attributes["numerator"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    profile.SlaveScalingDenominator = Int32.Parse(element.Attributes["denominator"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    profile.DefineSlaveScaling = true;
                }
                catch
                {
                    profile.SlaveScalingNumerator = 0;
                    profile.SlaveScalingDenominator = 0;
                    profile.DefineSlaveScaling = false;

                    if (element != null)
                    {
                        outMessages.Add(element.OuterXml);
                    }
                }

                // The UDU factor is read only for the Udu subtype, matching Serialize, which
                // writes it only for that subtype.
                if (profile.CurveSubType == IsdCurveSubType.Udu)
                {                    
                    // If the element is absent, element.Attributes throws a NullReferenceException
                    // inside the try. All four values then become 0 with no message.
                    element = camProfileNode["UDUGVfactor"];
                    try
                    {
                        // A missing attribute defaults to 0 without a warning. A present but
                        // unparsable one resets all four values and reports the element.
                        profile.UduMasterFactor.GMin =
                            element.Attributes["GvMin"] == null ? 0
                            : Int32.Parse(element.Attributes["GvMin"].Value, System.Globalization.CultureInfo.InvariantCulture);                        
                        profile.UduMasterFactor.GMax =
                            element.Attributes["GvMax"] == null ? 0
                            : Int32.Parse(element.Attributes["GvMax"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        profile.UduMasterFactor.MMin =
                            element.Attributes["ModMin"] == null ? 0
                            : Int32.Parse(element.Attributes["ModMin"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        profile.UduMasterFactor.MMax =
                            element.Attributes["ModMax"] == null ? 0
                            : Int32.Parse(element.Attributes["ModMax"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        profile.UduMasterFactor.GMin = 0;
                        profile.UduMasterFactor.GMax = 0;
                        profile.UduMasterFactor.MMin = 0;
                        profile.UduMasterFactor.MMax = 0;
                                                
                        if (element != null)
                        {
                            outMessages.Add(element.OuterXml);
                        }
                    }
                }

                //Parse optional axis modulo adjust range in revolutions.
                element = camProfileNode["axisModuloRev"];
                // A missing or bad min/max leaves both at 0. Serialize omits the element unless
                // both are non-zero, so a min of 0 does not round-trip.
                try
                {
                    // If min parses but max does not, the catch resets min to 0 as well, so the
                    // two always fail together.
                    profile.AxisModuloRevMin = Int32.Parse(element.Attributes["min"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    profile.AxisModuloRevMax = Int32.Parse(element.Attributes["max"].Value, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    profile.AxisModuloRevMin = 0;
                    profile.AxisModuloRevMax = 0;

                    if (element != null)
                    {
                        outMessages.Add(element.OuterXml);
                    }
                }

                //Parse controlParam1
                element = camProfileNode["controlParam1"];
                // Each gain is parsed independently, and a failed one keeps the ControlParameters
                // default. Only absent attributes are named in the message; present but malformed
                // ones just mark the set incomplete.
                bool controlParametersComplete = true;
                // The gain names that are absent are appended to this prefix, each followed by ",
                // ".
                string missingParameters = "Missing parameters: ";
                // Used to tell whether any name was appended. It is reused for controlParam2,
                // which starts from the same prefix string.
                int initialLength = missingParameters.Length;
                // When the element exists, its IsDefined flag is left as the constructor set it,
                // even if every gain inside fails.
                if (element != null)
                {
                    // An absent attribute leaves attr null, and attr.Value then throws inside the
                    // try. The null check in the catch is what separates absent from malformed.
                    attr = element.Attributes["speedP"];
                    try
                    {
                        profile.ControlParameterSet1.SpeedP = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;

                        if (attr == null)
                        {
                            missingParameters += "SpeedP, ";
                        }
                    }

                    attr = element.Attributes["speedI"];
                    try
                    {
                        profile.ControlParameterSet1.SpeedI = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "SpeedI, ";
                        }
                    }

                    attr = element.Attributes["speedD"];
                    try
                    {
                        profile.ControlParameterSet1.SpeedD = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "SpeedD, ";
                        }
                    }

                    attr = element.Attributes["inertia"];
                    try
                    {
                        profile.ControlParameterSet1.Inertia = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "Inertia, ";
                        }
                    }

                    attr = element.Attributes["positionP"];
                    try
                    {
                        profile.ControlParameterSet1.PositionP = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "PositionP, ";
                        }
                    }

                    attr = element.Attributes["positionI"];
                    try
                    {
                        profile.ControlParameterSet1.PositionI = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "PositionI, ";
                        }
                    }

                    attr = element.Attributes["positionD"];
                    try
                    {
                        profile.ControlParameterSet1.PositionD = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "PositionD, ";
                        }
                    }

                    // The XML name speedFFW maps to PositionFeedForward, in both directions.
                    attr = element.Attributes["speedFFW"];
                    try
                    {
                        profile.ControlParameterSet1.PositionFeedForward = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "SpeedFFW, ";
                        }
                    }

                    // True only if at least one absent attribute was named, since malformed values
                    // append nothing.
                    if (missingParameters.Length > initialLength)
                    {
                        // Drops the trailing ", " after the last name, e.g. "Missing parameters:
                        // SpeedP, Inertia, " becomes "Missing parameters: SpeedP, Inertia".
                        missingParameters = missingParameters.Remove(missingParameters.LastIndexOf(','));
                        // The example message continues as "Missing parameters: SpeedP, Inertia.
                        // Using default values...".
                        missingParameters += ". Using default values...";
                    }

                    // For example, an element lacking only speedD produces its OuterXml, then "
                    // --> Missing parameters: SpeedD. Using default values...".
                    if (!controlParametersComplete)
                    {
                        // When only malformed values caused the failure, the suffix is the bare
                        // "Missing parameters: " prefix.
                        outMessages.Add(element.OuterXml + " --> " + missingParameters);
                    }
                }
                else
                {
                    // Only an absent element clears IsDefined. A present but partly invalid
                    // element leaves the flag as constructed.
                    profile.ControlParameterSet1.IsDefined = false;
                }

                //Parse controlParam2
                element = camProfileNode["controlParam2"];
                // Both trackers must be reset here, otherwise results from controlParam1 would
                // leak into the check for controlParam2.
                controlParametersComplete = true;
                // This must match the prefix above exactly, because the length test below still
                // compares against initialLength taken from the first prefix.
                missingParameters = "Missing parameters: ";
                if (element != null)
                {
                    // Each gain of set 2 is handled like set 1: a failed gain keeps its default,
                    // and only absent attributes are named.
                    attr = element.Attributes["speedP"];
                    try
                    {
                        profile.ControlParameterSet2.SpeedP = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;

                        if (attr == null)
                        {
                            missingParameters += "SpeedP, ";
                        }
                    }

                    attr = element.Attributes["speedI"];
                    try
                    {
                        profile.ControlParameterSet2.SpeedI = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "SpeedI, ";
                        }
                    }


                    attr = element.Attributes["speedD"];
                    try
                    {
                        profile.ControlParameterSet2.SpeedD = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "SpeedD, ";
                        }
                    }

                    attr = element.Attributes["inertia"];
                    try
                    {
                        profile.ControlParameterSet2.Inertia = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "Inertia, ";
                        }
                    }

                    attr = element.Attributes["positionP"];
                    try
                    {
                        profile.ControlParameterSet2.PositionP = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "PositionP, ";
                        }
                    }

                    attr = element.Attributes["positionI"];
                    try
                    {
                        profile.ControlParameterSet2.PositionI = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "PositionI, ";
                        }
                    }

                    attr = element.Attributes["positionD"];
                    try
                    {
                        profile.ControlParameterSet2.PositionD = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "PositionD, ";
                        }
                    }

                    attr = element.Attributes["speedFFW"];
                    try
                    {
                        profile.ControlParameterSet2.PositionFeedForward = Single.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        controlParametersComplete = false;
                        if (attr == null)
                        {
                            missingParameters += "SpeedFFW, ";
                        }
                    }

                    // Trims the trailing ", " exactly as for set 1.
                    if (missingParameters.Length > initialLength)
                    {
                        missingParameters = missingParameters.Remove(missingParameters.LastIndexOf(','));
                        missingParameters += ". Using default values...";
                    }

                    if (!controlParametersComplete)
                    {
                        // Set 2 is reported on its own line, separate from any set 1 message.
                        outMessages.Add(element.OuterXml + " --> " + missingParameters);
                    }
                }
                else
                {
                    // As with set 1, only an absent element clears IsDefined.
                    profile.ControlParameterSet2.IsDefined = false;
                }

                //Parse followingError
                element = camProfileNode["followingError"];
                // GetAttribute returns an empty string for an absent attribute, so a missing
                // windowRev or time fails the parse. One followingError element feeds both
                // parameter sets.
                try
                {
                    // For example, windowRev="0.5" time="100" gives LagError 0.5 and LagErrorTime
                    // 100 on both parameter sets.
                    float windowRev = Single.Parse(element.GetAttribute("windowRev"), System.Globalization.CultureInfo.InvariantCulture);
                    // time must fit a ushort (0..65535), otherwise the whole following-error block
                    // is undefined.
                    ushort lagErrorTime = UInt16.Parse(element.GetAttribute("time"), System.Globalization.CultureInfo.InvariantCulture);

                    // The assignments happen only after both values parse, so a bad time leaves
                    // the previous LagError values untouched and only clears the defined flags.
                    profile.ControlParameterSet1.LagError = windowRev;
                    profile.ControlParameterSet1.LagErrorTime = lagErrorTime;
                    profile.ControlParameterSet2.LagError = windowRev;
                    profile.ControlParameterSet2.LagErrorTime = lagErrorTime;
                    profile.ControlParameterSet1.IsLagErrorDefined = true;
                    profile.ControlParameterSet2.IsLagErrorDefined = true;
                }
                catch
                {
                    profile.ControlParameterSet1.IsLagErrorDefined = false;
                    profile.ControlParameterSet2.IsLagErrorDefined = false;

                    if (element != null)
                    {
                        // An absent followingError element clears both flags without a warning.
                        outMessages.Add(element.OuterXml);
                    }
                }

                // Strict rejection happens before ParseSpecific, so subclass parsing never runs on
                // a profile with base-field warnings.
                if (strict && outMessages.Count > 0)
                {
                    // The caller gets the collected warnings together with the null result, so it
                    // can see why strict parsing refused the file.
                    messages = outMessages.AsReadOnly();
                    return null;
                }

                // A false result from the subclass parser discards the profile and leaves messages
                // empty.
                if (profile.ParseSpecific(xmlDoc, strict))
                {
                    // The subclass errors follow the base messages, so base-field problems come
                    // first in the combined list.
                    outMessages.AddRange(profile.ParsingErrors);
                    messages = outMessages.AsReadOnly();
                    return profile;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                // Any exception not caught above ends up here, for example a missing root or a
                // malformed version. Messages stay empty even if warnings had been collected.
                return null;
            }
        }

        /// <summary>
        /// Returns false to reject the whole profile. Problems that are not fatal go into
        /// parsingErrors, which Parse appends to the returned messages.
        /// </summary>
        protected abstract bool ParseSpecific(XmlDocument xmlDoc, bool strict);

        /// <summary>
        /// Returns null when SerializeSpecific fails. Negative gains are treated as unset and
        /// omitted, and a control parameter element with no remaining attributes is dropped
        /// entirely.
        /// </summary>
        public XmlDocument Serialize()
        {
            // Builds a new document each call, so repeated calls return independent documents.
            XmlDocument document = new XmlDocument();
            // The XML declaration version string reuses CurrentCamProfileVersion, "1.0".
            document.AppendChild(document.CreateXmlDeclaration(CurrentCamProfileVersion, null, null));

            XmlElement profileElement = document.CreateElement(CAM_PROFILE_STRING);
            XmlElement element;
            XmlAttribute attr;

            //Version
            attr = document.CreateAttribute("version");
            attr.Value = Version.ToString(2);
            profileElement.Attributes.Append(attr);

            // Zero is omitted as well as the -1 default, so a value of exactly 0 is read back as
            // -1.
            if (WorkingPointCyclesPerSec > 0)
            {
                attr = document.CreateAttribute("workingPointCyclesPerSec");
                attr.Value = WorkingPointCyclesPerSec.ToString(System.Globalization.CultureInfo.InvariantCulture);
                profileElement.Attributes.Append(attr);
            }

            attr = document.CreateAttribute("id");
            // The id is written even when it is 0, which Parse then reads back as a valid id with
            // no warning.
            attr.Value = ProfileId.ToString();
            profileElement.Attributes.Append(attr);

            if (!string.IsNullOrEmpty(Name))
            {
                profileElement.SetAttribute("name", Name);
            }

            // This follows the flag, not the values, so a defined scaling of 0/0 is still written.
            if (DefineMasterScaling)
            {
                XmlElement scalingElement = document.CreateElement("masterScaling");
                scalingElement.SetAttribute("numerator", MasterScalingNumerator.ToString(System.Globalization.CultureInfo.InvariantCulture));
                scalingElement.SetAttribute("denominator", MasterScalingDenominator.ToString(System.Globalization.CultureInfo.InvariantCulture));
                profileElement.AppendChild(scalingElement);
            }

            if (DefineSlaveScaling)
            {
                XmlElement scalingElement = document.CreateElement("slaveScaling");
                scalingElement.SetAttribute("numerator", SlaveScalingNumerator.ToString(System.Globalization.CultureInfo.InvariantCulture));
                scalingElement.SetAttribute("denominator", SlaveScalingDenominator.ToString(System.Globalization.CultureInfo.InvariantCulture));
                profileElement.AppendChild(scalingElement);
            }

            // All four values are written even when they are 0, matching Parse, which reads them
            // only for this subtype.
            if (CurveSubType == IsdCurveSubType.Udu)
            {
                XmlElement uduElement = document.CreateElement("UDUGVfactor");
                uduElement.SetAttribute("GvMin", UduMasterFactor.GMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uduElement.SetAttribute("GvMax", UduMasterFactor.GMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uduElement.SetAttribute("ModMin", UduMasterFactor.MMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
                uduElement.SetAttribute("ModMax", UduMasterFactor.MMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
                profileElement.AppendChild(uduElement);
            }

            // For example, min=0 and max=5 is not written, and Parse then reads both back as 0.
            if (AxisModuloRevMin != 0 && AxisModuloRevMax != 0)
            {
                XmlElement moduloElement = document.CreateElement("axisModuloRev");
                moduloElement.SetAttribute("min", AxisModuloRevMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
                moduloElement.SetAttribute("max", AxisModuloRevMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
                profileElement.AppendChild(moduloElement);
            }

            // The element is created before knowing whether any gain qualifies. It is added to the
            // root only if at least one attribute was attached.
            element = document.CreateElement("controlParam1");

            // Only non-negative gains are written. A negative one is left out, so on reload that
            // gain keeps the ControlParameters default.
            if (ControlParameterSet1.SpeedP >= 0)
            {
                attr = document.CreateAttribute("speedP");
                attr.Value = ControlParameterSet1.SpeedP.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet1.SpeedI >= 0)
            {
                attr = document.CreateAttribute("speedI");
                attr.Value = ControlParameterSet1.SpeedI.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet1.SpeedD >= 0)
            {
                attr = document.CreateAttribute("speedD");
                attr.Value = ControlParameterSet1.SpeedD.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet1.Inertia >= 0)
            {
                attr = document.CreateAttribute("inertia");
                attr.Value = ControlParameterSet1.Inertia.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet1.PositionP >= 0)
            {
                attr = document.CreateAttribute("positionP");
                attr.Value = ControlParameterSet1.PositionP.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet1.PositionI >= 0)
            {
                attr = document.CreateAttribute("positionI");
                attr.Value = ControlParameterSet1.PositionI.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet1.PositionD >= 0)
            {
                attr = document.CreateAttribute("positionD");
                attr.Value = ControlParameterSet1.PositionD.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet1.PositionFeedForward >= 0)
            {
                // Written under the XML name speedFFW, which Parse maps back to
                // PositionFeedForward.
                attr = document.CreateAttribute("speedFFW");
                attr.Value = ControlParameterSet1.PositionFeedForward.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            // If every gain was negative, the element is dropped. Parse then sees it as absent and
            // clears IsDefined for that set.
            if (element.HasAttributes)
            {
                profileElement.AppendChild(element);
            }

            // Set 2 follows the same rules as set 1: non-negative gains only, and no element
            // without attributes.
            element = document.CreateElement("controlParam2");

            if (ControlParameterSet2.SpeedP >= 0)
            {
                attr = document.CreateAttribute("speedP");
                attr.Value = ControlParameterSet2.SpeedP.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet2.SpeedI >= 0)
            {
                attr = document.CreateAttribute("speedI");
                attr.Value = ControlParameterSet2.SpeedI.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet2.SpeedD >= 0)
            {
                attr = document.CreateAttribute("speedD");
                attr.Value = ControlParameterSet2.SpeedD.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet2.Inertia >= 0)
            {
                attr = document.CreateAttribute("inertia");
                attr.Value = ControlParameterSet2.Inertia.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet2.PositionP >= 0)
            {
                attr = document.CreateAttribute("positionP");
                attr.Value = ControlParameterSet2.PositionP.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet2.PositionI >= 0)
            {
                attr = document.CreateAttribute("positionI");
                attr.Value = ControlParameterSet2.PositionI.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet2.PositionD >= 0)
            {
                attr = document.CreateAttribute("positionD");
                attr.Value = ControlParameterSet2.PositionD.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            if (ControlParameterSet2.PositionFeedForward >= 0)
            {
                attr = document.CreateAttribute("speedFFW");
                attr.Value = ControlParameterSet2.PositionFeedForward.ToString(System.Globalization.CultureInfo.InvariantCulture);
                element.Attributes.Append(attr);
            }

            // A missing controlParam2 element is read back with ControlParameterSet2.IsDefined set
            // to false.
            if (element.HasAttributes)
            {
                profileElement.AppendChild(element);
            }

            // Only set 1's lag error is written. Parse copies it to both sets on load, so a
            // differing set 2 value is not preserved.
            if (ControlParameterSet1.IsLagErrorDefined)
            {
                // Both windowRev and time are written, since Parse rejects the whole block if
                // either is missing.
                XmlElement followingErrorElement = document.CreateElement("followingError");
                followingErrorElement.SetAttribute("windowRev", ControlParameterSet1.LagError.ToString(System.Globalization.CultureInfo.InvariantCulture));
                followingErrorElement.SetAttribute("time", ControlParameterSet1.LagErrorTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
                profileElement.AppendChild(followingErrorElement);
            }

            // The root is appended before SerializeSpecific so subclasses can locate it in the
            // document.
            document.AppendChild(profileElement);

            // A false result throws away the whole document, so callers receive null and no
            // partial XML.
            if (SerializeSpecific(document))
            {
                return document;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Receives the document with the CamProfile root already appended. Returns false to make
        /// Serialize return null.
        /// </summary>
        protected abstract bool SerializeSpecific(XmlDocument xmlDoc);
    }

    /// <summary>
    /// Four integer bounds read from and written to the UDUGVfactor element; all default to 0.
    /// </summary>
    public class UDUMasterFactor
    {
        /// <summary>
        /// With no arguments, all four bounds are 0, matching what Parse stores when the
        /// UDUGVfactor element is missing or invalid.
        /// </summary>
        public UDUMasterFactor() : this(0, 0, 0, 0)
        {
        }

        public UDUMasterFactor(int gMin, int gMax, int mMin, int mMax)
        {
            GMin = gMin;
            GMax = gMax;
            MMin = mMin;
            MMax = mMax;
        }

        /// <summary>
        /// No range check ties the minimum to the maximum, so GMin may exceed GMax, and Parse
        /// accepts any pair.
        /// </summary>
        public int GMin { get; set; }
        public int GMax { get; set; }
        public int MMin { get; set; }
        public int MMax { get; set; }

        public override string ToString()
        {
            // For example, bounds 1, 2, 3 and 4 format as "(1, 2, 3, 4)".
            return string.Format("({0}, {1}, {2}, {3})", GMin, GMax, MMin, MMax);
        }
    }
}
