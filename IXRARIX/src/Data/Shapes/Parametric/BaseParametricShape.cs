/*
 * Subclasses keep their dimensions in one array through Dim and SetDim, state their rules in
 * CheckDimensions and draw loops into a Profile in Build. The first read of Built runs Build and
 * then Profile.Finish and caches the profile; SetDim and SetDimensions drop the cache, so the next
 * read rebuilds. Finish orients the loops, moves the net centroid to the origin and computes
 * centroidal and principal moments, which the section properties here read or divide. Problems
 * found while building are kept as the profile's Error, which ValidateDimensions returns once the
 * rule checks pass.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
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
	/// A shape drawn from a few dimensions. The dimensions are kept in one array, so cloning,
	/// comparing and storing work for every shape alike. The outlines and holes are built from the
	/// dimensions (curves as short chords) with the centroid of the net area at the origin, and
	/// the section properties are integrated from them.
	/// </summary>
	public abstract class BaseParametricShape : IParametricBase
	{
		#region Data

		private double[] mDimensions;
		/// <summary>
		/// Cached build of the current dimensions; null means Built rebuilds on its next read.
		/// </summary>
		private Profile mProfile;

		#endregion

		#region Constructor

		/// <summary>
		/// The array is stored as given; its length fixes the count that SetDimensions accepts.
		/// </summary>
		protected BaseParametricShape(params double[] dimensions)
		{
			mDimensions = dimensions;
		}

		#endregion

		#region Dimensions

		protected double Dim(int index) => mDimensions[index];

		protected void SetDim(int index, double value)
		{
			mDimensions[index] = value;
			mProfile = null;
		}

		internal IReadOnlyList<double> Dimensions => mDimensions;

		internal void SetDimensions(IReadOnlyList<double> values)
		{
			Debugging.AssertCondition(values.Count == mDimensions.Length, "dimension count of " + GetType().Name);
			// Copied, so later changes to the caller's list do not reach this shape.
			mDimensions = values.ToArray();
			mProfile = null;
		}

		[Browsable(false)]
		public string Name => ParametricShapeManager.DisplayName(GetType());

		[Browsable(false)]
		public string DetailedName => "Parametric " + Name;

		[Browsable(false)]
		public bool HasValidDimensions => ValidateDimensions() == null;

		/// <summary>
		/// The first broken rule of the dimensions, or null when a shape can be built from them.
		/// </summary>
		public string ValidateDimensions()
		{
			// The ?? reads Built only when every rule holds, so Build never runs from here on
			// rule-breaking dimensions; a clean build has a null Error, giving null.
			return CheckDimensions() ?? Built.Error;
		}

		protected abstract string CheckDimensions();

		/// <summary>
		/// Draws the shape in any position; the base class moves it so its centroid is at the origin.
		/// </summary>
		protected abstract void Build(Profile profile);

		/// <summary>
		/// Rules are tried in order; when all hold, FirstOrDefault yields the default tuple, whose
		/// null Message reads as valid.
		/// </summary>
		protected static string Check(params (bool Valid, string Message)[] rules)
		{
			return rules.FirstOrDefault(r => !r.Valid).Message;
		}

		/// <summary>
		/// NaN fails this and NotNegative, as every comparison with NaN is false.
		/// </summary>
		protected static (bool, string) Positive(double value, string name) => (value > 0.0, name + " must be positive.");

		protected static (bool, string) NotNegative(double value, string name) => (value >= 0.0, name + " cannot be negative.");

		protected static Return<T> Checked<T>(T shape) where T : BaseParametricShape
		{
			string error = shape.ValidateDimensions();
			return error == null ? new Return<T>(shape) : new Return<T>(error);
		}

		public BaseParametricShape Clone()
		{
			// MemberwiseClone shares the cached profile, which matches while the dimensions are
			// equal; a later SetDim on either object nulls only its own field.
			var copy = (BaseParametricShape)MemberwiseClone();
			// Without its own array, setters on the copy would change the original.
			copy.mDimensions = (double[])mDimensions.Clone();
			return copy;
		}

		#endregion

		#region ISection

		[Browsable(false)]
		public ShapeSource Source => ShapeSource.Parametric;

		[Browsable(false)]
		public IShapeGeometry DrawingGeometry => this;

		[Browsable(false)]
		public string SectionName => DetailedName;

		public bool IsSameShape(ISection shape)
		{
			return shape is BaseParametricShape other && other.GetType() == GetType() && other.mDimensions.SequenceEqual(mDimensions);
		}

		public ISection CloneIfMutable() => Clone();

		public BaseParametricShape CloneAsParametric() => Clone();

		#endregion

		#region IShapeGeometry

		private Profile Built
		{
			get
			{
				// A profile with an Error is cached too and stays until a dimension changes.
				if (mProfile == null)
				{
					var profile = new Profile();
					Build(profile);
					profile.Finish();
					mProfile = profile;
				}
				return mProfile;
			}
		}

		[Browsable(false)]
		public int Outlines => Built.OutlinePolygons.Count;

		[Browsable(false)]
		public int Holes => Built.HolePolygons.Count;

		public IPolygon3D OutlinePolygon(int partNumber) => Copy(Built.OutlinePolygons, partNumber);

		public IPolygon3D HolePolygon(int partNumber) => Copy(Built.HolePolygons, partNumber);

		public IEnumerable<IArc2D> Outline(int partNumber) => ToArcs(Built.OutlinePolygons, partNumber);

		public IEnumerable<IArc2D> Hole(int partNumber) => ToArcs(Built.HolePolygons, partNumber);

		private static IPolygon3D Copy(List<Polygon3D> polygons, int partNumber)
		{
			// An out-of-range part number gives null; a valid one gives a new Polygon3D made from
			// the cached one.
			return partNumber >= 0 && partNumber < polygons.Count ? new Polygon3D(polygons[partNumber]) : null;
		}

		private static IEnumerable<IArc2D> ToArcs(List<Polygon3D> polygons, int partNumber)
		{
			if (partNumber < 0 || partNumber >= polygons.Count)
				return null;
			var corners = polygons[partNumber].CornerPoints;
			// One Arc2D per edge, from each corner to the next; the modulo closes the last corner
			// back to the first, so n corners give n arcs.
			return corners.Select((p, i) => (IArc2D)new Arc2D(p, corners[(i + 1) % corners.Count])).ToList();
		}

		#endregion

		#region Cross-section properties

		[Category("Cross-Section Properties"), DisplayName("Area"), Units(ETUnit.AREA_SMALL_UNIT)]
		public double Area => Built.A;

		[Category("Cross-Section Properties"), DisplayName("Ix"), Units(ETUnit.INERTIA_UNIT)]
		public double Ix => Built.Ixx;

		[Category("Cross-Section Properties"), DisplayName("Iy"), Units(ETUnit.INERTIA_UNIT)]
		public double Iy => Built.Iyy;

		[Category("Cross-Section Properties"), DisplayName("Ixy"), Units(ETUnit.INERTIA_UNIT)]
		public double Ixy => Built.Ixy;

		[Category("Cross-Section Properties"), DisplayName("I1"), Units(ETUnit.INERTIA_UNIT)]
		public double I1 => Built.I1;

		[Category("Cross-Section Properties"), DisplayName("I2"), Units(ETUnit.INERTIA_UNIT)]
		public double I2 => Built.I2;

		[Category("Cross-Section Properties"), DisplayName("α"), Units(ETUnit.ANGLE_UNIT)]
		public double PrincipalAngle => Built.Angle;

		/// <summary>
		/// Axis 1 lies at PrincipalAngle and C2 is the distance across it. Example: a rectangle 2
		/// wide and 4 deep has I1 = 2·4³/12 ≈ 10.667 and C2Max = 2, so S1Plus ≈ 5.333; with the
		/// centroid at the origin the minimum coordinates are negative, hence the minus signs
		/// below.
		/// </summary>
		[Category("Cross-Section Properties"), DisplayName("S1plus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
		public double S1Plus => Built.I1 / Built.C2Max;

		[Category("Cross-Section Properties"), DisplayName("S1minus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
		public double S1Minus => Built.I1 / -Built.C2Min;

		[Category("Cross-Section Properties"), DisplayName("S2plus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
		public double S2Plus => Built.I2 / Built.C1Max;

		[Category("Cross-Section Properties"), DisplayName("S2minus"), Units(ETUnit.SECTION_MODULUS_UNIT)]
		public double S2Minus => Built.I2 / -Built.C1Min;

		/// <summary>
		/// Torsion and warping constants come from the finite-element analysis, not from the outline.
		/// </summary>
		[Browsable(false)]
		public double? J => null;

		[Browsable(false)]
		public double? Cw => null;

		[Browsable(false)]
		public double ShearArea1 => 0.0;

		[Browsable(false)]
		public double ShearArea2 => 0.0;

		#endregion

		#region Profile

		/// <summary>
		/// Collects the loops of a shape. Corners given with a radius are rounded by a tangent arc;
		/// a radius too large for the sides beside it is recorded as the shape's error.
		/// </summary>
		protected internal sealed class Profile
		{
			/// <summary>
			/// Largest angle one chord of a curve spans (3 degrees).
			/// </summary>
			private const double ARC_STEP = Math.PI / 60.0;

			internal readonly List<List<(double X, double Y)>> OutlineLoops = new List<List<(double X, double Y)>>();
			internal readonly List<List<(double X, double Y)>> HoleLoops = new List<List<(double X, double Y)>>();
			/// <summary>
			/// These stay empty if Finish stops on a non-positive area, so Outlines and Holes then
			/// report zero.
			/// </summary>
			internal List<Polygon3D> OutlinePolygons = new List<Polygon3D>();
			internal List<Polygon3D> HolePolygons = new List<Polygon3D>();
			internal string Error;
			internal double A, Ixx, Iyy, Ixy, I1, I2, Angle, C1Min, C1Max, C2Min, C2Max;

			public void Outline(params (double X, double Y, double R)[] corners) => OutlineLoops.Add(Round(corners));

			public void Hole(params (double X, double Y, double R)[] corners) => HoleLoops.Add(Round(corners));

			public void Outline(List<(double X, double Y)> points) => OutlineLoops.Add(points);

			public void Hole(List<(double X, double Y)> points) => HoleLoops.Add(points);

			/// <summary>
			/// Points of an arc about (cx, cy) from angle a0 to a1 (radians), both ends included.
			/// </summary>
			public static List<(double X, double Y)> Arc(double cx, double cy, double radius, double a0, double a1)
			{
				// Chord count: enough that none spans more than ARC_STEP, and at least one; the
				// 1e-9 stops an exact multiple from gaining a chord by rounding. A 90° sweep gives
				// (π/2)/(π/60) = 30 chords and 31 points.
				int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(a1 - a0) / ARC_STEP - 1e-9));
				return Enumerable.Range(0, n + 1)
					.Select(k => a0 + (a1 - a0) * k / n)
					.Select(a => (cx + radius * Math.Cos(a), cy + radius * Math.Sin(a)))
					.ToList();
			}

			public static List<(double X, double Y)> Circle(double radius)
			{
				var points = Arc(0.0, 0.0, radius, 0.0, 2.0 * Math.PI);
				// The point at 2π repeats the first, so 120 points remain.
				points.RemoveAt(points.Count - 1);
				return points;
			}

			/// <summary>
			/// A plate of the given thickness bent along a centre line. Each bend is rounded with
			/// insideRadius on its inner face and outsideRadius on its outer face.
			/// </summary>
			public void Strip(double thickness, double insideRadius, double outsideRadius, params (double X, double Y)[] centreLine)
			{
				// Needs at least two points; the index clamps let the first and last points use
				// their single segment as both d0 and d1.
				int n = centreLine.Length;
				var left = new (double X, double Y, double R)[n];
				var right = new (double X, double Y, double R)[n];
				double h = thickness / 2.0;
				for (int i = 0; i < n; i++)
				{
					var d0 = Unit(centreLine[Math.Max(i, 1)], centreLine[Math.Max(i, 1) - 1]);
					var d1 = Unit(centreLine[Math.Min(i + 1, n - 1)], centreLine[Math.Min(i, n - 2)]);
					var m = Unit((-d0.Y - d1.Y, d0.X + d1.X), (0.0, 0.0));
					// m bisects the left-hand normals of the two segments, and this miter length
					// puts the offset corner h from both: h at an end, h/cos 45° ≈ 1.414·h at a
					// 90° bend.
					double length = h / (m.X * -d0.Y + m.Y * d0.X);
					// A positive cross product is a left turn, so the left side is the inner face
					// of that bend.
					bool leftTurn = d0.X * d1.Y - d0.Y * d1.X > 0.0;
					bool bend = i > 0 && i < n - 1;
					left[i] = (centreLine[i].X + m.X * length, centreLine[i].Y + m.Y * length, bend ? (leftTurn ? insideRadius : outsideRadius) : 0.0);
					right[i] = (centreLine[i].X - m.X * length, centreLine[i].Y - m.Y * length, bend ? (leftTurn ? outsideRadius : insideRadius) : 0.0);
				}
				// Left side forward and right side backward close one loop; its direction does not
				// matter, as Finish reorients it.
				Outline(left.Concat(right.Reverse()).ToArray());
			}

			private static (double X, double Y) Unit((double X, double Y) to, (double X, double Y) from)
			{
				double dx = to.X - from.X, dy = to.Y - from.Y, length = Math.Sqrt(dx * dx + dy * dy);
				return (dx / length, dy / length);
			}

			private List<(double X, double Y)> Round((double X, double Y, double R)[] corners)
			{
				int n = corners.Length;
				var result = new List<(double X, double Y)>();
				var used = new double[n];
				for (int i = 0; i < n; i++)
				{
					var c = corners[i];
					var u = Unit((corners[(i + n - 1) % n].X, corners[(i + n - 1) % n].Y), (c.X, c.Y));
					var v = Unit((corners[(i + 1) % n].X, corners[(i + 1) % n].Y), (c.X, c.Y));
					// half is half the corner angle; the clamp keeps rounding from pushing Acos to
					// NaN. A corner that is nearly straight (half about 90°) stays sharp.
					double half = Math.Acos(Math.Max(-1.0, Math.Min(1.0, u.X * v.X + u.Y * v.Y))) / 2.0;
					if (c.R <= 0.0 || half > Math.PI / 2.0 - 1e-9)
					{
						result.Add((c.X, c.Y));
						continue;
					}
					// Tangent distance along each side. Example: a 90° corner with R = 1 has half
					// = 45° and t = 1, and the centre lies √2 from the corner on the bisector w.
					double t = c.R / Math.Tan(half);
					used[i] = t;
					var w = Unit((u.X + v.X, u.Y + v.Y), (0.0, 0.0));
					double cx = c.X + w.X * c.R / Math.Sin(half), cy = c.Y + w.Y * c.R / Math.Sin(half);
					double a0 = Math.Atan2(c.Y + u.Y * t - cy, c.X + u.X * t - cx);
					double sweep = Math.Atan2(c.Y + v.Y * t - cy, c.X + v.X * t - cx) - a0;
					// Wraps the sweep so the arc goes the short way round; for that corner it is
					// ±90°, drawn as 30 chords.
					sweep -= 2.0 * Math.PI * Math.Round(sweep / (2.0 * Math.PI));
					result.AddRange(Arc(cx, cy, c.R, a0, a0 + sweep));
				}
				for (int i = 0; i < n; i++)
				{
					var next = corners[(i + 1) % n];
					double side = Math.Sqrt(Math.Pow(next.X - corners[i].X, 2) + Math.Pow(next.Y - corners[i].Y, 2));
					// Each side must hold the tangent lengths cut from both its ends, within a
					// small relative tolerance.
					if (used[i] + used[(i + 1) % n] > side * (1.0 + 1e-9))
						Error = Error ?? "A fillet radius is too large for the dimensions.";
				}
				return result;
			}

			/// <summary>
			/// Turns every loop counter-clockwise, moves the centroid to the origin and integrates
			/// the section properties (holes subtract).
			/// </summary>
			internal void Finish()
			{
				// Every loop is made counter-clockwise so that Sum can subtract holes by sign
				// alone.
				foreach (var loop in OutlineLoops.Concat(HoleLoops))
				{
					if (Integrate(loop).A < 0.0)
						loop.Reverse();
				}
				var first = Sum();
				// Writing !(A > 0) also catches NaN; the early return leaves all polygons empty
				// and all properties zero.
				if (!(first.A > 0.0))
				{
					Error = Error ?? "The dimensions do not give a positive area.";
					return;
				}
				// Example: a 2 by 4 rectangle with a corner at (0, 0) has A = 8, Sx = 8 and Sy =
				// 16, so every point shifts by (1, 2).
				double xc = first.Sx / first.A, yc = first.Sy / first.A;
				foreach (var loop in OutlineLoops.Concat(HoleLoops))
				{
					for (int i = 0; i < loop.Count; i++)
						loop[i] = (loop[i].X - xc, loop[i].Y - yc);
				}
				// Summed again after the shift, so the moments are centroidal.
				var s = Sum();
				A = s.A;
				Ixx = s.Ixx;
				Iyy = s.Iyy;
				Ixy = s.Ixy;
				// Mohr's circle: I1 and I2 are the largest and smallest moments about any axis
				// through the centroid.
				double mean = (Ixx + Iyy) / 2.0, radius = Math.Sqrt(Math.Pow((Ixx - Iyy) / 2.0, 2) + Ixy * Ixy);
				I1 = mean + radius;
				I2 = mean - radius;
				// With radius zero, as for a circle or a square, every axis is principal and 0 is
				// used.
				Angle = DoubleUtility.IsZero(radius) ? 0.0 : Math.Atan2(-2.0 * Ixy, Ixx - Iyy) / 2.0;
				// Atan2 can return -π, giving -π/2 here; this maps it to π/2 so that Angle stays
				// in (-π/2, π/2].
				if (Angle <= -Math.PI / 2.0 + 1e-12)
					Angle += Math.PI;
				var points = OutlineLoops.SelectMany(l => l).ToList();
				// Coordinates of every outline point along axes 1 and 2; their extremes give the
				// section moduli.
				var c1 = points.Select(p => p.X * Math.Cos(Angle) + p.Y * Math.Sin(Angle)).ToList();
				var c2 = points.Select(p => -p.X * Math.Sin(Angle) + p.Y * Math.Cos(Angle)).ToList();
				C1Min = c1.Min();
				C1Max = c1.Max();
				C2Min = c2.Min();
				C2Max = c2.Max();
				OutlinePolygons = OutlineLoops.Select(ToPolygon).ToList();
				HolePolygons = HoleLoops.Select(ToPolygon).ToList();
				// A null from TryConstructPolygon3D counts as a self-crossing outline; the hole
				// test runs only when all polygons were made, and each hole needs an outline that
				// contains it.
				if (OutlinePolygons.Concat(HolePolygons).Any(p => p == null))
					Error = Error ?? "The dimensions give an outline that crosses itself.";
				else if (!HolePolygons.All(h => OutlinePolygons.Any(o => o.IsPolygonContained(h, false))))
					Error = Error ?? "A hole does not fit inside the outline.";
			}

			private static Polygon3D ToPolygon(List<(double X, double Y)> loop)
			{
				return Polygon3D.TryConstructPolygon3D(loop.Select(p => new Point3D(p.X, p.Y)));
			}

			private (double A, double Sx, double Sy, double Ixx, double Iyy, double Ixy) Sum()
			{
				var total = (A: 0.0, Sx: 0.0, Sy: 0.0, Ixx: 0.0, Iyy: 0.0, Ixy: 0.0);
				foreach (var (loop, sign) in OutlineLoops.Select(l => (l, 1.0)).Concat(HoleLoops.Select(l => (l, -1.0))))
				{
					var p = Integrate(loop);
					total = (total.A + sign * p.A, total.Sx + sign * p.Sx, total.Sy + sign * p.Sy,
						total.Ixx + sign * p.Ixx, total.Iyy + sign * p.Iyy, total.Ixy + sign * p.Ixy);
				}
				return total;
			}

			/// <summary>
			/// Area, first moments (x and y of the centroid times area) and second moments about the
			/// origin of one loop by Green's theorem; negative for a clockwise loop.
			/// </summary>
			private static (double A, double Sx, double Sy, double Ixx, double Iyy, double Ixy) Integrate(List<(double X, double Y)> loop)
			{
				double a = 0, sx = 0, sy = 0, ixx = 0, iyy = 0, ixy = 0;
				for (int i = 0; i < loop.Count; i++)
				{
					double x1 = loop[i].X, y1 = loop[i].Y;
					double x2 = loop[(i + 1) % loop.Count].X, y2 = loop[(i + 1) % loop.Count].Y;
					double cross = x1 * y2 - x2 * y1;
					a += cross;
					sx += (x1 + x2) * cross;
					sy += (y1 + y2) * cross;
					ixx += (y1 * y1 + y1 * y2 + y2 * y2) * cross;
					iyy += (x1 * x1 + x1 * x2 + x2 * x2) * cross;
					ixy += (x1 * y2 + 2 * x1 * y1 + 2 * x2 * y2 + x2 * y1) * cross;
				}
				// Example: the unit square (0,0), (1,0), (1,1), (0,1) gives A = 1, Sx = 0.5 and
				// Ixx = 1/3, the integral of y² over it.
				return (a / 2.0, sx / 6.0, sy / 6.0, ixx / 12.0, iyy / 12.0, ixy / 24.0);
			}
		}

		#endregion
	}
}
