/*
 * Simple property table showing the section property subcategory whose heading contains
 * "Geometric"; CloneDefault returns a new instance.
 */
using IXRARIX.Core;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public class GeometricPropertiesTable : BaseSimpleTable
	{
		public const string TitleString = "Geometric Properties";
		public GeometricPropertiesTable()
			: base("Geometric", "Geometric Properties")
		{
		}
		public override ReportTable CloneDefault()
		{
			return new GeometricPropertiesTable();
		}
	}
}
