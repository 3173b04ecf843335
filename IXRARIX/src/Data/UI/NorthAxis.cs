namespace IXRARIX.Data.UI
{
	/// <summary>
	/// The world direction the "north" face of the view cube points to.
	/// </summary>
	public enum NorthAxis
	{
		PlusY,
		PlusZ
	}
}
