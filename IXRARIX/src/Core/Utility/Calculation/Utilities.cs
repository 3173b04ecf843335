using System;
using System.Collections.Generic;
using System.Data;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Load.ASCE7;

namespace IXRARIX.Core.Utility.Calculation
{
    public static class Utilities
    {
        public static IEnumerable<Enclosure> Enclosures => Enum.GetValues<Enclosure>();

        public static IEnumerable<UseOption> UseOptions => Enum.GetValues<UseOption>();

        public static string Name(Enum value) => value.GetNiceName();

        /// <summary>
        /// A table of name, value and description: each category's heading on a row of its own, then a
        /// row for each of its results.
        /// </summary>
        public static DataTable ThreeColumnDataTable(string title, IEnumerable<ReportCategory> categories)
        {
            var table = new DataTable(title);
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            table.Columns.Add("Description");
            foreach (ReportCategory category in categories)
            {
                table.Rows.Add(category.Heading, null, null);
                foreach (ReportResult result in category.Results)
                {
                    table.Rows.Add(result.Name, result.Value, result.Description);
                }
            }
            return table;
        }
    }
}
