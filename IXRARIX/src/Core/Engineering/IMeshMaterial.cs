namespace IXRARIX.Core.Engineering
{
	/// <summary>
	/// What the section analysis needs of a material: its stiffness and Poisson's ratio.
	/// </summary>
	public interface IMeshMaterial
	{
		double E { get; }

		double Nu { get; }
	}
}
