/*
 * A point whose coordinates are set once in the constructor and cannot change afterwards.
 */
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Geometry
{
	public sealed class ImmutablePoint3D : IPoint3D
	{
		public ImmutablePoint3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; }
		public double Y { get; }
		public double Z { get; }
	}
}
