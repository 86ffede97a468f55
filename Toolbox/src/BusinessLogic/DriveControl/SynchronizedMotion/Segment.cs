using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    /// <summary>
    /// Base of the curve and cam segments: an Id and the Id of the node the segment leads to.
    /// Two segments are equal when their Ids are equal.
    /// </summary>
    public abstract class Segment : ISegment
    {
        public ushort Id { get; set; }
        public ushort SucceedingNodeId { get; set; }
        public bool Default { get; set; }

        protected Segment(ushort segmentId, ushort succeedingNodeId)
        {
            Id = segmentId;
            SucceedingNodeId = succeedingNodeId;
        }

        public void ChangeSucceedingNodeId(ushort targetId)
        {
            SucceedingNodeId = targetId;
        }

        public bool Equals(ISegment other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return this.Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ISegment);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
