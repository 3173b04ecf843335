/*
 * Builds a DB_SawnLumber from rectangle properties plus a nominal width and depth. The nominal
 * values start equal to the actual Width and Depth from the results. ConstructRealShape passes
 * both pairs along with the converted J and Cw, and it returns any failure message through error.
 */
using System;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class SawnLumberBuilder : RectangleBuilder
	{
		#region Construction

		public SawnLumberBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw)
			: base(results, defaultMaterial, j, cw)
		{
			// Cleared after the base constructor runs, so no shape exists before
			// ConstructRealShape.
			mRealRectangle = null;
			// Nominal sizes default to the actual ones: a 1.5 by 3.5 section starts with a nominal
			// 1.5 by 3.5 until edited. This class adds no UnknownProperties entries for them.
			NominalWidth = Width;
			NominalDepth = Depth;
		}

		#endregion

		#region Overrides of BaseBuilder

		public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
		{
			error = null;
			try
			{
				double j = JToDouble(J);
				double cw = CwToDouble(Cw);

				mRealRectangle = new DB_SawnLumber(shapeName, true, database, category, DefaultMaterial,
				                                   Width, Depth, NominalWidth, NominalDepth,
				                                   j, cw, ShearArea1, ShearArea2);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			return mRealRectangle;
		}

		#endregion

		#region Additional Properties

		[Units(ETUnit.LengthUnit)]
		[System.ComponentModel.Description("Width designated in shape name, length units.")]
		[System.ComponentModel.DisplayName("Nominal Width")]
		[System.ComponentModel.Category("Dimensions")]
		public double NominalWidth { get; set; }

		[Units(ETUnit.LengthUnit)]
		[System.ComponentModel.Description("Depth designated in shape name, length units.")]
		[System.ComponentModel.DisplayName("Nominal Depth")]
		[System.ComponentModel.Category("Dimensions")]
		public double NominalDepth { get; set; }

		#endregion
	}
}
