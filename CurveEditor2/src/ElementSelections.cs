/*
 * Tracks which curve-editor elements are selected, in selection order and without duplicates,
 * along with the highlighted element and the container segment touched most recently. Add moves an
 * already selected element to the end of the list, and LastSelectedElement reads that end. That
 * getter also checks that the element still exists and drops stale nodes and segments from the
 * list. Both Add and the HighlightedElement setter update LastContainer from a container segment,
 * or from the container related to a time node or time segment. Two event-argument classes carry
 * either a selected element with its modifier keys or a curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    public class ElementSelections
    {
        private CurveEditor2 editor;

        /// <summary>
        /// Order matters: the last entry counts as the most recent selection.
        /// </summary>
        private List<Element> selectedElements;
        /// <summary>
        /// Set only by Add and the HighlightedElement setter; Remove and Clear leave it pointing at
        /// the old container.
        /// </summary>
        private ContainerSegment lastContainer;
        private Element highlightedElement;

        public int SelectedElementsCount
        {
            get
            {
                return this.selectedElements.Count;
            }
        }
        public IEnumerable<Element> SelectedElements 
        { 
            get
            { 
                return this.selectedElements;
            }
        }
        
        
        /// <summary>
        /// Appends only when absent, so an already selected element keeps its position and the list
        /// stays free of duplicates.
        /// </summary>
        public void AddElement(Element element)
        {
            if (!this.selectedElements.Contains(element))
            {
                this.selectedElements.Add(element);
            }
        }
        /// <summary>
        /// Removing an element that is not selected does nothing.
        /// </summary>
        public void RemoveElement(Element element)
        {
            if (this.selectedElements.Contains(element))
            {
                this.selectedElements.Remove(element);
            }
        }
        /// <summary>
        /// Returns null instead of throwing when the index is outside 0..Count-1; for example,
        /// ElementAt(3) on a two-element selection gives null.
        /// </summary>
        public Element ElementAt(int index)
        {
            if (index >= 0 && this.selectedElements.Count > index)
            {
                return this.selectedElements[index];
            }
            return null;
        }
        
        /// <summary>
        /// Builds a new filtered list, in selection order, on every access, so changing the
        /// returned list does not change the selection.
        /// </summary>
        public List<GuideNode> SelectedGuideNodes 
        { 
            get
            {
                return this.selectedElements.FindAll(elem => elem is Elements.GuideNode).ConvertAll((item) => (GuideNode)item);
            }
        }
        public List<TimeNode> SelectedTimeNodes 
        { 
            get
            {
                return this.selectedElements.FindAll(elem => elem is Elements.TimeNode).ConvertAll((item) => (TimeNode)item);
            }
        }
        public List<GuideSegment> SelectedGuideSegments
         { 
            get
            {
                return this.selectedElements.FindAll(elem => elem is Elements.GuideSegment).ConvertAll((item) => (GuideSegment)item);
            }
        }
        public List<TimeSegment> SelectedTimeSegments 
        { 
            get
            {
                return this.selectedElements.FindAll(elem => elem is Elements.TimeSegment).ConvertAll((item) => (TimeSegment)item);
            }
        }
        
        public Element LastSelectedElement 
        { 
            get
            {
                if (this.selectedElements.Count == 0)
                {
                    return null;
                }
                else
                {
                    Element elem = this.selectedElements[this.selectedElements.Count - 1];

                    switch (elem.ElementType)
                    {
                        case enumElementType.Curve:
                            // A curve whose name is no longer a key in the project's curve
                            // container yields null, but unlike nodes and segments it stays in the
                            // list.
                            if (!StaticManagement.GetManager(editor).project.CurveContainer.ContainsKey((elem as Curve).Name))
                                elem = null;
                            break;

                        case enumElementType.Node:
                            Node node = elem as Node;
                            // A node is stale when it is hidden or when its curve holds neither a
                            // guide node nor a time node by that name. Take the selection [A, B]
                            // after B was deleted: the first read removes B and returns null, and
                            // the next read checks A.
                            if (!node.IsVisible || (!node.RelatedCurve.ContainsGuideNode(node.Name) && !node.RelatedCurve.ContainsTimeNode(node.Name)))
                            {
                                this.selectedElements.Remove(node);
                                elem = null;
                            }
                            break;

                        case enumElementType.Segment:
                            Segment segment = elem as Segment;
                            // Same staleness rule as for nodes, checked against the curve's guide
                            // and time segments.
                            if (!segment.IsVisible || (!segment.RelatedCurve.ContainsGuideSegment(segment.Name) && !segment.RelatedCurve.ContainsTimeSegment(segment.Name)))
                            {
                                this.selectedElements.Remove(segment);
                                elem = null;
                            }
                            break;
                    }
                    
                    return elem;
                }
            }
        }
        public ContainerSegment LastContainer
        {
            get
            {
                return this.lastContainer;
            }
        }
        
        public Element HighlightedElement
        {
            get
            { 
                return this.highlightedElement;
            }
            set
            { 
                this.highlightedElement = value;
                
                // The three checks are independent. A null value or any other element type leaves
                // lastContainer unchanged.
                if (this.highlightedElement is ContainerSegment)
                {
                    this.lastContainer = this.highlightedElement as ContainerSegment;
                }
                if (this.highlightedElement is TimeNode)
                {
                    this.lastContainer = (this.highlightedElement as TimeNode).RelatedContainer;
                }
                if (this.highlightedElement is TimeSegment)
                {
                    this.lastContainer = (this.highlightedElement as TimeSegment).RelatedContainer;
                }
            }
        }

        public ElementSelections(CurveEditor2 editor)
        {
            this.selectedElements = new List<Element>();
            this.editor = editor;
        }
        
        
        public void Add(Element elem)
        {
            // Removing and then re-adding moves a selected element to the end. For example, [A, B]
            // followed by Add(A) gives [B, A], which makes A the LastSelectedElement.
            if (this.selectedElements.Contains(elem))
            {
                this.RemoveElement(elem);
            }
            this.AddElement(elem);

            if (elem is ContainerSegment)
            {
                this.lastContainer = elem as ContainerSegment;
            }
            if (elem is TimeNode)
            {
                this.lastContainer = (elem as TimeNode).RelatedContainer;
            }
            if (elem is TimeSegment)
            {
                this.lastContainer = (elem as TimeSegment).RelatedContainer;
            }
        }
        /// <summary>
        /// Each element goes through Add, so the last element in the list ends up last and sets the
        /// container if it has one.
        /// </summary>
        internal void AddRange(List<Element> elements)
        {
            foreach (Element elem in elements)
            {
                this.Add(elem);
            }
        }
        /// <summary>
        /// Unlike RemoveElement, this reports whether the element was selected.
        /// </summary>
        public bool Remove(Element elem)
        {
            return this.selectedElements.Remove(elem);
        }

        public void Clear()
        {
            this.selectedElements.Clear();
        }
        public bool Contains(Element elem)
        {
            return this.selectedElements.Contains(elem);
        }
    }

    public class ElementSelectionEventArgs : EventArgs
    {
        public readonly Element Elem;
        /// <summary>
        /// Holds the modifier keys exactly as given to the constructor.
        /// </summary>
        public readonly Keys Modifier;
        
        public ElementSelectionEventArgs(Element elem, Keys modifier) : base()
        {
            this.Elem = elem;
            this.Modifier = modifier;
        }
    }
    public class CurveSelectionEventArgs : EventArgs
    {
        public readonly Curve Cur;

        public CurveSelectionEventArgs(Curve cur)
            : base()
        {
            this.Cur = cur;
        }
    }
}
