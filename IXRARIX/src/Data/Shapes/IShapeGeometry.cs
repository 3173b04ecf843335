namespace IXRARIX.Data.Shapes
{
    /// <summary>
    /// Outlines and holes of a shape, both as arcs and as polygons.
    /// </summary>
    public interface IShapeGeometry : IShapeArcs, IShapePolygons
    {
    }
}
