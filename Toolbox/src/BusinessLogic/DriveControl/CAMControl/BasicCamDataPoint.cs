/*
 * Holds one cam table point that pairs a master and a slave position, each stored in degrees with
 * a revolution view and a separate integer Udu value, plus velocity and acceleration. Identity
 * rests on Id alone: Equals, GetHashCode and the == operator all compare Id, so two points with
 * different positions but the same Id count as equal.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class BasicCamDataPoint : IGuideNode
    {
        public ushort Id { get; set; }
        
        public double MasterPosDeg { get; set; }
        /// <summary>
        /// Degrees are the stored value and revolutions are derived in both directions, so setting
        /// 1.5 revolutions stores 540 degrees.
        /// </summary>
        public double MasterPosRev { get { return MasterPosDeg / 360.0; } set { MasterPosDeg = value * 360.0; } }
        /// <summary>
        /// Kept separately from the degree value, so changing one does not update the other.
        /// </summary>
        public int MasterPosUdu { get; set; }

        public double SlavePosDeg { get; set; }
        public double SlavePosRev { get { return SlavePosDeg / 360.0; } set { SlavePosDeg = value * 360.0; } }
        public int SlavePosUdu { get; set; }

        public double Velocity { get; set; }
        public double Acceleration { get; set; }

        public BasicCamDataPoint(ushort nodeId)
        {
            Id = nodeId;
        }

        public void ChangeId(ushort targetId)
        {
            Id = targetId;
        }


        public GuideNode ToAdvancedCamGuideNode()
        {
            GuideNode newAdvancedNode = new GuideNode(Id);

            newAdvancedNode.MasterPosDeg = MasterPosDeg;   
            return newAdvancedNode;
        }

        public bool Equals(INode other)
        {
            if (other == null)
            {
                return false;
            }
            // Because other is typed as INode, this is a plain reference comparison, not the
            // Id-based operator below.
            if (this == other)
            {
                return true;
            }
            return this.Id == other.Id;
        }

        public override bool Equals(object obj)
        {         
            // Objects that are not INode become null here and so compare unequal.
            return Equals(obj as INode);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(BasicCamDataPoint node1, BasicCamDataPoint node2)
        {
            if (ReferenceEquals(node1, node2))
            {
                return true;
            }
            // The casts to object keep this null check from calling this operator again.
            if ((object)node1 == null || (object)node2 == null)
            {
                return false;
            }
            return node1.Id == node2.Id;
        }

        public static bool operator !=(BasicCamDataPoint node1, BasicCamDataPoint node2)
        {
            return !(node1 == node2);
        }

    }
}
