using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    /// <summary>
    /// Status word ID 6 (Bad Parameter Sent)
    ///
    /// This code is written to the Sub-index 5 with the count only for the node or segment that caused the
    /// problem. Processing of the curve will continue. 
    /// </summary>
    public enum BadParameterSentCode : ushort
    {
        /// <summary>
        /// If this error occurs an assigned segment is inactive, e.g. referenced by a node, while its segment id
        /// is larger than the total amount of segments in the list.
        /// </summary>
        [Description("Bad parameter sent to a segment or segment does not exist")]
        BadParamToSegment = 0,

        /// <summary>
        /// If parameters are sent to a node that the node does not exist in the internal nodelist, e.g. a node id
        /// larger than the total amount of nodes seen in the file parsing process.
        /// </summary>
        [Description("Error when setting following segment of a node (node or segment not valid)")]
        ErrorSettingFolSegment = 1,

        /// <summary>
        /// This error code can occur for controlword 34, 35, 36, 37, 38 or 39.
        /// If parameters are sent to a segment that the segment does not exist in the internal segment list, e.g.
        /// a segment id larger than the total amount of segments seen in the file parsing process.
        /// This error applies also if the input is out of the boundary of valid input. For example, there are only
        /// three valid inputs for the fbi edge segment and if control value 42, which has been commit to this
        /// segment, is larger than 3, then the error gets invoked.
        /// </summary>
        [Description("Error when setting current segment (segment not valid)")]
        ErrorSettingCurrentSegment = 2,

        /// <summary>
        /// If parameters are sent to a node that the node does not exist in the internal nodelist, e.g. node id larger
        /// than the total amount of nodes seen in the file parsing process.
        /// </summary>
        [Description("Bad parameter sent to a node or node does not exist")]
        BadParamToNode = 3
    }
}
