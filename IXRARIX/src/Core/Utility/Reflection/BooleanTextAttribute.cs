using System;

namespace IXRARIX.Core.Utility.Reflection
{
    /// <summary>
    /// The words a property grid shows for a bool property instead of True and False.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BooleanTextAttribute : Attribute
    {
        public string TrueText { get; }

        public string FalseText { get; }

        public BooleanTextAttribute(string trueText, string falseText)
        {
            TrueText = trueText;
            FalseText = falseText;
        }

        public string Text(bool value) => value ? TrueText : FalseText;
    }
}
