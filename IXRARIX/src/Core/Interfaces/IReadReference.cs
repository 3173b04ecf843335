namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// Resolves the IDs written in a file to the objects already read, so that references survive a save and load.
	/// </summary>
	public interface IReadReference
	{
		/// <summary>
		/// Null when no object of that ID and type has been read.
		/// </summary>
		T FindObjectByID<T>(int id) where T : class, IID;
	}
}
