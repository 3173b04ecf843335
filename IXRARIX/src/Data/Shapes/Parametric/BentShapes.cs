/*
 * Bent shapes keep depth and width at dimension indices 0 and 1, and thickness and inside radius
 * at 2 and 3, where the base class reads them; any extra values go from index 4 on. Each Build
 * lays out the plate's centre line, and Bend passes it to Profile.Strip, which offsets it by half
 * the thickness on each side and rounds every interior bend. Rules are (condition, message) pairs;
 * BentRules puts the thickness and radius rules ahead of the shape's own, so their messages come
 * first when several fail. TryConstruct returns either the shape or the first error from
 * ValidateDimensions.
 */
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes.Parametric
{
	/// <summary>
	/// Cold-formed shapes: a plate of one thickness bent along its centre line, every bend with the
	/// inside radius on its inner face and the inside radius plus the thickness on its outer face.
	/// Lengths are out to out.
	/// </summary>
	public abstract class BaseBentShape : BaseParametricShape
	{
		protected BaseBentShape(params double[] dimensions) : base(dimensions) { }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Inside Radius"), Abbreviation("r"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double InsideRadius { get => Dim(3); set => SetDim(3, value); }

		protected (bool, string)[] BentRules(params (bool, string)[] more)
		{
			var rules = new List<(bool, string)> { Positive(Thickness, "Thickness"), NotNegative(InsideRadius, "Inside radius") };
			rules.AddRange(more);
			return rules.ToArray();
		}

		protected void Bend(Profile profile, params (double X, double Y)[] centreLine)
		{
			// Outer radius = inside radius + thickness, so both faces of a bend share one centre
			// and the plate keeps its thickness round the bend.
			profile.Strip(Thickness, InsideRadius, InsideRadius + Thickness, centreLine);
		}
	}

	public class BentAngleShape : BaseBentShape
	{
		public BentAngleShape() : this(4.0, 4.0, 0.125, 0.1875) { }

		public BentAngleShape(double depth, double width, double thickness, double insideRadius) : base(depth, width, thickness, insideRadius) { }

		/// <summary>
		/// Validation runs once through Checked; the Return holds either the shape or the first
		/// error message.
		/// </summary>
		public static Return<BentAngleShape> TryConstruct(double depth, double width, double thickness, double insideRadius)
			=> Checked(new BentAngleShape(depth, width, thickness, insideRadius));

		[Category("Dimensions"), DisplayName("Depth"), Description("Length of the vertical leg, length units."), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Length of the horizontal leg, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(Width, "Width"),
			(Thickness < Depth && Thickness < Width, "Thickness must be less than both legs.")));

		protected override void Build(Profile profile)
		{
			// h is half the thickness: the centre line sits this far inside each outer face.
			double h = Thickness / 2.0;
			// The legs' outer faces lie on x = 0 and y = 0, and the ends are square at y = Depth
			// and x = Width, so both legs are measured out to out. Example: the defaults give h =
			// 0.0625 and the centre line (0.0625, 4), (0.0625, 0.0625), (4, 0.0625).
			Bend(profile, (h, Depth), (h, h), (Width, h));
		}
	}

	/// <summary>
	/// A bent angle whose legs end in lips turned toward each other.
	/// </summary>
	public class BentAngleLipsShape : BaseBentShape
	{
		public BentAngleLipsShape() : this(4.0, 4.0, 0.125, 0.1875, 1.0) { }

		public BentAngleLipsShape(double depth, double width, double thickness, double insideRadius, double lip) : base(depth, width, thickness, insideRadius, lip) { }

		public static Return<BentAngleLipsShape> TryConstruct(double depth, double width, double thickness, double insideRadius, double lip)
			=> Checked(new BentAngleLipsShape(depth, width, thickness, insideRadius, lip));

		[Category("Dimensions"), DisplayName("Depth"), Description("Length of the vertical leg, length units."), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Length of the horizontal leg, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Lip"), Abbreviation("l"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Lip { get => Dim(4); set => SetDim(4, value); }

		/// <summary>
		/// A lip must reach past the thickness of the leg it leaves and stay shorter than both
		/// legs.
		/// </summary>
		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(Width, "Width"),
			(Thickness < Lip, "The lip must be longer than the thickness."),
			(Lip < Depth && Lip < Width, "The lip must be shorter than both legs.")));

		protected override void Build(Profile profile)
		{
			double h = Thickness / 2.0;
			// Each lip runs from the end of one leg toward the other leg: the top lip along y =
			// Depth - h out to x = Lip, the other along x = Width - h up to y = Lip, so a lip
			// reaches Lip from the outer face of the leg it leaves.
			Bend(profile, (Lip, Depth - h), (h, Depth - h), (h, h), (Width - h, h), (Width - h, Lip));
		}
	}

	public class BentChannelShape : BaseBentShape
	{
		public BentChannelShape() : this(8.0, 2.5, 0.125, 0.1875) { }

		public BentChannelShape(double depth, double width, double thickness, double insideRadius) : base(depth, width, thickness, insideRadius) { }

		public static Return<BentChannelShape> TryConstruct(double depth, double width, double thickness, double insideRadius)
			=> Checked(new BentChannelShape(depth, width, thickness, insideRadius));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		/// <summary>
		/// The two flanges stack across the depth, so twice the thickness must fit in it; the web
		/// takes one thickness of the width.
		/// </summary>
		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(Width, "Width"),
			(2.0 * Thickness < Depth, "Thickness must be less than half the depth."), (Thickness < Width, "Thickness must be less than the width.")));

		protected override void Build(Profile profile)
		{
			double h = Thickness / 2.0;
			// Web centre line at x = h; the flanges run to x = Width, with outer faces on y = 0
			// and y = Depth.
			Bend(profile, (Width, Depth - h), (h, Depth - h), (h, h), (Width, h));
		}
	}

	/// <summary>
	/// A bent channel whose flanges end in lips turned toward each other.
	/// </summary>
	public class BentChannelLipsShape : BaseBentShape
	{
		public BentChannelLipsShape() : this(8.0, 2.5, 0.075, 0.1875, 0.75) { }

		public BentChannelLipsShape(double depth, double width, double thickness, double insideRadius, double lip) : base(depth, width, thickness, insideRadius, lip) { }

		public static Return<BentChannelLipsShape> TryConstruct(double depth, double width, double thickness, double insideRadius, double lip)
			=> Checked(new BentChannelLipsShape(depth, width, thickness, insideRadius, lip));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Lip"), Abbreviation("l"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Lip { get => Dim(4); set => SetDim(4, value); }

		/// <summary>
		/// The flange width holds the web and a lip, one thickness each; the lip tips end at y =
		/// Lip and y = Depth - Lip, so 2·Lip &lt; Depth keeps them apart.
		/// </summary>
		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(Width, "Width"),
			(2.0 * Thickness < Width, "Thickness must be less than half the width."),
			(Thickness < Lip, "The lip must be longer than the thickness."), (2.0 * Lip < Depth, "The lips must be shorter than half the depth.")));

		protected override void Build(Profile profile)
		{
			double h = Thickness / 2.0;
			// Both lips lie along x = Width - h and point toward each other, each measured out to
			// out from its flange's outer face.
			Bend(profile, (Width - h, Depth - Lip), (Width - h, Depth - h), (h, Depth - h), (h, h), (Width - h, h), (Width - h, Lip));
		}
	}

	/// <summary>
	/// A bent zee with a centred web: the top flange runs right, the bottom flange left; Width is the
	/// overall width.
	/// </summary>
	public class BentZeeShape : BaseBentShape
	{
		public BentZeeShape() : this(8.0, 5.0, 0.075, 0.1875) { }

		public BentZeeShape(double depth, double width, double thickness, double insideRadius) : base(depth, width, thickness, insideRadius) { }

		public static Return<BentZeeShape> TryConstruct(double depth, double width, double thickness, double insideRadius)
			=> Checked(new BentZeeShape(depth, width, thickness, insideRadius));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(Width, "Width"),
			(2.0 * Thickness < Depth, "Thickness must be less than half the depth."), (Thickness < Width / 2.0, "Thickness must be less than half the width.")));

		protected override void Build(Profile profile)
		{
			double h = Thickness / 2.0;
			// The web centre line is at x = Width / 2; the bottom flange runs left to x = 0 and
			// the top flange right to x = Width, with square ends, so Width is the overall width.
			// Example: the defaults put the web centre at x = 2.5.
			Bend(profile, (0.0, h), (Width / 2.0, h), (Width / 2.0, Depth - h), (Width, Depth - h));
		}
	}

	/// <summary>
	/// A bent zee whose flanges end in lips turned toward the web side, LipAngle off the flange.
	/// </summary>
	public class BentZeeLipsShape : BaseBentShape
	{
		/// <summary>
		/// LipAngle is in radians, since Build feeds it straight to Math.Cos and Math.Sin; the
		/// default π/2 sets each lip square to its flange.
		/// </summary>
		public BentZeeLipsShape() : this(8.0, 5.0, 0.075, 0.1875, 0.75, Math.PI / 2.0) { }

		public BentZeeLipsShape(double depth, double width, double thickness, double insideRadius, double lip, double lipAngle)
			: base(depth, width, thickness, insideRadius, lip, lipAngle) { }

		public static Return<BentZeeLipsShape> TryConstruct(double depth, double width, double thickness, double insideRadius, double lip, double lipAngle)
			=> Checked(new BentZeeLipsShape(depth, width, thickness, insideRadius, lip, lipAngle));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Lip"), Abbreviation("l"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Lip { get => Dim(4); set => SetDim(4, value); }

		[Category("Dimensions"), DisplayName("Lip Angle"), Description("Angle between a lip and its flange, angle units."), Abbreviation("θ"), Units(ETUnit.ANGLE_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double LipAngle { get => Dim(5); set => SetDim(5, value); }

		/// <summary>
		/// The lip angle is in radians and must lie strictly between 0 and π.
		/// </summary>
		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(Width, "Width"),
			(2.0 * Thickness < Depth, "Thickness must be less than half the depth."), (Thickness < Width / 2.0, "Thickness must be less than half the width."),
			(Thickness < Lip, "The lip must be longer than the thickness."), (Lip < Depth / 2.0, "The lips must be shorter than half the depth."),
			(LipAngle > 0.0 && LipAngle < Math.PI, "Lip angle must be between 0 and 180 degrees.")));

		protected override void Build(Profile profile)
		{
			// l is the lip's centre-line length, since the flange centre line is already h inside
			// the outer face. Example: LipAngle = π/2 gives dx ≈ 0 and dy = Lip - h, so the lip
			// tips land at (h, Lip) and (Width - h, Depth - Lip).
			double h = Thickness / 2.0, l = Lip - h, dx = l * Math.Cos(LipAngle), dy = l * Math.Sin(LipAngle);
			Bend(profile, (h - dx, h + dy), (h, h), (Width / 2.0, h), (Width / 2.0, Depth - h), (Width - h, Depth - h), (Width - h + dx, Depth - h - dy));
		}
	}

	/// <summary>
	/// A bent hat: the crown on top, a flange running outward from the foot of each web. Width is the
	/// overall width; Opening is the clear distance between the webs.
	/// </summary>
	public class BentHatShape : BaseBentShape
	{
		public BentHatShape() : this(3.0, 7.0, 3.0, 0.075, 0.1875) { }

		/// <summary>
		/// Opening comes third here but is stored at index 4, since indices 2 and 3 hold the
		/// thickness and inside radius read by the base class.
		/// </summary>
		public BentHatShape(double depth, double width, double opening, double thickness, double insideRadius) : base(depth, width, thickness, insideRadius, opening) { }

		public static Return<BentHatShape> TryConstruct(double depth, double width, double opening, double thickness, double insideRadius)
			=> Checked(new BentHatShape(depth, width, opening, thickness, insideRadius));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Opening"), Description("Clear distance between the webs, length units."), Abbreviation("o"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Opening { get => Dim(4); set => SetDim(4, value); }

		/// <summary>
		/// Opening plus two web thicknesses must fit in Width, leaving each flange (Width -
		/// Opening) / 2 - Thickness long, out to out.
		/// </summary>
		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(Width, "Width"), Positive(Opening, "Opening"),
			(Opening + 2.0 * Thickness < Width, "The opening and both webs must fit in the width."), (2.0 * Thickness < Depth, "Thickness must be less than half the depth.")));

		protected override void Build(Profile profile)
		{
			// The web centre lines sit h outside the opening, so their inner faces are Opening
			// apart. Example: Width 7, Opening 3 and thickness 0.075 give left = 1.9625 and right
			// = 5.0375, with inner faces at 2.0 and 5.0.
			double h = Thickness / 2.0, left = (Width - Opening) / 2.0 - h, right = (Width + Opening) / 2.0 + h;
			// The foot flanges run out to x = 0 and x = Width along y = h; the crown joins the
			// webs along y = Depth - h.
			Bend(profile, (0.0, h), (left, h), (left, Depth - h), (right, Depth - h), (right, h), (Width, h));
		}
	}

	/// <summary>
	/// An eave strut: a web with a top and a bottom flange set at given angles to it, each flange
	/// ending in a lip that is either parallel to the web or square to its flange.
	/// </summary>
	public class BentEaveStrutShape : BaseBentShape
	{
		public BentEaveStrutShape() : this(8.0, 3.5, 4.0, 0.075, 0.1875, 1.0, Math.PI / 2.0, Math.PI / 2.0, true) { }

		/// <summary>
		/// Stored order: depth, top width, thickness, inside radius, bottom width, lip, top angle,
		/// bottom angle, then the lip option as 1.0 or 0.0, matching the Dim indices below.
		/// </summary>
		public BentEaveStrutShape(double depth, double topWidth, double bottomWidth, double thickness, double insideRadius, double lip,
			double topFlangeAngle, double bottomFlangeAngle, bool lipParallelToWeb)
			: base(depth, topWidth, thickness, insideRadius, bottomWidth, lip, topFlangeAngle, bottomFlangeAngle, lipParallelToWeb ? 1.0 : 0.0) { }

		public static Return<BentEaveStrutShape> TryConstruct(double depth, double topWidth, double bottomWidth, double thickness, double insideRadius, double lip,
			double topFlangeAngle, double bottomFlangeAngle, bool lipParallelToWeb)
			=> Checked(new BentEaveStrutShape(depth, topWidth, bottomWidth, thickness, insideRadius, lip, topFlangeAngle, bottomFlangeAngle, lipParallelToWeb));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Top Width"), Abbreviation("bt"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double TopWidth { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Bottom Width"), Abbreviation("bb"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double BottomWidth { get => Dim(4); set => SetDim(4, value); }

		[Category("Dimensions"), DisplayName("Lip"), Abbreviation("l"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Lip { get => Dim(5); set => SetDim(5, value); }

		[Category("Dimensions"), DisplayName("Top Flange Angle"), Description("Angle between the web and the top flange, angle units."), Units(ETUnit.ANGLE_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double TopFlangeAngle { get => Dim(6); set => SetDim(6, value); }

		[Category("Dimensions"), DisplayName("Bottom Flange Angle"), Description("Angle between the web and the bottom flange, angle units."), Units(ETUnit.ANGLE_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double BottomFlangeAngle { get => Dim(7); set => SetDim(7, value); }

		/// <summary>
		/// Any nonzero stored value reads as true.
		/// </summary>
		[Category("Dimensions"), DisplayName("Lip Parallel to Web"), BooleanText("Parallel to web", "Square to flange")]
		public bool LipParallelToWeb { get => Dim(8) != 0.0; set => SetDim(8, value ? 1.0 : 0.0); }

		/// <summary>
		/// Both flange angles are in radians and must lie strictly between 0 and π.
		/// </summary>
		protected override string CheckDimensions() => Check(BentRules(Positive(Depth, "Depth"), Positive(TopWidth, "Top width"), Positive(BottomWidth, "Bottom width"),
			(Thickness < Lip, "The lip must be longer than the thickness."), (2.0 * Thickness < TopWidth && 2.0 * Thickness < BottomWidth, "Thickness must be less than half the flange widths."),
			(2.0 * Thickness < Depth, "Thickness must be less than half the depth."), (Lip < Depth / 2.0, "The lips must be shorter than half the depth."),
			(TopFlangeAngle > 0.0 && TopFlangeAngle < Math.PI && BottomFlangeAngle > 0.0 && BottomFlangeAngle < Math.PI, "Flange angles must be between 0 and 180 degrees.")));

		protected override void Build(Profile profile)
		{
			// top and bottom are the unit directions of the flanges. Each angle is measured from
			// the web's direction toward the other flange, so π/2 gives a horizontal flange and a
			// smaller angle tilts it toward the other flange. A parallel lip points straight
			// toward the other flange; a square lip is its flange direction turned a quarter turn,
			// and at π/2 the two agree. Each flange centre line runs Width - Thickness from the
			// web centre, so at π/2 the lip's outer face lands at x = Width.
			double h = Thickness / 2.0, l = Lip - h;
			(double X, double Y) top = (Math.Sin(TopFlangeAngle), -Math.Cos(TopFlangeAngle)), bottom = (Math.Sin(BottomFlangeAngle), Math.Cos(BottomFlangeAngle));
			(double X, double Y) topLip = LipParallelToWeb ? (0.0, -1.0) : (top.Y, -top.X), bottomLip = LipParallelToWeb ? (0.0, 1.0) : (-bottom.Y, bottom.X);
			(double X, double Y) topEnd = (h + top.X * (TopWidth - Thickness), Depth - h + top.Y * (TopWidth - Thickness)), bottomEnd = (h + bottom.X * (BottomWidth - Thickness), h + bottom.Y * (BottomWidth - Thickness));
			// The centre line runs from the bottom lip tip along the bottom flange, up the web at
			// x = h, and along the top flange to the top lip tip. With l = Lip - h and flange
			// angles of π/2, the tips land at y = Lip and y = Depth - Lip, Lip from each flange's
			// outer face.
			Bend(profile, (bottomEnd.X + bottomLip.X * l, bottomEnd.Y + bottomLip.Y * l), bottomEnd, (h, h), (h, Depth - h), topEnd, (topEnd.X + topLip.X * l, topEnd.Y + topLip.Y * l));
		}
	}
}
