using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Geometry;

namespace IXRARIX.ShapeBuilder.Data.Flattening
{
    public class ManualFlattener
    {

        static bool HaveIntersection(IMeshArea a, IMeshArea b)
        {
            // Two areas count as overlapping only when their boundaries overlap and neither lies
            // inside a hole of the other.
            return HaveIntersection(a.Boundary, b.Boundary) && !InAHole(a, b.Boundary) && !InAHole(b, a.Boundary);
        }

        static bool InAHole(IMeshArea area, IPolygon3D other)
        {
            return area.Holes.Any(h => h.IsPolygonContained(other, true));
        }
        static bool HaveIntersection(IPolygon3D a, IPolygon3D b)
        {
            // Overlap must exceed 1% of the smaller area; for areas 200 and 50, more than 0.5 is
            // needed, so touching edges and rounding slivers are ignored.
            return Intersect(a, b).Sum(p => p.Area) > 0.01 * Math.Min(a.Area, b.Area);
        }
        static IEnumerable<IPolygon3D> Intersect(IPolygon3D a, IPolygon3D b)
        {
            List<Polygon3D> result;
            // A failed clip is treated as no intersection.
            return !Polygon3DClipper.Default.Intersect(a, b, out result) ? Enumerable.Empty<IPolygon3D>() : result;
        }


        static IEnumerable<IStructuralSectionPart> Shapes(IEnumerable<IStructuralSectionPart> all)
        {
            return all.Where(shape => !shape.IsAHole);
        }

        static IEnumerable<IStructuralSectionPart> HoleShapes(IEnumerable<IStructuralSectionPart> all)
        {
            return all.Where(shape => shape.IsAHole);
        }

        static IEnumerable<IPolygon3D> Boundaries(IStructuralSectionPart shape)
        {
            return shape.Geometry.Select(geo => geo.Boundary);
        }

        static bool EmbedHole(IEnumerable<MeshArea> areas, IPolygon3D hole)
        {
            // Tries the smallest areas first so a hole lands in the tightest enclosing area;
            // returns false when no area accepts it or the list is empty.
            return areas.OrderBy(area => area.Boundary.Area).Select(area=>area.AddHole(hole)).FirstOrDefault(worked=>worked);
        }

        static IEnumerable<MeshArea> ToMeshArea(IStructuralSectionPart part)
        {
            foreach(var geo in part.Geometry)
            {
                var meshArea = new MeshArea(part.ID, part.Name, geo.Boundary, part.Material, 1);
                foreach (var hole in geo.Holes)
                {
                    // Existing geometry holes are reversed before being added to the mesh area.
                    meshArea.AddTrustWorthyHole(hole.ReverseIf(true));
                }
                yield return meshArea;
            }
        }
    }
}
