using System;

namespace IXRARIX.Core.ShapeCalculator
{
    /// <summary>
    /// Marks a section property that is transformed by the ratio of each part's E to the base
    /// material's E when the parts' moduli differ.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class ElasticAttribute : Attribute
    {
    }
}
