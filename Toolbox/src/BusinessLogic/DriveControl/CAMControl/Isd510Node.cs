/*
 * Abstract node base that owns its own copy of the action ids, plus a signal flag; a null action
 * list yields an empty list.
 */
#region

using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

#endregion

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public abstract class Isd510Node : Node
    {
        public readonly List<ushort> actionIds;

        public bool Signal
        {
            get;
            set;
        }

        public Isd510Node(ushort nodeId, IEnumerable<ushort> actions)
            : base(nodeId)
        {
            if (actions != null)
            {
                actionIds = new List<ushort>(actions);
            }
            else
            {
                actionIds = new List<ushort>();
            }
        }

        public void AddAction(ushort actionId)
        {
            // Duplicates are allowed here, unlike AddStartAction and AddEndAction on segments.
            actionIds.Add(actionId);
        }

        public void RemoveAction(ushort actionId)
        {
            for (var i = 0; i < actionIds.Count; i++)
            {
                if (actionIds[i] == actionId)
                {
                    actionIds.RemoveAt(i);
                    // Steps back after each removal so the element shifted into index i is also
                    // checked; removing 3 from [3,3,5] gives [5].
                    i--;
                }
            }
        }

        public void ClearActions()
        {
            actionIds.Clear();
        }
    }
}
