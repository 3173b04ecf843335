/*
 * Simple property table showing the section property subcategory whose heading contains
 * "Principal"; CloneDefault returns a new instance.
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
	public class PrincipalPropertiesTable : BaseSimpleTable
	{
		public const string TitleString = "Principal Properties";
		public PrincipalPropertiesTable()
			: base("Principal", "Principal Properties")
		{
		}
		public override ReportTable CloneDefault()
		{
			return new PrincipalPropertiesTable();
		}
	}
}
