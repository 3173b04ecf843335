using System;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Geometry
{
	/// <summary>
	/// A plane with its own axes: local X along the given x axis (made square to the normal), local Z along the normal.
	/// </summary>
	public class Plane3D
	{
		private readonly ImmutablePoint3D mOrigin;
		private readonly Vector3D mXAxis;
		private readonly Vector3D mYAxis;

		public Plane3D(IVector3D normal, IVector3D xAxis, IPoint3D origin)
		{
			Normal = Unit(normal);
			double along = xAxis.Dot(Normal);
			mXAxis = Unit(new Vector3D(xAxis.X - along * Normal.X, xAxis.Y - along * Normal.Y, xAxis.Z - along * Normal.Z));
			mYAxis = Unit(Normal.Cross(mXAxis));
			mOrigin = origin.ToImmutable();
		}

		/// <summary>
		/// Unit length.
		/// </summary>
		public IVector3D Normal { get; }

		/// <summary>
		/// Parallel, either way round, and passing through each other's origin.
		/// </summary>
		public bool IsSamePlane(Plane3D other)
		{
			return Normal.IsParallel(other.Normal) && DoubleUtility.IsZero(Height(other.mOrigin));
		}

		public Point3D GlobalToLocal(IPoint3D point)
		{
			var d = new Vector3D(point.X - mOrigin.X, point.Y - mOrigin.Y, point.Z - mOrigin.Z);
			return new Point3D(d.Dot(mXAxis), d.Dot(mYAxis), d.Dot(Normal));
		}

		/// <summary>
		/// The point moved along the normal onto the plane.
		/// </summary>
		internal Point3D Project(IPoint3D point)
		{
			double h = Height(point);
			return new Point3D(point.X - h * Normal.X, point.Y - h * Normal.Y, point.Z - h * Normal.Z);
		}

		private double Height(IPoint3D point)
		{
			return (point.X - mOrigin.X) * Normal.X + (point.Y - mOrigin.Y) * Normal.Y + (point.Z - mOrigin.Z) * Normal.Z;
		}

		private static Vector3D Unit(IVector3D v)
		{
			double length = Math.Sqrt(v.Dot(v));
			Debugging.AssertCondition(length > 0.0, "zero vector for a plane axis");
			return new Vector3D(v.X / length, v.Y / length, v.Z / length);
		}
	}
}
