/*
 * Turns user-placed section parts into mesh areas without changing their layout, and rejects
 * layouts it cannot represent. Each geometry piece of every non-hole part becomes its own
 * MeshArea. Hole parts are then attached as holes, and parts lying inside a part of another
 * material are moved into it as embedded areas. Finally every remaining pair of areas is checked
 * for overlap. The first failure is returned as a message string in place of the area list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Geometry;

namespace IXRARIX.ShapeBuilder.Data.Flattening
{
    public class ManualFlattener
    {
        /// <summary>
        /// Uses the parts as the user placed them: hole parts are cut from the smallest area holding
        /// them, a part lying wholly inside a part of another material is embedded in it, and any
        /// other overlap is an error the user must resolve (or switch to auto flattening).
        /// </summary>
        public static Return<IReadOnlyList<IMeshArea>> Flatten(IReadOnlyList<IStructuralSectionPart> parts, TaskProgress reportProgress = null, Action checkForCancel = null)
        {
            // With these defaults the loops below can call both callbacks without null checks;
            // checkForCancel runs once per hole, once per candidate area and once per tested pair.
            checkForCancel ??= () => { };
            reportProgress ??= new TaskProgress();
            reportProgress.Cycle = true;
            reportProgress.ProgressMessage = "Manual Flattener: using the parts as placed";

            // A count of zero means every part was a hole or had no geometry, and this is reported
            // with the shared empty error.
            var areas = Shapes(parts).SelectMany(ToMeshArea).ToList();
            if (areas.Count == 0)
                return AutoFlattener.EMPTY_ERROR;

            // Each boundary of each hole part goes to the smallest area that accepts it, and a
            // single rejected hole fails the whole run.
            foreach (var hole in HoleShapes(parts).SelectMany(Boundaries))
            {
                checkForCancel();
                if (!EmbedHole(areas, hole))
                    return "A hole does not lie inside any part; with manual flattening every hole must be inside one part.";
            }

            // Smallest first, so an embedded part goes into the tightest part of another material.
            foreach (var sub in areas.OrderBy(a => a.Boundary.Area).ToList())
            {
                checkForCancel();
                // A parent must differ from sub in material, must not hold sub inside one of its
                // holes, and must contain sub; the smallest match wins. The ordering is copied
                // with ToList, so removing sub from areas inside the loop is allowed.
                var parent = areas
                    .Where(a => a != sub && !AutoFlattener.IsSameMaterial(a, sub) && !InAHole(a, sub.Boundary)
                                && Polygon3DClipper.Default.IsPolygonContained(a.Boundary, sub.Boundary, false))
                    .OrderBy(a => a.Boundary.Area).FirstOrDefault();
                // Only a plain area is moved: one that already received embeds or holes stays at
                // top level. Once removed, it can no longer be chosen as a parent by the larger
                // areas visited later.
                if (parent != null && !sub.EmbeddedAreas.Any() && !sub.Holes.Any())
                {
                    parent.AddEmbed(new SubMeshArea(sub.Boundary, sub.OwnerID, sub.Name, sub.Material, sub.Thickness, true), true, false);
                    areas.Remove(sub);
                }
            }

            // Each remaining pair is tested once because jj starts after ii, and the first
            // overlapping pair ends the run with both names in the message.
            for (int ii = 0; ii < areas.Count; ++ii)
            {
                for (int jj = ii + 1; jj < areas.Count; ++jj)
                {
                    checkForCancel();
                    if (HaveIntersection(areas[ii], areas[jj]))
                        return $"Parts '{areas[ii].Name}' and '{areas[jj].Name}' overlap; with manual flattening remove the overlap or merge them.";
                }
            }

            reportProgress.ProgressMessage = "Done flattening shapes";
            reportProgress.ProgressFraction = 1.0;
            reportProgress.Cycle = false;
            return areas.ToImmutableList<IMeshArea>();
        }

        static bool HaveIntersection(IMeshArea a, IMeshArea b)
        {
            // Overlapping outlines are still allowed when either area sits inside a hole of the
            // other.
            return HaveIntersection(a.Boundary, b.Boundary) && !InAHole(a, b.Boundary) && !InAHole(b, a.Boundary);
        }

        static bool InAHole(IMeshArea area, IPolygon3D other)
        {
            return area.Holes.Any(h => h.IsPolygonContained(other, true));
        }
        static bool HaveIntersection(IPolygon3D a, IPolygon3D b)
        {
            // Shared area counts as overlap only above 1% of the smaller area, so touching edges
            // and rounding slivers pass. For areas 100 and 40, the intersection must exceed 0.4.
            return Intersect(a, b).Sum(p => p.Area) > 0.01 * Math.Min(a.Area, b.Area);
        }
        static IEnumerable<IPolygon3D> Intersect(IPolygon3D a, IPolygon3D b)
        {
            List<Polygon3D> result;
            // A failed clip is treated as no intersection at all.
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
            // Areas are tried smallest first. Because Select is lazy, AddHole is called only until
            // one call returns true, and false comes back if no area accepts the hole.
            return areas.OrderBy(area => area.Boundary.Area).Select(area=>area.AddHole(hole)).FirstOrDefault(worked=>worked);
        }

        static IEnumerable<MeshArea> ToMeshArea(IStructuralSectionPart part)
        {
            foreach(var geo in part.Geometry)
            {
                // Each geometry piece becomes a separate area sharing the part's ID, name and
                // material, with thickness 1. The piece's own holes are added directly, without
                // the containment search used for hole parts.
                var meshArea = new MeshArea(part.ID, part.Name, geo.Boundary, part.Material, 1);
                foreach (var hole in geo.Holes)
                {
                    meshArea.AddTrustWorthyHole(hole.ReverseIf(true));
                }
                yield return meshArea;
            }
        }
    }
}
