/*
 * Checks polygon area, centroid and winding, and the clipper's subtract, intersect, touch and
 * merge operations. The cases use small squares and an L whose results can be worked out by hand.
 * The helpers build polygons from flat lists of x, y values and from corner pairs.
 */
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using Xunit;

namespace ShapeBuilder.Tests
{
	public class GeometryTests
	{
		/// <summary>
		/// Takes the values in x, y pairs, and gives null when the points form no valid polygon.
		/// </summary>
		static Polygon3D Polygon(params double[] xy) =>
			Polygon3D.TryConstructPolygon3D(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3D(xy[2 * i], xy[2 * i + 1])));

		static Polygon3D Square(double x0, double y0, double x1, double y1) => Polygon3D.TryConstructRectangle(x0, x1, y0, y1);

		[Fact]
		public void LShapeHasKnownAreaCentroidAndWinding()
		{
			// The L is two rectangles, 4 × 1 and 1 × 2, so the area is 6 and the centroid is x =
			// (4·2 + 2·0.5) / 6 = 1.5, y = (4·0.5 + 2·2) / 6 = 1.
			var l = Polygon(0, 0, 4, 0, 4, 1, 1, 1, 1, 3, 0, 3);
			Assert.Equal(6.0, l.Area, 9);
			Assert.Equal(1.5, l.Centroid.X, 9);
			Assert.Equal(1.0, l.Centroid.Y, 9);
			Assert.False(l.HasClockwiseOrdering);
			l.ReverseCorners();
			Assert.True(l.HasClockwiseOrdering);
			Assert.Equal(6.0, l.Area, 9);
		}

		[Fact]
		public void SubtractingAnInnerSquareLeavesAnOutlineAndAClockwiseHole()
		{
			var outer = Square(0, 0, 6, 6);
			var inner = Square(2, 2, 4, 4);
			Assert.True(outer.IsPolygonContained(inner, false));
			Assert.True(Polygon3DClipper.Default.Subtract(outer, inner, out var results));
			Assert.Equal(2, results.Count);
			Assert.True(results.Single(p => !p.HasClockwiseOrdering).IsSameLocation(outer));
			Assert.True(results.Single(p => p.HasClockwiseOrdering).IsSameLocation(inner));
			// The hole's signed area counts as negative, so the sum is 36 − 4 = 32.
			Assert.Equal(32.0, results.Sum(p => p.CornerPoints.Area(Vector3D.GlobalZ)), 6);
		}

		[Fact]
		public void OverlappingSquaresSubtractAndIntersectToKnownShapes()
		{
			var a = Square(0, 0, 2, 2);
			var b = Square(1, 1, 3, 3);
			Assert.True(Polygon3DClipper.Default.Intersect(a, b, out var common));
			Assert.True(Assert.Single(common).IsSameLocation(Square(1, 1, 2, 2)));
			Assert.True(Polygon3DClipper.Default.Subtract(a, b, out var left));
			Assert.True(Assert.Single(left).IsSameLocation(Polygon(0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2)));
			Assert.False(left[0].HasClockwiseOrdering);

			var beside = Square(2, 0, 4, 2);
			// Squares that share only the edge x = 2 touch, and subtracting one from the other
			// fails.
			Assert.True(Polygon3DClipper.Default.Touch(a, beside));
			Assert.False(Polygon3DClipper.Default.Subtract(a, beside, out _));
			Assert.False(Polygon3DClipper.Default.Touch(a, b));
			System.Collections.Generic.List<Polygon3D> merged = null;
			Assert.True(Polygon3DClipper.Default.Merge(a, beside, ref merged, true));
			Assert.True(Assert.Single(merged).IsSameLocation(Square(0, 0, 4, 2)));
		}

		[Fact]
		public void DegeneratePolygonsAreRefused()
		{
			Assert.Null(Polygon(0, 0, 1, 1, 2, 2));
			Assert.Null(Polygon(0, 0, 1, 0, 1, 0, 0, 0));
			// The edges from (0, 0) to (2, 2) and from (2, 0) to (0, 2) cross each other.
			Assert.Null(Polygon(0, 0, 2, 2, 2, 0, 0, 2));
			Assert.Null(Square(1, 0, 1, 2));
		}
	}
}
