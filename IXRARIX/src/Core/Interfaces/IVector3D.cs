namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// A direction with length. The operations on it are in IVector3DExtensions.
	/// </summary>
	public interface IVector3D
	{
		double X { get; }
		double Y { get; }
		double Z { get; }
	}
}
