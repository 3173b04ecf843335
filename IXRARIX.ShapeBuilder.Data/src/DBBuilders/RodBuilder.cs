/*
 * Builds a DB_Rod from the circle properties gathered by CircleBuilder plus a rod Type string.
 * ConstructRealShape passes only the shear areas, Diameter and Type, and it catches any failure
 * into error. UnknownProperties extends the base list with Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
	public class RodBuilder : CircleBuilder
	{
		#region Construction

		public RodBuilder(SimpleProperties results, string defaultMaterial)
			: base(results, defaultMaterial)
		{
			mRealCircle = null;
			// Placeholder until a type is supplied. Type is reported as unknown whatever its
			// value.
			Type = "Unknown";
		}

		#endregion

		#region Overrides of BaseBuilder

		public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
		{
			error = null;
			try
			{
				mRealCircle = new DB_Rod(shapeName, true, database, category, DefaultMaterial,
				                         ShearArea1, ShearArea2, Diameter, Type);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			// After a failure, this returns the earlier mRealCircle, which is null unless a
			// previous call succeeded.
			return mRealCircle;
		}

		[System.ComponentModel.Browsable(false)]
		public override IEnumerable<string> UnknownProperties
		{
			get
			{
				List<string> result = base.UnknownProperties.ToList();
				result.Add("Type");
				return result;
			}
		}

		#endregion

		#region Additional Properties

		[System.ComponentModel.Description("Type of rod: nominal or upset (enlarged at end)")]
		[System.ComponentModel.DisplayName("Type")]
		[System.ComponentModel.Category("Dimensions")]
		public string Type { get; set; }

		#endregion
	}
}
