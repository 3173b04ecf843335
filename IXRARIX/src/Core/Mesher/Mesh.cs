using System.Collections.Generic;

using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// A finite-element mesh of quadrilaterals. The mesher fills it; once frozen it is shared by
	/// the later analysis stages and no longer changes.
	/// </summary>
	public class Mesh
	{
		private readonly List<MeshNode> mNodes = new List<MeshNode>();
		private readonly List<MeshElement> mElements = new List<MeshElement>();

		public IReadOnlyList<MeshNode> Nodes => mNodes;

		public IReadOnlyList<MeshElement> Elements => mElements;

		public int NodeCount => mNodes.Count;

		public int ElementCount => mElements.Count;

		public bool IsFrozen { get; private set; }

		public MeshElement Element(int index) => mElements[index];

		public void Freeze()
		{
			IsFrozen = true;
		}

		public MeshNode AddNode(double x, double y, double z)
		{
			Debugging.AssertCondition(!IsFrozen, "node added to a frozen mesh");
			var node = new MeshNode(mNodes.Count, x, y, z);
			mNodes.Add(node);
			return node;
		}

		/// <summary>
		/// Adds a quadrilateral of the nodes with these indices, counter-clockwise.
		/// </summary>
		public MeshElement AddElement(int n0, int n1, int n2, int n3)
		{
			Debugging.AssertCondition(!IsFrozen, "element added to a frozen mesh");
			var element = new MeshElement(mNodes[n0], mNodes[n1], mNodes[n2], mNodes[n3]);
			mElements.Add(element);
			return element;
		}
	}
}
