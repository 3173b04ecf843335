using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    /// <summary>
    /// Custom <see cref="IXRARIX.Data.Report.ReportTable"/> subclass to use as the base class for all other report table types in this project.
    /// </summary>
    public abstract class BaseReportTable : ReportTable
    {
        protected BaseReportTable( string title, TableGroup group, bool isPrimary = true ) : base( title, group, isPrimary ) { }
        /// <summary>
        /// Narrows the report type for subclasses; a report that is not an IProgramTextReport
        /// reaches them as null.
        /// </summary>
        protected override bool GenerateTable( ITextReport report, bool testOnly ) => GenerateTable( report as IProgramTextReport, testOnly );
        protected abstract bool GenerateTable( IProgramTextReport report, bool testOnly );
        public abstract bool IsAvailableForProject( IReadOnlyProject project );
        /// <summary>
        /// By default a table is key info whenever it is available; subclasses add load or material
        /// conditions.
        /// </summary>
        public virtual bool HasKeyInfo( IReadOnlyProject project ) => IsAvailableForProject( project );
    }
}
