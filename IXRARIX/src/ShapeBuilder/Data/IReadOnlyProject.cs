/*
 * A read-only view of a shape builder project. It holds the model, load and meshing settings,
 * annotations, and dimension targets including centroid, PNA and shear center. It also holds each
 * backend stage's result, and a TaskInfo and progress for the stages. The six stage results each
 * pair with a TaskInfo and with a ...Done member of ChangeType.
 */
using System;
using System.Collections.Generic;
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
using DataTable = System.Data.DataTable;

namespace IXRARIX.ShapeBuilder.Data
{
    public interface IReadOnlyProject
    {
        // list of all selectable items on core project
        IReadOnlyList<BaseData> SelectableItems { get; }

        // Project
        ShapeBuilder.Data.Model.IReadOnlyModel  Model { get; }
        /// <summary>
        /// Reports whether shapes are available to paste.
        /// </summary>
        bool HaveCopyPasteShapes { get; }
        Loads.Load Load { get; }
        double MeshRefinementRatio { get; }
        double MaxElementArea { get; }
        MesherOptions MeshOptions { get; }
        bool WantPlastic { get; }

        // Annotations
        IReadOnlyList<TextAnnotation> Annotations { get; }
        IReadOnlyList<Model.SBDimension> Dimensions { get; }
        /// <summary>
        /// A list of dimension targets; the centroid, PNA and shear center targets follow as their
        /// own properties.
        /// </summary>
        IReadOnlyList<DimensionTarget> AllProjectDimensionTargets { get; }
        DimensionTarget CentroidTarget { get; }
        DimensionTarget PNATarget { get; }
        DimensionTarget ShearCenterTarget { get; }

        // backend data
        EventTaskProgress Progress { get; }
        /// <summary>
        /// The first backend stage result, paired with FlattenInfo and FlatteningDone.
        /// </summary>
        IReadOnlyList<IMeshArea> FlattenedModel { get; }
        Mesh Mesh { get; }
        IReadOnlyList<ElementInfo> ElementInfo { get; }
        SimpleProperties SimpleSectionProperties { get; }
        AdvancedShapeProperties AdvSectionProperties { get; }
        /// <summary>
        /// The fully qualified name picks the ShapeMeshResults type from FEA.ShapeAnalysis.
        /// </summary>
        IXRARIX.FEA.ShapeAnalysis.ShapeMeshResults MeshResults { get; }
        MeshResult NormalStresses { get; }
        IReadOnlyList<ShearFlowPart> ShearFlow { get; }

        // backend data states
        bool AutoFlatten { get; }
        /// <summary>
        /// One TaskInfo per backend stage, in the same order as the result properties above.
        /// </summary>
        TaskInfo FlattenInfo { get; }
        TaskInfo SimplePropsInfo { get; }
        TaskInfo MeshInfo { get; }
        TaskInfo AdvancedInfo { get; }
        TaskInfo NormalStressInfo { get; }
        TaskInfo ShearFlowInfo { get; }
    }
}
