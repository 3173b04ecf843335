/*
 * Checks the parametric shape library against areas worked by hand. Shapes pairs a factory
 * delegate with a closed-form area and a relative tolerance, and OutlineAreaMatchesFormula builds
 * each shape, sums its outline polygons less its hole polygons, and compares both that sum and the
 * shape's own Area with the formula. The other tests check that impossible dimensions give an
 * error rather than a shape, and that a shape written by ParametricShapeFactory reads back as the
 * same shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Data.Shapes.Parametric;
using Xunit;

namespace ShapeBuilder.Tests
{
	public class ParametricTests
	{
		// Area a square corner loses (convex) or gains (concave) when rounded with radius r.
		private static double K(double r) => r * r * (1.0 - Math.PI / 4.0);

		// A plate of thickness t bent with inside radius r: t times the developed centre line, each
		// 90 degree bend shortening the sharp centre line by (2 - pi/2)(r + t/2).
		private static double Bent(double t, double r, double sharpLength, int bends) => t * (sharpLength - bends * (2.0 - Math.PI / 2.0) * (r + t / 2.0));

		/// <summary>
		/// Each case carries a delegate rather than a built shape, so construction happens inside
		/// the test run. The tolerance is relative: it is multiplied by the expected area before
		/// comparing.
		/// </summary>
		public static IEnumerable<object[]> Shapes()
		{
			// chords is used for every case with a round edge and exact for every straight-edged
			// one.
			const double exact = 1e-9, chords = 3e-3;
			object[] Case(Func<BaseParametricShape> shape, double area, double tolerance) => new object[] { shape, area, tolerance };
			yield return Case(() => RectangleShape.TryConstruct(12, 6).Item, 72, exact);
			yield return Case(() => CircleShape.TryConstruct(6).Item, 9 * Math.PI, chords);
			yield return Case(() => PipeShape.TryConstruct(6.625, 6.065).Item, Math.PI / 4 * (6.625 * 6.625 - 6.065 * 6.065), chords);
			yield return Case(() => PipeSectionShape.TryConstruct(6, 0.5, Math.PI / 2).Item, Math.PI / 2 * 6 * 0.5, chords);
			// An outer 8 x 4 (32) less an inner (8 - 0.5) x (4 - 0.5) = 26.25, leaving 5.75.
			yield return Case(() => RectangularTubeShape.TryConstruct(8, 4, 0.25).Item, 32 - 7.5 * 3.5, exact);
			// Two 6 x 0.5 flanges give 6, and the web between them is (12 - 2 x 0.5) x 0.3 = 3.3,
			// so 9.3 in all.
			yield return Case(() => IShape.TryConstruct(12, 6, 0.5, 0.3).Item, 6 + 11 * 0.3, exact);
			yield return Case(() => ChannelShape.TryConstruct(12, 3, 0.5, 0.3).Item, 3 + 11 * 0.3, exact);
			yield return Case(() => TeeShape.TryConstruct(6, 6, 0.5, 0.3).Item, 3 + 5.5 * 0.3, exact);
			// The web tapers from 0.4 to 0.25, so its area is its 5.5 length times the mean
			// thickness 0.325.
			yield return Case(() => TaperedTeeShape.TryConstruct(6, 6, 0.5, 0.4, 0.25).Item, 3 + 5.5 * 0.325, exact);
			// Legs of 4 and 3 share one t x t corner, so the centre length is 7 - 0.375.
			yield return Case(() => AngleShape.TryConstruct(4, 3, 0.375).Item, 0.375 * (7 - 0.375), exact);
			yield return Case(() => DoubleAngleShape.TryConstruct(4, 8.375, 0.375, 0.375).Item, 2 * 0.375 * (8 - 0.375), exact);
			yield return Case(() => ZeeShape.TryConstruct(8, 5, 0.4, 0.3).Item, 5.3 * 0.4 + 7.2 * 0.3, exact);
			yield return Case(() => HatShape.TryConstruct(4, 4, 1.5, 0.25).Item, 1 + 1.875 + 0.75, exact);
			yield return Case(() => SpandrelShape.TryConstruct(24, 16, 8, 6).Item, 8 * 18 + 16 * 6, exact);
			yield return Case(() => RightTriangleShape.TryConstruct(6, 4).Item, 12, exact);
			yield return Case(() => IsoscelesTriangleShape.TryConstruct(6, 4).Item, 12, exact);
			yield return Case(() => TrapezoidShape.TryConstruct(6, 8, 2, 1).Item, 6 * (8 + 5) / 2.0, exact);
			// n s² / (4 tan(pi/n)) with n = 6 and side 3: 54 / (4 tan 30°) ≈ 23.38.
			yield return Case(() => RegularPolygonShape.TryConstruct(6, 3).Item, 6 * 9 / (4 * Math.Tan(Math.PI / 6)), exact);
			yield return Case(() => QuarterCircleShape.TryConstruct(4).Item, 4 * Math.PI, chords);
			yield return Case(() => FilletShape.TryConstruct(1).Item, K(1), chords);
			// Each of the four corners rounded with r = 0.5 loses K(0.5) ≈ 0.0537, so 72 - 0.215 ≈
			// 71.785.
			yield return Case(() => RolledRectangleShape.TryConstruct(12, 6, 0.5).Item, 72 - 4 * K(0.5), chords);
			yield return Case(() => RolledTubeShape.TryConstruct(8, 4, 0.25, 0.25, 0.5).Item, 32 - 4 * K(0.5) - (7.5 * 3.5 - 4 * K(0.25)), chords);
			yield return Case(() => RolledIShape.TryConstruct(12, 6.5, 0.23, 0.38, 0.38, 0.3, 0.1).Item, 13 * 0.38 + 0.23 * 11.24 + 4 * K(0.3) - 4 * K(0.1), chords);
			yield return Case(() => RolledChannelShape.TryConstruct(12, 3, 0.3, 0.5, 0.5, 0.38, 0.1).Item, 3 + 0.3 * 11 + 2 * K(0.38) - 2 * K(0.1), chords);
			yield return Case(() => RolledTeeShape.TryConstruct(6, 6.5, 0.25, 0.25, 0.4, 0.4, 0.3, 0.1, 0.05).Item, 2.6 + 0.25 * 5.6 + 2 * K(0.3) - 2 * K(0.1) - 2 * K(0.05), chords);
			yield return Case(() => RolledAngleShape.TryConstruct(4, 4, 0.375, 0.375, 0.25).Item, 0.375 * 7.625 + K(0.375) - 2 * K(0.25), chords);
			yield return Case(() => RolledDoubleAngleShape.TryConstruct(4, 8.375, 0.375, 0.375, 0.25, 0.375).Item, 2 * (0.375 * 7.625 + K(0.375) - 2 * K(0.25)), chords);
			yield return Case(() => RolledZeeShape.TryConstruct(8, 5, 0.4, 0.3, 0.1, 0.3).Item, 5.3 * 0.4 + 7.2 * 0.3 + 2 * K(0.3) - 2 * K(0.1), chords);
			// Two 4 legs measured to the centre line of t = 0.125 give 2 x (4 - 0.0625) = 7.875;
			// the one bend takes off 0.429 x 0.25 ≈ 0.107, so 0.125 x 7.768 ≈ 0.971.
			yield return Case(() => BentAngleShape.TryConstruct(4, 4, 0.125, 0.1875).Item, Bent(0.125, 0.1875, 7.875, 1), chords);
			yield return Case(() => BentAngleLipsShape.TryConstruct(4, 4, 0.125, 0.1875, 1).Item, Bent(0.125, 0.1875, 9.625, 3), chords);
			yield return Case(() => BentChannelShape.TryConstruct(8, 2.5, 0.125, 0.1875).Item, Bent(0.125, 0.1875, 12.75, 2), chords);
			yield return Case(() => BentChannelLipsShape.TryConstruct(8, 2.5, 0.075, 0.1875, 0.75).Item, Bent(0.075, 0.1875, 14.2, 4), chords);
			yield return Case(() => BentZeeShape.TryConstruct(8, 5, 0.075, 0.1875).Item, Bent(0.075, 0.1875, 12.925, 2), chords);
			yield return Case(() => BentZeeLipsShape.TryConstruct(8, 5, 0.075, 0.1875, 0.75, Math.PI / 2).Item, Bent(0.075, 0.1875, 14.275, 4), chords);
			yield return Case(() => BentHatShape.TryConstruct(3, 7, 3, 0.075, 0.1875).Item, Bent(0.075, 0.1875, 12.85, 4), chords);
			yield return Case(() => BentEaveStrutShape.TryConstruct(8, 3.5, 4, 0.075, 0.1875, 1, Math.PI / 2, Math.PI / 2, true).Item, Bent(0.075, 0.1875, 17.2, 4), chords);
		}

		/// <summary>
		/// The outline polygons less the holes, and the integrated area, match the closed formula,
		/// with the centroid at the origin.
		/// </summary>
		[Theory]
		[MemberData(nameof(Shapes))]
		public void OutlineAreaMatchesFormula(Func<BaseParametricShape> make, double area, double tolerance)
		{
			var shape = make();
			Assert.NotNull(shape);
			// Outlines and Holes are counts, so a shape in several pieces adds every piece and
			// subtracts every hole.
			double polygons = Enumerable.Range(0, shape.Outlines).Sum(i => shape.OutlinePolygon(i).Area)
				- Enumerable.Range(0, shape.Holes).Sum(i => shape.HolePolygon(i).Area);
			// The tolerance becomes absolute here: for the circle, 9π ≈ 28.27 times 3e-3 allows
			// about ±0.085.
			Assert.Equal(area, polygons, area * tolerance);
			Assert.Equal(area, shape.Area, area * tolerance);
			// InRange from I2 upwards means the first principal moment is never smaller than the
			// second.
			Assert.InRange(shape.I1, shape.I2, double.MaxValue);
			// Only with one outline and no hole is that outline's centroid the shape's centroid,
			// so shapes with several pieces or holes skip this check.
			if (shape.Outlines == 1 && shape.Holes == 0)
			{
				Assert.Equal(0.0, shape.OutlinePolygon(0).Centroid.X, 9);
				Assert.Equal(0.0, shape.OutlinePolygon(0).Centroid.Y, 9);
			}
		}

		[Fact]
		public void InvalidDimensionsAreRefused()
		{
			Assert.NotNull(IShape.TryConstruct(12, 6, 6.5, 0.3).Error);
			Assert.NotNull(PipeShape.TryConstruct(6, 6.5).Error);
			Assert.NotNull(RolledRectangleShape.TryConstruct(12, 6, 4).Error);
			Assert.NotNull(BentChannelLipsShape.TryConstruct(8, 2.5, 0.075, 0.1875, 5).Error);
			var shape = RectangleShape.TryConstruct(12, 6).Item;
			// A bad value set after construction is not refused; it only shows through
			// HasValidDimensions.
			shape.Width = -1;
			Assert.False(shape.HasValidDimensions);
		}

		[Fact]
		public void StoredShapeReadsBackTheSame()
		{
			var shape = RolledTubeShape.TryConstruct(8, 4, 0.25, 0.25, 0.5).Item;
			var stream = new MemoryStream();
			ParametricShapeFactory.Write(new BinaryWriter(stream), shape);
			// The stream must be rewound, or the reader would start at the end of what was
			// written.
			stream.Position = 0;
			var read = ParametricShapeFactory.Read(new BinaryReader(stream));
			Assert.True(read.IsSameShape(shape));
			Assert.Equal("Rolled Tube", read.Name);
		}
	}
}
