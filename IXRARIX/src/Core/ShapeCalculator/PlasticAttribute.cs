using System;

namespace IXRARIX.Core.ShapeCalculator
{
    /// <summary>
    /// Marks a plastic section property that is transformed by the ratio of each part's yield
    /// stress to the base material's when the parts' yield stresses differ.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class PlasticAttribute : Attribute
    {
    }
}
