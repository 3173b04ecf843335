/*
 * Combines outline geometry access with a source, drawing geometry, a name, shape comparison and
 * conditional cloning. Outlines and Holes arrive once, through both the arc and polygon
 * interfaces.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Geometry;

namespace IXRARIX.Data.Shapes
{
    public interface ISection : IAnalysisBlob, IShapeGeometry, IShapeArcs, IShapeOutline, IShapePolygons
    {
        ShapeSource Source { get; }

        IShapeGeometry DrawingGeometry { get; }

        string SectionName { get; }

        bool IsSameShape(ISection shape);

        ISection CloneIfMutable();
    }
}
