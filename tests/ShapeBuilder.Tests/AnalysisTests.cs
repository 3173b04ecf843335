/*
 * Checks section properties against closed-form values: a rectangle's elastic and plastic
 * properties, the torsion constants of a circle and a thin strip, an I-section's warping constant
 * and a channel's shear centre. Area turns corner coordinates into a steel part, and Analyze
 * meshes it, takes its simple properties and feeds their principal angle, I1 and centroid into the
 * advanced analysis with no load. Results are compared as fractions of the expected value.
 */
using System;
using System.Linq;

using IXRARIX.Core.Engineering;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.FEA.ShapeAnalysis;

using Xunit;
using static ShapeBuilder.Tests.Compare;

namespace ShapeBuilder.Tests
{
	public class AnalysisTests
	{
		private class Steel : IMeshMaterial
		{
			public double E => 29000.0;
			public double Nu => 0.3;
		}

		private class NoLoad : IEngineLoadSource
		{
			/// <summary>
			/// Gives zero moments and shears, and Clone can return the same instance because it
			/// holds nothing.
			/// </summary>
			public EngineShapeLoad GetTotalMoments(double scA, double scB, double cA, double cB, double thetaP) => new EngineShapeLoad(0, 0, 0, 0);
			public void GlobalShears(double thetaP, out double globalVx, out double globalVy) => globalVx = globalVy = 0;
			public IEngineLoadSource Clone(double dx, double dy) => this;
		}

		private static MeshArea Area(double[] x, double[] y)
		{
			var polygon = Polygon3D.TryConstructPolygon3D(x.Zip(y, (a, b) => (IPoint3D)new Point3D(a, b)));
			return new MeshArea(1, "part", polygon, new Steel(), 1.0);
		}

		private static AdvancedShapeProperties Analyze(MeshArea area, double elementArea)
		{
			area.MeshElementMaximumArea = elementArea;
			Assert.True(new Mesher3D(new[] { area }, 1e-6, Cartesian.XY).MeshIt(null, out Mesh mesh));
			mesh.Freeze();
			SimpleProperties simple = SimpleCalculator.Calculate(new IMeshArea[] { area }, area.Material, null, null);
			string error = AdvancedShapeAnalysis.Run(mesh, simple.PrincipalAngle, simple.I1, simple.CentroidX, simple.CentroidY, area, new NoLoad(), null, null, out var props, out var fields);
			Assert.Null(error);
			Assert.NotNull(fields[AdvResult.WarpingFunction]);
			return props;
		}

		[Fact]
		public void RectangleSimpleAndPlasticProperties()
		{
			// 4 wide, 10 deep, corner at (1, 2)
			SimpleProperties p = SimpleCalculator.Calculate(Area(new[] { 1.0, 5, 5, 1 }, new[] { 2.0, 2, 12, 12 }));
			Near(40.0, p.Area, 1e-9);
			Near(3.0, p.CentroidX, 1e-9);
			Near(7.0, p.CentroidY, 1e-9);
			Near(4.0 * 1000.0 / 12.0, p.Ix, 1e-9);
			Near(10.0 * 64.0 / 12.0, p.Iy, 1e-9);
			// Near's tolerance is a fraction of the expected value, so it would demand an exact
			// zero here; Ixy is compared to nine decimals instead.
			Assert.Equal(0.0, p.Ixy, 9);
			Near(p.Ix, p.I1, 1e-9);
			// For b = 4 and d = 10, S = b d²/6 = 400/6 ≈ 66.7 and Zx = b d²/4 = 100, with the
			// plastic neutral axis at mid-depth, y = 7.
			Near(4.0 * 100.0 / 6.0, p.S1Plus, 1e-9);
			Near(4.0 * 100.0 / 4.0, p.Zx.Value, 1e-6);
			Near(7.0, p.Ypna.Value, 1e-6);
		}

		[Fact]
		public void TorsionConstantOfCircleAndThinRectangle()
		{
			const int sides = 96;
			double[] angles = Enumerable.Range(0, sides).Select(i => 2.0 * Math.PI * i / sides).ToArray();
			var circle = Analyze(Area(angles.Select(Math.Cos).ToArray(), angles.Select(Math.Sin).ToArray()), 0.01);
			// The 96-sided polygon of radius 1 approaches J = πr⁴/2 = π/2 to within 2%.
			Near(Math.PI / 2.0, circle.J, 0.02);

			var thin = Analyze(Area(new[] { 0.0, 20, 20, 0 }, new[] { 0.0, 0, 1, 1 }), 0.02);
			Near(20.0 / 3.0 * (1.0 - 0.63 / 20.0), thin.J, 0.02);
		}

		[Fact]
		public void WarpingConstantOfISectionAndShearCentreOfChannel()
		{
			// flanges 10 x 1, web 1 thick, 12 deep: Cw = tf bf³ h² / 24 with h between flange centres
			var section = Analyze(Area(new[] { -5.0, 5, 5, 0.5, 0.5, 5, 5, -5, -5, -0.5, -0.5, -5 }, new[] { -6.0, -6, -5, -5, 5, 5, 6, 6, 5, 5, -5, -5 }), 0.1);
			// With tf = 1, bf³ = 1000 and h = 11, Cw ≈ 5041.7.
			Near(1000.0 * 121.0 / 24.0, section.Cw, 0.05);

			// web 0.5 x 10 at x = 0, flanges 4 wide: e = 3 b² tf / (6 b tf + h tw) behind the web centre line
			var channel = Analyze(Area(new[] { 0.0, 4, 4, 0.5, 0.5, 4, 4, 0 }, new[] { 0.0, 0, 0.5, 0.5, 9.5, 9.5, 10, 10 }), 0.02);
			// b runs from the web centre line at x = 0.25 to the flange tip, which gives e ≈
			// 21.09/16 ≈ 1.32 and ShearCenterX ≈ −1.07.
			double b = 3.75, h = 9.5;
			Near(0.25 - 3.0 * b * b * 0.5 / (6.0 * b * 0.5 + h * 0.5), channel.ShearCenterX, 0.05);
			Near(5.0, channel.ShearCenterY, 0.01);
		}
	}
}
