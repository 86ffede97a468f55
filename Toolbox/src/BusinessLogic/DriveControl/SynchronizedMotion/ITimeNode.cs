/*
 * Declares a node placed in time rather than on the guide axis.
 */
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface ITimeNode : INode, IEquatable<INode>
    {
        // Length in s
        double Time { get; set; }
    }
}
