/*
 * Tooltip for the decimal-places setting, quoting Unit's own limits.
 */
namespace IXRARIX.Core.Units.Support
{
	public static class DisplayPrecision
	{
		public static string PrecisionTooltip =>
			$"Set the number of decimal places shown for physical values ({Unit.MinDecimalPlace} to {Unit.MaxDecimalPlace}).";
	}
}
