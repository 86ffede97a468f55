/*
 * Abstract guide segment that passes its ids and its start and end action lists to the
 * Isd510Segment constructor and adds no state of its own.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public abstract class Isd510GuideSegment : Isd510Segment
    {
        public Isd510GuideSegment(UInt16 segmentId, UInt16 succeedingNodeId, UInt16 precedingNodeId,
            IEnumerable<UInt16> startActionIds, IEnumerable<UInt16> endActionIds)
            : base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
        {
        }
    }
}
