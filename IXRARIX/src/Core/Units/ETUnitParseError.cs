namespace IXRARIX.Core.Units
{
	/// <summary>
	/// Outcome of the last Unit.parse or Unit.parseRange.
	/// </summary>
	public enum ETUnitParseError
	{
		OK,
		NotANumber,
		UnknownUnit,
		OutOfRange,
	}

	/// <summary>
	/// The name some callers use for the outcome of a parse.
	/// </summary>
	public static class ETUnitError
	{
		public const ETUnitParseError None = ETUnitParseError.OK;
	}
}
