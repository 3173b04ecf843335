namespace IXRARIX.Core.Units
{
	/// <summary>
	/// Column unit of report tables whose rows are already converted to the current unit style,
	/// each row carrying its own unit text; the column itself converts nothing.
	/// </summary>
	public static class MetricEnglish
	{
		public const ETUnit English = ETUnit.UNITLESS_UNIT;
	}

	public static class Stress
	{
		/// <summary>
		/// The stress quantity, shown in the current style (MPa in the metric style).
		/// </summary>
		public static class Units
		{
			public const ETUnit Megapascal = ETUnit.STRESS_UNIT;
		}
	}

	/// <summary>
	/// Display precision of document settings such as print resolution (whole numbers).
	/// </summary>
	public static class Document
	{
		public const int Precision = 0;
	}

	public static class MetricUtility
	{
		public const double MillimetresPerInch = 25.4;

		public static double ToInches(double millimetres) => millimetres / MillimetresPerInch;
	}
}
