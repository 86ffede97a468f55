using System;

namespace Dorrevia.Toolbox
{
    /// <summary>
    /// Label of an enum member in the editors. A second name is the member's label in the other
    /// naming (for example "Time segment" / "Event segment"); an empty name means the member has
    /// no label in that naming.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string displayName)
            : this(displayName, displayName)
        {
        }

        public EnumDisplayNameAttribute(string displayName, string alternateDisplayName)
        {
            this.DisplayName = displayName;
            this.AlternateDisplayName = alternateDisplayName;
        }

        public string DisplayName { get; private set; }

        public string AlternateDisplayName { get; private set; }
    }
}
