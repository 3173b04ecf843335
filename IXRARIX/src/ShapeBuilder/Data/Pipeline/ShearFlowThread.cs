/*
 * Computes shear flow for each flat part of a section and at each custom X and Y cut location, as
 * a singleton pipeline thread. DoIt reads the mesh bounds, turns each mesh element into an Element
 * carrying its elastic modulus, and resolves the load into shears along the principal axes. Parts
 * get their first moments from SimpleCalculator. Each cut location instead clips every element
 * against a rectangle mask and sums modulus-weighted moments of what remains. Both routes go
 * through ToFlow; the returned list holds the parts first, then the X cuts, then the Y cuts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    public class ShearFlowThread : SBThread<ShearFlowInput, ShearFlowResult>
    {
        /// <summary>
        /// Lazy builds the single instance on first access to Instance, and its default mode lets
        /// only one thread run the factory.
        /// </summary>
        private static readonly Lazy<ShearFlowThread> mInstance = new Lazy<ShearFlowThread>(() => new ShearFlowThread());


        // Singleton functionality
        public static ShearFlowThread Instance => mInstance.Value;

        private ShearFlowThread() { }

        /// <summary>
        /// A failed run returns a result that holds only the pipeline error.
        /// </summary>
        protected override sealed ShearFlowResult MakeFaultedTask(PipelineError error) => new ShearFlowResult(error);

        protected sealed override ShearFlowResult DoIt(ShearFlowInput input, EventTaskProgress progress, CancellationToken cancel)
        {
            Element MapElements(MeshElement a, ElementInfo b) => new Element(b.Material.E, a.CornerPoints);
            // Shear flow is V·Q/I; for example, V 100, Q 50 and I 1000 give 5.
            double ShearFlow(double v, double q, double i) => v * q / i;

            // Clipped pieces that are not already Element are rewrapped with the source element's
            // modulus, and a null clip result throws rather than dropping the element.
            IEnumerable<Element> SubtractSplit(Element a, IPoly mask) => Polygon3DClipper.Default.Subtract2(a, mask)?.Select(x => x as Element ?? new Element(a.E, x.CornerPoints)) ?? throw new IXRARIXException("Subtraction Failed");

            var bounds = input.Mesh.Nodes.Bounds();
            // size is the largest bounding extent and serves as a margin that makes each cut mask
            // overshoot the mesh.
            var size = bounds.MaximumSize();
            var mesh = Mesh();
            var ix = input.Properties.Ix;
            var iy = input.Properties.Iy;
            input.Load.GlobalShears(input.Properties.PrincipalAngle, out var vx, out var vy);
            // This Select is lazy, so parts and cuts are only computed when ToImmutableList runs
            // at the return.
            var shapes = input.Parts.Select(part =>
            {
                SimpleCalculator.CalculateQ(part.Flat, input.BaseMaterial.E, input.Properties.CentroidX, input.Properties.CentroidY, out var qx, out var qy);
                var (fxx, fyy) = ToFlow(qx, qy);
                return new ShearFlowPart(part.Name, qx, qy, fxx, fyy);
            });
            var custX = input.CustomLocations.XLocations.Select((x, i) => Line("X", i, x, Xline(x)));
            var custY = input.CustomLocations.YLocations.Select((y, i) => Line("Y", i, y, Yline(y)));
            return new ShearFlowResult(shapes.Concat(custX).Concat(custY).ToImmutableList());

            ShearFlowPart Line(string prefix, int i, double value, IPolygon3D mask)
            {
                var parts = Elements(mask);
                // The moment about the x axis uses Y distances and the moment about the y axis
                // uses X distances, hence the crossed directions.
                var qx = Sum(parts, Cartesian.Y);
                var qy = Sum(parts, Cartesian.X);
                var (fxx, fyy) = ToFlow(qx, qy);
                // The incoming index is zero-based, so ++i gives one-based labels such as X1 or
                // Y1.
                return new ShearFlowLine($"{prefix}{++i}", value, qx, qy, fxx, fyy);
            }

            (double, double) ToFlow(double qx, double qy) => (ShearFlow(vx, qy, iy), ShearFlow(vy, qx, ix));

            // The rectangle's coordinates come from the cut value and the bounds pushed out by
            // size, so the mask reaches past the mesh and subtraction keeps only element area
            // outside it.
            IPolygon3D Yline(double y) => Polygon3D.TryConstructRectangle(bounds.MinimumPoint.X - size, bounds.MaximumPoint.X + size, y, bounds.MinimumPoint.Y - size);

            IPolygon3D Xline(double x) => Polygon3D.TryConstructRectangle(x, bounds.MinimumPoint.X - size, bounds.MaximumPoint.Y + size, bounds.MinimumPoint.Y - size);

            // Each element may split into several pieces or vanish entirely, so the count can
            // differ from the mesh element count.
            IReadOnlyList<Element> Elements(IPolygon3D mask) => mesh.SelectMany(e => SubtractSplit(e, mask)).ToArray();

            // Zip pairs elements and element info by position and stops at the shorter sequence,
            // so surplus entries on either side are ignored.
            IReadOnlyList<Element> Mesh() => input.Mesh.Elements.Zip(input.ElementInfo,MapElements).ToArray();

            // Each piece adds area × E/Ebase × distance from the section centroid. For example,
            // area 2 with E twice the base and distance 3 adds 12. Math.Abs makes the total
            // non-negative whichever side of the cut remains.
            double Sum(IEnumerable<Element> elements, Cartesian dir) => Math.Abs(elements.Sum(e =>
            {
                return Q(e);
                double Q(Element element) => element.Area * element.E / input.BaseMaterial.E * (element.Centroid.XYZ(dir) - CentroidFor(dir));
            }));
            double CentroidFor(Cartesian dir) => dir is Cartesian.X ? input.Properties.CentroidX : input.Properties.CentroidY;

        }


        /// <summary>
        /// Corner points, area about global Z and centroid are fixed at construction, so the
        /// repeated reads in Sum don't recompute them.
        /// </summary>
        private class Element : IPoly
        {
            private readonly IReadOnlyList<IPoint3D> mCornerPoints;
            private readonly double mElasticity;
            private readonly double mArea;
            private readonly ImmutablePoint3D mCentroid;

            public Element(double e, IReadOnlyList<IPoint3D> cornerPoints)
            {
                mElasticity = e;
                mCornerPoints = cornerPoints.Select(pt => pt.ToImmutable()).ToImmutableArray();
                mArea = CornerPoints.Area(Vector3D.GlobalZ);
                mCentroid = CornerPoints.Centroid().ToImmutable();
            }

            public IReadOnlyList<IPoint3D> CornerPoints => mCornerPoints;
            public double E => mElasticity;
            public double Area => mArea;
            public ImmutablePoint3D Centroid => mCentroid;
            
        }
    }
}
