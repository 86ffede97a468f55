/*
 * Defines the result codes a CAM profile parse can report, each a ushort with a Description text
 * for display. Codes below 0x0100 cover file, header, node and segment checks, 256 to 258 cover
 * factor group and UDU configuration, and 0x1000 and up cover labeling action and exit elements.
 * 0x7FFE and 0x7FFF mark an unknown error and a parse that is still running. A raw ushort cast to
 * this enum becomes a named member only when its value matches one.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Values are explicit and not contiguous. For example, 0x0003, 0x0006 and 0x0008 have no
    /// member, so a cast from a raw ushort can give a value that Enum.IsDefined rejects and that
    /// carries no Description.
    /// </summary>
    public enum CamParsingStateCode : ushort
    {
        /// <summary>
        /// Zero is the enum's default value, so an uninitialised field of this type reads as
        /// NoError.
        /// </summary>
        [Description("No error")]
        NoError = 0x0000,
        [Description("File not found")]
        FileNotFound = 0x0001,
        [Description("Error in one of the elements controlParam")]
        ErrorControlParam = 0x0002,
        [Description("Profile currently active. No parsing possible")]
        ProfileCurrentlyActive = 0x0004,
        [Description("Out of CAM memory (CAM profile is too big)")]
        OutOfCamMemory = 0x0005,
        [Description("Wrong node type")]
        WrongNodeType = 0x0007,
        [Description("Unknown node type")]
        UnknownNodeType = 0x0009,
        [Description("Start node has wrong type")]
        StartNodeHasWrongType = 0x000A,
        [Description("CAM has less than two nodes")]
        LessThanTwoNodes = 0x000B,
        [Description("Parameter is out of range")]
        ParameterOutOfRange = 0x000C,
        [Description("A mandatory parameter is missing")]
        MandatoryParameterMissing = 0x000D,
        [Description("End node has wrong type")]
        EndNodeHasWrongType = 0x000E,
        [Description("Parameter in header has wrong range")]
        HeaderParamHasWrongRange = 0x000F,
        [Description("A mandatory parameter is missing in the header")]
        MandatoryHeaderParamMissing = 0x0010,
        [Description("CAM file is empty")]
        CAMFileEmpty = 0x0011,
        [Description("CAM storage buffer not ready")]
        StorageBufferNotReady = 0x0012,
        [Description("CAM storage buffer too small")]
        StorageBufferTooSmall = 0x0013,
        [Description("CAM corrupt file")]
        CorruptFile = 0x0014,
        [Description("Node allocation overflow")]
        NodeAllocationOverflow = 0x0015,
        [Description("Segment allocation overflow")]
        SegmentAllocationOverflow = 0x0016,
        [Description("Multiple Segments as Default")]
        MultipleDefaultSegments = 0x0017, // more than 1 segment as default has been defined
        [Description("Unknown segment type")]
        UnknownSegmentType = 0x0018,
        [Description("Starting node failure")]
        StartingNodeFailure = 0x0019, // more than one node was given as starting node in this container segment
        [Description("Node parameter is out of range")]
        NodeParameterOutOfRange = 0x001A,
        [Description("A mandatory node parameter is missing")]
        MandatoryNodeParameterMissing = 0x001B,
        [Description("Segment parameter is out of range")]
        SegmentParameterOutOfRange = 0x001C,
        [Description("A mandatory segment parameter is missing")]
        MandatorySegmentParameterMissing = 0x001D,
        [Description("Only one Friction Segment allowed")]
        OneFrictionSegmentAllowed = 0x001E,
        /// <summary>
        /// UndefinedCamFileType at 0x0020 follows OneFrictionSegmentAllowed at 0x001E, so 0x001F
        /// has no member.
        /// </summary>
        [Description("Undefined CAM File type (basic, advanced, labelling)")]
        UndefinedCamFileType = 0x0020,
        [Description("No Valid CAM File (Error in XML file definition)")]
        NoValidCamFile = 0x0021,
        /// <summary>
        /// These three codes are written in decimal. 256 equals 0x0100, so they sit above every hex
        /// code before them and below the labeling range that starts at 0x1000.
        /// </summary>
        [Description("New Parsing necessary due to a changed Factor Group")]
        FactorGroupChanged = 256,
        [Description("CAM Type does not match the current UDU enable/disable configuration")]
        CamTypeMismatchWithUDUEnableConfiguration = 257,
        /// <summary>
        /// This Description contains embedded newline characters, so it spans several lines
        /// wherever it is shown.
        /// </summary>
        [Description("UDU CAM only: UDU Factor group not coherent. Possible causes:\n- Mmax-Mmin < 2\n- Gmax-Gmin < 2\n- Mmin < Gmin\n- Mmax > Gmax\n- Mmin = Mmax <> 0")]
        GminGmaxConfigNotConsistentWithFactorGroup = 258,

        // ++++++++++ new labeling errors ++++++++++
        [Description("Action ID element invalid. Attribute “actionID” is missing or has invalid format")]
        InvalidActionIDAttribute = 0x1000,
        [Description("Action ID element invalid. Attribute “actionID” is out of range")]
        OutOfRangeActionIDAttribute = 0x1001,
        [Description("Action command element invalid. Mandatory attribute is missing or has invalid format")]
        ActionCommandMandatoryAttibuteMissing = 0x1002,
        [Description("Action command element invalid. Mandatory attribute is out of range")]
        ActionCommandMandatoryAttibuteOutOfRange = 0x1003,
        [Description("Node action list is invalid")]
        InvalidNodeActionList = 0x1004,
        [Description("Segment start action list is invalid")]
        InvalidSegmentStartActionList = 0x1005,
        [Description("Segment end action list is invalid")]
        InvalidSegmentEndActionList = 0x1006,
        [Description("Segment ID invalid")]
        InvalidSegmentID = 0x1007,
        [Description("Node ID invalid")]
        InvalidNodeID = 0x1008,
        [Description("EventSegment invalid starting event node")]
        InvalidStartEventNode = 0x1009,
        /// <summary>
        /// The values jump from 0x1009 to 0x1010 here, so 0x100A to 0x100F have no member.
        /// </summary>
        [Description("Action list ID invalid")]
        InvalidActionListID = 0x1010,

        /// <summary>
        /// Exit element codes form a second labeling block starting at 0x1100, apart from the
        /// action codes at 0x1000.
        /// </summary>
        [Description("Exit ID element invalid. Attribute “exit ID” is missing or has invalid format")]
        InvalidExitID = 0x1100,
        [Description("Exit ID element invalid. Attribute “exitID” is out of range")]
        OutOfRangeExitID = 0x1101,
        [Description("Exit condition element invalid. Mandatory attribute is missing or has invalid format")]
        InvalidExitCondition = 0x1102,
        [Description("Exit condition element invalid. Mandatory attribute is out of range.")]
        OutOfRangeExitCondition = 0x1103,
        [Description("Exit ID list of a segment is invalid")]
        InvalidExitIDList = 0x1104,
        /// <summary>
        /// 0x1105 has no member, so the exit block runs 0x1100 to 0x1104 and then continues at
        /// 0x1106.
        /// </summary>
        [Description("Pattern file invalid")]
        InvalidPatternFile = 0x1106,
        [Description("Out of pattern memory. Pattern to big")]
        OutOfPatternMemory = 0x1107,



        /// <summary>
        /// UnknownError and Parsing hold the two highest values. Parsing marks a parse in progress
        /// rather than an outcome, so it is neither NoError nor an error code.
        /// </summary>
        [Description("An unknown error occurred")]
        UnknownError = 0x7FFE,
        [Description("Parsing")]
        Parsing = 0x7FFF,// Parsing in progress 
    }
}
