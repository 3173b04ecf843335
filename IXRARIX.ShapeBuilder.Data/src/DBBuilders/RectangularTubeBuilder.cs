/*
 * Gathers a rectangular tube's section properties so they can be completed and turned into a
 * DB_RectangularTube. The constructor copies area, inertias, dimensions, J, Cw and plastic moduli
 * from a SimpleProperties result and fills the tube dimensions with placeholders.
 * UnknownProperties reports what still needs input. ConstructRealShape derives the remaining
 * geometry and builds the shape. Every derived getter reads that built shape, so
 * ConstructRealShape must succeed before any of them is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class RectangularTubeBuilder : BaseBuilder, IRolledRectangularTube
	{
		#region Constants and Fields

		// Real shape will be constructed here
		private DB_RectangularTube mRealShape;

		// Were Z's needed in the end? - Needed for unknown properties
		private readonly bool mNeededZ;

		#endregion

		#region Construction

		/// <summary>
		/// J and Cw come in apart from results as nullable values. A null for either is listed as
		/// unknown, and it is later handed to JToDouble or CwToDouble when the shape is built.
		/// </summary>
		public RectangularTubeBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw)
			: base(defaultMaterial)
		{
			mRealShape = null;

			// Simple properties
			Area = results.Area;
			Ix = results.Ix;
			Iy = results.Iy;
			J = j;
			Width = results.Width;
			Depth = results.Depth;
			Cw = cw;

			// Z's
			Zx = GetZ(results.Zx, ref mNeededZ);
			// Both Z values pass the same flag by reference, so mNeededZ keeps whatever GetZ
			// leaves in it after the second call. UnknownProperties uses that flag to decide
			// whether Z entries are reported.
			Zy = GetZ(results.Zy, ref mNeededZ);

			// Unknowns
			InsideFillet = -1;
			// Thickness and both fillets start at -1 as placeholders. Their three names are always
			// in UnknownProperties, and ConstructRealShape derives c, bT and hT from whatever
			// values they hold.
			OutsideFillet = -1;
			Thickness = -1;
			// Shear areas start at 0 and, unlike the tube dimensions, are not reported as unknown.
			ShearArea1 = 0;
			ShearArea2 = 0;
		}

		#endregion

		#region Overrides of BaseBuilder

		/// <summary>
		/// Builds the shape in one pass and reports failure through error instead of throwing. On
		/// success, mRealShape also backs every derived getter below.
		/// </summary>
		public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
		{
			error = null;
			try
			{
				// Nullable J and Cw are converted first, because the DB_RectangularTube
				// constructor takes plain doubles.
				double j = JToDouble(J);
				double cw = CwToDouble(Cw);
				// c, bT and hT come from the current Width, Depth, Thickness and InsideFillet, so
				// the built shape reflects the values those properties hold at the time of this
				// call.
				double c = RolledTubeShape.CalcC(Depth, Width, Thickness);
				double bT = RolledTubeShape.CalcB_t(Width, Thickness, InsideFillet);
				double hT = RolledTubeShape.CalcHt_t(Depth, Thickness, InsideFillet);
				CheckZs();

				mRealShape = new DB_RectangularTube(shapeName, true, database, category, DefaultMaterial,
				                                    Area, Ix, Iy, j, ShearArea1, ShearArea2,
				                                    Width, Depth, cw, Zx, Zy,
				                                    Thickness, c, bT, hT, InsideFillet, OutsideFillet);
			}
			catch (Exception e)
			{
				// Only the message is kept. The return below then gives back the previous
				// mRealShape, which is null unless an earlier call succeeded.
				error = e.Message;
			}
			return mRealShape;
		}

		[System.ComponentModel.Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				// Each read starts from the three fixed placeholder names, whatever those
				// properties now hold, then adds J, Cw and Z entries as needed.
				List<string> result = mUnknowns.ToList();
				if (!J.HasValue)
					result.Add("J");
				if (!Cw.HasValue)
					result.Add("Cw");
				UnknownZ(result, mNeededZ);
				return result;
			}
		}

		#endregion

		#region IRolledRectangularTube Members

		public double InsideFillet { get; set; }

		public double OutsideFillet { get; set; }

		public double Thickness { get; set; }

		#endregion

		#region ICrossSectionProperties Members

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

		#endregion

		#region Derived Members

		/// <summary>
		/// Derived getters depend on the shape stored by ConstructRealShape. This assertion flags a
		/// read made before that, when mRealShape is still null and the member access that follows
		/// would fail.
		/// </summary>
		private void CheckShape()
		{
			Core.Utility.Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
		}

		/// <summary>
		/// Browsable(false) keeps this and the other derived values out of property-grid editing.
		/// Each one forwards to the built shape after CheckShape.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public double B_t
		{
			get
			{
				CheckShape();
				return mRealShape.B_t;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Ht_t
		{
			get
			{
				CheckShape();
				return mRealShape.Ht_t;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double C
		{
			get
			{
				CheckShape();
				return mRealShape.C;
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
		public double? ShearCenterX
		{
			get
			{
				CheckShape();
				return mRealShape.ShearCenterX;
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
		public double CentroidX
		{
			get
			{
				CheckShape();
				return mRealShape.CentroidX;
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
		public IPoint3D PrincipalShearCenter
		{
			get
			{
				CheckShape();
				return mRealShape.PrincipalShearCenter;
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Shared by all instances and copied by ToList in UnknownProperties, so adding to the
		/// returned list never changes this array.
		/// </summary>
		private static string[] mUnknowns = { "InsideFillet", "OutsideFillet", "Thickness" };

		#endregion
	}
}
