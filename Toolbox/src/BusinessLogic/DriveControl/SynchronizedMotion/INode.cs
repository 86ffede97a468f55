/*
 * Declares an identified node whose ID can be changed through ChangeId or through the Id setter.
 */
using System;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface INode : IEquatable<INode>
    {
        ushort Id { get; set; }

        void ChangeId(ushort targetId);
    }
}
