/*
 * Builds a DB_DoubleAngle database shape from computed section properties plus separately supplied
 * J, Cw and Ro values. The constructor copies the SimpleProperties results and resolves Zx and Zy
 * through GetZ. Dimensions it cannot derive get placeholder values, and UnknownProperties tells
 * the user which inputs are still missing. ConstructRealShape converts the nullable inputs, then
 * builds and caches the database shape. Every derived property reads from that cached shape, so
 * ConstructRealShape must be called before any of them.
 */
#region Using Directives

using System;
using IXRARIX.Core.ShapeCalculator;
using System.ComponentModel;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Shapes;
using System.Collections.Generic;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database;
using System.Linq;

#endregion

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class DoubleAngleBuilder : BaseBuilder, IRolledDoubleAngle
	{
		public DoubleAngleBuilder([NotNull] SimpleProperties results, string defaultMaterial, double? j, double? cw, double? ro, [NotNull] IPoint3D minPoint) : base(defaultMaterial)
		{
			mRealShape = null;

			Area = results.Area;
			Ix = results.Ix;
			Iy = results.Iy;
			Width = results.Width;
			Depth = results.Depth;

			// Both calls share mNeededZ by reference, so the flag left after the second call is
			// what UnknownProperties later passes to UnknownZ. Because the field is readonly, it
			// can only be set here in the constructor.
			Zx = GetZ(results.Zx, ref mNeededZ);
			Zy = GetZ(results.Zy, ref mNeededZ);

			// The centroid is measured from minPoint rather than from the original origin: with
			// results.CentroidY = 5.2 and minPoint.Y = -3, the stored CentroidY is 8.2.
			CentroidY = results.CentroidY - minPoint.Y;

			// The fillets start at zero but are still reported as unknown through mUnknowns.
			CenterFillet = 0;
			EdgeFillet = 0;

			// -1 marks Thickness and Spacing as not yet entered; both are always listed in
			// mUnknowns, so the user is asked for them.
			Thickness = -1;
			Spacing = -1;

			J = j;
			Cw = cw;
			Ro = ro;

			ShearArea1 = 0;
			ShearArea2 = 0;
		}

		public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
		{
			error = null;
			try
			{
				// The conversions run in this order, so the first missing or invalid value to
				// throw decides the single error message; Ro is checked only after the Z values.
				var j = JToDouble(J);
				var cw = CwToDouble(Cw);
				CheckZs();
				var ro = ToDouble(Ro, "Ro");

				mRealShape = new DB_DoubleAngle(shapeName, true, database, category, DefaultMaterial, Area, Ix, Iy, j, ShearArea1, ShearArea2, Width, Depth, CentroidY, cw, ro, Zx, Zy, Thickness, Spacing, CenterFillet, EdgeFillet);
			}
			catch (Exception e)
			{
				// Any failure becomes the error text instead of propagating, and mRealShape is
				// left untouched, so the return below is null unless an earlier call succeeded.
				error = e.Message;
			}

			return mRealShape;
		}

		[Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				// Each call starts from a fresh copy of the static array, so the array is never
				// modified, then adds each nullable input that still has no value.
				List<string> result = mUnknowns.ToList();
				if (!J.HasValue)
					result.Add("J");
				if (!Cw.HasValue)
					result.Add("Cw");
				if (!Ro.HasValue)
					result.Add("Ro");

				UnknownZ(result, mNeededZ);
				return result;
			}
		}

		private IXRARIX.Data.Shapes.Database.DB_DoubleAngle mRealShape;
		private readonly bool mNeededZ;
		/// <summary>
		/// Shared by every instance and only ever read through copies; these four names are
		/// reported as unknown whatever values the user has since entered.
		/// </summary>
		private static string[] mUnknowns = new string[] { "CenterFillet", "EdgeFillet", "Thickness", "Spacing" };

		public double CenterFillet { get; set; }

		public double EdgeFillet { get; set; }

		public double Thickness { get; set; }

		public double Spacing { get; set; }

		public double? J { get; set; }

		public double? Cw { get; set; }

		public double? Ro { get; set; }

		public double Area { get; set; }

		public double Ix { get; set; }

		public double Iy { get; set; }

		public double ShearArea1 { get; set; }

		public double ShearArea2 { get; set; }

		public double Width { get; set; }

		public double Depth { get; set; }

		public double CentroidY { get; set; }

		public double Zx { get; set; }

		public double Zy { get; set; }

		private void CheckShape()
		{
			// Guards every derived property below, since they all read mRealShape and only
			// ConstructRealShape assigns it.
			Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
		}

		#region Derived Properties

		/// <summary>
		/// Derived properties are hidden from the property grid and pass straight through to the
		/// constructed shape after the guard.
		/// </summary>
		[Browsable(false)]
		public double Ixy
		{
			get
			{
				CheckShape();
				return mRealShape.Ixy;
			}
		}

		[Browsable(false)]
		public double Ip
		{
			get
			{
				CheckShape();
				return mRealShape.Ip;
			}
		}

		[Browsable(false)]
		public double SxPlus
		{
			get
			{
				CheckShape();
				return mRealShape.SxPlus;
			}
		}

		[Browsable(false)]
		public double SxMinus
		{
			get
			{
				CheckShape();
				return mRealShape.SxMinus;
			}
		}

		[Browsable(false)]
		public double SyPlus
		{
			get
			{
				CheckShape();
				return mRealShape.SyPlus;
			}
		}

		[Browsable(false)]
		public double SyMinus
		{
			get
			{
				CheckShape();
				return mRealShape.SyMinus;
			}
		}

		[Browsable(false)]
		public double? ShearCenterX
		{
			get
			{
				CheckShape();
				return mRealShape.ShearCenterX;
			}
		}

		[Browsable(false)]
		public double? ShearCenterY
		{
			get
			{
				CheckShape();
				return mRealShape.ShearCenterY;
			}
		}

		[Browsable(false)]
		public double R1
		{
			get
			{
				CheckShape();
				return mRealShape.R1;
			}
		}

		[Browsable(false)]
		public double R2
		{
			get
			{
				CheckShape();
				return mRealShape.R2;
			}
		}

		[Browsable(false)]
		public double Rx
		{
			get
			{
				CheckShape();
				return mRealShape.Rx;
			}
		}

		[Browsable(false)]
		public double Ry
		{
			get
			{
				CheckShape();
				return mRealShape.Ry;
			}
		}

		[Browsable(false)]
		public double? H
		{
			get
			{
				CheckShape();
				return mRealShape.H;
			}
		}

		[Browsable(false)]
		public double CentroidX
		{
			get
			{
				CheckShape();
				return mRealShape.CentroidX;
			}
		}

		[Browsable(false)]
		public double I1
		{
			get
			{
				CheckShape();
				return mRealShape.I1;
			}
		}

		[Browsable(false)]
		public double I2
		{
			get
			{
				CheckShape();
				return mRealShape.I2;
			}
		}

		[Browsable(false)]
		public double S1Plus
		{
			get
			{
				CheckShape();
				return mRealShape.S1Plus;
			}
		}

		[Browsable(false)]
		public double S1Minus
		{
			get
			{
				CheckShape();
				return mRealShape.S1Minus;
			}
		}

		[Browsable(false)]
		public double S2Plus
		{
			get
			{
				CheckShape();
				return mRealShape.S2Plus;
			}
		}

		[Browsable(false)]
		public double S2Minus
		{
			get
			{
				CheckShape();
				return mRealShape.S2Minus;
			}
		}

		[Browsable(false)]
		public double PrincipalAngle
		{
			get
			{
				CheckShape();
				return mRealShape.PrincipalAngle;
			}
		}

		[Browsable(false)]
		public IPoint3D PrincipalShearCenter
		{
			get
			{
				CheckShape();
				return mRealShape.PrincipalShearCenter;
			}
		}
		#endregion
	}
}
