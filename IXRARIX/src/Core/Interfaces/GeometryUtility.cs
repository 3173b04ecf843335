using System.Windows.Media.Media3D;
using IXRARIXPoint3D = IXRARIX.Core.Geometry.Point3D;

namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// Conversions to and from WPF points, kept apart so that code without graphics never loads WPF.
	/// </summary>
	public static class GeometryUtility
	{
		public static Point3D ToMediaPoint3D(this IPoint3D point)
		{
			return new Point3D(point.X, point.Y, point.Z);
		}

		public static IXRARIXPoint3D ToIXRARIXPoint3D(this Point3D point)
		{
			return new IXRARIXPoint3D(point.X, point.Y, point.Z);
		}
	}
}
