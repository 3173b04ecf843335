/*
 * Defines the rolled cross sections of the parametric catalogue, each keeping its dimensions in
 * indexed slots read and written through Dim and SetDim. Every class hands CheckDimensions to a
 * static Rules method that returns a message string, and Build to a static Draw or Corners method
 * that lists outline points as (x, y, corner radius). The static helpers are shared: the channel
 * and zee reuse the I-shape rules, the double angle mirrors the angle corners, and the tube draws
 * its outline and hole from the rectangle corners. Most shapes sit with their bottom at y = 0,
 * while the tube and rectangle are centred on the origin.
 */
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using System;
using System.ComponentModel;
using System.Linq;

namespace IXRARIX.Data.Shapes.Parametric
{
	/// <summary>
	/// An I-shape with tapered flanges: each flange is FlangeCenterThickness thick at the web face
	/// and FlangeEdgeThickness at its tip; fillets round the web-flange and the flange-tip corners.
	/// </summary>
	public class RolledIShape : BaseParametricShape
	{
		/// <summary>
		/// Default size in inches: 12 deep and 6.5 wide, with the flange 0.38 thick at both the web
		/// and the tip, so the flanges are drawn without taper and with no tip fillet.
		/// </summary>
		public RolledIShape() : this(12.0, 6.5, 0.23, 0.38, 0.38, 0.3, 0.0) { }

		/// <summary>
		/// The base constructor gets the values in the same order as the Dim indices the properties
		/// use, Depth at 0 through EdgeFillet at 6; keep both orders in step when adding a
		/// dimension.
		/// </summary>
		public RolledIShape(double depth, double width, double webThickness, double flangeCenterThickness, double flangeEdgeThickness, double centerFillet, double edgeFillet)
			: base(depth, width, webThickness, flangeCenterThickness, flangeEdgeThickness, centerFillet, edgeFillet) { }

		public static Return<RolledIShape> TryConstruct(double depth, double width, double webThickness, double flangeCenterThickness, double flangeEdgeThickness, double centerFillet, double edgeFillet)
			=> Checked(new RolledIShape(depth, width, webThickness, flangeCenterThickness, flangeEdgeThickness, centerFillet, edgeFillet));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double WebThickness { get => Dim(2); set => SetDim(2, value); }

