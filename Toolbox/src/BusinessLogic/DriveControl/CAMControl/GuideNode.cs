/*
 * Guide-axis node of a cam profile that stores its master position in degrees and also exposes it
 * in revolutions. The block builders create these with positions in revolutions. A node can be
 * turned into a BasicCamDataPoint that carries only its id and degree position.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Globalization;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class GuideNode : Isd510Node, IGuideNode
    {
        public double MasterPosDeg { get; set; }
        /// <summary>
        /// Derived from MasterPosDeg with no storage of its own: 0.5 rev reads as 180 deg, and
        /// setting 2 stores 720.
        /// </summary>
        public double MasterPosRev
        {
            get
            {
                return MasterPosDeg / 360d;
            }
            set
            {
                MasterPosDeg = (value * 360d);
            }
        }
        /// <summary>
        /// Kept independently; neither position setter changes it.
        /// </summary>
        public Int32 MasterPosUdu { get; set; }

        public GuideNode(UInt16 nodeId, IEnumerable<UInt16> actions = null)
            : base(nodeId, actions)
        {
        }

        public BasicCamDataPoint ToBasicCamDataPoint()
        {
            BasicCamDataPoint dataPoint = new BasicCamDataPoint(this.Id);
            dataPoint.MasterPosDeg = MasterPosDeg;
            return dataPoint;
        }

        #region Overrides of Object
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="GuideNode"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current <see cref="GuideNode"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // Prints the position in revolutions, in invariant culture with up to nine significant
            // digits.
            return string.Format("GuideNode: [ID={0}], startPos = {1}", this.Id, MasterPosRev.ToString("G9", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
