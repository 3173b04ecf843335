namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// An axis-aligned box. The sizes are in IBox3DExtensions.
	/// </summary>
	public interface IBox3D
	{
		IPoint3D MinimumPoint { get; }
		IPoint3D MaximumPoint { get; }
	}
}
