namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// A global axis (X, Y, Z), a global plane (XY) or the whole global frame (XYZ, Cartesian).
	/// </summary>
	public enum Cartesian
	{
		X,
		Y,
		Z,
		XY,
		XYZ,
		Cartesian
	}
}
