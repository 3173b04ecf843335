using System.Collections.Generic;
using IXRARIX.Core.Geometry;

namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// A closed polygon in the XY plane. Counter-clockwise corners bound material; clockwise corners mark a hole.
	/// </summary>
	public interface IPolygon3D : IPoly
	{
		IPoint3D Corner(int index);

		/// <summary>
		/// Each corner to the next, the last side closing back to the first corner.
		/// </summary>
		IEnumerable<ILine3D> Sides { get; }

		/// <summary>
		/// Enclosed area, positive whatever the winding.
		/// </summary>
		double Area { get; }

		IPoint3D Centroid { get; }

		bool HasClockwiseOrdering { get; }

		double MaximumLengthX { get; }

		double MaximumLengthY { get; }

		double ShortestSide { get; }

		/// <summary>
		/// A reversed copy when reverse is set, otherwise this polygon.
		/// </summary>
		IPolygon3D ReverseIf(bool reverse);

		IBox3D GetBounds();

		bool IsARectangle();

		/// <summary>
		/// The same corners in the same cyclic order, from any starting corner and in either direction.
		/// </summary>
		bool IsSameLocation(IPolygon3D other);

		/// <summary>
		/// Whether other lies inside this polygon; allowTouching lets its boundary meet this one's.
		/// </summary>
		bool IsPolygonContained(IPolygon3D other, bool allowTouching = true);

		bool IsPointContained(IPoint3D point, bool includeBoundary);
	}
}
