/*
 * Tests whether two mesh areas really overlap, splits section parts into solid shapes and holes,
 * and turns each part's geometry into mesh areas. Two areas count as overlapping only when their
 * clipped intersection covers more than 1% of the smaller boundary's area and neither boundary
 * sits inside a hole of the other. A hole is embedded into the smallest area that accepts it.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using System.Collections.Generic;
using System.Linq;
using System;

namespace IXRARIX.ShapeBuilder.Data.Flattening
{
    public class ManualFlattener
    {
        private static bool HaveIntersection(IMeshArea a, IMeshArea b)
        {
            // Even a large overlap is discarded when either boundary lies wholly inside one of the
            // other area's holes.
            return HaveIntersection(a.Boundary, b.Boundary) &&
                   (!InAHole(a, b.Boundary) && !InAHole(b, a.Boundary));
        }

        private static bool InAHole(IMeshArea area, IPolygon3D other)
        {
            return area.Holes.Any(h => h.IsPolygonContained(other, true));
        }

        /// <summary>
        /// For boundaries of area 500 and 200, the summed intersection area must exceed 0.01 × 200
        /// = 2.
        /// </summary>
        private static bool HaveIntersection(IPolygon3D a, IPolygon3D b)
        {
            // There are circumstances where a shape is completely contained
            // inside another shape and they have a line shared so they are counted as having
            // an intersection.  To avoid this, the intersection area must exceed a small
            // fraction of the smaller shape's area.

            return Intersect(a, b).Sum(p => p.Area) > 0.01 * Math.Min(a.Area, b.Area);
        }

        private static IEnumerable<IPolygon3D> Intersect(IPolygon3D a, IPolygon3D b)
        {
            List<Polygon3D> i;
            // A failed clip is treated as no overlap, so the area sum is 0 and HaveIntersection
            // returns false.
            if (!Polygon3DClipper.Default.Intersect(a, b, out i))
                return Enumerable.Empty<IPolygon3D>();

            return i;
        }

        private static IEnumerable<IStructuralSectionPart> Shapes(
            IEnumerable<IStructuralSectionPart> all)
        {
            return all.Where(shape => !shape.IsAHole);
        }

        private static IEnumerable<IStructuralSectionPart> HoleShapes(
            IEnumerable<IStructuralSectionPart> all)
        {
            return all.Where(shape => shape.IsAHole);
        }

        private static IEnumerable<IPolygon3D> Boundaries(IStructuralSectionPart shape)
        {
            return shape.Geometry.Select(geo => geo.Boundary);
        }

        private static bool EmbedHole(IEnumerable<MeshArea> areas, IPolygon3D hole)
        {
            // Areas are tried from smallest boundary upward, and FirstOrDefault stops at the first
            // AddHole that returns true, so later areas are never offered the hole; it returns
            // false when no area accepts it or the list is empty.
            return areas.OrderBy(area => area.Boundary.Area)
                .Select(area => area.AddHole(hole)).FirstOrDefault(worked => worked);
        }

        private static IEnumerable<MeshArea> ToMeshArea(IStructuralSectionPart part)
        {
            foreach (IGeometryPart geometry in part.Geometry)
            {
                // One mesh area is made per geometry part, and each shares the part's ID, name and
                // material.
                var area = new MeshArea(part.ID, part.Name,
                                        geometry.Boundary, part.Material,
                                        1);
                foreach (var hole in geometry.Holes)
                    area.AddTrustWorthyHole(hole.ReverseIf(true));

                // Yielded lazily, so new MeshArea objects are built every time the result is
                // enumerated.
                yield return area;
            }
        }
    }
}
