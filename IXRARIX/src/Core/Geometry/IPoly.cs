using System.Collections.Generic;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Geometry
{
	/// <summary>
	/// Anything given by the corners of one closed polygon.
	/// </summary>
	public interface IPoly
	{
		IReadOnlyList<IPoint3D> CornerPoints { get; }
	}
}
