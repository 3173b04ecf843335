namespace IXRARIX.Core.Engineering.Plate
{
	/// <summary>
	/// The local axes of a plate, as a plate analysis gives them; this program analyses no plates.
	/// </summary>
	public sealed class ImmutableTransformation
	{
	}
}
