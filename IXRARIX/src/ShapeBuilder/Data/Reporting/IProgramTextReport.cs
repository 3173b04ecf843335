/*
 * A text report tied to a read-only project, which adds the report tables it generated to
 * ITextReport.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Reporting;
using IXRARIX.Data;
using IXRARIX.Data.Report;
using IXRARIX.Data.Results.General;
using IXRARIX.Data.Results.Geometry;
using IXRARIX.Data.Results.Loads;
using IXRARIX.Data.Results.Loads.Base;
using IXRARIX.Data.Results.MemberForces;
using IXRARIX.Data.Results.Report;
using IXRARIX.Data.Results.Stability;
using IXRARIX.Rebar;
using System.Collections.Generic;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public interface IProgramTextReport : ITextReport
    {
        IReadOnlyProject Project { get; }
        /// <summary>
        /// Returns a read-only list of the tables the report generated.
        /// </summary>
        IReadOnlyList<IReportTable> GetGeneratedReportTables();
    }
}
