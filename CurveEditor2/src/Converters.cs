/*
 * Property grid support for segments and the nodes they connect. ConnectedNodeConverter shows a
 * guide node as its name and turns a name back into a node. It does this by looking the name up in
 * the curve of the element being edited, and it offers that curve's guide nodes as a fixed
 * drop-down list. The segment list types show a list collapsed as a count and open it in a
 * collection dialog that neither creates nor removes segments. Each index of a list gets its own
 * read-only grid entry.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Shows a guide node property of a segment by the node's name and offers the guide nodes of
    /// the segment's curve to choose from.
    /// </summary>
    public class ConnectedNodeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            Curve curve = CurveOf(context);
            // A lookup needs both a string and a curve. Without a curve (no context, or an
            // instance that is not an Element), the base class handles the value.
            if (name != null && curve != null)
            {
                GuideNode node = curve.GetGuideNode(name);
                if (node == null)
                {
                    // An unknown name is rejected with an ArgumentException rather than turned
                    // into null.
                    throw new ArgumentException(string.Format("The curve has no guide node {0}.", name));
                }
                return node;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Any value that is not a guide node, null included, is shown as an empty string.
                return value is GuideNode ? ((GuideNode)value).Name : string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // The drop-down is offered only when the edited instance is an element with a curve.
            return CurveOf(context) != null;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the grid accepts only the listed nodes, not free text.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            Curve curve = CurveOf(context);
            // Without a curve, the list is empty rather than null.
            return new StandardValuesCollection(curve == null ? new ArrayList() : curve.GuideNodeValues.ToList());
        }

        /// <summary>
        /// The curve of the element being edited.
        /// </summary>
        protected static Curve CurveOf(ITypeDescriptorContext context)
        {
            // Returns null when the context is null, its instance is not an Element, or the
            // element's curve is null; the members above rely on this instead of checking
            // themselves.
            Element element = context == null ? null : context.Instance as Element;
            return element == null ? null : element.RelatedCurve;
        }
    }

    /// <summary>
    /// Shows the first node of a curve by name and offers the curve's guide nodes.
    /// </summary>
    public class FirstNodeOfCurveConverter : ConnectedNodeConverter
    {
    }

    /// <summary>
    /// Shows a segment list collapsed as its count and expanded as its segments.
    /// </summary>
    public class SegmentListConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ICollection)
            {
                // A list of three segments reads "3 segment(s)"; anything that is not an
                // ICollection falls through to the expandable base behavior.
                return string.Format("{0} segment(s)", ((ICollection)value).Count);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Lists the segments of a segment list in a collection dialog; segments are added and removed
    /// through the editor's commands, not here.
    /// </summary>
    public class SegmentCollectionEditor : CollectionEditor
    {
        public SegmentCollectionEditor(Type type) : base(type)
        {
        }

        protected override bool CanRemoveInstance(object value)
        {
            // Returning false disables removal for every item in the dialog.
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(Segment);
        }

        protected override object CreateInstance(Type itemType)
        {
            // Because this throws, the dialog's add action fails with this message instead of
            // creating a segment.
            throw new NotSupportedException("Segments are created with the segment wizards.");
        }
    }

    /// <summary>
    /// Grid entry for the guide segment at one index of a GuideSegmentList.
    /// </summary>
    public class GuideSegmentCollectionDescriptor : PropertyDescriptor
    {
        private readonly GuideSegmentList m_list;
        private readonly int m_index;

        /// <summary>
        /// The property name is "#" plus the index in invariant digits, for example "#2", while
        /// DisplayName shows the segment's own name.
        /// </summary>
        public GuideSegmentCollectionDescriptor(GuideSegmentList list, int index)
            : base("#" + index.ToString(CultureInfo.InvariantCulture), null)
        {
            m_list = list;
            m_index = index;
        }

        public override string DisplayName
        {
            // The list is read on each call, so the entry shows whichever segment sits at m_index
            // at that moment.
            get { return m_list[m_index].Name; }
        }

        public override Type ComponentType
        {
            get { return m_list.GetType(); }
        }

        public override bool IsReadOnly
        {
            // The entry is read-only, which is why SetValue and ResetValue do nothing.
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return m_list[m_index].GetType(); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored; the value always comes from the list captured at
            // construction.
            return m_list[m_index];
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }

    /// <summary>
    /// Grid entry for the time segment at one index of a TimeSegmentList.
    /// </summary>
    public class TimeSegmentCollectionDescriptor : PropertyDescriptor
    {
        private readonly TimeSegmentList m_list;
        private readonly int m_index;

        /// <summary>
        /// Works like GuideSegmentCollectionDescriptor, but for a TimeSegmentList: it is named "#"
        /// plus the index, shows the segment's name and is read-only.
        /// </summary>
        public TimeSegmentCollectionDescriptor(TimeSegmentList list, int index)
            : base("#" + index.ToString(CultureInfo.InvariantCulture), null)
        {
            m_list = list;
            m_index = index;
        }

        public override string DisplayName
        {
            get { return m_list[m_index].Name; }
        }

        public override Type ComponentType
        {
            get { return m_list.GetType(); }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return m_list[m_index].GetType(); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            // As with guide segments, the component is ignored and the segment at m_index is read
            // on each call.
            return m_list[m_index];
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
