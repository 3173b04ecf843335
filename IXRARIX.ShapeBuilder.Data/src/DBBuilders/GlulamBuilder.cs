/*
 * Extends the rectangle builder to produce a glulam record, adding the number of laminations.
 * ConstructRealShape converts J and Cw and builds a DB_Glulam from Width, Depth, the shear areas
 * and Laminations. Laminations is appended to the base class's unknown properties.
 */
using IXRARIX.Data.Shapes.Database;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class GlulamBuilder : RectangleBuilder
	{
		public GlulamBuilder(Core.ShapeCalculator.SimpleProperties results, string defaultMaterial, double? j, double? cw)
			: base(results, defaultMaterial, j, cw)
		{
			mRealRectangle = null;
			// -1 marks the lamination count as not yet set; the name is always reported through
			// UnknownProperties.
			Laminations = -1;
		}

		public override IXRARIX.Data.Shapes.Database.DB_Base ConstructRealShape(string shapeName, string category,
			string database, out string error)
		{
			error = null;
			try
			{
				var j = JToDouble(J);
				var cw = CwToDouble(Cw);
				mRealRectangle = new DB_Glulam(shapeName, true, database, category, DefaultMaterial, Width, Depth, j, cw,
					ShearArea1, ShearArea2, Laminations);
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			return mRealRectangle;
		}

		[System.ComponentModel.Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				// The base list comes first and "Laminations" is appended after it.
				var ret = base.UnknownProperties.ToList();
				ret.AddRange(mUnknowns);
				return ret;
			}
		}

		private static string[] mUnknowns = new string[]
		{
			"Laminations"
		};

		[System.ComponentModel.Description("Number of laminations")]
		[System.ComponentModel.DisplayName("laminations")]
		[System.ComponentModel.Category("Dimensions")]
		public int Laminations { get; set; }
	}
}
