namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    /// <summary>
    /// Distinguishes the different HIPRO segments types & also Node types
    /// </summary>
    public enum SegmentType : ushort
    {
        /// <summary>
        /// The values are ordered in bands: the high bit alone marks controller parameters, 0x41xx
        /// are segments, 0x42xx are nodes and 0x50xx are detectors, so a new type has to fall in
        /// the band of its kind.
        /// </summary>
        CONTROLPARAMETERS = 0x8000, // this segment type is not in the segment list, it contains the general controller parameters
        CURVETYPE_MULTISTAR = 0x4000, // this segment type is not in the segment list, it just defines a special curve topology
        SEGMENTLIST = 0x4100, // this segment type is not in the segment list, it mainly marks the first dword in the segment list
        /// <summary>
        /// The low nibble numbers the segment kinds one after another from 0x4111 to 0x411A, with
        /// no gaps.
        /// </summary>
        SEGTYPE_GUIDEPOLY = 0x4111, // see fbis_geoghead for more details
        SEGTYPE_ANGLE = 0x4112, // see fbis_angleghead for more details
        SEGTYPE_RETURN = 0x4113,
        SEGTYPE_CONTAINER = 0x4114, // to clamp multiple segments together
        SEGTYPE_TIMEPOLY = 0x4115, // see fbis_timeghead for more details
        SEGTYPE_ALIGN = 0x4116, // see fbis_alignhead for more details
        SEGTYPE_FLYINGSTOP = 0x4117, // see fbis_angleghead for more details
        EDGETYPE_IDLE = 0x4118, // see fbis_fbiedge_ghead for more details
        EDGETYPE_FBI = 0x4119, // see fbis_fbiedge_ghead for more details
        EDGETYPE_FBIPOLY = 0x411A, // see fbis_fbipolyghead for more details
        NODELIST = 0x4200, // this segment type is not in the segment list, it mainly marks the first dword in the node list
        NODETYPE_GUIDENODE = 0x4210, // see fbis_guidenodeghead for more details
        NODETYPE_TIMENODE = 0x4211, // see fbis_timenodeghead for more details
        /// <summary>
        /// Silent node types differ from their plain counterparts only in the 0x20 bit rather than
        /// 0x10, for example 0x4210 becomes 0x4220.
        /// </summary>
        NODETYPE_GUIDENODE_SILENT = 0x4220, // see fbis_guidenodeghead for more details
        NODETYPE_TIMENODE_SILENT = 0x4221, // see fbis_timenodeghead for more details
        DETTYPE_PATTERN = 0x5000, // see fbis_patdetghead for more details
        DETTYPE_RECT = 0x5001 // see struct fbis_rectdetghead for more details
    }
}
