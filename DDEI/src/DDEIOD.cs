using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.DDEI
{
    /// <summary>
    /// Filled only inside this assembly. Callers get a read-only view, and each read of Entries
    /// creates a new wrapper.
    /// </summary>
    public class ObjectDictionaryList : MarshalByRefObject
    {
        private List<ObjectDictionaryEntry> m_entries;

        public ReadOnlyCollection<ObjectDictionaryEntry> Entries { get { return m_entries.AsReadOnly(); } }
        internal ObjectDictionaryList()
        {
            m_entries = new List<ObjectDictionaryEntry>();
        }
        internal void AddEntry(ObjectDictionaryEntry entry)
        {
            m_entries.Add(entry);
        }
    }

    /// <summary>
    /// Header of one dictionary object. Setters are internal, so only the workers fill these in.
    /// </summary>
    public class ObjectDictionaryEntry:MarshalByRefObject
    {
        internal ObjectDictionaryEntry() { }

        public ushort Index { get; internal set; }
        /// <summary>
        /// Taken as reported by nSOEM, with no check against ObjectType.
        /// </summary>
        public ushort SubindexCount { get; internal set; }
        public DDEIObjectTypes ObjectType { get; internal set; }
        public DDEIDataTypes DataType { get; internal set; }
        public string Name { get; internal set; }
    }

    /// <summary>
    /// Options for <c>ObjectDictionaryEntry.DataType</c>
    /// </summary>
    public enum DDEIDataTypes : ushort
    {

        /// <summary>
        /// BOOLEAN
        /// </summary>
        Boolean = 0x1,
        /// <summary>
            /// INTEGER8
            /// </summary>
        Integer8 = 0x2,
        
        /// <summary>
            /// INTEGER16
            /// </summary>
        Integer16 = 0x3,
        
        /// <summary>
            /// INTEGER32
            /// </summary>
        Integer32 = 0x4,
        
        /// <summary>
            /// UNSIGNED8
            /// </summary>
        Unsigned8 = 0x5,
        
        /// <summary>
            /// UNSIGNED16
            /// </summary>
        Unsigned16 = 0x6,
        
        /// <summary>
            /// UNSIGNED32
            /// </summary>
        Unsigned32 = 0x7,
        
        /// <summary>
            /// REAL32
            /// </summary>
        Real32 = 0x8,
        
        /// <summary>
            /// VISIBLE_STRING
            /// </summary>
        VisibleString = 0x9,
        
        /// <summary>
            /// OCTET_STRING
            /// </summary>
        OctetString = 0x0A,
        
        /// <summary>
            /// UNICODE_STRING
            /// </summary>
        UnicodeString = 0x0B,
        
        /// <summary>
            /// TIME_OF_DAY
            /// </summary>
        TimeOfDay = 0x0C,
        
        /// <summary>
            /// TIME_DIFFERENCE
            /// </summary>
        TimeDifference = 0x0D,
        
        /// <summary>
            /// DOMAIN
            /// </summary>
        Domain = 0x0F,
        
        /// <summary>
            /// INTEGER24
            /// </summary>
        Integer24 = 0x10,
        
        /// <summary>
            /// REAL64
            /// </summary>
        Real64 = 0x11,
        
        /// <summary>
            /// INTEGER40
            /// </summary>
        Integer40 = 0x12,
        
        /// <summary>
            /// INTEGER48
            /// </summary>
        Integer48 = 0x13,
        
        /// <summary>
            /// INTEGER56
            /// </summary>
        Integer56 = 0x14,
        
        /// <summary>
            /// INTEGER64
            /// </summary>
        Integer64 = 0x15,
        
        /// <summary>
            /// UNSIGNED24
            /// </summary>
        Unsigned24 = 0x16,
        
        /// <summary>
            /// UNSIGNED40
            /// </summary>
        Unsigned40 = 0x18,
        
        /// <summary>
            /// UNSIGNED48
            /// </summary>
        Unsigned48 = 0x19,
        
        /// <summary>
            /// UNSIGNED56
            /// </summary>
        Unsigned56 = 0x1A,
        
        /// <summary>
            /// UNSIGNED64
            /// </summary>
        Unsigned64 = 0x1B
    }

    /// <summary>
    /// Options for <c>ObjectDictionaryEntry.ObjectType</c>
    /// </summary>
    public enum DDEIObjectTypes : ushort
    {
        /// <summary>
        /// DOMAIN
        /// </summary>
        Domain = 0x02,
        
        /// <summary>
            /// DEFTYPE
            /// </summary>
        DefType = 0x05,
        
        /// <summary>
            /// DEFSTRUCT
            /// </summary>
        DefStruct = 0x06,
        
        /// <summary>
            /// VAR
            /// </summary>
        Var = 0x07,
        
        /// <summary>
            /// ARRAY
            /// </summary>
        Array = 0x08,
        
        /// <summary>
            /// RECORD
            /// </summary>
        Record = 0x09,
        
        /// <summary>
            /// ENUM
            /// </summary>
        Enum = 0x28
    }
}
