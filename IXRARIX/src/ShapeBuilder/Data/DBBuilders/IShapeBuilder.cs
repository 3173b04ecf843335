/*
 * Builds a DB_IShape database shape from computed section properties plus optional J and Cw
 * values. The constructor copies the SimpleProperties results and resolves Zx and Zy via GetZ. It
 * sets the flange, web and fillet dimensions to placeholders, which UnknownProperties lists for
 * the user to fill in. Wno and SwMax start null and are offered as optional. ConstructRealShape
 * derives two combined thicknesses, then builds and caches the database shape; all derived
 * properties, including Ro and CentroidY, read from that cache, so it must run first.
 */
#region Using Directives

using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using System;
using System.ComponentModel;
using IXRARIX.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class IShapeBuilder : BaseBuilder, IRolledIShape
	{
		public IShapeBuilder([NotNull] SimpleProperties results, string defaultMaterial, double? j, double? cw) : base(defaultMaterial)
		{
			mRealShape = null;
			Area = results.Area;
			Ix = results.Ix;
			Iy = results.Iy;
			J = j;
			Width = results.Width;
			Depth = results.Depth;
			Cw = cw;

			// Both calls share the mNeededZ flag by reference, and UnknownProperties later reads
			// it; being readonly, it can only be set in this constructor.
			Zx = GetZ(results.Zx, ref mNeededZ);
			Zy = GetZ(results.Zy, ref mNeededZ);

			// -1 marks thicknesses not yet entered. They stay listed in mUnknowns regardless of
			// value, as do the zero fillets.
			FlangeCenterThickness = -1;
			FlangeEdgeThickness = -1;
			CenterFillet = 0;
			EdgeFillet = 0;
			WebThickness = -1;

			ShearArea1 = 0;
			ShearArea2 = 0;

			// Null leaves these optional values out of the shape; OptionalProperties lists them
			// for the user.
			Wno = null;
			SwMax = null;
		}

		public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
		{
			error = null;
			try
			{
				// J and Cw are converted first, so if either is missing or invalid, its error is
				// the one reported.
				double j = JToDouble(J);
				double cw = CwToDouble(Cw);

				// Example: FlangeCenterThickness 0.6 with CenterFillet 0.3 gives tw = 0.9, and
				// with FlangeEdgeThickness 0.4, t = (0.6 + 0.4) / 2 = 0.5. If the -1 placeholders
				// are left in place, t comes out as -1.
				double tw = FlangeCenterThickness + CenterFillet;
				double t = (FlangeCenterThickness + FlangeEdgeThickness) / 2;

				// Runs after the thickness arithmetic, which cannot throw, so its error can only
				// surface once J and Cw have passed.
				CheckZs();

				mRealShape = new DB_IShape(shapeName, true, database, category, DefaultMaterial, Area, Ix, Iy, j, ShearArea1, ShearArea2, Width, Depth, cw, t, WebThickness, Zx, Zy, tw, Wno, SwMax, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, EdgeFillet);
			}
			catch (Exception e)
			{
				// The exception message becomes the error and mRealShape is not reset, so the
				// return is null unless an earlier call succeeded.
				error = e.Message;
			}

			return mRealShape;
		}

		[Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				// Copies the static array so it is never modified, then adds J and Cw only while
				// they are still null.
				List<string> result = mUnknowns.ToList();
				if (!J.HasValue)
					result.Add("J");
				if (!Cw.HasValue)
					result.Add("Cw");

				UnknownZ(result, mNeededZ);
				return result;
			}
		}

		[Browsable(false)]
		public override IEnumerable<string> OptionalProperties
		{
			get
			{
				// Extends the base list rather than replacing it, so Wno and SwMax follow whatever
				// the base builder already treats as optional.
				List<string> result = base.OptionalProperties.ToList();
				result.AddRange(mOptionalProperties);
				return result;
			}
		}

		private IXRARIX.Data.Shapes.Database.DB_IShape mRealShape;
		private readonly bool mNeededZ;

		private static string[] mUnknowns = new string[] { "FlangeCenterThickness", "FlangeEdgeThickness", "CenterFillet", "EdgeFillet", "WebThickness" };
		private static string[] mOptionalProperties = new string[] { "Wno", "SwMax" };

		public double FlangeCenterThickness { get; set; }

		public double FlangeEdgeThickness { get; set; }

		public double CenterFillet { get; set; }

		public double EdgeFillet { get; set; }

		public double WebThickness { get; set; }

		public double? Wno { get; set; }

		public double? SwMax { get; set; }

		public double Area { get; set; }

		public double Ix { get; set; }

		public double Iy { get; set; }

		public double? J { get; set; }

		public double ShearArea1 { get; set; }

		public double ShearArea2 { get; set; }

		public double Width { get; set; }

		public double Depth { get; set; }

		public double? Cw { get; set; }

		public double Zx { get; set; }

		public double Zy { get; set; }

		private void CheckShape()
		{
			// Guards every derived property, since they all dereference mRealShape and only
			// ConstructRealShape assigns it.
			Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
		}

		#region Derived Properties
		/// <summary>
		/// Derived properties are hidden from the property grid and delegate to the constructed
		/// shape after the guard.
		/// </summary>
		[Browsable(false)]
		public double FlangeThickness
		{
			get
			{
				CheckShape();
				return mRealShape.FlangeThickness;
			}
		}

		[Browsable(false)]
		public double Kdes
		{
			get
			{
				CheckShape();
				return mRealShape.Kdes;
			}
		}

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

		/// <summary>
		/// Unlike in DoubleAngleBuilder, Ro here is an output read from the constructed shape, not
		/// a value the user supplies.
		/// </summary>
		[Browsable(false)]
		public double? Ro
		{
			get
			{
				CheckShape();
				return mRealShape.Ro;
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

		/// <summary>
		/// CentroidY is likewise derived here, whereas DoubleAngleBuilder stores its own value
		/// measured from the minimum point.
		/// </summary>
		[Browsable(false)]
		public double CentroidY
		{
			get
			{
				CheckShape();
				return mRealShape.CentroidY;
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
