/*
 * Holds TimeSegment objects in a CollectionBase and answers designer queries through
 * ICustomTypeDescriptor. GetProperties exposes one TimeSegmentCollectionDescriptor per index, and
 * all other queries go to TypeDescriptor. Unlike the guide segment list, Add and Remove pass
 * straight to the inner list without membership checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Dorrevia.Toolbox.CurveEditor2.Elements;
namespace Dorrevia.Toolbox.CurveEditor2
{
    [Serializable]
    [ReadOnly(true)]
    [Editor(typeof(SegmentCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(SegmentListConverter))]
    public class TimeSegmentList : CollectionBase, ICustomTypeDescriptor
    {
        /// <summary>
        /// The true argument stops TypeDescriptor from calling back into this implementation, which
        /// would otherwise recurse.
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
        /// Attributes are ignored, so filtered and unfiltered requests return the same per-index
        /// descriptors.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// One descriptor per index present at call time; segments added later appear only after a
        /// fresh call.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            var propertyList = new PropertyDescriptorCollection(null);

            for (int i = 0; i < List.Count; i++)
            {
                TimeSegmentCollectionDescriptor prop = new TimeSegmentCollectionDescriptor(this, i);
                propertyList.Add(prop);
            }

            return propertyList;
        }

        /// <summary>
        /// No Contains check, so the same segment can be added twice and occupy two indexes. A null
        /// segment is rejected by CollectionBase with ArgumentNullException.
        /// </summary>
        public void Add(TimeSegment seg)
        {
            List.Add(seg);
        }

        /// <summary>
        /// Removes the first occurrence only. A segment that is not in the list makes
        /// CollectionBase throw ArgumentException.
        /// </summary>
        public void Remove(TimeSegment seg)
        {
            List.Remove(seg);
        }

        /// <summary>
        /// Read-only cast of the stored item; an out-of-range index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public TimeSegment this[int index]
        {
            get { return ((TimeSegment)List[index]); }
        }
    }
}
