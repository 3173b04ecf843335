/*
 * Checks a flat model of 2D areas, meshes all of them together, and pairs each resulting element
 * with a material and a display color. DoIt first rejects bad input: the refinement ratio, an
 * empty model, and the point winding of boundaries and holes. It then sums the net area of the
 * model and turns that into one maximum element area, which every MeshArea receives along with
 * options that CheckSegment may tighten. The mesher's tolerance comes from the smallest shape. If
 * the mesh is built and is not empty, BuildResult finds each element's material at its centroid
 * and gives every material its own color.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Filtering;
using IXRARIX.Data.Materials;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    public class MeshingThread : SBThread<MeshingInput,MeshingResult>
    {
        /// <summary>
        /// The Lazy wrapper builds the single instance the first time Instance is read, and the
        /// private constructor stops any other instance being made.
        /// </summary>
        static MeshingThread() => mInstance = new Lazy<MeshingThread>(() => new MeshingThread());
        private MeshingThread(){}

        public static MeshingThread Instance => mInstance.Value;
        private static Lazy<MeshingThread> mInstance;

        protected override MeshingResult MakeFaultedTask(PipelineError error) => new MeshingResult(error);

        protected override MeshingResult DoIt(MeshingInput input, EventTaskProgress progress, CancellationToken cancel)
        {
            if (input.MeshRefinementRatio is < 0 or > 10)
                return Fail("Mesh refinement ratio must be between 0 and 10");
            if (!input.FlatModel.Any())
                return Fail("No model to mesh");

            // Every outer boundary must run counter-clockwise and every hole clockwise, and the
            // first shape that breaks this fails the task.
            if (!input.FlatModel.All(shape => !shape.Boundary.HasClockwiseOrdering))
                return Fail("Boundaries should have counter-clockwise point ordering.");
            if (!input.FlatModel.SelectMany(s => s.Holes).All(h => h.HasClockwiseOrdering))
                return Fail("Holes should have clockwise point ordering.");
            
            // Net area is each boundary's area minus its holes' areas, summed over all shapes; a
            // 100 boundary with a 20 hole plus a plain 50 shape gives 130.
            var totalArea = input.FlatModel.Sum(m => m.Boundary.Area - m.Holes.Sum(h => h.Area));
            var maxElementArea = CalculateMaxAreaFromRatio(input.MeshRefinementRatio, totalArea);

            var meshShapes = input.FlatModel.Select(a => MeshArea.FromIMeshArea(a)
                .Tee(x => 
                    {
                        // Options are chosen per shape, because CheckSegment compares against that
                        // shape's own shortest side.
                        var options = CheckSegment(x, maxElementArea, input.MesherOptions);
                        x.MeshElementMaximumArea = maxElementArea;
                        x.SetOptions(options);
                    })).ToList();

            // Min cannot see an empty list here because an empty model was rejected above; the
            // result is floored at 0.00001.
            var minTol = Math.Max(meshShapes.Min(CalculateMeshTolerance),0.00001);
            var mesher = new Mesher3D(meshShapes, minTol, Cartesian.Z, true, false) { ProgressReporter = progress };
            // Passing ThrowIfCancellationRequested as the callback makes cancellation surface as
            // an exception rather than as a false return.
            if(mesher.MeshIt(cancel.ThrowIfCancellationRequested, out var mesh))
            {
                mesh.Freeze();
                if (mesh.ElementCount == 0 || mesh.NodeCount == 0)
                    return Fail("Meshing resulted in an empty mesh.");
                return BuildResult(mesh, input);
            }

            return Fail("Meshing Failed");
        }

        private MeshingResult BuildResult(Mesh mesh, MeshingInput input)
        {
            var random = new Random();
            // The cache uses the EqualMaterials comparer, so materials that compare equal share
            // one color; the local functions below all read and fill it.
            var colors = new Dictionary<Material, IXRARIXColor>(EqualMaterials.Instance);
            return new MeshingResult(mesh, mesh.Elements.Select(plate =>
            {
                var centroid = plate.CornerPoints.Centroid();
                var material = getMaterialFromIMeshAreaAtPoint(centroid);
                return new ElementInfo(getColor(material), material, centroid);
            }).ToImmutableArray());

            IXRARIXColor getColor(Material material)
            {
                if (colors.TryGetValue(material, out var color))
                    return color;
                // Tries the material's own color at alpha factors 1, 0.6, 0.4 and 0.2 and takes
                // the first one no other material already uses; an alpha of 200 gives 200, 120, 80
                // and 40. If all four are taken, a random opaque color is used.
                var result = MoreLinq.Enumerate(1, 0.6, 0.4, 0.2).Select(factor 
                        => IXRARIXColor.FromArgb((byte)(material.Color.A * factor), material.Color.R,
                            material.Color.G, material.Color.B)).FirstOrDefault(isUnique) ?? randomColor();
                colors.Add(material, result);
                return result;
            }

            IXRARIXColor randomColor()
            {
                IXRARIXColor result;

                do
                {
                    result = IXRARIXColor.FromArgb(255, randomByte(), randomByte(), randomByte());
                } while (!isUnique(result));

                return result;
            }

            // The upper bound of Random.Next is exclusive, so each channel ranges from 0 to 254.
            byte randomByte() => (byte)random.Next(0, 255);
            bool isUnique(IXRARIXColor color) => !colors.Any(x => x.Value == color);

            // Takes the first model area whose boundary holds the centroid outside all its holes.
            // The smallest embedded area that also holds the centroid then overrides the material.
            // First throws if no area contains the point.
            Material getMaterialFromIMeshAreaAtPoint(IPoint3D centroid)
            {
                var area = input.FlatModel.First(m => IsPointContained(m, centroid));
                var material = area.Material;
                var embedded = area.EmbeddedAreas.Where(ee => ee.Boundary.IsPointContained(centroid, true)).OrderBy(ee => ee.Boundary.Area).FirstOrDefault();
                if (embedded != null)
                    material = embedded.Material;
                return material as Material ?? throw new IXRARIXException("Unexpected material in MeshingThread.");
            }
        }

        /// <summary>
        /// A point counts only when it is inside the boundary and outside every hole.
        /// </summary>
        private static bool IsPointContained(IMeshArea m, IPoint3D pt)
            => m.Boundary.IsPointContained(pt, true) && !m.Holes.Any(h => h.IsPointContained(pt, false));

        /// <summary>
        /// The smaller of the boundary's X and Y extents divided by 1e8; a 200 by 50 shape gives
        /// 5e-7, which is then raised to the 0.00001 floor.
        /// </summary>
        private static double CalculateMeshTolerance(IMeshArea shape) => Math.Min(shape.Boundary.MaximumLengthX,
            shape.Boundary.MaximumLengthY) / 100000000;

        /// <summary>
        /// Divides the area by 25·e^(0.6·ratio), so a higher ratio gives smaller elements. A ratio
        /// of 0 gives area/25, and a ratio of 10 gives about area/10086.
        /// </summary>
        public static double CalculateMaxAreaFromRatio(double ratio, double shapeArea)
        {
            const double B = 25;
            const double n = 0.6;

            var areaRatio = B * Math.Exp(n * ratio);

            return shapeArea / areaRatio;
        }

        /// <summary>
        /// Only default options are adjusted; any custom options pass through unchanged. With max
        /// 200 the element length is 10. If the shortest side is 0.05, then 10/0.05 = 200 is over
        /// 100, so the segment spacing becomes 1.
        /// </summary>
        private static MesherOptions CheckSegment(IMeshArea area, double max, MesherOptions options)
        {
            if (options != MesherOptions.Default)
                return options;
            
            var element = Math.Sqrt(0.5 * max);
            if (element / area.Boundary.ShortestSide > 100)
            {
                return options.WithSegmentConstraintSpacing(element / 10);
            }

            return options;
        }
    }
}
