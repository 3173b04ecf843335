using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Engineering.MeshResults
{
	/// <summary>
	/// A result field over a mesh: four values per element, one at each node, in element order.
	/// </summary>
	public class MeshResult
	{
		private readonly Mesh mMesh;
		private readonly Lazy<double[]> mBlended;

		public MeshResult(Mesh mesh, ImmutableList<QuadResult> results)
		{
			Debugging.AssertObject(mesh, nameof(mesh) + " sent to " + nameof(MeshResult));
			Debugging.AssertObject(results, nameof(results) + " sent to " + nameof(MeshResult));
			Debugging.AssertCondition(mesh.ElementCount == results.Count, "one result per element in " + nameof(MeshResult));
			mMesh = mesh;
			Results = results;
			Min = results.Count == 0 ? 0.0 : results.Min(q => q.Min());
			Max = results.Count == 0 ? 0.0 : results.Max(q => q.Max());
			mBlended = new Lazy<double[]>(Blend);
		}

		public ImmutableList<QuadResult> Results { get; }

		public double Min { get; }

		public double Max { get; }

		public double Value(int element, int node)
		{
			return Results[element][node];
		}

		/// <summary>
		/// With blend, the mean of the values all elements meeting at the node give it.
		/// </summary>
		public double Value(int element, int node, bool blend)
		{
			return blend ? mBlended.Value[mMesh.Element(element).Node(node).Index] : Value(element, node);
		}

		/// <summary>
		/// The value interpolated inside the element holding the point (in the XY plane, its sides
		/// included), or null when no element holds it.
		/// </summary>
		public double? ValueAtPoint(IPoint3D point)
		{
			if (point == null)
			{
				return null;
			}
			for (int e = 0; e < mMesh.ElementCount; e++)
			{
				MeshElement element = mMesh.Element(e);
				if (new Polygon3D(element.CornerPoints).IsPointContained(point, true))
				{
					double[] n = QuadShape.Functions(element.CornerPoints, point.X, point.Y);
					return Enumerable.Range(0, 4).Sum(i => n[i] * Results[e][i]);
				}
			}
			return null;
		}

		private double[] Blend()
		{
			double[] sum = new double[mMesh.NodeCount];
			int[] count = new int[mMesh.NodeCount];
			for (int e = 0; e < mMesh.ElementCount; e++)
			{
				for (int i = 0; i < 4; i++)
				{
					int node = mMesh.Element(e).Node(i).Index;
					sum[node] += Results[e][i];
					count[node]++;
				}
			}
			return sum.Select((s, i) => count[i] > 0 ? s / count[i] : 0.0).ToArray();
		}
	}

	/// <summary>
	/// Bilinear shape functions of a four-node quadrilateral.
	/// </summary>
	internal static class QuadShape
	{
		/// <summary>
		/// The shape function values at the global point (x, y), found by inverting the bilinear map.
		/// </summary>
		public static double[] Functions(IReadOnlyList<IPoint3D> corners, double x, double y)
		{
			double[] sx = { -1, 1, 1, -1 }, sy = { -1, -1, 1, 1 };
			double xi = 0.0, eta = 0.0;
			double[] n = new double[4];
			for (int iteration = 0; iteration < 20; iteration++)
			{
				double fx = -x, fy = -y, a = 0, b = 0, c = 0, d = 0;
				for (int i = 0; i < 4; i++)
				{
					n[i] = 0.25 * (1 + sx[i] * xi) * (1 + sy[i] * eta);
					fx += n[i] * corners[i].X;
					fy += n[i] * corners[i].Y;
					a += 0.25 * sx[i] * (1 + sy[i] * eta) * corners[i].X;
					b += 0.25 * sy[i] * (1 + sx[i] * xi) * corners[i].X;
					c += 0.25 * sx[i] * (1 + sy[i] * eta) * corners[i].Y;
					d += 0.25 * sy[i] * (1 + sx[i] * xi) * corners[i].Y;
				}
				double det = a * d - b * c;
				if (det == 0.0)
				{
					break;
				}
				double dxi = (d * fx - b * fy) / det, deta = (-c * fx + a * fy) / det;
				xi -= dxi;
				eta -= deta;
				if (Math.Abs(dxi) + Math.Abs(deta) < 1e-12)
				{
					break;
				}
			}
			for (int i = 0; i < 4; i++)
			{
				n[i] = 0.25 * (1 + sx[i] * xi) * (1 + sy[i] * eta);
			}
			return n;
		}
	}
}
