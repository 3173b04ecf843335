/*
 * Adapts the generic report-table contract to the program's own report type. The inherited
 * GenerateTable override casts the incoming report to IProgramTextReport and passes it to an
 * abstract overload, so subclasses only deal with the program report. Subclasses must also say
 * whether a project supports the table, and HasKeyInfo gives the same answer unless it is
 * overridden.
 */
using IXRARIX.Core.Geometry;

using IXRARIX.Data.Report;

using IXRARIX.Core.Interfaces;

using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public abstract class BaseReportTable : ReportTable
    {
        #region Constructors

        protected BaseReportTable(string title, TableGroup group, bool isPrimary = true)
            : base(title, group, isPrimary)
        { }
        #endregion // constructors

        #region abstract methods

        /// <summary>
        /// Need to implement this method to build the balance of a class.
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        protected override bool GenerateTable(ITextReport report, bool testOnly)
        { return GenerateTable(report as IProgramTextReport, testOnly); }

        /// <summary>
        /// Receives null when the report given to the base overload is not an IProgramTextReport,
        /// because the forwarding uses an as-cast.
        /// </summary>
        protected abstract bool GenerateTable(IProgramTextReport report, bool testOnly);

        public abstract bool IsAvailableForProject(IReadOnlyProject project);

        /// <summary>
        /// BasicReport uses this as its final filter. Override it to demand more than plain
        /// availability.
        /// </summary>
        public virtual bool HasKeyInfo(IReadOnlyProject project)
        {
            return IsAvailableForProject(project);
        }

        #endregion // abstract

    }
}
