using System;
using System.ComponentModel;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.Util.Contract;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// The root object to store an element which is stored on the top level of the treevie.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertySorter))]
    public abstract class Element : ComponentElement, ICloneable
    {
        /// <summary>
        /// The type of this instance
        /// </summary>
        protected readonly enumElementType elementType;


        [Browsable(false)]
        public abstract String Name { get; set; }
        [Browsable(false)]
        public abstract ushort Id { get; set; }
        [Browsable(false)]
        public abstract Curve RelatedCurve { get; protected set; }



        public abstract bool Remove();

        /// <summary>
        ///  Gets the curve editor this element belongs to.
        /// </summary>
        /// <value>The editor.</value>
        [Browsable(false)]
        public CurveEditor2 Editor { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Element(enumElementType elementType, CurveEditor2 editor, Curve relatedCurve)
        {
            this.elementType = elementType;
            this.Editor = editor;
            // RelatedCurve is abstract, so this assignment runs a derived setter before that
            // class's constructor body has run.
            this.RelatedCurve = relatedCurve;
        }

        /// <summary>
        /// Gets the type of the element.
        /// </summary>
        /// <value>The type of the element.</value>
        [Browsable(false)]
        public enumElementType ElementType
        {
            get
            {
                return elementType;
            }
        }

        public override string ToString()
        {
            // Returns Name as it stands, so the result is null when Name is unset.
            return Name;
        }

        protected virtual void UpdateName()
        {
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly: the clone keeps the same Editor and
        /// RelatedCurve references as the source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
