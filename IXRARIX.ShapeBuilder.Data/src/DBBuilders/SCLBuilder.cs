/*
 * Builds a DB_SCL from rectangle properties plus a Cv volume factor. It reuses RectangleBuilder's
 * inputs and converts the nullable J and Cw before construction. It reports failures through error
 * and adds Cv to the inherited list of unknown properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class SCLBuilder : RectangleBuilder
	{
		#region Construction

		public SCLBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw)
			: base(results, defaultMaterial, j, cw)
		{
			mRealRectangle = null;
			// -1 marks Cv as not yet supplied, and DB_SCL receives it as is if it is left
			// unchanged.
			Cv = -1;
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

				mRealRectangle = new DB_SCL(shapeName, true, database, category, DefaultMaterial,
				                            Width, Depth, Cv, j, cw, ShearArea1, ShearArea2);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			// After a failure, this is the earlier mRealRectangle, which is null unless a previous
			// call succeeded.
			return mRealRectangle;
		}

		[System.ComponentModel.Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				List<string> result = base.UnknownProperties.ToList();
				// Cv is appended on every read, even after a value has been set.
				result.Add("Cv");
				return result;
			}
		}

		#endregion

		#region Extra Properties

		[Units(ETUnit.FactorUnit)]
		[System.ComponentModel.Description("Volume factor for reference bending design values, unitless.")]
		[System.ComponentModel.DisplayName("Cv")]
		[System.ComponentModel.Category("Cross-Section Properties")]
		public double Cv { get; set; }

		#endregion
	}
}
