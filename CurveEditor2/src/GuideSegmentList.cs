/*
 * Holds GuideSegment objects in a CollectionBase and answers designer queries through
 * ICustomTypeDescriptor. Every query except GetProperties is passed straight to TypeDescriptor.
 * GetProperties returns one GuideSegmentCollectionDescriptor per index instead of the list's own
 * members. Add ignores a segment that is already present, and Remove ignores one that is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    [Serializable]
    [ReadOnly(true)]
    [Editor(typeof(SegmentCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(SegmentListConverter))]
    public class GuideSegmentList : CollectionBase, ICustomTypeDescriptor
    {
        /// <summary>
        /// Passing true as the last argument makes TypeDescriptor skip this ICustomTypeDescriptor
        /// implementation. Without it, each of these calls would come back into this class and
        /// recurse.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// The attribute filter is ignored; the same per-index set is returned whatever attributes
        /// are asked for.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Descriptors are built from the count at call time, so a list of three segments yields
        /// indexes 0, 1 and 2, and an empty list yields an empty collection.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            var propertyList = new PropertyDescriptorCollection(null);

            for (int i = 0; i < List.Count; i++)
            {
                GuideSegmentCollectionDescriptor prop = new GuideSegmentCollectionDescriptor(this, i);
                propertyList.Add(prop);
            }

            return propertyList;
        }

        /// <summary>
        /// Duplicates are skipped through List.Contains. A null segment passes that check and is
        /// then refused by CollectionBase with ArgumentNullException.
        /// </summary>
        public void Add(GuideSegment seg)
        {
            if (!List.Contains(seg))
            {
                List.Add(seg);
            }
        }

        /// <summary>
        /// The Contains check keeps CollectionBase from throwing ArgumentException for a segment
        /// that is not in the list.
        /// </summary>
        public void Remove(GuideSegment seg)
        {
            if (List.Contains(seg))
            {
                List.Remove(seg);
            }
        }

        /// <summary>
        /// Read-only; an index outside 0..Count-1 throws ArgumentOutOfRangeException from the inner
        /// list.
        /// </summary>
        public GuideSegment this[int index]
        {
            get { return ((GuideSegment)List[index]); }
        }
    }
}
