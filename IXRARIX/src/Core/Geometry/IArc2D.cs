using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Geometry
{
	/// <summary>
	/// One piece of an outline in the XY plane.
	/// </summary>
	public interface IArc2D
	{
		IPoint3D StartPoint { get; }
		IPoint3D EndPoint { get; }

		/// <summary>
		/// The point halfway along the piece.
		/// </summary>
		IPoint3D MidPoint { get; }

		double ArcLength { get; }
	}
}
