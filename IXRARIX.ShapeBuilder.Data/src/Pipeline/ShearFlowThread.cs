/*
 * For each part and each custom cut line, computes the first moment of area about the section
 * centroid and the shear flow V·Q/I it produces. DoIt rebuilds the mesh as modulus-weighted
 * elements. For a cut line it clips away a large rectangle on one side of the cut and sums the
 * moments of what remains. Part moments come from SimpleCalculator, and both kinds share the Fv
 * helper, with the shears resolved through the principal angle.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
	public class ShearFlowThread : SBThread<ShearFlowInput, ShearFlowResult>
	{
		public static ShearFlowThread Instance => mInstance.Value;

		private ShearFlowThread() { }
		/// <summary>
		/// Lazily created single instance, shared by all callers.
		/// </summary>
		private static readonly Lazy<ShearFlowThread> mInstance = new Lazy<ShearFlowThread>(
			() => new ShearFlowThread()
		);

		protected override ShearFlowResult MakeFaultedTask(PipelineError error)
		{
			return new ShearFlowResult(error);
		}

		protected override ShearFlowResult DoIt(
			ShearFlowInput input,
			EventTaskProgress progress,
			CancellationToken cancel)
		{
			var bounds = input.Mesh.Nodes.Bounds();
			// Masks extend this far beyond the mesh bounds on their outer sides, so each cut
			// rectangle overhangs the whole section.
			var size = bounds.MaximumSize();

			var mesh = MakeMesh();

			var (ix, iy) = (input.Properties.Ix, input.Properties.Iy);

			input.Load.GlobalShears(input.Properties.PrincipalAngle, out var vx, out var vy);

			var resultsByPart = input.Parts.Select(part =>
			{
				SimpleCalculator.CalculateQ(
					part.Flat,
					input.BaseMaterial.E,
					input.Properties.CentroidX,
					input.Properties.CentroidY,
					out var qx,
					out var qy
				);

				var (fvx, fvy) = Fv(qx, qy);

				return new ShearFlowPart(part.Name, qx, qy, fvx, fvy);
			});

			var resultsByXLocation = input.CustomLocations.XLocations.Select(
				(x, i) => MakeLine("X", i, x, MaskX(x))
			);

			var resultsByYLocation = input.CustomLocations.YLocations.Select(
				(y, i) => MakeLine("Y", i, y, MaskY(y))
			);

			// The part and line queries are deferred, so all Q values are computed here.
			var results = resultsByPart.Concat(resultsByXLocation).Concat(resultsByYLocation).ToImmutableList();

			return new ShearFlowResult(results);

			ShearFlowPart MakeLine(string prefix, int i, double value, IPolygon3D mask)
			{
				var currentSegment = MaskMesh(mask);

				var qx = Q(currentSegment, Cartesian.Y);
				var qy = Q(currentSegment, Cartesian.X);

				var (fvx, fvy) = Fv(qx, qy);
				// Labels count from 1, so the first X location is X1.
				return new ShearFlowLine($"{prefix}{++i}", value, qx, qy, fvx, fvy);
			}

			(double fvx, double fvy) Fv(double qx, double qy)
			{
				// Pairs vx with qy and iy. For example, vx 1000, qy 2 and iy 4 give fvx 500.
				var fvx = ShearFlowThread.Fv(vx, qy, iy);
				var fvy = ShearFlowThread.Fv(vy, qx, ix);
				return (fvx, fvy);
			}

			IPolygon3D MaskY(double y)
			{
				var p0 = bounds.MinimumPoint.X - size;
				var p1 = bounds.MaximumPoint.X + size;
				var p2 = bounds.MinimumPoint.Y - size;
				return Polygon3D.TryConstructRectangle(p0, p1, y, p2);
			}

			IPolygon3D MaskX(double x)
			{
				var y0 = bounds.MinimumPoint.Y - size;
				var y1 = bounds.MaximumPoint.Y + size;
				var x0 = bounds.MinimumPoint.X - size;
				// The rectangle runs from the cut x to size past the minimum X, over the padded Y
				// range.
				return Polygon3D.TryConstructRectangle(x, x0, y1, y0);
			}

			IReadOnlyList<Element> MaskMesh(IPolygon3D mask)
			{
				var maskedMesh = mesh.SelectMany(e => Subtract(e, mask)).ToArray();
				return maskedMesh;
			}

			IReadOnlyList<Element> MakeMesh()
			{
				var elements = input.Mesh.Elements
					.Zip(input.ElementInfo, (a, b) => new Element(b.Material.E, a.CornerPoints));
				return elements.ToArray();
			}

			double Q(IEnumerable<Element> elements, Cartesian dir)
			{
				var q = elements.Sum(
					e => e.Area * e.E / input.BaseMaterial.E * (e.Centroid.XYZ(dir) - CentroidOf(dir))
				);
				return Math.Abs(q);
			}

			double CentroidOf(Cartesian dir) =>
				dir != Cartesian.X ? input.Properties.CentroidY : input.Properties.CentroidX;
		}

		internal static double Fv(double v, double q, double i) => v * q / i;

		private class Element : IPoly
		{
			public Element(double e, IReadOnlyList<IPoint3D> cornerPoints)
			{
				E = e;
				CornerPoints = cornerPoints
					.Select(pt => pt.ToImmutable())
					.ToImmutableArray();
				Area = CornerPoints.Area(Vector3D.GlobalZ);
				Centroid = CornerPoints.Centroid().ToImmutable();
			}

			public IReadOnlyList<IPoint3D> CornerPoints { get; }
			public double E { get; }
			public double Area { get; }
			public ImmutablePoint3D Centroid { get; }
		}

		private static IEnumerable<Element> Subtract(
			Element a,
			IPoly mask)
		{
			var result = Polygon3DClipper.Default.Subtract2(a, mask);
			// Pieces that come back as plain polygons are rebuilt as Elements with the original
			// modulus. A null clip result throws.
			var newElements = result?.Select(x =>
				x as Element ?? new Element(a.E, x.CornerPoints)
			);
			return newElements ?? throw new IXRARIXException("Subtraction Failed");
		}
	}
}
