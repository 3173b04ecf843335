/*
 * Holds four corner nodes and works out their signed area once, at construction; the corners can
 * be read by index or as a read-only list of points.
 */
using System.Collections.Generic;

using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// A four-node quadrilateral element; its nodes run counter-clockwise.
	/// </summary>
	public class MeshElement
	{
		private readonly MeshNode[] mNodes;

		public MeshElement(MeshNode n0, MeshNode n1, MeshNode n2, MeshNode n3)
		{
			mNodes = new[] { n0, n1, n2, n3 };
			double twice = 0.0;
			for (int i = 0; i < 4; i++)
			{
				MeshNode a = mNodes[i], b = mNodes[(i + 1) % 4];
				// Shoelace sum: corners (0,0) (1,0) (1,1) (0,1) give twice = 2, so Area = 1, and
				// clockwise order gives -1.
				twice += a.X * b.Y - b.X * a.Y;
			}
			Area = 0.5 * twice;
		}

		public MeshNode Node(int index) => mNodes[index];

		public IReadOnlyList<IPoint3D> CornerPoints => mNodes;

		public double Area { get; }
	}
}
