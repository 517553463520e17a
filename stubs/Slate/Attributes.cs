// Stand-in for the Slate cutscene editor's attributes (Name, Description, Attachable, Required): editor metadata only.
using System;

namespace Slate
{
    /// <summary>Display name of a clip or track.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute
    {
        public readonly string name;
        public NameAttribute(string name) { this.name = name; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public readonly string description;
        public DescriptionAttribute(string description) { this.description = description; }
    }

    /// <summary>The track types a clip may be placed on.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AttachableAttribute : Attribute
    {
        public readonly Type[] types;
        public AttachableAttribute(params Type[] types) { this.types = types; }
    }

    /// <summary>Marks a field that must be filled in.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredAttribute : Attribute { }
}
