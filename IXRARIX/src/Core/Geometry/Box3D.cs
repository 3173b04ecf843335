using System.IO;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Geometry
{
	public class Box3D : IBox3D
	{
		private readonly Point3D mMinimum;
		private readonly Point3D mMaximum;

		/// <summary>
		/// An empty box at the origin, to be filled by Read.
		/// </summary>
		public Box3D()
		{
			mMinimum = new Point3D();
			mMaximum = new Point3D();
		}

		/// <summary>
		/// A box of the given sizes centred on the origin.
		/// </summary>
		public Box3D(double sizeX, double sizeY, double sizeZ)
		{
			mMinimum = new Point3D(-sizeX / 2.0, -sizeY / 2.0, -sizeZ / 2.0);
			mMaximum = new Point3D(sizeX / 2.0, sizeY / 2.0, sizeZ / 2.0);
		}

		public Box3D(IPoint3D minimum, IPoint3D maximum)
		{
			mMinimum = new Point3D(minimum);
			mMaximum = new Point3D(maximum);
		}

		public IPoint3D MinimumPoint => mMinimum;
		public IPoint3D MaximumPoint => mMaximum;

		public void Read(BinaryReader stream)
		{
			mMinimum.Read(stream);
			mMaximum.Read(stream);
		}
	}
}
