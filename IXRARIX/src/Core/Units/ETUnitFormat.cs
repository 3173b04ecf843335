namespace IXRARIX.Core.Units
{
	public enum ETUnitFormat
	{
		/// <summary>
		/// Up to the requested decimal places, trailing zeros dropped; a nonzero value too small for
		/// them is shown in exponent form.
		/// </summary>
		NICE_UNIT,
		/// <summary>
		/// Exactly the requested decimal places and never the unit text.
		/// </summary>
		NumericOnly,

		Normal = NICE_UNIT,
	}

	public enum ETShowUnit
	{
		SHOW_UNIT,
		NO_UNIT,

		Show = SHOW_UNIT,
	}
}
