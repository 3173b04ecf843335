/*
 * Resolves a DimensionTarget to a 3D point through GetTargetLocation.
 */
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Annotations {
    public interface IDimensionTargetResolver {
        IPoint3D GetTargetLocation(DimensionTarget target);
    }
}
