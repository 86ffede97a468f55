/*
 * Defines the common base for the two curve kinds: it holds the kind, subtype, file name, display
 * name and version, plus two sets of virtual node and segment members that all throw
 * NotSupportedException here. A subclass overrides the set that fits how it identifies nodes and
 * segments, by numeric id or by name. A call into the set it leaves alone fails at run time, not
 * at compile time, so callers must know the concrete kind before using these members.
 */
using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    /// <summary>
    /// Base of the drive curves: the SD-410 curve (CurveData, nodes and segments known by name) and
    /// the SD-510 cam profiles (nodes and segments known by id). Each kind overrides the node and
    /// segment members of its own kind; the members of the other kind are not supported.
    /// </summary>
    public abstract class IsdCurve
    {
        public IsdCurveType CurveType { get; private set; }
        public IsdCurveSubType CurveSubType { get; set; }
        public string Filename { get; set; }
        public string Name { get; set; }
        public Version Version { get; set; }

        protected IsdCurve(IsdCurveType curveType)
            : this(curveType, IsdCurveSubType.Standard)
        {
        }

        protected IsdCurve(IsdCurveType curveType, IsdCurveSubType subType)
        {
            // CurveType can only be set here, so a curve's kind is fixed for its lifetime, while
            // CurveSubType stays writable.
            CurveType = curveType;
            CurveSubType = subType;
            // Filename and Name start empty rather than null, and Version stays null until a
            // caller sets it.
            Filename = string.Empty;
            Name = string.Empty;
        }

        #region Nodes and segments known by id (cam profiles)

        public virtual bool AddNode(INode node)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A call with just a node, RemoveNode(node), binds to the one-argument overload in the
        /// by-name region, because C# prefers the candidate that needs no default-filled optional
        /// parameter. Pass a comparer, or null explicitly, to reach this one.
        /// </summary>
        public virtual bool RemoveNode(INode node, IEqualityComparer<INode> comparer = null)
        {
            throw new NotSupportedException();
        }

        public virtual bool AddSegment(ISegment segment)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// As with RemoveNode, RemoveSegment(segment) alone resolves to the by-name overload, so
        /// pass the comparer argument to reach this one.
        /// </summary>
        public virtual bool RemoveSegment(ISegment segment, IEqualityComparer<ISegment> comparer = null)
        {
            throw new NotSupportedException();
        }

        public virtual ushort GetOrCreateNodeId()
        {
            throw new NotSupportedException();
        }

        public virtual void AddExistingNodeId(ushort nodeId)
        {
            throw new NotSupportedException();
        }

        public virtual ushort GetFreeNodeId()
        {
            throw new NotSupportedException();
        }

        public virtual ushort GetOrCreateSegmentId()
        {
            throw new NotSupportedException();
        }

        public virtual void AddExistingSegmentId(ushort segmentId)
        {
            throw new NotSupportedException();
        }

        public virtual ushort GetFreeSegmentId()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Nodes and segments known by name (SD-410 curves)

        public virtual bool AddNode(INode node, string nodeName)
        {
            throw new NotSupportedException();
        }

        public virtual bool RemoveNode(INode node)
        {
            throw new NotSupportedException();
        }

        public virtual bool AddSegment(ISegment segment, string segmentName)
        {
            throw new NotSupportedException();
        }

        public virtual bool RemoveSegment(ISegment segment)
        {
            throw new NotSupportedException();
        }

        public virtual ushort GetOrCreateNodeId(string nodeName)
        {
            throw new NotSupportedException();
        }

        public virtual void AddExistingNodeId(string nodeName, ushort nodeId)
        {
            throw new NotSupportedException();
        }

        public virtual ushort GetOrCreateSegmentId(string segmentName)
        {
            throw new NotSupportedException();
        }

        public virtual void AddExistingSegmentId(string segmentName, ushort segmentId)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