		/// <summary>
		/// FlangeCenterThickness is tf1 in Rules and Draw, and FlangeEdgeThickness is tf2.
		/// </summary>
		[Category("Dimensions"), DisplayName("Flange Thickness 1"), Description("Flange thickness at the web, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeCenterThickness { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness 2"), Description("Flange thickness at the edge, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeEdgeThickness { get => Dim(4); set => SetDim(4, value); }

		/// <summary>
		/// The center fillet rounds the corners where the flanges meet the web; zero leaves them
		/// sharp.
		/// </summary>
		[Category("Dimensions"), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double CenterFillet { get => Dim(5); set => SetDim(5, value); }

		[Category("Dimensions"), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double EdgeFillet { get => Dim(6); set => SetDim(6, value); }

		protected override string CheckDimensions() => Rules(Depth, Width, WebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, EdgeFillet);

		protected override void Build(Profile profile) => Draw(profile, Depth, Width, WebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, EdgeFillet);

		/// <summary>
		/// The flange rule uses the thicker of the two flange thicknesses, so the inner faces of
		/// the top and bottom flanges stay apart. With the defaults, 2 × 0.38 = 0.76 &lt; 12
		/// passes, while a 6.1 flange on a 12 deep section fails. The web must also be narrower
		/// than the full width.
		/// </summary>
		internal static string Rules(double d, double b, double tw, double tf1, double tf2, double r1, double r2) => Check(
			Positive(d, "Depth"), Positive(b, "Width"), Positive(tw, "Web thickness"), Positive(tf1, "Flange thickness"), Positive(tf2, "Flange thickness"),
			NotNegative(r1, "Center fillet"), NotNegative(r2, "Edge fillet"),
			(2.0 * Math.Max(tf1, tf2) < d, "The flanges must be thinner than half the depth."),
			(tw < b, "Web thickness must be less than the width."));

		internal static void Draw(Profile profile, double d, double b, double tw, double tf1, double tf2, double r1, double r2)
		{
			// x is the half width and w the half web thickness; the defaults give x = 3.25 and w =
			// 0.115.
			double x = b / 2.0, w = tw / 2.0;
			// The points run counter-clockwise from the bottom-left corner: along the bottom, up
			// the right flange tip (r2), in to the web face at the flange thickness (r1), up the
			// web, out along the top flange, and then down the left side in mirror image. Each
			// point's third value is the fillet radius at that corner, and the outer corners at y
			// = 0 and y = d are sharp.
			profile.Outline((-x, 0, 0), (x, 0, 0), (x, tf2, r2), (w, tf1, r1), (w, d - tf1, r1), (x, d - tf2, r2), (x, d, 0),
				(-x, d, 0), (-x, d - tf2, r2), (-w, d - tf1, r1), (-w, tf1, r1), (-x, tf2, r2));
		}
	}

	/// <summary>
	/// A channel with its web on the left and tapered flanges like <see cref="RolledIShape"/>.
	/// </summary>
	public class RolledChannelShape : BaseParametricShape
	{
		/// <summary>
		/// Default channel in inches: the flanges taper from 0.6 at the web to 0.4 at the tip, and
		/// the web spans x = 0 to 0.3.
		/// </summary>
		public RolledChannelShape() : this(12.0, 3.0, 0.3, 0.6, 0.4, 0.38, 0.0) { }

		public RolledChannelShape(double depth, double width, double webThickness, double flangeCenterThickness, double flangeEdgeThickness, double centerFillet, double edgeFillet)
			: base(depth, width, webThickness, flangeCenterThickness, flangeEdgeThickness, centerFillet, edgeFillet) { }

		public static Return<RolledChannelShape> TryConstruct(double depth, double width, double webThickness, double flangeCenterThickness, double flangeEdgeThickness, double centerFillet, double edgeFillet)
			=> Checked(new RolledChannelShape(depth, width, webThickness, flangeCenterThickness, flangeEdgeThickness, centerFillet, edgeFillet));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double WebThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness 1"), Description("Flange thickness at the web, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeCenterThickness { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness 2"), Description("Flange thickness at the edge, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeEdgeThickness { get => Dim(4); set => SetDim(4, value); }

		[Category("Dimensions"), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double CenterFillet { get => Dim(5); set => SetDim(5, value); }

		[Category("Dimensions"), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double EdgeFillet { get => Dim(6); set => SetDim(6, value); }

		protected override string CheckDimensions() => Rules(Depth, Width, WebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, EdgeFillet);

		protected override void Build(Profile profile) => Draw(profile, Depth, Width, WebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, EdgeFillet);

		/// <summary>
		/// Channel limits are the I-shape ones: the web must be narrower than the full flange width
		/// b, and twice the thicker flange must stay under the depth.
		/// </summary>
		internal static string Rules(double d, double b, double tw, double tf1, double tf2, double r1, double r2) => RolledIShape.Rules(d, b, tw, tf1, tf2, r1, r2);

		internal static void Draw(Profile profile, double d, double b, double tw, double tf1, double tf2, double r1, double r2)
		{
			// Unlike the I-shape there is no mirrored half: the back of the web lies on the line x
			// = 0 with sharp corners, and the flange tips sit at x = b, or 3 with the defaults.
			profile.Outline((0, 0, 0), (b, 0, 0), (b, tf2, r2), (tw, tf1, r1), (tw, d - tf1, r1), (b, d - tf2, r2), (b, d, 0), (0, d, 0));
		}
	}

	/// <summary>
	/// A tee, flange on top, with tapered flange and web. The web is TopWebThickness thick under the
	/// flange and BottomWebThickness at its tip; fillets round the web-flange, flange-tip and web-tip
	/// corners.
	/// </summary>
	public class RolledTeeShape : BaseParametricShape
	{
		/// <summary>
		/// Default tee in inches: 6 deep and 6.5 wide, with the web 0.25 thick at top and bottom so
		/// it has no taper, the flange 0.4 at web and tip, and no flange-tip or web-tip fillet.
		/// </summary>
		public RolledTeeShape() : this(6.0, 6.5, 0.25, 0.25, 0.4, 0.4, 0.3, 0.0, 0.0) { }

		public RolledTeeShape(double depth, double width, double topWebThickness, double bottomWebThickness, double flangeCenterThickness, double flangeEdgeThickness,
			double centerFillet, double flangeFillet, double webFillet)
			: base(depth, width, topWebThickness, bottomWebThickness, flangeCenterThickness, flangeEdgeThickness, centerFillet, flangeFillet, webFillet) { }

		public static Return<RolledTeeShape> TryConstruct(double depth, double width, double topWebThickness, double bottomWebThickness, double flangeCenterThickness,
			double flangeEdgeThickness, double centerFillet, double flangeFillet, double webFillet)
			=> Checked(new RolledTeeShape(depth, width, topWebThickness, bottomWebThickness, flangeCenterThickness, flangeEdgeThickness, centerFillet, flangeFillet, webFillet));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		/// <summary>
		/// Web Thickness 1 and 2 become twt and twb in Rules and Draw; equal values give a straight
		/// web.
		/// </summary>
		[Category("Dimensions"), DisplayName("Web Thickness 1"), Description("Thickness at the top of the web, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double TopWebThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Web Thickness 2"), Description("Thickness at the bottom of the web, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double BottomWebThickness { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness 1"), Description("Flange thickness at the web, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeCenterThickness { get => Dim(4); set => SetDim(4, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness 2"), Description("Flange thickness at the edge, length units."), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeEdgeThickness { get => Dim(5); set => SetDim(5, value); }

		[Category("Dimensions"), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double CenterFillet { get => Dim(6); set => SetDim(6, value); }

		[Category("Dimensions"), DisplayName("Flange Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double FlangeFillet { get => Dim(7); set => SetDim(7, value); }

		[Category("Dimensions"), DisplayName("Web Fillet, r3"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double WebFillet { get => Dim(8); set => SetDim(8, value); }

		protected override string CheckDimensions()
			=> Rules(Depth, Width, TopWebThickness, BottomWebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, FlangeFillet, WebFillet);

		protected override void Build(Profile profile)
			=> Draw(profile, Depth, Width, TopWebThickness, BottomWebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, FlangeFillet, WebFillet);

		/// <summary>
		/// A tee has only one flange, so the thicker flange thickness only needs to be under the
		/// full depth, not half of it; the thicker of the two web thicknesses must be under the
		/// width.
		/// </summary>
		internal static string Rules(double d, double b, double twt, double twb, double tf1, double tf2, double r1, double r2, double r3) => Check(
			Positive(d, "Depth"), Positive(b, "Width"), Positive(twt, "Web thickness"), Positive(twb, "Web thickness"),
			Positive(tf1, "Flange thickness"), Positive(tf2, "Flange thickness"),
			NotNegative(r1, "Center fillet"), NotNegative(r2, "Flange fillet"), NotNegative(r3, "Web fillet"),
			(Math.Max(tf1, tf2) < d, "The flange must be thinner than the depth."),
			(Math.Max(twt, twb) < b, "Web thickness must be less than the width."));

		internal static void Draw(Profile profile, double d, double b, double twt, double twb, double tf1, double tf2, double r1, double r2, double r3)
		{
			// Only the half width is precomputed, and each web thickness is halved in place. The
			// outline starts at the flange's top-left corner, runs down its tip (r2), in under the
			// flange to the top of the web (r1), down the tapered web to its tip at y = 0 (r3),
			// across, and back up the right side in mirror image.
			double x = b / 2.0;
			profile.Outline((-x, d, 0), (-x, d - tf2, r2), (-twt / 2.0, d - tf1, r1), (-twb / 2.0, 0, r3),
				(twb / 2.0, 0, r3), (twt / 2.0, d - tf1, r1), (x, d - tf2, r2), (x, d, 0));
		}
	}

	/// <summary>
	/// An angle with its corner at the lower left: the vertical leg is Depth long, the horizontal leg
	/// Width.
	/// </summary>
	public class RolledAngleShape : BaseParametricShape
	{
		/// <summary>
		/// Default equal-leg angle in inches: 4 by 4 legs, 0.375 thick, an inside corner fillet of
		/// 0.375 and leg-tip fillets of 0.25.
		/// </summary>
		public RolledAngleShape() : this(4.0, 4.0, 0.375, 0.375, 0.25) { }

		public RolledAngleShape(double depth, double width, double thickness, double centerFillet, double edgeFillet)
			: base(depth, width, thickness, centerFillet, edgeFillet) { }

		public static Return<RolledAngleShape> TryConstruct(double depth, double width, double thickness, double centerFillet, double edgeFillet)
			=> Checked(new RolledAngleShape(depth, width, thickness, centerFillet, edgeFillet));

		[Category("Dimensions"), DisplayName("Depth"), Description("Length of the vertical leg, length units."), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Length of the horizontal leg, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double CenterFillet { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double EdgeFillet { get => Dim(4); set => SetDim(4, value); }

		protected override string CheckDimensions() => Rules(Depth, Width, Thickness, CenterFillet, EdgeFillet);

		/// <summary>
		/// A single angle is drawn with the back of its vertical leg on x = 0.
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline(Corners(Depth, Width, Thickness, CenterFillet, EdgeFillet, 0.0));

		/// <summary>
		/// The thickness must be under both leg lengths; the defaults pass with 0.375 &lt; 4.
		/// </summary>
		internal static string Rules(double d, double b, double t, double r1, double r2) => Check(
			Positive(d, "Depth"), Positive(b, "Width"), Positive(t, "Thickness"), NotNegative(r1, "Center fillet"), NotNegative(r2, "Edge fillet"),
			(t < d && t < b, "Thickness must be less than both legs."));

		/// <summary>
		/// The corners with the back of the vertical leg at x = x0.
		/// </summary>
		internal static (double X, double Y, double R)[] Corners(double d, double b, double t, double r1, double r2, double x0)
		{
			// Six corners run counter-clockwise from the heel at (x0, 0): out along the horizontal
			// leg, up its tip (r2), in to the inside corner (r1), up to the vertical leg's tip
			// (r2), and across to its back. The heel and the two outer back corners are sharp.
			return new (double X, double Y, double R)[] { (x0, 0, 0), (x0 + b, 0, 0), (x0 + b, t, r2), (x0 + t, t, r1), (x0 + t, d, r2), (x0, d, 0) };
		}
	}

	/// <summary>
	/// Two rolled angles back to back, their vertical legs Spacing apart; Width is the overall width.
	/// </summary>
	public class RolledDoubleAngleShape : BaseParametricShape
	{
		/// <summary>
		/// Default pair in inches: each leg is (8.375 - 0.375) / 2 = 4 wide, so each half matches
		/// the single-angle default, set 0.375 apart.
		/// </summary>
		public RolledDoubleAngleShape() : this(4.0, 8.375, 0.375, 0.375, 0.25, 0.375) { }

		public RolledDoubleAngleShape(double depth, double width, double thickness, double centerFillet, double edgeFillet, double spacing)
			: base(depth, width, thickness, centerFillet, edgeFillet, spacing) { }

		public static Return<RolledDoubleAngleShape> TryConstruct(double depth, double width, double thickness, double centerFillet, double edgeFillet, double spacing)
			=> Checked(new RolledDoubleAngleShape(depth, width, thickness, centerFillet, edgeFillet, spacing));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Overall width of both angles and the spacing, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double CenterFillet { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double EdgeFillet { get => Dim(4); set => SetDim(4, value); }

		/// <summary>
		/// Zero spacing passes both the unit range and Rules, and it leaves the backs of the two
		/// angles touching on x = 0.
		/// </summary>
		[Category("Dimensions"), DisplayName("Spacing"), Abbreviation("s"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double Spacing { get => Dim(5); set => SetDim(5, value); }

		protected override string CheckDimensions() => Rules(Depth, Width, Thickness, CenterFillet, EdgeFillet, Spacing);

		protected override void Build(Profile profile) => Draw(profile, Depth, Width, Thickness, CenterFillet, EdgeFillet, Spacing);

		/// <summary>
		/// Spacing is checked first, and only when those checks give null does ?? fall through to
		/// the single-angle rules on one angle's leg width (b - s) / 2. Because s &lt; b is
		/// required, that leg width is positive before the angle rules run, and the thickness must
		/// then also be under it.
		/// </summary>
		internal static string Rules(double d, double b, double t, double r1, double r2, double s)
			=> Check(NotNegative(s, "Spacing"), (s < b, "Spacing must be less than the width.")) ?? RolledAngleShape.Rules(d, (b - s) / 2.0, t, r1, r2);

		internal static void Draw(Profile profile, double d, double b, double t, double r1, double r2, double s)
		{
			// The right angle's back sits at x = s / 2. With the defaults it spans 0.1875 to
			// 0.1875 + 4 = 4.1875, which is b / 2, so the overall width comes out as b.
			var right = RolledAngleShape.Corners(d, (b - s) / 2.0, t, r1, r2, s / 2.0);
			profile.Outline(right);
			// The left angle is the right one reflected in x = 0, keeping y and each corner
			// radius, and it is added as a second outline.
			profile.Outline(right.Select(c => (-c.X, c.Y, c.R)).ToArray());
		}
	}

	/// <summary>
	/// A zee with a centred web: the top flange runs right, the bottom flange left; Width is the
	/// overall width.
	/// </summary>
	public class RolledZeeShape : BaseParametricShape
	{
		/// <summary>
		/// Default zee in inches. The argument order is depth 8, width 5, flange thickness 0.4, web
		/// thickness 0.3, and then the edge fillet 0.1 before the center fillet 0.3.
		/// </summary>
		public RolledZeeShape() : this(8.0, 5.0, 0.4, 0.3, 0.1, 0.3) { }

		public RolledZeeShape(double depth, double width, double flangeThickness, double webThickness, double edgeFillet, double centerFillet)
			: base(depth, width, flangeThickness, webThickness, edgeFillet, centerFillet) { }

		public static Return<RolledZeeShape> TryConstruct(double depth, double width, double flangeThickness, double webThickness, double edgeFillet, double centerFillet)
			=> Checked(new RolledZeeShape(depth, width, flangeThickness, webThickness, edgeFillet, centerFillet));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Overall width from one flange tip to the other, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double WebThickness { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double EdgeFillet { get => Dim(4); set => SetDim(4, value); }

		[Category("Dimensions"), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double CenterFillet { get => Dim(5); set => SetDim(5, value); }

		protected override string CheckDimensions() => Rules(Depth, Width, FlangeThickness, WebThickness, EdgeFillet, CenterFillet);

		protected override void Build(Profile profile) => Draw(profile, Depth, Width, FlangeThickness, WebThickness, EdgeFillet, CenterFillet);

		/// <summary>
		/// The zee lists r2 before r1 and has a single tf. This passes them to the I-shape rules in
		/// that method's order, with tf used for both flange thicknesses. The defaults pass with 2
		/// × 0.4 = 0.8 &lt; 8 and 0.3 &lt; 5.
		/// </summary>
		internal static string Rules(double d, double b, double tf, double tw, double r2, double r1) => RolledIShape.Rules(d, b, tw, tf, tf, r1, r2);

		internal static void Draw(Profile profile, double d, double b, double tf, double tw, double r2, double r1)
		{
			// x is half the overall width and w half the web thickness; the defaults give 2.5 and
			// 0.15.
			double x = b / 2.0, w = tw / 2.0;
			// Counter-clockwise from the bottom flange's left tip: the bottom flange spans -x to
			// the web's right face, and the web rises to just under the top flange (r1). The top
			// flange runs out to x (r2 at its underside tip), then back along the top to the web's
			// left face. The web then drops to the bottom flange (r1), which ends with r2 at its
			// tip.
			profile.Outline((-x, 0, 0), (w, 0, 0), (w, d - tf, r1), (x, d - tf, r2), (x, d, 0), (-w, d, 0), (-w, tf, r1), (-x, tf, r2));
		}
	}

	/// <summary>
	/// A rectangular hollow section with rounded outside and inside corners.
	/// </summary>
	public class RolledTubeShape : BaseParametricShape
	{
		/// <summary>
		/// Default tube in inches: 8 deep and 4 wide, with a 0.25 wall, an inside corner radius of
		/// 0.25 and an outside radius of 0.5.
		/// </summary>
		public RolledTubeShape() : this(8.0, 4.0, 0.25, 0.25, 0.5) { }

		public RolledTubeShape(double depth, double width, double thickness, double insideFillet, double outsideFillet)
			: base(depth, width, thickness, insideFillet, outsideFillet) { }

		public static Return<RolledTubeShape> TryConstruct(double depth, double width, double thickness, double insideFillet, double outsideFillet)
			=> Checked(new RolledTubeShape(depth, width, thickness, insideFillet, outsideFillet));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Inside Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double InsideFillet { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Outside Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double OutsideFillet { get => Dim(4); set => SetDim(4, value); }

		protected override string CheckDimensions() => Rules(Depth, Width, Thickness, InsideFillet, OutsideFillet);

		protected override void Build(Profile profile) => Draw(profile, Depth, Width, Thickness, InsideFillet, OutsideFillet);

		/// <summary>
		/// HSS torsional constant, AISC 360 commentary H3: 2(B - t)(H - t)t - 4.5(4 - π)t³.
		/// </summary>
		public static double CalcC(double depth, double width, double thickness)
		{
			// With the default 8 by 4 by 0.25 tube, 2 × 3.75 × 7.75 × 0.25 = 14.531, minus 4.5 ×
			// 0.8584 × 0.015625 ≈ 0.060, gives about 14.47. The arguments are the outside sizes
			// and the wall thickness, and no fillet value enters.
			return 2.0 * (width - thickness) * (depth - thickness) * thickness - 4.5 * (4.0 - Math.PI) * Math.Pow(thickness, 3);
		}

		/// <summary>
		/// Flat width between the outside corner arcs (outside radius = inside fillet + t) over t.
		/// </summary>
		public static double CalcB_t(double width, double thickness, double insideFillet)
		{
			// The corner allowance on each side is the inside fillet plus the wall, so the
			// defaults give (4 - 2 × 0.5) / 0.25 = 12. A large fillet or a thick wall on a narrow
			// tube makes the result zero or negative, and a zero thickness gives an infinite or
			// NaN double.
			return (width - 2.0 * (insideFillet + thickness)) / thickness;
		}

		public static double CalcHt_t(double depth, double thickness, double insideFillet)
		{
			// The same ratio taken across the depth; the defaults give (8 - 1) / 0.25 = 28.
			return CalcB_t(depth, thickness, insideFillet);
		}

		/// <summary>
		/// Requiring 2t to be under the smaller outside size keeps the hole's width and depth, b -
		/// 2t and d - 2t, positive; the defaults leave a hole of 3.5 by 7.5.
		/// </summary>
		internal static string Rules(double d, double b, double t, double r1, double r2) => Check(
			Positive(d, "Depth"), Positive(b, "Width"), Positive(t, "Thickness"), NotNegative(r1, "Inside fillet"), NotNegative(r2, "Outside fillet"),
			(2.0 * t < Math.Min(d, b), "Thickness must be less than half the width and half the depth."));

		internal static void Draw(Profile profile, double d, double b, double t, double r1, double r2)
		{
			// The outside is the b by d rectangle centred on the origin with corner radius r2;
			// Corners takes the width before the depth.
			profile.Outline(RolledRectangleShape.Corners(b, d, r2));
			// The hole is the outside shrunk by t on every side and rounded with r1, both centred,
			// so the wall stays t thick along the flat sides.
			profile.Hole(RolledRectangleShape.Corners(b - 2.0 * t, d - 2.0 * t, r1));
		}
	}

	/// <summary>
	/// A rectangle with its four corners rounded.
	/// </summary>
	public class RolledRectangleShape : BaseParametricShape
	{
		/// <summary>
		/// Default rectangle in inches: 12 deep, 6 wide, with a corner radius of 0.5.
		/// </summary>
		public RolledRectangleShape() : this(12.0, 6.0, 0.5) { }

		public RolledRectangleShape(double depth, double width, double radius) : base(depth, width, radius) { }

		public static Return<RolledRectangleShape> TryConstruct(double depth, double width, double radius) => Checked(new RolledRectangleShape(depth, width, radius));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Radius"), Abbreviation("r"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double Radius { get => Dim(2); set => SetDim(2, value); }

		/// <summary>
		/// A zero radius passes and gives sharp corners.
		/// </summary>
		protected override string CheckDimensions() => Check(Positive(Depth, "Depth"), Positive(Width, "Width"), NotNegative(Radius, "Radius"));

		/// <summary>
		/// Width goes first, to match the b, d order of Corners.
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline(Corners(Width, Depth, Radius));

		/// <summary>
		/// A centred b by d rectangle with every corner of radius r.
		/// </summary>
		internal static (double X, double Y, double R)[] Corners(double b, double d, double r)
		{
			// Half sizes; the default rectangle gives x = 3 and y = 6.
			double x = b / 2.0, y = d / 2.0;
			// The corners run counter-clockwise from the bottom left, each with the same radius r;
			// the tube also calls this for its hole, using the smaller sizes and r1.
			return new (double X, double Y, double R)[] { (-x, -y, r), (x, -y, r), (x, y, r), (-x, y, r) };
		}
	}
}
