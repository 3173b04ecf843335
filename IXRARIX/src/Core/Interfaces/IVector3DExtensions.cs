using System;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Interfaces
{
	public static class IVector3DExtensions
	{
		public static double Dot(this IVector3D a, IVector3D b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public static IVector3D Cross(this IVector3D a, IVector3D b)
		{
			return new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		/// <summary>
		/// The unsigned angle between the two directions, 0 to pi radians; 0 when either has no length.
		/// </summary>
		public static double Angle(this IVector3D a, IVector3D b)
		{
			double lengths = Math.Sqrt(a.Dot(a) * b.Dot(b));
			if (lengths <= 0.0)
			{
				return 0.0;
			}
			return Math.Acos(DoubleUtility.Bound(a.Dot(b) / lengths, -1.0, 1.0));
		}

		/// <summary>
		/// Pointing the same way or opposite ways.
		/// </summary>
		public static bool IsParallel(this IVector3D a, IVector3D b)
		{
			var cross = a.Cross(b);
			return Math.Sqrt(cross.Dot(cross)) <= DoubleUtility.Tolerance * Math.Sqrt(a.Dot(a) * b.Dot(b));
		}
	}
}
