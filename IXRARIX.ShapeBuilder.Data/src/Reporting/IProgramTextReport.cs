/*
 * Extends a text report with the project it describes and the report tables it generates.
 */
using IXRARIX.Data.Report;
using System.Collections.Generic;

namespace IXRARIX.ShapeBuilder.Data.Reporting;

public interface IProgramTextReport : ITextReport
{
    public IReadOnlyProject Project { get; }

    public IReadOnlyList<IReportTable> GetGeneratedReportTables();
}
