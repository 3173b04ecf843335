/*
 * Turns computed section properties for a double angle into a database record. The constructor
 * copies the computed values, measures the centroid from the profile's minimum Y, and sets the
 * dimensions it cannot compute to placeholders. ConstructRealShape requires J, Cw, the Z values
 * and Ro before it builds a DB_DoubleAngle, which is stored in mRealShape. The derived getters
 * read that stored record, so they are only valid after a successful ConstructRealShape.
 */
using IXRARIX.Data.Shapes.Database;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class DoubleAngleBuilder : BaseBuilder, IXRARIX.Data.Shapes.IRolledDoubleAngle
	{
		public DoubleAngleBuilder(Core.ShapeCalculator.SimpleProperties results, string defaultMaterial, double? j, double? cw, double? ro, Core.Interfaces.IPoint3D minPoint)
			: base(defaultMaterial)
		{
			mRealShape = null;
			Area = results.Area;
			Ix = results.Ix;
			Iy = results.Iy;
			Width = results.Width;
			Depth = results.Depth;
			// Both Z values share mNeededZ, which UnknownProperties passes on to UnknownZ.
			Zx = GetZ(results.Zx, ref mNeededZ);
			Zy = GetZ(results.Zy, ref mNeededZ);
			// Shifts the centroid so that it is measured from the lowest point of the profile. For
			// example, results.CentroidY 2.5 with minPoint.Y -0.5 gives CentroidY = 3.0.
			CentroidY = results.CentroidY - minPoint.Y;
			CenterFillet = 0;
			EdgeFillet = 0;
			// The -1 thickness and spacing and the 0 fillets are placeholders. All four names are
			// always listed through mUnknowns.
			Thickness = -1;
			Spacing = -1;

			J = j;
			Cw = cw;
			Ro = ro;
			ShearArea1 = 0;
			ShearArea2 = 0;
		}

		/// <summary>
		/// The checks run in a fixed order: J, Cw, the Z values, and then Ro. The first one that
		/// fails stops the build, and its message is returned through error.
		/// </summary>
		public override DB_Base ConstructRealShape(string shapeName, string category,
			string database, out string error)
		{
			error = null;
			try
			{
				var j = JToDouble(J);
				var cw = CwToDouble(Cw);
				CheckZs();
				var ro = ToDouble(Ro, "Ro");
				mRealShape = new DB_DoubleAngle(shapeName, true, database, category, DefaultMaterial, Area, Ix, Iy, j,
					ShearArea1, ShearArea2, Width, Depth, CentroidY, cw, ro, Zx, Zy, Thickness, Spacing,
					CenterFillet, EdgeFillet);
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			// If an exception occurs, this returns the previous mRealShape. That is null if no
			// build has ever succeeded.
			return mRealShape;
		}

		[System.ComponentModel.Browsable(false)]
		public override System.Collections.Generic.IEnumerable<string> UnknownProperties
		{
			get
			{
				// Copies the static list so it is never changed. J, Cw and Ro are added only while
				// they are still null.
				var ret = mUnknowns.ToList();
				if (!J.HasValue)
					ret.Add("J");
				if (!Cw.HasValue)
					ret.Add("Cw");
				if (!Ro.HasValue)
					ret.Add("Ro");
				UnknownZ(ret, mNeededZ);
				return ret;
			}
		}

		private static string[] mUnknowns = new string[]
		{
			"CenterFillet", "EdgeFillet", "Thickness", "Spacing"
		};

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

		/// <summary>
		/// Each derived getter calls this first and then reads mRealShape. Changes made to the
		/// inputs after construction do not show up until ConstructRealShape runs again.
		/// </summary>
		private void CheckShape()
		{
			Core.Utility.Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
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

		/// <summary>
		/// H, like the other values below, comes only from DB_DoubleAngle. It is not one of this
		/// builder's inputs.
		/// </summary>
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

		private IXRARIX.Data.Shapes.Database.DB_DoubleAngle mRealShape;
		private readonly bool mNeededZ;
	}
}
