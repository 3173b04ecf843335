using System;

namespace IXRARIX.Core.Utility.Reflection
{
    /// <summary>
    /// Marks a string property that a property grid edits with a drop-down of its allowed values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StringComboBoxAttribute : Attribute
    {
    }
}
