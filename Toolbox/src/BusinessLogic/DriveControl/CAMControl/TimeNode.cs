#region Using directives

using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Node positioned by a Time value instead of a master position.
    /// </summary>
    public class TimeNode : Isd510Node, ITimeNode
    {
        public double Time { get; set; }
        public TimeNode(UInt16 nodeId, IEnumerable<UInt16> actions)
            : base(nodeId, actions)
        {
        }
        #region Overrides of Object
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="TimeNode"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current <see cref="TimeNode"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // The text says "EventNode", not "TimeNode", and shows only the ID, not the time.
            return string.Format("EventNode: [ID={0}]", this.Id);
        }
        #endregion
    }
}
