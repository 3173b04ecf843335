using IXRARIX.Core.Engineering;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// An area of another material lying inside a mesh area; its material replaces the area's.
	/// </summary>
	public interface ISubMeshArea
	{
		IPolygon3D Boundary { get; }

		int OwnerID { get; }

		string Name { get; }

		IMeshMaterial Material { get; }

		double Thickness { get; }
	}
}
