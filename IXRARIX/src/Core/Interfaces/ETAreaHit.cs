namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// Where a point lies relative to a loaded area.
	/// </summary>
	public enum ETAreaHit
	{
		Outside,
		OnBoundary,
		Inside
	}
}
