using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Core.Interfaces
{
	public static class IPolygon3DExtensions
	{
		/// <summary>
		/// Whether (x, y) lies inside the polygon the corners make in the XY plane (crossing count).
		/// </summary>
		public static bool IsPointContained(double x, double y, IEnumerable<IPoint3D> corners)
		{
			var list = corners as IReadOnlyList<IPoint3D> ?? corners.ToList();
			bool inside = false;
			for (int i = 0, j = list.Count - 1; i < list.Count; j = i++)
			{
				var a = list[i];
				var b = list[j];
				if ((a.Y > y) != (b.Y > y) && x < a.X + (y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}
}
