#region

using System;
using System.Collections.Generic;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Base segment: it links a preceding node to a succeeding node and holds start and end action
    /// lists.
    /// </summary>
    public abstract class Isd510Segment : SynchronizedMotion.Segment
    {
        public enum SegmentRepresentation
        {
            Unknown,
            StartEndPoint,
            Coefficient
        }

        #region Extended properties

        public ushort PrecedingNodeId { get; set; }
        public readonly List<ushort> startActionIds;
        public readonly List<ushort> endActionIds;

        #endregion

        #region StartActions

        /// <summary>
        /// Adds a start action, if not already there. Returns false if the action is already in the list.
        /// </summary>
        /// <param name="actionId">ID of the action.</param>
        /// <returns></returns>
        public bool AddStartAction(UInt16 actionId)
        {
            // Start actions are kept unique, so adding an existing ID returns false and leaves the
            // list unchanged.
            if (startActionIds.Contains(actionId))
            {
                return false;
            }
            startActionIds.Add(actionId);
            return true;
        }

        /// <summary>
        /// Removes all occurences of the action id from the start action list.
        /// </summary>
        /// <param name="actionId">ID of the action.</param>
        public void RemoveStartAction(UInt16 actionId)
        {
            for (int i = 0; i < startActionIds.Count; i++)
            {
                if (startActionIds[i] == actionId)
                {
                    startActionIds.RemoveAt(i);
                    // Decrementing i after RemoveAt rechecks the shifted element, so adjacent
                    // duplicates are also removed.
                    i--;
                }
            }
        }

        /// <summary>
        /// Removes all entries in the start action list.
        /// </summary>
        public void ClearStartActions()
        {
            startActionIds.Clear();
        }

        #endregion

        #region EndActions

        /// <summary>
        /// Adds an end action, if not already there. Returns false if the action is already in the list.
        /// </summary>
        /// <param name="actionId">ID of the action.</param>
        /// <returns></returns>
        public bool AddEndAction(UInt16 actionId)
        {
            // End actions are also kept unique in the same way.
            if (endActionIds.Contains(actionId))
            {
                return false;
            }
            endActionIds.Add(actionId);
            return true;
        }

        /// <summary>
        /// Removes all occurences of the action id from the end action list.
        /// </summary>
        /// <param name="actionId">ID of the action.</param>
        public void RemoveEndAction(UInt16 actionId)
        {
            for (int i = 0; i < endActionIds.Count; i++)
            {
                if (endActionIds[i] == actionId)
                {
                    endActionIds.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Removes all entries in the end action list.
        /// </summary>
        public void ClearEndActions()
        {
            endActionIds.Clear();
        }

        #endregion

        public Isd510Segment(UInt16 segmentId, UInt16 succeedingNodeId, UInt16 precedingNodeId,
            IEnumerable<UInt16> startActionIds, IEnumerable<UInt16> endActionIds)
            : base(segmentId, succeedingNodeId)
        {
            PrecedingNodeId = precedingNodeId;
            // Both action sequences are copied into new lists, so callers can reuse one source
            // list for both without sharing state. A null sequence throws here.
            this.startActionIds = new List<UInt16>(startActionIds);
            this.endActionIds = new List<UInt16>(endActionIds);
        }
    }
}
