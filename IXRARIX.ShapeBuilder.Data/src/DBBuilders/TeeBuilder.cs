/*
 * Gathers a tee's section properties so they can be completed and turned into a DB_Tee. The
 * constructor copies area, inertias, dimensions, J, Cw and plastic moduli from a SimpleProperties
 * result, rebases the vertical centroid on a given minimum point, and fills flange, web and fillet
 * dimensions with placeholders. ConstructRealShape derives the average flange thickness and kdes
 * and then builds the shape. The derived getters read that shape, so construction must succeed
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class TeeBuilder : BaseBuilder, IRolledTee
	{
		#region Constants and Fields

		// Real shape will be constructed here
		private DB_Tee mRealShape;

		// Were Z's needed in the end? - Needed for unknown properties
		private readonly bool mNeededZ;

		#endregion

		#region Construction

		/// <summary>
		/// Only minPoint's Y value is used, to express the centroid relative to it.
		/// </summary>
		public TeeBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw, IPoint3D minPoint)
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
			// Measures the centroid from minPoint: a result centroid of 5.2 with minPoint.Y of
			// -3.0 gives 8.2.
			CentroidY = results.CentroidY - minPoint.Y;

			// Z's
			Zx = GetZ(results.Zx, ref mNeededZ);
			// Both Z values share one flag by reference. Its final value decides whether
			// UnknownProperties lists Z entries.
			Zy = GetZ(results.Zy, ref mNeededZ);

			// Unknowns
			FlangeCenterThickness = -1;
			// Thicknesses start at -1 and fillets at 0. All seven names are reported by
			// UnknownProperties regardless of these values.
			FlangeEdgeThickness = -1;
			TopWebThickness = -1;
			BottomWebThickness = -1;
			CenterFillet = 0;
			FlangeFillet = 0;
			WebFillet = 0;
			// Shear areas start at 0 and are not reported as unknown.
			ShearArea1 = 0;
			ShearArea2 = 0;
		}

		#endregion

		#region Overrides of BaseBuilder

		/// <summary>
		/// If any step throws, the message goes to error and the earlier mRealShape is returned,
		/// which is null unless a previous call succeeded.
		/// </summary>
		public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
		{
			error = null;
			try
			{
				double j = JToDouble(J);
				double cw = CwToDouble(Cw);
				// Average of center and edge thickness: 0.6 and 0.4 give 0.5. With both still at
				// -1 the result is -1.
				double flangeThickness = (FlangeCenterThickness + FlangeEdgeThickness) / 2.0;
				// Center flange thickness plus center fillet: 0.6 + 0.3 = 0.9. With the defaults
				// it is -1 + 0 = -1.
				double kdes = FlangeCenterThickness + CenterFillet;
				// Any exception from CheckZs is caught below like the other steps.
				CheckZs();

				// flangeThickness and kdes are fixed into the shape here, so later edits to the
				// thicknesses or the center fillet need another ConstructRealShape call.
				mRealShape = new DB_Tee(shapeName, true, database, category, DefaultMaterial,
					Area, Ix, Iy, j, ShearArea1, ShearArea2,
					Width, Depth, CentroidY, cw, Zx, Zy,
					kdes, flangeThickness, FlangeCenterThickness, FlangeEdgeThickness,
					TopWebThickness, BottomWebThickness, CenterFillet, FlangeFillet, WebFillet);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			return mRealShape;
		}

		[System.ComponentModel.Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				// Each read starts from the seven fixed names, then adds J and Cw when null, and Z
				// entries according to mNeededZ.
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

		#region IRolledTee Members

		public double FlangeCenterThickness { get; set; }

		public double FlangeEdgeThickness { get; set; }

		public double TopWebThickness { get; set; }

		public double BottomWebThickness { get; set; }

		public double CenterFillet { get; set; }

		public double FlangeFillet { get; set; }

		public double WebFillet { get; set; }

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

		public double CentroidY { get; set; }

		public double? Cw { get; set; }

		public double Zx { get; set; }

		public double Zy { get; set; }

		#endregion

		#region Derived Members

		/// <summary>
		/// Asserts that ConstructRealShape has stored a shape. Derived getters call this before
		/// reading mRealShape, which is null until then.
		/// </summary>
		private void CheckShape()
		{
			Core.Utility.Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
		}

		/// <summary>
		/// Hidden from property-grid editing. This and the other derived getters forward to the
		/// built shape after CheckShape.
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
		public double WebThickness
		{
			get
			{
				CheckShape();
				return mRealShape.WebThickness;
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
		/// Shared static names copied by ToList, so callers that add to the returned list never
		/// change this array.
		/// </summary>
		private static string[] mUnknowns = { "FlangeCenterThickness", "FlangeEdgeThickness", "TopWebThickness", "BottomWebThickness", "CenterFillet", "FlangeFillet", "WebFillet" };

		#endregion
	}
}
