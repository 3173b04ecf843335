/*
 * Measures axis-aligned boxes: Bounds builds one from the smallest and largest coordinate of a set
 * of points, and the size helpers subtract the minimum corner from the maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Interfaces
{
	public static class IBox3DExtensions
	{
		/// <summary>
		/// The smallest box holding every point.
		/// </summary>
		public static IBox3D Bounds(this IEnumerable<IPoint3D> points)
		{
			// The points are listed once because they are scanned six times below.
			var list = points.ToList();
			Debugging.AssertCondition(list.Count > 0, "no points for Bounds");
			return new Box3D(
				new Point3D(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
				new Point3D(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
		}

		public static double Width(this IBox3D box) => box.MaximumPoint.X - box.MinimumPoint.X;

		public static double Height(this IBox3D box) => box.MaximumPoint.Y - box.MinimumPoint.Y;

		/// <summary>
		/// The extents along X, Y and Z.
		/// </summary>
		public static IPoint3D Sizes(this IBox3D box) => box.MaximumPoint.WithSubtract(box.MinimumPoint);

		public static double MaximumSize(this IBox3D box)
		{
			var sizes = box.Sizes();
			// The largest extent on any axis; for example, sizes (2, 5, 1) give 5.
			return Math.Max(sizes.X, Math.Max(sizes.Y, sizes.Z));
		}
	}
}
