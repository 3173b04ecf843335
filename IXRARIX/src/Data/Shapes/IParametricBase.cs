/*
 * Combines ISection, which already brings in the other four interfaces, with a clone that returns
 * a BaseParametricShape.
 */
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.Data.Shapes
{
    public interface IParametricBase : ISection, IAnalysisBlob, IShapeGeometry, IShapeArcs, IShapeOutline, IShapePolygons
    {
        BaseParametricShape CloneAsParametric();
    }
}
