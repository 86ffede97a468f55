/*
 * Runs a low-level check over an advanced CAM profile, repairing the profile in place and
 * recording each finding through AddEntry. PerformSpecific works through fixed stages: the leading
 * guide nodes, segments whose preceding or succeeding node is missing (including time segments
 * inside containers), duplicated guide and time nodes, duplicated segment IDs, duplicated time
 * node IDs, and missing starting nodes of containers. Each stage builds a message; in strict mode
 * the first stage with findings adds an Error and returns, and otherwise a Warning is added and
 * the next stage runs. The profile is changed before the strict check, so a strict run that fails
 * can already have modified it.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck
{
    internal class Isd510AdvancedCamSanityCheck : SanityCheck
    {
        public Isd510AdvancedCamSanityCheck(CamProfile profile)
            : base(profile)
        {
        }

        protected override void PerformSpecific(bool strict)
        {
            // Perform low level sanity check
            AdvancedCamProfile profile = m_curve as AdvancedCamProfile;

            // Name the profile by its file name, falling back to its Name when no file name is
            // set.
            string profileName = !string.IsNullOrEmpty(profile.Filename) ? profile.Filename : profile.Name;

            this.AddEntry(SanityCheckEntryType.Information, string.Format("Low level sanity check for advanced CAM profile <{0}>.", profileName));

            // Get the leading guide nodes first
            IEnumerable<INode> guideNodes = profile.nodeList.TakeWhile((node) => { return node is GuideNode; });

            // Check size of guide node list
            if (guideNodes.Count() < 2)
            {
                // Fewer than two leading guide nodes ends the check in both modes. guideNodes is a
                // deferred TakeWhile over nodeList, so each later use re-reads the current node
                // list.
                this.AddEntry(SanityCheckEntryType.Error, "The CAM profile has less than two guide nodes. Sanity check failed.");
                return;
            }

            // Check for mandatory guide node [0]
            INode nullNode = guideNodes.ToList<INode>().Find(node => node.Id == 0);
            string message = string.Empty;
            // A missing node with ID 0 fails a strict check and is only a warning otherwise.
            if (nullNode == null)
            {
                message = "Guide node with [ID=0] is not defined.";
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, message + " Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }

            // Remove segments with missing succeeding/preceding nodes
            message = "The following segments failed sanity check and won't be shown by the editor:\n";
            // Each stage records the header length; the message growing past it means at least one
            // finding was appended.
            int beforeCount = message.Length;
            bool found = true;
            SegmentComparer segmentComparer = new SegmentComparer();
            // Walking backwards means RemoveSegment never shifts an index that has not been
            // visited yet.
            for (int i = profile.segmentList.Count - 1; i >= 0; i--)
            {
                Isd510Segment seg = profile.segmentList[i];
                found = guideNodes.Where(node => node.Id == seg.PrecedingNodeId).Count() > 0;
                if (!found || guideNodes.Where(node => node.Id == seg.SucceedingNodeId).Count() == 0)
                {
                    profile.RemoveSegment(seg, segmentComparer);
                    // A missing preceding node is reported first; the succeeding node is named
                    // only when the preceding one exists. If both are missing, "Preceding" is
                    // reported.
                    string direction = !found ? "Preceding" : "Succeeding";
                    ushort nodeId = !found ? seg.PrecedingNodeId : seg.SucceedingNodeId;
                    message += string.Format("{0}  --> {1} node [ID={2}] not found.\n", seg.ToString(), direction, nodeId);
                    // A removed segment is not examined further, so its time segments are not
                    // checked.
                    continue;
                }

                // If we have a container we need to check the time nodes too
                if (seg is IContainerSegment)
                {
                    IContainerSegment container = seg as IContainerSegment;
                    // The time segments are copied to a list and walked backwards, because removal
                    // goes through the container and not through this copy.
                    List<ITimeSegment> timeSegments = container.TimeSegments.ToList();
                    for (int j = timeSegments.Count - 1; j >= 0; j--)
                    {
                        ITimeSegment ts = timeSegments[j];
                        Isd510Segment isdTimeSeg = ts as Isd510Segment;
                        // Time segments are checked against the container's own time nodes, not
                        // against the guide nodes.
                        found = container.TimeNodes.Where(node => node.Id == isdTimeSeg.PrecedingNodeId).Count() > 0;
                        if (!found || container.TimeNodes.Where(node => node.Id == isdTimeSeg.SucceedingNodeId).Count() == 0)
                        {
                            container.RemoveTimeSegment(ts, segmentComparer);
                            string direction = !found ? "Preceding" : "Succeeding";
                            ushort nodeId = !found ? isdTimeSeg.PrecedingNodeId : isdTimeSeg.SucceedingNodeId;
                            message += string.Format("{0}  --> {1} node [ID={2}] not found.\n", isdTimeSeg.ToString(), direction, nodeId);
                        }                        
                    }
                }
            }
            if (message.Length > beforeCount)
            {
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, "Missing preceding/succeeding nodes. Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }

            // Check for duplicate guide node ids
            NodeComparer nodeComparer = new NodeComparer();
            // NodeComparer treats only the same instance as equal. Whatever this Except returns is
            // removed from the profile and listed in the message.
            List<INode> duplicateNodes = guideNodes.Except(guideNodes.Distinct(), nodeComparer).ToList();
            if (duplicateNodes.Count() > 0)
            {
                message = "The following guide nodes failed sanity check and won't be shown by the editor:\n";
                for (int i = duplicateNodes.Count() - 1; i >= 0; i--)
                {
                    profile.RemoveNode(duplicateNodes[i], nodeComparer);
                    message += duplicateNodes[i].ToString() + "  --> Node ID already in use.\n";
                }
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, "Duplicate guide node IDs detected. Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }

            // Check for duplicate time node ids
            message = "The following time nodes failed sanity check and won't be shown by the editor:\n";
            beforeCount = message.Length;
            // The same step runs for the time nodes of each container; a node found here is
            // removed both from its container and from the profile node list.
            foreach (ISegment seg in profile.segmentList)
            {
                if (seg is IContainerSegment)
                {
                    IContainerSegment container = seg as IContainerSegment;
                    duplicateNodes = container.TimeNodes.Except(container.TimeNodes.Distinct(), nodeComparer).ToList<INode>();
                    if (duplicateNodes.Count() > 0)
                    {
                        for (int i = duplicateNodes.Count() - 1; i >= 0; i--)
                        {
                            ITimeNode node = duplicateNodes[i] as ITimeNode;
                            container.RemoveTimeNode(node, nodeComparer);
                            profile.RemoveNode(node, nodeComparer);
                            message += node.ToString() + "  --> Node ID already in use.\n";
                        }
                    }
                }
            }
            if (message.Length > beforeCount)
            {
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, "Duplicate time node IDs detected. Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }

            // Check for duplicate segment ids
            message = "Duplicate segment IDs detected. The following segments have been fixed:\n";
            beforeCount = message.Length;
            // Top-level segments and every container's time segments are gathered so that IDs are
            // compared across both levels.
            List<ISegment> allSegments = new List<ISegment>(profile.segmentList);
            foreach(ISegment seg in profile.segmentList)
            {
                if(seg is IContainerSegment)
                {
                    allSegments.AddRange((seg as IContainerSegment).TimeSegments);
                }
            }
            var duplicateSegments = allSegments.Except(allSegments.Distinct(), new SegmentComparer());
            ushort newSegId = 1;
            if (duplicateSegments.Count() > 0)
            {
                foreach (ISegment seg in duplicateSegments)
                {
                    // Find the lowest free ID starting at newSegId. allSegments holds the same
                    // objects, so IDs assigned earlier in the loop count as taken. For example,
                    // with IDs {1,2,3,5}, the first duplicate gets 4 and the search for the next
                    // starts at 5 and gives 6.
                    while (allSegments.Select(s=>s.Id).Contains(newSegId)) {
                        newSegId++;
                    }
                    message += string.Format("{0}  --> New segment ID = {1}\n", seg.ToString(), newSegId);
                    seg.Id = newSegId++;
                }
            }
            if (message.Length > beforeCount)
            {
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, "Duplicate segment IDs detected. Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }

            // Check for duplicate node ids
            message = "Duplicate node ID detected. The following nodes have been fixed:\n";
            beforeCount = message.Length;
            // distinctIds is deferred, so each Contains re-reads node IDs from nodeList and sees
            // IDs changed earlier in this loop.
            var distinctIds = profile.nodeList.Select(node => node.Id).Distinct();
            var duplicatedNodes = profile.nodeList.Except(profile.nodeList.Distinct(), nodeComparer);
            ushort newId = 1;
            foreach (ISegment seg in profile.segmentList)
            {
                if (seg is IContainerSegment)
                {
                    IContainerSegment container = seg as IContainerSegment;
                    foreach (ITimeNode node in container.TimeNodes)
                    {
                        // Only time nodes inside containers are renumbered here.
                        if (duplicatedNodes.Contains(node, nodeComparer))
                        {
                            while (distinctIds.Contains(newId)) { newId++; }
                            // References are redirected while node.Id still holds the old value:
                            // first the container's starting node, then the time segment
                            // endpoints, and only then the node itself gets newId.
                            if (container.StartingNode == node.Id) { container.StartingNode = newId; }
                            foreach (Isd510Segment s in container.TimeSegments)
                            {
                                if (s.PrecedingNodeId == node.Id) { s.PrecedingNodeId = newId; }
                                if (s.SucceedingNodeId == node.Id) { s.SucceedingNodeId = newId; }
                            }
                            message += string.Format("{0}  --> New node ID = {1}\n", node.ToString(), newId);
                            node.Id = newId++;
                        }
                    }
                }
            }
            if (message.Length > beforeCount)
            {
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, "Duplicate node IDs detected. Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }

            // Check time segments for missing starting/end nodes
            message = "Invalid EventSegmentContainers detected. A new starting node has been generated for the following segments:\n";
            beforeCount = message.Length;
            foreach (ISegment container in profile.segmentList)
            {
                if (container is IContainerSegment)
                {
                    IContainerSegment currentContainer = container as IContainerSegment;
                    // A container whose StartingNode has no matching time node gets a new TimeNode
                    // with that ID and an empty list, added to both the container and the profile.
                    if (currentContainer.TimeNodes.Where(tn => tn.Id == currentContainer.StartingNode).Count() == 0)
                    {
                        TimeNode newNode = new TimeNode(currentContainer.StartingNode, new List<ushort>());
                        currentContainer.AddTimeNode(newNode);
                        profile.AddNode(newNode);
                        message += currentContainer.ToString() + "\n";
                    }
                }
            }
            if (message.Length > beforeCount)
            {
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, "Invalid EventSegmentContainer detected. Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }
            
            // Reached only when no strict stage returned early.
            this.AddEntry(SanityCheckEntryType.SanityCheckSuccessful, "Low level sanity check successful.");
        }

        /// <summary>
        /// Only the same instance counts as equal, and the hash comes from Id; since equal
        /// instances share their Id, equality and hash stay consistent.
        /// </summary>
        private class NodeComparer : EqualityComparer<INode>
        {
            public override bool Equals(INode node1, INode node2)
            {
                return node1 == node2;
            }

            public override int GetHashCode(INode node)
            {
                return node.Id.GetHashCode();
            }
        }

        /// <summary>
        /// Segments follow the same rule: equal only when they are the same instance, hashed by Id.
        /// </summary>
        private class SegmentComparer : EqualityComparer<ISegment>
        {
            public override bool Equals(ISegment segm1, ISegment segm2)
            {
                return segm1 == segm2;
            }

            public override int GetHashCode(ISegment segm)
            {
                return segm.Id.GetHashCode();
            }
        }
    }
}
