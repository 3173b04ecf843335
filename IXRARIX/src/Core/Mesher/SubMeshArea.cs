/*
 * Holds a sub-area's boundary polygon with its owner id, name, material and thickness, all fixed
 * at construction.
 */
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Mesher
{
	public class SubMeshArea : ISubMeshArea
	{
		/// <summary>
		/// With counterClockwise the boundary is stored counter-clockwise whatever the winding it
		/// comes with.
		/// </summary>
		public SubMeshArea(IPolygon3D boundary, int ownerID, string name, IMeshMaterial material, double thickness, bool counterClockwise)
		{
			Debugging.AssertObject(boundary, nameof(boundary) + " sent to " + nameof(SubMeshArea));
			// The condition given to ReverseIf holds only when counterClockwise is set and the
			// incoming boundary has clockwise ordering; either way a new Polygon3D is built from
			// the result.
			Boundary = new Polygon3D(boundary.ReverseIf(counterClockwise && boundary.HasClockwiseOrdering));
			OwnerID = ownerID;
			Name = name;
			Material = material;
			Thickness = thickness;
		}

		public IPolygon3D Boundary { get; }

		public int OwnerID { get; }

		public string Name { get; }

		public IMeshMaterial Material { get; }

		public double Thickness { get; }
	}
}
