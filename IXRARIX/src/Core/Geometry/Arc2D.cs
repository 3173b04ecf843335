/*
 * A straight outline piece holding its own mutable copies of the two end points; MoveBy shifts
 * them in place, and StartPoint and EndPoint return those same objects, so anyone holding them
 * sees the move.
 */
using System;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Geometry
{
	/// <summary>
	/// A straight piece of an outline, from StartPoint to EndPoint.
	/// </summary>
	public class Arc2D : IArc2D
	{
		private readonly Point3D mStart;
		private readonly Point3D mEnd;

		public Arc2D(IPoint3D start, IPoint3D end)
		{
			// Z is dropped here, since the two-argument Point3D sets it to 0.
			mStart = new Point3D(start.X, start.Y);
			mEnd = new Point3D(end.X, end.Y);
		}

		public IPoint3D StartPoint => mStart;
		public IPoint3D EndPoint => mEnd;
		public IPoint3D MidPoint => new ImmutablePoint3D((mStart.X + mEnd.X) / 2.0, (mStart.Y + mEnd.Y) / 2.0, 0.0);
		public double ArcLength => Math.Sqrt(mStart.DistanceSquaredTo(mEnd));

		public void MoveBy(double dx, double dy)
		{
			mStart.MoveBy(dx, dy, 0.0);
			mEnd.MoveBy(dx, dy, 0.0);
		}
	}
}
