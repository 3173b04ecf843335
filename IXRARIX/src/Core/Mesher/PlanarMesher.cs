using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// One region to mesh in plane coordinates: an outline, its holes and the outlines of the
	/// areas embedded in it. Embedded outlines only constrain the mesh so that no element crosses
	/// them.
	/// </summary>
	internal class PlanarRegion
	{
		public double[][] Outline { get; set; }

		public List<double[][]> Holes { get; } = new List<double[][]>();

		public List<double[][]> Embedded { get; } = new List<double[][]>();

		/// <summary>
		/// Largest length of a boundary segment piece; 0 means no limit beyond the element size.
		/// </summary>
		public double SegmentSpacing { get; set; }

		public bool Contains(double x, double y)
		{
			return Inside(Outline, x, y) && !Holes.Any(h => Inside(h, x, y));
		}

		/// <summary>
		/// Even-odd ray test; loop[0] holds the x values and loop[1] the y values.
		/// </summary>
		public static bool Inside(double[][] loop, double x, double y)
		{
			double[] lx = loop[0], ly = loop[1];
			bool inside = false;
			for (int i = 0, j = lx.Length - 1; i < lx.Length; j = i++)
			{
				if ((ly[i] > y) != (ly[j] > y) && x < (lx[j] - lx[i]) * (y - ly[i]) / (ly[j] - ly[i]) + lx[i])
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}

	/// <summary>
	/// Meshes regions into four-node quadrilaterals: the boundaries are divided to the local
	/// feature size, a triangular lattice fills the inside, a Delaunay triangulation is made to
	/// conform to every boundary segment, poor triangles get their circumcentres added, interior
	/// nodes are smoothed, and each triangle is finally split into three quadrilaterals.
	/// </summary>
	internal class PlanarMesher
	{
		private List<PlanarRegion> mRegions;
		private readonly double mMaxQuadArea;
		private readonly double mMinAngle;
		private readonly Action mCheckCancel;
		private readonly List<double> mSegX = new List<double>();
		private readonly List<double> mSegY = new List<double>();
		private readonly Dictionary<long, List<int>> mGrid = new Dictionary<long, List<int>>();
		private double mCell;

		public PlanarMesher(IEnumerable<PlanarRegion> regions, double maxQuadArea, double minAngleDegrees, Action checkCancel)
		{
			mRegions = regions.ToList();
			mMaxQuadArea = maxQuadArea;
			mMinAngle = minAngleDegrees * Math.PI / 180.0;
			mCheckCancel = checkCancel ?? (() => { });
		}

		public double[] NodeX { get; private set; }

		public double[] NodeY { get; private set; }

		/// <summary>
		/// Node indices of each quadrilateral, counter-clockwise.
		/// </summary>
		public int[][] Quads { get; private set; }

		public bool Run(double tolerance)
		{
			var loops = mRegions.SelectMany(Loops).ToList();
			if (loops.Count == 0 || loops.Any(l => l[0].Length < 3) || !(mMaxQuadArea > 0.0))
			{
				return false;
			}

			// Work in coordinates scaled to a unit box so that the predicates see similar magnitudes.
			double minX = loops.Min(l => l[0].Min()), maxX = loops.Max(l => l[0].Max());
			double minY = loops.Min(l => l[1].Min()), maxY = loops.Max(l => l[1].Max());
			double scale = Math.Max(maxX - minX, maxY - minY);
			if (!(scale > 0.0))
			{
				return false;
			}
			double Sx(double x) => (x - minX) / scale;
			double Sy(double y) => (y - minY) / scale;
			// The caller's regions stay as they are; the mesher works on scaled copies.
			mRegions = mRegions.Select(r =>
			{
				var copy = new PlanarRegion { Outline = Scaled(r.Outline, Sx, Sy), SegmentSpacing = r.SegmentSpacing / scale };
				copy.Holes.AddRange(r.Holes.Select(h => Scaled(h, Sx, Sy)));
				copy.Embedded.AddRange(r.Embedded.Select(h => Scaled(h, Sx, Sy)));
				return copy;
			}).ToList();
			double tol = Math.Max(tolerance / scale, 1e-12);
			// Three quadrilaterals come from each triangle; h is the side of an equilateral triangle
			// of that area.
			double h = Math.Sqrt(4.0 * 3.0 * mMaxQuadArea / (scale * scale) / Math.Sqrt(3.0));
			h = Math.Min(h, 0.5);

			var tri = new Triangulator(0.0, 0.0, (maxX - minX) / scale, (maxY - minY) / scale, tol);
			var segments = new List<(int A, int B)>();
			var constrained = new HashSet<int>();
			BuildSegmentGrid(mRegions.SelectMany(Loops), h);

			foreach (PlanarRegion r in mRegions)
			{
				foreach (double[][] loop in Loops(r))
				{
					if (!AddLoop(tri, loop, r.SegmentSpacing, h, tol, segments, constrained))
					{
						return false;
					}
					mCheckCancel();
				}
			}

			// Interior lattice, kept clear of the boundary so that no sliver is made beside it.
			double dy = h * Math.Sqrt(3.0) / 2.0;
			double wx = (maxX - minX) / scale, wy = (maxY - minY) / scale;
			for (int j = 0; (j + 0.5) * dy < wy; j++)
			{
				double y = (j + 0.5) * dy;
				for (double x = (j % 2 == 0 ? 0.25 : 0.75) * h; x < wx; x += h)
				{
					if (InDomain(x, y) && SegmentDistance(x, y, h) > 0.6 * h)
					{
						tri.Insert(x, y);
					}
				}
				mCheckCancel();
			}

			if (!Conform(tri, segments, constrained))
			{
				return false;
			}
			Refine(tri, segments, constrained, h);
			List<int[]> triangles = Kept(tri);
			if (triangles.Count == 0)
			{
				return false;
			}
			Smooth(tri, triangles, constrained);
			SplitToQuads(tri, triangles, scale, minX, minY);
			return true;
		}

		private static IEnumerable<double[][]> Loops(PlanarRegion region)
		{
			return new[] { region.Outline }.Concat(region.Holes).Concat(region.Embedded);
		}

		private static double[][] Scaled(double[][] loop, Func<double, double> sx, Func<double, double> sy)
		{
			return new[] { loop[0].Select(sx).ToArray(), loop[1].Select(sy).ToArray() };
		}

		private bool InDomain(double x, double y)
		{
			return mRegions.Any(r => r.Contains(x, y));
		}

		private bool AddLoop(Triangulator tri, double[][] loop, double spacing, double h, double tol, List<(int, int)> segments, HashSet<int> constrained)
		{
			double[] lx = loop[0], ly = loop[1];
			int n = lx.Length;
			int first = -1, previous = -1;
			for (int i = 0; i < n; i++)
			{
				double x0 = lx[i], y0 = ly[i], x1 = lx[(i + 1) % n], y1 = ly[(i + 1) % n];
				double length = Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
				if (length <= tol)
				{
					continue;
				}
				// The piece length follows the local feature size: half the gap to the nearest
				// boundary that does not touch this segment.
				double s = h;
				if (spacing > 0.0)
				{
					s = Math.Min(s, spacing);
				}
				double gap = FeatureGap(x0, y0, x1, y1, h, tol);
				s = Math.Max(Math.Min(s, 0.5 * gap), Math.Max(20.0 * tol, h / 200.0));
				int pieces = Math.Max(1, (int)Math.Ceiling(length / s - 1e-9));
				for (int k = 0; k < pieces; k++)
				{
					double t = (double)k / pieces;
					int v = tri.Insert(x0 + t * (x1 - x0), y0 + t * (y1 - y0));
					if (v < 0)
					{
						return false;
					}
					constrained.Add(v);
					if (first < 0)
					{
						first = v;
					}
					else if (v != previous)
					{
						segments.Add((previous, v));
					}
					previous = v;
				}
			}
			if (first >= 0 && previous != first)
			{
				segments.Add((previous, first));
			}
			return true;
		}

		private void BuildSegmentGrid(IEnumerable<double[][]> loops, double h)
		{
			mCell = h;
			foreach (double[][] loop in loops)
			{
				double[] lx = loop[0], ly = loop[1];
				for (int i = 0; i < lx.Length; i++)
				{
					int j = (i + 1) % lx.Length;
					int id = mSegX.Count / 2;
					mSegX.Add(lx[i]); mSegX.Add(lx[j]);
					mSegY.Add(ly[i]); mSegY.Add(ly[j]);
					double length = Math.Sqrt((lx[j] - lx[i]) * (lx[j] - lx[i]) + (ly[j] - ly[i]) * (ly[j] - ly[i]));
					int steps = (int)Math.Ceiling(length / (0.5 * h)) + 1;
					var cells = new HashSet<long>();
					for (int k = 0; k <= steps; k++)
					{
						double t = (double)k / steps;
						long cx = (long)Math.Floor((lx[i] + t * (lx[j] - lx[i])) / h);
						long cy = (long)Math.Floor((ly[i] + t * (ly[j] - ly[i])) / h);
						cells.Add(Key(cx, cy));
					}
					foreach (long c in cells)
					{
						if (!mGrid.TryGetValue(c, out List<int> list))
						{
							mGrid[c] = list = new List<int>();
						}
						list.Add(id);
					}
				}
			}
		}

		private static long Key(long cx, long cy) => (cx << 32) ^ (cy & 0xffffffffL);

		private IEnumerable<int> NearSegments(double minX, double minY, double maxX, double maxY)
		{
			var seen = new HashSet<int>();
			for (long cx = (long)Math.Floor(minX / mCell); cx <= (long)Math.Floor(maxX / mCell); cx++)
			{
				for (long cy = (long)Math.Floor(minY / mCell); cy <= (long)Math.Floor(maxY / mCell); cy++)
				{
					if (mGrid.TryGetValue(Key(cx, cy), out List<int> list))
					{
						foreach (int s in list)
						{
							if (seen.Add(s))
							{
								yield return s;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Distance from a point to the nearest boundary segment, looked for within the radius.
		/// </summary>
		private double SegmentDistance(double x, double y, double radius)
		{
			double best = double.MaxValue;
			foreach (int s in NearSegments(x - radius, y - radius, x + radius, y + radius))
			{
				best = Math.Min(best, PointSegment(x, y, mSegX[2 * s], mSegY[2 * s], mSegX[2 * s + 1], mSegY[2 * s + 1]));
			}
			return best;
		}

		/// <summary>
		/// Smallest distance from a segment to the boundary segments that share no end point with
		/// it, looked for within 2h (a larger gap does not matter).
		/// </summary>
		private double FeatureGap(double x0, double y0, double x1, double y1, double h, double tol)
		{
			double best = 2.0 * h;
			double r = 2.0 * h;
			foreach (int s in NearSegments(Math.Min(x0, x1) - r, Math.Min(y0, y1) - r, Math.Max(x0, x1) + r, Math.Max(y0, y1) + r))
			{
				double ax = mSegX[2 * s], ay = mSegY[2 * s], bx = mSegX[2 * s + 1], by = mSegY[2 * s + 1];
				if (Near(ax, ay, x0, y0, tol) || Near(ax, ay, x1, y1, tol) || Near(bx, by, x0, y0, tol) || Near(bx, by, x1, y1, tol))
				{
					continue;
				}
				// Only boundaries across the segment count; those lying ahead along it (the next
				// pieces of a curve) do not make the wall thin.
				double length = Dist(x0, y0, x1, y1);
				double tx = (x1 - x0) / length, ty = (y1 - y0) / length;
				double d = best;
				for (int k = 0; k <= 2; k++)
				{
					double px = x0 + 0.5 * k * (x1 - x0), py = y0 + 0.5 * k * (y1 - y0);
					var (qx, qy) = Closest(px, py, ax, ay, bx, by);
					double gap = Dist(px, py, qx, qy);
					// A boundary meeting the segment (a T-junction of touching areas) is no gap.
					if (gap > 100.0 * tol && Math.Abs((qx - px) * tx + (qy - py) * ty) <= 0.7 * gap)
					{
						d = Math.Min(d, gap);
					}
				}
				best = Math.Min(best, d);
			}
			return best;
		}

		private static bool Near(double ax, double ay, double bx, double by, double tol)
		{
			return Math.Abs(ax - bx) <= tol && Math.Abs(ay - by) <= tol;
		}

		private static double PointSegment(double px, double py, double ax, double ay, double bx, double by)
		{
			var (qx, qy) = Closest(px, py, ax, ay, bx, by);
			return Dist(px, py, qx, qy);
		}

		private static (double X, double Y) Closest(double px, double py, double ax, double ay, double bx, double by)
		{
			double dx = bx - ax, dy = by - ay;
			double len2 = dx * dx + dy * dy;
			double t = len2 > 0.0 ? Math.Max(0.0, Math.Min(1.0, ((px - ax) * dx + (py - ay) * dy) / len2)) : 0.0;
			return (ax + t * dx, ay + t * dy);
		}

		/// <summary>
		/// Splits every boundary piece missing from the triangulation until all are edges of it:
		/// at a boundary node lying on the piece (where the sides of touching areas overlap), or
		/// else at its midpoint.
		/// </summary>
		private bool Conform(Triangulator tri, List<(int A, int B)> segments, HashSet<int> constrained)
		{
			for (int pass = 0; pass < 60; pass++)
			{
				mCheckCancel();
				HashSet<long> edges = tri.Edges();
				var cells = new Dictionary<long, List<int>>();
				foreach (int v in constrained)
				{
					long key = Key((long)Math.Floor(tri.X(v) / mCell), (long)Math.Floor(tri.Y(v) / mCell));
					if (!cells.TryGetValue(key, out List<int> list))
					{
						cells[key] = list = new List<int>();
					}
					list.Add(v);
				}
				var next = new List<(int, int)>();
				var added = new List<int>();
				bool changed = false;
				foreach (var (a, b) in segments)
				{
					if (edges.Contains(Triangulator.EdgeKey(a, b)))
					{
						next.Add((a, b));
						continue;
					}
					int m = OnSegment(tri, cells, a, b);
					if (m < 0)
					{
						m = tri.Insert(0.5 * (tri.X(a) + tri.X(b)), 0.5 * (tri.Y(a) + tri.Y(b)));
						if (m < 0 || m == a || m == b)
						{
							return false;
						}
						added.Add(m);
					}
					next.Add((a, m));
					next.Add((m, b));
					changed = true;
				}
				segments.Clear();
				segments.AddRange(next.Distinct());
				constrained.UnionWith(added);
				if (!changed)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A boundary node lying strictly inside the piece a-b, or -1.
		/// </summary>
		private int OnSegment(Triangulator tri, Dictionary<long, List<int>> cells, int a, int b)
		{
			double ax = tri.X(a), ay = tri.Y(a), bx = tri.X(b), by = tri.Y(b);
			double length = Dist(ax, ay, bx, by);
			for (long cx = (long)Math.Floor(Math.Min(ax, bx) / mCell); cx <= (long)Math.Floor(Math.Max(ax, bx) / mCell); cx++)
			{
				for (long cy = (long)Math.Floor(Math.Min(ay, by) / mCell); cy <= (long)Math.Floor(Math.Max(ay, by) / mCell); cy++)
				{
					if (!cells.TryGetValue(Key(cx, cy), out List<int> list))
					{
						continue;
					}
					foreach (int v in list)
					{
						double t = ((tri.X(v) - ax) * (bx - ax) + (tri.Y(v) - ay) * (by - ay)) / (length * length);
						if (v != a && v != b && t > 1e-9 && t < 1.0 - 1e-9 && PointSegment(tri.X(v), tri.Y(v), ax, ay, bx, by) <= 1e-6 * length)
						{
							return v;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Adds the circumcentre of kept triangles whose smallest angle is below the quality limit
		/// or that are far too large, where the circumcentre lies inside and clear of the boundary.
		/// </summary>
		private void Refine(Triangulator tri, List<(int A, int B)> segments, HashSet<int> constrained, double h)
		{
			double maxArea = 2.0 * Math.Sqrt(3.0) / 4.0 * h * h;
			for (int pass = 0; pass < 6; pass++)
			{
				mCheckCancel();
				var candidates = new List<(double X, double Y, double Radius, double Quality)>();
				foreach (int[] t in Kept(tri))
				{
					double ax = tri.X(t[0]), ay = tri.Y(t[0]), bx = tri.X(t[1]), by = tri.Y(t[1]), cx = tri.X(t[2]), cy = tri.Y(t[2]);
					double area = 0.5 * ((bx - ax) * (cy - ay) - (by - ay) * (cx - ax));
					double la = Dist(bx, by, cx, cy), lb = Dist(ax, ay, cx, cy), lc = Dist(ax, ay, bx, by);
					double shortest = Math.Min(la, Math.Min(lb, lc));
					double radius = la * lb * lc / (4.0 * area);
					// sin(minimum angle) = shortest / (2 R)
					double quality = shortest / (2.0 * radius);
					if (quality >= Math.Sin(mMinAngle) && area <= maxArea)
					{
						continue;
					}
					double d = 2.0 * ((bx - ax) * (cy - ay) - (by - ay) * (cx - ax));
					double ux = ax + ((cy - ay) * ((bx - ax) * (bx - ax) + (by - ay) * (by - ay)) - (by - ay) * ((cx - ax) * (cx - ax) + (cy - ay) * (cy - ay))) / d;
					double uy = ay + ((bx - ax) * ((cx - ax) * (cx - ax) + (cy - ay) * (cy - ay)) - (cx - ax) * ((bx - ax) * (bx - ax) + (by - ay) * (by - ay))) / d;
					if (InDomain(ux, uy) && SegmentDistance(ux, uy, h) > 0.5 * Math.Min(shortest * 2.0, h))
					{
						candidates.Add((ux, uy, radius, quality));
					}
				}
				// Neighbouring triangles often share nearly the same circumcentre (two halves of a
				// rectangle share it exactly); inserting both would make a tiny edge and new poor
				// triangles around it, pass after pass. The worst triangles go first, and a centre
				// closer than half its circumradius (or h) to one already taken in this pass is left out.
				var centres = new List<(double X, double Y)>();
				var taken = new Dictionary<long, List<int>>();
				foreach (var c in candidates.OrderBy(c => c.Quality))
				{
					double spacing = 0.5 * Math.Min(c.Radius, h);
					long cx = (long)Math.Floor(c.X / mCell), cy = (long)Math.Floor(c.Y / mCell);
					bool crowded = false;
					for (long i = cx - 1; i <= cx + 1 && !crowded; i++)
					{
						for (long j = cy - 1; j <= cy + 1 && !crowded; j++)
						{
							crowded = taken.TryGetValue(Key(i, j), out List<int> list) && list.Any(k => Dist(c.X, c.Y, centres[k].X, centres[k].Y) < spacing);
						}
					}
					if (crowded)
					{
						continue;
					}
					if (!taken.TryGetValue(Key(cx, cy), out List<int> cell))
					{
						taken[Key(cx, cy)] = cell = new List<int>();
					}
					cell.Add(centres.Count);
					centres.Add((c.X, c.Y));
				}
				if (centres.Count == 0)
				{
					return;
				}
				foreach (var (x, y) in centres)
				{
					tri.Insert(x, y);
				}
				Conform(tri, segments, constrained);
			}
		}

		private static double Dist(double ax, double ay, double bx, double by) => Math.Sqrt((ax - bx) * (ax - bx) + (ay - by) * (ay - by));

		private List<int[]> Kept(Triangulator tri)
		{
			return tri.Triangles().Where(t => InDomain((tri.X(t[0]) + tri.X(t[1]) + tri.X(t[2])) / 3.0, (tri.Y(t[0]) + tri.Y(t[1]) + tri.Y(t[2])) / 3.0)).ToList();
		}

		/// <summary>
		/// Moves each unconstrained node toward the mean of its neighbours while every triangle
		/// around it stays well shaped.
		/// </summary>
		private static void Smooth(Triangulator tri, List<int[]> triangles, HashSet<int> constrained)
		{
			var around = new Dictionary<int, List<int[]>>();
			foreach (int[] t in triangles)
			{
				foreach (int v in t)
				{
					if (!around.TryGetValue(v, out List<int[]> list))
					{
						around[v] = list = new List<int[]>();
					}
					list.Add(t);
				}
			}
			for (int pass = 0; pass < 3; pass++)
			{
				foreach (var (v, list) in around)
				{
					if (constrained.Contains(v))
					{
						continue;
					}
					var neighbours = list.SelectMany(t => t).Where(n => n != v).Distinct().ToList();
					double ox = tri.X(v), oy = tri.Y(v);
					double worst = list.Min(t => Quality(tri, t));
					tri.Move(v, neighbours.Average(n => tri.X(n)), neighbours.Average(n => tri.Y(n)));
					if (list.Min(t => Quality(tri, t)) < worst)
					{
						tri.Move(v, ox, oy);
					}
				}
			}
		}

		/// <summary>
		/// Twice the area over the sum of squared sides, scaled to 1 for an equilateral triangle and
		/// negative when inverted.
		/// </summary>
		private static double Quality(Triangulator tri, int[] t)
		{
			double ax = tri.X(t[0]), ay = tri.Y(t[0]), bx = tri.X(t[1]), by = tri.Y(t[1]), cx = tri.X(t[2]), cy = tri.Y(t[2]);
			double area2 = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
			double sides = (bx - ax) * (bx - ax) + (by - ay) * (by - ay) + (cx - bx) * (cx - bx) + (cy - by) * (cy - by) + (ax - cx) * (ax - cx) + (ay - cy) * (ay - cy);
			return 2.0 * Math.Sqrt(3.0) * area2 / sides;
		}

		/// <summary>
		/// Splits each triangle into three quadrilaterals through its centroid and edge midpoints,
		/// sharing midpoint nodes between neighbours, and returns to the caller's coordinates.
		/// </summary>
		private void SplitToQuads(Triangulator tri, List<int[]> triangles, double scale, double minX, double minY)
		{
			var xs = new List<double>();
			var ys = new List<double>();
			var corner = new Dictionary<int, int>();
			var middle = new Dictionary<long, int>();
			int Add(double x, double y)
			{
				xs.Add(minX + x * scale);
				ys.Add(minY + y * scale);
				return xs.Count - 1;
			}
			int Corner(int v) => corner.TryGetValue(v, out int i) ? i : corner[v] = Add(tri.X(v), tri.Y(v));
			int Middle(int a, int b)
			{
				long key = Triangulator.EdgeKey(a, b);
				return middle.TryGetValue(key, out int i) ? i : middle[key] = Add(0.5 * (tri.X(a) + tri.X(b)), 0.5 * (tri.Y(a) + tri.Y(b)));
			}

			var quads = new List<int[]>();
			foreach (int[] t in triangles)
			{
				int a = Corner(t[0]), b = Corner(t[1]), c = Corner(t[2]);
				int ab = Middle(t[0], t[1]), bc = Middle(t[1], t[2]), ca = Middle(t[2], t[0]);
				int g = Add((tri.X(t[0]) + tri.X(t[1]) + tri.X(t[2])) / 3.0, (tri.Y(t[0]) + tri.Y(t[1]) + tri.Y(t[2])) / 3.0);
				quads.Add(new[] { a, ab, g, ca });
				quads.Add(new[] { b, bc, g, ab });
				quads.Add(new[] { c, ca, g, bc });
			}
			NodeX = xs.ToArray();
			NodeY = ys.ToArray();
			Quads = quads.ToArray();
		}
	}
}
