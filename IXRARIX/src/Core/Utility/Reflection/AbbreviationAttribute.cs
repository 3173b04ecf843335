using System;

namespace IXRARIX.Core.Utility.Reflection
{
    /// <summary>
    /// The short symbol of a dimension property, as drawings and tables label it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AbbreviationAttribute : Attribute
    {
        public string Abbreviation { get; }

        public AbbreviationAttribute(string abbreviation)
        {
            Abbreviation = abbreviation;
        }
    }
}
