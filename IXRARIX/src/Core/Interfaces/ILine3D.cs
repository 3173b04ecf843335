namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// A straight segment. As a vector it runs from StartPoint to EndPoint.
	/// </summary>
	public interface ILine3D : IVector3D
	{
		IPoint3D StartPoint { get; }
		IPoint3D EndPoint { get; }
		double Length { get; }

		/// <summary>
		/// 0 gives StartPoint and 1 gives EndPoint; ratios outside [0, 1] lie on the line beyond the ends.
		/// </summary>
		IPoint3D PointAtRatio(double ratio);
	}
}
