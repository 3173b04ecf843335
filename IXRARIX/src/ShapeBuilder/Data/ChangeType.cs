/*
 * Kinds of project change: edits to the project, data, selection, window or grid, completion of
 * each backend stage, and report edits.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Data.Graphics;
using Loads = IXRARIX.ShapeBuilder.Data.Loads;
using Model = IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Reporting;
using IXRARIX.Data.ShapeProfiles.Base;
using IXRARIX.Data.ShapeProfiles.Builtup;
using IXRARIX.Data.ShapeProfiles.Catalog;
using IXRARIX.Data.ShapeProfiles.Parametric;
using IXRARIX.Data.ShapeProfiles.Standard;
using IXRARIX.Data.DataFileInfo;
using IXRARIX.Data.Model;

namespace IXRARIX.ShapeBuilder.Data
{
    public enum ChangeType
    {
        Project, Data, Selection, Window, Grid,
        /// <summary>
        /// There is one member per backend stage, matching the six TaskInfo properties of
        /// IReadOnlyProject, from FlattenInfo to ShearFlowInfo.
        /// </summary>
        FlatteningDone, SimpleAnalysisDone, MeshingDone, AdvancedAnalysisDone, NormalStressDone, ShearFlowDone,
        ReportManipulation, ReportTableSelection
    }
}
