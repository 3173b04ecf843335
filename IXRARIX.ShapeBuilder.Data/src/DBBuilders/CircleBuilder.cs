/*
 * Builds a database circle record from a computed section. Only the width is taken from the
 * calculator results, and it becomes the diameter; every other section property comes from the
 * DB_Circle that ConstructRealShape creates and stores in mRealCircle. Nothing needs to be
 * supplied by hand, so UnknownProperties is empty. All the derived getters read the stored record
 * and depend on ConstructRealShape having succeeded first.
 */
using IXRARIX.Data.Shapes.Database;

using System;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class CircleBuilder : BaseBuilder, IXRARIX.Data.Shapes.ICircle
	{
		/// <summary>
		/// The area, inertias and centroid in results are not kept. Only results.Width is used, as
		/// the diameter; the shear areas start at 0.
		/// </summary>
		public CircleBuilder(Core.ShapeCalculator.SimpleProperties results, string defaultMaterial)
			: base(defaultMaterial)
		{
			mRealCircle = null;
			Diameter = results.Width;
			ShearArea1 = 0;
			ShearArea2 = 0;
		}

		/// <summary>
		/// DB_Circle gets only the diameter and the shear areas besides the naming fields. Any
		/// exception message is returned through error. On failure, mRealCircle keeps its previous
		/// value, which is null on a first attempt.
		/// </summary>
		public override IXRARIX.Data.Shapes.Database.DB_Base ConstructRealShape(string shapeName, string category,
			string database, out string error)
		{
			error = null;
			try
			{
				mRealCircle = new DB_Circle(shapeName, true, database, category, DefaultMaterial,
					ShearArea1, ShearArea2, Diameter);
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			return mRealCircle;
		}

		[System.ComponentModel.Browsable(false)]
		public override System.Collections.Generic.IEnumerable<string> UnknownProperties
		{
			get
			{
				// Diameter is always set from the results, so no property is ever reported as
				// missing.
				return Enumerable.Empty<string>();
			}
		}

		public double Diameter { get; set; }
		public double ShearArea1 { get; set; }
		public double ShearArea2 { get; set; }


		/// <summary>
		/// This check runs before every derived read, because mRealCircle stays null until
		/// ConstructRealShape succeeds.
		/// </summary>
		private void CheckShape()
		{
			Core.Utility.Debugging.AssertCondition(mRealCircle != null, "Must call ConstructRealShape before accessing derived properties");
		}

		/// <summary>
		/// Width and Depth come from the built record, not from the Diameter property. Changing
		/// Diameter after construction has no effect on them until ConstructRealShape is called
		/// again.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public double Depth
		{
			get
			{
				CheckShape();
				return mRealCircle.Depth;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Width
		{
			get
			{
				CheckShape();
				return mRealCircle.Width;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Ixy
		{
			get
			{
				CheckShape();
				return mRealCircle.Ixy;
			}
		}

		/// <summary>
		/// All the inertias and section moduli below are read from DB_Circle. None of them use the
		/// calculator's own values.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public double Ix
		{
			get
			{
				CheckShape();
				return mRealCircle.Ix;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Iy
		{
			get
			{
				CheckShape();
				return mRealCircle.Iy;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Ip
		{
			get
			{
				CheckShape();
				return mRealCircle.Ip;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SxPlus
		{
			get
			{
				CheckShape();
				return mRealCircle.SxPlus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SxMinus
		{
			get
			{
				CheckShape();
				return mRealCircle.SxMinus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SyPlus
		{
			get
			{
				CheckShape();
				return mRealCircle.SyPlus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double SyMinus
		{
			get
			{
				CheckShape();
				return mRealCircle.SyMinus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Zx
		{
			get
			{
				CheckShape();
				return mRealCircle.Zx;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Zy
		{
			get
			{
				CheckShape();
				return mRealCircle.Zy;
			}
		}

		/// <summary>
		/// J and Cw are nullable here but are not inputs to this builder. Their values are whatever
		/// DB_Circle reports.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public double? Cw
		{
			get
			{
				CheckShape();
				return mRealCircle.Cw;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double? ShearCenterX
		{
			get
			{
				CheckShape();
				return mRealCircle.ShearCenterX;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double? ShearCenterY
		{
			get
			{
				CheckShape();
				return mRealCircle.ShearCenterY;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double R1
		{
			get
			{
				CheckShape();
				return mRealCircle.R1;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double R2
		{
			get
			{
				CheckShape();
				return mRealCircle.R2;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Rx
		{
			get
			{
				CheckShape();
				return mRealCircle.Rx;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double Ry
		{
			get
			{
				CheckShape();
				return mRealCircle.Ry;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double? Ro
		{
			get
			{
				CheckShape();
				return mRealCircle.Ro;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double? H
		{
			get
			{
				CheckShape();
				return mRealCircle.H;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double CentroidX
		{
			get
			{
				CheckShape();
				return mRealCircle.CentroidX;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double CentroidY
		{
			get
			{
				CheckShape();
				return mRealCircle.CentroidY;
			}
		}

		/// <summary>
		/// Area is read from the record built from Diameter, not from results.Area. The two may
		/// therefore differ slightly.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public double Area
		{
			get
			{
				CheckShape();
				return mRealCircle.Area;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double I1
		{
			get
			{
				CheckShape();
				return mRealCircle.I1;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double I2
		{
			get
			{
				CheckShape();
				return mRealCircle.I2;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double? J
		{
			get
			{
				CheckShape();
				return mRealCircle.J;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S1Plus
		{
			get
			{
				CheckShape();
				return mRealCircle.S1Plus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S1Minus
		{
			get
			{
				CheckShape();
				return mRealCircle.S1Minus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S2Plus
		{
			get
			{
				CheckShape();
				return mRealCircle.S2Plus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double S2Minus
		{
			get
			{
				CheckShape();
				return mRealCircle.S2Minus;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double PrincipalAngle
		{
			get
			{
				CheckShape();
				return mRealCircle.PrincipalAngle;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public Core.Interfaces.IPoint3D PrincipalShearCenter
		{
			get
			{
				CheckShape();
				return mRealCircle.PrincipalShearCenter;
			}
		}

		/// <summary>
		/// This field is protected rather than private, so derived classes can assign or read the
		/// built circle.
		/// </summary>
		protected IXRARIX.Data.Shapes.Database.DB_Circle mRealCircle;
	}
}
