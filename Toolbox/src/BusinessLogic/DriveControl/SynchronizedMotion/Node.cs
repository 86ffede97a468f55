using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    /// <summary>
    /// Base of the curve and cam nodes. Two nodes are equal when their Ids are equal.
    /// </summary>
    public abstract class Node : INode
    {
        public ushort Id { get; set; }

        protected Node(ushort nodeId)
        {
            Id = nodeId;
        }

        public void ChangeId(ushort targetId)
        {
            Id = targetId;
        }

        public bool Equals(INode other)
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
            return Equals(obj as INode);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
