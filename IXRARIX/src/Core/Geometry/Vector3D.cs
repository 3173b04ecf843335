/*
 * An immutable vector with tolerance-based equality: == compares component by component with
 * DoubleUtility.Equals, != and Equals reuse it, and Equals accepts any IVector3D, not only a
 * Vector3D.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Geometry
{
	public sealed class Vector3D : IVector3D
	{
		public Vector3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Unit vectors along the global axes, each a single shared instance.
		/// </summary>
		public static Vector3D GlobalX { get; } = new Vector3D(1.0, 0.0, 0.0);
		public static Vector3D GlobalY { get; } = new Vector3D(0.0, 1.0, 0.0);
		public static Vector3D GlobalZ { get; } = new Vector3D(0.0, 0.0, 1.0);

		public double X { get; }
		public double Y { get; }
		public double Z { get; }

		/// <summary>
		/// Equal components, within tolerance.
		/// </summary>
		public static bool operator ==(Vector3D a, IVector3D b)
		{
			if (a is null || b is null)
			{
				// Two nulls are equal; a null and a vector are not.
				return a is null && b is null;
			}
			return DoubleUtility.Equals(a.X, b.X) && DoubleUtility.Equals(a.Y, b.Y) && DoubleUtility.Equals(a.Z, b.Z);
		}

		public static bool operator !=(Vector3D a, IVector3D b) => !(a == b);

		public override bool Equals(object obj) => obj is IVector3D v && this == v;

		// Components equal within tolerance must hash alike.
		public override int GetHashCode() => 0;
	}
}
