/*
 * Declares a node placed on the guide axis, with its master position given in degrees, revolutions
 * or UDU.
 */
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IGuideNode : INode, IEquatable<INode>
    {
        double MasterPosDeg { get; set; }
        double MasterPosRev { get; set; }
        int MasterPosUdu { get; set; }
    }
}
