/*
 * Describes a rectangular section that adds only a square flag to the shared cross-section
 * properties.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;

namespace IXRARIX.Data.Shapes
{
    public interface IRectangle : ICrossSectionProperties
    {
        bool IsSquare { get; }
    }
}
