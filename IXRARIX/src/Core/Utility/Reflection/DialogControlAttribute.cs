using System;

namespace IXRARIX.Core.Utility.Reflection
{
    /// <summary>
    /// Marks a property that a property grid edits by opening a dialog from its row.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DialogControlAttribute : Attribute
    {
    }
}
