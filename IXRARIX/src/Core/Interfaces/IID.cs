namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// An object the project identifies by number; IDs above zero belong to objects held by a project.
	/// </summary>
	public interface IID
	{
		int ID { get; }
	}
}
