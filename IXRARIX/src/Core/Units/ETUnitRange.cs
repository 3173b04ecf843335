namespace IXRARIX.Core.Units
{
	/// <summary>
	/// Which parsed values are accepted. Bounds of SPECIFIED_RANGE are in internal units.
	/// </summary>
	public enum ETUnitRange
	{
		ANY_VALUE,
		/// <summary>
		/// Greater than zero.
		/// </summary>
		POSITIVE_VALUE,
		NOT_NEGATIVE_VALUE,
		NOT_ZERO_VALUE,
		SPECIFIED_RANGE,

		None = ANY_VALUE,
		Small = ANY_VALUE,
		POSITIVE_NONZERO_VALUE = POSITIVE_VALUE,
		NonZeroPositive = POSITIVE_VALUE,
		MinMax = SPECIFIED_RANGE,
	}
}
