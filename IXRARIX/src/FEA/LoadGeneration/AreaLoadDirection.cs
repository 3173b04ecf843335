/*
 * The seven directions an area load can act in: perpendicular to its own plane, along global X, Y
 * or Z, or along one of the same three axes with a _PROJ variant.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;
using System.Linq.Expressions;
using IXRARIX.Core.Geometry;

namespace IXRARIX.FEA.LoadGeneration
{
    public enum AreaLoadDirection
    {
        PERPENDICULAR_TO_PLANE,
        GLOBAL_X,
        GLOBAL_Y,
        GLOBAL_Z,
        GLOBAL_X_PROJ,
        GLOBAL_Y_PROJ,
        GLOBAL_Z_PROJ
    }
}
