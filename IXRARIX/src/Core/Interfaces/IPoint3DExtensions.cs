using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Interfaces
{
	public static class IPoint3DExtensions
	{
		#region single points

		public static bool IsSameLocation(this IPoint3D point, IPoint3D other)
		{
			return other != null && point.IsClose(other, DoubleUtility.Tolerance);
		}

		/// <summary>
		/// Each coordinate within the tolerance, an absolute distance.
		/// </summary>
		public static bool IsClose(this IPoint3D point, IPoint3D other, double tolerance)
		{
			return DoubleUtility.EqualsWithTolerance(point.X, other.X, tolerance)
				&& DoubleUtility.EqualsWithTolerance(point.Y, other.Y, tolerance)
				&& DoubleUtility.EqualsWithTolerance(point.Z, other.Z, tolerance);
		}

		public static double DistanceSquaredTo(this IPoint3D point, IPoint3D other)
		{
			double dx = point.X - other.X;
			double dy = point.Y - other.Y;
			double dz = point.Z - other.Z;
			return dx * dx + dy * dy + dz * dz;
		}

		public static double DistanceTo(this IPoint3D point, IPoint3D other)
		{
			return Math.Sqrt(point.DistanceSquaredTo(other));
		}

		public static ImmutablePoint3D ToImmutable(this IPoint3D point)
		{
			return point as ImmutablePoint3D ?? new ImmutablePoint3D(point.X, point.Y, point.Z);
		}

		public static IPoint3D WithAdd(this IPoint3D point, IPoint3D other)
		{
			return new ImmutablePoint3D(point.X + other.X, point.Y + other.Y, point.Z + other.Z);
		}

		public static IPoint3D WithAdd(this IPoint3D point, double x = 0.0, double y = 0.0, double z = 0.0)
		{
			return new ImmutablePoint3D(point.X + x, point.Y + y, point.Z + z);
		}

		public static IPoint3D WithSubtract(this IPoint3D point, IPoint3D other)
		{
			return new ImmutablePoint3D(point.X - other.X, point.Y - other.Y, point.Z - other.Z);
		}

		public static IPoint3D WithRotateAbout(this IPoint3D point, IPoint3D center, double angle, IVector3D axis)
		{
			var rotated = new Point3D(point);
			rotated.RotateAbout(center, angle, axis);
			return rotated.ToImmutable();
		}

		/// <summary>
		/// The coordinate along one axis: X, Y or Z.
		/// </summary>
		public static double XYZ(this IPoint3D point, Cartesian axis)
		{
			switch (axis)
			{
				case Cartesian.X:
					return point.X;
				case Cartesian.Y:
					return point.Y;
				case Cartesian.Z:
					return point.Z;
			}
			Debugging.AssertCondition(false, axis + " is not a single axis");
			return double.NaN;
		}

		/// <summary>
		/// "(x, y)", or "X = x, Y = y" when labelled.
		/// </summary>
		public static string PrintXY(this IPoint3D point, int decimals = 3, bool labelled = false)
		{
			string format = "F" + Math.Max(0, decimals);
			string x = point.X.ToString(format, CultureInfo.CurrentCulture);
			string y = point.Y.ToString(format, CultureInfo.CurrentCulture);
			return labelled ? $"X = {x}, Y = {y}" : $"({x}, {y})";
		}

		#endregion

		#region point lists

		public static bool AnyAt(this IEnumerable<IPoint3D> points, IPoint3D location, double tolerance)
		{
			return points.Any(p => p.IsClose(location, tolerance));
		}

		/// <summary>
		/// Area enclosed by the corners, seen along normal: positive when they run counter-clockwise about it.
		/// </summary>
		public static double Area(this IEnumerable<IPoint3D> corners, IVector3D normal)
		{
			var n = NewellNormal(corners.ToList());
			double length = Math.Sqrt(normal.Dot(normal));
			return length > 0.0 ? 0.5 * n.Dot(normal) / length : 0.0;
		}

		/// <summary>
		/// The centroid of the area the corners enclose in the XY plane; the mean corner when they enclose none.
		/// </summary>
		public static Point3D Centroid(this IEnumerable<IPoint3D> corners)
		{
			var list = corners.ToList();
			Debugging.AssertCondition(list.Count > 0, "no corners for Centroid");
			// Coordinates are taken relative to the first corner, which keeps precision far from the origin.
			var origin = list[0];
			double twiceArea = 0.0, cx = 0.0, cy = 0.0;
			for (int i = 0; i < list.Count; ++i)
			{
				var a = list[i];
				var b = list[(i + 1) % list.Count];
				double ax = a.X - origin.X, ay = a.Y - origin.Y, bx = b.X - origin.X, by = b.Y - origin.Y;
				double cross = ax * by - bx * ay;
				twiceArea += cross;
				cx += (ax + bx) * cross;
				cy += (ay + by) * cross;
			}
			double z = list.Average(p => p.Z);
			double size = Math.Max(list.Max(p => p.X) - list.Min(p => p.X), list.Max(p => p.Y) - list.Min(p => p.Y));
			if (Math.Abs(twiceArea) <= DoubleUtility.Tolerance * size * size)
			{
				return new Point3D(list.Average(p => p.X), list.Average(p => p.Y), z);
			}
			return new Point3D(origin.X + cx / (3.0 * twiceArea), origin.Y + cy / (3.0 * twiceArea), z);
		}

		/// <summary>
		/// Twice the vector area of the corners (Newell's method); its length is twice the area of a planar polygon.
		/// </summary>
		internal static Vector3D NewellNormal(IReadOnlyList<IPoint3D> corners)
		{
			double x = 0.0, y = 0.0, z = 0.0;
			if (corners.Count > 0)
			{
				var origin = corners[0];
				for (int i = 0; i < corners.Count; ++i)
				{
					var a = corners[i];
					var b = corners[(i + 1) % corners.Count];
					double ax = a.X - origin.X, ay = a.Y - origin.Y, az = a.Z - origin.Z;
					double bx = b.X - origin.X, by = b.Y - origin.Y, bz = b.Z - origin.Z;
					x += ay * bz - az * by;
					y += az * bx - ax * bz;
					z += ax * by - ay * bx;
				}
			}
			return new Vector3D(x, y, z);
		}

		#endregion
	}
}
