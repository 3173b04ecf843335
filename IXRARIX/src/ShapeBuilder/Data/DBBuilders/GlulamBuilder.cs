/*
 * Builds a DB_Glulam database shape from a rectangular section, reusing RectangleBuilder's
 * dimensions and its J and Cw handling, and adds a lamination count that the user must enter.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Core.Utility;
using System.ComponentModel;
using System.Linq;

#endregion

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class GlulamBuilder : RectangleBuilder
	{
		public GlulamBuilder([NotNull] SimpleProperties results, string defaultMaterial, double? j, double? cw) : base(results, defaultMaterial, j, cw)
		{
			mRealRectangle = null;
			// -1 means the lamination count is not yet set; UnknownProperties reports it.
			Laminations = -1;
		}

		public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
		{
			error = null;
			try
			{
				double j = JToDouble(J);
				double cw = CwToDouble(Cw);

				mRealRectangle = new DB_Glulam(shapeName, true, database, category, DefaultMaterial, Width, Depth, j, cw, ShearArea1, ShearArea2, Laminations);
			}
			catch (Exception e)
			{
				// On failure only the error text is set, so the return is null unless an earlier
				// call succeeded.
				error = e.Message;
			}

			return mRealRectangle;
		}

		private static string[] mUnknowns = new string[] { "Laminations" };

		[Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				// The base unknowns come first, then Laminations, which is appended every time
				// regardless of its value.
				List<string> result = base.UnknownProperties.ToList();
				result.AddRange(mUnknowns);
				return result;
			}
		}

		[DisplayName("laminations"), Category("Dimensions"), Description("Number of laminations")]
		public int Laminations { get; set; }
	}
}
