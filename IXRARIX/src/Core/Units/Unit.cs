/*
 * Converts, formats and parses engineering values between the internal system and the unit style
 * the user picked. Each style is a table with one label and one factor for each quantity: show
 * multiplies an internal value by the current factor, and parse divides a typed number by the
 * factor of the unit typed, or of the current style when no unit is typed. The current style, the
 * decimal places and the outcome of the last parse are static state that every caller shares.
 * InitializeUnitsStystem checks that every style covers every quantity before the tables are
 * trusted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Units
{
	/// <summary>
	/// Values are kept in one internal system: length inch (areas, moduli, inertias and warping
	/// constants are its powers), force kip, stress ksi (kip/in²), moment kip·in, angle radian,
	/// weight density kip/in³, thermal expansion 1/°F. The current unit style picks the unit each
	/// quantity is shown and typed in; its factor is the shown value of one internal unit.
	/// </summary>
	public static class Unit
	{
		#region Fields

		/// <summary>
		/// These bounds clamp DisplayDecimalPlaces; an explicit decimals argument to show is capped
		/// at 15 instead.
		/// </summary>
		public const int MinDecimalPlace = 0;
		public const int MaxDecimalPlace = 8;

		private const double KN_PER_KIP = 4.4482216152605;
		private const double MM_PER_INCH = MetricUtility.MillimetresPerInch;
		private const double M_PER_INCH = MM_PER_INCH / 1000.0;
		/// <summary>
		/// Kilonewtons per square millimetre times 1000 gives MPa: 4.4482216152605 / 645.16 × 1000
		/// ≈ 6.8948 MPa per ksi.
		/// </summary>
		private const double MPA_PER_KSI = KN_PER_KIP / (MM_PER_INCH * MM_PER_INCH) * 1000.0;
		private const double DEGREES_PER_RADIAN = 180.0 / Math.PI;

		/// <summary>
		/// Each factor is the shown value of one internal unit. For example, imperial pressure is
		/// 1000 × 144 because 1 kip/in² is 1000 lb/in², which is 144000 lb/ft². Metric linear force
		/// is 4.448 kN / 0.0254 m ≈ 175.13 kN/m per kip/in. Get takes the first entry of a
		/// quantity, so each quantity should appear once per style.
		/// </summary>
		private static readonly UnitStyleTable[] smStyles =
		{
			new UnitStyleTable("Imperial")
			{
				{ ETUnit.UNITLESS_UNIT, "", 1.0 },
				{ ETUnit.LENGTH_SMALL_UNIT, "in", 1.0 },
				{ ETUnit.LENGTH_LARGE_UNIT, "ft", 1.0 / 12.0 },
				{ ETUnit.AREA_SMALL_UNIT, "in²", 1.0 },
				{ ETUnit.SECTION_MODULUS_UNIT, "in³", 1.0 },
				{ ETUnit.INERTIA_UNIT, "in⁴", 1.0 },
				{ ETUnit.WARPING_CONSTANT_UNIT, "in⁶", 1.0 },
				{ ETUnit.STRESS_UNIT, "ksi", 1.0 },
				{ ETUnit.FORCE_DENSITY_UNIT, "ksi", 1.0 },
				{ ETUnit.PRESSURE_UNIT, "psf", 1000.0 * 144.0 },
				{ ETUnit.FORCE_UNIT, "kip", 1.0 },
				{ ETUnit.FORCE_POINT_UNIT, "kip", 1.0 },
				{ ETUnit.LINEAR_FORCE_UNIT, "kip/in", 1.0 },
				{ ETUnit.LINEAR_MOMENT_UNIT, "kip-ft/ft", 1.0 },
				{ ETUnit.Moment, "kip-ft", 1.0 / 12.0 },
				{ ETUnit.DENSITY_UNIT, "pcf", 1000.0 * 1728.0 },
				{ ETUnit.THERMAL_COEFFICIENT_UNIT, "/°F", 1.0 },
				{ ETUnit.ANGLE_UNIT, "deg", DEGREES_PER_RADIAN },
			},
			new UnitStyleTable("Metric")
			{
				{ ETUnit.UNITLESS_UNIT, "", 1.0 },
				{ ETUnit.LENGTH_SMALL_UNIT, "mm", MM_PER_INCH },
				{ ETUnit.LENGTH_LARGE_UNIT, "m", M_PER_INCH },
				{ ETUnit.AREA_SMALL_UNIT, "mm²", Math.Pow(MM_PER_INCH, 2) },
				{ ETUnit.SECTION_MODULUS_UNIT, "mm³", Math.Pow(MM_PER_INCH, 3) },
				{ ETUnit.INERTIA_UNIT, "mm⁴", Math.Pow(MM_PER_INCH, 4) },
				{ ETUnit.WARPING_CONSTANT_UNIT, "mm⁶", Math.Pow(MM_PER_INCH, 6) },
				{ ETUnit.STRESS_UNIT, "MPa", MPA_PER_KSI },
				{ ETUnit.FORCE_DENSITY_UNIT, "MPa", MPA_PER_KSI },
				{ ETUnit.PRESSURE_UNIT, "kPa", MPA_PER_KSI * 1000.0 },
				{ ETUnit.FORCE_UNIT, "kN", KN_PER_KIP },
				{ ETUnit.FORCE_POINT_UNIT, "kN", KN_PER_KIP },
				{ ETUnit.LINEAR_FORCE_UNIT, "kN/m", KN_PER_KIP / M_PER_INCH },
				{ ETUnit.LINEAR_MOMENT_UNIT, "kN-m/m", KN_PER_KIP },
				{ ETUnit.Moment, "kN-m", KN_PER_KIP * M_PER_INCH },
				{ ETUnit.DENSITY_UNIT, "kN/m³", KN_PER_KIP / Math.Pow(M_PER_INCH, 3) },
				{ ETUnit.THERMAL_COEFFICIENT_UNIT, "/°C", 1.8 },
				{ ETUnit.ANGLE_UNIT, "deg", DEGREES_PER_RADIAN },
			},
		};

		/// <summary>
		/// Units accepted in typed text besides those of the styles.
		/// </summary>
		private static readonly UnitStyleTable smInputAliases = new UnitStyleTable("Input")
		{
			{ ETUnit.LENGTH_SMALL_UNIT, "inch", 1.0 },
			{ ETUnit.LENGTH_SMALL_UNIT, "inches", 1.0 },
			{ ETUnit.LENGTH_SMALL_UNIT, "\"", 1.0 },
			{ ETUnit.LENGTH_SMALL_UNIT, "cm", MM_PER_INCH / 10.0 },
			{ ETUnit.LENGTH_LARGE_UNIT, "feet", 1.0 / 12.0 },
			{ ETUnit.LENGTH_LARGE_UNIT, "foot", 1.0 / 12.0 },
			{ ETUnit.LENGTH_LARGE_UNIT, "'", 1.0 / 12.0 },
			{ ETUnit.ANGLE_UNIT, "°", DEGREES_PER_RADIAN },
		};

		/// <summary>
		/// Group 1 is the number: digits with an optional fraction, or a leading dot, then an
		/// optional exponent. Group 2 is the rest, trimmed. For example, "3 ft" gives "3" and "ft",
		/// and "1e3mm" gives "1e3" and "mm".
		/// </summary>
		private static readonly Regex smNumberAndUnit = new Regex(@"^\s*([-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)\s*(.*?)\s*$");

		private static UnitStyleTable smCurrent = smStyles[0];
		private static int smDisplayDecimalPlaces = 3;

		#endregion

		#region Settings

		/// <summary>
		/// Checks that every style gives a unit for every quantity and starts in the first style.
		/// Returns null on success, else the message.
		/// </summary>
		public static string InitializeUnitsStystem()
		{
			// Distinct keeps each quantity once even when several enum names share a value. A gap
			// is reported as the style name and the quantity, such as "Metric STRESS_UNIT".
			var gaps = smStyles
				.SelectMany(style => Enum.GetValues<ETUnit>().Distinct().Where(q => !style.Has(q)).Select(q => style.Name + " " + q))
				.ToList();
			if (gaps.Count > 0)
				return "The unit styles have no unit for: " + string.Join(", ", gaps);
			// The style is reset only when the check passes; on failure the current style is left
			// as it was.
			smCurrent = smStyles[0];
			return null;
		}

		/// <summary>
		/// A new list is built on each read.
		/// </summary>
		public static IReadOnlyList<string> UnitStyleNames => smStyles.Select(s => s.Name).ToList();

		public static string UnitStyle
		{
			get { return smCurrent.Name; }
			set
			{
				// Names match exactly and are case-sensitive. An unknown name makes the assert
				// throw before smCurrent is assigned, so the style stays unchanged.
				UnitStyleTable style = smStyles.FirstOrDefault(s => s.Name == value);
				Debugging.AssertObject(style, "unit style " + value);
				smCurrent = style;
			}
		}

		public static int DisplayDecimalPlaces
		{
			get { return smDisplayDecimalPlaces; }
			// For example, 12 becomes 8 and -1 becomes 0.
			set { smDisplayDecimalPlaces = Math.Clamp(value, MinDecimalPlace, MaxDecimalPlace); }
		}

		/// <summary>
		/// Overwritten by every parse and parseRange, so it is only meaningful straight after the
		/// call it describes.
		/// </summary>
		public static ETUnitParseError LastParseError { get; private set; }

		/// <summary>
		/// Why the last parse was refused; null after a good one.
		/// </summary>
		public static string LastParseMessage { get; private set; }

		#endregion

		#region Conversion

		/// <summary>
		/// Get asserts, so this throws when the current style has no unit for the quantity.
		/// </summary>
		public static double unitFactor(ETUnit unit) => smCurrent.Get(unit).Factor;

		/// <summary>
		/// For example, 10 inches shown in the metric style as LENGTH_SMALL_UNIT is 10 × 25.4 = 254
		/// mm; ToInternal divides 254 by 25.4 and gets 10 back.
		/// </summary>
		public static double ConvertToCurrent(double value, ETUnit unit) => value * unitFactor(unit);

		public static double ToInternal(ETUnit unit, double value) => value / unitFactor(unit);

		#endregion

		#region Display

		public static string showUnit(ETUnit unit) => smCurrent.Get(unit).Label;

		/// <param name="decimals">-1 uses DisplayDecimalPlaces</param>
		public static string show(ETUnit unit, double value, ETUnitFormat format = ETUnitFormat.NICE_UNIT, int decimals = -1, ETShowUnit showUnit = ETShowUnit.SHOW_UNIT)
		{
			double shown = ConvertToCurrent(value, unit);
			// Negative decimals mean the display setting; an explicit value is not held to
			// MaxDecimalPlace.
			int places = decimals < 0 ? DisplayDecimalPlaces : Math.Min(decimals, 15);
			// NumericOnly uses fixed places and returns before the label is added, whatever
			// showUnit says.
			if (format == ETUnitFormat.NumericOnly)
				return shown.ToString("F" + places, CultureInfo.InvariantCulture);

			string text;
			// An exact zero is shown as "0". A nonzero value that rounds to zero switches to
			// exponent form: 0.0004 with 3 places gives "4E-4". Math.Max keeps at least one digit
			// after the point when places is 0. Otherwise the trailing zeros are dropped, so 12.50
			// gives "12.5".
			if (shown == 0.0)
				text = "0";
			else if (Math.Round(shown, places) == 0.0)
				text = shown.ToString("0." + new string('#', Math.Max(places, 1)) + "E+0", CultureInfo.InvariantCulture);
			else
				text = shown.ToString(places == 0 ? "0" : "0." + new string('#', places), CultureInfo.InvariantCulture);

			string label = Unit.showUnit(unit);
			// Unitless quantities have an empty label, so no trailing space is added.
			return showUnit == ETShowUnit.SHOW_UNIT && label.Length > 0 ? text + " " + label : text;
		}

		public static string ShowWithUnit(double value, ETUnit unit) => show(unit, value);

		/// <summary>
		/// show, right-aligned in a field of width characters (0 for none).
		/// </summary>
		public static string report(ETUnit unit, double value, int width, ETUnitFormat format, int decimals = -1, ETShowUnit showUnit = ETShowUnit.SHOW_UNIT)
			=> show(unit, value, format, decimals, showUnit).PadLeft(width);

		#endregion

		#region Parsing

		/// <summary>
		/// Reads a number with an optional unit ("12.5", "12.5 mm", "3 ft"); without a unit the current
		/// style's unit is meant. Returns the internal value, NaN if the text is not understood.
		/// </summary>
		public static double parse(ETUnit unit, string text, ref ETUnitParseError error, ETUnitRange range)
		{
			// The full double range is passed, so SPECIFIED_RANGE given through parse accepts any
			// value.
			double value = Read(unit, text, range, double.MinValue, double.MaxValue);
			error = LastParseError;
			return value;
		}

		/// <summary>
		/// parse, refusing values outside [minimum, maximum] (internal units).
		/// </summary>
		public static double parseRange(ETUnit unit, string text, double minimum, double maximum)
			=> Read(unit, text, ETUnitRange.SPECIFIED_RANGE, minimum, maximum);

		private static double Read(ETUnit unit, string text, ETUnitRange range, double minimum, double maximum)
		{
			// Null text is matched as empty, so it fails the pattern and is reported as
			// NotANumber.
			Match match = smNumberAndUnit.Match(text ?? "");
			if (!match.Success)
				return Refuse(ETUnitParseError.NotANumber, $"'{text}' is not a number.");

			double number = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
			string label = match.Groups[2].Value;
			// A null factor means the typed label is not a unit of this kind of quantity.
			double? factor = label.Length == 0 ? unitFactor(unit) : InputFactor(unit, label);
			if (factor == null)
				return Refuse(ETUnitParseError.UnknownUnit, $"'{label}' is not a unit for this value; use {showUnit(unit)}.");

			// Example: "3 ft" for LENGTH_SMALL_UNIT finds ft with factor 1/12, so the value is 3 /
			// (1/12) = 36 inches.
			double value = number / factor.Value;
			string refusal = RangeRefusal(unit, value, range, minimum, maximum);
			if (refusal != null)
			{
				Refuse(ETUnitParseError.OutOfRange, refusal);
				// An out-of-range value is still returned rather than NaN. Callers must check
				// LastParseError to tell it from a good value.
				return value;
			}
			LastParseError = ETUnitParseError.OK;
			LastParseMessage = null;
			return value;
		}

		private static double Refuse(ETUnitParseError error, string message)
		{
			LastParseError = error;
			LastParseMessage = message;
			return double.NaN;
		}

		private static string RangeRefusal(ETUnit unit, double value, ETUnitRange range, double minimum, double maximum)
		{
			switch (range)
			{
				case ETUnitRange.POSITIVE_VALUE:
					return value > 0.0 ? null : "The value must be greater than zero.";
				case ETUnitRange.NOT_NEGATIVE_VALUE:
					return value >= 0.0 ? null : "The value must not be negative.";
				case ETUnitRange.NOT_ZERO_VALUE:
					return DoubleUtility.NotZero(value) ? null : "The value must not be zero.";
				case ETUnitRange.SPECIFIED_RANGE:
					// The tolerant Equals also accepts a value just past a bound by up to 1e-6
					// times the larger of 1 and the values' size. The message shows both bounds in
					// the current style.
					bool inside = (value >= minimum || DoubleUtility.Equals(value, minimum)) && (value <= maximum || DoubleUtility.Equals(value, maximum));
					return inside ? null : $"The value must be from {show(unit, minimum)} to {show(unit, maximum)}.";
				default:
					return null;
			}
		}

		/// <summary>
		/// The factor of a typed unit: any style's unit of the same kind of quantity (a length may be
		/// typed in mm, in, ft or m), or an input alias. "^2" may stand for "²".
		/// </summary>
		private static double? InputFactor(ETUnit unit, string label)
		{
			// Example: "mm^2" becomes "mm²". The lookup ignores case.
			string wanted = label.Replace("^2", "²").Replace("^3", "³").Replace("^4", "⁴").Replace("^6", "⁶");
			ETUnit kind = Kind(unit);
			// Style tables are searched before the aliases and the first match wins. Because kinds
			// are shared, a stress may be typed in kPa: 6894.8 kPa divided by the pressure factor
			// gives 1 ksi.
			DisplayUnit found = smStyles.Append(smInputAliases)
				.SelectMany(style => style.Units)
				.FirstOrDefault(u => Kind(u.Quantity) == kind && string.Equals(u.Label, wanted, StringComparison.OrdinalIgnoreCase));
			return found?.Factor;
		}

		/// <summary>
		/// Quantities measured in the same dimension share one kind.
		/// </summary>
		private static ETUnit Kind(ETUnit unit)
		{
			// Quantities not listed here form a kind of their own.
			switch (unit)
			{
				case ETUnit.LENGTH_LARGE_UNIT:
					return ETUnit.LENGTH_SMALL_UNIT;
				case ETUnit.FORCE_DENSITY_UNIT:
				case ETUnit.PRESSURE_UNIT:
					return ETUnit.STRESS_UNIT;
				case ETUnit.FORCE_POINT_UNIT:
					return ETUnit.FORCE_UNIT;
				default:
					return unit;
			}
		}

		#endregion

		#region Unit tables

		private sealed class DisplayUnit
		{
			public DisplayUnit(ETUnit quantity, string label, double factor)
			{
				Quantity = quantity;
				Label = label;
				Factor = factor;
			}

			public ETUnit Quantity { get; }
			public string Label { get; }
			public double Factor { get; }
		}

		/// <summary>
		/// Add together with IEnumerable lets the tables above be written as collection
		/// initializers with three values in each brace.
		/// </summary>
		private sealed class UnitStyleTable : IEnumerable<DisplayUnit>
		{
			public UnitStyleTable(string name)
			{
				Name = name;
			}

			public string Name { get; }

			public List<DisplayUnit> Units { get; } = new List<DisplayUnit>();

			public void Add(ETUnit quantity, string label, double factor) => Units.Add(new DisplayUnit(quantity, label, factor));

			public bool Has(ETUnit quantity) => Units.Any(u => u.Quantity == quantity);

			public DisplayUnit Get(ETUnit quantity)
			{
				// A missing quantity fails the assert, which throws, so callers never receive
				// null.
				DisplayUnit unit = Units.FirstOrDefault(u => u.Quantity == quantity);
				Debugging.AssertObject(unit, $"unit of {quantity} in style {Name}");
				return unit;
			}

			public IEnumerator<DisplayUnit> GetEnumerator() => Units.GetEnumerator();

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		}

		#endregion
	}
}
