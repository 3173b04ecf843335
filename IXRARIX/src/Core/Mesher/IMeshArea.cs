using System.Collections.Generic;

using IXRARIX.Core.Engineering;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// A flat region of one material: a counter-clockwise boundary, clockwise holes, and areas of
	/// other materials embedded in it.
	/// </summary>
	public interface IMeshArea
	{
		int OwnerID { get; }

		string Name { get; }

		IPolygon3D Boundary { get; }

		IReadOnlyList<IPolygon3D> Holes { get; }

		IReadOnlyList<ISubMeshArea> EmbeddedAreas { get; }

		IMeshMaterial Material { get; }

		double Thickness { get; }

		IMeshArea Clone();
	}
}
