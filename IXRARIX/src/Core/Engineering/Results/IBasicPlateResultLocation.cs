namespace IXRARIX.Core.Engineering.Results
{
	/// <summary>
	/// A plate result at a point, as a plate analysis gives it; this program analyses no plates.
	/// </summary>
	public interface IBasicPlateResultLocation
	{
	}
}
