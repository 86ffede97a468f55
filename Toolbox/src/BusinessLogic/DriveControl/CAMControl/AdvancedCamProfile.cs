/*
 * Holds an advanced cam profile as four in-memory collections (nodes, segments, actions and exit
 * conditions) and converts it to and from XML inside the document that the base CamProfile reads
 * and writes. Loading goes through ParseSpecific, which clears each collection and refills it from
 * the nodes, segments, actions and exits child elements, with one parser per element name. Saving
 * goes through SerializeSpecific, which builds a detached element tree with matching serializers
 * and attaches it only after every part succeeded. Nodes and segments refer to actions and exit
 * conditions by numeric ID, so RemoveAction, ChangeActionId, RemoveExit and ChangeExitId walk
 * nodes, top-level segments and the event segments nested in containers to keep those references
 * in step. Several ID helpers exist side by side: some scan for the lowest unused value, others
 * count upward from a stored counter or from the current maximum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using System.Collections.ObjectModel;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl {
	/// <summary>
	/// The read-only views and the ID counters are created once per instance. The collections
	/// behind the views are cleared and refilled on load, never replaced, so references handed out
	/// through nodeList and segmentList stay valid across reloads.
	/// </summary>
	public class AdvancedCamProfile : CamProfile {

		#region Fields

		/// <summary>
		/// Every node of the profile, including the time nodes that ParseContainerSegment also
		/// stores inside their container; nodeList is a read-only wrapper over this same list, so
		/// changes here show through it immediately.
		/// </summary>
		private List<Isd510Node> m_nodeList;
		/// <summary>
		/// Assigned once in the constructor; because it wraps m_nodeList rather than copying it,
		/// m_nodeList must only be cleared or edited in place, never replaced by a new list, or
		/// this view would keep showing the old one.
		/// </summary>
		public readonly ReadOnlyCollection<Isd510Node> nodeList;

		/// <summary>
		/// Top-level segments only; event segments live inside their container segment and are
		/// reached through GetAllEventSegments. segmentList wraps this list the same way nodeList
		/// wraps the node list.
		/// </summary>
		private List<Isd510Segment> m_segmentList;
		public readonly ReadOnlyCollection<Isd510Segment> segmentList;

		/// <summary>
		/// Membership uses the action type's Equals and GetHashCode. Enumeration order of a HashSet
		/// is not defined, so the order of the action elements that SerializeSpecific writes is not
		/// guaranteed to match the order of adding.
		/// </summary>
		private HashSet<AdvancedCamAction> m_actionList;
		/// <summary>
		/// AsEnumerable hands out the set itself typed as a sequence, not a snapshot; changing the
		/// set while a caller is still enumerating it makes that enumeration throw
		/// InvalidOperationException.
		/// </summary>
		public IEnumerable<AdvancedCamAction> ActionList { get { return m_actionList.AsEnumerable(); } }

		/// <summary>
		/// Exit conditions, stored and exposed the same way as the actions above.
		/// </summary>
		private HashSet<AdvancedCamExitCondition> m_exitConditionList;
		public IEnumerable<AdvancedCamExitCondition> ExitConditions { get { return m_exitConditionList.AsEnumerable(); } }

		/// <summary>
		/// Holds the next segment ID that GetOrCreateSegmentId hands out; AddExistingSegmentId
		/// raises it and GetOrCreateSegmentId recomputes it from the segment list.
		/// </summary>
		private ushort m_currentSegmentId;
		/// <summary>
		/// Next node ID for GetOrCreateNodeId, starting at 0 for a new profile; ParseSpecific does
		/// not reset it, so it only reflects loaded nodes if AddExistingNodeId was called for them.
		/// </summary>
		private ushort m_currentNodeId;
		/// <summary>
		/// Last value returned by GetNextActionId; the next call recomputes from the action set
		/// rather than from this field.
		/// </summary>
		private ushort m_currentActionId;
		/// <summary>
		/// Last value returned by GetNextExitId, recomputed from the exit set on each call in the
		/// same way.
		/// </summary>
		private ushort m_currentExitId;

		#endregion Fields

		#region Constants

		/// <summary>
		/// G9 writes up to nine significant digits, which is enough for a float to read back as the
		/// same value, so positions and velocities formatted with it survive a save and load round
		/// trip.
		/// </summary>
		private const string FORMAT_STRING = "G9";

		#region Node names

		/// <summary>
		/// Element and attribute names shared by the parsers and the serializers; renaming one
		/// changes the file format and stops existing files from loading.
		/// </summary>
		private const string GUIDE_NODE_STRING = "guideNode";
		private const string TIME_NODE_STRING = "eventNode";
		private const string NODE_ID_STRING = "nodeID";
		private const string MASTER_POS_STRING = "masterPos";
		private const string TIME_STRING = "time";
		private const string SLAVE_POS_STRING = "slavePos";
		private const string SIGNAL_STRING = "signal";
		private const string ACTION_STRING = "action";

		#endregion Node names

		#region Segment Names

		//Container names
		private const string EVENT_NODES_STRING = "EventNodes";
		/// <summary>
		/// Names of the two child elements of a container segment: the first holds its time nodes,
		/// the second its event segments. Both must be present for ParseContainerSegment to
		/// succeed.
		/// </summary>
		private const string EVENT_SEGMENTS_STRING = "EventSegments";

		//Segment names
		private const string GUIDE_POLY_STRING = "guidePoly";
		/// <summary>
		/// Element names of the top-level segment kinds; ParseSegment and SerializeSegment each map
		/// one name to one segment class.
		/// </summary>
		private const string MOVE_DIST_STRING = "moveDistSeg";
		private const string FLYING_STOP_STRING = "flyingStop";
		private const string RETURN_STRING = "returnSeg";

		//Event segments
		private const string EVENT_SEG_CONTAINER_STRING = "eventSegmentContainer";
		/// <summary>
		/// Element names of the event segments that may appear inside a container's EventSegments
		/// element.
		/// </summary>
		private const string TIME_POLY_STRING = "timePoly";
		private const string VELOCITY_SEG_STRING = "velocitySeg";
		private const string SYNC_SEG_STRING = "syncSeg";
		private const string TORQUE_SEG_STRING = "torqueSeg";
		private const string PWM_OFF_SEG_STRING = "pwmOffSeg";
		private const string FRICTION_SEG_STRING = "frictionSeg";

		//Common elements
		private const string SEG_ID_STRING = "segID";
		/// <summary>
		/// Attribute names shared by several segment kinds, both in the boundary-condition layout
		/// and in the common start attributes.
		/// </summary>
		private const string START_POS_STRING = "startPos";
		private const string START_VEL_STRING = "startVel";
		private const string END_VEL_STRING = "endVel";
		private const string DISTANCE_STRING = "distance";
		private const string START_ACC_STRING = "startAcc";
		private const string END_ACC_STRING = "endAcc";
		private const string PREC_NODE_STRING = "precNode";
		private const string SUCC_NODE_STRING = "succNode";
		private const string DEFAULT_STRING = "default";

		//At container
		private const string STARTING_EVENT_NODE_STRING = "startingEventNode";

		//At event segments
		private const string DURATION_STRING = "duration";
		/// <summary>
		/// Exit condition IDs of an event segment are written under this attribute as one
		/// space-separated list and read back split on spaces or commas.
		/// </summary>
		private const string EXIT_COND_STRING = "exitCond";

		#endregion Segment Names

		#endregion Constants

		#region Constructor

		/// <summary>
		/// Passes the fixed curve type to the base constructor, with subType defaulting to
		/// Standard. The lists, sets and read-only views start empty and the three ID counters
		/// start at 0.
		/// </summary>
		public AdvancedCamProfile(string filename, IsdCurveSubType subType = IsdCurveSubType.Standard)
			: base(filename, IsdCurveType.Isd510AdvancedCamProfile, subType) {

			m_nodeList = new List<Isd510Node>();
			// The view is built right after its list so that nodeList is never null, and it stays
			// bound to this particular list instance.
			nodeList = m_nodeList.AsReadOnly();

			m_segmentList = new List<Isd510Segment>();
			segmentList = m_segmentList.AsReadOnly();

			// Actions and exit conditions have no read-only view field; they are exposed through
			// the ActionList and ExitConditions properties instead.
			m_actionList = new HashSet<AdvancedCamAction>();

			m_exitConditionList = new HashSet<AdvancedCamExitCondition>();
		}

		#endregion Constructor

		#region Node handling

		/// <summary>
		/// Get a free node ID
		/// </summary>
		/// <returns>Free node ID</returns>
		public override ushort GetFreeNodeId() {
			// Scans upward from 0 and returns the first value no node uses, so gaps are reused:
			// with nodes 0, 1 and 3 it returns 2. Each step calls ContainsNodeId, a linear scan,
			// so the cost grows with the square of the node count. The ID is not reserved; two
			// calls without adding a node in between return the same value.
			ushort i = 0;
			while(ContainsNodeId(i)) {
				i++;
			}
			return i;
		}

		/// <summary>
		/// Checks if node workspace contains a node with the specified ID.
		/// </summary>
		/// <param name="nodeId">Node ID to check.</param>
		/// <returns>True if node ID is already used, false otherwise.</returns>
		public bool ContainsNodeId(ushort nodeId) {
			// Linear search by Id across every node in the shared list, which includes time nodes
			// loaded from containers.
			foreach(Isd510Node node in m_nodeList) {
				if(node.Id == nodeId) return true;
			}
			return false;
		}

		/// <summary>
		/// Get a free Node ID.
		/// </summary>
		/// <returns>Free Node ID.</returns>
		public override ushort GetOrCreateNodeId() {
			// Hands out the counter value and then advances it, without looking at which IDs nodes
			// actually use: with the counter at 4 this returns 4 and leaves 5. Unlike
			// GetFreeNodeId it never fills gaps, and it only avoids clashing with loaded nodes
			// when AddExistingNodeId was called for each of them.
			ushort result = m_currentNodeId;
			++m_currentNodeId;
			return result;
		}

		/// <summary>
		/// Add an existing node ID to the list
		/// </summary>
		/// <param name="nodeId">node ID to add the the list.</param>
		public override void AddExistingNodeId(ushort nodeId) {
			// Moves the counter just past a known ID so GetOrCreateNodeId will not hand it out
			// again: with the counter at 3, passing 5 sets it to 6, while passing 2 leaves it at
			// 3. An ID equal to the counter also advances it by one.
			if(nodeId >= m_currentNodeId) {
				m_currentNodeId = ++nodeId;
			}
		}

		#endregion Node handling

		#region Segment handling

		public override ushort GetOrCreateSegmentId() {
			// Recomputes the counter from the segments present before handing out an ID, so values
			// set by AddExistingSegmentId are overwritten here. With top-level segments 0 and 4
			// the counter becomes 5, 5 is returned and the counter is left at 6; with no segments
			// 0 is returned and the counter is left at 1. Only top-level segments count; event
			// segments inside containers are not looked at.
			if(m_segmentList.Count != 0) {
				ushort tempMax = m_segmentList.Select<Isd510Segment, ushort>((Isd510Segment seg) => { return seg.Id; }).Max();
				m_currentSegmentId = ++tempMax;
			} else {
				m_currentSegmentId = 0;
			}

			// Post-increment: returns the current value and leaves the counter one higher for the
			// next caller.
			return m_currentSegmentId++;
		}

		public override void AddExistingSegmentId(ushort segmentId) {
			// Raises the counter only when the ID is strictly greater than it: with the counter at
			// 5, passing 7 sets it to 8, while passing 5 or less leaves it unchanged.
			if(segmentId > m_currentSegmentId) {
				m_currentSegmentId = ++segmentId;
			}
		}

		/// <summary>
		/// Get a free segment ID.
		/// </summary>
		/// <returns>Free segment ID.</returns>
		public override ushort GetFreeSegmentId() {
			// Lowest segment ID not used by a top-level segment, found by scanning from 0: with
			// segments 0, 1 and 3 it returns 2. Nothing is reserved.
			ushort i = 0;
			while(ContainsSegmentId(i)) {
				i++;
			}
			return i;
		}

		/// <summary>
		/// Get a given number of free node ids
		/// </summary>
		/// <param name="num">Number of free node ids to get</param>
		/// <returns>An array of free node ids</returns>
		public ushort[] GetFreeNodeIds(ushort num) {
			// Collects num distinct unused node IDs in ascending order, skipping used ones and
			// stepping past each value it takes so no ID appears twice: with nodes 0 and 2 and num
			// 3 the result is 1, 3, 4. None of them is reserved, and num 0 yields an empty array.
			var freeNodes = new ushort[num];
			ushort tempNodeId = 0;
			for(int i = 0; i < num; i++) {
				while(ContainsNodeId(tempNodeId)) {
					tempNodeId++;
				}

				// Post-increment moves past the ID just taken, so the next search starts above it
				// rather than finding it again.
				freeNodes[i] = tempNodeId++;
			}
			return freeNodes;
		}

		/// <summary>
		/// Get a number of free segment ids
		/// </summary>
		/// <param name="num">Number of free segment ids to get</param>
		/// <param name="startValue">Minimum value to consider when searching for free ids</param>
		/// <returns>An array with a number of free segment ids</returns>
		public ushort[] GetFreeSegmentIds(ushort num, ushort startValue) {
			// Same search as GetFreeNodeIds but over top-level segments and starting at
			// startValue: with segments 5, 6 and 8, num 2 and startValue 5 the result is 7, 9. IDs
			// below startValue are never returned, even when free.
			var freeSegmentIds = new ushort[num];
			ushort tempId = startValue;
			for(int i = 0; i < num; i++) {
				while(ContainsSegmentId(tempId)) {
					tempId++;
				}

				freeSegmentIds[i] = tempId++;
			}
			return freeSegmentIds;
		}

		/// <summary>
		/// Checks if segment workspace contains a segment with the specified ID.
		/// </summary>
		/// <param name="segmentId">Segment ID to check.</param>
		/// <returns>True if segment ID is already used, false otherwise.</returns>
		public bool ContainsSegmentId(ushort segmentId) {
			// Linear search by Id over top-level segments only; IDs of event segments inside
			// containers are not checked.
			foreach(Isd510Segment segment in m_segmentList) {
				if(segment.Id == segmentId) return true;
			}
			return false;
		}

		#endregion Segment handling

		#region Action handling

		public ushort GetFreeExitId() {
			// Lowest exit ID not used by any exit condition, found by scanning from 0 with
			// ContainsExitId: with exits 0 and 2 it returns 1.
			ushort i = 0;
			while(ContainsExitId(i)) {
				i++;
			}
			return i;
		}

		public bool ContainsExitId(ushort exitId) {
			// The set is keyed by object, not by ID, so finding an exit by its ID needs this
			// linear scan.
			foreach(AdvancedCamExitCondition exit in m_exitConditionList) {
				if(exit.ExitId == exitId) { return true; }
			}
			return false;
		}

		public ushort GetNextActionId() {
			ushort actionId;
			// Returns one more than the highest ActionId in use, or 1 when there are no actions,
			// so gaps are not reused: with actions 2 and 7 it returns 8. The value is stored in
			// m_currentActionId but nothing is reserved; two calls before adding an action return
			// the same value.
			if(m_actionList.Count == 0) {
				actionId = 0;
			} else {
				actionId = m_actionList.Select<AdvancedCamAction, ushort>((AdvancedCamAction action) => { return action.ActionId; }).Max();
			}
			m_currentActionId = ++actionId;
			return m_currentActionId;
		}

		public ushort GetNextExitId() {
			ushort exitId;
			// Same rule for exit conditions: the highest ExitId plus one, or 1 for an empty set.
			// This can differ from GetFreeExitId, which starts at 0 and fills gaps: with exits 0
			// and 2 this returns 3 and GetFreeExitId returns 1.
			if(m_exitConditionList.Count == 0) {
				exitId = 0;
			} else {
				exitId = m_exitConditionList.Select<AdvancedCamExitCondition, ushort>((AdvancedCamExitCondition exit) => { return exit.ExitId; }).Max();
			}
			m_currentExitId = ++exitId;
			return m_currentExitId;
		}

		public bool TryGetAction(ushort actionId, out AdvancedCamAction action) {
			// Returns the first action whose ActionId matches, found by a linear scan; on a miss
			// the out value is null and the result false.
			foreach(AdvancedCamAction a in m_actionList) {
				if(a.ActionId == actionId) {
					action = a;
					return true;
				}
			}
			action = null;
			return false;
		}

		public bool AddAction(AdvancedCamAction action) {
			// Returns false without change when the set already holds an equal action. The
			// action's ID is not compared with others, so choosing a unique ID, for example with
			// GetNextActionId, is left to the caller.
			if(m_actionList.Contains(action)) {
				return false;
			} else {
				m_actionList.Add(action);
				return true;
			}
		}

		public bool RemoveAction(AdvancedCamAction action) {
			// The handlers are cleared before the membership check, so an action that is not in
			// this profile still loses its handlers and the method then returns false. After this,
			// ID or parameter edits on the removed action no longer reach whatever was attached.
			action.OnIdChanged = null;
			action.ActionParameters.OnParameterChanged = null;

			if(m_actionList.Contains(action)) {
				// Strips the action's ID from every node in the shared list, which also covers
				// time nodes loaded from containers.
				foreach(Isd510Node node in m_nodeList) {
					node.RemoveAction(action.ActionId);
				}

				// Start and end action references are removed from top-level segments and from
				// event segments inside containers.
				foreach(Isd510Segment segment in m_segmentList.Concat(GetAllEventSegments().OfType<Isd510Segment>())) {
					segment.RemoveStartAction(action.ActionId);
					segment.RemoveEndAction(action.ActionId);
				}

				// The action leaves the set only after every reference to its ID is gone from
				// nodes and segments.
				m_actionList.Remove(action);
				return true;
			} else {
				return false;
			}
		}

		public void ChangeActionId(AdvancedCamAction action, ushort oldId) {
			// Expects to be called after the action's ActionId already holds the new value, with
			// oldId the previous one; when both match there is nothing to rename. A node listing
			// actions 3 and 5 and a rename from 3 to 9 ends up listing 5 and 9.
			if(action.ActionId == oldId) {
				return;
			}

			// Actions that are not members of this profile are ignored, so no references are
			// renamed for them.
			if(m_actionList.Contains(action)) {
				foreach(Isd510Node node in m_nodeList) {
					if(node.actionIds.Contains(oldId)) {
						node.RemoveAction(oldId);
						node.AddAction(action.ActionId);
					}
				}

				// Start and end lists are handled separately; a segment that lists the old ID in
				// both gets it renamed in both.
				foreach(Isd510Segment segment in m_segmentList.Concat(GetAllEventSegments().OfType<Isd510Segment>())) {
					if(segment.startActionIds.Contains(oldId)) {
						segment.RemoveStartAction(oldId);
						segment.AddStartAction(action.ActionId);
					}

					if(segment.endActionIds.Contains(oldId)) {
						segment.RemoveEndAction(oldId);
						segment.AddEndAction(action.ActionId);
					}
				}
			}
		}

		#endregion Action handling

		#region Exit handling

		public bool AddExit(AdvancedCamExitCondition exit) {
			// Same rule as AddAction: false when an equal exit is already present, with no check
			// on ExitId.
			if(m_exitConditionList.Contains(exit)) {
				return false;
			} else {
				m_exitConditionList.Add(exit);
				return true;
			}
		}

		public bool RemoveExit(AdvancedCamExitCondition exit) {
			// Handlers are cleared even when the exit is not a member. Only event segments inside
			// containers carry exit condition IDs, so only those are visited; nodes and top-level
			// segments are left alone.
			exit.OnIdChanged = null;
			exit.ExitParameters.OnParameterChanged = null;

			if(m_exitConditionList.Contains(exit)) {
				foreach(ITimeSegment timeSegment in GetAllEventSegments()) {
					// The cast relies on every time segment inside a container being an
					// Isd510EventSegment, since the result is used without a null check.
					Isd510EventSegment eventSegment = timeSegment as Isd510EventSegment;
					eventSegment.RemoveExitCondition(exit.ExitId);
				}

				m_exitConditionList.Remove(exit);
				return true;
			} else {
				return false;
			}
		}

		public void ChangeExitId(AdvancedCamExitCondition exit, ushort oldId) {
			// Same contract as ChangeActionId: call after ExitId holds the new value, with oldId
			// the previous one. Only event segments that list oldId are changed.
			if(exit.ExitId == oldId) {
				return;
			}

			if(m_exitConditionList.Contains(exit)) {
				foreach(ITimeSegment timeSegment in GetAllEventSegments()) {
					Isd510EventSegment eventSegment = timeSegment as Isd510EventSegment;
					if(eventSegment.exitConditionIds.Contains(oldId)) {
						eventSegment.RemoveExitCondition(oldId);
						eventSegment.AddExitCondition(exit.ExitId);
					}
				}
			}
		}

		#endregion Exit handling

		#region Workspace interaction

		/// <summary>
		/// Rejects null, any INode that is not an Isd510Node, and a node already in the list by its
		/// own Equals, returning false in each case. Clashing IDs are not checked here.
		/// </summary>
		public override bool AddNode(INode node) {
			if(node == null || !(node is Isd510Node) || m_nodeList.Contains(node as Isd510Node)) {
				return false;
			} else {
				m_nodeList.Add(node as Isd510Node);
				return true;
			}
		}

		/// <summary>
		/// Remove the specified node from workspace
		/// using the passed equality comparer. The default equality comparer is used if no equality comparer is passed
		/// </summary>
		/// <param name="node">Node to delete from the workspace</param>
		/// <param name="comparer">Equality comparer to use when checking for the node in the workspace. Default equality comparer will be used if null</param>
		/// <returns>True if node is deleted, otherwise false</returns>
		public override bool RemoveNode(INode node, IEqualityComparer<INode> comparer = null) {
			// Null or a non-Isd510Node returns false. With a comparer, the first node the comparer
			// calls equal is found by index and removed; without one, List.Remove takes out the
			// first element equal to node by its own Equals. No action or segment reference to the
			// node is changed.
			if(node != null && node is Isd510Node) {
				if(comparer != null) {
					int delIndex = m_nodeList.FindIndex((Isd510Node n) => {
						return comparer.Equals(n, node);
					});

					if(delIndex != -1) {
						m_nodeList.RemoveAt(delIndex);
						return true;
					}
				} else {
					return m_nodeList.Remove(node as Isd510Node);
				}
			}
			return false;
		}

		/// <summary>
		/// Same checks as AddNode, for the top-level segment list; the segment's ID is not compared
		/// with existing ones.
		/// </summary>
		public override bool AddSegment(ISegment segment) {
			if(segment == null || !(segment is Isd510Segment) || m_segmentList.Contains(segment as Isd510Segment)) {
				return false;
			} else {
				m_segmentList.Add(segment as Isd510Segment);
				return true;
			}
		}

		/// <summary>
		/// Remove the specified segment from workspace
		/// using the passed equality comparer. The default equality comparer is used if no equality comparer is passed
		/// </summary>
		/// <param name="segment">Segment to delete from the workspace</param>
		/// <param name="comparer">Equality comparer to use when checking for the segment in the workspace. Default equality comparer will be used if null</param>
		/// <returns>True if segment is deleted, otherwise false</returns>
		public override bool RemoveSegment(ISegment segment, IEqualityComparer<ISegment> comparer = null) {
			// Mirrors RemoveNode for the top-level segment list; no other list is updated, so
			// segment IDs held elsewhere stay as they are.
			if(segment != null && segment is Isd510Segment) {
				if(comparer != null) {
					int delIndex = m_segmentList.FindIndex((Isd510Segment s) => {
						return comparer.Equals(s, segment);
					});

					if(delIndex != -1) {
						m_segmentList.RemoveAt(delIndex);
						return true;
					}
				} else {
					return m_segmentList.Remove(segment as Isd510Segment);
				}
			}
			return false;
		}

		/// <summary>
		/// An iterator: nothing runs until the result is enumerated, and each enumeration walks the
		/// current top-level list again. Only segments that implement IContainerSegment contribute,
		/// yielding their time segments in each container's own order. Adding or removing a
		/// top-level segment while the result is being enumerated makes the list enumerator throw
		/// InvalidOperationException.
		/// </summary>
		public IEnumerable<ITimeSegment> GetAllEventSegments() {
			foreach(Isd510Segment segment in segmentList) {
				if(segment is IContainerSegment) {
					IContainerSegment container = segment as IContainerSegment;
					foreach(ITimeSegment timeSegment in container.TimeSegments) {
						yield return timeSegment;
					}
				}
			}
		}

		#endregion Workspace interaction

		#region Parsing

		/// <summary>
		/// Reads the advanced cam element below the root element the base class names, then loads
		/// nodes, segments, actions and exits in that order. Each collection is cleared just before
		/// its section is read, so in strict mode a failure returns false with earlier sections
		/// replaced and later ones still holding old data. Without strict, an element that fails to
		/// parse is skipped and the rest still loads.
		/// </summary>
		protected override bool ParseSpecific(XmlDocument xmlDoc, bool strict = false) {
			try {
				XmlElement advCamElement = xmlDoc[CAM_PROFILE_STRING][ADVANCED_CAM_STRING];

				// Nodes are cleared before segments are parsed because ParseContainerSegment
				// appends each container's time nodes to this list; clearing it afterwards would
				// drop them.
				m_nodeList.Clear();
				XmlElement nodesElement = advCamElement["nodes"];
				// Only guideNode elements load here; any other element name fails ParseGuideNode
				// and is recorded in parsingErrors, since time nodes are read from inside their
				// containers.
				foreach(XmlElement nodeElement in nodesElement.ChildNodes.OfType<XmlElement>()) {
					GuideNode node = null;
					if(ParseGuideNode(nodeElement, out node)) {
						m_nodeList.Add(node);
					} else {
						if(strict) {
							return false;
						}
					}
				}

				m_segmentList.Clear();
				XmlElement segmentsElement = advCamElement["segments"];
				// Each child element is dispatched by name in ParseSegment; container segments
				// also add to the node list as a side effect.
				foreach(XmlElement segmentElement in segmentsElement.ChildNodes.OfType<XmlElement>()) {
					Isd510Segment segment = null;
					if(ParseSegment(segmentElement, out segment)) {
						m_segmentList.Add(segment);
					} else {
						if(strict) {
							return false;
						}
					}
				}

				m_actionList.Clear();
				// The actions and exits sections are optional; when absent the sets are simply
				// left empty.
				XmlElement actionsElement = advCamElement["actions"];
				if(actionsElement != null) {
					foreach(XmlElement actionElement in actionsElement.ChildNodes.OfType<XmlElement>()) {
						AdvancedCamAction action = null;
						if(ParseAdvancedCamAction(actionElement, out action)) {
							m_actionList.Add(action);
						} else {
							if(strict) {
								return false;
							}
						}
					}
				}

				m_exitConditionList.Clear();
				// Exits load last; nothing here checks that the exit IDs listed by event segments
				// exist in this set, nor that action IDs on nodes and segments exist in the action
				// set.
				XmlElement exitsElement = advCamElement["exits"];
				if(exitsElement != null) {
					foreach(XmlElement exitElement in exitsElement.ChildNodes.OfType<XmlElement>()) {
						AdvancedCamExitCondition exitCondition = null;
						if(ParseAdvancedCamExit(exitElement, out exitCondition)) {
							m_exitConditionList.Add(exitCondition);
						} else {
							if(strict) {
								return false;
							}
						}
					}
				}

				return true;
			} catch(Exception e) {
				return false;
			}
		}

		#region Node parsing

		/// <summary>
		/// Reads one eventNode element into a TimeNode. nodeID is required: a missing attribute
		/// makes the attribute indexer return null, the Value access throws, and the outer catch
		/// records the element's XML in parsingErrors and returns false. An element with another
		/// name is recorded and rejected the same way.
		/// </summary>
		private bool ParseTimeNode(XmlElement timeNodeElement, out TimeNode timeNode) {
			try {
				if(!timeNodeElement.Name.Equals(TIME_NODE_STRING)) {
					parsingErrors.Add(timeNodeElement.OuterXml);
					timeNode = null;
					return false;
				}

				//Read obligatory attributes
				ushort nodeID = Convert.ToUInt16(timeNodeElement.Attributes[NODE_ID_STRING].Value, CultureInfo.InvariantCulture);

				//Read optional attributes
				bool signal;
				try {
					// Lower-casing accepts the upper-case TRUE the serializers write as well as
					// true; any other text, or a missing attribute, gives false.
					signal = timeNodeElement.Attributes[SIGNAL_STRING].Value.ToLower().Equals("true");
				} catch {
					signal = false;
				}
				List<ushort> actions = new List<ushort>();
				try {
					// The list may be separated by commas, spaces or both, and empty pieces are
					// dropped: "3, 5 7" gives 3, 5 and 7. A token that fails to convert ends the
					// loop through the empty catch, keeping only the IDs read before it: "3,x,5"
					// gives 3.
					foreach(string actionString in timeNodeElement.Attributes[ACTION_STRING].Value.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries)) {
						actions.Add(Convert.ToUInt16(actionString.Trim()));
					}
				} catch { }

				timeNode = new TimeNode(nodeID, actions) {
					Signal = signal,
				};
				return true;
			} catch(Exception e) {
				parsingErrors.Add(timeNodeElement.OuterXml);
				timeNode = null;
				return false;
			}
		}

		/// <summary>
		/// Same steps as ParseTimeNode for a guideNode element, with masterPos also required and
		/// stored as MasterPosRev. Failures are recorded in parsingErrors.
		/// </summary>
		private bool ParseGuideNode(XmlElement guideNodeElement, out GuideNode guideNode) {
			try {
				if(!guideNodeElement.Name.Equals(GUIDE_NODE_STRING)) {
					parsingErrors.Add(guideNodeElement.OuterXml);
					guideNode = null;
					return false;
				}

				//Read obligatory attributes
				ushort nodeID = Convert.ToUInt16(guideNodeElement.Attributes[NODE_ID_STRING].Value, CultureInfo.InvariantCulture);
				// The invariant culture keeps the decimal separator a period on any machine
				// locale, matching how SerializeGuideNode writes the value.
				float masterPos = Convert.ToSingle(guideNodeElement.Attributes[MASTER_POS_STRING].Value, CultureInfo.InvariantCulture);

				//Read optional attributes
				bool signal;
				try {
					signal = guideNodeElement.Attributes[SIGNAL_STRING].Value.ToLower().Equals("true");
				} catch {
					signal = false;
				}
				List<ushort> actions = new List<ushort>();
				try {
					foreach(string actionString in guideNodeElement.Attributes[ACTION_STRING].Value.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries)) {
						actions.Add(Convert.ToUInt16(actionString.Trim()));
					}
				} catch { }

				guideNode = new GuideNode(nodeID, actions) {
					MasterPosRev = masterPos,
					Signal = signal,
				};
				return true;
			} catch(Exception e) {
				parsingErrors.Add(guideNodeElement.OuterXml);
				guideNode = null;
				return false;
			}
		}

		#endregion Node parsing

		#region Segment parsing

		/// <summary>
		/// Chooses the parser from the element name and returns the result typed as Isd510Segment.
		/// Every failure after the null check, including an unknown name and a failed sub-parser,
		/// ends at the shared tail that records the element's XML in parsingErrors; the segment
		/// sub-parsers record nothing themselves. A null element returns false without recording.
		/// </summary>
		private bool ParseSegment(XmlElement segmentElement, out Isd510Segment segment) {
			segment = null;
			if(segmentElement == null) { return false; }
			if(segmentElement.Name.Equals(GUIDE_POLY_STRING)) {
				GuidePoly tempSegment;
				if(ParseGuidePoly(segmentElement, out tempSegment)) {
					segment = tempSegment;
					return true;
				}
			} else if(segmentElement.Name.Equals(MOVE_DIST_STRING)) {
				MoveDistanceSegment tempSegment;
				if(ParseMoveDistanceSegment(segmentElement, out tempSegment)) {
					segment = tempSegment; return true;
				}
			} else if(segmentElement.Name.Equals(FLYING_STOP_STRING)) {
				FlyingStopSegment tempSegment;
				if(ParseFlyingStopSegment(segmentElement, out tempSegment)) {
					segment = tempSegment; return true;
				}
			} else if(segmentElement.Name.Equals(RETURN_STRING)) {
				ReturnSegment tempSegment;
				if(ParseReturnSegment(segmentElement, out tempSegment)) {
					segment = tempSegment; return true;
				}
			} else if(segmentElement.Name.Equals(EVENT_SEG_CONTAINER_STRING)) {
				EventSegmentContainer tempSegment;
				if(ParseContainerSegment(segmentElement, out tempSegment)) {
					segment = tempSegment;
					return true;
				}
			}

			// Reached when the name matched no segment kind or the chosen parser returned false.
			parsingErrors.Add(segmentElement.OuterXml);
			segment = null;
			return false;
		}

		/// <summary>
		/// Reads a timePoly element in one of two layouts: boundary conditions, with distance plus
		/// optional velocities and accelerations, or polynomial coefficients a0 to a5. The presence
		/// of distance selects the first, and only when distance is absent is a1 checked for the
		/// second; an element with neither is rejected before anything else is read.
		/// </summary>
		private bool ParseTimePoly(XmlElement segmentElement, out TimePoly timePoly) {
			bool withBoundaryConditions = false;
			bool withCoefficients = false;
			try {
				// The value is read only to test whether the attribute exists; a missing one
				// throws from Value and control moves to the catch, which probes for a1 instead.
				string dist = segmentElement.Attributes[DISTANCE_STRING].Value;
				withBoundaryConditions = true;
			} catch {
				try {
					string a1 = segmentElement.Attributes["a1"].Value;
					withCoefficients = true;
				} catch { }
			}

			if(!withBoundaryConditions && !withCoefficients) {
				timePoly = null;
				return false;
			}

			try {
				//Read Common attributes
				ushort segmentID = Convert.ToUInt16(segmentElement.Attributes[SEG_ID_STRING].Value);
				// segID, precNode and succNode are required; Convert.ToUInt16 throws for text that
				// is not a number from 0 to 65535, which rejects the segment.
				ushort precNode = Convert.ToUInt16(segmentElement.Attributes[PREC_NODE_STRING].Value);
				ushort succNode = Convert.ToUInt16(segmentElement.Attributes[SUCC_NODE_STRING].Value);

				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;

				ParseStartAndEndActions(segmentElement, out startActions, out endActions);

				bool isDefault = false;
				try {
					isDefault = bool.Parse(segmentElement.Attributes[DEFAULT_STRING].Value);
				} catch { }

				// duration is required for a time polynomial and is read as a 32-bit integer.
				int duration = Convert.ToInt32(segmentElement.Attributes[DURATION_STRING].Value);

				IEnumerable<ushort> exitConditions;
				ParseExitConditions(segmentElement, out exitConditions);

				// The constructor takes the succeeding node before the preceding one, the reverse
				// of the order in which the attributes were read.
				timePoly = new TimePoly(segmentID, succNode, precNode, startActions, endActions);
				// Enum.Parse with the ignore-case flag accepts the lower-case name the serializer
				// writes.
				timePoly.Type = (PolyType)Enum.Parse(typeof(PolyType), segmentElement.Attributes["type"].Value, true);
				timePoly.Default = isDefault;
				timePoly.Duration = duration;
				// Exit condition IDs are appended to the list the constructor created.
				timePoly.exitConditionIds.AddRange(exitConditions);

				if(withBoundaryConditions) {
					float startPos;
					// Quintic polynomials require a start position: a missing startPos throws and
					// fails the whole segment. Other types fall back to 0 and mark the start
					// position unspecified, which the serializer later uses to leave the attribute
					// out.
					if(timePoly.Type == PolyType.Quintic) {
						startPos = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
					} else {
						try {
							startPos = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
						} catch(Exception e) {
							startPos = 0.0f;
							timePoly.StartPosSpecified = false;

						}

					}

					// distance is required here; the four kinematic values default to 0 when
					// missing or unparsable.
					float distance = Convert.ToSingle(segmentElement.Attributes[DISTANCE_STRING].Value, CultureInfo.InvariantCulture);
					float startVel; try { startVel = Convert.ToSingle(segmentElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture); } catch { startVel = 0.0f; }
					float endVel; try { endVel = Convert.ToSingle(segmentElement.Attributes[END_VEL_STRING].Value, CultureInfo.InvariantCulture); } catch { endVel = 0.0f; }
					float startAcc; try { startAcc = Convert.ToSingle(segmentElement.Attributes[START_ACC_STRING].Value, CultureInfo.InvariantCulture); } catch { startAcc = 0.0f; }
					float endAcc; try { endAcc = Convert.ToSingle(segmentElement.Attributes[END_ACC_STRING].Value, CultureInfo.InvariantCulture); } catch { endAcc = 0.0f; }

					timePoly.SetStartEndPoints(startPos, distance, startVel, endVel, startAcc, endAcc);
				} else {

					float startPos;
					// Same start position rule in the coefficient layout, where the start position
					// is stored under a0.
					if(timePoly.Type == PolyType.Quintic) {
						startPos = Convert.ToSingle(segmentElement.Attributes["a0"].Value, CultureInfo.InvariantCulture);
					} else {
						try {
							startPos = Convert.ToSingle(segmentElement.Attributes["a0"].Value, CultureInfo.InvariantCulture);
							timePoly.StartPosSpecified = true;
						} catch(Exception e) {
							startPos = 0.0f;
							timePoly.StartPosSpecified = false;

						}
					}

					// a1 to a5 are all required in this layout; they are read as float and widened
					// to double in the array passed to SetCoefficients.
					float a1 = Convert.ToSingle(segmentElement.Attributes["a1"].Value, CultureInfo.InvariantCulture);
					float a2 = Convert.ToSingle(segmentElement.Attributes["a2"].Value, CultureInfo.InvariantCulture);
					float a3 = Convert.ToSingle(segmentElement.Attributes["a3"].Value, CultureInfo.InvariantCulture);
					float a4 = Convert.ToSingle(segmentElement.Attributes["a4"].Value, CultureInfo.InvariantCulture);
					float a5 = Convert.ToSingle(segmentElement.Attributes["a5"].Value, CultureInfo.InvariantCulture);

					// a0 goes to the start position rather than to the coefficients, so the
					// coefficient array holds a1 at index 0 through a5 at index 4.
					timePoly.StartPositionRev = startPos;
					timePoly.SetCoefficients(new double[] { a1, a2, a3, a4, a5 });
				}
				return true;
			} catch {
				timePoly = null;
				return false;
			}
		}

		/// <summary>
		/// Reads a container segment: the common segment attributes, the required
		/// startingEventNode, then its EventNodes and EventSegments children. Both child elements
		/// must be present; a missing one throws and the method returns false. No duration or exit
		/// conditions are read for the container itself.
		/// </summary>
		private bool ParseContainerSegment(XmlElement segmentElement, out EventSegmentContainer containerSegment) {
			try {
				//Read Common attributes
				ushort segmentID = Convert.ToUInt16(segmentElement.Attributes[SEG_ID_STRING].Value);
				ushort precNode = Convert.ToUInt16(segmentElement.Attributes[PREC_NODE_STRING].Value);
				ushort succNode = Convert.ToUInt16(segmentElement.Attributes[SUCC_NODE_STRING].Value);

				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;

				bool isDefault = false;
				try {
					isDefault = bool.Parse(segmentElement.Attributes[DEFAULT_STRING].Value);
				} catch { }

				ParseStartAndEndActions(segmentElement, out startActions, out endActions);

				ushort startingNode = Convert.ToUInt16(segmentElement.Attributes[STARTING_EVENT_NODE_STRING].Value);

				containerSegment = new EventSegmentContainer(segmentID, succNode, precNode, startActions, endActions);
				containerSegment.Default = isDefault;
				containerSegment.StartingNode = startingNode;

				// Each time node goes into the container and also into the profile-wide node list,
				// so helpers such as ContainsNodeId and ChangeActionId see it. The first node that
				// fails to parse aborts the whole container.
				foreach(XmlElement timeNodeElement in segmentElement[EVENT_NODES_STRING].OfType<XmlElement>()) {
					TimeNode timeNode;
					if(ParseTimeNode(timeNodeElement, out timeNode)) {
						containerSegment.AddTimeNode(timeNode);
						m_nodeList.Add(timeNode);
					} else {
						containerSegment = null;
						return false;
					}
				}

				// Each event segment is dispatched by element name to its parser and added to the
				// container in file order; an unknown element name aborts the container.
				foreach(XmlElement eventSegment in segmentElement[EVENT_SEGMENTS_STRING].OfType<XmlElement>()) {
					if(eventSegment.Name.Equals(TIME_POLY_STRING)) {
						TimePoly timePoly;
						if(ParseTimePoly(eventSegment, out timePoly)) {
							containerSegment.AddTimeSegment(timePoly);
						} else {
							return false;
						}
					} else if(eventSegment.Name.Equals(VELOCITY_SEG_STRING)) {
						VelocitySegment velocitySegment;
						if(ParseVelocitySegment(eventSegment, out velocitySegment)) {
							containerSegment.AddTimeSegment(velocitySegment);
						} else {
							return false;
						}
					} else if(eventSegment.Name.Equals(TORQUE_SEG_STRING)) {
						TorqueSegment torqueSegment;
						if(ParseTorqueSegment(eventSegment, out torqueSegment)) {
							containerSegment.AddTimeSegment(torqueSegment);
						} else {
							return false;
						}
					} else if(eventSegment.Name.Equals(SYNC_SEG_STRING)) {
						SyncSegment syncSegment;
						if(ParseSyncSegment(eventSegment, out syncSegment)) {
							containerSegment.AddTimeSegment(syncSegment);
						}
					} else if(eventSegment.Name.Equals(PWM_OFF_SEG_STRING)) {
						PwmOffSegment pwmOffSegment;
						if(ParsePwmOffSegment(eventSegment, out pwmOffSegment)) {
							containerSegment.AddTimeSegment(pwmOffSegment);
						} else {
							return false;
						}
					} else if(eventSegment.Name.Equals(FRICTION_SEG_STRING)) {
						FrictionSegment frictionSegment;
						if(ParseFrictionSegment(eventSegment, out frictionSegment)) {
							containerSegment.AddTimeSegment(frictionSegment);
						} else {
							return false;
						}
					} else {
						containerSegment = null;
						return false;
					}
				}
				return true;
			} catch(Exception e) {
				containerSegment = null;
				return false;
			}
		}

		/// <summary>
		/// Reads a returnSeg element. Beyond the common attributes every value is optional: a
		/// missing startPos gives 0 and marks the start position unspecified, partition defaults to
		/// 0, revolutions to 1 and offsetRev to 0.
		/// </summary>
		private bool ParseReturnSegment(XmlElement segmentElement, out ReturnSegment returnSegment) {
			try {
				//Read common attributes
				ushort segmentID = Convert.ToUInt16(segmentElement.Attributes[SEG_ID_STRING].Value);
				ushort precNode = Convert.ToUInt16(segmentElement.Attributes[PREC_NODE_STRING].Value);
				ushort succNode = Convert.ToUInt16(segmentElement.Attributes[SUCC_NODE_STRING].Value);

				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;

				bool isDefault = false;
				try {
					isDefault = bool.Parse(segmentElement.Attributes[DEFAULT_STRING].Value);
				} catch { }

				ParseStartAndEndActions(segmentElement, out startActions, out endActions);

				returnSegment = new ReturnSegment(segmentID, succNode, precNode, startActions, endActions);
				returnSegment.Default = isDefault;

				//Read segment attributes
				float startPos = 0;
				bool startSpecified;
				try {
					startPos = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
					startSpecified = true;
				} catch {
					startSpecified = false;
				}

				ushort partition;
				try {
					partition = Convert.ToUInt16(segmentElement.Attributes["partition"].Value, CultureInfo.InvariantCulture);
				} catch { partition = 0; }

				uint revolutions;
				try {
					revolutions = Convert.ToUInt32(segmentElement.Attributes["revolutions"].Value, CultureInfo.InvariantCulture);
					// Revolutions is kept at 1 or more: "0" becomes 1 and "3" stays 3; a missing
					// or unparsable value also gives 1.
					revolutions = Math.Max(1, revolutions);
				} catch {
					revolutions = 1;
				}

				float offsetRev;
				try {
					offsetRev = Convert.ToSingle(segmentElement.Attributes["offsetRev"].Value, CultureInfo.InvariantCulture);
				} catch {
					offsetRev = 0.0f;
				}

				returnSegment.StartPositionRev = startPos;
				returnSegment.StartPosSpecified = startSpecified;
				returnSegment.Partition = partition;
				returnSegment.Revolutions = revolutions;
				returnSegment.OffsetRev = offsetRev;
				return true;
			} catch(Exception e) {
				returnSegment = null;
				return false;
			}
		}

		/// <summary>
		/// Picks the layout from the attributes: startVel present means the start/end-point layout,
		/// which also requires brakeDist; otherwise a1 present means the coefficient layout with a1
		/// to a3. maxConstDist and brakeLength are required in both layouts and go to the
		/// constructor.
		/// </summary>
		private bool ParseFlyingStopSegment(XmlElement segmentElement, out FlyingStopSegment flyingStopSegment) {
			/* This method also parses the old version of flying stop to maintain backwards compatibility */

			bool startEndPoint = false;
			bool coefficients = false;
			try {
				// Only probes for the attribute; its value is read again further down.
				string speed = segmentElement.Attributes[START_VEL_STRING].Value;
				startEndPoint = true;
			} catch {
				try {
					string a1 = segmentElement.Attributes["a1"].Value;
					coefficients = true;
				} catch { }
			}

			if(!startEndPoint && !coefficients) {
				flyingStopSegment = null;
				return false;
			}

			try {
				//Read Common attributes
				ushort segmentID = Convert.ToUInt16(segmentElement.Attributes[SEG_ID_STRING].Value);
				ushort precNode = Convert.ToUInt16(segmentElement.Attributes[PREC_NODE_STRING].Value);
				ushort succNode = Convert.ToUInt16(segmentElement.Attributes[SUCC_NODE_STRING].Value);
				bool isDefault = false;
				try {
					isDefault = bool.Parse(segmentElement.Attributes[DEFAULT_STRING].Value);
				} catch { }

				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;

				ParseStartAndEndActions(segmentElement, out startActions, out endActions);

				// Both values are required; a missing one throws and the segment is rejected.
				var MaxConstDistRev = Convert.ToSingle(segmentElement.Attributes["maxConstDist"].Value, CultureInfo.InvariantCulture);
				var BrakeLengthRev = Convert.ToSingle(segmentElement.Attributes["brakeLength"].Value, CultureInfo.InvariantCulture);

				flyingStopSegment = new FlyingStopSegment(segmentID, succNode, precNode, startActions, endActions, MaxConstDistRev, BrakeLengthRev);
				flyingStopSegment.Default = isDefault;

				// In either layout the start position is optional; when absent it is set to 0 and
				// marked unspecified.
				if(startEndPoint) {
					//Parse as old segment, with Start and endpoints
					try {
						flyingStopSegment.StartPositionRev = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
						flyingStopSegment.StartPosSpecified = true;
					} catch {
						flyingStopSegment.StartPositionRev = 0.0f;
						flyingStopSegment.StartPosSpecified = false;
					}

					float startVel; try { startVel = Convert.ToSingle(segmentElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture); } catch { startVel = 0.0f; }

					var BrakeDistRev = Convert.ToSingle(segmentElement.Attributes["brakeDist"].Value, CultureInfo.InvariantCulture);

					flyingStopSegment.SetStartEndPoints(startVel, BrakeDistRev);

					return true;
				} else {
					//Load as coefficients

					try {
						flyingStopSegment.StartPositionRev = Convert.ToSingle(segmentElement.Attributes["a0"].Value, CultureInfo.InvariantCulture);
						flyingStopSegment.StartPosSpecified = true;
					} catch {
						flyingStopSegment.StartPositionRev = 0.0f;
						flyingStopSegment.StartPosSpecified = false;
					}

					var a1 = Convert.ToSingle(segmentElement.Attributes["a1"].Value, CultureInfo.InvariantCulture);
					var a2 = Convert.ToSingle(segmentElement.Attributes["a2"].Value, CultureInfo.InvariantCulture);
					var a3 = Convert.ToSingle(segmentElement.Attributes["a3"].Value, CultureInfo.InvariantCulture);

					// Only three coefficients are stored in this layout, so the last two slots are
					// filled with zeros to give SetCoefficients a five-element array.
					flyingStopSegment.SetCoefficients(new float[] { a1, a2, a3, 0f, 0f });
					return true;
				}
			} catch {
				flyingStopSegment = null;
				return false;
			}
		}

		/// <summary>
		/// Reads a moveDistSeg element. Only the common attributes are required; start position,
		/// velocities and accelerations default to 0 when missing, and a missing start position is
		/// marked unspecified. No distance attribute is read for this segment kind.
		/// </summary>
		private bool ParseMoveDistanceSegment(XmlElement segmentElement, out MoveDistanceSegment angleSegment) {
			try {
				//Read common attributes
				ushort segmentID = Convert.ToUInt16(segmentElement.Attributes[SEG_ID_STRING].Value);
				ushort precNode = Convert.ToUInt16(segmentElement.Attributes[PREC_NODE_STRING].Value);
				ushort succNode = Convert.ToUInt16(segmentElement.Attributes[SUCC_NODE_STRING].Value);
				bool isDefault = false;

				try {
					isDefault = bool.Parse(segmentElement.Attributes[DEFAULT_STRING].Value);
				} catch { }

				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;

				ParseStartAndEndActions(segmentElement, out startActions, out endActions);

				bool startSpecified;
				float startPos;
				try {
					startPos = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
					startSpecified = true;
				} catch {
					startPos = 0.0f;
					startSpecified = false;
				}
				float startVel; try { startVel = Convert.ToSingle(segmentElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture); } catch { startVel = 0.0f; }
				float endVel; try { endVel = Convert.ToSingle(segmentElement.Attributes[END_VEL_STRING].Value, CultureInfo.InvariantCulture); } catch { endVel = 0.0f; }
				float startAcc; try { startAcc = Convert.ToSingle(segmentElement.Attributes[START_ACC_STRING].Value, CultureInfo.InvariantCulture); } catch { startAcc = 0.0f; }
				float endAcc; try { endAcc = Convert.ToSingle(segmentElement.Attributes[END_ACC_STRING].Value, CultureInfo.InvariantCulture); } catch { endAcc = 0.0f; }
				angleSegment = new MoveDistanceSegment(segmentID, succNode, precNode, startActions, endActions);
				angleSegment.SetStartEndPoints(startPos, startVel, endVel, startAcc, endAcc);
				angleSegment.StartPosSpecified = startSpecified;
				angleSegment.Default = isDefault;
				return true;
			} catch(Exception e) {
				angleSegment = null;
				return false;
			}

		}

		/// <summary>
		/// Reads a guidePoly element with the same layout detection and start position rules as
		/// ParseTimePoly, but without duration or exit conditions.
		/// </summary>
		private bool ParseGuidePoly(XmlElement segmentElement, out GuidePoly segment) {
			bool withBoundaryConditions = false;
			bool withCoefficients = false;
			try {
				string dist = segmentElement.Attributes[DISTANCE_STRING].Value;
				withBoundaryConditions = true;
			} catch {
				try {
					string a1 = segmentElement.Attributes["a1"].Value;
					withCoefficients = true;
				} catch { }
			}

			if(!withBoundaryConditions && !withCoefficients) {
				segment = null;
				return false;
			}

			try {
				//Read Common attributes
				ushort segmentID = Convert.ToUInt16(segmentElement.Attributes[SEG_ID_STRING].Value);
				ushort precNode = Convert.ToUInt16(segmentElement.Attributes[PREC_NODE_STRING].Value);
				ushort succNode = Convert.ToUInt16(segmentElement.Attributes[SUCC_NODE_STRING].Value);
				bool isDefault = false;

				try {
					isDefault = bool.Parse(segmentElement.Attributes[DEFAULT_STRING].Value);
				} catch { }

				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;

				ParseStartAndEndActions(segmentElement, out startActions, out endActions);

				segment = new GuidePoly(segmentID, succNode, precNode, startActions, endActions);
				// The type is required and must match an enum name, ignoring case.
				segment.Type = (PolyType)Enum.Parse(typeof(PolyType), segmentElement.Attributes["type"].Value, true);
				segment.Default = isDefault;

				if(withBoundaryConditions) {
					float startPos;
					if(segment.Type == PolyType.Quintic) {
						startPos = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
					} else {

						try {
							startPos = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
							segment.StartPosSpecified = true;
						} catch(Exception e) {
							startPos = 0.0f;
							segment.StartPosSpecified = false;
						}
					}

					float distance = Convert.ToSingle(segmentElement.Attributes[DISTANCE_STRING].Value, CultureInfo.InvariantCulture);
					float startVel; try { startVel = Convert.ToSingle(segmentElement.Attributes[START_VEL_STRING].Value, CultureInfo.InvariantCulture); } catch { startVel = 0.0f; }
					float endVel; try { endVel = Convert.ToSingle(segmentElement.Attributes[END_VEL_STRING].Value, CultureInfo.InvariantCulture); } catch { endVel = 0.0f; }
					float startAcc; try { startAcc = Convert.ToSingle(segmentElement.Attributes[START_ACC_STRING].Value, CultureInfo.InvariantCulture); } catch { startAcc = 0.0f; }
					float endAcc; try { endAcc = Convert.ToSingle(segmentElement.Attributes[END_ACC_STRING].Value, CultureInfo.InvariantCulture); } catch { endAcc = 0.0f; }

					segment.SetStartEndPoints(startPos, distance, startVel, endVel, startAcc, endAcc);
					return true;
				} else {
					float startPos;
					if(segment.Type == PolyType.Quintic) {
						startPos = Convert.ToSingle(segmentElement.Attributes["a0"].Value, CultureInfo.InvariantCulture);
					} else {
						try {
							startPos = Convert.ToSingle(segmentElement.Attributes["a0"].Value, CultureInfo.InvariantCulture);
							segment.StartPosSpecified = true;
						} catch(Exception e) {
							startPos = 0.0f;
							segment.StartPosSpecified = false;

						}
					}

					float a1 = Convert.ToSingle(segmentElement.Attributes["a1"].Value, CultureInfo.InvariantCulture);
					float a2 = Convert.ToSingle(segmentElement.Attributes["a2"].Value, CultureInfo.InvariantCulture);
					float a3 = Convert.ToSingle(segmentElement.Attributes["a3"].Value, CultureInfo.InvariantCulture);
					float a4 = Convert.ToSingle(segmentElement.Attributes["a4"].Value, CultureInfo.InvariantCulture);
					float a5 = Convert.ToSingle(segmentElement.Attributes["a5"].Value, CultureInfo.InvariantCulture);

					segment.StartPositionRev = startPos;
					// Setting Representation to Coefficient makes SerializeGuidePoly write the a0
					// to a5 attributes back out instead of the boundary values.
					segment.SetCoefficients(a1, a2, a3, a4, a5);
					segment.Representation = Isd510Segment.SegmentRepresentation.Coefficient;
					return true;
				}
			} catch {
				segment = null;
				return false;
			}
		}

		/// <summary>
		/// Fills two lists from the optional startAction and endAction attributes, split on commas
		/// and spaces like node action lists. A missing attribute gives an empty list, and a bad
		/// token stops that list at the IDs read before it. Both are created as List&lt;ushort&gt;
		/// so the loops can add to them through a cast.
		/// </summary>
		private void ParseStartAndEndActions(XmlElement segmentElement, out IEnumerable<ushort> startActions, out IEnumerable<ushort> endActions) {
			startActions = new List<ushort>();
			try {
				foreach(string actionString in segmentElement.Attributes["startAction"].Value.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries)) {
					((List<ushort>)startActions).Add(Convert.ToUInt16(actionString.Trim()));
				}
			} catch { }

			endActions = new List<ushort>();
			try {
				foreach(string actionString in segmentElement.Attributes["endAction"].Value.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries)) {
					((List<ushort>)endActions).Add(Convert.ToUInt16(actionString.Trim()));
				}
			} catch { }
		}

		/// <summary>
		/// Same splitting for the optional exitCond attribute; a missing one yields an empty list.
		/// </summary>
		private void ParseExitConditions(XmlElement segmentElement, out IEnumerable<ushort> exitConditions) {
			exitConditions = new List<ushort>();
			try {
				foreach(string exitString in segmentElement.Attributes[EXIT_COND_STRING].Value.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries)) {
					((List<ushort>)exitConditions).Add(Convert.ToUInt16(exitString.Trim()));
				}
			} catch { }
		}

		/// <summary>
		/// Reads the attributes that every event segment parsed through it shares: segID, precNode,
		/// succNode and duration are required, while default, startPos, the action lists and the
		/// exit conditions are optional. A missing startPos gives 0 with startPosSpecified false.
		/// On failure every out parameter gets a neutral value, since C# requires each one to be
		/// assigned before returning.
		/// </summary>
		private bool ParseCommonSegmentParameters(XmlElement segmentElement, out ushort segmentId, out ushort precNode, out ushort succNode, out bool isDefault, out int duration, out bool startPosSpecified, out float startPosRev, out IEnumerable<ushort> startActions, out IEnumerable<ushort> endActions, out IEnumerable<ushort> exitConditions) {
			try {
				segmentId = Convert.ToUInt16(segmentElement.Attributes[SEG_ID_STRING].Value);
				precNode = Convert.ToUInt16(segmentElement.Attributes[PREC_NODE_STRING].Value);
				succNode = Convert.ToUInt16(segmentElement.Attributes[SUCC_NODE_STRING].Value);

				isDefault = false;
				try {
					isDefault = bool.Parse(segmentElement.Attributes[DEFAULT_STRING].Value);
				} catch { }

				duration = Convert.ToInt32(segmentElement.Attributes[DURATION_STRING].Value);

				ParseStartAndEndActions(segmentElement, out startActions, out endActions);
				ParseExitConditions(segmentElement, out exitConditions);

				try {
					startPosRev = Convert.ToSingle(segmentElement.Attributes[START_POS_STRING].Value, CultureInfo.InvariantCulture);
					startPosSpecified = true;
				} catch {
					startPosRev = 0.0f;
					startPosSpecified = false;
				}

				return true;
			} catch {
				segmentId = 0;
				precNode = 0;
				succNode = 0;
				isDefault = false;
				duration = 0;
				startPosSpecified = false;
				startPosRev = 0f;
				startActions = new ushort[0];
				endActions = new ushort[0];
				exitConditions = new ushort[0];
				return false;
			}
		}

		/// <summary>
		/// Builds a VelocitySegment from the common attributes plus velocity and acceleration,
		/// which are required. Any exception, or false from the common reader, ends at the shared
		/// tail that returns null and false; nothing is recorded in parsingErrors here.
		/// </summary>
		private bool ParseVelocitySegment(XmlElement segmentElement, out VelocitySegment segment) {
			try {
				ushort segmentId;
				ushort precNode;
				ushort succNode;
				bool isDefault;
				int duration;
				bool startPosSpecified;
				float startPosRev;
				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;
				IEnumerable<ushort> exitConditions;
				if(ParseCommonSegmentParameters(segmentElement, out segmentId, out precNode, out succNode, out isDefault, out duration, out startPosSpecified, out startPosRev, out startActions, out endActions, out exitConditions)) {
					segment = new VelocitySegment(segmentId, succNode, precNode, startActions, endActions) {
						Default = isDefault,
						Duration = duration
					};
					segment.exitConditionIds.AddRange(exitConditions);
					segment.StartPosSpecified = startPosSpecified;
					segment.StartPositionRev = startPosRev;

					segment.Velocity = Convert.ToSingle(segmentElement.Attributes["velocity"].Value, CultureInfo.InvariantCulture);
					segment.Acceleration = Convert.ToSingle(segmentElement.Attributes["acceleration"].Value, CultureInfo.InvariantCulture);

					try {
						// A missing deceleration means the same value as acceleration;
						// SerializeVelocitySegment writes deceleration only when the two differ,
						// so a save and reload keeps the same pair.
						segment.Deceleration = Convert.ToSingle(segmentElement.Attributes["deceleration"].Value, CultureInfo.InvariantCulture);
					} catch {
						segment.Deceleration = segment.Acceleration;
					}

					try {
						// Negative limits are raised to 0: "-5" gives 0. A missing value, or one
						// outside the Int16 range, gives Int16.MaxValue, 32767.
						Int16 torqueLimit = Convert.ToInt16(segmentElement.Attributes["torqueLimit"].Value, CultureInfo.InvariantCulture);
						segment.TorqueLimit = Math.Max((Int16)0, torqueLimit);
					} catch {
						segment.TorqueLimit = Int16.MaxValue;
					}

					return true;
				}
			} catch { }
			segment = null;
			return false;
		}

		/// <summary>
		/// torque is required; torqueRamp defaults to Int32.MaxValue and velocityLimit to 100 when
		/// missing or unparsable. A ramp or limit of zero or less throws, and the catch turns that
		/// into a rejected segment.
		/// </summary>
		private bool ParseTorqueSegment(XmlElement segmentElement, out TorqueSegment segment) {
			try {
				ushort segmentId;
				ushort precNode;
				ushort succNode;
				bool isDefault;
				int duration;
				bool startPosSpecified;
				float startPosRev;
				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;
				IEnumerable<ushort> exitConditions;
				if(ParseCommonSegmentParameters(segmentElement, out segmentId, out precNode, out succNode, out isDefault, out duration, out startPosSpecified, out startPosRev, out startActions, out endActions, out exitConditions)) {
					segment = new TorqueSegment(segmentId, succNode, precNode, startActions, endActions) {
						Default = isDefault,
						Duration = duration
					};
					segment.exitConditionIds.AddRange(exitConditions);
					segment.StartPosSpecified = startPosSpecified;
					segment.StartPositionRev = startPosRev;

					segment.Torque = Convert.ToInt16(segmentElement.Attributes["torque"].Value, CultureInfo.InvariantCulture);

					int torqueRamp;
					try {
						torqueRamp = Convert.ToInt32(segmentElement.Attributes["torqueRamp"].Value, CultureInfo.InvariantCulture);
					} catch {
						torqueRamp = Int32.MaxValue;
					}
					// Checked after the default is applied, so only an explicit non-positive value
					// can fail here: "0" rejects the segment, a missing attribute does not.
					if(torqueRamp <= 0) {
						throw new ArgumentException("Torque ramp not positive");
					}
					segment.TorqueRamp = torqueRamp;

					float velocityLimit;
					try {
						velocityLimit = Convert.ToSingle(segmentElement.Attributes["velocityLimit"].Value, CultureInfo.InvariantCulture);
					} catch {
						velocityLimit = 100;
					}
					if(velocityLimit <= 0) {
						throw new ArgumentException("Velocity limit not positive");
					}
					segment.VelocityLimit = velocityLimit;

					return true;
				}
			} catch { }
			segment = null;
			return false;
		}

		/// <summary>
		/// Same shape as ParseVelocitySegment, with the required velocityRatio in place of
		/// velocity; deceleration and torqueLimit follow the same defaults and clamping.
		/// </summary>
		private bool ParseSyncSegment(XmlElement segmentElement, out SyncSegment segment) {
			try {
				ushort segmentId;
				ushort precNode;
				ushort succNode;
				bool isDefault;
				int duration;
				bool startPosSpecified;
				float startPosRev;
				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;
				IEnumerable<ushort> exitConditions;
				if(ParseCommonSegmentParameters(segmentElement, out segmentId, out precNode, out succNode, out isDefault, out duration, out startPosSpecified, out startPosRev, out startActions, out endActions, out exitConditions)) {
					segment = new SyncSegment(segmentId, succNode, precNode, startActions, endActions) {
						Default = isDefault,
						Duration = duration
					};
					segment.exitConditionIds.AddRange(exitConditions);
					segment.StartPosSpecified = startPosSpecified;
					segment.StartPositionRev = startPosRev;

					segment.VelocityRatio = Convert.ToSingle(segmentElement.Attributes["velocityRatio"].Value, CultureInfo.InvariantCulture);
					segment.Acceleration = Convert.ToSingle(segmentElement.Attributes["acceleration"].Value, CultureInfo.InvariantCulture);
					try {
						segment.Deceleration = Convert.ToSingle(segmentElement.Attributes["deceleration"].Value, CultureInfo.InvariantCulture);
					} catch {
						segment.Deceleration = segment.Acceleration;
					}

					try {
						Int16 torqueLimit = Convert.ToInt16(segmentElement.Attributes["torqueLimit"].Value, CultureInfo.InvariantCulture);
						segment.TorqueLimit = Math.Max((Int16)0, torqueLimit);
					} catch {
						segment.TorqueLimit = Int16.MaxValue;
					}
					return true;
				}
			} catch { }
			segment = null;
			return false;
		}

		/// <summary>
		/// A pwmOffSeg element carries only the common event segment attributes.
		/// </summary>
		private bool ParsePwmOffSegment(XmlElement segmentElement, out PwmOffSegment segment) {
			try {
				ushort segmentId;
				ushort precNode;
				ushort succNode;
				bool isDefault;
				int duration;
				bool startPosSpecified;
				float startPosRev;
				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;
				IEnumerable<ushort> exitConditions;
				if(ParseCommonSegmentParameters(segmentElement, out segmentId, out precNode, out succNode, out isDefault, out duration, out startPosSpecified, out startPosRev, out startActions, out endActions, out exitConditions)) {
					segment = new PwmOffSegment(segmentId, succNode, precNode, startActions, endActions) {
						Default = isDefault,
						Duration = duration
					};
					segment.exitConditionIds.AddRange(exitConditions);
					segment.StartPosSpecified = startPosSpecified;
					segment.StartPositionRev = startPosRev;

					return true;
				}
			} catch { }
			segment = null;
			return false;
		}

		/// <summary>
		/// velocityLow, acceleration, timeout and guideValue are required; velocityHigh,
		/// doCompensation and deceleration are optional. timeout must fit an unsigned 32-bit
		/// integer, so a negative value rejects the segment.
		/// </summary>
		private bool ParseFrictionSegment(XmlElement segmentElement, out FrictionSegment segment) {
			try {
				ushort segmentId;
				ushort precNode;
				ushort succNode;
				bool isDefault;
				int duration;
				bool startPosSpecified;
				float startPosRev;
				IEnumerable<ushort> startActions;
				IEnumerable<ushort> endActions;
				IEnumerable<ushort> exitConditions;
				if(ParseCommonSegmentParameters(segmentElement, out segmentId, out precNode, out succNode, out isDefault, out duration, out startPosSpecified, out startPosRev, out startActions, out endActions, out exitConditions)) {
					segment = new FrictionSegment(segmentId, succNode, precNode, startActions, endActions) {
						Default = isDefault,
						Duration = duration
					};
					segment.exitConditionIds.AddRange(exitConditions);
					segment.StartPosSpecified = startPosSpecified;
					segment.StartPositionRev = startPosRev;

					segment.VelocityLow = Convert.ToSingle(segmentElement.Attributes["velocityLow"].Value, CultureInfo.InvariantCulture);
					try {
						segment.VelocityHigh = Convert.ToSingle(segmentElement.Attributes["velocityHigh"].Value, CultureInfo.InvariantCulture);
						// The specified flag lets SerializeFrictionSegment leave velocityHigh out
						// again when it was absent from the file.
						segment.VelocityHighSpecified = true;
					} catch {
						segment.VelocityHigh = 0.0f;
						segment.VelocityHighSpecified = false;
					}
					try {
						// Convert.ToBoolean accepts True or False in any letter case; anything
						// else, or a missing attribute, falls back to false.
						segment.DoCompensation = Convert.ToBoolean(segmentElement.Attributes["doCompensation"].Value, CultureInfo.InvariantCulture);
					} catch {
						segment.DoCompensation = false;

					}
					segment.Acceleration = Convert.ToSingle(segmentElement.Attributes["acceleration"].Value, CultureInfo.InvariantCulture);
					try {
						segment.Deceleration = Convert.ToSingle(segmentElement.Attributes["deceleration"].Value, CultureInfo.InvariantCulture);
					} catch {
						segment.Deceleration = segment.Acceleration;
					}
					segment.Timeout = Convert.ToUInt32(segmentElement.Attributes["timeout"].Value, CultureInfo.InvariantCulture);
					segment.GuideValue = Convert.ToSingle(segmentElement.Attributes["guideValue"].Value, CultureInfo.InvariantCulture);
					return true;
				}
			} catch { }
			segment = null;
			return false;
		}

		#endregion Segment parsing

		#region Action parsing

		/// <summary>
		/// Reads actionID, then tries each action kind in a fixed order and returns the first that
		/// parses, each kind being recognised by its own child element. An element without a valid
		/// actionID, or with no recognised child, returns false without recording anything in
		/// parsingErrors. Because the order decides, an element carrying children of two kinds
		/// loads as the one tried first.
		/// </summary>
		private bool ParseAdvancedCamAction(XmlElement actionElement, out AdvancedCamAction action) {

			if(actionElement == null) {
				action = null;
				return false;
			}

			// This initial value is either overwritten by the parsed ID or the method returns, so
			// it never reaches an action.
			ushort actionId = UInt16.MaxValue;
			try {
				actionId = Convert.ToUInt16(actionElement.Attributes["actionID"].Value);
			} catch(Exception e) {
				action = null;
				return false;
			}

			ActionChangeCtrlParamSet actionChangeControlParameters;
			if(TryParseChangeControlParameters(actionElement, actionId, out actionChangeControlParameters)) {
				action = actionChangeControlParameters;
				return true;
			}

			ActionDigitalInCounter actionDigitalInCounter;
			if(TryParseActionDigitalInCounter(actionElement, actionId, out actionDigitalInCounter)) {
				action = actionDigitalInCounter;
				return true;
			}

			ActionLogValue actionLogValue;
			if(TryParseActionLogValue(actionElement, actionId, out actionLogValue)) {
				action = actionLogValue;
				return true;
			}

			ActionRoundingCompensation actionClearRoundingError;
			if(TryParseClearRoundingError(actionElement, actionId, out actionClearRoundingError)) {
				action = actionClearRoundingError;
				return true;
			}

			ActionSelectCtrlParamSet actionSelectControlParameterSet;
			if(TryParseSelectControlParameterSet(actionElement, actionId, out actionSelectControlParameterSet)) {
				action = actionSelectControlParameterSet;
				return true;
			}

			ActionSetDigitalOut actionSetResetDigitalOutput;
			if(TryParseSetResetDigitalOutput(actionElement, actionId, out actionSetResetDigitalOutput)) {
				action = actionSetResetDigitalOutput;
				return true;
			}

			ActionSetFollowSegment actionSetFollowSegment;
			if(TryParseActionSetFollowSegment(actionElement, actionId, out actionSetFollowSegment)) {
				action = actionSetFollowSegment;
				return true;
			}

			action = null;
			return false;
		}

		/// <summary>
		/// Needs a compensateRounding child with partition, revolutions and offsetRev; when the
		/// child is missing the indexer returns null and the first attribute access throws, which
		/// rejects this kind.
		/// </summary>
		private bool TryParseClearRoundingError(XmlElement actionElement, ushort actionId, out ActionRoundingCompensation actionClearRoundingError) {
			try {
				int partition = Convert.ToInt32(actionElement["compensateRounding"].Attributes["partition"].Value);
				int revolutions = Convert.ToInt32(actionElement["compensateRounding"].Attributes["revolutions"].Value);
				float offsetRev = Convert.ToSingle(actionElement["compensateRounding"].Attributes["offsetRev"].Value, CultureInfo.InvariantCulture);
				actionClearRoundingError = new ActionRoundingCompensation(actionId);
				((ActionRoundingCompensation.Parameters)actionClearRoundingError.ActionParameters).Partition = partition;
				((ActionRoundingCompensation.Parameters)actionClearRoundingError.ActionParameters).Revolutions = revolutions;
				((ActionRoundingCompensation.Parameters)actionClearRoundingError.ActionParameters).OffsetRev = offsetRev;
				return true;
			} catch {
				actionClearRoundingError = null;
				return false;
			}
		}

		/// <summary>
		/// Needs a setDigOut child whose value attribute names a SetDigitalOutValue member;
		/// Enum.Parse is called without the ignore-case flag, so the letter case must match the
		/// member name.
		/// </summary>
		private bool TryParseSetResetDigitalOutput(XmlElement actionElement, ushort actionId, out ActionSetDigitalOut actionSetResetDigitalOutput) {
			try {
				ActionSetDigitalOut.Parameters.SetDigitalOutValue rs = (ActionSetDigitalOut.Parameters.SetDigitalOutValue)Enum.Parse(typeof(ActionSetDigitalOut.Parameters.SetDigitalOutValue), actionElement["setDigOut"].Attributes["value"].Value);
				actionSetResetDigitalOutput = new ActionSetDigitalOut(actionId, rs);
				return true;
			} catch {
				actionSetResetDigitalOutput = null;
				return false;
			}
		}

		/// <summary>
		/// Reads the set attribute of a selControlParam child as the control set index; no range is
		/// checked here.
		/// </summary>
		private bool TryParseSelectControlParameterSet(XmlElement actionElement, ushort actionId, out ActionSelectCtrlParamSet actionSetControlParameters) {
			try {
				int controlSetIndex = Convert.ToInt32(actionElement["selControlParam"].Attributes["set"].Value);
				actionSetControlParameters = new ActionSelectCtrlParamSet(actionId, controlSetIndex);
				return true;
			} catch {
				actionSetControlParameters = null;
				return false;
			}
		}

		/// <summary>
		/// Looks for controlParam1 first and controlParam2 only when the first is absent, so an
		/// element with both loads set 1. The index becomes 1 or 2 from the element found, and -1
		/// marks failure when neither is present or its gains cannot be read.
		/// </summary>
		private bool TryParseChangeControlParameters(XmlElement actionElement, ushort actionId, out ActionChangeCtrlParamSet action) {
			int controlSetIndex = -1;
			ControlParameters controlParameterValues = null;
			XmlElement controlSetParameters = null;
			try {
				controlSetParameters = actionElement["controlParam1"];
				controlSetIndex = 1;
				if(controlSetParameters == null) {
					controlSetParameters = actionElement["controlParam2"];
					controlSetIndex = 2;
					if(controlSetParameters == null) {
						controlSetIndex = -1;
					}
				}
			} catch {
				try {
					controlSetParameters = actionElement["controlParam2"];
					controlSetIndex = 2;
				} catch {
					controlSetIndex = -1;
				}
			}

			if(controlSetIndex >= 1) {
				if(!ParseControlParameters(controlSetParameters, out controlParameterValues)) {
					controlSetIndex = -1;
				}
			}

			if(controlSetIndex < 0) {
				action = null;
				return false;
			} else {
				action = new ActionChangeCtrlParamSet(actionId, controlSetIndex, controlParameterValues);
				return true;
			}
		}

		/// <summary>
		/// Tries resetCounter, startCounter and stopCounter children in that order; each needs an
		/// input that fits a byte, and startCounter also needs an edge naming a
		/// DigitalInCounterStartEdge member. A failing attempt moves on to the next child name.
		/// </summary>
		private bool TryParseActionDigitalInCounter(XmlElement actionElement, ushort actionId, out ActionDigitalInCounter action) {
			try {
				byte input = Convert.ToByte(actionElement["resetCounter"].Attributes["input"].Value);
				action = new ActionDigitalInCounter(actionId);
				((ActionDigitalInCounter.Parameters)action.ActionParameters).Input = input;
				((ActionDigitalInCounter.Parameters)action.ActionParameters).Type = ActionDigitalInCounter.DigitalInCounterActionType.reset;
				return true;
			} catch { }
			try {
				byte input = Convert.ToByte(actionElement["startCounter"].Attributes["input"].Value);
				ActionDigitalInCounter.DigitalInCounterStartEdge edge = (ActionDigitalInCounter.DigitalInCounterStartEdge)Enum.Parse(typeof(ActionDigitalInCounter.DigitalInCounterStartEdge), actionElement["startCounter"].Attributes["edge"].Value);
				action = new ActionDigitalInCounter(actionId);
				((ActionDigitalInCounter.Parameters)action.ActionParameters).Input = input;
				((ActionDigitalInCounter.Parameters)action.ActionParameters).Type = ActionDigitalInCounter.DigitalInCounterActionType.start;
				((ActionDigitalInCounter.Parameters)action.ActionParameters).Edge = edge;
				return true;
			} catch { }
			try {
				byte input = Convert.ToByte(actionElement["stopCounter"].Attributes["input"].Value);
				action = new ActionDigitalInCounter(actionId);
				((ActionDigitalInCounter.Parameters)action.ActionParameters).Input = input;
				((ActionDigitalInCounter.Parameters)action.ActionParameters).Type = ActionDigitalInCounter.DigitalInCounterActionType.stop;
				return true;
			} catch { }

			action = null;
			return false;
		}

		/// <summary>
		/// index and subindex are parsed as hexadecimal; Convert with base 16 also accepts the 0x
		/// prefix the serializer writes, so "0x1234" gives 4660. memory is read as a decimal byte.
		/// </summary>
		private bool TryParseActionLogValue(XmlElement actionElement, ushort actionId, out ActionLogValue action) {
			try {
				UInt16 index = Convert.ToUInt16(actionElement["logValue"].Attributes["index"].Value, 16);
				byte subindex = Convert.ToByte(actionElement["logValue"].Attributes["subindex"].Value, 16);
				byte memory = Convert.ToByte(actionElement["logValue"].Attributes["memory"].Value);

				action = new ActionLogValue(actionId);
				((ActionLogValue.Parameters)action.ActionParameters).Index = index;
				((ActionLogValue.Parameters)action.ActionParameters).Subindex = subindex;
				((ActionLogValue.Parameters)action.ActionParameters).Memory = memory;
				return true;
			} catch {
				action = null;
				return false;
			}
		}

		/// <summary>
		/// Reads nodeID and segID from a setFollowSegment child; neither ID is checked against the
		/// nodes or segments of this profile.
		/// </summary>
		private bool TryParseActionSetFollowSegment(XmlElement actionElement, ushort actionId, out ActionSetFollowSegment action) {
			try {
				UInt16 nodeId = Convert.ToUInt16(actionElement["setFollowSegment"].Attributes[NODE_ID_STRING].Value);
				UInt16 segmentId = Convert.ToUInt16(actionElement["setFollowSegment"].Attributes[SEG_ID_STRING].Value);
				action = new ActionSetFollowSegment(actionId);
				((ActionSetFollowSegment.Parameters)action.ActionParameters).NodeId = nodeId;
				((ActionSetFollowSegment.Parameters)action.ActionParameters).SegmentId = segmentId;
				return true;
			} catch {
				action = null;
				return false;
			}
		}

		#endregion Action parsing

		#region Exit parsing

		/// <summary>
		/// Same pattern as ParseAdvancedCamAction: exitID is required, then eight exit kinds are
		/// tried in a fixed order, each identified by its own child element, and the first success
		/// wins.
		/// </summary>
		private bool ParseAdvancedCamExit(XmlElement exitElement, out AdvancedCamExitCondition exit) {

			if(exitElement == null) {
				exit = null;
				return false;
			}

			ushort exitId = UInt16.MaxValue;
			try {
				exitId = Convert.ToUInt16(exitElement.Attributes["exitID"].Value);
			} catch(Exception e) {
				exit = null;
				return false;
			}

			ExitCheckAnalogueIn exitCheckAnalogueIn;
			if(TryParseExitCheckAnalogueIn(exitElement, exitId, out exitCheckAnalogueIn)) {
				exit = exitCheckAnalogueIn;
				return true;
			}

			ExitCheckDigitalIn exitCheckDigitalIn;
			if(TryParseExitCheckDigitalIn(exitElement, exitId, out exitCheckDigitalIn)) {
				exit = exitCheckDigitalIn;
				return true;
			}

			ExitCheckDistanceLimit exitCheckDistanceLimit;
			if(TryParseExitCheckDistanceLimit(exitElement, exitId, out exitCheckDistanceLimit)) {
				exit = exitCheckDistanceLimit;
				return true;
			}

			ExitCheckTorqueLimit exitCheckTorqueLimit;
			if(TryParseExitCheckTorqueLimit(exitElement, exitId, out exitCheckTorqueLimit)) {
				exit = exitCheckTorqueLimit;
				return true;
			}

			ExitCheckVelocityLimit exitCheckVelocityLimit;
			if(TryParseExitCheckVelocityLimit(exitElement, exitId, out exitCheckVelocityLimit)) {
				exit = exitCheckVelocityLimit;
				return true;
			}

			ExitCounterLimit exitCounterLimit;
			if(TryParseExitCounterLimit(exitElement, exitId, out exitCounterLimit)) {
				exit = exitCounterLimit;
				return true;
			}

			ExitPatternDetection exitPatternDetection;
			if(TryParseExitPatternDetection(exitElement, exitId, out exitPatternDetection)) {
				exit = exitPatternDetection;
				return true;
			}

			ExitRectangleMarkDetection exitRectangleMarkDetection;
			if(TryParseExitRectangleMarkDetection(exitElement, exitId, out exitRectangleMarkDetection)) {
				exit = exitRectangleMarkDetection;
				return true;
			}

			exit = null;
			return false;
		}

		/// <summary>
		/// A rectMark child needs input, mode, threshold, minLength and maxLength; no relation
		/// between minLength and maxLength is checked here.
		/// </summary>
		private bool TryParseExitRectangleMarkDetection(XmlElement exitElement, ushort exitId, out ExitRectangleMarkDetection exitRectangleMarkDetection) {
			try {
				byte input = Convert.ToByte(exitElement["rectMark"].Attributes["input"].Value);
				ExitRectangleMarkDetection.RectMarkDetModeParam mode = (ExitRectangleMarkDetection.RectMarkDetModeParam)Enum.Parse(typeof(ExitRectangleMarkDetection.RectMarkDetModeParam), exitElement["rectMark"].Attributes["mode"].Value);
				float threshold = Convert.ToSingle(exitElement["rectMark"].Attributes["threshold"].Value, CultureInfo.InvariantCulture);
				UInt16 minLength = Convert.ToUInt16(exitElement["rectMark"].Attributes["minLength"].Value);
				UInt16 maxLength = Convert.ToUInt16(exitElement["rectMark"].Attributes["maxLength"].Value);

				exitRectangleMarkDetection = new ExitRectangleMarkDetection(exitId);
				((ExitRectangleMarkDetection.Parameters)exitRectangleMarkDetection.ExitParameters).Input = input;
				((ExitRectangleMarkDetection.Parameters)exitRectangleMarkDetection.ExitParameters).Mode = mode;
				((ExitRectangleMarkDetection.Parameters)exitRectangleMarkDetection.ExitParameters).Threshold = threshold;
				((ExitRectangleMarkDetection.Parameters)exitRectangleMarkDetection.ExitParameters).MaxLength = maxLength;
				((ExitRectangleMarkDetection.Parameters)exitRectangleMarkDetection.ExitParameters).MinLength = minLength;

				return true;
			} catch {
				exitRectangleMarkDetection = null;
				return false;
			}
		}

		/// <summary>
		/// A pattern child needs input, threshold, subsample and checkLength, all four required.
		/// </summary>
		private bool TryParseExitPatternDetection(XmlElement exitElement, ushort exitId, out ExitPatternDetection exitPatternDetection) {
			try {
				byte input = Convert.ToByte(exitElement["pattern"].Attributes["input"].Value);
				float threshold = Convert.ToSingle(exitElement["pattern"].Attributes["threshold"].Value, CultureInfo.InvariantCulture);
				byte subsample = Convert.ToByte(exitElement["pattern"].Attributes["subsample"].Value);
				UInt16 checkLength = Convert.ToUInt16(exitElement["pattern"].Attributes["checkLength"].Value);

				exitPatternDetection = new ExitPatternDetection(exitId);
				((ExitPatternDetection.Parameters)exitPatternDetection.ExitParameters).Input = input;
				((ExitPatternDetection.Parameters)exitPatternDetection.ExitParameters).Threshold = threshold;
				((ExitPatternDetection.Parameters)exitPatternDetection.ExitParameters).Subsample = subsample;
				((ExitPatternDetection.Parameters)exitPatternDetection.ExitParameters).CheckLength = checkLength;
				return true;
			} catch {
				exitPatternDetection = null;
				return false;
			}
		}

		/// <summary>
		/// A checkCounter child needs an input byte and a threshold read as float.
		/// </summary>
		private bool TryParseExitCounterLimit(XmlElement exitElement, ushort exitId, out ExitCounterLimit exitCounterLimit) {
			try {
				byte input = Convert.ToByte(exitElement["checkCounter"].Attributes["input"].Value);
				float threshold = Convert.ToSingle(exitElement["checkCounter"].Attributes["threshold"].Value, CultureInfo.InvariantCulture);

				exitCounterLimit = new ExitCounterLimit(exitId);
				((ExitCounterLimit.Parameters)exitCounterLimit.ExitParameters).Input = input;
				((ExitCounterLimit.Parameters)exitCounterLimit.ExitParameters).Threshold = threshold;
				return true;
			} catch {
				exitCounterLimit = null;
				return false;
			}
		}

		/// <summary>
		/// A checkVelocity child needs threshold and condition, the latter naming an
		/// enumExitCondition member.
		/// </summary>
		private bool TryParseExitCheckVelocityLimit(XmlElement exitElement, ushort exitId, out ExitCheckVelocityLimit exitCheckVelocityLimit) {
			try {
				float threshold = Convert.ToSingle(exitElement["checkVelocity"].Attributes["threshold"].Value, CultureInfo.InvariantCulture);
				enumExitCondition con = (enumExitCondition)Enum.Parse(typeof(enumExitCondition), exitElement["checkVelocity"].Attributes["condition"].Value);
				exitCheckVelocityLimit = new ExitCheckVelocityLimit(exitId);
				((ExitCheckVelocityLimit.Parameters)exitCheckVelocityLimit.ExitParameters).Threshold = threshold;
				((ExitCheckVelocityLimit.Parameters)exitCheckVelocityLimit.ExitParameters).Condition = con;
				return true;
			} catch {
				exitCheckVelocityLimit = null;
				return false;
			}
		}

		/// <summary>
		/// Same two attributes as the velocity check, read from a checkTorque child.
		/// </summary>
		private bool TryParseExitCheckTorqueLimit(XmlElement exitElement, ushort exitId, out ExitCheckTorqueLimit exitCheckTorqueLimit) {
			try {
				float threshold = Convert.ToSingle(exitElement["checkTorque"].Attributes["threshold"].Value, CultureInfo.InvariantCulture);
				enumExitCondition con = (enumExitCondition)Enum.Parse(typeof(enumExitCondition), exitElement["checkTorque"].Attributes["condition"].Value);
				exitCheckTorqueLimit = new ExitCheckTorqueLimit(exitId);
				((ExitCheckTorqueLimit.Parameters)exitCheckTorqueLimit.ExitParameters).Threshold = threshold;
				((ExitCheckTorqueLimit.Parameters)exitCheckTorqueLimit.ExitParameters).Condition = con;
				return true;
			} catch {
				exitCheckTorqueLimit = null;
				return false;
			}
		}

		/// <summary>
		/// A checkDistance child carries only a threshold.
		/// </summary>
		private bool TryParseExitCheckDistanceLimit(XmlElement exitElement, ushort exitId, out ExitCheckDistanceLimit exitCheckDistanceLimit) {
			try {
				float threshold = Convert.ToSingle(exitElement["checkDistance"].Attributes["threshold"].Value, CultureInfo.InvariantCulture);
				exitCheckDistanceLimit = new ExitCheckDistanceLimit(exitId);
				((ExitCheckDistanceLimit.Parameters)exitCheckDistanceLimit.ExitParameters).Threshold = threshold;
				return true;
			} catch {
				exitCheckDistanceLimit = null;
				return false;
			}
		}

		/// <summary>
		/// A checkDigInput child needs input and value, the latter naming a DigitalInExitEventType
		/// member.
		/// </summary>
		private bool TryParseExitCheckDigitalIn(XmlElement exitElement, ushort exitId, out ExitCheckDigitalIn exitCheckDigitalIn) {
			try {
				byte input = Convert.ToByte(exitElement["checkDigInput"].Attributes["input"].Value);
				ExitCheckDigitalIn.DigitalInExitEventType value = (ExitCheckDigitalIn.DigitalInExitEventType)Enum.Parse(typeof(ExitCheckDigitalIn.DigitalInExitEventType), exitElement["checkDigInput"].Attributes["value"].Value);

				exitCheckDigitalIn = new ExitCheckDigitalIn(exitId);
				((ExitCheckDigitalIn.Parameters)exitCheckDigitalIn.ExitParameters).Input = input;
				((ExitCheckDigitalIn.Parameters)exitCheckDigitalIn.ExitParameters).Value = value;
				return true;
			} catch {
				exitCheckDigitalIn = null;
				return false;
			}
		}

		/// <summary>
		/// A checkAnaInput child needs input, threshold and condition.
		/// </summary>
		private bool TryParseExitCheckAnalogueIn(XmlElement exitElement, ushort exitId, out ExitCheckAnalogueIn exitCheckAnalogueIn) {
			try {
				byte input = Convert.ToByte(exitElement["checkAnaInput"].Attributes["input"].Value);
				float threshold = Convert.ToSingle(exitElement["checkAnaInput"].Attributes["threshold"].Value, CultureInfo.InvariantCulture);
				enumExitCondition condition = (enumExitCondition)Enum.Parse(typeof(enumExitCondition), exitElement["checkAnaInput"].Attributes["condition"].Value);

				exitCheckAnalogueIn = new ExitCheckAnalogueIn(exitId);
				((ExitCheckAnalogueIn.Parameters)exitCheckAnalogueIn.ExitParameters).Input = input;
				((ExitCheckAnalogueIn.Parameters)exitCheckAnalogueIn.ExitParameters).Threshold = threshold;
				((ExitCheckAnalogueIn.Parameters)exitCheckAnalogueIn.ExitParameters).Condition = condition;
				return true;
			} catch {
				exitCheckAnalogueIn = null;
				return false;
			}
		}

		#endregion Exit parsing

		#region Controlset parsing

		/// <summary>
		/// Reads up to eight gains from a control parameter element; each one that is missing or
		/// unparsable stays at -1.0, so a bare element still yields a ControlParameters object.
		/// Only a null element fails. The speedFFW attribute fills PositionFeedForward.
		/// </summary>
		private bool ParseControlParameters(XmlElement controlElementsElement, out ControlParameters parameters) {
			if(controlElementsElement == null) {
				parameters = null;
				return false;
			}
			try {

				float speedP = -1.0f;
				float speedI = -1.0f;
				float speedD = -1.0f;
				float inertia = -1.0f;
				float positionP = -1.0f;
				float positionI = -1.0f;
				float positionD = -1.0f;
				float positionFeedForward = -1.0f;

				try { speedP = float.Parse(controlElementsElement.Attributes["speedP"].Value, CultureInfo.InvariantCulture); } catch { }
				try { speedI = float.Parse(controlElementsElement.Attributes["speedI"].Value, CultureInfo.InvariantCulture); } catch { }
				try { speedD = float.Parse(controlElementsElement.Attributes["speedD"].Value, CultureInfo.InvariantCulture); } catch { }
				try { inertia = float.Parse(controlElementsElement.Attributes["inertia"].Value, CultureInfo.InvariantCulture); } catch { }
				try { positionP = float.Parse(controlElementsElement.Attributes["positionP"].Value, CultureInfo.InvariantCulture); } catch { }
				try { positionI = float.Parse(controlElementsElement.Attributes["positionI"].Value, CultureInfo.InvariantCulture); } catch { }
				try { positionD = float.Parse(controlElementsElement.Attributes["positionD"].Value, CultureInfo.InvariantCulture); } catch { }
				try { positionFeedForward = float.Parse(controlElementsElement.Attributes["speedFFW"].Value, CultureInfo.InvariantCulture); } catch { }

				parameters = new ControlParameters() {
					SpeedP = speedP,
					SpeedD = speedD,
					SpeedI = speedI,
					Inertia = inertia,
					PositionP = positionP,
					PositionI = positionI,
					PositionD = positionD,
					PositionFeedForward = positionFeedForward,
				};
				return true;
			} catch {
				parameters = null;
				return false;
			}
		}

		#endregion Controlset parsing

		#endregion Parsing

		#region Serialize

		/// <summary>
		/// Builds the advanced cam element detached from the document and appends it under the root
		/// element only after nodes, segments, actions and exits all serialized, so a failure
		/// leaves no partial section behind. The root element must already exist, or the final
		/// AppendChild throws and false is returned.
		/// </summary>
		protected override bool SerializeSpecific(XmlDocument xmlDoc) {
			if(xmlDoc == null)
				return false;

			try {
				XmlNode curveElement = xmlDoc[CAM_PROFILE_STRING];
				XmlElement advCamElement = xmlDoc.CreateElement(ADVANCED_CAM_STRING);

				#region Save nodes

				XmlElement nodesElement = xmlDoc.CreateElement("nodes");
				// Only guide nodes are written here; time nodes share m_nodeList but are written
				// inside their container's EventNodes element.
				foreach(Isd510Node node in m_nodeList) {
					XmlElement nodeElem = null;
					if(node is IGuideNode) {
						if(SerializeGuideNode(node as GuideNode, xmlDoc, out nodeElem)) {
							nodesElement.AppendChild(nodeElem);
						} else {
							return false;
						}
					}
				}
				advCamElement.AppendChild(nodesElement);

				#endregion Save nodes

				#region Save segments

				XmlElement segmentsElement = xmlDoc.CreateElement("segments");
				// Only guide segments are written at top level; event segments are written through
				// the container that holds them.
				foreach(Isd510Segment segment in m_segmentList) {
					XmlElement segElem = null;
					if(segment is IGuideSegment) {
						if(SerializeSegment(segment, xmlDoc, out segElem)) {
							segmentsElement.AppendChild(segElem);
						} else {
							return false;
						}
					}
				}
				advCamElement.AppendChild(segmentsElement);

				#endregion Save segments

				#region Save actions

				// An empty set still produces an empty actions element, which the parser reads
				// back as no actions.
				XmlElement actionsElement = xmlDoc.CreateElement("actions");
				foreach(AdvancedCamAction action in m_actionList) {
					XmlElement actionElem = null;
					if(SerializeAction(action, xmlDoc, out actionElem)) {
						actionsElement.AppendChild(actionElem);
					} else {
						return false;
					}
				}
				advCamElement.AppendChild(actionsElement);

				#endregion Save actions

				#region Save exits

				XmlElement exitsElement = xmlDoc.CreateElement("exits");
				// Any exit that fails to serialize aborts the whole save before the section is
				// attached.
				foreach(AdvancedCamExitCondition exit in m_exitConditionList) {
					XmlElement exitElem = null;
					if(SerializeExit(exit, xmlDoc, out exitElem)) {
						exitsElement.AppendChild(exitElem);
					} else {
						return false;
					}
				}
				advCamElement.AppendChild(exitsElement);

				#endregion Save exits

				curveElement.AppendChild(advCamElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Picks the node serializer by runtime type: guide nodes and time nodes are supported,
		/// anything else gives false with a null element.
		/// </summary>
		private bool SerializeNode(Isd510Node node, XmlDocument xmlDoc, out XmlElement nodeElement) {
			nodeElement = null;
			if(node == null) { return false; }
			if(node is GuideNode) { return SerializeGuideNode(node as GuideNode, xmlDoc, out nodeElement); }
			if(node is TimeNode) { return SerializeTimeNode(node as TimeNode, xmlDoc, out nodeElement); }
			nodeElement = null;
			return false;
		}

		/// <summary>
		/// Writes any segment kind in three steps on one element: common start attributes, the
		/// kind-specific part, then the start and end action lists. The element name comes from the
		/// runtime type, first split into guide and event segments; an unsupported type, or any
		/// step returning false, leaves the out element null and returns false. Container segments
		/// call back into this method for their event segments.
		/// </summary>
		private bool SerializeSegment(Isd510Segment segment, XmlDocument xmlDoc, out XmlElement segmentElement) {
			if(segment == null || xmlDoc == null) {
				segmentElement = null;
				return false;
			}

			try {
				bool segmentIsSerialised = false;
				if(segment is Isd510GuideSegment) {
					if(segment is GuidePoly) {
						segmentElement = xmlDoc.CreateElement(GUIDE_POLY_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeGuidePoly(segment as GuidePoly, xmlDoc, segmentElement);
						}
					} else if(segment is MoveDistanceSegment) {
						segmentElement = xmlDoc.CreateElement(MOVE_DIST_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeMoveDistanceSegment(segment as MoveDistanceSegment, xmlDoc, segmentElement);
						}
					} else if(segment is FlyingStopSegment) {
						segmentElement = xmlDoc.CreateElement(FLYING_STOP_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeFlyingStopSegment(segment as FlyingStopSegment, xmlDoc, segmentElement);
						}
					} else if(segment is ReturnSegment) {
						segmentElement = xmlDoc.CreateElement(RETURN_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeReturnSegment(segment as ReturnSegment, xmlDoc, segmentElement);
						}
					} else if(segment is EventSegmentContainer) {
						segmentElement = xmlDoc.CreateElement(EVENT_SEG_CONTAINER_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeContainerSegment(segment as EventSegmentContainer, xmlDoc, segmentElement);
						}
					} else {
						segmentElement = null;
						segmentIsSerialised = false;
					}
				} else if(segment is Isd510EventSegment) {
					if(segment is TimePoly) {
						segmentElement = xmlDoc.CreateElement(TIME_POLY_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeTimePoly(segment as TimePoly, xmlDoc, segmentElement);
						}
					} else if(segment is VelocitySegment) {
						segmentElement = xmlDoc.CreateElement(VELOCITY_SEG_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeVelocitySegment(segment as VelocitySegment, xmlDoc, segmentElement);
						}
					} else if(segment is TorqueSegment) {
						segmentElement = xmlDoc.CreateElement(TORQUE_SEG_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeTorqueSegment(segment as TorqueSegment, xmlDoc, segmentElement);
						}
					} else if(segment is FrictionSegment) {
						segmentElement = xmlDoc.CreateElement(FRICTION_SEG_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeFrictionSegment(segment as FrictionSegment, xmlDoc, segmentElement);
						}
					} else if(segment is PwmOffSegment) {
						segmentElement = xmlDoc.CreateElement(PWM_OFF_SEG_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializePwmOffSegment(segment as PwmOffSegment, xmlDoc, segmentElement);
						}
					} else if(segment is SyncSegment) {
						segmentElement = xmlDoc.CreateElement(SYNC_SEG_STRING);
						segmentIsSerialised = SerializeSegmentCommonStart(segment, xmlDoc, segmentElement);
						if(segmentIsSerialised) {
							segmentIsSerialised = SerializeSyncSegment(segment as SyncSegment, xmlDoc, segmentElement);
						}
					} else {
						segmentElement = null;
						segmentIsSerialised = false;
					}
				} else {
					segmentElement = null;
					segmentIsSerialised = false;
				}

				// The action lists are appended last, after the kind-specific attributes and child
				// elements.
				if(segmentIsSerialised) {
					segmentIsSerialised = SerializeSegmentCommonEnd(segment, xmlDoc, segmentElement);
				}

				if(segmentIsSerialised) {
					return true;
				} else {
					segmentElement = null;
					return false;
				}
			} catch(Exception e) {
				segmentElement = null;
				return false;
			}
		}

		/// <summary>
		/// Creates an action element carrying actionID and lets the type-specific serializer add
		/// one child that describes the action; an unknown type or a failing child leaves the out
		/// element null.
		/// </summary>
		private bool SerializeAction(AdvancedCamAction action, XmlDocument xmlDoc, out XmlElement actionElement) {
			actionElement = null;
			if(action == null) {
				return false;
			}
			try {
				actionElement = xmlDoc.CreateElement(ACTION_STRING);
				actionElement.Attributes.Append(xmlDoc.CreateAttribute("actionID"));
				actionElement.Attributes["actionID"].Value = action.ActionId.ToString(CultureInfo.InvariantCulture);

				bool isSerialized = false;
				if(action is ActionChangeCtrlParamSet) {
					isSerialized = SerializeActionChangeControlParameters(action as ActionChangeCtrlParamSet, xmlDoc, actionElement);
				} else if(action is ActionSelectCtrlParamSet) {
					isSerialized = SerializeActionSelectControlSet(action as ActionSelectCtrlParamSet, xmlDoc, actionElement);
				} else if(action is ActionSetDigitalOut) {
					isSerialized = SerializeActionSetResetDigitalOutput(action as ActionSetDigitalOut, xmlDoc, actionElement);
				} else if(action is ActionRoundingCompensation) {
					isSerialized = SerializeActionClearRoundingError(action as ActionRoundingCompensation, xmlDoc, actionElement);
				} else if(action is ActionLogValue) {
					isSerialized = SerializeActionLogValue(action as ActionLogValue, xmlDoc, actionElement);
				} else if(action is ActionDigitalInCounter) {
					isSerialized = SerializeActionDigitalInCounter(action as ActionDigitalInCounter, xmlDoc, actionElement);
				} else if(action is ActionSetFollowSegment) {
					isSerialized = SerializeActionSetFollowSegment(action as ActionSetFollowSegment, xmlDoc, actionElement);
				} else {
					isSerialized = false;
				}

				if(isSerialized) {
					return true;
				} else {
					actionElement = null;
					return false;
				}
			} catch(Exception e) {
				actionElement = null;
				return false;
			}
		}

		/// <summary>
		/// Writes nodeID and segID under setFollowSegment, the names TryParseActionSetFollowSegment
		/// reads.
		/// </summary>
		private bool SerializeActionSetFollowSegment(ActionSetFollowSegment action, XmlDocument xmlDoc, XmlElement actionElement) {
			try {
				ActionSetFollowSegment.Parameters parameters = action.ActionParameters as ActionSetFollowSegment.Parameters;
				XmlElement logElement = xmlDoc.CreateElement("setFollowSegment");
				logElement.Attributes.Append(xmlDoc.CreateAttribute(NODE_ID_STRING)).Value = parameters.NodeId.ToString();
				logElement.Attributes.Append(xmlDoc.CreateAttribute(SEG_ID_STRING)).Value = parameters.SegmentId.ToString();
				actionElement.AppendChild(logElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Maps the counter action type to the child element name the parser looks for; edge is
		/// written only for start, in lower case. A type outside the three known values returns
		/// false.
		/// </summary>
		private bool SerializeActionDigitalInCounter(ActionDigitalInCounter action, XmlDocument xmlDoc, XmlElement actionElement) {
			try {
				ActionDigitalInCounter.Parameters parameters = action.ActionParameters as ActionDigitalInCounter.Parameters;
				string counterCommand = "";
				switch(parameters.Type) {
				case ActionDigitalInCounter.DigitalInCounterActionType.reset:
					counterCommand = "resetCounter";
					break;
				case ActionDigitalInCounter.DigitalInCounterActionType.start:
					counterCommand = "startCounter";
					break;
				case ActionDigitalInCounter.DigitalInCounterActionType.stop:
					counterCommand = "stopCounter";
					break;
				default:
					return false;
				}
				XmlElement counterElement = xmlDoc.CreateElement(counterCommand);
				counterElement.Attributes.Append(xmlDoc.CreateAttribute("input")).Value = parameters.Input.ToString();
				if(parameters.Type == ActionDigitalInCounter.DigitalInCounterActionType.start) {
					counterElement.Attributes.Append(xmlDoc.CreateAttribute("edge")).Value = parameters.Edge.ToString().ToLower();
				}
				actionElement.AppendChild(counterElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// index is written as 0x plus four hex digits and subindex as 0x plus two, so Index 4660
		/// gives "0x1234" and Subindex 10 gives "0x0A"; the parser reads them back with base 16.
		/// </summary>
		private bool SerializeActionLogValue(ActionLogValue action, XmlDocument xmlDoc, XmlElement actionElement) {
			try {
				ActionLogValue.Parameters parameters = action.ActionParameters as ActionLogValue.Parameters;
				XmlElement logElement = xmlDoc.CreateElement("logValue");
				logElement.Attributes.Append(xmlDoc.CreateAttribute("index")).Value = "0x" + parameters.Index.ToString("X4");
				logElement.Attributes.Append(xmlDoc.CreateAttribute("subindex")).Value = "0x" + parameters.Subindex.ToString("X2");
				logElement.Attributes.Append(xmlDoc.CreateAttribute("memory")).Value = parameters.Memory.ToString();
				actionElement.AppendChild(logElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Writes the three rounding compensation values with the invariant culture under the names
		/// TryParseClearRoundingError reads.
		/// </summary>
		private bool SerializeActionClearRoundingError(ActionRoundingCompensation action, XmlDocument xmlDoc, XmlElement actionElement) {
			try {
				ActionRoundingCompensation.Parameters parameters = action.ActionParameters as ActionRoundingCompensation.Parameters;
				XmlElement clearRoundingErrorElement = xmlDoc.CreateElement("compensateRounding");
				clearRoundingErrorElement.Attributes.Append(xmlDoc.CreateAttribute("partition")).Value = parameters.Partition.ToString(CultureInfo.InvariantCulture);
				clearRoundingErrorElement.Attributes.Append(xmlDoc.CreateAttribute("revolutions")).Value = parameters.Revolutions.ToString(CultureInfo.InvariantCulture);
				clearRoundingErrorElement.Attributes.Append(xmlDoc.CreateAttribute("offsetRev")).Value = parameters.OffsetRev.ToString(CultureInfo.InvariantCulture);
				actionElement.AppendChild(clearRoundingErrorElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// The enum member name is written unchanged, the form TryParseSetResetDigitalOutput passes
		/// to Enum.Parse.
		/// </summary>
		private bool SerializeActionSetResetDigitalOutput(ActionSetDigitalOut action, XmlDocument xmlDoc, XmlElement actionElement) {
			try {
				ActionSetDigitalOut.Parameters parameters = action.ActionParameters as ActionSetDigitalOut.Parameters;
				var mElement = xmlDoc.CreateElement("setDigOut");
				mElement.Attributes.Append(xmlDoc.CreateAttribute("value"));
				mElement.Attributes["value"].Value = parameters.Value.ToString();
				actionElement.AppendChild(mElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Writes the control set index under selControlParam with the invariant culture.
		/// </summary>
		private bool SerializeActionSelectControlSet(ActionSelectCtrlParamSet action, XmlDocument xmlDoc, XmlElement actionElement) {
			try {
				ActionSelectCtrlParamSet.Parameters parameters = action.ActionParameters as ActionSelectCtrlParamSet.Parameters;
				var mElement = xmlDoc.CreateElement("selControlParam");
				mElement.Attributes.Append(xmlDoc.CreateAttribute("set"));
				mElement.Attributes["set"].Value = parameters.ControlSetIndex.ToString(CultureInfo.InvariantCulture);
				actionElement.AppendChild(mElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Only control set 1 or 2 can be written, as controlParam1 or controlParam2; any other
		/// index returns false, which also fails SerializeAction and the whole save. All eight
		/// gains are written, including any still at -1.0.
		/// </summary>
		private bool SerializeActionChangeControlParameters(ActionChangeCtrlParamSet action, XmlDocument xmlDoc, XmlElement actionElement) {
			try {
				ActionChangeCtrlParamSet.Parameters parameters = action.ActionParameters as ActionChangeCtrlParamSet.Parameters;
				XmlElement mElement;
				if(parameters.ControlSetIndex == 1) {
					mElement = xmlDoc.CreateElement("controlParam1");
				} else if(parameters.ControlSetIndex == 2) {
					mElement = xmlDoc.CreateElement("controlParam2");
				} else {
					return false;
				}

				mElement.Attributes.Append(xmlDoc.CreateAttribute("speedP")).Value = parameters.ParameterValues.SpeedP.ToString(CultureInfo.InvariantCulture);
				mElement.Attributes.Append(xmlDoc.CreateAttribute("speedI")).Value = parameters.ParameterValues.SpeedI.ToString(CultureInfo.InvariantCulture);
				mElement.Attributes.Append(xmlDoc.CreateAttribute("speedD")).Value = parameters.ParameterValues.SpeedD.ToString(CultureInfo.InvariantCulture);
				mElement.Attributes.Append(xmlDoc.CreateAttribute("inertia")).Value = parameters.ParameterValues.Inertia.ToString(CultureInfo.InvariantCulture);
				mElement.Attributes.Append(xmlDoc.CreateAttribute("positionP")).Value = parameters.ParameterValues.PositionP.ToString(CultureInfo.InvariantCulture);
				mElement.Attributes.Append(xmlDoc.CreateAttribute("positionI")).Value = parameters.ParameterValues.PositionI.ToString(CultureInfo.InvariantCulture);
				mElement.Attributes.Append(xmlDoc.CreateAttribute("positionD")).Value = parameters.ParameterValues.PositionD.ToString(CultureInfo.InvariantCulture);
				mElement.Attributes.Append(xmlDoc.CreateAttribute("speedFFW")).Value = parameters.ParameterValues.PositionFeedForward.ToString(CultureInfo.InvariantCulture);

				actionElement.AppendChild(mElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Linear search over all nodes by Id. The serializers use it only to decide whether a
		/// segment's preceding node exists in this profile; the node it finds is not used by them.
		/// </summary>
		private bool ContainsNode(ushort nodeId, out Isd510Node node) {
			foreach(Isd510Node currentNode in m_nodeList) {
				if(currentNode.Id == nodeId) {
					node = currentNode;
					return true;
				}
			}
			node = null;
			return false;
		}

		#region Exit serialization

		/// <summary>
		/// Creates an exit element with exitID and adds one child chosen by runtime type; an
		/// unknown type returns false with a null element.
		/// </summary>
		private bool SerializeExit(AdvancedCamExitCondition exit, XmlDocument xmlDoc, out XmlElement exitElement) {
			exitElement = null;
			if(exit == null) {
				return false;
			}

			try {
				exitElement = xmlDoc.CreateElement("exit");
				exitElement.Attributes.Append(xmlDoc.CreateAttribute("exitID"));
				exitElement.Attributes["exitID"].Value = exit.ExitId.ToString(CultureInfo.InvariantCulture);

				bool isAlreadyExit;

				if(exit is ExitCheckAnalogueIn) {
					isAlreadyExit = SerializeExitCheckAnalogueIn(exit as ExitCheckAnalogueIn, xmlDoc, exitElement);
				} else if(exit is ExitCheckDigitalIn) {
					isAlreadyExit = SerializeExitCheckDigitalIn(exit as ExitCheckDigitalIn, xmlDoc, exitElement);
				} else if(exit is ExitCheckDistanceLimit) {
					isAlreadyExit = SerializeExitCheckDistanceLimit(exit as ExitCheckDistanceLimit, xmlDoc, exitElement);
				} else if(exit is ExitCheckTorqueLimit) {
					isAlreadyExit = SerializeExitCheckTorqueLimit(exit as ExitCheckTorqueLimit, xmlDoc, exitElement);
				} else if(exit is ExitCheckVelocityLimit) {
					isAlreadyExit = SerializeExitCheckVelocityLimit(exit as ExitCheckVelocityLimit, xmlDoc, exitElement);
				} else if(exit is ExitCounterLimit) {
					isAlreadyExit = SerializeExitCounterLimit(exit as ExitCounterLimit, xmlDoc, exitElement);
				} else if(exit is ExitPatternDetection) {
					isAlreadyExit = SerializeExitPatternDetection(exit as ExitPatternDetection, xmlDoc, exitElement);
				} else if(exit is ExitRectangleMarkDetection) {
					isAlreadyExit = SerializeExitRectangleMarkDetection(exit as ExitRectangleMarkDetection, xmlDoc, exitElement);
				} else {
					exitElement = null;
					isAlreadyExit = false;
				}

				return isAlreadyExit;
			} catch {
				exitElement = null;
				return false;
			}
		}

		/// <summary>
		/// Writes input, threshold and the lower-cased condition name under checkAnaInput.
		/// </summary>
		private bool SerializeExitCheckAnalogueIn(ExitCheckAnalogueIn exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement checkAnaInput = xmlDoc.CreateElement("checkAnaInput");
			ExitCheckAnalogueIn.Parameters parameters = exit.ExitParameters as ExitCheckAnalogueIn.Parameters;
			checkAnaInput.Attributes.Append(xmlDoc.CreateAttribute("input")).Value = parameters.Input.ToString(CultureInfo.InvariantCulture);
			checkAnaInput.Attributes.Append(xmlDoc.CreateAttribute("threshold")).Value = parameters.Threshold.ToString(CultureInfo.InvariantCulture);
			checkAnaInput.Attributes.Append(xmlDoc.CreateAttribute("condition")).Value = parameters.Condition.ToString().ToLower();
			exitElement.AppendChild(checkAnaInput);
			return true;
		}

		/// <summary>
		/// Writes input and the lower-cased value name under checkDigInput.
		/// </summary>
		private bool SerializeExitCheckDigitalIn(ExitCheckDigitalIn exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement checkDigInput = xmlDoc.CreateElement("checkDigInput");
			ExitCheckDigitalIn.Parameters parameters = exit.ExitParameters as ExitCheckDigitalIn.Parameters;
			checkDigInput.Attributes.Append(xmlDoc.CreateAttribute("input")).Value = parameters.Input.ToString(CultureInfo.InvariantCulture);
			checkDigInput.Attributes.Append(xmlDoc.CreateAttribute("value")).Value = parameters.Value.ToString().ToLower();
			exitElement.AppendChild(checkDigInput);
			return true;
		}

		/// <summary>
		/// Writes only the threshold under checkDistance.
		/// </summary>
		private bool SerializeExitCheckDistanceLimit(ExitCheckDistanceLimit exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement checkDistance = xmlDoc.CreateElement("checkDistance");
			ExitCheckDistanceLimit.Parameters parameters = exit.ExitParameters as ExitCheckDistanceLimit.Parameters;
			checkDistance.Attributes.Append(xmlDoc.CreateAttribute("threshold")).Value = parameters.Threshold.ToString(CultureInfo.InvariantCulture);
			exitElement.AppendChild(checkDistance);
			return true;
		}

		private bool SerializeExitCheckTorqueLimit(ExitCheckTorqueLimit exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement checkTorque = xmlDoc.CreateElement("checkTorque");
			ExitCheckTorqueLimit.Parameters parameters = exit.ExitParameters as ExitCheckTorqueLimit.Parameters;
			checkTorque.Attributes.Append(xmlDoc.CreateAttribute("threshold")).Value = parameters.Threshold.ToString(CultureInfo.InvariantCulture);
			checkTorque.Attributes.Append(xmlDoc.CreateAttribute("condition")).Value = parameters.Condition.ToString().ToLower();
			exitElement.AppendChild(checkTorque);
			return true;
		}

		private bool SerializeExitCheckVelocityLimit(ExitCheckVelocityLimit exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement checkVelocity = xmlDoc.CreateElement("checkVelocity");
			ExitCheckVelocityLimit.Parameters parameters = exit.ExitParameters as ExitCheckVelocityLimit.Parameters;
			checkVelocity.Attributes.Append(xmlDoc.CreateAttribute("threshold")).Value = parameters.Threshold.ToString(CultureInfo.InvariantCulture);
			checkVelocity.Attributes.Append(xmlDoc.CreateAttribute("condition")).Value = parameters.Condition.ToString().ToLower();
			exitElement.AppendChild(checkVelocity);
			return true;
		}

		/// <summary>
		/// Writes input and threshold under checkCounter.
		/// </summary>
		private bool SerializeExitCounterLimit(ExitCounterLimit exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement checkCounter = xmlDoc.CreateElement("checkCounter");
			ExitCounterLimit.Parameters parameters = exit.ExitParameters as ExitCounterLimit.Parameters;
			checkCounter.Attributes.Append(xmlDoc.CreateAttribute("input")).Value = parameters.Input.ToString(CultureInfo.InvariantCulture);
			checkCounter.Attributes.Append(xmlDoc.CreateAttribute("threshold")).Value = parameters.Threshold.ToString(CultureInfo.InvariantCulture);
			exitElement.AppendChild(checkCounter);
			return true;
		}

		private bool SerializeExitPatternDetection(ExitPatternDetection exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement pattern = xmlDoc.CreateElement("pattern");
			ExitPatternDetection.Parameters parameters = exit.ExitParameters as ExitPatternDetection.Parameters;
			pattern.Attributes.Append(xmlDoc.CreateAttribute("input")).Value = parameters.Input.ToString(CultureInfo.InvariantCulture);
			pattern.Attributes.Append(xmlDoc.CreateAttribute("threshold")).Value = parameters.Threshold.ToString(CultureInfo.InvariantCulture);
			pattern.Attributes.Append(xmlDoc.CreateAttribute("subsample")).Value = parameters.Subsample.ToString(CultureInfo.InvariantCulture);
			pattern.Attributes.Append(xmlDoc.CreateAttribute("checkLength")).Value = parameters.CheckLength.ToString(CultureInfo.InvariantCulture);
			exitElement.AppendChild(pattern);
			return true;
		}

		/// <summary>
		/// Writes all five rectangle mark attributes, with the mode name lower-cased.
		/// </summary>
		private bool SerializeExitRectangleMarkDetection(ExitRectangleMarkDetection exit, XmlDocument xmlDoc, XmlElement exitElement) {
			if(exit == null || xmlDoc == null || exitElement == null) {
				return false;
			}
			XmlElement rectMark = xmlDoc.CreateElement("rectMark");
			ExitRectangleMarkDetection.Parameters parameters = exit.ExitParameters as ExitRectangleMarkDetection.Parameters;
			rectMark.Attributes.Append(xmlDoc.CreateAttribute("input")).Value = parameters.Input.ToString(CultureInfo.InvariantCulture);
			rectMark.Attributes.Append(xmlDoc.CreateAttribute("mode")).Value = parameters.Mode.ToString().ToLower();
			rectMark.Attributes.Append(xmlDoc.CreateAttribute("threshold")).Value = parameters.Threshold.ToString(CultureInfo.InvariantCulture);
			rectMark.Attributes.Append(xmlDoc.CreateAttribute("minLength")).Value = parameters.MinLength.ToString(CultureInfo.InvariantCulture);
			rectMark.Attributes.Append(xmlDoc.CreateAttribute("maxLength")).Value = parameters.MaxLength.ToString(CultureInfo.InvariantCulture);
			exitElement.AppendChild(rectMark);
			return true;
		}

		#endregion Exit serialization

		#region Node serialization

		/// <summary>
		/// Writes nodeID, masterPos with G9 and signal as TRUE or FALSE; the action attribute
		/// appears only when the node has action IDs. Any exception gives a null element and false.
		/// </summary>
		private bool SerializeGuideNode(GuideNode node, XmlDocument xmlDoc, out XmlElement nodeElement) {
			string actionsString;
			try {
				nodeElement = xmlDoc.CreateElement(GUIDE_NODE_STRING);
				nodeElement.Attributes.Append(xmlDoc.CreateAttribute(NODE_ID_STRING));
				nodeElement.Attributes[NODE_ID_STRING].Value = node.Id.ToString(CultureInfo.InvariantCulture);

				nodeElement.Attributes.Append(xmlDoc.CreateAttribute(MASTER_POS_STRING));
				nodeElement.Attributes[MASTER_POS_STRING].Value = node.MasterPosRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				nodeElement.Attributes.Append(xmlDoc.CreateAttribute(SIGNAL_STRING));
				// bool formats as True or False and is upper-cased here; ParseGuideNode
				// lower-cases before comparing, so both forms read back.
				nodeElement.Attributes[SIGNAL_STRING].Value = node.Signal.ToString(CultureInfo.InvariantCulture).ToUpper();

				actionsString = JoinActionsString(node.actionIds);
				if(!string.IsNullOrEmpty(actionsString)) {
					nodeElement.Attributes.Append(xmlDoc.CreateAttribute(ACTION_STRING));
					nodeElement.Attributes[ACTION_STRING].Value = actionsString;
				}

				return true;
			} catch(Exception e) {
				nodeElement = null;
				return false;
			}
		}

		/// <summary>
		/// Same as SerializeGuideNode but with no master position; used for the time nodes inside a
		/// container's EventNodes element.
		/// </summary>
		private bool SerializeTimeNode(TimeNode node, XmlDocument xmlDoc, out XmlElement nodeElement) {
			string actionsString;
			try {
				nodeElement = xmlDoc.CreateElement(TIME_NODE_STRING);
				nodeElement.Attributes.Append(xmlDoc.CreateAttribute(NODE_ID_STRING));
				nodeElement.Attributes[NODE_ID_STRING].Value = node.Id.ToString(CultureInfo.InvariantCulture);

				nodeElement.Attributes.Append(xmlDoc.CreateAttribute(SIGNAL_STRING));
				nodeElement.Attributes[SIGNAL_STRING].Value = node.Signal.ToString(CultureInfo.InvariantCulture).ToUpper();

				actionsString = JoinActionsString(node.actionIds);
				if(!string.IsNullOrEmpty(actionsString)) {
					nodeElement.Attributes.Append(xmlDoc.CreateAttribute(ACTION_STRING));
					nodeElement.Attributes[ACTION_STRING].Value = actionsString;
				}

				return true;
			} catch(Exception e) {
				nodeElement = null;
				return false;
			}
		}

		#endregion Node serialization

		#region Segment serialization

		/// <summary>
		/// Writes exitCond only when the segment lists at least one exit ID, joined with spaces by
		/// JoinActionsString; an absent attribute parses back as an empty list.
		/// </summary>
		private bool SerializeExitConditions(Isd510EventSegment eventSegment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(eventSegment.exitConditionIds.Count > 0) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(EXIT_COND_STRING));
					segmentElement.Attributes[EXIT_COND_STRING].Value = JoinActionsString(eventSegment.exitConditionIds);
				}
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Writes the lower-case type, then the boundary layout or the coefficient layout depending
		/// on Representation. The attributes match what ParseTimePoly probes for, distance in the
		/// first layout and a1 in the second, so the layout survives a round trip. Any other
		/// representation returns false.
		/// </summary>
		private bool SerializeTimePoly(TimePoly timePoly, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("type"));
				segmentElement.Attributes["type"].Value = timePoly.Type.ToString().ToLower();
				switch(timePoly.Representation) {
				case Isd510Segment.SegmentRepresentation.StartEndPoint:

					// The start position is written for quintic polynomials, which the parser
					// requires, or when it was specified; it is written as 0 when the preceding
					// node is not in this profile.
					if((timePoly.Type == PolyType.Quintic) || (timePoly.StartPosSpecified)) {
						segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_POS_STRING));
						Isd510Node prevNode;
						if(ContainsNode(timePoly.PrecedingNodeId, out prevNode)) {
							segmentElement.Attributes[START_POS_STRING].Value = timePoly.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
						} else {
							segmentElement.Attributes[START_POS_STRING].Value = "0";
						}
					}

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(DURATION_STRING));
					segmentElement.Attributes[DURATION_STRING].Value = timePoly.Duration.ToString(CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(DISTANCE_STRING));
					segmentElement.Attributes[DISTANCE_STRING].Value = timePoly.DeltaAngle.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_VEL_STRING));
					segmentElement.Attributes[START_VEL_STRING].Value = timePoly.StartVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(END_VEL_STRING));
					segmentElement.Attributes[END_VEL_STRING].Value = timePoly.EndVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_ACC_STRING));
					segmentElement.Attributes[START_ACC_STRING].Value = timePoly.StartAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(END_ACC_STRING));
					segmentElement.Attributes[END_ACC_STRING].Value = timePoly.EndAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					// Exit conditions are written in both layout paths.
					return SerializeExitConditions(timePoly, xmlDoc, segmentElement);

				case Isd510Segment.SegmentRepresentation.Coefficient:

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(DURATION_STRING));
					segmentElement.Attributes[DURATION_STRING].Value = timePoly.Duration.ToString(CultureInfo.InvariantCulture);

					// Same start position rule, written as a0 in this layout.
					if((timePoly.Type == PolyType.Quintic) || (timePoly.StartPosSpecified)) {
						segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a0"));
						Isd510Node prevNode;
						if(ContainsNode(timePoly.PrecedingNodeId, out prevNode)) {
							segmentElement.Attributes["a0"].Value = timePoly.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
						} else {
							segmentElement.Attributes["a0"].Value = "0";
						}
					}

					// Coefficients[0] holds a1 because a0 is the start position, so indices 0 to 4
					// map to a1 to a5.
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a1"));
					segmentElement.Attributes["a1"].Value = timePoly.Coefficients[0].ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a2"));
					segmentElement.Attributes["a2"].Value = timePoly.Coefficients[1].ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a3"));
					segmentElement.Attributes["a3"].Value = timePoly.Coefficients[2].ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a4"));
					segmentElement.Attributes["a4"].Value = timePoly.Coefficients[3].ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a5"));
					segmentElement.Attributes["a5"].Value = timePoly.Coefficients[4].ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					return SerializeExitConditions(timePoly, xmlDoc, segmentElement);
				default:
					return false;
				}
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Writes startingEventNode and then the EventNodes and EventSegments children in the order
		/// ParseContainerSegment reads them. Event segments go through SerializeSegment, so each
		/// gets its own common attributes and action lists; the first failure aborts the container.
		/// </summary>
		private bool SerializeContainerSegment(EventSegmentContainer containerSegment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(STARTING_EVENT_NODE_STRING));
				segmentElement.Attributes[STARTING_EVENT_NODE_STRING].Value = containerSegment.StartingNode.ToString(CultureInfo.InvariantCulture);

				XmlElement eventNodesElement = xmlDoc.CreateElement(EVENT_NODES_STRING);
				foreach(TimeNode node in containerSegment.timeNodes) {
					XmlElement nodeElement;
					if(SerializeTimeNode(node, xmlDoc, out nodeElement)) {
						eventNodesElement.AppendChild(nodeElement);
					} else {
						return false;
					}
				}
				segmentElement.AppendChild(eventNodesElement);

				XmlElement eventSegmentsElement = xmlDoc.CreateElement(EVENT_SEGMENTS_STRING);
				foreach(Isd510EventSegment eventSegment in containerSegment.timeSegments) {
					XmlElement eventSegmentElement;
					if(SerializeSegment(eventSegment, xmlDoc, out eventSegmentElement)) {
						eventSegmentsElement.AppendChild(eventSegmentElement);
					} else {
						return false;
					}
				}
				segmentElement.AppendChild(eventSegmentsElement);
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// startPos is written only when specified; partition, revolutions and offsetRev are always
		/// written, so a reload reads these values rather than the parser's defaults.
		/// </summary>
		private bool SerializeReturnSegment(ReturnSegment returnSegment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(returnSegment.StartPosSpecified) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_POS_STRING));
					segmentElement.Attributes[START_POS_STRING].Value = returnSegment.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("partition"));
				segmentElement.Attributes["partition"].Value = returnSegment.Partition.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("revolutions"));
				segmentElement.Attributes["revolutions"].Value = returnSegment.Revolutions.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("offsetRev"));
				segmentElement.Attributes["offsetRev"].Value = returnSegment.OffsetRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Writes one of the two layouts ParseFlyingStopSegment accepts. The start/end-point layout
		/// includes startVel, which the parser uses to pick that layout, together with brakeDist;
		/// the coefficient layout leaves startVel out and writes a1 to a3. maxConstDist and
		/// brakeLength, required by the parser, appear in both.
		/// </summary>
		private bool SerializeFlyingStopSegment(FlyingStopSegment flyingStopSegment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				switch(flyingStopSegment.Representation) {
				case Isd510Segment.SegmentRepresentation.StartEndPoint:
					if(flyingStopSegment.StartPosSpecified) {
						segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_POS_STRING));
						segmentElement.Attributes[START_POS_STRING].Value = flyingStopSegment.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
					}

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_VEL_STRING));
					segmentElement.Attributes[START_VEL_STRING].Value = flyingStopSegment.StartVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("maxConstDist"));
					segmentElement.Attributes["maxConstDist"].Value = flyingStopSegment.MaxConstDistanceRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("brakeDist"));
					segmentElement.Attributes["brakeDist"].Value = flyingStopSegment.BrakeDist.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("brakeLength"));
					segmentElement.Attributes["brakeLength"].Value = flyingStopSegment.BrakeLength.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
					return true;

				case Isd510Segment.SegmentRepresentation.Coefficient:
					if(flyingStopSegment.StartPosSpecified) {
						segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a0"));
						segmentElement.Attributes["a0"].Value = flyingStopSegment.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
					}

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("maxConstDist"));
					segmentElement.Attributes["maxConstDist"].Value = flyingStopSegment.MaxConstDistanceRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("brakeLength"));
					segmentElement.Attributes["brakeLength"].Value = flyingStopSegment.BrakeLength.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a1"));
					// Coefficients[0] to [2] map to a1 to a3; the last two array slots, zero after
					// parsing, are not written.
					segmentElement.Attributes["a1"].Value = flyingStopSegment.Coefficients[0].ToString(CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a2"));
					segmentElement.Attributes["a2"].Value = flyingStopSegment.Coefficients[1].ToString(CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a3"));
					segmentElement.Attributes["a3"].Value = flyingStopSegment.Coefficients[2].ToString(CultureInfo.InvariantCulture);
					return true;

				default:
					return false;
				}
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Writes the optional start position and the four kinematic values; no distance is
		/// written, matching what ParseMoveDistanceSegment reads.
		/// </summary>
		private bool SerializeMoveDistanceSegment(MoveDistanceSegment angleSegment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(angleSegment.StartPosSpecified) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_POS_STRING));
					segmentElement.Attributes[START_POS_STRING].Value = angleSegment.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
				}
				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_VEL_STRING));
				segmentElement.Attributes[START_VEL_STRING].Value = angleSegment.StartVelocity.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(END_VEL_STRING));
				segmentElement.Attributes[END_VEL_STRING].Value = angleSegment.EndVelocity.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_ACC_STRING));
				segmentElement.Attributes[START_ACC_STRING].Value = angleSegment.StartAcceleration.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(END_ACC_STRING));
				segmentElement.Attributes[END_ACC_STRING].Value = angleSegment.EndAcceleration.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Same layout switch and start position rule as SerializeTimePoly, without duration or
		/// exit conditions.
		/// </summary>
		private bool SerializeGuidePoly(GuidePoly segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("type"));
				segmentElement.Attributes["type"].Value = segment.Type.ToString().ToLower();

				switch(segment.Representation) {
				case Isd510Segment.SegmentRepresentation.StartEndPoint:

					if((segment.Type == PolyType.Quintic) || (segment.StartPosSpecified)) {
						segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_POS_STRING));
						Isd510Node prevNode;
						if(ContainsNode(segment.PrecedingNodeId, out prevNode)) {
							segmentElement.Attributes[START_POS_STRING].Value = segment.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
						} else {
							segmentElement.Attributes[START_POS_STRING].Value = "0";
						}
					}

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(DISTANCE_STRING));
					segmentElement.Attributes[DISTANCE_STRING].Value = segment.DeltaAngleRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_VEL_STRING));
					segmentElement.Attributes[START_VEL_STRING].Value = segment.StartVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(END_VEL_STRING));
					segmentElement.Attributes[END_VEL_STRING].Value = segment.EndVel.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_ACC_STRING));
					segmentElement.Attributes[START_ACC_STRING].Value = segment.StartAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(END_ACC_STRING));
					segmentElement.Attributes[END_ACC_STRING].Value = segment.EndAcc.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

					return true;
				case Isd510Segment.SegmentRepresentation.Coefficient:

					if((segment.Type == PolyType.Quintic) || (segment.StartPosSpecified)) {
						segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a0"));
						Isd510Node prevNode;
						if(ContainsNode(segment.PrecedingNodeId, out prevNode)) {
							segmentElement.Attributes["a0"].Value = segment.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
						} else {
							segmentElement.Attributes["a0"].Value = "0";
						}
					}

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a1"));
					segmentElement.Attributes["a1"].Value = segment.Coefficients[0].ToString(CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a2"));
					segmentElement.Attributes["a2"].Value = segment.Coefficients[1].ToString(CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a3"));
					segmentElement.Attributes["a3"].Value = segment.Coefficients[2].ToString(CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a4"));
					segmentElement.Attributes["a4"].Value = segment.Coefficients[3].ToString(CultureInfo.InvariantCulture);

					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("a5"));
					segmentElement.Attributes["a5"].Value = segment.Coefficients[4].ToString(CultureInfo.InvariantCulture);

					return true;
				default:
					return false;
				}
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Writes the attributes shared by velocity, torque, friction, PWM-off and sync segments:
		/// duration always, startPos only when specified, and 0 in its place when the preceding
		/// node is not in this profile. Time polynomials write their own start position instead.
		/// </summary>
		private bool SerializeEventSegmentCommon(Isd510EventSegment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(DURATION_STRING));
				segmentElement.Attributes[DURATION_STRING].Value = segment.Duration.ToString(CultureInfo.InvariantCulture);

				if(segment.StartPosSpecified) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute(START_POS_STRING));
					Isd510Node prevNode;
					if(ContainsNode(segment.PrecedingNodeId, out prevNode)) {
						segmentElement.Attributes[START_POS_STRING].Value = segment.StartPositionRev.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
					} else {
						segmentElement.Attributes[START_POS_STRING].Value = "0";
					}
				}

				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Deceleration is omitted when it equals acceleration; the parser then sets it back to the
		/// acceleration value.
		/// </summary>
		private bool SerializeVelocitySegment(VelocitySegment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(!SerializeEventSegmentCommon(segment, xmlDoc, segmentElement)) {
					return false;
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("velocity"));
				segmentElement.Attributes["velocity"].Value = segment.Velocity.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("acceleration"));
				segmentElement.Attributes["acceleration"].Value = segment.Acceleration.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				if(segment.Deceleration != segment.Acceleration) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("deceleration"));
					segmentElement.Attributes["deceleration"].Value = segment.Deceleration.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("torqueLimit"));
				segmentElement.Attributes["torqueLimit"].Value = segment.TorqueLimit.ToString(CultureInfo.InvariantCulture);

				return SerializeExitConditions(segment, xmlDoc, segmentElement);
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// torqueRamp and velocityLimit are always written, so a reload uses these values rather
		/// than the parser's defaults.
		/// </summary>
		private bool SerializeTorqueSegment(TorqueSegment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(!SerializeEventSegmentCommon(segment, xmlDoc, segmentElement)) {
					return false;
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("torque"));
				segmentElement.Attributes["torque"].Value = segment.Torque.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("torqueRamp"));
				segmentElement.Attributes["torqueRamp"].Value = segment.TorqueRamp.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("velocityLimit"));
				segmentElement.Attributes["velocityLimit"].Value = segment.VelocityLimit.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				return SerializeExitConditions(segment, xmlDoc, segmentElement);
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// velocityHigh is written only when specified, mirroring the flag ParseFrictionSegment
		/// sets.
		/// </summary>
		private bool SerializeFrictionSegment(FrictionSegment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(!SerializeEventSegmentCommon(segment, xmlDoc, segmentElement)) {
					return false;
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("velocityLow"));
				segmentElement.Attributes["velocityLow"].Value = segment.VelocityLow.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);

				if(segment.VelocityHighSpecified) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("velocityHigh"));
					segmentElement.Attributes["velocityHigh"].Value = segment.VelocityHigh.ToString(FORMAT_STRING, CultureInfo.InvariantCulture);
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("doCompensation"));
				segmentElement.Attributes["doCompensation"].Value = segment.DoCompensation.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("acceleration"));
				segmentElement.Attributes["acceleration"].Value = segment.Acceleration.ToString(CultureInfo.InvariantCulture);

				if(segment.Deceleration != segment.Acceleration) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("deceleration"));
					segmentElement.Attributes["deceleration"].Value = segment.Deceleration.ToString(CultureInfo.InvariantCulture);
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("timeout"));
				segmentElement.Attributes["timeout"].Value = segment.Timeout.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("guideValue"));
				segmentElement.Attributes["guideValue"].Value = segment.GuideValue.ToString(CultureInfo.InvariantCulture);

				return SerializeExitConditions(segment, xmlDoc, segmentElement);
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// A PWM-off segment carries only the shared event attributes and its exit conditions.
		/// </summary>
		private bool SerializePwmOffSegment(PwmOffSegment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(!SerializeEventSegmentCommon(segment, xmlDoc, segmentElement)) {
					return false;
				}

				return SerializeExitConditions(segment, xmlDoc, segmentElement);
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Same layout as the velocity segment, with velocityRatio in place of velocity and
		/// deceleration omitted when equal to acceleration.
		/// </summary>
		private bool SerializeSyncSegment(SyncSegment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				if(!SerializeEventSegmentCommon(segment, xmlDoc, segmentElement)) {
					return false;
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("velocityRatio"));
				segmentElement.Attributes["velocityRatio"].Value = segment.VelocityRatio.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("acceleration"));
				segmentElement.Attributes["acceleration"].Value = segment.Acceleration.ToString(CultureInfo.InvariantCulture);

				if(segment.Deceleration != segment.Acceleration) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("deceleration"));
					segmentElement.Attributes["deceleration"].Value = segment.Deceleration.ToString(CultureInfo.InvariantCulture);
				}

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute("torqueLimit"));
				segmentElement.Attributes["torqueLimit"].Value = segment.TorqueLimit.ToString(CultureInfo.InvariantCulture);

				return SerializeExitConditions(segment, xmlDoc, segmentElement);
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// Writes segID, precNode, succNode and default for every segment kind; the parsers read
		/// the first three as required. default comes out as TRUE or FALSE, which bool.Parse
		/// accepts because it ignores case.
		/// </summary>
		private bool SerializeSegmentCommonStart(Isd510Segment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(SEG_ID_STRING));
				segmentElement.Attributes[SEG_ID_STRING].Value = segment.Id.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(PREC_NODE_STRING));
				segmentElement.Attributes[PREC_NODE_STRING].Value = segment.PrecedingNodeId.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(SUCC_NODE_STRING));
				segmentElement.Attributes[SUCC_NODE_STRING].Value = segment.SucceedingNodeId.ToString(CultureInfo.InvariantCulture);

				segmentElement.Attributes.Append(xmlDoc.CreateAttribute(DEFAULT_STRING));
				segmentElement.Attributes[DEFAULT_STRING].Value = segment.Default.ToString(CultureInfo.InvariantCulture).ToUpper();
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		/// <summary>
		/// startAction and endAction are written only when non-empty; the parser treats a missing
		/// attribute as an empty list.
		/// </summary>
		private bool SerializeSegmentCommonEnd(Isd510Segment segment, XmlDocument xmlDoc, XmlElement segmentElement) {
			try {
				List<ushort> startActions = segment.startActionIds;
				if(startActions.Count > 0) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("startAction"));
					segmentElement.Attributes["startAction"].Value = JoinActionsString(startActions);
				}

				List<ushort> endActions = segment.endActionIds;
				if(endActions.Count > 0) {
					segmentElement.Attributes.Append(xmlDoc.CreateAttribute("endAction"));
					segmentElement.Attributes["endAction"].Value = JoinActionsString(endActions);
				}
				return true;
			} catch(Exception e) {
				return false;
			}
		}

		#endregion Segment serialization

		#endregion Serialize

		#region Generic methods

		/// <summary>
		/// Join an enumerable of actions to a string containing unsigned integers separated by empty space
		/// </summary>
		/// <param name="actions">Enumerable of unsigned integers to join</param>
		/// <returns>A string containing unsigned short joined separated by blank space</returns>
		private string JoinActionsString(IEnumerable<ushort> actions) {
			// Null or empty input gives an empty string, which callers check to skip the
			// attribute. Otherwise each ID is written with the invariant culture and joined by
			// single spaces: 3, 5 and 7 become "3 5 7". Count() enumerates a non-collection input
			// once before the join enumerates it again.
			if(actions == null || actions.Count() == 0) { return string.Empty; }

			return string.Join(" ", actions.Select((ushort a) => { return a.ToString(CultureInfo.InvariantCulture); }).ToArray());
		}

		#endregion Generic methods
	}
}
