/*
 * Keeps its own copies of the end points; X, Y and Z are the vector from start to end, and
 * RotateAbout turns both copies in place.
 */
using System;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Geometry
{
	public class Line3D : ILine3D
	{
		private readonly Point3D mStart;
		private readonly Point3D mEnd;

		public Line3D(IPoint3D start, IPoint3D end)
		{
			mStart = new Point3D(start);
			mEnd = new Point3D(end);
		}

		public IPoint3D StartPoint => mStart;
		public IPoint3D EndPoint => mEnd;

		public double X => mEnd.X - mStart.X;
		public double Y => mEnd.Y - mStart.Y;
		public double Z => mEnd.Z - mStart.Z;

		public double Length => Math.Sqrt(mStart.DistanceSquaredTo(mEnd));

		public IPoint3D PointAtRatio(double ratio)
		{
			// A ratio of 0 gives the start, 1 the end and 0.5 the midpoint; values outside 0 to 1
			// extend past the ends.
			return new ImmutablePoint3D(mStart.X + ratio * X, mStart.Y + ratio * Y, mStart.Z + ratio * Z);
		}

		public void RotateAbout(IPoint3D center, double angle, IVector3D axis)
		{
			mStart.RotateAbout(center, angle, axis);
			mEnd.RotateAbout(center, angle, axis);
		}
	}
}
