/*
 * Fixed list of the section property table titles, matching the titles those table classes pass to
 * their base.
 */
using System.Collections.Generic;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public static class SimpleResultTables
	{
		public static IEnumerable<string> TableTitles { get; } = new List<string>()
		{
			"Geometric Properties",
			"Overall Properties",
			"Individual Part Properties",
			"Plastic Properties",
			"Polar Properties",
			"Principal Properties",
		};
	}
}
