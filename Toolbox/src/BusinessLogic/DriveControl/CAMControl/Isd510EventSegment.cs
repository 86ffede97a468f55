/*
 * Abstract segment base that adds a start position held in degrees with a revolution view, a
 * duration in milliseconds, a list of exit condition ids and a start-position flag. Derived
 * classes supply Type. StartPosSpecified reads Type on every get and set, so Type must be assigned
 * before the flag. Exit conditions stay free of duplicates only when they are added through
 * AddExitCondition.
 */
#region

using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public abstract class Isd510EventSegment : Isd510Segment, SynchronizedMotion.ITimeSegment
    {
        public abstract PolyType Type { get; set; }
        public double StartPositionDeg { get; set; }

        public double StartPositionRev
        {
            get { return StartPositionDeg / 360d; }
            set { StartPositionDeg = (value * 360d); }
        }

        int m_duration = 0;

        /// <summary>
        /// Duration of segment in milliseconds, must be 0 or greater than 3, otherwise 0.
        /// </summary>
        public int Duration
        {
            get { return m_duration; }
            // Values 1 to 3 and any negative value are stored as 0; for example 2 becomes 0 and 4
            // stays 4.
            set
            {
                if (value == 0 || value > 3)
                {
                    m_duration = value;
                }
                else
                {
                    m_duration = 0;
                }
            }
        }

        /// <summary>
        /// readonly fixes only the reference; entries added to the list directly skip
        /// AddExitCondition's duplicate check.
        /// </summary>
        public readonly List<UInt16> exitConditionIds;

        #region Constructors
        public Isd510EventSegment(UInt16 segmentId, UInt16 succeedingNodeId, UInt16 precedingNodeId, IEnumerable<UInt16> startActionIds, IEnumerable<UInt16> endActionIds)
            : base(segmentId, succeedingNodeId, precedingNodeId, startActionIds, endActionIds)
        {
            exitConditionIds = new List<ushort>();
        }
        #endregion

        private bool m_startPosSpecified = true;
        /// <summary>
        /// Absolute segments always report true. The setter stores a value only while Type is
        /// relative, so a value set while Type is absolute is dropped.
        /// </summary>
        public bool StartPosSpecified
        {
            get
            {
                if (this.Type == Segments.PolyType.absolute)
                {
                    return true;
                }
                else
                {
                    return this.m_startPosSpecified;
                }
            }
            set
            {
                if (this.Type == Segments.PolyType.relative)
                {
                    this.m_startPosSpecified = value;
                }
            }
        }

        public bool AddExitCondition(UInt16 exitId)
        {
            if (exitConditionIds.Contains(exitId))
            {
                return false;
            }
            exitConditionIds.Add(exitId);
            return true;
        }

        /// <summary>
        /// Loops until no copy is left, so directly added duplicates are all removed; it returns
        /// true whether or not anything was removed.
        /// </summary>
        public bool RemoveExitCondition(UInt16 exitId)
        {
            while (exitConditionIds.Contains(exitId))
            {
                exitConditionIds.Remove(exitId);
            }
            return true;
        }

        public void ClearExitConditions()
        {
            exitConditionIds.Clear();
        }

    }
}
