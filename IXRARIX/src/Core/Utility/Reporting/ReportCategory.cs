/*
 * Builds one node of a report tree: a heading over its own results and child categories, each kept
 * in the order added. Items enter only through the two Add methods, which assert they are not
 * null.
 */
using System.Collections.Generic;

namespace IXRARIX.Core.Utility.Reporting
{
    /// <summary>
    /// A heading over a list of results and of sub-categories, in the order they were added.
    /// </summary>
    public class ReportCategory
    {
        private readonly List<ReportResult> mResults = new List<ReportResult>();
        private readonly List<ReportCategory> mSubCategories = new List<ReportCategory>();

        public ReportCategory(string heading)
        {
            // A null heading becomes empty, so Heading is never null.
            Heading = heading ?? string.Empty;
        }

        public string Heading { get; }

        public IReadOnlyList<ReportResult> Results => mResults;

        public IReadOnlyList<ReportCategory> SubCategories => mSubCategories;

        /// <summary>
        /// Counts only this category's own results, not those of its sub-categories.
        /// </summary>
        public bool HasResults => mResults.Count > 0;

        public void AddResult(ReportResult result)
        {
            Debugging.AssertObject(result, "result sent to ReportCategory.AddResult");
            mResults.Add(result);
        }

        public void AddSubCategory(ReportCategory category)
        {
            Debugging.AssertObject(category, "category sent to ReportCategory.AddSubCategory");
            mSubCategories.Add(category);
        }
    }
}
