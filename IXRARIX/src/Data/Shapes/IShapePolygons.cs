/*
 * Gives each outline or hole part as a single polygon.
 */
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Shapes
{
    public interface IShapePolygons : IShapeOutline
    {
        IPolygon3D OutlinePolygon(int partNumber);

        IPolygon3D HolePolygon(int partNumber);
    }
}
