/*
 * Holds the section properties as an immutable object that is made only through its nested
 * Builder. SimpleCalculator sets the builder's values and calls ToImmutable, and a holder of a
 * finished object calls ToBuilder, appends PartProperties and builds a new one. The attributes
 * give each property's display category, name, description and unit. Elastic or Plastic marks the
 * values that scale with the modulus or yield ratio, while positions, lengths, the angle and the
 * base values carry neither.
 */
using System.Collections.Immutable;
using System.ComponentModel;

using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.Core.ShapeCalculator
{
	/// <summary>
	/// Section properties of a flat model, each part weighted by its E over the base E (and, for
	/// the plastic values, by its yield stress over the base yield stress). Centroidal values are
	/// about axes through the centroid parallel to the global axes; axis 1 is the major principal
	/// axis, at PrincipalAngle (radians, counter-clockwise) from global x. Immutable.
	/// </summary>
	public class SimpleProperties
	{
		/// <summary>
		/// Copies every value once; Parts is frozen with ToImmutable here, so later changes to the
		/// builder's list leave this object as it was.
		/// </summary>
		private SimpleProperties(Builder builder)
		{
			Area = builder.Area;
			CentroidX = builder.CentroidX;
			CentroidY = builder.CentroidY;
			Width = builder.Width;
			Depth = builder.Depth;
			Ix = builder.Ix;
			Iy = builder.Iy;
			Ixy = builder.Ixy;
			I1 = builder.I1;
			I2 = builder.I2;
			PrincipalAngle = builder.PrincipalAngle;
			S1Plus = builder.S1Plus;
			S1Minus = builder.S1Minus;
			S2Plus = builder.S2Plus;
			S2Minus = builder.S2Minus;
			Zx = builder.Zx;
			Zy = builder.Zy;
			Xpna = builder.Xpna;
			Ypna = builder.Ypna;
			EBase = builder.EBase;
			FyBase = builder.FyBase;
			HadMultipleModuli = builder.HadMultipleModuli;
			HadMultipleFy = builder.HadMultipleFy;
			Parts = builder.Parts.ToImmutable();
		}

		/// <summary>
		/// Already sums each polygon's area times its sign and E over EBase. When this total is not
		/// above zero, the calculator stops with only Area, EBase and FyBase set, and every other
		/// value stays zero or null.
		/// </summary>
		[Category("Overall Properties"), DisplayName("A"), Description("Cross-sectional area"), Units(ETUnit.AREA_SMALL_UNIT), Elastic]
		public double Area { get; }

		[Category("Overall Properties"), DisplayName("Xc"), Description("X coordinate of the centroid relative to the global origin"), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double CentroidX { get; }

		[Category("Overall Properties"), DisplayName("Yc"), Description("Y coordinate of the centroid relative to the global origin"), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double CentroidY { get; }

		/// <summary>
		/// Span of the corner x values of positively signed polygons only, so holes never widen it;
		/// Depth is found the same way from y.
		/// </summary>
		[Category("Overall Properties"), DisplayName("Width"), Description("Overall width of the section in the global X direction"), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double Width { get; }

		[Category("Overall Properties"), DisplayName("Depth"), Description("Overall depth of the section in the global Y direction"), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double Depth { get; }

		[Category("Geometric Properties"), DisplayName("Ix"), Description("Moment of inertia about the centroidal x axis"), Units(ETUnit.INERTIA_UNIT), Elastic]
		public double Ix { get; }

		[Category("Geometric Properties"), DisplayName("Iy"), Description("Moment of inertia about the centroidal y axis"), Units(ETUnit.INERTIA_UNIT), Elastic]
		public double Iy { get; }

		[Category("Geometric Properties"), DisplayName("Ixy"), Description("Product of inertia about the centroidal x and y axes"), Units(ETUnit.INERTIA_UNIT), Elastic]
		public double Ixy { get; }

		/// <summary>
		/// Derived rather than stored; with Ix 10 and Iy 6 it reads 16.
		/// </summary>
		[Category("Polar Properties"), DisplayName("Ip"), Description("Polar moment of inertia about the centroid"), Units(ETUnit.INERTIA_UNIT), Elastic]
		public double Ip => Ix + Iy;

		/// <summary>
		/// Worked: Ix 10, Iy 10 and Ixy -4 give mean 10 and radius 4, so I1 is 14 and I2 is 6, and
		/// the angle is half of atan2(8, 0), that is π/4.
		/// </summary>
		[Category("Principal Axes"), DisplayName("I1"), Description("Moment of inertia about the major principal axis"), Units(ETUnit.INERTIA_UNIT), Elastic]
		public double I1 { get; }

		[Category("Principal Axes"), DisplayName("I2"), Description("Moment of inertia about the minor principal axis"), Units(ETUnit.INERTIA_UNIT), Elastic]
		public double I2 { get; }

		[Category("Principal Axes"), DisplayName("α"), Description("Angle from the global x axis to the major principal axis, counter-clockwise"), Units(ETUnit.ANGLE_UNIT)]
		public double PrincipalAngle { get; }

		/// <summary>
		/// I1 over the largest perpendicular distance from axis 1 through the centroid to a solid
		/// corner on its positive side; zero when no corner lies on that side.
		/// </summary>
		[Category("Principal Axes"), DisplayName("S1+"), Description("Section modulus about the major principal axis to the extreme fibre on its positive side"), Units(ETUnit.SECTION_MODULUS_UNIT), Elastic]
		public double S1Plus { get; }

		[Category("Principal Axes"), DisplayName("S1-"), Description("Section modulus about the major principal axis to the extreme fibre on its negative side"), Units(ETUnit.SECTION_MODULUS_UNIT), Elastic]
		public double S1Minus { get; }

		[Category("Principal Axes"), DisplayName("S2+"), Description("Section modulus about the minor principal axis to the extreme fibre on its positive side"), Units(ETUnit.SECTION_MODULUS_UNIT), Elastic]
		public double S2Plus { get; }

		[Category("Principal Axes"), DisplayName("S2-"), Description("Section modulus about the minor principal axis to the extreme fibre on its negative side"), Units(ETUnit.SECTION_MODULUS_UNIT), Elastic]
		public double S2Minus { get; }

		/// <summary>
		/// Null unless every polygon's material has a yield stress, or none does. The calculator
		/// bisects for the horizontal line that halves the yield-weighted area, then integrates the
		/// distance from it: a 2 wide by 4 deep rectangle from y 0 to 4 gives Ypna 2 and Zx 8.
		/// </summary>
		[Category("Plastic"), DisplayName("Zx"), Description("Plastic section modulus about the global x axis through the plastic neutral axis"), Units(ETUnit.SECTION_MODULUS_UNIT), Plastic]
		public double? Zx { get; }

		[Category("Plastic"), DisplayName("Zy"), Description("Plastic section modulus about the global y axis through the plastic neutral axis"), Units(ETUnit.SECTION_MODULUS_UNIT), Plastic]
		public double? Zy { get; }

		[Category("Plastic"), DisplayName("Xpna"), Description("X coordinate of the plastic neutral axis for bending about the y axis"), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double? Xpna { get; }

		[Category("Plastic"), DisplayName("Ypna"), Description("Y coordinate of the plastic neutral axis for bending about the x axis"), Units(ETUnit.LENGTH_SMALL_UNIT)]
		public double? Ypna { get; }

		/// <summary>
		/// Zero when no base material was given, and every modular ratio is then 1; FyBase is
		/// likewise zero when the base material has no yield stress.
		/// </summary>
		[Category("Base Material"), DisplayName("E base"), Description("Modulus of elasticity the parts' moduli are compared with"), Units(ETUnit.STRESS_UNIT)]
		public double EBase { get; }

		[Category("Base Material"), DisplayName("Fy base"), Description("Yield stress the parts' yield stresses are compared with"), Units(ETUnit.STRESS_UNIT)]
		public double FyBase { get; }

		/// <summary>
		/// True when any polygon's modular ratio is not 1, so it is false whenever no base material
		/// was given.
		/// </summary>
		[Browsable(false)]
		public bool HadMultipleModuli { get; }

		[Browsable(false)]
		public bool HadMultipleFy { get; }

		[Browsable(false)]
		public ImmutableList<PartProperties> Parts { get; }

		/// <summary>
		/// Gives a builder holding all these values and parts, so parts can be appended and a new
		/// object built while this one stays unchanged.
		/// </summary>
		public Builder ToBuilder()
		{
			return new Builder(this);
		}

		/// <summary>
		/// The mutable form, filled by the calculator and by callers appending part properties.
		/// </summary>
		public class Builder
		{
			/// <summary>
			/// Starts with every value zero, the plastic values null and no parts.
			/// </summary>
			public Builder()
			{
			}

			internal Builder(SimpleProperties p)
			{
				(Area, CentroidX, CentroidY, Width, Depth) = (p.Area, p.CentroidX, p.CentroidY, p.Width, p.Depth);
				(Ix, Iy, Ixy, I1, I2, PrincipalAngle) = (p.Ix, p.Iy, p.Ixy, p.I1, p.I2, p.PrincipalAngle);
				(S1Plus, S1Minus, S2Plus, S2Minus) = (p.S1Plus, p.S1Minus, p.S2Plus, p.S2Minus);
				(Zx, Zy, Xpna, Ypna, EBase, FyBase) = (p.Zx, p.Zy, p.Xpna, p.Ypna, p.EBase, p.FyBase);
				(HadMultipleModuli, HadMultipleFy) = (p.HadMultipleModuli, p.HadMultipleFy);
				// Carries over the same PartProperties objects, in their order.
				Parts.AddRange(p.Parts);
			}

			public double Area { get; set; }
			public double CentroidX { get; set; }
			public double CentroidY { get; set; }
			public double Width { get; set; }
			public double Depth { get; set; }
			public double Ix { get; set; }
			public double Iy { get; set; }
			public double Ixy { get; set; }
			public double I1 { get; set; }
			public double I2 { get; set; }
			public double PrincipalAngle { get; set; }
			public double S1Plus { get; set; }
			public double S1Minus { get; set; }
			public double S2Plus { get; set; }
			public double S2Minus { get; set; }
			public double? Zx { get; set; }
			public double? Zy { get; set; }
			public double? Xpna { get; set; }
			public double? Ypna { get; set; }
			public double EBase { get; set; }
			public double FyBase { get; set; }
			public bool HadMultipleModuli { get; set; }
			public bool HadMultipleFy { get; set; }
			/// <summary>
			/// Collects parts in the order they are added; ToImmutable takes a snapshot of them.
			/// </summary>
			public ImmutableList<PartProperties>.Builder Parts { get; } = ImmutableList.CreateBuilder<PartProperties>();

			/// <summary>
			/// Does not check for duplicates, so a part added twice is listed twice.
			/// </summary>
			public void AddPart(PartProperties part)
			{
				Parts.Add(part);
			}

			/// <summary>
			/// Can be called more than once; each call gives a separate object built from the
			/// builder's current values.
			/// </summary>
			public SimpleProperties ToImmutable()
			{
				return new SimpleProperties(this);
			}
		}
	}
}
