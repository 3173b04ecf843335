/*
 * Holds the fixed list of titles for the simple result tables, with the part properties table
 * listed alongside the five group tables.
 */
using System.Collections.Generic;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public static class SimpleResultTables
    {
        public static IEnumerable<string> TableTitles => mTitles;

        /// <summary>
        /// Built once per type load and shared by all callers; the order follows this initializer.
        /// </summary>
        private static readonly List<string> mTitles
            = new List<string>
              {
                  GeometricPropertiesTable.TitleString,
                  OverallPropertiesTable.TitleString,
                  PartPropertiesTable.TitleString,
                  PlasticPropertiesTable.TitleString,
                  PolarPropertiesTable.TitleString,
                  PrincipalPropertiesTable.TitleString
              };
    }
}
