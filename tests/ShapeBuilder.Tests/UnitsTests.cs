/*
 * Checks how values are shown and read back under both unit styles, and which error codes parsing
 * reports for out-of-range, non-numeric and wrong-unit input. Style and decimal places are
 * program-wide, so each test reinitializes the unit system first.
 */
using IXRARIX.Core.Units;
using Xunit;

namespace ShapeBuilder.Tests
{
	[Collection(ControllerTests.ProgramState)]
	public class UnitsTests
	{
		[Theory]
		[InlineData("Imperial", "2.5 in", "50 ksi", "10 kip-ft")]
		[InlineData("Metric", "63.5 mm", "344.738 MPa", "13.558 kN-m")]
		public void ValueIsShownAndReadBackInEachStyle(string style, string length, string stress, string moment)
		{
			Assert.Null(Unit.InitializeUnitsStystem());
			Unit.UnitStyle = style;
			Unit.DisplayDecimalPlaces = 3;

			// internal: 2.5 in, 50 ksi, 120 kip·in
			Assert.Equal(length, Unit.show(ETUnit.Length, 2.5));
			// 50 ksi x 6.894757 ≈ 344.738 MPa at three places, with trailing zeros dropped.
			Assert.Equal(stress, Unit.show(ETUnit.STRESS_UNIT, 50.0));
			// 120 kip-in is 10 kip-ft, or about 13.558 kN-m.
			Assert.Equal(moment, Unit.show(ETUnit.Moment, 120.0));

			var error = ETUnitError.None;
			Assert.Equal(2.5, Unit.parse(ETUnit.LENGTH_SMALL_UNIT, length, ref error, ETUnitRange.POSITIVE_VALUE), 9);
			// The metric text is rounded, so the stress is matched to only three places.
			Assert.Equal(50.0, Unit.parse(ETUnit.Stress, stress, ref error, ETUnitRange.None), 3);
			Assert.Equal(ETUnitError.None, error);
			Assert.Equal(2.5, Unit.ToInternal(ETUnit.Length, Unit.ConvertToCurrent(2.5, ETUnit.Length)), 9);

			// A unit typed with the number wins over the style's unit.
			Assert.Equal(12.0, Unit.parse(ETUnit.Length, "1 ft", ref error, ETUnitRange.None), 9);
			Assert.Equal(1.0, Unit.parse(ETUnit.Length, "25.4 mm", ref error, ETUnitRange.None), 9);
		}

		[Fact]
		public void ParseRefusesValuesOutsideTheRange()
		{
			Assert.Null(Unit.InitializeUnitsStystem());

			// 0.005 is below the 0.01 minimum; the result is ignored and the error is read from
			// LastParseError.
			Unit.parseRange(ETUnit.LENGTH_SMALL_UNIT, "0.005 in", 0.01, 5.0);
			Assert.Equal(ETUnitParseError.OutOfRange, Unit.LastParseError);
			Assert.NotNull(Unit.LastParseMessage);

			var error = ETUnitError.None;
			// Each parse overwrites error, so every assert sees only the call just before it.
			Unit.parse(ETUnit.Length, "-1 in", ref error, ETUnitRange.POSITIVE_VALUE);
			Assert.Equal(ETUnitParseError.OutOfRange, error);
			Unit.parse(ETUnit.Length, "two", ref error, ETUnitRange.None);
			Assert.Equal(ETUnitParseError.NotANumber, error);
			// ksi is a stress unit, which a length does not accept.
			Unit.parse(ETUnit.Length, "2 ksi", ref error, ETUnitRange.None);
			Assert.Equal(ETUnitParseError.UnknownUnit, error);

			// The 5.0 limit itself is accepted, so the upper bound is inclusive.
			Assert.Equal(5.0, Unit.parseRange(ETUnit.LENGTH_SMALL_UNIT, "5 in", 0.01, 5.0));
			Assert.Equal(ETUnitParseError.OK, Unit.LastParseError);
			Assert.Null(Unit.LastParseMessage);
		}
	}
}
