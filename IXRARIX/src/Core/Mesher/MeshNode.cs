using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// A node of a mesh: its location and its index in <see cref="Mesh.Nodes"/>.
	/// </summary>
	public class MeshNode : IPoint3D
	{
		public MeshNode(int index, double x, double y, double z)
		{
			Index = index;
			X = x;
			Y = y;
			Z = z;
		}

		public int Index { get; }

		public double X { get; }

		public double Y { get; }

		public double Z { get; }
	}
}
