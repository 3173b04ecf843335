using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.FEA;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using System.Collections.Generic;

namespace IXRARIX.ShapeBuilder.Data;

/// <summary>
/// Kinds of change a listener can react to; the stage values follow the pipeline order flatten,
/// simple analysis, mesh, advanced analysis, normal stress, shear flow.
/// </summary>
public enum ChangeType
{
    /// <summary> Something that affects the whole project (i.e. options tab) </summary>
    Project,

    /// <summary> Changing project data (and resultant model changes) </summary>
    Data,

    /// <summary> Changing the selected parts/holes/vertices </summary>
    Selection,

    /// <summary> Changing which ribbon/window page we're on </summary>
    Window,

    /// <summary> Changing the grid </summary>
    Grid,


    /// <summary> The flatten model stage is done </summary>
    FlatteningDone,

    /// <summary> The simple analysis stage is done </summary>
    SimpleAnalysisDone,

    /// <summary> The meshing stage is done </summary>
    MeshingDone,

    /// <summary> The advanced analysis stage is done </summary>
    AdvancedAnalysisDone,
    /// <summary>
    /// Raised when normal stresses for the current load are ready; follows advanced analysis in the
    /// pipeline.
    /// </summary>
    NormalStressDone,
    /// <summary>
    /// Raised when the shear flow stage is done; ShearFlow may be null until then.
    /// </summary>
    ShearFlowDone,
    /// <summary>
    /// Changes to the report itself rather than to the model or results.
    /// </summary>
    ReportManipulation,
    ReportTableSelection,
}

/// <summary>
/// Read-only view of the project state, so views and reports can read data and results without
/// being able to change them.
/// </summary>
public interface IReadOnlyProject
{
    /// <summary>
    /// Gets all of the objects which can be selected.
    /// </summary>
    IReadOnlyList<BaseData> SelectableItems { get; }
    /// <summary>
    /// Gets the model.  The model is a hollow section defined by holes and parts defined by polygons 
    /// (which reference vertices)
    /// </summary>
    IReadOnlyModel Model { get; }
    /// <summary>
    /// Gets a bool if we have any copy/paste shapes so the ribbon options can gray out the paste
    /// option if we don't have anything that can be pasted.
    /// </summary>
    bool HaveCopyPasteShapes { get; }
    /// <summary>
    /// Gets the current loads on the model.
    /// </summary>
    Load Load { get; }
    /// <summary>
    /// Get the amount the mesh refinement wants us to increase/decrease the max particle area
    /// </summary>
    double MeshRefinementRatio { get; }

    /// <summary>
    /// Gets the maximum particle area option for the mesher option.
    /// </summary>
    double MaxElementArea { get; }

    /// <summary>
    /// Gets the mesher options
    /// </summary>
    MesherOptions MeshOptions { get; }

    /// <summary>
    /// Gets a bool on if we are want to calculate plastic properties
    /// </summary>
    bool WantPlastic { get; }

    /// <summary>
    /// Gets the text annotations.
    /// </summary>
    IReadOnlyList<TextAnnotation> Annotations { get; }

    /// <summary>
    /// Gets the custom dimensions that are user-modifiable, as well as the fixed distances to the centroid, PNA, 
    /// origin, etc. from the outer-most edges.
    /// </summary>
    IReadOnlyList<SBDimension> Dimensions { get; }
    /// <summary>
    /// Every dimension target in the project, including the fixed centroid, PNA and shear center
    /// targets below.
    /// </summary>
    IReadOnlyList<DimensionTarget> AllProjectDimensionTargets { get; }
    /// <summary>
    /// Fixed targets computed from the analysis; dimensions measure from these to the outer-most
    /// edges.
    /// </summary>
    DimensionTarget CentroidTarget { get; }
    DimensionTarget PNATarget { get; }
    DimensionTarget ShearCenterTarget { get; }

    /// <summary>
    /// Gets a progress monitor used to track long-running operations.
    /// </summary>
    EventTaskProgress Progress { get; }

    /// <summary>
    /// Gets the flattened model from just the shape
    /// </summary>
    IReadOnlyList<IMeshArea> FlattenedModel { get; }

    /// <summary>
    /// After flattening the model, gets the mesh made for solving
    /// </summary>
    Mesh Mesh { get; }

    /// <summary>
    /// Gets the list of element info for each element
    /// </summary>
    IReadOnlyList<ElementInfo> ElementInfo { get; }

    /// <summary>
    /// Gets the simple properties
    /// </summary>
    SimpleProperties SimpleSectionProperties { get; }

    /// <summary>
    /// Gets the advanced properties
    /// </summary>
    AdvancedShapeProperties AdvSectionProperties { get; }

    /// <summary>
    /// Gets the mesh results from the advanced analysis
    /// </summary>
    ShapeMeshResults MeshResults { get; }

    /// <summary>
    /// Gets the normal stress results for each component
    /// </summary>
    MeshResult NormalStresses { get; }

    /// <summary>
    /// Gets the list of shear flow parts from the analysis
    /// </summary>
    IReadOnlyList<ShearFlowPart>? ShearFlow { get; }

    /// <summary>
    /// Gets a bool if we should auto re-flatten
    /// </summary>
    bool AutoFlatten { get; }

    /// <summary>
    /// Flattening timer
    /// </summary>
    TaskInfo FlattenInfo { get; }

    /// <summary>
    /// Gets the timer on the simple properties
    /// </summary>
    TaskInfo SimplePropsInfo { get; }

    /// <summary>
    /// Gets the timer on the meshing
    /// </summary>
    TaskInfo MeshInfo { get; }

    /// <summary>
    /// Gets the timer on the advanced properties
    /// </summary>
    TaskInfo AdvancedInfo { get; }

    /// <summary>
    /// Gets the timer on the normal stresses
    /// </summary>
    TaskInfo NormalStressInfo { get; }

    /// <summary>
    /// Gets the timer on the shear flow
    /// </summary>
    TaskInfo ShearFlowInfo { get; }
}

/// <summary>
/// Which result is drawn on the section; everything after MeshOnly needs the advanced or stress
/// results to exist.
/// </summary>
public enum ResultDisplay
{
    FlatModel,
    MeshOnly,
    FlexuralNormalStress,
    /// <summary>
    /// St. Venant torsion shear stress components, separate from flexural shear.
    /// </summary>
    StVenantTauXZ,
    StVenantTauYZ,
    WarpingFunction,
    FlexuralShearStressXZ,
    FlexuralShearStressYZ,
    /// <summary>
    /// Torsional plus flexural shear in each direction; ResultantShearStress combines both
    /// directions.
    /// </summary>
    TotalCombinedShearStressXZ,
    TotalCombinedShearStressYZ,
    ResultantShearStress,
}
