using System;
using System.Collections.Generic;

namespace IXRARIX.Data.Report.ReportMapping
{
    /// <summary>
    /// Places tables side by side across the page width, in the order given: a table that does not
    /// fit beside the ones before it starts a new line below the tallest of them.
    /// </summary>
    public static class ReportMapper
    {
        /// <param name="tables">each table with its width and height</param>
        /// <returns>left and top of each table, in the order of tables, top measured from the first line</returns>
        public static IEnumerable<Tuple<double, double>> Map(List<Tuple<IReportTable, double, double>> tables, double pageWidth)
        {
            var positions = new List<Tuple<double, double>>(tables.Count);
            double left = 0.0;
            double top = 0.0;
            double lineHeight = 0.0;
            foreach (Tuple<IReportTable, double, double> table in tables)
            {
                // A table wider than the page still takes a line of its own.
                if (left > 0.0 && left + table.Item2 > pageWidth)
                {
                    top += lineHeight;
                    left = 0.0;
                    lineHeight = 0.0;
                }
                positions.Add(Tuple.Create(left, top));
                left += table.Item2;
                lineHeight = Math.Max(lineHeight, table.Item3);
            }
            return positions;
        }
    }
}
