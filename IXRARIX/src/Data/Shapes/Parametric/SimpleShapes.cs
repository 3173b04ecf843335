/*
 * Defines parametric cross-section shapes. Each one is a BaseParametricShape subclass that keeps
 * its dimensions in base-class slots, read with Dim and written with SetDim at fixed indices.
 * Every class follows the same pattern: a parameterless constructor with default sizes, a
 * constructor that forwards the dimensions to the base in slot order, and a TryConstruct that
 * hands a new instance to Checked to get a Return wrapper. The attributed properties supply
 * display names, abbreviations and units, CheckDimensions returns the string that Check builds
 * from its conditions, and Build draws into a Profile. The standard sections hand both their rules
 * and their drawing to the matching Rolled* helper, passing 0.0 for the helper's trailing
 * arguments.
 */
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IXRARIX.Data.Shapes.Parametric
{
	/// <summary>
	/// Solid rectangle: Depth is stored in slot 0 and Width in slot 1.
	/// </summary>
	public class RectangleShape : BaseParametricShape
	{
		public RectangleShape() : this(12.0, 6.0) { }

		/// <summary>
		/// The position of each argument in the base call fixes its slot index. Depth goes to slot
		/// 0 and width to slot 1, which is what Dim(0) and Dim(1) below read, so reordering these
		/// arguments would swap what the properties report.
		/// </summary>
		public RectangleShape(double depth, double width) : base(depth, width) { }

		/// <summary>
		/// Builds the shape unconditionally and lets Checked turn it into a
		/// Return&lt;RectangleShape&gt;. Callers that need to handle bad dimensions should use this
		/// rather than the constructor.
		/// </summary>
		public static Return<RectangleShape> TryConstruct(double depth, double width) => Checked(new RectangleShape(depth, width));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		/// <summary>
		/// Each Positive call pairs one dimension with the name used in its message. No rule links
		/// the two values, so any pair of positive numbers passes.
		/// </summary>
		protected override string CheckDimensions() => Check(Positive(Depth, "Depth"), Positive(Width, "Width"));

		/// <summary>
		/// Corners takes the width before the depth, the reverse of this class's constructor order,
		/// and 0.0 is passed as its third argument.
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline(RolledRectangleShape.Corners(Width, Depth, 0.0));
	}

	public class CircleShape : BaseParametricShape
	{
		public CircleShape() : this(6.0) { }

		public CircleShape(double diameter) : base(diameter) { }

		public static Return<CircleShape> TryConstruct(double diameter) => Checked(new CircleShape(diameter));

		[Category("Dimensions"), DisplayName("Diameter"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Diameter { get => Dim(0); set => SetDim(0, value); }

		protected override string CheckDimensions() => Check(Positive(Diameter, "Diameter"));

		/// <summary>
		/// The shape stores a diameter while Profile.Circle is given half of it. For example, the
		/// default 6.0 produces a circle built from 3.0.
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline(Profile.Circle(Diameter / 2.0));
	}

	public class PipeShape : BaseParametricShape
	{
		public PipeShape() : this(6.625, 6.065) { }

		public PipeShape(double outerDiameter, double innerDiameter) : base(outerDiameter, innerDiameter) { }

		public static Return<PipeShape> TryConstruct(double outerDiameter, double innerDiameter) => Checked(new PipeShape(outerDiameter, innerDiameter));

		[Category("Dimensions"), DisplayName("Outer Diameter"), Abbreviation("do"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double OuterDiameter { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Inner Diameter"), Abbreviation("di"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double InnerDiameter { get => Dim(1); set => SetDim(1, value); }

		/// <summary>
		/// Both diameters must be positive, and the inner must be strictly smaller, so equal
		/// diameters (a zero-thickness wall) are rejected. With the defaults, the wall is (6.625 -
		/// 6.065) / 2 = 0.28.
		/// </summary>
		protected override string CheckDimensions() => Check(Positive(OuterDiameter, "Outer diameter"), Positive(InnerDiameter, "Inner diameter"),
			(InnerDiameter < OuterDiameter, "Inner diameter must be less than the outer diameter."));

		protected override void Build(Profile profile)
		{
			// Both circles are built from a radius alone, so the hole shares the outline's centre
			// and the wall is uniform all round.
			profile.Outline(Profile.Circle(OuterDiameter / 2.0));
			profile.Hole(Profile.Circle(InnerDiameter / 2.0));
		}
	}

	/// <summary>
	/// A curved plate: a ring sector of the given centre-line radius and sweep angle.
	/// </summary>
	public class PipeSectionShape : BaseParametricShape
	{
		/// <summary>
		/// The default angle is π/2, so Build sweeps from -π/4 to +π/4 about the positive x axis.
		/// With these defaults the faces sit at radii 6.25 and 5.75.
		/// </summary>
		public PipeSectionShape() : this(6.0, 0.5, Math.PI / 2.0) { }

		public PipeSectionShape(double radius, double thickness, double angle) : base(radius, thickness, angle) { }

		public static Return<PipeSectionShape> TryConstruct(double radius, double thickness, double angle) => Checked(new PipeSectionShape(radius, thickness, angle));

		[Category("Dimensions"), DisplayName("Radius"), Description("Radius to the centre of the wall, length units."), Abbreviation("r"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Radius { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Angle"), Description("Angle the section sweeps, angle units."), Abbreviation("α"), Units(ETUnit.ANGLE_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Angle { get => Dim(2); set => SetDim(2, value); }

		/// <summary>
		/// The first tuple keeps the inner face radius, Radius - Thickness / 2, above zero. For
		/// example, Radius 6 allows any Thickness below 12. The second tuple stops the sweep from
		/// closing on itself, so a full ring has to be modelled as PipeShape instead.
		/// </summary>
		protected override string CheckDimensions() => Check(Positive(Radius, "Radius"), Positive(Thickness, "Thickness"), Positive(Angle, "Angle"),
			(Thickness < 2.0 * Radius, "Thickness must be less than twice the radius."),
			(Angle < 2.0 * Math.PI, "Angle must be less than a full circle."));

		protected override void Build(Profile profile)
		{
			// The outer face runs counter-clockwise from -Angle/2 to +Angle/2 at the centre-line
			// radius plus half the wall.
			var outer = Profile.Arc(0.0, 0.0, Radius + Thickness / 2.0, -Angle / 2.0, Angle / 2.0);
			// The inner face is appended with its angles reversed, so the point list walks back
			// from +Angle/2 to -Angle/2. The two arcs then join end to end into one closed loop
			// instead of crossing.
			outer.AddRange(Profile.Arc(0.0, 0.0, Radius - Thickness / 2.0, Angle / 2.0, -Angle / 2.0));
			profile.Outline(outer);
		}
	}

	public class RectangularTubeShape : BaseParametricShape
	{
		public RectangularTubeShape() : this(8.0, 4.0, 0.25) { }

		public RectangularTubeShape(double depth, double width, double thickness) : base(depth, width, thickness) { }

		public static Return<RectangularTubeShape> TryConstruct(double depth, double width, double thickness) => Checked(new RectangularTubeShape(depth, width, thickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(2); set => SetDim(2, value); }

		/// <summary>
		/// Rules and drawing both come from RolledTubeShape, with the same argument order in both
		/// calls. The two zeros are the only difference from calling the helper directly.
		/// </summary>
		protected override string CheckDimensions() => RolledTubeShape.Rules(Depth, Width, Thickness, 0.0, 0.0);

		protected override void Build(Profile profile) => RolledTubeShape.Draw(profile, Depth, Width, Thickness, 0.0, 0.0);
	}

	public class IShape : BaseParametricShape
	{
		public IShape() : this(12.0, 6.0, 0.5, 0.3) { }

		public IShape(double depth, double width, double flangeThickness, double webThickness) : base(depth, width, flangeThickness, webThickness) { }

		public static Return<IShape> TryConstruct(double depth, double width, double flangeThickness, double webThickness) => Checked(new IShape(depth, width, flangeThickness, webThickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double WebThickness { get => Dim(3); set => SetDim(3, value); }

		/// <summary>
		/// The helper takes the web thickness before the flange thickness, the reverse of this
		/// class's slot order, and gets FlangeThickness twice. Both flanges therefore share one
		/// thickness, and Build must keep the same argument list as this check.
		/// </summary>
		protected override string CheckDimensions() => RolledIShape.Rules(Depth, Width, WebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0);

		protected override void Build(Profile profile) => RolledIShape.Draw(profile, Depth, Width, WebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0);
	}

	public class ChannelShape : BaseParametricShape
	{
		public ChannelShape() : this(12.0, 3.0, 0.5, 0.3) { }

		public ChannelShape(double depth, double width, double flangeThickness, double webThickness) : base(depth, width, flangeThickness, webThickness) { }

		public static Return<ChannelShape> TryConstruct(double depth, double width, double flangeThickness, double webThickness) => Checked(new ChannelShape(depth, width, flangeThickness, webThickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double WebThickness { get => Dim(3); set => SetDim(3, value); }

		/// <summary>
		/// The same argument layout as IShape: web thickness first, then one flange thickness
		/// repeated for both flanges, then two zeros.
		/// </summary>
		protected override string CheckDimensions() => RolledChannelShape.Rules(Depth, Width, WebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0);

		protected override void Build(Profile profile) => RolledChannelShape.Draw(profile, Depth, Width, WebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0);
	}

	public class TeeShape : BaseParametricShape
	{
		public TeeShape() : this(6.0, 6.0, 0.5, 0.3) { }

		public TeeShape(double depth, double width, double flangeThickness, double webThickness) : base(depth, width, flangeThickness, webThickness) { }

		public static Return<TeeShape> TryConstruct(double depth, double width, double flangeThickness, double webThickness) => Checked(new TeeShape(depth, width, flangeThickness, webThickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double WebThickness { get => Dim(3); set => SetDim(3, value); }

		/// <summary>
		/// The tee helper takes two web thicknesses and two flange thicknesses. This class repeats
		/// its single value in each pair, which gives a stem of constant thickness.
		/// </summary>
		protected override string CheckDimensions() => RolledTeeShape.Rules(Depth, Width, WebThickness, WebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0, 0.0);

		protected override void Build(Profile profile) => RolledTeeShape.Draw(profile, Depth, Width, WebThickness, WebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0, 0.0);
	}

	/// <summary>
	/// A tee whose web narrows from the flange down to the stem tip.
	/// </summary>
	public class TaperedTeeShape : BaseParametricShape
	{
		public TaperedTeeShape() : this(6.0, 6.0, 0.5, 0.4, 0.25) { }

		public TaperedTeeShape(double depth, double width, double flangeThickness, double topWebThickness, double bottomWebThickness)
			: base(depth, width, flangeThickness, topWebThickness, bottomWebThickness) { }

		public static Return<TaperedTeeShape> TryConstruct(double depth, double width, double flangeThickness, double topWebThickness, double bottomWebThickness)
			=> Checked(new TaperedTeeShape(depth, width, flangeThickness, topWebThickness, bottomWebThickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Web Thickness 1"), Description("Thickness at the top of the web, length units."), Abbreviation("twt"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double TopWebThickness { get => Dim(3); set => SetDim(3, value); }

		[Category("Dimensions"), DisplayName("Web Thickness 2"), Description("Thickness at the bottom of the web, length units."), Abbreviation("twb"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double BottomWebThickness { get => Dim(4); set => SetDim(4, value); }

		/// <summary>
		/// The only change from TeeShape is that the two web slots get different values: top then
		/// bottom. With the defaults, the stem narrows from 0.4 at the flange to 0.25 at its tip.
		/// </summary>
		protected override string CheckDimensions() => RolledTeeShape.Rules(Depth, Width, TopWebThickness, BottomWebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0, 0.0);

		protected override void Build(Profile profile) => RolledTeeShape.Draw(profile, Depth, Width, TopWebThickness, BottomWebThickness, FlangeThickness, FlangeThickness, 0.0, 0.0, 0.0);
	}

	public class AngleShape : BaseParametricShape
	{
		public AngleShape() : this(4.0, 4.0, 0.375) { }

		public AngleShape(double verticalLeg, double horizontalLeg, double thickness) : base(verticalLeg, horizontalLeg, thickness) { }

		public static Return<AngleShape> TryConstruct(double verticalLeg, double horizontalLeg, double thickness) => Checked(new AngleShape(verticalLeg, horizontalLeg, thickness));

		[Category("Dimensions"), DisplayName("Depth"), Description("Length of the vertical leg, length units."), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Length of the horizontal leg, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(2); set => SetDim(2, value); }

		/// <summary>
		/// RolledAngleShape.Rules gets two trailing zeros, while Corners in Build gets three.
		/// </summary>
		protected override string CheckDimensions() => RolledAngleShape.Rules(Depth, Width, Thickness, 0.0, 0.0);

		protected override void Build(Profile profile) => profile.Outline(RolledAngleShape.Corners(Depth, Width, Thickness, 0.0, 0.0, 0.0));
	}

	/// <summary>
	/// Two angles back to back, their vertical legs the spacing apart.
	/// </summary>
	public class DoubleAngleShape : BaseParametricShape
	{
		/// <summary>
		/// Width covers both legs plus the gap between them. For example, 8.375 = 4.0 + 0.375 +
		/// 4.0, which gives two 4.0 horizontal legs with 0.375 spacing.
		/// </summary>
		public DoubleAngleShape() : this(4.0, 8.375, 0.375, 0.375) { }

		public DoubleAngleShape(double depth, double width, double thickness, double spacing) : base(depth, width, thickness, spacing) { }

		public static Return<DoubleAngleShape> TryConstruct(double depth, double width, double thickness, double spacing) => Checked(new DoubleAngleShape(depth, width, thickness, spacing));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Overall width of both angles and the spacing, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(2); set => SetDim(2, value); }

		/// <summary>
		/// Unlike every other dimension here, Spacing's range is NOT_NEGATIVE_VALUE, so 0.0 is
		/// allowed and puts the two vertical legs against each other.
		/// </summary>
		[Category("Dimensions"), DisplayName("Spacing"), Abbreviation("s"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double Spacing { get => Dim(3); set => SetDim(3, value); }

		protected override string CheckDimensions() => RolledDoubleAngleShape.Rules(Depth, Width, Thickness, 0.0, 0.0, Spacing);

		protected override void Build(Profile profile) => RolledDoubleAngleShape.Draw(profile, Depth, Width, Thickness, 0.0, 0.0, Spacing);
	}

	public class ZeeShape : BaseParametricShape
	{
		public ZeeShape() : this(8.0, 5.0, 0.4, 0.3) { }

		public ZeeShape(double depth, double width, double flangeThickness, double webThickness) : base(depth, width, flangeThickness, webThickness) { }

		public static Return<ZeeShape> TryConstruct(double depth, double width, double flangeThickness, double webThickness) => Checked(new ZeeShape(depth, width, flangeThickness, webThickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Overall width from one flange tip to the other, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double WebThickness { get => Dim(3); set => SetDim(3, value); }

		/// <summary>
		/// This helper takes the flange thickness before the web thickness, the opposite of the I,
		/// channel and tee helpers, so the order is not interchangeable between them.
		/// </summary>
		protected override string CheckDimensions() => RolledZeeShape.Rules(Depth, Width, FlangeThickness, WebThickness, 0.0, 0.0);

		protected override void Build(Profile profile) => RolledZeeShape.Draw(profile, Depth, Width, FlangeThickness, WebThickness, 0.0, 0.0);
	}

	/// <summary>
	/// A hat of sharp corners: the crown on top, a lip running outward from the foot of each web.
	/// </summary>
	public class HatShape : BaseParametricShape
	{
		public HatShape() : this(4.0, 4.0, 1.5, 0.25) { }

		public HatShape(double depth, double width, double lip, double thickness) : base(depth, width, lip, thickness) { }

		public static Return<HatShape> TryConstruct(double depth, double width, double lip, double thickness) => Checked(new HatShape(depth, width, lip, thickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Description("Width of the crown over the outer faces of the webs, length units."), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Lip"), Description("Length of each lip beyond the outer face of its web, length units."), Abbreviation("l"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Lip { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Thickness"), Abbreviation("t"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Thickness { get => Dim(3); set => SetDim(3, value); }

		/// <summary>
		/// The two tuples keep the wall centre lines used in Build in order. Width - Thickness / 2
		/// must exceed Thickness / 2, and Depth - Thickness / 2 likewise, or the crown and webs
		/// would fold back over each other.
		/// </summary>
		protected override string CheckDimensions() => Check(Positive(Depth, "Depth"), Positive(Width, "Width"), Positive(Lip, "Lip"), Positive(Thickness, "Thickness"),
			(2.0 * Thickness < Width, "Thickness must be less than half the width."),
			(2.0 * Thickness < Depth, "Thickness must be less than half the depth."));

		protected override void Build(Profile profile)
		{
			// Each point lies half the wall thickness in from the outer faces the dimensions
			// describe.
			double h = Thickness / 2.0;
			// The path goes from the left lip tip to the left web, up to the crown, across, down
			// the right web, and out to the right lip tip. The webs sit at x = h and x = Width -
			// h, the crown at y = Depth - h, and both lips at y = h. With the defaults (t = 0.25,
			// h = 0.125, Width 4, Lip 1.5), the lips run from x = -1.5 to x = 5.5.
			profile.Strip(Thickness, 0.0, 0.0, (-Lip, h), (h, h), (h, Depth - h), (Width - h, Depth - h), (Width - h, h), (Width + Lip, h));
		}
	}

	/// <summary>
	/// An L-shaped beam: a stem the full depth and a flange at its top running out to the width.
	/// </summary>
	public class SpandrelShape : BaseParametricShape
	{
		public SpandrelShape() : this(24.0, 16.0, 8.0, 6.0) { }

		public SpandrelShape(double depth, double width, double stemThickness, double flangeThickness) : base(depth, width, stemThickness, flangeThickness) { }

		public static Return<SpandrelShape> TryConstruct(double depth, double width, double stemThickness, double flangeThickness) => Checked(new SpandrelShape(depth, width, stemThickness, flangeThickness));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		[Category("Dimensions"), DisplayName("Stem Thickness"), Abbreviation("ts"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double StemThickness { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double FlangeThickness { get => Dim(3); set => SetDim(3, value); }

		/// <summary>
		/// StemThickness &lt; Width leaves the flange some outstand past the stem, and
		/// FlangeThickness &lt; Depth leaves the stem some length below the flange. Without these,
		/// the step vertices in Build would fall out of order.
		/// </summary>
		protected override string CheckDimensions() => Check(Positive(Depth, "Depth"), Positive(Width, "Width"), Positive(StemThickness, "Stem thickness"), Positive(FlangeThickness, "Flange thickness"),
			(StemThickness < Width, "Stem thickness must be less than the width."),
			(FlangeThickness < Depth, "Flange thickness must be less than the depth."));

		/// <summary>
		/// The six vertices trace the L counter-clockwise from the stem's bottom-left corner, with
		/// the third tuple value 0 throughout. With the defaults: (0,0), (8,0), (8,18), (16,18),
		/// (16,24), (0,24).
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline((0, 0, 0), (StemThickness, 0, 0), (StemThickness, Depth - FlangeThickness, 0),
			(Width, Depth - FlangeThickness, 0), (Width, Depth, 0), (0, Depth, 0));
	}

	public class RightTriangleShape : BaseParametricShape
	{
		public RightTriangleShape() : this(6.0, 4.0) { }

		public RightTriangleShape(double depth, double width) : base(depth, width) { }

		public static Return<RightTriangleShape> TryConstruct(double depth, double width) => Checked(new RightTriangleShape(depth, width));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		protected override string CheckDimensions() => Check(Positive(Depth, "Depth"), Positive(Width, "Width"));

		/// <summary>
		/// The right angle is at the origin, with Width along the x axis and Depth up the y axis.
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline((0, 0, 0), (Width, 0, 0), (0, Depth, 0));
	}

	public class IsoscelesTriangleShape : BaseParametricShape
	{
		public IsoscelesTriangleShape() : this(6.0, 4.0) { }

		public IsoscelesTriangleShape(double depth, double width) : base(depth, width) { }

		public static Return<IsoscelesTriangleShape> TryConstruct(double depth, double width) => Checked(new IsoscelesTriangleShape(depth, width));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Width { get => Dim(1); set => SetDim(1, value); }

		protected override string CheckDimensions() => Check(Positive(Depth, "Depth"), Positive(Width, "Width"));

		/// <summary>
		/// The base is centred on x = 0 and the apex sits over its middle at height Depth, so the
		/// two sloping sides have equal length.
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline((-Width / 2.0, 0, 0), (Width / 2.0, 0, 0), (0, Depth, 0));
	}

	/// <summary>
	/// A trapezoid on its base; the top edge is set in from the base ends by the two offsets.
	/// </summary>
	public class TrapezoidShape : BaseParametricShape
	{
		public TrapezoidShape() : this(6.0, 8.0, 2.0, 2.0) { }

		public TrapezoidShape(double depth, double baseWidth, double leftOffset, double rightOffset) : base(depth, baseWidth, leftOffset, rightOffset) { }

		public static Return<TrapezoidShape> TryConstruct(double depth, double baseWidth, double leftOffset, double rightOffset) => Checked(new TrapezoidShape(depth, baseWidth, leftOffset, rightOffset));

		[Category("Dimensions"), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Depth { get => Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Base Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double BaseWidth { get => Dim(1); set => SetDim(1, value); }

		/// <summary>
		/// Neither offset property gives Units a range, and CheckDimensions tests neither offset's
		/// sign. A negative offset is therefore accepted and puts that top corner outside the
		/// base's span, overhanging it.
		/// </summary>
		[Category("Dimensions"), DisplayName("Left Offset"), Description("Horizontal distance from the left end of the base to the left end of the top, length units."), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double LeftOffset { get => Dim(2); set => SetDim(2, value); }

		[Category("Dimensions"), DisplayName("Right Offset"), Description("Horizontal distance from the right end of the base to the right end of the top, length units."), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double RightOffset { get => Dim(3); set => SetDim(3, value); }

		/// <summary>
		/// The top edge length is BaseWidth - LeftOffset - RightOffset, and this must be positive.
		/// With the defaults that is 8 - 2 - 2 = 4, while offsets of 5 and 3 on a base of 8 are
		/// rejected.
		/// </summary>
		protected override string CheckDimensions() => Check(Positive(Depth, "Depth"), Positive(BaseWidth, "Base width"),
			(LeftOffset + RightOffset < BaseWidth, "The offsets must leave a top edge of positive width."));

		/// <summary>
		/// The vertices go counter-clockwise: base left to base right, then the top-right corner
		/// inset by RightOffset, then the top-left corner at LeftOffset.
		/// </summary>
		protected override void Build(Profile profile) => profile.Outline((0, 0, 0), (BaseWidth, 0, 0), (BaseWidth - RightOffset, Depth, 0), (LeftOffset, Depth, 0));
	}

	public class RegularPolygonShape : BaseParametricShape
	{
		public RegularPolygonShape() : this(6, 3.0) { }

		public RegularPolygonShape(int numberSides, double sideLength) : base(numberSides, sideLength) { }

		public static Return<RegularPolygonShape> TryConstruct(int numberSides, double sideLength) => Checked(new RegularPolygonShape(numberSides, sideLength));

		/// <summary>
		/// The side count shares the double-valued slot store, so the getter truncates Dim(0) to an
		/// int. This property carries no Units attribute, since it is a count rather than a length.
		/// </summary>
		[Category("Dimensions"), DisplayName("Number of Sides"), Abbreviation("n")]
		public int NumberSides { get => (int)Dim(0); set => SetDim(0, value); }

		[Category("Dimensions"), DisplayName("Side Length"), Abbreviation("s"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double SideLength { get => Dim(1); set => SetDim(1, value); }

		/// <summary>
		/// Fewer than three sides cannot enclose an area. The count is checked first, before the
		/// side length.
		/// </summary>
		protected override string CheckDimensions() => Check((NumberSides >= 3, "A polygon needs at least three sides."), Positive(SideLength, "Side length"));

		/// <summary>
		/// The bottom side is horizontal.
		/// </summary>
		protected override void Build(Profile profile)
		{
			int n = NumberSides;
			// This is the circumradius of a regular n-gon with side s: s / (2 sin(π/n)). For the
			// default hexagon, 3.0 / (2 × sin(π/6)) = 3.0 / 1.0 = 3.0.
			double radius = SideLength / (2.0 * Math.Sin(Math.PI / n));
			// The first vertex is placed half a step (π/n) past straight down, and each later
			// vertex is 2π/n further on, counter-clockwise. The first and last vertices then sit
			// symmetrically either side of -π/2 at the same height. For n = 6 they fall at -60°
			// and 240°, both at y = -2.598, which makes the bottom side horizontal.
			profile.Outline(Enumerable.Range(0, n)
				.Select(k => -Math.PI / 2.0 + Math.PI / n + 2.0 * Math.PI * k / n)
				.Select(a => (radius * Math.Cos(a), radius * Math.Sin(a)))
				.ToList());
		}
	}

	public class QuarterCircleShape : BaseParametricShape
	{
		public QuarterCircleShape() : this(4.0) { }

		public QuarterCircleShape(double radius) : base(radius) { }

		public static Return<QuarterCircleShape> TryConstruct(double radius) => Checked(new QuarterCircleShape(radius));

		[Category("Dimensions"), DisplayName("Radius"), Abbreviation("r"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Radius { get => Dim(0); set => SetDim(0, value); }

		protected override string CheckDimensions() => Check(Positive(Radius, "Radius"));

		protected override void Build(Profile profile)
		{
			// The list opens with the centre point, so the outline runs out to the arc and back,
			// closing a pie slice rather than an arc alone.
			var points = new List<(double X, double Y)> { (0.0, 0.0) };
			// The arc spans 0 to π/2 about the origin, from (Radius, 0) round to (0, Radius).
			points.AddRange(Profile.Arc(0.0, 0.0, Radius, 0.0, Math.PI / 2.0));
			profile.Outline(points);
		}
	}

	/// <summary>
	/// The piece a fillet weld or a rounded inside corner fills: a square corner less a quarter circle.
	/// </summary>
	public class FilletShape : BaseParametricShape
	{
		public FilletShape() : this(1.0) { }

		public FilletShape(double radius) : base(radius) { }

		public static Return<FilletShape> TryConstruct(double radius) => Checked(new FilletShape(radius));

		[Category("Dimensions"), DisplayName("Radius"), Abbreviation("r"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Radius { get => Dim(0); set => SetDim(0, value); }

		protected override string CheckDimensions() => Check(Positive(Radius, "Radius"));

		protected override void Build(Profile profile)
		{
			// The outline starts at the square corner itself, at the origin.
			var points = new List<(double X, double Y)> { (0.0, 0.0) };
			// The arc is centred at (Radius, Radius) and runs from 1.5π, the point (Radius, 0),
			// back to π, the point (0, Radius). It bulges toward the origin, so the region left
			// between the corner and the arc is the concave fillet.
			points.AddRange(Profile.Arc(Radius, Radius, Radius, 1.5 * Math.PI, Math.PI));
			profile.Outline(points);
		}
	}
}
