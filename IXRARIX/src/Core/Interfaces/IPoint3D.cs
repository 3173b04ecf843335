namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// A read-only location. The operations on it are in IPoint3DExtensions, so any point type needs only its coordinates.
	/// </summary>
	public interface IPoint3D
	{
		double X { get; }
		double Y { get; }
		double Z { get; }
	}
}
