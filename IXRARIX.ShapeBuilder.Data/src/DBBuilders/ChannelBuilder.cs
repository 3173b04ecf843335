/*
 * Turns computed section properties for a channel into a database channel record. The constructor
 * copies the computed values, shifts the centroid and shear centre into the record's reference
 * frame, and fills the profile dimensions it cannot compute with placeholders. ConstructRealShape
 * checks the required values and builds a DB_Channel, which is kept in mRealShape. The derived
 * getters read that stored record, so they are only meaningful after a successful
 * ConstructRealShape. UnknownProperties and OptionalProperties list the inputs still to be
 * supplied and those that may stay empty.
 */
using IXRARIX.Data.Shapes.Database;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class ChannelBuilder : BaseBuilder, IXRARIX.Data.Shapes.IRolledChannel
	{
		/// <summary>
		/// Copies the computed results. Zx and Zy both go through GetZ with the same mNeededZ,
		/// which UnknownProperties later passes on to UnknownZ. j, cw and scx may be null; J, Cw
		/// and ShearCenterX then stay null, and ConstructRealShape cannot finish until they are
		/// set.
		/// </summary>
		public ChannelBuilder(Core.ShapeCalculator.SimpleProperties results, string defaultMaterial, double? j, double? cw, double? scx, Core.Interfaces.IPoint3D minPoint)
			: base(defaultMaterial)
		{
			mRealShape = null;
			Area = results.Area;
			Ix = results.Ix;
			Iy = results.Iy;
			Width = results.Width;
			Depth = results.Depth;
			Zx = GetZ(results.Zx, ref mNeededZ);
			Zy = GetZ(results.Zy, ref mNeededZ);
			// Measures the centroid from the profile's minimum X instead of the calculator's
			// origin. For example, a centroid at 3.2 with minPoint.X of -1.0 gives CentroidX =
			// 4.2.
			CentroidX = results.CentroidX - minPoint.X;
			// The -1 thicknesses and 0 fillets are placeholders. All five names are always
			// reported through mUnknowns, whatever values they hold.
			FlangeCenterThickness = -1;
			FlangeEdgeThickness = -1;
			CenterFillet = 0;
			EdgeFillet = 0;
			WebThickness = -1;
			ShearCenterX = null;
			// The shear centre is stored as an offset from the raw centroid, not from minPoint.
			// For example, scx -0.5 with results.CentroidX 3.2 gives ShearCenterX = -3.7.
			if (scx.HasValue)
				ShearCenterX = scx - results.CentroidX;

			J = j;
			Cw = cw;
			ShearArea1 = 0;
			ShearArea2 = 0;
			Wno = null;
			SwMax = null;
		}

		/// <summary>
		/// The checks run in a fixed order: J, then Cw, then ShearCenterX, then the Z values. The
		/// first one that fails stops the build, and its exception message is returned through
		/// error. A successful build returns the record with error set to null.
		/// </summary>
		public override IXRARIX.Data.Shapes.Database.DB_Base ConstructRealShape(string shapeName, string category,
			string database, out string error)
		{
			error = null;
			try
			{
				var j = JToDouble(J);
				var cw = CwToDouble(Cw);
				if (!ShearCenterX.HasValue)
					throw new Core.Utility.IXRARIXException("ShearCenterX must be set before exporting");

				CheckZs();
				var scx = ShearCenterX.Value;
				// Both values are derived from the user-set dimensions. For example, a flange
				// centre of 0.5, a flange edge of 0.3 and a centre fillet of 0.2 give scy = 0.7
				// and t = 0.4.
				var scy = FlangeCenterThickness + CenterFillet;
				var t = (FlangeCenterThickness + FlangeEdgeThickness) / 2;

				mRealShape = new DB_Channel(shapeName, true, database, category, DefaultMaterial, Area, Ix, Iy, j,
					ShearArea1, ShearArea2, scx, Width, Depth, CentroidX, cw, Zx, Zy, t, WebThickness,
					scy, Wno, SwMax, FlangeCenterThickness,
					FlangeEdgeThickness, CenterFillet, EdgeFillet);
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			// If an exception occurs, mRealShape keeps whatever it held before. That is null when
			// nothing has been built yet, or the record from an earlier successful call.
			return mRealShape;
		}

		[System.ComponentModel.Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				// ToList copies the static mUnknowns array, so the Adds below never change the
				// shared list. Nullable inputs are listed only while they are still null.
				var ret = mUnknowns.ToList();
				if (!J.HasValue)
					ret.Add("J");
				if (!Cw.HasValue)
					ret.Add("Cw");
				if (!ShearCenterX.HasValue)
					ret.Add("ShearCenterX");
				UnknownZ(ret, mNeededZ);
				return ret;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public override IEnumerable<string> OptionalProperties
		{
			get
			{
				// Wno and SwMax are added because they are nullable and are passed to DB_Channel
				// unchecked, so they can be left empty.
				var ret = base.OptionalProperties.ToList();
				ret.Add("Wno");
				ret.Add("SwMax");
				return ret;
			}
		}

		private static string[] mUnknowns = new string[]
		{
			"FlangeCenterThickness", "FlangeEdgeThickness", "CenterFillet",
			"EdgeFillet", "WebThickness"
		};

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
		public double ShearArea1 { get; set; }
		public double ShearArea2 { get; set; }
		public double Width { get; set; }
		public double Depth { get; set; }
		public double CentroidX { get; set; }
		public double Zx { get; set; }
		public double Zy { get; set; }
		public double? J { get; set; }
		public double? Cw { get; set; }
		public double? ShearCenterX { get; set; }

		/// <summary>
		/// Each derived getter calls this first and then reads mRealShape. Changes made to the
		/// inputs after construction do not show up here until ConstructRealShape runs again.
		/// </summary>
		private void CheckShape()
		{
			Core.Utility.Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
		}

		/// <summary>
		/// Browsable(false) hides these derived values from property grids, so only the inputs show
		/// as editable.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public double FlangeThickness
		{
			get
			{
				CheckShape();
				return mRealShape.FlangeThickness;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Kdes
		{
			get
			{
				CheckShape();
				return mRealShape.Kdes;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Ixy
		{
			get
			{
				CheckShape();
				return mRealShape.Ixy;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Ip
		{
			get
			{
				CheckShape();
				return mRealShape.Ip;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SxPlus
		{
			get
			{
				CheckShape();
				return mRealShape.SxPlus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SxMinus
		{
			get
			{
				CheckShape();
				return mRealShape.SxMinus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SyPlus
		{
			get
			{
				CheckShape();
				return mRealShape.SyPlus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SyMinus
		{
			get
			{
				CheckShape();
				return mRealShape.SyMinus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double? ShearCenterY
		{
			get
			{
				CheckShape();
				return mRealShape.ShearCenterY;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double R1
		{
			get
			{
				CheckShape();
				return mRealShape.R1;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double R2
		{
			get
			{
				CheckShape();
				return mRealShape.R2;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Rx
		{
			get
			{
				CheckShape();
				return mRealShape.Rx;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Ry
		{
			get
			{
				CheckShape();
				return mRealShape.Ry;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double? Ro
		{
			get
			{
				CheckShape();
				return mRealShape.Ro;
			}
		}


		[System.ComponentModel.Browsable(false)]
		public double? H
		{
			get
			{
				CheckShape();
				return mRealShape.H;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double CentroidY
		{
			get
			{
				CheckShape();
				return mRealShape.CentroidY;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double I1
		{
			get
			{
				CheckShape();
				return mRealShape.I1;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double I2
		{
			get
			{
				CheckShape();
				return mRealShape.I2;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S1Plus
		{
			get
			{
				CheckShape();
				return mRealShape.S1Plus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S1Minus
		{
			get
			{
				CheckShape();
				return mRealShape.S1Minus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S2Plus
		{
			get
			{
				CheckShape();
				return mRealShape.S2Plus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S2Minus
		{
			get
			{
				CheckShape();
				return mRealShape.S2Minus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double PrincipalAngle
		{
			get
			{
				CheckShape();
				return mRealShape.PrincipalAngle;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public Core.Interfaces.IPoint3D PrincipalShearCenter
		{
			get
			{
				CheckShape();
				return mRealShape.PrincipalShearCenter;
			}
		}

		/// <summary>
		/// This field is assigned only inside ConstructRealShape.
		/// </summary>
		private IXRARIX.Data.Shapes.Database.DB_Channel mRealShape;
		private readonly bool mNeededZ;
	}
}
