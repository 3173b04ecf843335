using System;
using System.Collections.Generic;
using System.Linq;

using IXRARIX.Core.Engineering;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.ShapeCalculator
{
	/// <summary>
	/// Exact section properties of flat models by integration over their polygons: holes are
	/// taken away and an embedded area replaces the material of the area or embed holding it. Each
	/// polygon is weighted by its E over the base E (modular ratio); the plastic values by its
	/// yield stress over the base yield stress.
	/// </summary>
	public static class SimpleCalculator
	{
		/// <summary>
		/// A counter-clockwise polygon with the factor its integrals are added with.
		/// </summary>
		private sealed class Piece
		{
			public double[] X;
			public double[] Y;
			public double Sign;
			public IMeshMaterial Material;
			public double ModularRatio;
			public double YieldRatio;
		}

		public static SimpleProperties Calculate(IEnumerable<IMeshArea> areas, IMeshMaterial baseMaterial, EventTaskProgress progress, Action checkCancel)
		{
			Debugging.AssertObject(areas, nameof(areas) + " sent to " + nameof(Calculate));
			if (progress != null)
			{
				progress.ProgressMessage = "Calculating simple properties.";
			}
			return Calculate(Pieces(areas, baseMaterial, checkCancel), baseMaterial);
		}

		/// <summary>
		/// The properties of one area on its own, every part of it weighted alike.
		/// </summary>
		public static SimpleProperties Calculate(MeshArea area)
		{
			Debugging.AssertObject(area, nameof(area) + " sent to " + nameof(Calculate));
			List<Piece> pieces = Pieces(new[] { area }, null, null);
			return Calculate(pieces, null);
		}

		/// <summary>
		/// First moments of area of the areas about the centroidal axes through (cx, cy), each
		/// weighted by its E over eBase: qx about the x axis, qy about the y axis; both positive.
		/// </summary>
		public static void CalculateQ(IEnumerable<IMeshArea> areas, double eBase, double cx, double cy, out double qx, out double qy)
		{
			Debugging.AssertObject(areas, nameof(areas) + " sent to " + nameof(CalculateQ));
			double sx = 0.0, sy = 0.0;
			foreach (Piece p in Pieces(areas, null, null))
			{
				double n = p.Material != null && eBase > 0.0 ? p.Material.E / eBase : 1.0;
				Integrals(p.X, p.Y, out double a, out double ix, out double iy, out _, out _, out _);
				sx += p.Sign * n * (ix - cy * a);
				sy += p.Sign * n * (iy - cx * a);
			}
			qx = Math.Abs(sx);
			qy = Math.Abs(sy);
		}

		private static List<Piece> Pieces(IEnumerable<IMeshArea> areas, IMeshMaterial baseMaterial, Action checkCancel)
		{
			var pieces = new List<Piece>();
			void Add(IPolygon3D polygon, double sign, IMeshMaterial material)
			{
				double[] x = polygon.CornerPoints.Select(c => c.X).ToArray();
				double[] y = polygon.CornerPoints.Select(c => c.Y).ToArray();
				Integrals(x, y, out double a, out _, out _, out _, out _, out _);
				if (a < 0.0)
				{
					Array.Reverse(x);
					Array.Reverse(y);
				}
				double eBase = baseMaterial?.E ?? 0.0;
				double fyBase = baseMaterial is IYield yieldBase ? yieldBase.FyMin : 0.0;
				pieces.Add(new Piece
				{
					X = x,
					Y = y,
					Sign = sign,
					Material = material,
					ModularRatio = material != null && eBase > 0.0 ? material.E / eBase : 1.0,
					YieldRatio = material is IYield yield && fyBase > 0.0 ? yield.FyMin / fyBase : 1.0,
				});
			}
			foreach (IMeshArea area in areas)
			{
				checkCancel?.Invoke();
				Add(area.Boundary, 1.0, area.Material);
				foreach (IPolygon3D hole in area.Holes)
				{
					Add(hole, -1.0, area.Material);
				}
				foreach (ISubMeshArea embed in area.EmbeddedAreas)
				{
					// An embed inside another embed replaces that embed's material, not the area's.
					ISubMeshArea holder = area.EmbeddedAreas.Where(e => e.Boundary.Area > embed.Boundary.Area && e.Boundary.IsPolygonContained(embed.Boundary, true)).OrderBy(e => e.Boundary.Area).FirstOrDefault();
					Add(embed.Boundary, 1.0, embed.Material);
					Add(embed.Boundary, -1.0, holder?.Material ?? area.Material);
				}
			}
			return pieces;
		}

		/// <summary>
		/// Area and the integrals of y, x, y², x² and xy over a polygon; signed, positive when it
		/// runs counter-clockwise.
		/// </summary>
		private static void Integrals(double[] x, double[] y, out double a, out double sx, out double sy, out double ixx, out double iyy, out double ixy)
		{
			a = sx = sy = ixx = iyy = ixy = 0.0;
			for (int i = 0; i < x.Length; i++)
			{
				int j = (i + 1) % x.Length;
				double cross = x[i] * y[j] - x[j] * y[i];
				a += cross;
				sx += (y[i] + y[j]) * cross;
				sy += (x[i] + x[j]) * cross;
				ixx += (y[i] * y[i] + y[i] * y[j] + y[j] * y[j]) * cross;
				iyy += (x[i] * x[i] + x[i] * x[j] + x[j] * x[j]) * cross;
				ixy += (x[i] * y[j] + 2.0 * x[i] * y[i] + 2.0 * x[j] * y[j] + x[j] * y[i]) * cross;
			}
			a /= 2.0;
			sx /= 6.0;
			sy /= 6.0;
			ixx /= 12.0;
			iyy /= 12.0;
			ixy /= 24.0;
		}

		private static SimpleProperties Calculate(List<Piece> pieces, IMeshMaterial baseMaterial)
		{
			double a = 0, sx = 0, sy = 0, ixx = 0, iyy = 0, ixy = 0;
			foreach (Piece p in pieces)
			{
				Integrals(p.X, p.Y, out double pa, out double psx, out double psy, out double pixx, out double piyy, out double pixy);
				double w = p.Sign * p.ModularRatio;
				a += w * pa;
				sx += w * psx;
				sy += w * psy;
				ixx += w * pixx;
				iyy += w * piyy;
				ixy += w * pixy;
			}
			var b = new SimpleProperties.Builder { Area = a, EBase = baseMaterial?.E ?? 0.0, FyBase = baseMaterial is IYield y ? y.FyMin : 0.0 };
			if (!(a > 0.0))
			{
				return b.ToImmutable();
			}
			double cx = sy / a, cy = sx / a;
			b.CentroidX = cx;
			b.CentroidY = cy;
			b.Ix = ixx - a * cy * cy;
			b.Iy = iyy - a * cx * cx;
			b.Ixy = ixy - a * cx * cy;

			// Axis 1 maximises the moment of inertia: I(θ) = (Ix+Iy)/2 + (Ix-Iy)/2 cos2θ - Ixy sin2θ.
			double angle = 0.5 * Math.Atan2(-2.0 * b.Ixy, b.Ix - b.Iy);
			double mean = 0.5 * (b.Ix + b.Iy), radius = Math.Sqrt(0.25 * (b.Ix - b.Iy) * (b.Ix - b.Iy) + b.Ixy * b.Ixy);
			b.PrincipalAngle = angle;
			b.I1 = mean + radius;
			b.I2 = mean - radius;

			var solid = pieces.Where(p => p.Sign > 0.0).ToList();
			var xs = solid.SelectMany(p => p.X).ToList();
			var ys = solid.SelectMany(p => p.Y).ToList();
			b.Width = xs.Max() - xs.Min();
			b.Depth = ys.Max() - ys.Min();
			double c = Math.Cos(angle), s = Math.Sin(angle);
			var u = xs.Zip(ys, (x, y) => (x - cx) * c + (y - cy) * s).ToList();
			var v = xs.Zip(ys, (x, y) => -(x - cx) * s + (y - cy) * c).ToList();
			b.S1Plus = Modulus(b.I1, v.Max());
			b.S1Minus = Modulus(b.I1, -v.Min());
			b.S2Plus = Modulus(b.I2, u.Max());
			b.S2Minus = Modulus(b.I2, -u.Min());

			b.HadMultipleModuli = pieces.Any(p => !DoubleUtility.Equals(p.ModularRatio, 1.0));
			b.HadMultipleFy = pieces.Any(p => !DoubleUtility.Equals(p.YieldRatio, 1.0));
			// Plastic values need every material to yield, or none (then the section is taken as
			// one material).
			int yielding = pieces.Count(p => p.Material is IYield);
			if (yielding == 0 || yielding == pieces.Count)
			{
				b.Ypna = NeutralAxis(pieces, 0.0, 1.0, ys.Min(), ys.Max(), out double zx);
				b.Zx = zx;
				b.Xpna = NeutralAxis(pieces, 1.0, 0.0, xs.Min(), xs.Max(), out double zy);
				b.Zy = zy;
			}
			return b.ToImmutable();
		}

		private static double Modulus(double inertia, double distance)
		{
			return distance > 0.0 ? inertia / distance : 0.0;
		}

		/// <summary>
		/// The line ax·x + ay·y = d (a unit normal) that splits the yield-weighted area in halves,
		/// and the plastic modulus about it.
		/// </summary>
		private static double NeutralAxis(List<Piece> pieces, double ax, double ay, double low, double high, out double z)
		{
			double total = 0, totalMoment = 0;
			foreach (Piece p in pieces)
			{
				Integrals(p.X, p.Y, out double pa, out double psx, out double psy, out _, out _, out _);
				total += p.Sign * p.YieldRatio * pa;
				totalMoment += p.Sign * p.YieldRatio * (ax * psy + ay * psx);
			}
			(double Area, double Moment) Below(double d)
			{
				double area = 0, moment = 0;
				foreach (Piece p in pieces)
				{
					var (cx, cy) = Clip(p.X, p.Y, ax, ay, d);
					if (cx.Length < 3)
					{
						continue;
					}
					Integrals(cx, cy, out double pa, out double psx, out double psy, out _, out _, out _);
					area += p.Sign * p.YieldRatio * pa;
					moment += p.Sign * p.YieldRatio * (ax * psy + ay * psx);
				}
				return (area, moment);
			}
			for (int i = 0; i < 100 && high - low > 1e-13 * Math.Max(1.0, Math.Abs(high)); i++)
			{
				double mid = 0.5 * (low + high);
				if (Below(mid).Area < 0.5 * total)
				{
					low = mid;
				}
				else
				{
					high = mid;
				}
			}
			double axis = 0.5 * (low + high);
			var below = Below(axis);
			// The integral of |t - axis| is the whole integral of (t - axis) less twice the part below.
			z = totalMoment - axis * total - 2.0 * (below.Moment - axis * below.Area);
			return axis;
		}

		/// <summary>
		/// The part of the polygon where ax·x + ay·y ≤ d (Sutherland-Hodgman); its integrals are
		/// right for any simple polygon, convex or not.
		/// </summary>
		private static (double[] X, double[] Y) Clip(double[] x, double[] y, double ax, double ay, double d)
		{
			var ox = new List<double>();
			var oy = new List<double>();
			for (int i = 0; i < x.Length; i++)
			{
				int j = (i + 1) % x.Length;
				double fi = ax * x[i] + ay * y[i] - d, fj = ax * x[j] + ay * y[j] - d;
				if (fi <= 0.0)
				{
					ox.Add(x[i]);
					oy.Add(y[i]);
				}
				if ((fi < 0.0 && fj > 0.0) || (fi > 0.0 && fj < 0.0))
				{
					double t = fi / (fi - fj);
					ox.Add(x[i] + t * (x[j] - x[i]));
					oy.Add(y[i] + t * (y[j] - y[i]));
				}
			}
			return (ox.ToArray(), oy.ToArray());
		}
	}
}
