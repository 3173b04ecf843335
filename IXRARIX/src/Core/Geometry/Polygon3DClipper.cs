using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Geometry
{
	/// <summary>
	/// Boolean operations on polygons in the XY plane, done by Clipper2. Results bound material counter-clockwise;
	/// a clockwise result is a hole in the result that holds it. Pieces with no area are dropped.
	/// </summary>
	public class Polygon3DClipper
	{
		// Decimal places Clipper2 keeps (its most).
		private const int PRECISION = 8;

		public static Polygon3DClipper Default { get; } = new Polygon3DClipper();

		#region boolean operations

		/// <summary>
		/// False when the polygons share no area.
		/// </summary>
		public bool Intersect(IPolygon3D a, IPolygon3D b, out List<Polygon3D> results)
		{
			results = Run(ClipType.Intersection, a, b);
			return results.Count > 0;
		}

		/// <summary>
		/// a with b cut away. False when b takes nothing from a; results then holds a copy of a. A b that covers a leaves
		/// no results.
		/// </summary>
		public bool Subtract(IPolygon3D a, IPolygon3D b, out List<Polygon3D> results)
		{
			if (!HaveIntersection(a, b))
			{
				results = new List<Polygon3D> { new Polygon3D(a) };
				return false;
			}
			results = Run(ClipType.Difference, a, b);
			return true;
		}

		/// <summary>
		/// The union of a and b when it is one piece (with any holes it encloses); false, leaving results empty, when
		/// the polygons stay apart, or only touch and allowTouching is not set.
		/// </summary>
		public bool Merge(IPolygon3D a, IPolygon3D b, ref List<Polygon3D> results, bool allowTouching)
		{
			results = new List<Polygon3D>();
			if (!allowTouching && !HaveIntersection(a, b))
			{
				return false;
			}
			var union = Run(ClipType.Union, a, b);
			if (union.Count(p => !p.HasClockwiseOrdering) != 1)
			{
				return false;
			}
			results = union;
			return true;
		}

		/// <summary>
		/// The pieces of a left outside mask: a itself when mask misses it, none when mask covers it, null when either
		/// has fewer than three corners.
		/// </summary>
		public IReadOnlyList<IPoly> Subtract2(IPoly a, IPoly mask)
		{
			if (a.CornerPoints.Count < 3 || mask.CornerPoints.Count < 3)
			{
				return null;
			}
			if (!HaveIntersection(a, mask))
			{
				return new[] { a };
			}
			return Run(ClipType.Difference, a, mask);
		}

		#endregion

		#region relations

		/// <summary>
		/// Whether the polygons share area, more than a tolerance of the smaller one.
		/// </summary>
		public bool HaveIntersection(IPoly a, IPoly b)
		{
			if (!BoundsOverlap(a, b))
			{
				return false;
			}
			double common = Math.Abs(Clipper.Area(Clipper.Intersect(Paths(a), Paths(b), FillRule.NonZero, PRECISION)));
			return common > DoubleUtility.Tolerance * Math.Min(AreaOf(a), AreaOf(b));
		}

		/// <summary>
		/// Whether the boundaries meet, at a point or along a side, with no area in common.
		/// </summary>
		public bool Touch(IPolygon3D a, IPolygon3D b)
		{
			if (HaveIntersection(a, b))
			{
				return false;
			}
			double eps = Epsilon(a, b);
			return a.CornerPoints.Any(p => OnBoundary(p, b, eps)) || b.CornerPoints.Any(p => OnBoundary(p, a, eps));
		}

		/// <summary>
		/// Whether inner lies within outer; allowTouching lets inner's boundary meet outer's.
		/// </summary>
		public bool IsPolygonContained(IPolygon3D outer, IPolygon3D inner, bool allowTouching)
		{
			double eps = Epsilon(outer, inner);
			IBox3D o = outer.GetBounds(), i = inner.GetBounds();
			if (i.MinimumPoint.X < o.MinimumPoint.X - eps || i.MinimumPoint.Y < o.MinimumPoint.Y - eps
				|| i.MaximumPoint.X > o.MaximumPoint.X + eps || i.MaximumPoint.Y > o.MaximumPoint.Y + eps)
			{
				return false;
			}
			double outside = Math.Abs(Clipper.Area(Clipper.Difference(Paths(inner), Paths(outer), FillRule.NonZero, PRECISION)));
			if (outside > DoubleUtility.Tolerance * inner.Area)
			{
				return false;
			}
			return allowTouching
				|| (!inner.CornerPoints.Any(p => OnBoundary(p, outer, eps)) && !outer.CornerPoints.Any(p => OnBoundary(p, inner, eps)));
		}

		#endregion

		#region helpers

		private static List<Polygon3D> Run(ClipType operation, IPoly a, IPoly b)
		{
			var tree = new PolyTreeD();
			Clipper.BooleanOp(operation, Paths(a), Paths(b), tree, FillRule.NonZero, PRECISION);
			double smallest = DoubleUtility.Tolerance * Math.Min(AreaOf(a), AreaOf(b));
			var results = new List<Polygon3D>();
			Collect(tree, smallest, results);
			return results;
		}

		private static void Collect(PolyPathD node, double smallest, List<Polygon3D> results)
		{
			foreach (PolyPathD child in node)
			{
				// Corners left in the middle of a straight side, where two inputs met, are dropped.
				var corners = child.Polygon == null ? new PathD() : Clipper.TrimCollinear(child.Polygon, PRECISION, false);
				if (corners.Count > 2 && Math.Abs(Clipper.Area(corners)) > smallest)
				{
					var polygon = new Polygon3D(corners.Select(p => new Point3D(p.x, p.y)));
					if (polygon.HasClockwiseOrdering != child.IsHole)
					{
						polygon.ReverseCorners();
					}
					results.Add(polygon);
				}
				Collect(child, smallest, results);
			}
		}

		private static PathsD Paths(IPoly polygon)
		{
			return new PathsD { new PathD(polygon.CornerPoints.Select(p => new PointD(p.X, p.Y))) };
		}

		private static double AreaOf(IPoly polygon) => Math.Abs(polygon.CornerPoints.Area(Vector3D.GlobalZ));

		private static bool BoundsOverlap(IPoly a, IPoly b)
		{
			IBox3D p = a.CornerPoints.Bounds(), q = b.CornerPoints.Bounds();
			return p.MinimumPoint.X <= q.MaximumPoint.X && q.MinimumPoint.X <= p.MaximumPoint.X
				&& p.MinimumPoint.Y <= q.MaximumPoint.Y && q.MinimumPoint.Y <= p.MaximumPoint.Y;
		}

		private static double Epsilon(IPolygon3D a, IPolygon3D b)
		{
			return DoubleUtility.Tolerance * Math.Max(1.0, Math.Max(a.GetBounds().MaximumSize(), b.GetBounds().MaximumSize()));
		}

		private static bool OnBoundary(IPoint3D point, IPolygon3D polygon, double eps)
		{
			var corners = polygon.CornerPoints;
			for (int i = 0; i < corners.Count; ++i)
			{
				if (Polygon3D.DistanceToSide(point, corners[i], corners[(i + 1) % corners.Count]) <= eps)
				{
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
