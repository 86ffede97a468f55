/*
 * Declares an alignment block tied to a node, with a count of alternatives and lists of plate
 * angles and segment IDs.
 */
using System.Collections.Generic;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IStaticAlignmentBlock : IAlignmentBlock, IBlock
    {
        ushort NodeID { get; set; }
        ushort NumOfAlternatives { get; set; }
        List<double> PlateAngles { get; }
        List<ushort> SegmentIds { get; }
    }
}
