using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// Builds the solid picture of flat areas: each area extruded from z = 0 down to z = -depth,
	/// with its holes open.
	/// </summary>
	public static class CreateMeshGeometry
	{
		public static MeshGeometry3D Create(IEnumerable<MeshArea> areas, double depth)
		{
			var positions = new Point3DCollection();
			var indices = new Int32Collection();
			foreach (MeshArea area in areas)
			{
				var region = new PlanarRegion { Outline = Loop(area.Boundary, false) };
				region.Holes.AddRange(area.Holes.Select(h => Loop(h, true)));
				var mesher = new PlanarMesher(new[] { region }, area.Boundary.Area, 0.0, null);
				if (mesher.Run(1e-9 * System.Math.Max(area.Boundary.MaximumLengthX, area.Boundary.MaximumLengthY)))
				{
					int first = positions.Count;
					int count = mesher.NodeX.Length;
					for (int i = 0; i < count; i++)
					{
						positions.Add(new Point3D(mesher.NodeX[i], mesher.NodeY[i], 0.0));
					}
					for (int i = 0; i < count; i++)
					{
						positions.Add(new Point3D(mesher.NodeX[i], mesher.NodeY[i], -depth));
					}
					foreach (int[] q in mesher.Quads)
					{
						// The top faces +z, the bottom -z.
						foreach (int k in new[] { q[0], q[1], q[2], q[0], q[2], q[3] })
						{
							indices.Add(first + k);
						}
						foreach (int k in new[] { q[0], q[2], q[1], q[0], q[3], q[2] })
						{
							indices.Add(first + count + k);
						}
					}
				}
				foreach (double[][] loop in new[] { region.Outline }.Concat(region.Holes))
				{
					AddWalls(loop, depth, positions, indices);
				}
			}
			return new MeshGeometry3D { Positions = positions, TriangleIndices = indices };
		}

		/// <summary>
		/// The loop's corners, counter-clockwise for an outline and clockwise for a hole, so that
		/// the material lies on the left of each side.
		/// </summary>
		private static double[][] Loop(IPolygon3D polygon, bool clockwise)
		{
			IPolygon3D oriented = polygon.ReverseIf(polygon.HasClockwiseOrdering != clockwise);
			return new[] { oriented.CornerPoints.Select(p => p.X).ToArray(), oriented.CornerPoints.Select(p => p.Y).ToArray() };
		}

		private static void AddWalls(double[][] loop, double depth, Point3DCollection positions, Int32Collection indices)
		{
			double[] x = loop[0], y = loop[1];
			for (int i = 0; i < x.Length; i++)
			{
				int j = (i + 1) % x.Length;
				int first = positions.Count;
				positions.Add(new Point3D(x[i], y[i], 0.0));
				positions.Add(new Point3D(x[i], y[i], -depth));
				positions.Add(new Point3D(x[j], y[j], -depth));
				positions.Add(new Point3D(x[j], y[j], 0.0));
				foreach (int k in new[] { 0, 1, 2, 0, 2, 3 })
				{
					indices.Add(first + k);
				}
			}
		}
	}
}
