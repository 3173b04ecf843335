using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Geometry
{
	/// <summary>
	/// A closed polygon given by its corners; the side from the last corner back to the first is implied.
	/// </summary>
	public class Polygon3D : IPolygon3D
	{
		private List<Point3D> mCorners;

		public Polygon3D()
		{
			mCorners = new List<Point3D>();
		}

		public Polygon3D(IPolygon3D polygon)
		{
			Debugging.AssertObject(polygon, "polygon to copy");
			mCorners = polygon.CornerPoints.Select(p => new Point3D(p)).ToList();
		}

		internal Polygon3D(IEnumerable<IPoint3D> corners)
		{
			mCorners = corners.Select(p => new Point3D(p)).ToList();
		}

		#region construction

		/// <summary>
		/// Null when the points make no polygon in the XY plane: fewer than three distinct corners, no area, or sides
		/// that cross, touch or double back. Repeated corners, and a last corner repeating the first, are dropped.
		/// tolerance is relative (default DoubleUtility.Tolerance).
		/// </summary>
		public static Polygon3D TryConstructPolygon3D(IEnumerable<IPoint3D> points, double? tolerance = null)
		{
			if (points == null)
			{
				return null;
			}
			double tol = tolerance ?? DoubleUtility.Tolerance;
			var corners = new List<IPoint3D>();
			foreach (var p in points)
			{
				if (p == null)
				{
					return null;
				}
				if (corners.Count == 0 || !p.IsClose(corners[corners.Count - 1], tol))
				{
					corners.Add(p);
				}
			}
			while (corners.Count > 1 && corners[corners.Count - 1].IsClose(corners[0], tol))
			{
				corners.RemoveAt(corners.Count - 1);
			}
			if (corners.Count < 3)
			{
				return null;
			}
			var polygon = new Polygon3D(corners);
			return polygon.IsSimple(tol) ? polygon : null;
		}

		/// <summary>
		/// The counter-clockwise rectangle spanning x1 to x2 and y1 to y2 (either way round); null when it has no width or height.
		/// </summary>
		public static Polygon3D TryConstructRectangle(double x1, double x2, double y1, double y2)
		{
			double left = Math.Min(x1, x2), right = Math.Max(x1, x2);
			double bottom = Math.Min(y1, y2), top = Math.Max(y1, y2);
			return TryConstructPolygon3D(new[]
			{
				new Point3D(left, bottom), new Point3D(right, bottom), new Point3D(right, top), new Point3D(left, top)
			});
		}

		/// <summary>
		/// isLast closes the polygon: a last corner repeating the first is dropped.
		/// </summary>
		public void AddCorner(IPoint3D corner, bool isLast)
		{
			mCorners.Add(new Point3D(corner));
			if (isLast && mCorners.Count > 1 && mCorners[mCorners.Count - 1].IsSameLocation(mCorners[0]))
			{
				mCorners.RemoveAt(mCorners.Count - 1);
			}
		}

		private bool IsSimple(double tolerance)
		{
			double size = GetBounds().MaximumSize();
			var normal = IPoint3DExtensions.NewellNormal(mCorners);
			if (Math.Sqrt(normal.Dot(normal)) / 2.0 <= tolerance * size * size)
			{
				return false;
			}
			double eps = tolerance * size;
			int n = mCorners.Count;
			for (int i = 0; i < n; ++i)
			{
				var previous = mCorners[(i + n - 1) % n];
				var start = mCorners[i];
				var end = mCorners[(i + 1) % n];
				// A side doubling back along the one before it encloses nothing.
				if (DistanceToSide(end, previous, start) <= eps || DistanceToSide(previous, start, end) <= eps)
				{
					return false;
				}
				for (int j = i + 2; j < n; ++j)
				{
					if ((j + 1) % n != i && SidesMeet(start, end, mCorners[j], mCorners[(j + 1) % n], eps))
					{
						return false;
					}
				}
			}
			return true;
		}

		#endregion

		#region properties

		public IReadOnlyList<IPoint3D> CornerPoints => mCorners;

		public IPoint3D Corner(int index) => mCorners[index];

		public IEnumerable<ILine3D> Sides => mCorners.Select((c, i) => new Line3D(c, mCorners[(i + 1) % mCorners.Count])).ToList();

		public double Area => Math.Abs(SignedArea);

		private double SignedArea => mCorners.Area(Vector3D.GlobalZ);

		public IPoint3D Centroid => mCorners.Centroid();

		public bool HasClockwiseOrdering => SignedArea < 0.0;

		public double MaximumLengthX => GetBounds().Width();

		public double MaximumLengthY => GetBounds().Height();

		public double ShortestSide => Sides.Min(s => s.Length);

		/// <summary>
		/// The plane through the first corner with the polygon's normal (global Z if it encloses no area), local X along
		/// its longest side.
		/// </summary>
		public Plane3D Plane
		{
			get
			{
				Debugging.AssertCondition(mCorners.Count >= 3, "a plane needs three corners");
				IVector3D normal = IPoint3DExtensions.NewellNormal(mCorners);
				if (DoubleUtility.IsZero(Math.Sqrt(normal.Dot(normal))))
				{
					normal = Vector3D.GlobalZ;
				}
				var longest = Sides.OrderByDescending(s => s.Length).First();
				return new Plane3D(normal, longest, mCorners[0]);
			}
		}

		#endregion

		#region queries

		public IBox3D GetBounds() => mCorners.Bounds();

		public IPolygon3D ReverseIf(bool reverse)
		{
			if (!reverse)
			{
				return this;
			}
			var reversed = new Polygon3D(this);
			reversed.ReverseCorners();
			return reversed;
		}

		/// <summary>
		/// Four non-zero sides, each square to the next.
		/// </summary>
		public bool IsARectangle()
		{
			if (mCorners.Count != 4)
			{
				return false;
			}
			var sides = Sides.ToList();
			for (int i = 0; i < 4; ++i)
			{
				var a = sides[i];
				var b = sides[(i + 1) % 4];
				if (DoubleUtility.IsZero(a.Length) || Math.Abs(a.Dot(b)) > DoubleUtility.Tolerance * a.Length * b.Length)
				{
					return false;
				}
			}
			return true;
		}

		public bool IsSameLocation(IPolygon3D other)
		{
			if (other == null || other.CornerPoints.Count != mCorners.Count)
			{
				return false;
			}
			var others = other.CornerPoints;
			int n = mCorners.Count;
			for (int shift = 0; shift < n; ++shift)
			{
				if (!others[shift].IsSameLocation(mCorners[0]))
				{
					continue;
				}
				if (Enumerable.Range(0, n).All(i => others[(shift + i) % n].IsSameLocation(mCorners[i]))
					|| Enumerable.Range(0, n).All(i => others[(shift - i + n) % n].IsSameLocation(mCorners[i])))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsPolygonContained(IPolygon3D other, bool allowTouching = true)
		{
			return Polygon3DClipper.Default.IsPolygonContained(this, other, allowTouching);
		}

		/// <summary>
		/// In the XY plane; a point on a side counts as inside only when includeBoundary is set.
		/// </summary>
		public bool IsPointContained(IPoint3D point, bool includeBoundary)
		{
			double eps = DoubleUtility.Tolerance * Math.Max(1.0, GetBounds().MaximumSize());
			for (int i = 0; i < mCorners.Count; ++i)
			{
				if (DistanceToSide(point, mCorners[i], mCorners[(i + 1) % mCorners.Count]) <= eps)
				{
					return includeBoundary;
				}
			}
			return IPolygon3DExtensions.IsPointContained(point.X, point.Y, mCorners);
		}

		#endregion

		#region changes

		public void ReverseCorners()
		{
			mCorners.Reverse();
		}

		public void MoveBy(double dx, double dy, double dz)
		{
			foreach (var corner in mCorners)
			{
				corner.MoveBy(dx, dy, dz);
			}
		}

		public void RotateAbout(IPoint3D center, double angle, IVector3D axis)
		{
			foreach (var corner in mCorners)
			{
				corner.RotateAbout(center, angle, axis);
			}
		}

		public void MoveCentroidTo(IPoint3D location)
		{
			var centroid = Centroid;
			MoveBy(location.X - centroid.X, location.Y - centroid.Y, location.Z - centroid.Z);
		}

		/// <summary>
		/// A copy with every corner moved along the plane's normal onto the plane.
		/// </summary>
		public Polygon3D SquashOnPlane(Plane3D plane)
		{
			return new Polygon3D(mCorners.Select(plane.Project));
		}

		#endregion

		#region side geometry (XY plane)

		/// <summary>
		/// Whether the sides p1-p2 and q1-q2 cross, or come within eps of each other at an end.
		/// </summary>
		internal static bool SidesMeet(IPoint3D p1, IPoint3D p2, IPoint3D q1, IPoint3D q2, double eps)
		{
			double d1 = Turn(q1, q2, p1), d2 = Turn(q1, q2, p2), d3 = Turn(p1, p2, q1), d4 = Turn(p1, p2, q2);
			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
			{
				return true;
			}
			return DistanceToSide(p1, q1, q2) <= eps || DistanceToSide(p2, q1, q2) <= eps
				|| DistanceToSide(q1, p1, p2) <= eps || DistanceToSide(q2, p1, p2) <= eps;
		}

		internal static double DistanceToSide(IPoint3D point, IPoint3D start, IPoint3D end)
		{
			double dx = end.X - start.X, dy = end.Y - start.Y;
			double length2 = dx * dx + dy * dy;
			double t = length2 > 0.0 ? DoubleUtility.Bound(((point.X - start.X) * dx + (point.Y - start.Y) * dy) / length2, 0.0, 1.0) : 0.0;
			double ex = start.X + t * dx - point.X, ey = start.Y + t * dy - point.Y;
			return Math.Sqrt(ex * ex + ey * ey);
		}

		private static double Turn(IPoint3D a, IPoint3D b, IPoint3D c)
		{
			return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
		}

		#endregion

		#region file

		public void Write(BinaryWriter stream)
		{
			stream.Write(mCorners.Count);
			foreach (var corner in mCorners)
			{
				corner.Write(stream);
			}
		}

		public void Read(BinaryReader stream)
		{
			int count = stream.ReadInt32();
			mCorners = new List<Point3D>(count);
			for (int i = 0; i < count; ++i)
			{
				var corner = new Point3D();
				corner.Read(stream);
				mCorners.Add(corner);
			}
		}

		#endregion
	}
}
